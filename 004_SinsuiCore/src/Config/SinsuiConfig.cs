/*
 * Loads the tool's settings into a single SinsuiConfig instance: the mode options, log settings,
 * legend CSV paths and the legends read from them. Load replaces Instance and fills Options first.
 * It then reads config\SinsuiConfig.xml under the given folder when that file exists and hands the
 * document to helpers. These helpers fall back to defaults when the document is null or an entry
 * is missing or empty. Constant.ApplicationName reads Instance.Options, so Load must run before
 * it. SinsuiOptions supplies the per-mode settings, and XmlConfig the shared XPath and path
 * lookups.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using System.Xml.XPath;
using LegendLib;
using LoggerLib;
using SinsuiCore.Utility;
namespace SinsuiCore.Config {
    /// <summary>
    /// 浸水想定設定値管理クラス
    /// </summary>
    public class SinsuiConfig : XmlConfig {
        /// <summary>凡例CSV格納フォルダ</summary>
        private const string LegendCsvFolder = @".\\legend";
        /// <summary>設定情報</summary>
        internal static SinsuiConfig Instance { get; private set; }
        
        /// <summary>構成情報</summary>
        internal SinsuiOptions Options { get; set; }
        
        /// <summary>凡例CSVパス</summary>
        internal Dictionary<LegendType, string> LegendCsvPaths { get; set; }
        
        /// <summary>凡例情報</summary>
        internal Dictionary<LegendType, List<Legend>> Legends { get; set; }

        /// <summary>浸水深凡例タイプ</summary>
        internal LegendType FloodDepthLegendType { get; set; }

        /// <summary>コンストラクタ</summary>
        private SinsuiConfig() {
        }

        /// <summary>
        /// 設定ファイル読込処理
        /// </summary>
        /// <param name="folderPath">設定フォルダの親フォルダ</param>
        /// <param name="mode">稼働モード</param>
        public static void Load(string folderPath, SinsuiMode mode) {
            // A new instance is created on every call, so earlier settings are discarded rather
            // than merged. Load does not assign FloodDepthLegendType, so FloodDepthLegendCsvPath
            // and FloodDepthLegends use whatever value it holds when they are read.
            Instance = new SinsuiConfig();

            //構成情報取得
            Instance.Options = SinsuiOptions.GetOptions(mode);
            //xmlファイルを開く
            XDocument xdoc = null;
            string filepath = CreateFilePath(folderPath);
            // A missing file leaves xdoc null, and every setting below then takes its default.
            if (File.Exists(filepath)) xdoc = XDocument.Load(filepath);

            //ログ出力レベル取得
            LogWriter.Init(GetLogLevel(xdoc));
            //テストログ出力判断取得
            TestLog.Init(GetTest(xdoc));
            
            //凡例CSVファイルパス取得
            Instance.LegendCsvPaths = GetLegendCsvPaths(xdoc);
            //凡例取得
            Instance.Legends = LoadLegends(Instance.LegendCsvPaths, mode);
        }

        /// <summary>
        /// 設定ファイルパス作成
        /// </summary>
        /// <param name="folderPath">設定フォルダの親フォルダ</param>
        /// <returns>設定ファイルパス</returns>
        private static string CreateFilePath(string folderPath) {
            // For a folderPath of app, this yields app\config\SinsuiConfig.xml.
            return Path.Combine(folderPath, @"config", "SinsuiConfig.xml");
        }

        /// <summary>
        /// ログ出力レベルを取得する
        /// </summary>
        /// <param name="xdoc">設定ファイルデータ</param>
        /// <returns>ログ出力レベル</returns>
        private static LogLevel GetLogLevel(XDocument xdoc) {
            // The default is the name of LogLevel.None, so a missing entry ends up as None.
            string level = XmlConfig.GetSettingString(xdoc, "/sinsui/log/level", LogLevel.None.ToString());
            foreach (var l in Logger.LogLevels) {
                // Names are compared after ToUpper, so "none" and "NONE" both match LogLevel.None.
                // Text that matches no level falls through to None.
                if (l.ToString().ToUpper() == level.ToUpper()) return l;
            }
            return LogLevel.None;
        }

        /// <summary>
        /// テストログ出力有無を取得する
        /// </summary>
        /// <param name="xdoc">設定ファイルデータ</param>
        /// <returns>True：テストログを出力する</returns>
        private static bool GetTest(XDocument xdoc) {
            string test = XmlConfig.GetSettingString(xdoc, "/sinsui/test", string.Empty);
            // Only the exact lower-case text true enables test logging; "True" or "1" give false.
            if (!string.IsNullOrEmpty(test) && test.Equals("true")) return true;
            return false;
        }
        
        /// <summary>
        /// 凡例CSVファイルパスを取得する
        /// </summary>
        /// <param name="xdoc">設定ファイルデータ</param>
        /// <returns>凡例タイプ毎のCSVパス</returns>
        private static Dictionary<LegendType, string> GetLegendCsvPaths(XDocument xdoc) {
            // Each of the four legend types gets an entry. ReadFilePath returns the configured
            // file's full path when that file exists, and the default path otherwise.
            Dictionary<LegendType, string> paths = new Dictionary<LegendType, string>();
            string path1 = XmlConfig.ReadFilePath(xdoc, "/sinsui/legend/flooddepth1", Path.Combine(LegendCsvFolder, "legend_flooddepth1.csv"));
            paths.Add(LegendType.FloodDepth1, path1);
            string path2 = XmlConfig.ReadFilePath(xdoc, "/sinsui/legend/flooddepth2", Path.Combine(LegendCsvFolder, "legend_flooddepth2.csv"));
            paths.Add(LegendType.FloodDepth2, path2);
            string path3 = XmlConfig.ReadFilePath(xdoc, "/sinsui/legend/flowspeed", Path.Combine(LegendCsvFolder, "legend_flowspeed.csv"));
            paths.Add(LegendType.FlowSpeed, path3);
            string path4 = XmlConfig.ReadFilePath(xdoc, "/sinsui/legend/floodtime", Path.Combine(LegendCsvFolder, "legend_floodtime.csv"));
            paths.Add(LegendType.FloodTime, path4);
            return paths;
        }

        /// <summary>
        /// 凡例リスト読込
        /// </summary>
        /// <param name="paths">CSVパスリスト</param>
        /// <param name="mode">稼働モード</param>
        /// <returns>凡例タイプ毎の凡例リスト</returns>
        private static Dictionary<LegendType, List<Legend>> LoadLegends(Dictionary<LegendType, string> paths, SinsuiMode mode) {
            // Each call pairs a CSV path with a built-in Legend list. In every list, the first
            // entry's last argument is double.MinValue and the last arguments then rise;
            // FloodDepth1, for example, goes 0, 0.5, 3, 5, 10, 20.
            Dictionary<LegendType, List<Legend>> list = new Dictionary<LegendType, List<Legend>>();
            List<Legend> lg1 = LegendManager.LoadLegend(paths[LegendType.FloodDepth1], new List<Legend>() {
                new Legend(0, 0, 0, 0, double.MinValue),
                new Legend(247, 245, 169, 255, 0),
                new Legend(255, 216, 192, 255, 0.5),
                new Legend(255, 183, 183, 255, 3),
                new Legend(255, 145, 145, 255, 5),
                new Legend(242, 133, 201, 255, 10),
                new Legend(220, 122, 220, 255, 20)});
            list.Add(LegendType.FloodDepth1, lg1);
            List<Legend> lg2 = LegendManager.LoadLegend(paths[LegendType.FloodDepth2], new List<Legend>() {
                new Legend(0, 0, 0, 0, double.MinValue),
                new Legend(255, 255, 179, 255, 0),
                new Legend(247, 245, 169, 255, 0.3),
                new Legend(248, 225, 166, 255, 0.5),
                new Legend(255, 216, 192, 255, 1),
                new Legend(255, 183, 183, 255, 3),
                new Legend(255, 145, 145, 255, 5),
                new Legend(242, 133, 201, 255, 10),
                new Legend(220, 122, 220, 255, 20)});
            list.Add(LegendType.FloodDepth2, lg2);
            List<Legend> lg3 = LegendManager.LoadLegend(paths[LegendType.FlowSpeed], new List<Legend>() {
                new Legend(0, 0, 0, 0, double.MinValue),
                new Legend(0, 0, 159, 255, 0.01),
                new Legend(0, 136, 255, 255, 0.5),
                new Legend(127, 255, 255, 255, 1),
                new Legend(255, 255, 127, 255, 1.5),
                new Legend(255, 127, 127, 255, 2),
                new Legend(255, 0, 0, 255, 2.5),
                new Legend(255, 0, 255, 255, 3)});
            list.Add(LegendType.FlowSpeed, lg3);
            // The FloodTime thresholds are written as products: 12 * 60 = 720, 24 * 60 = 1440, 7 *
            // 24 * 60 = 10080 and 4 * 7 * 24 * 60 = 40320.
            List<Legend> lg4 = LegendManager.LoadLegend(paths[LegendType.FloodTime], new List<Legend>() {
                new Legend(0, 0, 0, 0, double.MinValue),
                new Legend(160, 210, 255, 255, 1),
                new Legend(0, 65, 255, 255, 12 * 60),
                new Legend(250, 245, 0, 255, 24 * 60),
                new Legend(255, 153, 0, 255, 3 * 24 * 60),
                new Legend(255, 40, 0, 255, 7 * 24 * 60),
                new Legend(180, 0, 104, 255, 2 * 7 * 24 * 60),
                new Legend(96, 0, 96, 255, 4 * 7 * 24 * 60), });
            list.Add(LegendType.FloodTime, lg4);
            return list;
        }

        /// <summary>浸水深凡例CSVパス</summary>
        public string FloodDepthLegendCsvPath { get { return LegendCsvPaths[FloodDepthLegendType]; } }
        /// <summary>浸水深凡例情報</summary>
        public List<Legend> FloodDepthLegends { get { return Legends[FloodDepthLegendType]; } }

    }

    /// <summary>
    /// 等高線変換系統設定値管理クラス
    /// </summary>
    public class SinsuiOptions {
        /// <summary>変換処理の種類</summary>
        public SinsuiMode Mode { get; private set; }
        /// <summary>アプリケーション名(詳細)</summary>
        public string ApplicationSubName { get; private set; }
        /// <summary>ケースファイル名プレフィックス</summary>
        public string CasePrefix { get; private set; }

        /// <summary>
        /// 系統に対応した構成情報を取得する
        /// </summary>
        /// <param name="mode">変換処理の種類</param>
        /// <returns>構成情報</returns>
        public static SinsuiOptions GetOptions(SinsuiMode mode) {
            SinsuiOptions result = null;
            switch (mode) {
                // Kozui is the only mode handled, so any other mode leaves result null and the
                // next line throws.
                case SinsuiMode.Kozui: result = GetFloodOptions(); break;
            }
            result.Mode = mode;
            return result;
        }

        /// <summary>
        /// 洪水モードの時の構成情報を取得する
        /// </summary>
        /// <returns>洪水構成情報</returns>
        private static SinsuiOptions GetFloodOptions() {
            // The BP prefix matches Constant.CasePrefix.Kozui and the start of
            // Constant.KozuiCaseFormat.
            SinsuiOptions ops = new SinsuiOptions() {
                ApplicationSubName = "洪水",
                CasePrefix = "BP",
            };
            return ops;
        }
    }

    /// <summary>
    /// XmlConfigureファイル読込み用基底クラス
    /// </summary>
    public class XmlConfig {
        /// <summary>
        /// 設定値を取得する
        /// </summary>
        /// <param name="xdoc">設定ファイルデータ</param>
        /// <param name="xpath">取得したい設定のxpath</param>
        /// <param name="defaultValue">デフォルト値</param>
        /// <returns>設定値</returns>
        protected static string GetSettingString(XNode xdoc, string xpath, string defaultValue) {
            // A null document, a missing element and an element with empty text all return
            // defaultValue. XPathSelectElement takes the first matching element, and Value joins
            // all of its descendant text.
            if (xdoc == null) return defaultValue;
            string result = defaultValue;
            var c = xdoc.XPathSelectElement(xpath);
            if (c == null) {
                return defaultValue;
            } else {
                if (string.IsNullOrEmpty(c.Value)) {
                    result = defaultValue;
                } else {
                    result = c.Value;
                }
            }
            return result;
        }

        /// <summary>
        /// Xmlファイル記述からファイルパスを読込む
        /// </summary>
        /// <param name="xnode">xmlの読み込み元</param>
        /// <param name="xpath">xpath</param>
        /// <param name="defaultValue">ファイルが読めなかった場合に返すパス</param>
        /// <returns>実パス(ファイルが無かった場合にはdefaultValueを返す)</returns>
        protected static string ReadFilePath(XNode xnode, string xpath, string defaultValue) {
            // A path that does not exist comes back as defaultValue without being made absolute,
            // while an existing path is expanded with GetFullPath. For example, an unset entry
            // whose default file exists is returned as that file's full path.
            string fn = GetSettingString(xnode, xpath, defaultValue);
            if (!File.Exists(fn)) {
                return defaultValue;
            }
            return Path.GetFullPath(fn);
        }
    }
}
