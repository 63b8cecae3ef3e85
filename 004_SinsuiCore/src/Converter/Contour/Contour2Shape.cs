/*
 * Converts contour CSV text into polyline shapefiles, one set per split file of the input.
 * ConvertShape picks the split mode, asks GetContourFiles for the files to read and reads each one
 * through ReadContour. It writes each file's lines with ShapefileWriter into the folder of
 * shapefilename under the CSV's own name, adding an attribute field chosen by legend type.
 * ContourReader parses the CSV: a one-field row starts a new line and stores its value as the
 * attribute, and a three-field row adds a point to the latest line. Problems found while parsing
 * are collected in Error rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using LegendLib;
using SinsuiCore.Utility;
namespace SinsuiCore.Converter.Contour {
    /// <summary>
    /// 等高線CSV=>Shapefile変換
    /// </summary>
    public class Contour2Shape : ShapeConverter {
        /// <summary>等高線変換クラスのバージョン</summary>
        public const int ConvertVersion = 0;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="cancel">処理キャンセル用オブジェクト</param>
        public Contour2Shape(System.Threading.CancellationTokenSource cancel)
            : base(cancel) {
        }
        /// <summary>
        /// 等高線CSV=>Shapefile変換処理
        /// </summary>
        /// <param name="contourFile">変換対象CSVパス</param>
        /// <param name="shapefilename">出力するshpファイル名(変換対象CSVファイルと場所、種類は同じ)</param>
        /// <param name="type">変換対象の凡例タイプ</param>
        /// <param name="outputMode">変換モード</param>
        /// <param name="representMeshcode">変換対象CSV格納フォルダのメッシュ代表値</param>
        /// <returns>0：正常終了、-1：異常終了、その他：エラーコード</returns>
        public int ConvertShape(string contourFile, string shapefilename, LegendType type, FileSplitInfo.FileSplit outputMode, string representMeshcode) {
            // Progress is set to 0 here and reaches 100 only after every file succeeds; an early
            // -1 return reports no completion.
            NotifyProgress(contourFile, 0);
            FileSplitInfo.FileSplit mode = outputMode;
            if (outputMode == FileSplitInfo.FileSplit.Both ||
                outputMode == FileSplitInfo.FileSplit.Whole ||
                outputMode == FileSplitInfo.FileSplit.Mesh2) {
                //狭域メッシュの場合、整備局単位での変換が存在しないので、強制的にMesh3(都府県単位)で変換する
                if (FileSplitInfo.IsNarrowMesh(representMeshcode)) {
                    mode = FileSplitInfo.FileSplit.Mesh3;
                }
            }
            foreach (var contfile in GetContourFiles(contourFile, mode)) {
                var lines = ReadContour(contfile);
                // A null result stops the whole conversion with -1. Shapefiles already written for
                // earlier split files stay on disk and in OutputFiles.
                if (lines == null) return -1;
                ConfirmCancel();
                // An empty contour file is skipped, and the remaining split files are still
                // converted.
                if (!lines.Any()) continue;
                string folder = Path.GetDirectoryName(shapefilename);
                string name = Path.GetFileNameWithoutExtension(contfile);
                // Only the folder of shapefilename is used. For example, shapefilename out\a.shp
                // and contfile in\A_01.csv give the base path out\A_01.
                string path = Path.Combine(folder, name);
                var sw = new ShapefileWriter(path, ShapeTypes.Polyline);
                try {
                    sw.ShapeFileOpen();
                    var polylines = new List<ShapePolyLine>();
                    // A line with no points is still written as a record.
                    foreach (var line in lines) {
                        polylines.Add(new ShapePolyLine());
                        polylines.Last().Attr = new List<string>() { line.Attr };
                        polylines.Last().Points = line.Points;
                        if (-1 == sw.WriteShpData(polylines.Last())) {
                            WriteError = sw.ErrorMessage;
                            return -1;
                        }
                    }
                    // Each header is written after its data, and the dbf step receives every
                    // polyline built above.
                    sw.WriteShpHeader();
                    if (-1 == sw.WriteShxData()) {
                        WriteError = sw.ErrorMessage;
                        return -1;
                    }
                    sw.WriteShxHeader();
                    //フィールド情報書込
                    var df = new dbfSetting();
                    SetDbf(df, type);
                    if (-1 == sw.WriteDbfHed<ShapePolyLine>(df, polylines.ToArray())) {
                        WriteError = sw.ErrorMessage;
                        return -1;
                    }
                    sw.WritePrj();
                    ShapeFiles.AddRange(sw.GetShapeFiles());
                } finally {
                    // This runs on every exit from the try, including the -1 returns, so the
                    // writer is closed even on failure.
                    sw.ShapeFileClose();
                }
                // The path is added only after all writing for this file has succeeded; an early
                // return skips it.
                OutputFiles.Add(path);
            }
            NotifyProgress(null, 100);
            return 0;
        }

        /// <summary>
        /// テーブル情報を取得する
        /// </summary>
        /// <param name="ds">ブロックテーブルデータ</param>
        /// <param name="type">凡例タイプ</param>
        private void SetDbf(dbfSetting ds, LegendType type) {
            // FlowSpeed, and any other type not listed, adds no field here.
            switch (type) {
                case LegendType.FloodDepth1:
                case LegendType.FloodDepth2:
                    ds.AddField("浸水深", 8, 2, 'N');
                    break;
                case LegendType.FloodTime:
                    ds.AddField("浸水時間", 10, 0, 'N');
                    break;
            }
        }
    }
    /// <summary>
    /// 等高線データ読込クラス
    /// </summary>
    class ContourReader {
        /// <summary>エラーリスト</summary>
        public List<CsvReadError> Error { get; private set; } = new List<CsvReadError>();
        /// <summary>
        /// 等高線データを読み込む
        /// </summary>
        /// <param name="contorefilename">等高線csvファイル</param>
        public List<PolyLine> readContour(string contorefilename) {
            // Decodes as ASCII by default, so any non-ASCII byte comes through as '?'.
            return readContour(contorefilename, System.Text.Encoding.ASCII);
        }

        /// <summary>
        /// 等高線データを読み込む
        /// </summary>
        /// <param name="contorefilename">等高線csvファイル</param>
        /// <param name="encoding">csvのエンコード</param>
        public List<PolyLine> readContour(string contorefilename, Encoding encoding) {
            if (!File.Exists(contorefilename)) {
                this.Error.Add(CreateError(contorefilename, 0, 0, string.Format("{0} が存在しません。", contorefilename)));
                return null;
            }

            using (var sr = new System.IO.StreamReader(contorefilename, encoding)) {
                string line;
                var polygons = new List<PolyLine>();
                int lineCnt = 0;

                // Errors never stop the loop; the caller receives the lines parsed so far together
                // with the Error list.
                while ((line = sr.ReadLine()) != null) {
                    lineCnt++;
                    var st = line.Split(',');
                    // For example, the rows "1.5" then "0,135.1,35.2" give one line with Attr
                    // "1.5" and a single point at X 135.1, Y 35.2.
                    switch (st.Length) {
                        // An empty row splits into one empty field, fails TryParse and is recorded
                        // as an error.
                        case 1:
                            double d;
                            if (!double.TryParse(st[0], out d)) {
                                Error.Add(CreateError(contorefilename, lineCnt, 1, "実数[999.99999999]形式で入力してください。"));
                            } else {
                                // Attr keeps the field exactly as written, so "1.50" is not turned
                                // into "1.5". A header row followed by no point rows still yields
                                // a line with an empty Points list.
                                polygons.Add(new PolyLine() { Attr = st[0], Points = new List<dPoint>() });
                            }
                            break;
                        case 3:
                            double tmp;
                            // Error column numbers are 1-based and name the first field that
                            // failed. TryParse uses the current culture.
                            if (!double.TryParse(st[0], out tmp)) {
                                Error.Add(CreateError(contorefilename, lineCnt, 1, "実数[999.99999999]形式で入力してください。"));
                            } else if (!double.TryParse(st[1], out tmp)) {
                                Error.Add(CreateError(contorefilename, lineCnt, 2, "実数[999.99999999]形式で入力してください。"));
                            } else if (!double.TryParse(st[2], out tmp)) {
                                Error.Add(CreateError(contorefilename, lineCnt, 3, "実数[999.99999999]形式で入力してください。"));
                            } else if (!polygons.Any()) {
                                Error.Add(CreateError(contorefilename, lineCnt, 0, "等高線値の行がありません。"));
                            } else {
                                // A point row is expected only after a header row; a point row
                                // before any line is recorded as an error. The first field is
                                // validated but never stored, and only X and Y are kept.
                                polygons.Last().Points.Add(new dPoint() {
                                    X = double.Parse(st[1]),
                                    Y = double.Parse(st[2])
                                });
                            }
                            break;
                        default:
                            // Any other field count, such as two or four, is recorded as an error
                            // with column 0.
                            this.Error.Add(CreateError(contorefilename, lineCnt, 0, "要素数が異なります。"));
                            break;
                    }

                }
                return polygons;
            }
        }
        /// <summary>
        /// エラー情報生成
        /// </summary>
        private CsvReadError CreateError(string file, int line, int column, string msg) {
            return new CsvReadError() { ErrorFile = file, ErrorLine = line, ErrorColumn = column, ErrorMessage = msg };
        }
    }
}
