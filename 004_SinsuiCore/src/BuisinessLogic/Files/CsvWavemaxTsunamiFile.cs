/*
 * Adapts the mesh maximum CSV check to tsunami results stored as TSUNAMI_MAX.CSV. Only the header
 * width, set to 15, and the data row columns change; the count rows, the row routing and the count
 * comparison stay in CsvWavemaxFile. Each data row holds the mesh code at column 0, followed by
 * the target tsunami, maximum level, tsunami height, dike height, break code and time, and four
 * longitude and latitude points.
 */
using SinsuiCore.BuisinessLogic.Files.Columns;
using SinsuiCore.BuisinessLogic.Files.Line;
using SinsuiCore.Common;

namespace SinsuiCore.BuisinessLogic.Files
{
    internal class CsvWavemaxTsunamiFile : CsvWavemaxFile
    {
        public static string FileName
        {
            get { return "TSUNAMI_MAX.CSV"; }
        }

        public CsvWavemaxTsunamiFile(string filePath) : base(filePath)
        {
            // Replaces the definitions built by the base field initializers before any row is
            // read.
            LineMeshDataHeader = new LineMeshDataHeaderTsunamiDefine();
            LineMeshData = new LineMeshDataTsunamiDefine();
        }

        protected class LineMeshDataHeaderTsunamiDefine : LineMeshDataHeaderDefine
        {
            public LineMeshDataHeaderTsunamiDefine()
            {
                // Keeps row 2 from the base definition and sets the column count to 15.
                LineInfo = new CsvLine(LineInfo.LineNo, 15);
            }
        }

        protected class LineMeshDataTsunamiDefine : LineMeshDataDefine
        {
            public LineMeshDataTsunamiDefine()
            {
                this.Col = new ColTakashioDefine();
                // Keeps row 3 and takes the column list from the tsunami columns, 15 in all, which
                // matches the header.
                this.LineInfo = new CsvLine(LineInfo.LineNo, Col);
            }

            /// <summary>
            /// Columns 1 to 14 run in order. The break code allows only 0, 1 or 2, one code fewer
            /// than the storm-surge file, and the four points sit at columns 7 to 14.
            /// </summary>
            public new class ColTakashioDefine : ColDefine
            {
                /// <summary>
                /// 対象津波
                /// </summary>
                public CsvColumn TargetTsunami = new CsvColumnStr(1, 7, 7, true, false, Constant.TsunamiCaseFormat);

                /// <summary>
                /// 水位
                /// </summary>
                public CsvColumn MaxLevel = new CsvColumnReal(2, 1, null, 0);

                /// <summary>
                /// 津波高
                /// </summary>
                public CsvColumn MaxTsunamiHeight = new CsvColumnReal(3, 1, null, 0);

                /// <summary>
                /// 堤防高（現況）（T. P. m）
                /// </summary>
                public CsvColumn DikeHeight = new CsvColumnReal(4, 1, null, 0);

                /// <summary>
                /// 破堤判定
                /// </summary>
                public CsvColumn BreakFactor = new CsvColumnCode(5, new string[] { "0", "1", "2" });

                /// <summary>
                /// 破堤時刻
                /// </summary>
                public CsvColumn BreakTime = new CsvColumnDateTime(6, true);

                /// <summary>
                /// ライン①開始点 経度
                /// </summary>
                public CsvColumn P1Lon = new CsvColumnLongitude(7);
                /// <summary>
                /// ライン①開始点 緯度
                /// </summary>
                public CsvColumn P1Lat = new CsvColumnLatitude(8);
                /// <summary>
                /// ライン①終了点 経度
                /// </summary>
                public CsvColumn P2Lon = new CsvColumnLongitude(9);
                /// <summary>
                /// ライン①終了点 緯度
                /// </summary>
                public CsvColumn P2Lat = new CsvColumnLatitude(10);
                /// <summary>
                /// ライン②開始点 経度
                /// </summary>
                public CsvColumn P3Lon = new CsvColumnLongitude(11);
                /// <summary>
                /// ライン②開始点 緯度
                /// </summary>
                public CsvColumn P3Lat = new CsvColumnLatitude(12);
                /// <summary>
                /// ライン②終了点 経度
                /// </summary>
                public CsvColumn P4Lon = new CsvColumnLongitude(13);
                /// <summary>
                /// ライン②終了点 緯度
                /// </summary>
                public CsvColumn P4Lat = new CsvColumnLatitude(14);
            }
        }
    }
}
