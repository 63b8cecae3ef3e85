/*
 * Handles the MAXALL depth CSV as a variant of the case-depth file. The constructor swaps in its
 * own flow-speed column rule and moves the data line definition to index 3. Representative mesh
 * codes are registered through the GlobalValue overload that takes no file-name key. The loaders
 * read every data line through Open and ReadLine and convert each to tile or mesh entities,
 * closing the file in finally blocks.
 */
using Hnx8.ReadJEnc;
using MeshLib;
using MeshLib.Entity;
using SinsuiCore.Common;
using SinsuiCore.Tile.Entity;
using SinsuiCore.Utility;
using SinsuiCore.BuisinessLogic.Entities;
using SinsuiCore.BuisinessLogic.Files.Columns;
using SinsuiCore.BuisinessLogic.Files.Line;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Properties;
using System.Collections.Generic;

namespace SinsuiCore.BuisinessLogic.Files {
    class CsvMaxAllFile : CsvCaseDepthFile {
        public static string FileName = "MAXALL.CSV";

        protected override GlobalValue.CsvTypes CsvType {
            get { return GlobalValue.CsvTypes.Maxall; }
        }
        public CsvMaxAllFile(string filePath)
            : base(filePath) {
            // Replaces the flow-speed column with a real-number column at the same column number.
            LineData.Col.FlowSpeed = new CsvColumnReal(LineData.Col.FlowSpeed.ColumnNo, null, null, 0d, null);
            // The line definition is rebuilt from the updated columns, with the data line at index
            // 3.
            LineData.LineInfo = new CsvLine(3, LineData.Col);
        }

        protected override void AppendRepresentMeshcode(string meshcode) {
            GlobalValue.AddRepresentMeshcode(CsvType, meshcode);
        }

        public List<TileMeshEntity> LoadFloodDepthTileMeshEntities() {
            var ret = new List<TileMeshEntity>();
            try {
                Open();
                while (true) {
                    // Reading stops at end of file, or at the first line whose entity comes back
                    // null.
                    var entity = ReadLine<DepthMeshEntity>();
                    if (entity == null) {
                        break;
                    }

                    ret.Add(new TileMeshEntity(new MeshCodeInfo(entity.MeshCode), entity.FloodDepth));
                }
            } finally {
                Close();
            }
            return ret;
        }

        public List<MeshEntity> LoadFloodDepthMeshEntities() {
            var ret = new List<MeshEntity>();
            try {
                Open();
                while (true) {
                    var entity = ReadLine<DepthMeshEntity>();
                    if (entity == null) {
                        break;
                    }

                    ret.Add(new MeshEntity(
                        entity.MeshCode, entity.FloodDepth, entity.P1Coordinate, entity.P2Coordinate, entity.P3Coordinate, entity.P4Coordinate));
                }
            } finally {
                Close();
            }
            return ret;
        }

        /// <summary>
        /// The whole file is loaded into memory before Util.GetOutputMeshList groups the meshes by
        /// the given split and mesh code.
        /// </summary>
        public Dictionary<string, List<MeshEntity>> LoadFloodDepthMeshEntitiesGroupByMeshcode(FileSplitInfo.FileSplit split, string meshcode) {
            var entities = LoadFloodDepthMeshEntities();
            return Util.GetOutputMeshList(entities, split, meshcode);
        }
    }
}
