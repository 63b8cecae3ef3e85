/*
 * Bundles the output file path, meshes, legends and decimal-digit count that a contour-making step
 * takes as one input.
 */
using System.Collections.Generic;
using LegendLib;
using MeshLib.Entity;

namespace SinsuiCore.Common
{
    public class MakeContourInfo
    {
        public string OutputFilePath { get; set; }

        public List<MeshEntity> Meshs { get; set; }

        public List<Legend> Legends { get; set; }

        public int DecimalLength { get; set; }
    }
}
