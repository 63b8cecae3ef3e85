using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using SinsuiCore.BuisinessLogic;
using SinsuiCore.Common;
using SinsuiCore.Config;
using SinsuiCore.Utility;
using Xunit;
using Xunit.Abstractions;

namespace SinsuiTests
{
    public class ScratchTests
    {
        readonly ITestOutputHelper o;
        public ScratchTests(ITestOutputHelper o) { this.o = o; }
        static readonly Encoding Sjis = Encoding.GetEncoding(932);

        static string Row(int y, int x, double depth)
        {
            double lon0 = 139.7625 + x * 0.00125, lat0 = 35.675 + y / 1200.0;
            double lon1 = lon0 + 0.00125, lat1 = lat0 + 1 / 1200.0;
            string f(double d) => d.ToString("0.00000000");
            return $"53394611{1}{y:00}{x:00},3.5,{depth},0.2,{f(lon0)},{f(lat0)},{f(lon1)},{f(lat0)},{f(lon1)},{f(lat1)},{f(lon0)},{f(lat1)}";
        }
        static string TRow(int y, int x, int t)
        {
            double lon0 = 139.7625 + x * 0.00125, lat0 = 35.675 + y / 1200.0;
            double lon1 = lon0 + 0.00125, lat1 = lat0 + 1 / 1200.0;
            string f(double d) => d.ToString("0.00000000");
            return $"53394611{1}{y:00}{x:00},10,1.5,20,30,40,50,60,{t},0.5,0.1,0.2,{f(lon0)},{f(lat0)},{f(lon1)},{f(lat0)},{f(lon1)},{f(lat1)},{f(lon0)},{f(lat1)}";
        }

        [Fact]
        public void Run()
        {
            var root = "/tmp/scratch/t" + DateTime.Now.Ticks;
            var maxall = Path.Combine(root, "W-L2", "8100000001", "OFFICIAL", "MAXALL");
            var csv = Path.Combine(maxall, "MAXALL_CSV");
            Directory.CreateDirectory(csv);
            var rows = new List<string> { Row(0, 0, 0.3), Row(0, 1, 0.8), Row(1, 0, 4.0), Row(1, 1, 12) };
            File.WriteAllLines(Path.Combine(csv, "MAXALL.CSV"), new[] { "浸水メッシュ数", "4", "メッシュコード,標高,浸水深,流速,P1経度,P1緯度,P2経度,P2緯度,P3経度,P3緯度,P4経度,P4緯度" }.Concat(rows), Sjis);
            var trows = new List<string> { TRow(0, 0, 100), TRow(0, 1, 800), TRow(1, 0, 2000), TRow(1, 1, 5000) };
            File.WriteAllLines(Path.Combine(csv, "MAXALL_TIME.CSV"), new[] { "時間", "4", string.Join(",", Enumerable.Range(0, 20).Select(i => "h" + i)) }.Concat(trows), Sjis);
            SinsuiConfig.Load(root, SinsuiMode.Kozui);
            GlobalValue.ClearRepresentMeshcode();
            var m = DataManagerFactory.Factory(maxall, SinsuiMode.Kozui);
            o.WriteLine(m.GetType().Name);
            foreach (var r in m.CheckFormat()) o.WriteLine("CHK " + r.Result + " " + r.Message + " " + r.FilePath + " " + r.LineNo);
            o.WriteLine("simple " + m.IsSimpleTileTarget());
            foreach (var r in m.MakeSimpleTile()) o.WriteLine("ST " + r);
            foreach (var r in m.MakeSimpleTile()) o.WriteLine("ST2 " + r);
            m.OutputMode = FileSplitInfo.FileSplit.Both;
            foreach (var r in m.MakeContour()) o.WriteLine("CT " + r);
            foreach (var r in m.ConvertToShape()) o.WriteLine("SH " + r);
            foreach (var r in m.ConvertToTile()) o.WriteLine("TL " + r);
            foreach (var r in m.ConvertBatch()) o.WriteLine("BA " + r);
            foreach (var f in Directory.GetFiles(root, "*", SearchOption.AllDirectories).Take(60)) o.WriteLine(f);
        }
    }
}
