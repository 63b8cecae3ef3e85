using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using SinsuiCore.BuisinessLogic;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Config;
using SinsuiCore.View.Control;
using Xunit;

namespace SinsuiTests
{
    /// <summary>
    /// フォーマットチェック：tests/data/KOUZUI を一時フォルダに複写し、パネルと同じ呼び方で検査する
    /// </summary>
    public class FormatCheckTests : IDisposable
    {
        private readonly string tempRoot;
        private readonly string kouzui;

        public FormatCheckTests()
        {
            SinsuiConfig.Load(Directory.GetCurrentDirectory(), SinsuiMode.Kozui);
            tempRoot = Path.Combine(Path.GetTempPath(), "sinsui_fc_" + Guid.NewGuid().ToString("N"));
            kouzui = Path.Combine(tempRoot, "KOUZUI");
            CopyTree(Path.Combine(Directory.GetCurrentDirectory(), "data", "KOUZUI"), kouzui);
        }

        public void Dispose()
        {
            Directory.Delete(tempRoot, true);
        }

        private static void CopyTree(string src, string dst)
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

        /// <summary>FrmMain.CheckFormatAsync と同じ手順でパネルの検査を走らせる</summary>
        private static bool RunCheck(DataManager manager, ucFormatCheck panel)
        {
            using (var cancel = new CancellationTokenSource())
            {
                manager.CancelSource = cancel;
                manager.InitProgInfo();
                return panel.CheckAsync(manager);
            }
        }

        [Fact]
        public void WholeKouzuiTreePasses()
        {
            var manager = DataManagerFactory.Factory(kouzui, SinsuiMode.Kozui);
            Assert.NotNull(manager);
            var structure = manager.ValidateFolderStructure();
            Assert.True(structure.Result == FolderStructureResult.ResultCode.Correct, structure.ErrorMessage);

            using (var panel = new ucFormatCheck())
            {
                var ok = RunCheck(manager, panel);
                var lst = (System.Windows.Forms.ListView)panel.Controls.Find("lstReport", true).Single();
                var rows = lst.Items.Cast<System.Windows.Forms.ListViewItem>().Select(i => string.Join(" | ", i.SubItems.Cast<System.Windows.Forms.ListViewItem.ListViewSubItem>().Select(si => si.Text))).ToList();
                Assert.True(ok, string.Join("\n", rows));
                Console.Error.WriteLine("ROWS\n" + string.Join("\n", rows));
            }
        }
    }
}
