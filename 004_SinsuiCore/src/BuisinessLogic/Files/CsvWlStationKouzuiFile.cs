using System;
using SinsuiCore.BuisinessLogic.Files.Line;
using SinsuiCore.BuisinessLogic.Files.Columns;
using SinsuiCore.Common.Constant;
using SinsuiCore.BuisinessLogic.Entities;

namespace SinsuiCore.BuisinessLogic.Files
{
    /// <summary>
    /// 地点別水位ファイル関連 (堤防決壊版)
    /// </summary>
    public class CsvWlStationKouzuiFile : CsvWlStationFile
    {

        /// <summary>ヘッダー行</summary>
        private class LineHeaderKouzuiDefine : LineHeaderDefine
        {
            public LineHeaderKouzuiDefine()
            {
                LineInfo = new CsvLine(0, 6);
            }
        }

        /// <summary>メッシュ行</summary>
        private class LineDataKouzuiDefine : LineDataDefine
        {
            public LineDataKouzuiDefine()
            {
                Col = new ColKouzuiDefine();
                // The case-number column is replaced after Col is built, so column 0 is checked
                // against the CaseKouzuiFolder format.
                Col.CaseNo = new CsvColumnStr(0, 1, null, true, false,
                               CaseKouzuiFolder.Format);

                // Built last, after Col and its CaseNo are set, so the line definition is created
                // from the final column layout.
                LineInfo = new CsvLine(1, Col);
            }

            /// <summary>列位置</summary>
            new public class ColKouzuiDefine : LineDataDefine.ColDefine
            {

                /// <summary>観測所名</summary>
                public CsvColumn ObservatoryName = new CsvColumnStr(1, 0, 24
                    , false, true);

                /// <summary>河川名</summary>
                public CsvColumn RiverName = new CsvColumnStr(2, 0, 24
                    , false, true);

                /// <summary>位置</summary>
                public CsvColumn Position = new CsvColumnStr(3, 0, 20
                    , true, true);

                /// <summary>事務所 No.</summary>
                public CsvColumn OfficeNo = new CsvColumnInt(4, 0, 5, 1);

                /// <summary>観測所 No.</summary>
                public CsvColumn ObservatoryNo = new CsvColumnInt(5, 0, 5, 1);

                /// <summary>年月日時分</summary>
                public CsvColumn Time = new CsvColumnDateTime(6, true);
            }
        }

        /// <summary>
        /// ケースの呼称
        /// </summary>
        public override string CaseStr => "破堤点";

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="filePath">判定対象ファイルのパスをセットする必要がある</param>
        public CsvWlStationKouzuiFile(string filePath) : base(filePath) {
            LineHeader = new LineHeaderKouzuiDefine();
            LineData = new LineDataKouzuiDefine();
        }

        /// <summary>
        /// メッシュ行→地点別水位メッシュエンティティ (堤防決壊版)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="cols"></param>
        /// <returns></returns>
        protected override T DataColsToEntity<T>(string[] cols)
        {
            // The base conversion is used only for its CaseNo, and the returned object is a new
            // WlStationKouzuiEntity.
            T wlStationKouzui = base.DataColsToEntity<T>(cols);

            LineDataKouzuiDefine.ColKouzuiDefine colDef = (LineDataKouzuiDefine.ColKouzuiDefine)LineData.Col;

            DateTime? time = null;
            // Time is read only when the row reaches its column. A row of 6 fields (indices 0 to
            // 5) leaves Time null, while a row of 7 parses index 6.
            if (cols.Length > colDef.Time.ColumnNo)
            {
                time = ((CsvColumnDateTime)colDef.Time).Parse(cols[colDef.Time.ColumnNo]);
            }

            // OfficeNo and ObservatoryNo are parsed without an empty check, so this relies on both
            // columns holding digits. The as T cast yields null when T is not compatible with
            // WlStationKouzuiEntity.
            return new WlStationKouzuiEntity()
            {
                CaseNo = wlStationKouzui.CaseNo,
                ObservatoryName = cols[colDef.ObservatoryName.ColumnNo],
                RiverName = cols[colDef.RiverName.ColumnNo],
                Position = cols[colDef.Position.ColumnNo],
                OfficeNo = int.Parse(cols[colDef.OfficeNo.ColumnNo]),
                ObservatoryNo = int.Parse(cols[colDef.ObservatoryNo.ColumnNo]),
                Time = time
            } as T;
        }

        /// <summary>
        /// 案件名のサンプルを返却
        /// </summary>
        /// <returns></returns>
        public override string GetCaseFolderSampleName()
        {
            // Delegates to CaseKouzuiFolder for the sample folder name.
            return CaseKouzuiFolder.GetFolderNameSample();
        }
    }
}
