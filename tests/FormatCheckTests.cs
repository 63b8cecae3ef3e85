/*
 * Runs the format check on a copy of the sample flood tree and checks the results a user would
 * see. Each test obtains a manager from DataManagerFactory, sets it up through RunCheck as the
 * main form does, and runs ucFormatCheck.CheckAsync. It then reads the report list through Rows
 * and looks at the files the check leaves behind: check_ok markers in folders that passed and
 * ERROR_LOG.TXT next to bad files. Several tests first change the copied CSVs through ReplaceLine
 * or by re-encoding them, always in Shift-JIS with CRLF. The collection definition keeps these
 * tests and the folder-selection tests off parallel threads, because they share static state and
 * forms.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using SinsuiCore.BuisinessLogic;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Config;
using SinsuiCore.View.Control;
using Xunit;

namespace SinsuiTests
{
    /// <summary>
    /// フォルダ選択とフォーマットチェックのテスト（設定・代表メッシュコードの static と画面を使うため他と並行させない）
    /// </summary>
    [CollectionDefinition("フォーマットチェック", DisableParallelization = true)]
    public class FormatCheckCollection
    {
    }

    /// <summary>
    /// フォーマットチェック：tests/data/KOUZUI を一時フォルダに複写し、FrmMain と同じ呼び方でパネルから検査する
    /// </summary>
    [Collection("フォーマットチェック")]
    public class FormatCheckTests : IDisposable
    {
        /// <summary>
        /// Code page 932 is Shift-JIS. The sample CSVs are read and written in it, and
        /// FolderSelectTests uses it as well.
        /// </summary>
        internal static readonly Encoding Sjis = Encoding.GetEncoding(932);

        private readonly string tempRoot;
        private readonly string kouzui;
        private readonly string kasen;

        public FormatCheckTests()
        {
            SinsuiConfig.Load(Directory.GetCurrentDirectory(), SinsuiMode.Kozui);
            // A GUID-named root keeps the copy of one test instance apart from any other run.
            tempRoot = Path.Combine(Path.GetTempPath(), "sinsui_fc_" + Guid.NewGuid().ToString("N"));
            kouzui = CopyKouzui(tempRoot);
            kasen = KasenFolder(kouzui);
        }

        public void Dispose()
        {
            Directory.Delete(tempRoot, true);
        }

        /// <summary>tests/data/KOUZUI を root の下へ複写し、その KOUZUI のパスを返す</summary>
        internal static string CopyKouzui(string root)
        {
            var dst = Path.Combine(root, "KOUZUI");
            // The source is data/KOUZUI under the current directory, which is expected to be the
            // test output folder.
            CopyTree(Path.Combine(Directory.GetCurrentDirectory(), "data", "KOUZUI"), dst);
            return dst;
        }

        /// <summary>
        /// This is a recursive copy. File.Copy is called without overwrite, so it relies on dst
        /// being new.
        /// </summary>
        internal static void CopyTree(string src, string dst)
        {
            Directory.CreateDirectory(dst);
            foreach (var f in Directory.GetFiles(src))
            {
                File.Copy(f, Path.Combine(dst, Path.GetFileName(f)));
            }
            foreach (var d in Directory.GetDirectories(src))
            {
                CopyTree(d, Path.Combine(dst, Path.GetFileName(d)));
            }
        }

        /// <summary>河川コードフォルダ（KOUZUI\810001\81001\shinsui-00001\W-L2\8100000001）</summary>
        internal static string KasenFolder(string kouzui)
        {
            return Path.Combine(kouzui, "810001", "81001", "shinsui-00001", "W-L2", "8100000001");
        }

        /// <summary>FrmMain.CheckFormatAsync と同じ手順（キャンセル元・進捗初期化）でパネルの検査を走らせる</summary>
        private static bool RunCheck(DataManager manager, ucFormatCheck panel)
        {
            // Each run gets a fresh cancellation source, which is disposed when the check returns.
            // InitProgInfo must come after it is set and before CheckAsync, following the form's
            // own order.
            using (var cancel = new CancellationTokenSource())
            {
                manager.CancelSource = cancel;
                manager.InitProgInfo();
                return panel.CheckAsync(manager);
            }
        }

        /// <summary>結果一覧の各行（結果, 結果詳細, ファイル, 行, 列）</summary>
        private static List<string[]> Rows(System.Windows.Forms.Control panel)
        {
            var lst = (ListView)panel.Controls.Find("lstReport", true).Single();
            // Each row becomes the texts of its subitems in column order. Index 0 is the result
            // and index 3 is the line.
            return lst.Items.Cast<ListViewItem>()
                .Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToList();
        }

        private static string[] CheckOkFolders(string root)
        {
            // Each check_ok marker gives the name of the folder holding it. Duplicates are kept,
            // so two folders both named MAXALL appear twice.
            return Directory.GetFiles(root, "check_ok", SearchOption.AllDirectories)
                .Select(f => Path.GetFileName(Path.GetDirectoryName(f))).OrderBy(n => n).ToArray();
        }

        /// <summary>
        /// lineNo is a zero-based index into the file's lines. end is the terminator after the last
        /// line, and an empty string leaves the file without a final newline.
        /// </summary>
        private static void ReplaceLine(string file, int lineNo, string text, string end = "\r\n")
        {
            var lines = File.ReadAllLines(file, Sjis);
            // An index outside the file throws IndexOutOfRangeException, so every InlineData row
            // must point at an existing line.
            lines[lineNo] = text;
            // ツールの CSV と同じく CRLF で書く（Mono の WriteAllLines は LF になる）
            File.WriteAllText(file, string.Join("\r\n", lines) + end, Sjis);
        }

        [Fact]
        public void WholeKouzuiTreePassesAndEachLeafKeepsItsCache()
        {
            var manager = DataManagerFactory.Factory(kouzui, SinsuiMode.Kozui);
            Assert.IsType<CsvKozuiFolderManager>(manager);
            var structure = manager.ValidateFolderStructure();
            Assert.Equal(FolderStructureResult.ResultCode.Correct, structure.Result);
            // Nine files are found at the root level, while the check itself reports eleven OK
            // rows.
            Assert.Equal(9, structure.Files.Count);

            using (var panel = new ucFormatCheck())
            {
                Assert.True(RunCheck(manager, panel));
                var rows = Rows(panel);
                // FolderIndex, METADATA と 9 つの CSV
                Assert.Equal(11, rows.Count(r => r[0] == "OK" && r[1] == "正常"));
                Assert.Contains("(OK: 11 件、NG: 0 件)", rows.Last()[1]);
            }
            // Only the leaf folders that were checked get a check_ok marker: BP00001, KENSAKU and
            // both MAXALL folders.
            Assert.Equal(new[] { "BP00001", "KENSAKU", "MAXALL", "MAXALL" }, CheckOkFolders(kouzui));
            // A clean run writes no error log anywhere in the tree.
            Assert.Empty(Directory.GetFiles(kouzui, "ERROR_LOG.TXT", SearchOption.AllDirectories));
        }

        /// <summary>
        /// 1 行を壊した CSV は NG になり、一覧と ERROR_LOG.TXT にファイル（と行）が出る。
        /// text が null のときはファイルを UTF-8 で保存し直す。shownLine は一覧の行（1 始まり、0 は行なし）。
        /// </summary>
        [Theory]
        [InlineData("MAXALL/MAXALL_CSV/MAXALL.CSV", 2, "メッシュ,標高,浸水深,流速,P1経度,P1緯度,P2経度,P2緯度,P3経度,P3緯度,P4経度,P4緯度", "\"メッシュコード\" と入力してください。", 3)]
        [InlineData("BP00001/BP00001_CSV/BP00001_0010.CSV", 3, "5339461110000,3.5,0.8,0.2", "列数は12にしてください。", 4)]
        [InlineData("KENSAKU/TIME_CSV/BP00001_TIME.CSV", 3, "5339461110000,x,0.8,30,60,70,80,90,60,0.2,0.1,0.1,139.7625,35.675,139.76375,35.675,139.76375,35.67583,139.7625,35.67583", "数字を入力してください。", 4)]
        [InlineData("OFFICIAL/MAXALL/MAXALL_CSV/MAXALL.CSV", 3, "5339481110000,3.5,0.8,0.2,139.7625,35.675,139.76375,35.675,139.76375,35.67583,139.7625,35.67583", "メッシュコードが不正です。(5339481110000)", 4)]
        [InlineData("MAXALL/MAXALL_CSV/MAXALL_TIME.CSV", 3, "5339461110000,10,0.8,30,60,70,80,90,60,0.2,0.1,0.1,139.7625,35.675,139.76375,35.675,139.76375,35.67583,139.7626,35.67583", "P1とP4は、同経度としてください。", 4)]
        [InlineData("MAXALL/MAXALL_CSV/MAXALL.CSV", 4, "5339461110001,3.4,1.2,0.3,139.76376,35.675,139.765,35.675,139.765,35.67583,139.76376,35.67583", "隣り合うメッシュのP2とP1、P3とP4が一致しません。(メッシュコード=5339461110000, 5339461110001)", 0)]
        [InlineData("BP00001/BP00001_CSV/BP00001_MAX.CSV", 1, "4", "浸水メッシュ数と浸水メッシュ行数が一致しません。浸水メッシュ数、浸水メッシュ行のいずれかを修正してください。", 0)]
        [InlineData("KENSAKU/TIME_CSV/BP00001_TIME.CSV", -1, null, "ファイルがSJISではありません。", 0)]
        public void BrokenCsvGivesNgWithFileAndLine(string rel, int lineNo, string text, string message, int shownLine)
        {
            var file = Path.Combine(kasen, rel);
            // A null text marks the encoding case. The file is only re-saved as UTF-8 without a
            // BOM, and lineNo (-1) is never used.
            if (text == null)
            {
                File.WriteAllText(file, File.ReadAllText(file, Sjis), new UTF8Encoding(false));
            }
            else
            {
                ReplaceLine(file, lineNo, text);
            }

            using (var panel = new ucFormatCheck())
            {
                Assert.False(RunCheck(DataManagerFactory.Factory(kouzui, SinsuiMode.Kozui), panel));
                // When shownLine is 0 the line column must be empty, as for the neighbour-mismatch
                // and mesh-count errors that belong to no single line.
                Assert.Contains(Rows(panel), r => r[0] == "NG" && r[1] == message && r[2] == file && r[3] == (shownLine > 0 ? shownLine.ToString() : string.Empty));
            }

            // ERROR_LOG.TXT は壊したファイルを持つ末端フォルダにだけ作られる
            var log = Directory.GetFiles(kouzui, "ERROR_LOG.TXT", SearchOption.AllDirectories).Single();
            // The directory plus a separator must prefix the broken file's path, so a sibling
            // folder whose name merely starts the same would not match.
            Assert.StartsWith(Path.GetDirectoryName(log) + Path.DirectorySeparatorChar, file);
            // Each log entry begins with the message followed by the file path in brackets.
            var logLine = File.ReadAllLines(log, Sjis).First(l => l.StartsWith(message + " [" + file + "]"));
            // The line part " 行:" appears in the log only for errors that have a line.
            Assert.Equal(shownLine > 0, logLine.Contains(" 行:"));
        }

        [Fact]
        public void CheckOkCacheSkipsUnchangedFileAndChecksChangedOne()
        {
            var maxall = Path.Combine(kasen, "MAXALL");
            var csv = Path.Combine(maxall, "MAXALL_CSV", "MAXALL.CSV");
            // A fixed time is used so it can be set again after the edit, giving the file the same
            // timestamp as on the first check.
            var stamp = new DateTime(2020, 1, 31, 12, 0, 0);
            File.SetLastWriteTime(csv, stamp);
            var manager = DataManagerFactory.Factory(maxall, SinsuiMode.Kozui);

            using (var panel = new ucFormatCheck())
            {
                Assert.True(RunCheck(manager, panel));
                Assert.True(File.Exists(Path.Combine(maxall, "check_ok")));

                // 大きさも更新日時も同じなら検査済みとして読み飛ばす（3 つ目のメッシュ行を壊す）
                File.WriteAllText(csv, File.ReadAllText(csv, Sjis).Replace(",0.4,", ",abc,"), Sjis);
                File.SetLastWriteTime(csv, stamp);
                // The cache sees the same size and time and skips the file, so the broken value
                // goes unnoticed and the run passes.
                Assert.True(RunCheck(manager, panel));

                // 更新日時が変われば検査し直す
                File.SetLastWriteTime(csv, stamp.AddMinutes(1));
                Assert.False(RunCheck(manager, panel));
                Assert.Contains(Rows(panel), r => r[0] == "NG" && r[1] == "数値を入力してください。" && r[2] == csv && r[3] == "6");
            }
        }

        [Fact]
        public void CancelDuringTheRunStopsIt()
        {
            var manager = DataManagerFactory.Factory(kouzui, SinsuiMode.Kozui);
            using (var panel = new ucFormatCheck())
            using (var cancel = new CancellationTokenSource())
            {
                // 進捗ダイアログのキャンセルボタンと同じく、最初の MAXALL.CSV の進捗が来たところでキャンセルする
                panel.SetProgress = (msg, val) =>
                {
                    // The callback runs for every progress update and cancels on the first message
                    // that ends in MAXALL.CSV.
                    if (msg != null && msg.EndsWith("MAXALL.CSV"))
                    {
                        cancel.Cancel();
                    }
                };
                manager.CancelSource = cancel;
                manager.InitProgInfo();
                Assert.False(panel.CheckAsync(manager));

                var files = Rows(panel).Select(r => Path.GetFileName(r[2])).Where(f => f.Length > 0).ToArray();
                // Only the two root files and the MAXALL.CSV being checked at cancellation reach
                // the report. Rows with an empty file column are dropped first.
                Assert.Equal(new[] { "FolderIndex.CSV", "METADATA.CSV", "MAXALL.CSV" }, files);
            }
            // A cancelled run leaves no check_ok marker in any folder.
            Assert.Empty(CheckOkFolders(kouzui));
        }

        /// <summary>end が空のときは最終行を改行なしで終える</summary>
        [Theory]
        [InlineData(3, "\r\n")]
        [InlineData(5, "")]
        public void SavingTheEditedLineMakesTheSecondCheckPass(int lineNo, string end)
        {
            var maxall = Path.Combine(kasen, "MAXALL");
            var csv = Path.Combine(maxall, "MAXALL_CSV", "MAXALL.CSV");
            var good = File.ReadAllLines(csv, Sjis)[lineNo];
            // Only the third column (index 2) is replaced, so the line keeps its column count and
            // fails as a bad number.
            var bad = string.Join(",", good.Split(',').Select((c, i) => i == 2 ? "abc" : c));
            // The second case writes the edited line with no trailing newline, so the editor has
            // to find a line that has no CRLF after it.
            ReplaceLine(csv, lineNo, bad, end);
            var manager = DataManagerFactory.Factory(maxall, SinsuiMode.Kozui);

            using (var form = new Form())
            {
                // Unlike the other tests, this panel is hosted in a form that is shown before its
                // list is double-clicked and its editor used.
                var panel = new ucFormatCheck() { Dock = DockStyle.Fill };
                form.Controls.Add(panel);
                form.Show();
                Assert.False(RunCheck(manager, panel));

                // 行のある NG 行をダブルクリックするとエディタでその行が選ばれる
                var lst = (ListView)panel.Controls.Find("lstReport", true).Single();
                // The report's line column counts from 1, so edited index lineNo is shown as
                // lineNo + 1.
                lst.Items.Cast<ListViewItem>().First(i => i.SubItems[3].Text == (lineNo + 1).ToString()).Selected = true;
                // OnDoubleClick is protected, so it is called by reflection to raise the list's
                // DoubleClick as a user would.
                typeof(System.Windows.Forms.Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(lst, new object[] { EventArgs.Empty });
                var editor = (RichTextBox)panel.Controls.Find("txtEditor", true).Single();
                Assert.Equal(csv, panel.Controls.Find("txtEditorPath", true).Single().Text);
                // The selection may include the line's CR, which is trimmed before comparing.
                Assert.Equal(bad, editor.SelectedText.TrimEnd('\r'));

                // Putting the good line back and clicking save must write the file again, so the
                // next run on the same manager passes.
                editor.Text = editor.Text.Replace(bad, good);
                ((Button)panel.Controls.Find("btnSave", true).Single()).PerformClick();
                Assert.True(RunCheck(manager, panel));
            }
        }

        /// <summary>MERGE フォルダ（ケースなし、フォルダ説明個数 0）は OFFICIAL だけを検査して通る</summary>
        [Fact]
        public void MergeFolderWithoutCaseFoldersPasses()
        {
            // MERGE is made as a sibling of the river-code folder, so the factory sees it at the
            // same level.
            var merge = Path.Combine(Path.GetDirectoryName(kasen), "MERGE");
            CopyTree(Path.Combine(kasen, "OFFICIAL"), Path.Combine(merge, "OFFICIAL"));
            var meta = File.ReadAllLines(Path.Combine(kasen, "METADATA.CSV"), Sjis).ToList();
            // Index 6 is set to a count of 0 and the next line, index 7, is removed, so the copied
            // metadata has no folder descriptions.
            meta[6] = "フォルダ説明個数,フォルダ説明個数,0";
            meta.RemoveAt(7);
            File.WriteAllLines(Path.Combine(merge, "METADATA.CSV"), meta, Sjis);

            var manager = DataManagerFactory.Factory(merge, SinsuiMode.Kozui);
            Assert.IsType<CsvKasenCodeFolderKozuiManager>(manager);
            Assert.Equal(FolderStructureResult.ResultCode.Correct, manager.ValidateFolderStructure().Result);
            using (var panel = new ucFormatCheck())
            {
                Assert.True(RunCheck(manager, panel));
                // Three OK rows are expected from this run.
                Assert.Equal(3, Rows(panel).Count(r => r[0] == "OK"));
            }
        }
    }
}
