/*
 * Reads a maximum-over-all-time CSV as time mesh records and turns each record's
 * DrainContinueTime05 value into tile mesh entities, or into mesh entities that carry four corner
 * coordinates, which can then be grouped through Util.GetOutputMeshList. The constructor adds
 * column rules to the shared LineData before any read. Each Load method opens the file, pulls
 * records with ReadLine until it returns null, and closes the file in a finally block, so every
 * call rereads the whole file.
 */
using MeshLib;
using MeshLib.Entity;
using SinsuiCore.BuisinessLogic.Entities;
using SinsuiCore.BuisinessLogic.Files.Columns;
using SinsuiCore.BuisinessLogic.Files.Line;
using SinsuiCore.Common;
using SinsuiCore.Tile.Entity;
using SinsuiCore.Utility;
using static SinsuiCore.Utility.FileSplitInfo;
using System.Collections.Generic;

namespace SinsuiCore.BuisinessLogic.Files
{
    internal class CsvMaxAllTimeFile : CsvCaseTimeFile
    {
        public static string FileName = "MAXALL_TIME.CSV";

        protected override GlobalValue.CsvTypes CsvType => GlobalValue.CsvTypes.MaxallTime;

        /// <summary>
        /// Adds rules for the start and maximum-depth times (whole numbers, 0 or more) at columns 1
        /// and 3 and for the two flow speeds at columns 10 and 11, then rebuilds LineInfo so it
        /// uses these columns.
        /// </summary>
        public CsvMaxAllTimeFile(string filePath) : base(filePath)
        {
            LineData.Col.FloodStartTime = new CsvColumnInt(1, minValue: 0);
            LineData.Col.FloodMaxDepthTime = new CsvColumnInt(3, minValue: 0);
            LineData.Col.MaxFlowSpeedX = new CsvColumnReal(10);
            LineData.Col.MaxFlowSpeedY = new CsvColumnReal(11);
            LineData.LineInfo = new CsvLine(3, this.LineData.Col);
        }

        protected override void AppendRepresentMeshcode(string meshcode)
        {
            GlobalValue.AddRepresentMeshcode(CsvType, meshcode);
        }

        public List<TileMeshEntity> LoadDrainContinueTime05TileMeshEntities()
        {
            var tileMeshEntities = new List<TileMeshEntity>();
            try
            {
                this.Open();
                while (true)
                {
                    var timeMeshEntity = ReadLine<TimeMeshEntity>();
                    if (timeMeshEntity == null)
                    {
                        break;
                    }
                    tileMeshEntities.Add(new TileMeshEntity(new MeshCodeInfo(timeMeshEntity.MeshCode), timeMeshEntity.DrainContinueTime05));
                }
            }
            finally
            {
                Close();
            }

            return tileMeshEntities;
        }

        public List<MeshEntity> LoadDrainContinueTime05MeshEntities()
        {
            var meshEntities = new List<MeshEntity>();
            try
            {
                this.Open();
                while (true)
                {
                    var timeMeshEntity = this.ReadLine<TimeMeshEntity>();
                    if (timeMeshEntity == null)
                    {
                        break;
                    }
                    meshEntities.Add(new MeshEntity(timeMeshEntity.MeshCode, timeMeshEntity.DrainContinueTime05, timeMeshEntity.P1Coordinate, timeMeshEntity.P2Coordinate, timeMeshEntity.P3Coordinate, timeMeshEntity.P4Coordinate));
                }
            }
            finally
            {
                this.Close();
            }
            return meshEntities;
        }

        /// <summary>
        /// Rereads the file through LoadDrainContinueTime05MeshEntities and passes the whole list,
        /// with the split setting and mesh code, to Util.GetOutputMeshList, returning its
        /// string-keyed lists unchanged.
        /// </summary>
        public Dictionary<string, List<MeshEntity>> LoadDrainContinueTime05MeshEntitiesGroupByMeshcode(FileSplit split, string meshcode)
        {
            return Util.GetOutputMeshList(this.LoadDrainContinueTime05MeshEntities(), split, meshcode);
        }
    }
}
