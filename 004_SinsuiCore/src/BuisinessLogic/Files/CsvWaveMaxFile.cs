using System.Collections.Generic;
using System.IO;
using SinsuiCore.BuisinessLogic.Files.Columns;
using SinsuiCore.BuisinessLogic.Files.Line;
using SinsuiCore.BuisinessLogic.Result;
using MeshLib.Entity;

namespace SinsuiCore.BuisinessLogic.Files
{
    /// <summary>
    /// 堤防越水流量メッシュデータファイル(CSV) WAVEMAXフォーマット 関連
    /// </summary>
    public class CsvWaveMaxFile : CsvFile
    {

        /// <summary>フォーマットチェック処理バージョン</summary>
        public new const int FormatCheckVersion = 0;

        /// <summary>ヘッダー行: 堤防法線データ</summary>
        protected LineDataHeaderDefine LineDataHeader;

        /// <summary>ヘッダー行: 堤防法線データ</summary>
        protected class LineDataHeaderDefine : BaseLineDefine
        {
            /// <summary>
            /// Sets no line position, so LineInfo stays unset here; the Takashio and Tsunami header
            /// definitions assign it in their own constructors.
            /// </summary>
            public LineDataHeaderDefine()
            {

            }
        }

        /// <summary>メッシュ行: 堤防法線データ</summary>
        protected LineDataDefine LineData;

        /// <summary>メッシュ行: 堤防法線データ</summary>
        protected class LineDataDefine : BaseLineDefine
        {

            /// <summary>列定義</summary>
            public ColDefine Col = new ColDefine();

            /// <summary>コンストラクタ</summary>
            public LineDataDefine()
            {

            }

            /// <summary>列定義</summary>
            public class ColDefine : BaseColDefine
            {

                /// <summary>メッシュコード</summary>
                public CsvColumn MeshCode = new CsvColumnMeshCode(0);
            }
        }

        /// <summary>メッシュ数ヘッダー定義</summary>
        protected LineMeshCountHeaderDefine LineMeshCountHeader = new LineMeshCountHeaderDefine();

        /// <summary>メッシュ数ヘッダー定義</summary>
        protected class LineMeshCountHeaderDefine : BaseLineDefine
        {
            public LineMeshCountHeaderDefine()
            {
                LineInfo = new CsvLine(0, 1);
            }
        }

        /// <summary>メッシュ数行定義</summary>
        protected LineMeshCountDefine LineMeshCount = new LineMeshCountDefine();

        /// <summary>メッシュ数行定義</summary>
        protected class LineMeshCountDefine : BaseLineDefine
        {

            /// <summary>列定義</summary>
            public ColDefine Col = new ColDefine();

            /// <summary>コンストラクタ</summary>
            public LineMeshCountDefine()
            {
                LineInfo = new CsvLine(1, Col);
            }

            /// <summary>列定義</summary>
            public new class ColDefine : BaseColDefine
            {

                /// <summary>メッシュ数</summary>
                public CsvColumn MeshCount = new CsvColumnInt(0, 1, null, 0, null);
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="filePath"></param>
        public CsvWaveMaxFile(string filePath) : base(filePath)
        {

        }

        /// <summary>データ行数をカウント</summary>
        private int MeshCount;

        /// <summary>メッシュ行数をカウント</summary>
        private int MeshLineCount;

        /// <summary>
        /// フォーマットチェック: ファイル単位の処理
        /// </summary>
        /// <param name="reader"></param>
        protected override List<FormatCheckResultInfo> CheckFormatLines(StreamReader reader)
        {
            // The base pass runs first, and the mismatch test below relies on it having driven the
            // per-line CheckFormatLine override. That override sets MeshCount and increments
            // MeshLineCount, so both totals are final only after this call returns.
            List<FormatCheckResultInfo> listResultInfo = base.CheckFormatLines(reader);

            // データ行メッシュ数が合っていなかったら
            if (MeshCount != MeshLineCount)
            {
                // Every mismatch adds to the shared error count, even when its message is not
                // recorded.
                FormatCheckErrorCount++;
                // Messages are capped at 100. A file whose earlier checks already pushed the count
                // past 100 gets no mismatch message, though the count still rises.
                if (FormatCheckErrorCount <= 100)
                {
                    listResultInfo.Add(new FormatCheckResultInfo(ResultCode.NG,
                        "堤防前面メッシュ数と堤防前面メッシュ行数が一致しません。堤防前面メッシュ数、堤防前面メッシュ行のいずれかを修正してください。"));
                }
            }

            return listResultInfo;
        }

        /// <summary>
        /// フォーマットチェック: 行単位の処理
        /// </summary>
        /// <param name="cols"></param>
        /// <returns></returns>
        protected override List<FormatCheckResultInfo> CheckFormatLine(string[] cols)
        {

            // ヘッダー行1行目 メッシュ数のカウント
            if (CurrentLineNo == LineMeshCountHeader.LineInfo.LineNo)
            {
                return CheckFormatLine(cols, LineMeshCountHeader.LineInfo.ColCount, LineMeshCountHeader.LineInfo.ColInfos);
            }

            // メッシュ行数
            if (CurrentLineNo == LineMeshCount.LineInfo.LineNo)
            {
                List<FormatCheckResultInfo> listResultInfo = CheckFormatLine(cols, LineMeshCount.LineInfo.ColCount, LineMeshCount.LineInfo.ColInfos);

                if (IsOK(listResultInfo))
                {
                    // The count is parsed only after the column check passes, so int.Parse sees a
                    // value the column rules accepted. If the check fails, MeshCount keeps its
                    // earlier value, which is 0 on a fresh instance. The final comparison then
                    // reports a mismatch unless there are no mesh rows.
                    MeshCount = int.Parse(cols[LineMeshCount.Col.MeshCount.ColumnNo]);
                }

                return listResultInfo;
            }

            // ヘッダー行2行目 データのチェック
            if (CurrentLineNo == LineDataHeader.LineInfo.LineNo)
            {
                return CheckFormatLine(cols, LineDataHeader.LineInfo.ColCount, LineDataHeader.LineInfo.ColInfos);
            }

            // データ行のチェック
            List<FormatCheckResultInfo> listResultInfoLine = CheckFormatLine(cols, LineData.LineInfo.ColCount, LineData.LineInfo.ColInfos);

            // メッシュの連続性チェック
            if (IsOK(listResultInfoLine))
            {
                // Any line other than 0, 1 and 2 reaches this point as a mesh row. The entity is
                // built only from rows that passed the column check, because DataLine2Entity
                // parses coordinates with double.Parse and could throw on a malformed value.
                MeshEntity meshEntity = DataLine2Entity<MeshEntity>(cols);
                FormatCheckResultInfo result = CheckFourCorners(meshEntity);
                // A null result means the corner check found nothing, so only an actual finding is
                // appended to this row's results.
                if (result != null)
                {
                    listResultInfoLine.Add(result);
                }
            }

            MeshLineCount++;
            return listResultInfoLine;
        }
    }

    /// <summary>
    /// 高潮フォーマット
    /// </summary>
    public class CsvWaveMaxTakashioFile : CsvWaveMaxFile
    {

        public static string FileNameFormat
        {
            get
            {
                // Builds an anchored regex. The tripled braces emit one literal pair, so a
                // NumDigits of 3 yields [0-9]{3}, which requires exactly that many digits between
                // the prefix and _WAVEMAX followed by the extension.
                return $"^{Common.Constant.CaseTakashioFolder.Prefix}[0-9]{{{Common.Constant.CaseTakashioFolder.NumDigits}}}_WAVEMAX{Extension}$";
            }
        }

        /// <summary>2行目</summary>
        private class LineDataHeaderTakashioDefine : LineDataHeaderDefine
        {
            public LineDataHeaderTakashioDefine()
            {
                // The header has 19 columns, matching the row layout: column 0 holds the mesh
                // code, columns 1 to 10 the attributes, and columns 11 to 18 the four corner
                // longitude/latitude pairs.
                LineInfo = new CsvLine(2, 19);
            }
        }

        /// <summary>3行目</summary>
        private class LineDataTakashioDefine : LineDataDefine
        {

            public LineDataTakashioDefine()
            {
                // Col is replaced before LineInfo is built. This way the row line takes this
                // 19-column layout rather than the base ColDefine, which holds only the mesh code.
                Col = new ColTakashioDefine();
                LineInfo = new CsvLine(3, Col);
            }

            /// 列情報
            new public class ColTakashioDefine : LineDataDefine.ColDefine
            {

                /// <summary>対象台風コード</summary>
                public CsvColumn TargetTyphoon = new CsvColumnStr(1, 7, 7, true, false,
                               Common.Constant.CaseTakashioFolder.Format);

                /// <summary>最大水位(m)</summary>
                public CsvColumn MaxLevel = new CsvColumnReal(2, 1, null, 0.0, null);

                /// <summary>最大水位発生時刻</summary>
                public CsvColumn MaxWave = new CsvColumnReal(3, 1, null, 0.0, null);

                /// <summary>最大水位立上時刻</summary>
                public CsvColumn MaxWaveLaunch = new CsvColumnReal(4, 1, null, 0.0, null);

                /// <summary>最大越水量(m3/s/m)</summary>
                public CsvColumn OverTopFlowRate = new CsvColumnReal(5, null, null, 0.0, null);

                /// <summary>潮位(m)</summary>
                public CsvColumn PlanedTideLevel = new CsvColumnReal(6, null, null, 0.0, null);

                /// <summary>堤防高(m)</summary>
                public CsvColumn DikeHeight = new CsvColumnReal(7, null, null, 0.0, null);

                /// <summary>許容越水量</summary>
                public CsvColumn PermitFlowRate = new CsvColumnReal(8, null, null, 0.0, null);

                /// <summary>破堤条件</summary>
                public CsvColumn BreakFactor = new CsvColumnCode(9, new string[] { 0.ToString(), 1.ToString(), 2.ToString(), 3.ToString() });

                /// <summary>破堤時刻</summary>
                public CsvColumn BreakTime = new CsvColumnDateTime(10, true);

                /// <summary>経度(P1)</summary>
                public CsvColumn P1Lon = new CsvColumnLongitude(11);

                /// <summary>緯度(P1)</summary>
                public CsvColumn P1Lat = new CsvColumnLatitude(12);

                /// <summary>経度(P2)</summary>
                public CsvColumn P2Lon = new CsvColumnLongitude(13);

                /// <summary>緯度(P2)</summary>
                public CsvColumn P2Lat = new CsvColumnLatitude(14);

                /// <summary>経度(P3)</summary>
                public CsvColumn P3Lon = new CsvColumnLongitude(15);

                /// <summary>緯度(P3)</summary>
                public CsvColumn P3Lat = new CsvColumnLatitude(16);

                /// <summary>経度(P4)</summary>
                public CsvColumn P4Lon = new CsvColumnLongitude(17);

                /// <summary>緯度(P4)</summary>
                public CsvColumn P4Lat = new CsvColumnLatitude(18);
            }
        }

        /// <summary>コンストラクタ</summary>
        /// <param name="filePath"></param>
        public CsvWaveMaxTakashioFile(string filePath) : base(filePath) {
            // These assignments fill the LineDataHeader and LineData fields that the base class
            // leaves unassigned. CheckFormatLine reads both, so line checks depend on this
            // constructor having run.
            LineDataHeader = new LineDataHeaderTakashioDefine();
            LineData = new LineDataTakashioDefine();
        }

        /// <summary>
        /// メッシュ行→メッシュエンティティ (高潮フォーマット特化)
        /// </summary>
        /// <param name="cols"></param>
        /// <returns></returns>
        protected override T DataLine2Entity<T>(string[] cols)
        {
            // The cast holds because this constructor installed LineDataTakashioDefine, whose own
            // constructor stores a ColTakashioDefine in Col.
            LineDataTakashioDefine.ColTakashioDefine colDef = (LineDataTakashioDefine.ColTakashioDefine)LineData.Col;
            // Only the mesh code and the four corners are mapped, and the attribute columns are
            // not read here. The as T cast yields null when T is not compatible with MeshEntity.
            return new MeshEntity()
            {
                MeshCode = cols[colDef.MeshCode.ColumnNo],
                P1Coordinate = new CoordinateEntity()
                {
                    Lon = double.Parse(cols[colDef.P1Lon.ColumnNo]),
                    Lat = double.Parse(cols[colDef.P1Lat.ColumnNo])
                },
                P2Coordinate = new CoordinateEntity()
                {
                    Lon = double.Parse(cols[colDef.P2Lon.ColumnNo]),
                    Lat = double.Parse(cols[colDef.P2Lat.ColumnNo])
                },
                P3Coordinate = new CoordinateEntity()
                {
                    Lon = double.Parse(cols[colDef.P3Lon.ColumnNo]),
                    Lat = double.Parse(cols[colDef.P3Lat.ColumnNo])
                },
                P4Coordinate = new CoordinateEntity()
                {
                    Lon = double.Parse(cols[colDef.P4Lon.ColumnNo]),
                    Lat = double.Parse(cols[colDef.P4Lat.ColumnNo])
                }
            } as T;
        }
    }

    /// <summary>
    /// Tsunami variant with the same line layout as above, differing only in its file-name pattern,
    /// its 14-column row and its corner column positions.
    /// </summary>
    class CsvWaveMaxTsunamiFile : CsvWaveMaxFile
    {

        public static string FileNameFormat
        {
            get
            {
                // Same anchored pattern as the Takashio name, but built from the tsunami folder
                // prefix and digit count with the _TSUNAMIMAX suffix.
                return $"^{Common.Constant.CaseTsunamiFolder.Prefix}[0-9]{{{Common.Constant.CaseTsunamiFolder.NumDigits}}}_TSUNAMIMAX{Extension}$";
            }
        }

        /// <summary>2行目</summary>
        private class LineDataHeaderTsunamiDefine : LineDataHeaderDefine
        {
            public LineDataHeaderTsunamiDefine()
            {
                // The header has 14 columns: mesh code at 0, attributes at 1 to 5, and the four
                // corner pairs at 6 to 13.
                LineInfo = new CsvLine(2, 14);
            }
        }

        /// <summary>3行目</summary>
        private class LineDataTsunamiDefine : LineDataDefine
        {

            public LineDataTsunamiDefine()
            {
                // As in the Takashio row definition, Col is swapped in before LineInfo is built,
                // so mesh rows are checked against the 14-column layout.
                Col = new ColTsunamiDefine();
                LineInfo = new CsvLine(3, Col);
            }

            /// 列情報
            new public class ColTsunamiDefine : ColDefine
            {

                /// <summary>対象津波コード</summary>
                public CsvColumn TargetTsunami = new CsvColumnStr(1, 7, 7, true, false,
                               Common.Constant.CaseTsunamiFolder.Format);

                /// <summary>最大浸水高(D.L.m)</summary>
                public CsvColumn MaxTsunamiHeight = new CsvColumnReal(2, 1, null, 0.0, null);

                /// <summary>堤防高(m)</summary>
                public CsvColumn DikeHeight = new CsvColumnReal(3, 1, null, 0.0, null);

                /// <summary>破堤条件</summary>
                public CsvColumn BreakFactor = new CsvColumnCode(4, new string[] { 0.ToString(), 1.ToString(), 2.ToString() });

                /// <summary>破堤時刻</summary>
                public CsvColumn BreakTime = new CsvColumnDateTime(5, true);

                /// <summary>経度(P1)</summary>
                public CsvColumn P1Lon = new CsvColumnLongitude(6);

                /// <summary>緯度(P1)</summary>
                public CsvColumn P1Lat = new CsvColumnLatitude(7);

                /// <summary>経度(P2)</summary>
                public CsvColumn P2Lon = new CsvColumnLongitude(8);

                /// <summary>緯度(P2)</summary>
                public CsvColumn P2Lat = new CsvColumnLatitude(9);

                /// <summary>経度(P3)</summary>
                public CsvColumn P3Lon = new CsvColumnLongitude(10);

                /// <summary>緯度(P3)</summary>
                public CsvColumn P3Lat = new CsvColumnLatitude(11);

                /// <summary>経度(P4)</summary>
                public CsvColumn P4Lon = new CsvColumnLongitude(12);

                /// <summary>緯度(P4)</summary>
                public CsvColumn P4Lat = new CsvColumnLatitude(13);
            }
        }
        
        /// <summary>コンストラクタ</summary>
        /// <param name="filePath"></param>
        public CsvWaveMaxTsunamiFile(string filePath) : base(filePath) {
            // Installs the tsunami header and row definitions that CheckFormatLine reads.
            LineDataHeader = new LineDataHeaderTsunamiDefine();
            LineData = new LineDataTsunamiDefine();
        }

        /// <summary>
        /// メッシュ行→メッシュエンティティ (津波フォーマット特化)
        /// </summary>
        /// <param name="cols"></param>
        /// <returns></returns>
        protected override T DataLine2Entity<T>(string[] cols)
        {
            // The cast holds because the constructor installed LineDataTsunamiDefine, which puts a
            // ColTsunamiDefine in Col. Here the corner columns sit at 6 to 13 instead of 11 to 18.
            LineDataTsunamiDefine.ColTsunamiDefine colDef = (LineDataTsunamiDefine.ColTsunamiDefine)LineData.Col;
            return new MeshEntity()
            {
                MeshCode = cols[colDef.MeshCode.ColumnNo],
                P1Coordinate = new CoordinateEntity()
                {
                    Lon = double.Parse(cols[colDef.P1Lon.ColumnNo]),
                    Lat = double.Parse(cols[colDef.P1Lat.ColumnNo])
                },
                P2Coordinate = new CoordinateEntity()
                {
                    Lon = double.Parse(cols[colDef.P2Lon.ColumnNo]),
                    Lat = double.Parse(cols[colDef.P2Lat.ColumnNo])
                },
                P3Coordinate = new CoordinateEntity()
                {
                    Lon = double.Parse(cols[colDef.P3Lon.ColumnNo]),
                    Lat = double.Parse(cols[colDef.P3Lat.ColumnNo])
                },
                P4Coordinate = new CoordinateEntity()
                {
                    Lon = double.Parse(cols[colDef.P4Lon.ColumnNo]),
                    Lat = double.Parse(cols[colDef.P4Lat.ColumnNo])
                }
            } as T;
        }
    }

}
