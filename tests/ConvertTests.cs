using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SinsuiCore.BuisinessLogic;
using SinsuiCore.Common;
using SinsuiCore.Config;
using SinsuiCore.Utility;
using SinsuiCore.View;
using SinsuiCore.View.Control;
using Xunit;

namespace SinsuiTests
{
    /// <summary>
    /// コンター作成、GISデータ、一括変換
    /// </summary>
    [Collection("変換")]
    public class ConvertTests : IDisposable
    {
        private readonly ConvertTree tree = new ConvertTree();

        public void Dispose()
        {
            tree.Dispose();
        }

        private string ContourCsv(string name) => Path.Combine(tree.OfficialMaxAll, "MAXALL_CSV", name + ".csv");

        private static string MakeContour(DataManager manager, FileSplitInfo.FileSplit mode)
        {
            manager.OutputMode = mode;
            return ConvertTree.Run<ucMakeContour>(manager, (p, m) => p.MakeContourAsync(m));
        }

        private static string ConvertGis(DataManager manager) =>
            ConvertTree.Run<ucConvertData>(manager, (p, m) => p.ConvertGisAsync(m));

        /// <summary>コンターCSVの等値線の値（1列の行）</summary>
        private static string[] Levels(string csv) =>
            File.ReadAllLines(csv).Where(l => !l.Contains(",")).ToArray();

        [Fact]
        public void Contour_WritesDepthAndTimeContoursAtTheLegendLevels()
        {
            var manager = tree.Checked(tree.OfficialMaxAll);

            var report = MakeContour(manager, FileSplitInfo.FileSplit.Whole);

            Assert.Contains($"OK コンターファイルを作成しました。[{ContourCsv("MAXALL_CONTOUR")}]", report);
            Assert.Contains($"OK コンターファイルを作成しました。[{ContourCsv("MAXALL_TIME_CONTOUR")}]", report);
            Assert.Contains("コンターファイル作成が完了しました。 (OK:2 件、NG: 0 件)", report);
            // 0.4m は 0m、0.8m と 1.2m は 0.5m の等値線に囲まれる（標準凡例）
            Assert.Equal(new[] { "0.000", "0.500" }, Levels(ContourCsv("MAXALL_CONTOUR")));
            Assert.Contains("  0.500,139.76500000,35.67500000", File.ReadAllLines(ContourCsv("MAXALL_CONTOUR")));
            Assert.Equal(new[] { "1" }, Levels(ContourCsv("MAXALL_TIME_CONTOUR")));
        }

        [Fact]
        public void Contour_LevelsFollowTheChosenDepthLegend()
        {
            var manager = tree.Checked(tree.OfficialMaxAll);
            SinsuiConfig.Instance.FloodDepthLegendType = LegendLib.LegendType.FloodDepth2;

            MakeContour(manager, FileSplitInfo.FileSplit.Whole);

            Assert.Equal(new[] { "0.300", "0.500", "1.000" }, Levels(ContourCsv("MAXALL_CONTOUR")));
        }

        [Theory]
        [InlineData("rdoWhole", "MAXALL_CONTOUR")]
        [InlineData("rdoMesh", "MAXALL_CONTOUR_533946")]
        [InlineData("rdoBoth", "MAXALL_CONTOUR,MAXALL_CONTOUR_533946")]
        public void SplitChoice_DecidesWholeAndSecondMeshFiles(string radio, string expected)
        {
            var manager = tree.Checked(tree.OfficialMaxAll);
            // 広域メッシュ（10分割）なので FrmMain は分割種別を問う
            Assert.True(GlobalValue.HasMesh2(manager.GetContourCsvTypes()));
            using (var dlg = new SelectSplitDialog())
            {
                dlg.Show();
                ((RadioButton)dlg.Controls.Find(radio, true).Single()).Checked = true;
                ((Button)dlg.Controls.Find("btnOK", true).Single()).PerformClick();
                MakeContour(manager, dlg.OutputMode);
            }

            var made = Directory.GetFiles(Path.GetDirectoryName(ContourCsv("x")), "MAXALL_CONTOUR*")
                .Select(Path.GetFileNameWithoutExtension).OrderBy(f => f);
            Assert.Equal(expected.Split(','), made);
        }

        [Fact]
        public void Gis_OfficialMaxAll_WritesMeshShapesAndContourShapes()
        {
            var manager = tree.Checked(tree.OfficialMaxAll);
            MakeContour(manager, FileSplitInfo.FileSplit.Whole);
            manager.OutputMode = FileSplitInfo.FileSplit.Whole;

            var report = ConvertGis(manager);

            var shape = Path.Combine(tree.OfficialMaxAll, "MAXALL_SHAPE");
            foreach (var name in new[] { "MAXALL", "MAXALL_TIME", "MAXALL_CONTOUR", "MAXALL_TIME_CONTOUR" })
            {
                Assert.Contains($"OK GISデータへ変換しました。[{Path.Combine(shape, name)}]", report);
                Assert.True(File.Exists(Path.Combine(shape, name + ".PRJ")));
            }
            Assert.Contains("データ変換が完了しました。 (OK:4 件、NG: 0 件)", report);
            var maxall = new Shape(Path.Combine(shape, "MAXALL"));
            Assert.Equal((9994, 1000, 5), (maxall.FileCode, maxall.Version, maxall.Type));
            Assert.Equal(3, maxall.Records);
            Assert.Equal(new[] { "5339461110000", "3.50", "0.800", "2", "0.200", "1" }, maxall.Row(0));
            var contour = new Shape(Path.Combine(shape, "MAXALL_CONTOUR"));
            Assert.Equal(3, contour.Type);
            Assert.Equal(new[] { "0.00", "0.50" }, Enumerable.Range(0, contour.Records).Select(i => contour.Row(i)[0]));
            Assert.Equal("60", new Shape(Path.Combine(shape, "MAXALL_TIME")).Row(0)[8]);
        }

        [Fact]
        public void Gis_BreakPointFolder_WritesBreakPointAndOneShapePerListedCsv()
        {
            var manager = tree.Checked(Path.Combine(tree.Kasen, "BP00001"));
            manager.OutputMode = FileSplitInfo.FileSplit.Whole;

            var report = ConvertGis(manager);

            var shape = Path.Combine(tree.Kasen, "BP00001", "BP00001_SHAPE");
            Assert.Contains($"OK GISデータへ変換しました。[{Path.Combine(shape, "BP00001_MAX")}]", report);
            Assert.Contains($"OK GISデータへ変換しました。[{Path.Combine(shape, "BP00001_0010")}]", report);
            var point = new Shape(Path.Combine(shape, "BP00001_BREAKPOINT"));
            Assert.Equal((1, 1), (point.Type, point.Records));
            Assert.Equal(new[] { "1", "left bank 10km" }, point.Row(0));
            Assert.Equal("1.200", new Shape(Path.Combine(shape, "BP00001_0010")).Row(1)[2]);
        }

        [Fact]
        public void Gis_Kensaku_WritesTimeShapePerStation()
        {
            var manager = tree.Checked(Path.Combine(tree.Kasen, "KENSAKU"));
            Assert.False(manager.IsShapeUseDepthLegend());
            manager.OutputMode = FileSplitInfo.FileSplit.Whole;

            var report = ConvertGis(manager);

            var time = Path.Combine(tree.Kasen, "KENSAKU", "TIME_SHAPE", "BP00001_TIME");
            Assert.Contains($"OK GISデータへ変換しました。[{time}]", report);
            var shp = new Shape(time);
            Assert.Equal((5, 3), (shp.Type, shp.Records));
            Assert.Equal(new[] { "5339461110001", "20" }, shp.Row(1).Take(2));
        }

        [Fact]
        public void Batch_FromKouzuiRoot_WritesShapesEverywhereAndTilesUnderOfficial()
        {
            var manager = tree.Checked(tree.Kouzui);
            manager.OutputMode = FileSplitInfo.FileSplit.Whole;

            var report = ConvertTree.Run<ucConvertData>(manager, (p, m) => p.ConvertBatchAsync(m));

            Assert.Contains($"[{Path.Combine(tree.Kasen, "MAXALL", "MAXALL_SHAPE", "MAXALL")}]", report);
            Assert.Contains($"[{Path.Combine(tree.OfficialMaxAll, "MAXALL_SHAPE", "MAXALL_TIME")}]", report);
            Assert.Contains($"[{Path.Combine(tree.Kasen, "BP00001", "BP00001_SHAPE", "BP00001_MAX")}]", report);
            Assert.Contains($"[{Path.Combine(tree.Kasen, "KENSAKU", "TIME_SHAPE", "BP00001_TIME")}]", report);
            Assert.Contains($"OK タイルデータへ変換しました。[{Path.Combine(tree.OfficialMaxAll, "MAXALL_PNG", "MAXALL")}]", report);
            Assert.False(Directory.Exists(Path.Combine(tree.Kasen, "MAXALL", "MAXALL_PNG")));
            Assert.Contains("データ変換が完了しました。", report);
        }

        [Fact]
        public void Gis_BadLegendLine_IsReportedWithItsFileAndLine()
        {
            var manager = tree.Checked(tree.OfficialMaxAll);
            manager.OutputMode = FileSplitInfo.FileSplit.Whole;
            File.AppendAllText(tree.Legend("flowspeed"), "1,2,3,x,4\r\n");

            var report = ConvertGis(manager);

            Assert.Contains($"NG 不正な値です。({tree.Legend("flowspeed")})", report);
            Assert.Contains("データ変換に失敗しました。", report);
        }

        [Fact]
        public void Gis_ChangedDepthLegendFile_RemakesShapes()
        {
            var manager = tree.Checked(tree.OfficialMaxAll);
            manager.OutputMode = FileSplitInfo.FileSplit.Whole;
            ConvertGis(manager);
            var dbf = Path.Combine(tree.OfficialMaxAll, "MAXALL_SHAPE", "MAXALL");
            Assert.Equal("2", new Shape(dbf).Row(0)[3]);

            // 0.5m～ の境界を 1m に変えると 0.8m のランクが下がる（浸水深凡例は2番目に記録される凡例）
            var lines = File.ReadAllLines(tree.Legend("flooddepth1"), ConvertTree.Sjis);
            lines[2] = "255,216,192,255,1";
            File.WriteAllLines(tree.Legend("flooddepth1"), lines, ConvertTree.Sjis);

            ConvertGis(manager);

            Assert.Equal("1", new Shape(dbf).Row(0)[3]);
        }

        /// <summary>シェープファイル（.SHP ヘッダ、.SHX 件数、.DBF 値）の読み出し</summary>
        private sealed class Shape
        {
            private readonly byte[] shp;
            private readonly byte[] shx;
            private readonly byte[] dbf;

            internal Shape(string path)
            {
                shp = File.ReadAllBytes(path + ".SHP");
                shx = File.ReadAllBytes(path + ".SHX");
                dbf = File.ReadAllBytes(path + ".DBF");
                // ヘッダのファイル長（16bitワード）は実際の長さと一致する
                Assert.Equal(shp.Length, BigEndian(shp, 24) * 2);
                Assert.Equal(shx.Length, BigEndian(shx, 24) * 2);
                Assert.Equal(Records, (shx.Length - 100) / 8);
            }

            internal int FileCode => BigEndian(shp, 0);
            internal int Version => BitConverter.ToInt32(shp, 28);
            internal int Type => BitConverter.ToInt32(shp, 32);
            internal int Records => BitConverter.ToInt32(dbf, 4);

            internal string[] Row(int index)
            {
                var headerLength = BitConverter.ToUInt16(dbf, 8);
                var rowLength = BitConverter.ToUInt16(dbf, 10);
                var values = new List<string>();
                var pos = headerLength + index * rowLength + 1;
                for (var field = 32; dbf[field] != 0x0d; field += 32)
                {
                    // 文字型（C）は左詰め、数値型は右詰め
                    var value = ConvertTree.Sjis.GetString(dbf, pos, dbf[field + 16]);
                    values.Add(dbf[field + 11] == 'C' ? value.TrimEnd() : value.Trim());
                    pos += dbf[field + 16];
                }
                return values.ToArray();
            }

            private static int BigEndian(byte[] b, int at) => (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];
        }
    }
}
