using System;
using System.IO;
using System.Linq;
using System.Threading;
using SinsuiCore.BuisinessLogic;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using SinsuiCore.Config;
using Xunit;
using Xunit.Abstractions;

namespace SinsuiTests
{
    public class ZzFcScratch
    {
        readonly ITestOutputHelper o;
        public ZzFcScratch(ITestOutputHelper o) { this.o = o; }

        [Fact]
        public void AllTypes()
        {
            SinsuiConfig.Load(Directory.GetCurrentDirectory(), SinsuiMode.Kozui);
            var k = Path.Combine(Directory.GetCurrentDirectory(), "data", "KOUZUI");
            var kasen = Path.Combine(k, "810001", "81001", "shinsui-00001", "W-L2", "8100000001");
            var paths = new[] { k, Path.Combine(k, "810001"), Path.Combine(k, "810001", "81001"), Path.Combine(k, "810001", "81001", "shinsui-00001"),
                Path.Combine(k, "810001", "81001", "shinsui-00001", "W-L2"), kasen, Path.Combine(kasen, "OFFICIAL"), Path.Combine(kasen, "KENSAKU"),
                Path.Combine(kasen, "MAXALL"), Path.Combine(kasen, "OFFICIAL", "MAXALL"), Path.Combine(kasen, "BP00001"), Path.Combine(kasen, "OFFICIAL", "PDF") };
            try { foreach (var p in paths)
            {
                GlobalValue.ClearRepresentMeshcode();
                var m = DataManagerFactory.Factory(p, SinsuiMode.Kozui);
                if (m == null) { o.WriteLine($"{Path.GetFileName(p)}: null"); continue; }
                var v = m.ValidateFolderStructure();
                m.CancelSource = new CancellationTokenSource();
                var r = m.CheckFormat();
                o.WriteLine($"{Path.GetFileName(p)}: {m.GetType().Name} {m.SelectedDataType} validate={v.Result} {v.ErrorMessage} files={v.Files?.Count} check={r.Count} ng={r.Count(x => x.Result != ResultCode.OK)} simple={m.IsSimpleTileTarget()}");
                foreach (var f in v.Files ?? new System.Collections.Generic.List<string>()) o.WriteLine("   " + f);
            }} finally { Assert.True(false); }
        }
    }
}
