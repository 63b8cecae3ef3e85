/*
 * Checks startup the way Main does: the Kozui configuration is loaded from the working directory,
 * then the main form is built. Its title and button states are checked, with only folder selection
 * enabled.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SinsuiCore.Config;
using SinsuiCore.View;
using Xunit;

namespace SinsuiTests
{
    /// <summary>
    /// 起動：Main と同じ順で設定を読み込み、メイン画面を作る
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void MainWindowOpensWithOnlyFolderSelectEnabled()
        {
            SinsuiConfig.Load(Directory.GetCurrentDirectory(), SinsuiMode.Kozui);
            using (var frm = new FrmMain())
            {
                Assert.Equal("浸水想定区域図電子化ツール [洪水]", frm.Text);
                var names = new[] { "btnSelectFolder", "btnCheckFormat", "btnMakeSimpleTile", "btnMakeContour", "btnConvertGis", "btnConvertTile", "btnBatchConversion" };
                // Find searches child controls recursively, and Single fails the test if a button
                // name is missing or appears twice.
                var enabled = names.Select(n => frm.Controls.Find(n, true).Single().Enabled).ToArray();
                Assert.Equal(new[] { true, false, false, false, false, false, false }, enabled);
            }
            // The default legend CSV must exist in the relative legend folder after loading,
            // because ConvertTree copies its legends from there.
            Assert.True(File.Exists(Path.Combine("legend", "legend_flooddepth1.csv")));
        }
    }
}
