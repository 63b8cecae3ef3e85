/*
 * Handles a variant of the station file with a wider layout. The constructor swaps in header and
 * data definitions with six header columns and seven data columns, and the entity mapper fills a
 * WlStationKozuiEntity from those columns. Entities are built only after a line's checks pass, so
 * the number and time conversions follow the column checks.
 */
using SinsuiCore.BuisinessLogic.Entities;
using SinsuiCore.BuisinessLogic.Files.Columns;
using SinsuiCore.Common;
using System;
using System.Linq;
using CsvColumn = SinsuiCore.BuisinessLogic.Files.Columns.CsvColumn;

namespace SinsuiCore.BuisinessLogic.Files
{
    /// <summary>
    /// 破堤点と水位観測所の関係データ
    /// </summary>
    internal class CsvWlStationKozuiFile : CsvWlStationFile
    {
        #region 初期化処理

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        public CsvWlStationKozuiFile(string filePath) : base(filePath)
        {
            // These replace the definitions created by the base field initializers.
            // CheckFormatLine and LoadCases read them through the protected fields.
            LineHeader = new LineHeaderKozuiDefine();
            LineData = new LineDataKozuiDefine();
        }

        protected override T DataColsToEntity<T>(string[] cols)
        {
            var baseEntity = base.DataColsToEntity<T>(cols);
            var entity = new WlStationKozuiEntity();

            var col = LineData.Col as LineDataKozuiDefine.ColKozuiDefine;

            entity.CaseNo = baseEntity.CaseNo;
            entity.ObservatoryName = cols[col.ObservatoryName.ColumnNo];
            entity.RiverName = cols[col.RiverName.ColumnNo];
            entity.Position = cols[col.Position.ColumnNo];
            // These parses depend on the column checks having run. The CsvColumnInt definitions
            // allow up to 5 characters and a minimum value of 1.
            entity.OfficeNo = int.Parse(cols[col.OfficeNo.ColumnNo]);
            entity.ObservatoryNo = int.Parse(cols[col.ObservatoryNo.ColumnNo]);
            // The time column may be left off entirely, because it allows empty and so is not
            // counted in the required column count; an empty time parses to null.
            if (cols.Count() > col.Time.ColumnNo)
            {
                entity.Time = (col.Time as CsvColumnDateTime).Parse(cols[col.Time.ColumnNo]);
            }

            return entity as T;
        }
        #endregion

        #region パブリックメソッド

        /// <summary>
        /// 破堤点No形式（ケースフォルダー形式）のサンプルを返す
        /// </summary>
        /// <returns></returns>
        public override string GetCaseFolderSampleName()
        {
            // Produces "BP00000": the prefix followed by five zeros.
            return "BP" + string.Empty.PadLeft(5, '0');
        }

        #endregion

        #region 内部クラス

        protected class LineHeaderKozuiDefine : LineHeaderDefine
        {
            public LineHeaderKozuiDefine()
            {
                // The LineInfo set by the base constructor supplies the header line index 0; only
                // the column count changes, to 6.
                LineInfo = new Line.CsvLine(LineInfo.LineNo, 6);
            }
        }

        protected class LineDataKozuiDefine : LineDataDefine
        {
            public LineDataKozuiDefine()
            {
                // Col.CaseNo on the right still refers to the base ColDefine, because Col is
                // reassigned only after the initializer completes, so column index 0 carries over.
                Col = new ColKozuiDefine()
                {
                    //NACの破堤点Noとフォーマットが異なるので再設定
                    CaseNo = new CsvColumnStr(Col.CaseNo.ColumnNo, 1, null, true, false, Constant.KozuiCaseFormat),
                };
                // LineInfo is rebuilt so that ColCount and ColInfos come from the new column set.
                // With Time as the only trailing column that allows empty, and ObservatoryNo not
                // allowing it, the required count works out to 6 if GetCols returns all seven
                // columns.
                LineInfo = new Line.CsvLine(LineInfo.LineNo, Col);
            }

            public class ColKozuiDefine : ColDefine
            {
                public CsvColumn ObservatoryName = new CsvColumnStr(1, 0, 24, false, true, null);
                public CsvColumn RiverName = new CsvColumnStr(2, 0, 24, false, true, null);
                public CsvColumn Position = new CsvColumnStr(3, 0, 20, true, true, null);
                public CsvColumn OfficeNo = new CsvColumnInt(4, 0, 5, 1, null);
                public CsvColumn ObservatoryNo = new CsvColumnInt(5, 0, 5, 1, null);
                /// <summary>
                /// The true argument sets AllowEmpty on the time column.
                /// </summary>
                public CsvColumn Time = new CsvColumnDateTime(6, true);
            }
        }

        #endregion
    }
}
