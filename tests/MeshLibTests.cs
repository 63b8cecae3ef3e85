/*
 * Checks MeshCodeInfo parsing and neighbour stepping, the MeshUtility tables for split counts and
 * sizes, and polygon building from mesh squares. The Mesh helper builds each square from the
 * parsed code fields, so that squares next to each other share exactly equal corner values.
 * GetPolygons is then fed adjacent, separate, ring-shaped and cross-block meshes to check merged
 * outlines, holes and east-neighbour links.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MeshLib;
using MeshLib.Entity;
using Xunit;

namespace SinsuiTests
{
    public class MeshLibTests
    {
        // Builds a square from its parsed code; corners are computed from the same expressions so shared edges match exactly.
        static MeshEntity Mesh(string code, double value = 0)
        {
            var i = new MeshCodeInfo(code);
            var s = MeshUtility.GetMeshSize(i.SplitCount);
            // The x argument is X4 or X4 + 1. Adding the size's width steps from the square's west
            // edge to its east edge.
            Func<int, double> lon = x => 100 + i.X1 + i.X2 * 0.125 + i.X3 * MeshUtility._3meshWidth + x * s.Width;
            Func<int, double> lat = y => i.Y1 / 1.5 + i.Y2 / 12.0 + i.Y3 * MeshUtility._3meshHeight + y * s.Height;
            // The corners go P1 (west, south), P2 (east, south), P3 (east, north), P4 (west,
            // north), because lat grows with y.
            return new MeshEntity(code, value,
                new CoordinateEntity(lon(i.X4), lat(i.Y4)), new CoordinateEntity(lon(i.X4 + 1), lat(i.Y4)),
                new CoordinateEntity(lon(i.X4 + 1), lat(i.Y4 + 1)), new CoordinateEntity(lon(i.X4), lat(i.Y4 + 1)));
        }

        [Fact]
        public void ThirteenDigitCode_GivesSplitCornersAndDimensions()
        {
            var info = new MeshCodeInfo("5339461110001");
            // A 13-digit code with this sign gives split 10, and each dimension returns a longer
            // prefix of the code.
            Assert.Equal(10, info.SplitCount);
            Assert.Equal(new[] { "5339", "533946", "53394611", "5339461110001" },
                new[] { MeshcodeDimension.First, MeshcodeDimension.Second, MeshcodeDimension.Third, MeshcodeDimension.Fourth }.Select(info.GetMeshCode));
            var m = Mesh("5339461110001");
            // Rounded to five places, the square's west and east longitudes and south and north
            // latitudes match these fixed values.
            Assert.Equal(new[] { 139.76375, 139.765, 35.675, 35.67583 },
                new[] { m.P1Coordinate.Lon, m.P3Coordinate.Lon, m.P1Coordinate.Lat, m.P3Coordinate.Lat }.Select(d => Math.Round(d, 5)));
        }

        [Theory]
        [InlineData("5339461179901", 100, 99, 1, 139.762625)]       // up to 100 the index has two digits
        [InlineData("533946117999001", 1000, 999, 1, 139.7625125)]   // beyond 100 it has three
        public void FinestIndex_WidthFollowsSplitCount(string code, int split, int y4, int x4, double westLon)
        {
            var info = new MeshCodeInfo(code);
            // A split of 100 packs Y4 and X4 as two digits each, and a split of 1000 as three,
            // which is why the second code is 15 characters long.
            Assert.Equal((split, y4, x4), (info.SplitCount, info.Y4, info.X4));
            // Rebuilding the fourth-level code from the parsed fields gives back the exact input.
            Assert.Equal(code, info.GetMeshcode4());
            Assert.Equal(westLon, Mesh(code).P1Coordinate.Lon, 9);
        }

        [Theory]
        [InlineData("53394611{0}0000", "1,2,5,3,6,4,7", "10,20,25,40,50,80,100")]
        [InlineData("53394611{0}000000", "2,5,3,6,4,7", "200,250,400,500,800,1000")]
        public void SplitSign_MapsToSplitCount(string pattern, string signs, string counts)
        {
            // The sign digit is put into position 8 of the pattern. Each sign maps to the count at
            // the same position in counts, for example sign 5 to 25 at 13 characters and to 250 at
            // 15.
            var actual = signs.Split(',').Select(s => MeshUtility.GetSplitCount(string.Format(pattern, s)));
            Assert.Equal(counts.Split(',').Select(int.Parse), actual);
        }

        [Theory]
        [InlineData("53394611100")]      // neither 13 nor 15 characters
        [InlineData("5339461180000")]    // 13 digits, unknown sign 8
        [InlineData("533946111000000")]  // sign 1 is valid only at 13 digits
        [InlineData("53X9461110000")]    // non-digit
        public void InvalidCode_IsRejected(string code)
        {
            // Each malformed code throws FormatException from the constructor.
            Assert.Throws<FormatException>(() => new MeshCodeInfo(code));
        }

        [Fact]
        public void NeighbourSteps_WrapAtEveryLevel()
        {
            // 8 x 10 x 10 squares of split 10 span one first-level block, so 800 steps move exactly one block.
            Func<MeshCodeInfo, Func<MeshCodeInfo, MeshCodeInfo>, MeshCodeInfo> walk = (m, step) => {
                for (var k = 0; k < 800; k++) m = step(m);
                return m;
            };
            // 800 steps east and then 800 north from 5339000010000 reach 5440000010000, so every
            // level's index wraps and carries into the next.
            var ne = walk(walk(new MeshCodeInfo("5339000010000"), m => m.GetRighterMeshcodeInfo()), m => m.GetUpperMeshcodeInfo());
            Assert.Equal("5440000010000", ne.GetMeshcode4());
            // Stepping west and south by the same amounts must give back the starting code
            // exactly.
            var back = walk(walk(ne, m => m.GetLefterMeshcodeInfo()), m => m.GetLowerMeshcodeInfo());
            Assert.Equal("5339000010000", back.GetMeshcode4());
        }

        [Fact]
        public void GetPolygons_AdjacentMeshesJoin_SeparateMeshStandsAlone()
        {
            var meshs = new List<MeshEntity> { Mesh("5339461110000"), Mesh("5339461110001"), Mesh("5339461110003") };
            // Passing no grouped neighbours and isClose true limits the merge to the given list.
            var polys = MeshUtility.GetPolygons(meshs, null, true, null, null, null, null);
            Assert.Equal(2, polys.Count);
            // The two adjacent squares merge into one outline of 6 edges plus the repeated first
            // point. The third square stays a plain square of 5 points.
            var pair = polys.Single(p => p.OuterBoundary.Count == 7);  // 6 edges + closing point
            // The merged outline spans from the first square's west edge to the second square's
            // east edge.
            Assert.Equal((139.7625, 139.765), (Math.Round(pair.OuterBoundary.Min(c => c.Lon), 8), Math.Round(pair.OuterBoundary.Max(c => c.Lon), 8)));
            Assert.True(pair.OuterBoundary.First().Equals(pair.OuterBoundary.Last()));
            Assert.Equal(5, polys.Single(p => p != pair).OuterBoundary.Count);
        }

        [Fact]
        public void GetPolygons_RingOfMeshes_GivesOuterBoundaryAndHole()
        {
            // The nine squares of a 3 x 3 block minus the centre one form a ring.
            var meshs = (from y in Enumerable.Range(0, 3) from x in Enumerable.Range(0, 3)
                         where !(x == 1 && y == 1) select Mesh($"5339461110{y}0{x}")).ToList();
            var poly = Assert.Single(MeshUtility.GetPolygons(meshs, null, true, null, null, null, null));
            // The outer ring has 12 edges plus the closing point. The missing centre becomes one
            // 5-point hole.
            Assert.Equal(13, poly.OuterBoundary.Count);
            Assert.Equal(5, Assert.Single(poly.InnerBoundary).Count);
        }

        [Theory]
        [InlineData(0, false, true)]
        [InlineData(1, false, false)]  // neighbour of another rank
        [InlineData(0, true, false)]   // isClose keeps blocks apart
        public void GetPolygons_LinksNeighbourInNextBlock(int rankOfNeighbour, bool isClose, bool linked)
        {
            var a = Mesh("5339461910009");
            // a and b are in different second-level groups, so the link can only come from the
            // grouped list passed as all.
            var b = Mesh("5339471010000", rankOfNeighbour);  // east of a, across the second-level border
            var all = MeshUtility.GroupByMeshcode(new List<MeshEntity> { a, b }, MeshcodeDimension.Second);
            // Only a is turned into polygons. The rank function truncates each value, and 0 is the
            // rank being built.
            MeshUtility.GetPolygons(new List<MeshEntity> { a }, all, isClose, MeshcodeDimension.Second, v => (int)v, 0, null);
            // b becomes a's east neighbour only when it has the same rank and isClose is false.
            Assert.Equal(linked ? b : null, a.MeshEastSide);
        }
    }
}
