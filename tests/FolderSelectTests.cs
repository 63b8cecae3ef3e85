/*
 * Drives the main form the way a user does: it clicks folder selection, types a path into the
 * selected-folder box, waits for the structure check, then clicks the decide button and waits for
 * the format check. Each test works on its own fresh copy of the sample tree, which the
 * constructor copies into a unique temp folder and Dispose deletes. Because the form runs its work
 * in the background, the helpers pump window messages until a condition holds instead of blocking.
 * The last theory skips the form and calls DataManagerFactory directly for each of the ten folder
 * levels.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SinsuiCore.BuisinessLogic;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Config;
using SinsuiCore.View;
using Xunit;

namespace SinsuiTests
{
    /// <summary>
    /// フォルダ選択：メイン画面でフォルダを選び（選択フォルダ欄への入力）、フォルダ決定でフォーマットチェックまで進める
    /// </summary>
    [Collection("フォーマットチェック")]
    public class FolderSelectTests : IDisposable
    {
        /// <summary>
        /// The order here fixes the digit order of the string that Decide returns, one digit per
        /// button. For example, "1100100" means select folder, check format and GIS conversion are
        /// enabled and the rest are disabled.
        /// </summary>
        private static readonly string[] ButtonNames = { "btnSelectFolder", "btnCheckFormat", "btnMakeSimpleTile", "btnMakeContour", "btnConvertGis", "btnConvertTile", "btnBatchConversion" };

        private readonly string tempRoot;
        private readonly string kouzui;
        private readonly string kasen;

        public FolderSelectTests()
        {
            // The shared static configuration is reloaded in flood mode before every test, which
            // is why this class sits in the non-parallel collection.
            SinsuiConfig.Load(Directory.GetCurrentDirectory(), SinsuiMode.Kozui);
            // xUnit builds a new instance for each test, so every test gets its own GUID-named
            // copy and can change files freely.
            tempRoot = Path.Combine(Path.GetTempPath(), "sinsui_fs_" + Guid.NewGuid().ToString("N"));
            kouzui = FormatCheckTests.CopyKouzui(tempRoot);
            kasen = FormatCheckTests.KasenFolder(kouzui);
        }

        public void Dispose()
        {
            Directory.Delete(tempRoot, true);
        }

        private static T Find<T>(System.Windows.Forms.Control parent, string name) where T : System.Windows.Forms.Control
        {
            // The search covers all nested children, and Single throws when there is no match or
            // more than one, so a renamed or duplicated control fails the test at once.
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>画面のメッセージを処理しながら done になるまで（最長 timeout ミリ秒）待つ</summary>
        private static void Pump(Func<bool> done, int timeout = 20000)
        {
            // When the timeout passes it simply returns without failing. The assertions that
            // follow then report the state that was never reached.
            var watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < timeout)
            {
                // DoEvents runs queued messages, so continuations and control updates posted to
                // the UI thread by the form's background work can run on this thread.
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>メイン画面を開き、フォルダ選択を押して選択フォルダ欄に path を入れ、構造チェックの終わりを待つ</summary>
        private static FrmMain OpenAndSelect(string path)
        {
            var frm = new FrmMain();
            frm.Show();
            Find<Button>(frm, "btnSelectFolder").PerformClick();
            var txt = Find<TextBox>(frm, "txtSelectedFolder");
            var msg = Find<TextBox>(frm, "txtMessage");
            // 開いた直後のツリー選択による検証を済ませてから入力する
            Pump(() => txt.Enabled && msg.Text.Length > 0, 3000);
            // The old message is cleared so the next wait only ends on the message written by the
            // validation of the typed path.
            msg.Text = string.Empty;
            txt.Text = path;
            // This uses the default 20-second limit, because validating a whole tree can take
            // longer than the 3 seconds allowed for the first check.
            Pump(() => txt.Enabled && msg.Text.Length > 0);
            return frm;
        }

        /// <summary>フォルダ決定でフォーマットチェックを走らせ、終わってボタンが戻るのを待つ</summary>
        private static string Decide(FrmMain frm)
        {
            // The form and the select-folder button are disabled while the check runs. The wait
            // therefore ends only when both are enabled again.
            Find<Button>(frm, "btnDecideFolder").PerformClick();
            Pump(() => frm.Enabled && Find<Button>(frm, "btnSelectFolder").Enabled);
            return string.Concat(ButtonNames.Select(n => Find<Button>(frm, n).Enabled ? "1" : "0"));
        }

        [Fact]
        public void SelectingKouzuiAndDecidingRunsTheFormatCheck()
        {
            using (var frm = OpenAndSelect(kouzui))
            {
                Assert.Equal("対応しているファイル／フォルダ構成です。", Find<TextBox>(frm, "txtMessage").Text);
                // The nine listed files match the nine files the factory test expects from the
                // structure check of the root folder.
                Assert.Equal(9, Find<TextBox>(frm, "txtFileList").Lines.Length);
                // Typing the path must also move the folder tree's selection to it. The tree is
                // taken as the first control in its panel.
                Assert.Equal(kouzui, ((ExtendTreeView.Folder.FolderTreeView)Find<Panel>(frm, "pnlFolderTree").Controls[0]).SelectedNode.FullFolderPath);

                Assert.Equal("1111111", Decide(frm));
                // The last report row carries the summary in its second column.
                var summary = Find<ListView>(frm, "lstReport").Items.Cast<ListViewItem>().Last().SubItems[1].Text;
                Assert.Contains("(OK: 11 件、NG: 0 件)", summary);
            }
        }

        /// <summary>
        /// チェック後のボタン：KENSAKU は種別で、河川コード直下の MAXALL は簡易タイル対象外で GIS まで。NG ならフォルダとフォーマットだけ
        /// </summary>
        [Theory]
        [InlineData("KENSAKU", null, "1100100")]
        [InlineData("MAXALL", null, "1100100")]
        [InlineData("OFFICIAL/MAXALL", "OFFICIAL/MAXALL/MAXALL_CSV/MAXALL_TIME.CSV", "1100000")]
        public void ButtonsAfterTheCheckFollowTheFolder(string rel, string brokenFile, string expected)
        {
            // Only the third case breaks a file. Keeping the first three lines of the CSV, read
            // and written as Shift-JIS, makes the check fail, so only the folder and format-check
            // buttons stay enabled ("1100000").
            if (brokenFile != null)
            {
                var file = Path.Combine(kasen, brokenFile);
                File.WriteAllLines(file, File.ReadAllLines(file, FormatCheckTests.Sjis).Take(3), FormatCheckTests.Sjis);
            }
            using (var frm = OpenAndSelect(Path.Combine(kasen, rel)))
            {
                Assert.Equal(expected, Decide(frm));
            }
        }

        /// <summary>どのマネージャも受け付けないフォルダ、必須ファイルが欠けたフォルダは理由を示して決定させない</summary>
        [Theory]
        [InlineData("OFFICIAL/PDF", null, "")]
        [InlineData("", "BP00001/BREAK_POINT.CSV", "\r\nファイルが存在しません。[{0}]")]
        public void FolderThatCannotBeUsedSaysWhy(string rel, string missingFile, string reason)
        {
            // missing stays null for the PDF case, where reason has no {0} placeholder, so the
            // expected text is just the fixed message.
            string missing = null;
            if (missingFile != null)
            {
                missing = Path.Combine(kasen, missingFile);
                // Deleting a required file makes the structure check name that file's full path,
                // which string.Format puts after a line break.
                File.Delete(missing);
            }
            using (var frm = OpenAndSelect(Path.Combine(kasen, rel)))
            {
                Assert.Equal("対応していないファイル／フォルダ構成です。" + string.Format(reason, missing), Find<TextBox>(frm, "txtMessage").Text);
                Assert.False(Find<Button>(frm, "btnDecideFolder").Enabled);
                Assert.Equal(string.Empty, Find<TextBox>(frm, "txtFileList").Text);
            }
        }

        /// <summary>DataManagerFactory は 10 種のフォルダそれぞれに対応するマネージャを返し、その構造チェックが通る</summary>
        [Theory]
        [InlineData("", typeof(CsvKozuiFolderManager), 9)]
        [InlineData("810001", typeof(CsvSuikeiCodeFolderManager), 9)]
        [InlineData("810001/81001", typeof(CsvOfficeCodeFolderManager), 9)]
        [InlineData("810001/81001/shinsui-00001", typeof(CsvShinsuiCodeFolderManager), 9)]
        [InlineData("810001/81001/shinsui-00001/W-L2", typeof(CsvScaleCodeFolderManager), 9)]
        [InlineData("810001/81001/shinsui-00001/W-L2/8100000001", typeof(CsvKasenCodeFolderKozuiManager), 9)]
        [InlineData("810001/81001/shinsui-00001/W-L2/8100000001/OFFICIAL", typeof(CsvOfficialFolderManager), 2)]
        [InlineData("810001/81001/shinsui-00001/W-L2/8100000001/KENSAKU", typeof(CsvKensakuKozuiManager), 2)]
        [InlineData("810001/81001/shinsui-00001/W-L2/8100000001/MAXALL", typeof(CsvMaxAllKozuiManager), 2)]
        [InlineData("810001/81001/shinsui-00001/W-L2/8100000001/BP00001", typeof(CsvCaseBreakPointManager), 3)]
        public void FactoryGivesTheManagerOfEachFolderType(string rel, Type managerType, int fileCount)
        {
            // The factory picks the manager from the folder's place in the tree. fileCount is the
            // number of files the structure check returns for that level, for example 2 for
            // OFFICIAL and 3 for BP00001.
            var manager = DataManagerFactory.Factory(Path.Combine(kouzui, rel), SinsuiMode.Kozui);
            Assert.IsType(managerType, manager);
            var result = manager.ValidateFolderStructure();
            Assert.Equal(FolderStructureResult.ResultCode.Correct, result.Result);
            Assert.Equal(fileCount, result.Files.Count);
        }
    }
}
