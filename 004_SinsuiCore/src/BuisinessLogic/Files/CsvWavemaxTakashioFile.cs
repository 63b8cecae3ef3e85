/*
 * Adapts the mesh maximum CSV check to storm-surge results stored as WAVE_MAX.CSV. Only the header
 * and data row definitions change: the header at row 2 must have 19 columns. Each data row adds
 * columns 1 to 18 after the inherited mesh code, covering the target typhoon, maximum level and
 * wave values, tide and dike heights, break code and time, and two lines given by their start and
 * end coordinates. The count rows, the row routing and the count comparison all come from
 * CsvWavemaxFile, including its mesh name in the mismatch message.
 */
using SinsuiCore.BuisinessLogic.Files.Columns;
using SinsuiCore.BuisinessLogic.Files.Line;
using SinsuiCore.Common;

namespace SinsuiCore.BuisinessLogic.Files
{
    internal class CsvWavemaxTakashioFile : CsvWavemaxFile
    {
        public static string FileName
        {
            get { return "WAVE_MAX.CSV"; }
        }

        public CsvWavemaxTakashioFile(string filePath) : base(filePath)
        {
            // The base field initializers have already built the default definitions, so these
            // assignments replace them before any row is checked.
            LineMeshDataHeader = new LineMeshDataHeaderTakashioDefine();
            LineMeshData = new LineMeshDataTakashioDefine();
        }

        protected class LineMeshDataHeaderTakashioDefine : LineMeshDataHeaderDefine
        {
            public LineMeshDataHeaderTakashioDefine()
            {
                // LineInfo already holds the row number set by the base constructor, so the row
                // stays at 2 and only the column count changes, to 19.
                LineInfo = new CsvLine(LineInfo.LineNo, 19);
            }
        }

        protected class LineMeshDataTakashioDefine : LineMeshDataDefine
        {
            public LineMeshDataTakashioDefine()
            {
                this.Col = new ColTakashioDefine();
                // Keeps the base row number 3 and takes the column list from the extended
                // definition, which gives 19 columns to match the header width.
                this.LineInfo = new CsvLine(LineInfo.LineNo, Col);
            }

            /// <summary>
            /// Columns run in order from 1, after the mesh code at column 0. The break code accepts
            /// only 0 to 3, the break time is a date-time column, and points 1 to 4 are longitude
            /// and latitude pairs at columns 11 to 18.
            /// </summary>
            public new class ColTakashioDefine : ColDefine
            {
                /// <summary>
                /// 対象台風
                /// </summary>
                public CsvColumn TargetTyphoon = new CsvColumnStr(1, 7, 7, true, false, Constant.TakashioCaseFormat);

                /// <summary>
                /// 水位
                /// </summary>
                public CsvColumn MaxLevel = new CsvColumnReal(2, 1, null, 0);

                /// <summary>
                /// 越波水深(m)最大
                /// </summary>
                public CsvColumn MaxWave = new CsvColumnReal(3, 1, null, 0);

                /// <summary>
                /// 波の打上げ高(m)最大
                /// </summary>
                public CsvColumn MaxWaveLaunch = new CsvColumnReal(4, 1, null, 0);

                /// <summary>
                /// 越波流量㎥/s/m)最大
                /// </summary>
                public CsvColumn OverTopFlowRate = new CsvColumnReal(5, null, null, 0);

                /// <summary>
                /// 計画高潮位（T. P. m）
                /// </summary>
                public CsvColumn PlanedTideLevel = new CsvColumnReal(6, null, null, 0);

                /// <summary>
                /// 堤防高（現況）（T. P. m）
                /// </summary>
                public CsvColumn DikeHeight = new CsvColumnReal(7, null, null, 0);

                /// <summary>
                /// 許容越波流量
                /// </summary>
                public CsvColumn PermitFlowRate = new CsvColumnReal(8, null, null, 0);

                /// <summary>
                /// 破堤判定
                /// </summary>
                public CsvColumn BreakFactor = new CsvColumnCode(9, new string[] { "0", "1", "2", "3" });

                /// <summary>
                /// 破堤時刻
                /// </summary>
                public CsvColumn BreakTime = new CsvColumnDateTime(10, true);

                /// <summary>
                /// ライン①開始点 経度
                /// </summary>
                public CsvColumn P1Lon = new CsvColumnLongitude(11);
                /// <summary>
                /// ライン①開始点 緯度
                /// </summary>
                public CsvColumn P1Lat = new CsvColumnLatitude(12);
                /// <summary>
                /// ライン①終了点 経度
                /// </summary>
                public CsvColumn P2Lon = new CsvColumnLongitude(13);
                /// <summary>
                /// ライン①終了点 緯度
                /// </summary>
                public CsvColumn P2Lat = new CsvColumnLatitude(14);
                /// <summary>
                /// ライン②開始点 経度
                /// </summary>
                public CsvColumn P3Lon = new CsvColumnLongitude(15);
                /// <summary>
                /// ライン②開始点 緯度
                /// </summary>
                public CsvColumn P3Lat = new CsvColumnLatitude(16);
                /// <summary>
                /// ライン②終了点 経度
                /// </summary>
                public CsvColumn P4Lon = new CsvColumnLongitude(17);
                /// <summary>
                /// ライン②終了点 緯度
                /// </summary>
                public CsvColumn P4Lat = new CsvColumnLatitude(18);
            }
        }
    }
}
