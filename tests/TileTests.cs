/*
 * Runs the conversion panels end to end on a private copy of the sample data, then checks their
 * reports, output files and pixel colours. ConvertTree builds the temporary tree, writes a config
 * that points at copied legend CSVs, and reloads SinsuiConfig. Each TileTests instance gets its
 * own tree and deletes it on Dispose. Tests call Checked to get a format-checked DataManager and
 * Run to drive a panel the way FrmMain does. They read colours back through Pixel, SimplePixel and
 * TilePixel and compare them with Level entries of the current legends.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using LegendLib;
using SinsuiCore.BuisinessLogic;
using SinsuiCore.Config;
using SinsuiCore.View;
using SinsuiCore.View.Control;
using Xunit;

namespace SinsuiTests
{
    /// <summary>
    /// 変換系のテストは設定（SinsuiConfig）と代表メッシュ（GlobalValue）を共有するため、他と並行させない
    /// </summary>
    [CollectionDefinition("変換", DisableParallelization = true)]
    public class ConvertCollection
    {
    }

    /// <summary>
    /// tests/data/KOUZUI を一時フォルダに複写し、凡例CSVを一時フォルダに置いて config\SinsuiConfig.xml で指定する
    /// </summary>
    internal sealed class ConvertTree : IDisposable
    {
        /// <summary>
        /// Legend and data CSVs are read and rewritten in code page 932, so edits keep their
        /// encoding.
        /// </summary>
        internal static readonly Encoding Sjis = Encoding.GetEncoding(932);
        /// <summary>
        /// A fresh GUID per instance keeps trees from different instances apart, and Dispose
        /// removes everything under Root.
        /// </summary>
        internal readonly string Root = Path.Combine(Path.GetTempPath(), "sinsui_cv_" + Guid.NewGuid().ToString("N"));
        internal string Kouzui => Path.Combine(Root, "KOUZUI");
        /// <summary>
        /// Fixed river path inside the copied sample data; the CHECK output and the OFFICIAL\MAXALL
        /// input both live under it.
        /// </summary>
        internal string Kasen => Path.Combine(Kouzui, "810001", "81001", "shinsui-00001", "W-L2", "8100000001");
        internal string OfficialMaxAll => Path.Combine(Kasen, "OFFICIAL", "MAXALL");
        internal string Legend(string name) => Path.Combine(Root, "legend", "legend_" + name + ".csv");

        internal ConvertTree()
        {
            // The data folder is looked up under the working directory, not under Root.
            Copy(Path.Combine(Directory.GetCurrentDirectory(), "data", "KOUZUI"), Kouzui);
            // 既定の凡例（起動時に作られる .\legend）を複写し、その場所を設定ファイルで指す
            SinsuiConfig.Load(Directory.GetCurrentDirectory(), SinsuiMode.Kozui);
            Directory.CreateDirectory(Path.Combine(Root, "legend"));
            var names = new[] { "flooddepth1", "flooddepth2", "flowspeed", "floodtime" };
            foreach (var n in names)
            {
                // The source path is relative, so it reads the working directory's legend folder
                // filled by the first Load, not the copy under Root.
                File.Copy(Path.Combine("legend", "legend_" + n + ".csv"), Legend(n));
            }
            Directory.CreateDirectory(Path.Combine(Root, "config"));
            // Each legend name becomes an element holding the absolute path of its copy, e.g.
            // <flowspeed>…\legend\legend_flowspeed.csv</flowspeed>.
            File.WriteAllText(Path.Combine(Root, "config", "SinsuiConfig.xml"),
                "<sinsui><legend>" + string.Concat(names.Select(n => $"<{n}>{Legend(n)}</{n}>")) + "</legend></sinsui>");
            // Reloading from Root makes the configuration use the copied legends, so tests may
            // edit or delete them without touching the working directory.
            SinsuiConfig.Load(Root, SinsuiMode.Kozui);
        }

        public void Dispose()
        {
            // Recursive delete removes the copied data, generated tiles and config together.
            Directory.Delete(Root, true);
        }

        private static void Copy(string src, string dst)
        {
            Directory.CreateDirectory(dst);
            // Copies files first, then each subfolder under the same name; File.Copy throws if a
            // target file already exists.
            foreach (var f in Directory.GetFiles(src)) File.Copy(f, Path.Combine(dst, Path.GetFileName(f)));
            foreach (var d in Directory.GetDirectories(src)) Copy(d, Path.Combine(dst, Path.GetFileName(d)));
        }

        /// <summary>FrmMain と同じく管理クラスを作り、フォーマットチェックを通す</summary>
        internal DataManager Checked(string path)
        {
            var manager = DataManagerFactory.Factory(path, SinsuiMode.Kozui);
            Prepare(manager);
            using (var panel = new ucFormatCheck { SetProgress = (m, v) => { } })
            {
                // The format check must return true, otherwise the test fails here before any
                // conversion runs.
                Assert.True(panel.CheckAsync(manager));
            }
            return manager;
        }

        /// <summary>FrmMain がパネルを動かす前の準備（キャンセル制御、進捗初期化）</summary>
        internal static void Prepare(DataManager manager)
        {
            // Each run gets a new token source and reset progress info, as FrmMain does before
            // starting a panel.
            manager.CancelSource = new CancellationTokenSource();
            manager.InitProgInfo();
        }

        /// <summary>パネルの処理を FrmMain と同じ呼び方で走らせ、レポート文字列を返す</summary>
        internal static string Run<T>(DataManager manager, Action<T, object> job) where T : ucReportPanel, new()
        {
            Prepare(manager);
            // SetProgress is a no-op, so the panel runs without the main form.
            using (var panel = new T { SetProgress = (m, v) => { } })
            {
                job(panel, manager);
                // The report text is read before the panel is disposed; Single fails if txtReport
                // is missing.
                return panel.Controls.Find("txtReport", true).Single().Text;
            }
        }

        internal static Color Pixel(string png, int x, int y)
        {
            using (var bmp = new Bitmap(png))
            {
                return bmp.GetPixel(x, y);
            }
        }

        internal static Color Rgb(Legend legend)
        {
            // Alpha is forced to 255 whatever the legend holds, so colours compare against opaque
            // PNG pixels.
            return Color.FromArgb(255, legend.LegendColor.R, legend.LegendColor.G, legend.LegendColor.B);
        }
    }

    /// <summary>
    /// 簡易タイル作成、タイルデータ、凡例選択
    /// </summary>
    [Collection("変換")]
    public class TileTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new class instance for each fact, so every test starts from a fresh copy
        /// and config.
        /// </summary>
        private readonly ConvertTree tree = new ConvertTree();

        public void Dispose()
        {
            tree.Dispose();
        }

        private string SimplePng(string folder) => Path.Combine(tree.Kasen, "CHECK", "CHECK_PNG", folder, "53394611.png");

        private static string MakeSimpleTile(DataManager manager) =>
            ConvertTree.Run<ucMakeSimpleTile>(manager, (p, m) => p.MakeSimpleTileAsync(m));

        /// <summary>3次メッシュ 53394611 の簡易タイル（50x50、下端が Y4=0）でのメッシュの画素</summary>
        private Color SimplePixel(int y4, int x4) => ConvertTree.Pixel(SimplePng("MAXALL"), x4 * 5 + 2, (9 - y4) * 5 + 2);

        /// <summary>
        /// Rank 0 is read from list entry 1, so entry 0 of the legend list is never used as a band
        /// here.
        /// </summary>
        private static Color Level(LegendType type, int rank) => ConvertTree.Rgb(SinsuiConfig.Instance.Legends[type][rank + 1]);

        [Fact]
        public void SimpleTile_WritesPngPerThirdMeshAndDataListAndReportsThem()
        {
            var manager = tree.Checked(tree.OfficialMaxAll);

            var report = MakeSimpleTile(manager);

            foreach (var folder in new[] { "MAXALL", "MAXALL_TIME" })
            {
                var dir = Path.Combine(tree.Kasen, "CHECK", "CHECK_PNG", folder);
                // Each folder must hold exactly the PNG for third mesh 53394611 and dataList.js,
                // compared in sorted order.
                Assert.Equal(new[] { "53394611.png", "dataList.js" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(f => f));
                Assert.Contains($"OK 簡易タイルを作成しました。[{dir}]", report);
            }
            Assert.Contains("簡易タイル作成が完了しました。 (OK:2 件、NG: 0 件)", report);
            // Only the leading part of the entry is compared: the PNG name followed by the first
            // coordinates of mesh 53394611.
            Assert.Contains("['53394611.png', 139.7625, 35.675, 139.775,", File.ReadAllText(Path.Combine(Path.GetDirectoryName(SimplePng("MAXALL")), "dataList.js")));
            // 0.8m と 1.2m は 0.5m～、0.4m は 0m～ の色（標準凡例）
            Assert.Equal(Level(LegendType.FloodDepth1, 1), SimplePixel(0, 0));
            // Each mesh covers a 5x5 block of the 50x50 image, and rows count from the top. So
            // SimplePixel(0, 1) reads pixel (7, 47), the centre of the second mesh in the bottom
            // row. The (2, 47) read below is the bottom-left mesh of MAXALL_TIME.
            Assert.Equal(Level(LegendType.FloodDepth1, 1), SimplePixel(0, 1));
            Assert.Equal(Level(LegendType.FloodDepth1, 0), SimplePixel(1, 0));
            // 連続排水完了時刻 60分 は浸水継続時間凡例の 1分～
            Assert.Equal(Level(LegendType.FloodTime, 0), ConvertTree.Pixel(SimplePng("MAXALL_TIME"), 2, 47));
        }

        [Fact]
        public void Tile_PaintsEachMeshInItsLegendColourAtItsPlace()
        {
            var manager = tree.Checked(tree.OfficialMaxAll);

            var report = ConvertTree.Run<ucConvertData>(manager, (p, m) => p.ConvertTileAsync(m));

            var root = Path.Combine(tree.OfficialMaxAll, "MAXALL_PNG");
            Assert.Contains($"OK タイルデータへ変換しました。[{Path.Combine(root, "MAXALL")}]", report);
            Assert.Contains($"OK タイルデータへ変換しました。[{Path.Combine(root, "MAXALL_TIME")}]", report);
            // Tile folders for zoom levels 5 to 17, thirteen in all, are compared as sorted
            // strings.
            Assert.Equal(Enumerable.Range(5, 13).Select(z => z.ToString()).OrderBy(z => z),
                Directory.GetDirectories(Path.Combine(root, "MAXALL")).Select(Path.GetFileName).OrderBy(z => z));
            // These points fall in the bottom-left mesh, the mesh above it and the second mesh of
            // the bottom row. They must show the same bands as SimplePixel(0,0), (1,0) and (0,1).
            Assert.Equal(Level(LegendType.FloodDepth1, 1), TilePixel(root, 17, 139.763125, 35.67542));
            Assert.Equal(Level(LegendType.FloodDepth1, 0), TilePixel(root, 17, 139.763125, 35.67625));
            Assert.Equal(Level(LegendType.FloodDepth1, 1), TilePixel(root, 12, 139.764375, 35.67542));
        }

        /// <summary>Webメルカトルの {z}\{x}\{y}.png で経緯度の位置の画素を読む</summary>
        private static Color TilePixel(string root, int z, double lon, double lat)
        {
            // n is the world width in pixels at zoom z, and x and y are global pixel coordinates.
            // Dividing by 256 gives the tile index, and the remainder gives the offset within the
            // tile. E.g. at zoom 0, lon 0 and lat 0 give x = y = 128, the centre of tile 0\0\0.
            var n = 256 * Math.Pow(2, z);
            var x = (lon + 180) / 360 * n;
            var sin = Math.Sin(lat * Math.PI / 180);
            var y = (0.5 - Math.Log((1 + sin) / (1 - sin)) / (4 * Math.PI)) * n;
            var png = Path.Combine(root, "MAXALL", z.ToString(), ((int)(x / 256)).ToString(), (int)(y / 256) + ".png");
            return ConvertTree.Pixel(png, (int)(x % 256), (int)(y % 256));
        }

        [Fact]
        public void LegendDialog_ShowsBothLegendsAndChoiceColoursTheRemadeTiles()
        {
            var manager = tree.Checked(tree.OfficialMaxAll);
            MakeSimpleTile(manager);
            Assert.Equal(Level(LegendType.FloodDepth1, 1), SimplePixel(0, 0));

            using (var dlg = new SelectLegendDialog())
            {
                // The dialog is shown modelessly, so the test can read its controls and click OK
                // itself.
                dlg.Show();
                Assert.True(((RadioButton)dlg.Controls.Find("rdoStandard", true).Single()).Checked);
                Assert.Equal(6, dlg.Controls.Find("ucLegendStandard", true).Single().Controls.Find("pnlLegend", true).Single().Controls.Count);
                Assert.Equal(8, dlg.Controls.Find("ucLegendDetail", true).Single().Controls.Find("pnlLegend", true).Single().Controls.Count);
                ((RadioButton)dlg.Controls.Find("rdoDetail", true).Single()).Checked = true;
                ((Button)dlg.Controls.Find("btnOK", true).Single()).PerformClick();
            }
            // Choosing the detail radio button and pressing OK switches the configured flood-depth
            // legend to FloodDepth2.
            Assert.Equal(LegendType.FloodDepth2, SinsuiConfig.Instance.FloodDepthLegendType);

            // This second run must recolour the existing tiles with the newly chosen legend.
            MakeSimpleTile(manager);

            // 詳細凡例では 0.8m は 0.5m～、0.4m は 0.3m～
            Assert.Equal(Level(LegendType.FloodDepth2, 2), SimplePixel(0, 0));
            Assert.Equal(Level(LegendType.FloodDepth2, 1), SimplePixel(1, 0));
        }

        [Fact]
        public void SecondRun_ReportsMadeTilesUntilTheLegendFileChanges()
        {
            var manager = tree.Checked(tree.OfficialMaxAll);
            MakeSimpleTile(manager);
            var marker = Path.Combine(Path.GetDirectoryName(SimplePng("MAXALL")), "marker.txt");
            // The marker sits inside the MAXALL output folder, so it survives only while that
            // folder is not rebuilt.
            File.WriteAllText(marker, "x");

            var report = MakeSimpleTile(manager);

            // 作り直すと出力フォルダごと消えるので、目印が残れば作成済みとして報告された
            Assert.True(File.Exists(marker));
            Assert.Contains("簡易タイル作成が完了しました。 (OK:2 件、NG: 0 件)", report);

            // 凡例CSVの 0.5m～ の色を変えて起動し直す
            var lines = File.ReadAllLines(tree.Legend("flooddepth1"), ConvertTree.Sjis);
            // Line index 2 holds the 0.5 m band, and the assertion below shows its first three
            // fields are taken as R, G and B.
            lines[2] = "10,20,30,255,0.5";
            File.WriteAllLines(tree.Legend("flooddepth1"), lines, ConvertTree.Sjis);
            // Reloading picks up the changed CSV, as a restart would.
            SinsuiConfig.Load(tree.Root, SinsuiMode.Kozui);

            MakeSimpleTile(manager);

            // The changed legend forces a rebuild, which deletes the output folder and the marker
            // with it.
            Assert.False(File.Exists(marker));
            Assert.Equal(Color.FromArgb(255, 10, 20, 30), SimplePixel(0, 0));
        }

        [Fact]
        public void RankRule_BoundaryValueTakesTheUpperBandAndTopBandIsOpen()
        {
            // 浸水深を境界値 0.5m、最上位の境界 20m、最下位の境界 0m に置き換える
            var csv = Path.Combine(tree.OfficialMaxAll, "MAXALL_CSV", "MAXALL.CSV");
            var lines = File.ReadAllLines(csv, ConvertTree.Sjis);
            var depths = new[] { "0.5", "20", "0" };
            for (var i = 0; i < 3; i++)
            {
                // Data rows start at line index 3 and column index 2 holds the depth, so the first
                // three meshes get 0.5, 20 and 0.
                var cols = lines[i + 3].Split(',');
                cols[2] = depths[i];
                lines[i + 3] = string.Join(",", cols);
            }
            File.WriteAllLines(csv, lines, ConvertTree.Sjis);
            var manager = tree.Checked(tree.OfficialMaxAll);

            MakeSimpleTile(manager);

            // Boundary 0.5 takes rank 1 rather than 0, 20 m lands in the top rank 5, and 0 stays
            // in rank 0.
            Assert.Equal(Level(LegendType.FloodDepth1, 1), SimplePixel(0, 0));
            Assert.Equal(Level(LegendType.FloodDepth1, 5), SimplePixel(0, 1));
            Assert.Equal(Level(LegendType.FloodDepth1, 0), SimplePixel(1, 0));
        }

        [Fact]
        public void Legends_ConfiguredPathIsUsedOnlyWhenTheFileExists()
        {
            File.Delete(tree.Legend("flowspeed"));

            SinsuiConfig.Load(tree.Root, SinsuiMode.Kozui);

            // A configured path whose file exists is kept as it stands.
            Assert.Equal(tree.Legend("flooddepth1"), SinsuiConfig.Instance.LegendCsvPaths[LegendType.FloodDepth1]);
            // 無いファイルを指す設定は使わず、既定の legend\ の凡例（無ければ組込み凡例から作る）を読む
            Assert.False(File.Exists(tree.Legend("flowspeed")));
            Assert.True(File.Exists(SinsuiConfig.Instance.LegendCsvPaths[LegendType.FlowSpeed]));
            // The fallback flow-speed legend loads with 8 entries.
            Assert.Equal(8, SinsuiConfig.Instance.Legends[LegendType.FlowSpeed].Count);
        }
    }
}
