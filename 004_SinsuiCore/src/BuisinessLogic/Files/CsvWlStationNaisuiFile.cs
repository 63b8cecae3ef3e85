using System;
using SinsuiCore.BuisinessLogic.Files.Line;
using SinsuiCore.BuisinessLogic.Files.Columns;
using SinsuiCore.Common.Constant;
using SinsuiCore.BuisinessLogic.Entities;

namespace SinsuiCore.BuisinessLogic.Files
{
    /// <summary>
    /// 地点別水位ファイル関連 (内水版)
    /// </summary>
    public class CsvWlStationNaisuiFile : CsvWlStationFile
    {

        /// <summary>ヘッダー行</summary>
        private class LineHeaderNaisuiDefine : LineHeaderDefine
        {
            public LineHeaderNaisuiDefine()
            {
                LineInfo = new CsvLine(0, 7);
            }
        }

        /// <summary>メッシュ行</summary>
        private class LineDataNaisuiDefine : LineDataDefine
        {
            public LineDataNaisuiDefine()
            {
                Col = new ColNaisuiDefine();
                // The case-number column is replaced after Col is built, so column 0 is checked
                // against the CaseNaisuiFolder format.
                Col.CaseNo = new CsvColumnStr(0, 1, null, true, false,
                               CaseNaisuiFolder.Format);

                LineInfo = new CsvLine(1, Col);
            }

            /// <summary>列位置</summary>
            new public class ColNaisuiDefine : LineDataDefine.ColDefine
            {

                /// <summary>観測所名</summary>
                public CsvColumn ObservatoryName = new CsvColumnStr(1, 0, 24
                    , false, true);

                /// <summary>水系名</summary>
                public CsvColumn TrunkName = new CsvColumnStr(2, 0, 24
                    , false, true);

                /// <summary>経度</summary>
                public CsvColumn Longitude = new CsvColumnLongitude(3, true);

                /// <summary>緯度</summary>
                public CsvColumn Latitude = new CsvColumnLatitude(4, true);

                /// <summary>事務所 No.</summary>
                public CsvColumn OfficeNo = new CsvColumnInt(5, 0, 6, 1);

                /// <summary>観測所 No.</summary>
                public CsvColumn ObservatoryNo = new CsvColumnInt(6, 0, 5, 1);

                /// <summary>年月日時分</summary>
                public CsvColumn Time = new CsvColumnDateTime(7, true);
            }
        }

        /// <summary>
        /// ケースの呼称
        /// </summary>
        public override string CaseStr => "想定範囲";

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="filePath">判定対象ファイルのパスをセットする必要がある</param>
        public CsvWlStationNaisuiFile(string filePath) : base(filePath) {
            LineHeader = new LineHeaderNaisuiDefine();
            LineData = new LineDataNaisuiDefine();
        }

        /// <summary>
        /// メッシュ行→地点別水位メッシュエンティティ (内水版)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="cols"></param>
        /// <returns></returns>
        protected override T DataColsToEntity<T>(string[] cols)
        {
            // Only CaseNo is taken from the base conversion, and the returned object is a new
            // WlStationNaisuiEntity.
            T wlStationKouzui = base.DataColsToEntity<T>(cols);

            LineDataNaisuiDefine.ColNaisuiDefine colDef = (LineDataNaisuiDefine.ColNaisuiDefine)LineData.Col;

            int? officeNo = null;
            // An empty office or observatory number maps to null instead of reaching int.Parse, so
            // these two columns may be blank.
            if (!string.IsNullOrEmpty(cols[colDef.OfficeNo.ColumnNo]))
            {
                officeNo = int.Parse(cols[colDef.OfficeNo.ColumnNo]);
            }

            int? observatoryNo = null;
            if (!string.IsNullOrEmpty(cols[colDef.ObservatoryNo.ColumnNo]))
            {
                observatoryNo = int.Parse(cols[colDef.ObservatoryNo.ColumnNo]);
            }

            DateTime? time = null;
            // A row of 7 fields (indices 0 to 6) leaves Time null, while a row with 8 fields
            // parses index 7.
            if (cols.Length > colDef.Time.ColumnNo)
            {
                time = ((CsvColumnDateTime)colDef.Time).Parse(cols[colDef.Time.ColumnNo]);
            }

            // Longitude and Latitude are copied as the raw column strings, not parsed into
            // numbers. The as T cast yields null when T is not compatible with
            // WlStationNaisuiEntity.
            return new WlStationNaisuiEntity()
            {
                CaseNo = wlStationKouzui.CaseNo,
                ObservatoryName = cols[colDef.ObservatoryName.ColumnNo],
                TrunkName = cols[colDef.TrunkName.ColumnNo],
                Longitude = cols[colDef.Longitude.ColumnNo],
                Latitude = cols[colDef.Latitude.ColumnNo],
                OfficeNo = officeNo,
                ObservatoryNo = observatoryNo,
                Time = time
            } as T;
        }

        /// <summary>
        /// 案件名のサンプルを返却
        /// </summary>
        /// <returns></returns>
        public override string GetCaseFolderSampleName()
        {
            // Delegates to CaseNaisuiFolder for the sample folder name.
            return CaseNaisuiFolder.GetFolderNameSample();
        }
    }
}
