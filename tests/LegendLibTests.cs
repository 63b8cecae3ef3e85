/*
 * Tests LegendManager, which reads and writes a legend as Shift-JIS text with one Legend per line,
 * and maps values to ranks and back to levels. LoadLegend returns the given default list itself,
 * without copying it, when the file is missing or has a bad line. Only a missing file gets the
 * default written to it. GetRank and GetLevel are checked against a small legend whose boundaries
 * fall exactly on the tested values.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using LegendLib;
using Xunit;

namespace SinsuiTests
{
    public class LegendLibTests : IDisposable
    {
        static readonly Encoding Sjis = Encoding.GetEncoding(932);
        /// <summary>
        /// The folder is not created here, so Dispose deletes it only if a test created it.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        public void Dispose() { if (Directory.Exists(dir)) Directory.Delete(dir, true); }

        /// <summary>
        /// The entries are deliberately out of order (0.5, max, min). The arguments are R, G, B, A
        /// and value, as the FromArgb check later shows.
        /// </summary>
        static List<Legend> Defaults() => new List<Legend> {
            new Legend(0, 255, 0, 255, 0.5) { Description = "浅い" },
            new Legend(0, 0, 255, 255, Legend.MaxValue),
            new Legend(10, 20, 30, 40, Legend.MinValue) };

        [Fact]
        public void LoadLegend_MissingFile_SavesAndReturnsDefault()
        {
            // Neither the folder nor the file exists, so LoadLegend must create the sub folder,
            // write the default there and hand back the same list.
            var path = Path.Combine(dir, "sub", "legend.txt");
            var def = Defaults();
            Assert.Same(def, LegendManager.LoadLegend(path, def));
            // The saved file has one line per legend, each equal to that legend's ToString.
            Assert.Equal(def.Select(l => l.ToString()), File.ReadAllLines(path, Sjis));
        }

        [Theory]
        [InlineData("1,2,3,4")]          // fewer than 5 fields
        [InlineData("256,0,0,255,1")]    // colour not a byte
        [InlineData("1,2,3,4, ")]        // empty value
        [InlineData("1,2,3,4,deep")]     // value not a number
        public void LoadLegend_BadLine_ReturnsDefaultAndKeepsFile(string badLine)
        {
            Directory.CreateDirectory(dir);
            var path = Path.Combine(dir, "legend.txt");
            var lines = new[] { "1,2,3,4,0.5", badLine };
            File.WriteAllLines(path, lines, Sjis);
            var def = Defaults();
            // A bad line makes the whole file fall back to the default, and the file is left
            // exactly as it was written.
            Assert.Same(def, LegendManager.LoadLegend(path, def));
            Assert.Equal(lines, File.ReadAllLines(path, Sjis));
        }

        [Fact]
        public void SaveLegend_RoundTrip_ReadsBackEditedFileSorted()
        {
            var path = Path.Combine(dir, "legend.txt");
            LegendManager.SaveLegend(path, Defaults());
            // The green channel is edited and the max keyword is written in upper case, so reading
            // must accept it in either case.
            var text = File.ReadAllText(path, Sjis).Replace("0,255,0,255,0.5", "0,128,0,255,0.5").Replace(",max", ",MAX");
            File.WriteAllText(path, text, Sjis);
            // No default is passed, so this only works if every line parses.
            var loaded = LegendManager.LoadLegend(path, null);
            // The loaded list comes back sorted by value ascending, and each colour and
            // description stays with its value.
            Assert.Equal(new[] { Legend.MinValue, 0.5, Legend.MaxValue }, loaded.Select(l => l.Value));
            Assert.Equal(Color.FromArgb(40, 10, 20, 30), loaded[0].LegendColor);
            Assert.Equal(Color.FromArgb(255, 0, 128, 0), loaded[1].LegendColor);
            Assert.Equal("浅い", loaded[1].Description);
        }

        // Boundaries 0.5 and 1 (the "min" entry is dropped): each band includes its lower boundary only.
        [Theory]
        [InlineData(0.2, null, -1)]
        [InlineData(0.5, null, 0)]
        [InlineData(1.0, null, 1)]
        [InlineData(0.0, true, 0)]     // zero: values from 0 below the first boundary count as rank 0
        [InlineData(-0.1, true, -1)]
        [InlineData(1.0, true, 1)]
        public void GetRank_AtBoundaries(double value, bool? zero, int expected)
        {
            var m = new LegendManager(new List<Legend> { new Legend(0, 0, 0, 255, Legend.MinValue),
                new Legend(0, 0, 0, 255, 0.5), new Legend(0, 0, 0, 255, 1.0) });
            // With the 0.5 and 1.0 boundaries, 0.2 falls below all bands (-1), 0.5 is rank 0 and
            // 1.0 is rank 1. With zero true, 0.0 also counts as rank 0, while -0.1 stays at -1.
            Assert.Equal(expected, zero.HasValue ? m.GetRank(value, zero.Value) : m.GetRank(value));
        }

        [Fact]
        public void GetLevel_ReturnsLowerBoundaryOfRank()
        {
            var m = new LegendManager(new List<Legend> { new Legend(0, 0, 0, 255, 0.5), new Legend(0, 0, 0, 255, 1.0) });
            // 0.7 has rank 0, whose lower boundary is 0.5.
            Assert.Equal(0.5, m.GetLevel(m.GetRank(0.7)));
            // A value below the first boundary has rank -1, which is not a valid index for
            // GetLevel.
            Assert.Throws<ArgumentOutOfRangeException>(() => m.GetLevel(m.GetRank(0.2)));
        }
    }
}
