/*
 * Tests NetCdfUtility by turning CDL text into a .nc file and reading it back, both as a header
 * object and as CDL. The Cdl constant describes one dimension of size 3, one double variable with
 * three values, and three global attributes of string, double and integer type. Each test works in
 * its own GUID-named temp folder, which Dispose deletes. The tests rely on Cdl2Nc and Nc2Cdl
 * returning 0 on success, and on GetNetCdfHeader returning null for a missing file.
 */
using System;
using System.IO;
using System.Linq;
using NetCdfLib;
using NetCdfLib.Entity;
using Xunit;

namespace SinsuiTests
{
    public class NetCdfLibTests : IDisposable
    {
        const string Cdl = "netcdf t {\ndimensions:\n  x = 3 ;\nvariables:\n  double depth(x) ;\n    depth:units = \"m\" ;\n" +
                           "  :title = \"sinsui\" ;\n  :scale = 1.5 ;\n  :version = 2 ;\ndata:\n  depth = 1.25, 2.5, 3.75 ;\n}\n";
        readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        /// <summary>
        /// Every test writes its output to this same t.nc path.
        /// </summary>
        readonly string nc;

        public NetCdfLibTests()
        {
            Directory.CreateDirectory(dir);
            nc = Path.Combine(dir, "t.nc");
        }
        public void Dispose() { Directory.Delete(dir, true); }

        /// <summary>
        /// Writes the CDL text into the temp folder and returns the file's path.
        /// </summary>
        string WriteCdl(string name, string text) { var p = Path.Combine(dir, name); File.WriteAllText(p, text); return p; }

        [Fact]
        public void Cdl2Nc_ThenGetNetCdfHeader_ReadsDimensionsVariablesAttributes()
        {
            // A return of 0 means the conversion succeeded and the .nc file was written.
            Assert.Equal(0, NetCdfUtility.Cdl2Nc(nc, WriteCdl("t.cdl", Cdl)));
            Assert.True(File.Exists(nc));
            var h = NetCdfUtility.GetNetCdfHeader(nc);
            // The header is read through an NcML file next to the .nc, which must be removed after
            // reading.
            Assert.False(File.Exists(nc + ".NcML"));  // intermediate NcML removed
            var dim = Assert.Single(h.Dimensions);
            Assert.Equal(("x", 3), (dim.Name, dim.Value));
            var v = Assert.Single(h.Variables);
            Assert.Equal(("depth", VariableType.TDouble), (v.Name, v.Type));
            // The variable holds the same dimension object as the header, not a copy.
            Assert.Same(dim, Assert.Single(v.Dimensions));
            Assert.Equal(new[] { "title", "scale", "version" }, h.GlobalAttributes.Select(a => a.Name));
            Assert.Equal("sinsui", h.GlobalAttributes[0].ValueStr);
            Assert.Equal(1.5, h.GlobalAttributes[1].ValueDouble);
            // The integer attribute keeps only its text, because only doubles get a ValueDouble.
            Assert.Equal("2", h.GlobalAttributes[2].ValueStr);  // only doubles are parsed
        }

        [Fact]
        public void Nc2Cdl_WritesCdlWithData()
        {
            NetCdfUtility.Cdl2Nc(nc, WriteCdl("t.cdl", Cdl));
            var outCdl = Path.Combine(dir, "out", "t.cdl");
            // The out folder does not exist yet, so Nc2Cdl must create it.
            Assert.Equal(0, NetCdfUtility.Nc2Cdl(nc, outCdl));
            var text = File.ReadAllText(outCdl);
            Assert.Contains("depth = 1.25, 2.5, 3.75 ;", text);
            Assert.Contains(":title = \"sinsui\" ;", text);
        }

        [Fact]
        public void GetNetCdfHeader_KeepsScalarVariablesAndTakesARelativePath()
        {
            // This overwrites t.nc with a file holding one int scalar and no dimensions.
            NetCdfUtility.Cdl2Nc(nc, WriteCdl("s.cdl", "netcdf s {\nvariables:\n  int count ;\ndata:\n  count = 3 ;\n}\n"));
            var cwd = Directory.GetCurrentDirectory();
            try
            {
                // The current directory is process-wide, so it is always put back in the finally
                // block.
                Directory.SetCurrentDirectory(Path.GetDirectoryName(dir));
                // The relative path dir-name/t.nc is resolved against the parent of the temp
                // folder.
                var v = Assert.Single(NetCdfUtility.GetNetCdfHeader(Path.Combine(Path.GetFileName(dir), "t.nc")).Variables);
                Assert.Equal(("count", VariableType.TInt), (v.Name, v.Type));
                Assert.Empty(v.Dimensions);
            }
            finally
            {
                Directory.SetCurrentDirectory(cwd);
            }
        }

        [Fact]
        public void BadCdlOrMissingFile_ReportsFailure()
        {
            // A broken CDL returns non-zero and leaves no .nc behind.
            Assert.NotEqual(0, NetCdfUtility.Cdl2Nc(nc, WriteCdl("bad.cdl", "netcdf t { bad")));
            Assert.False(File.Exists(nc));
            // Reading a missing file gives null and leaves no NcML file behind.
            Assert.Null(NetCdfUtility.GetNetCdfHeader(nc));
            Assert.False(File.Exists(nc + ".NcML"));
        }
    }
}
