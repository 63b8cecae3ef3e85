/*
 * Turns meshes into contour groups ordered by legend rank. Make uses GroupByRank to ask a
 * LegendManager built from the legends for each mesh's rank. For every non-empty rank it fetches
 * that rank's level and the polygons MeshUtility.GetPolygons builds from the rank's meshes, with
 * allMeshs and dimension passed through. Each polygon yields one group for its outer boundary and
 * one group per inner boundary, each tagged with the rank so the result can be sorted by it.
 */
using LegendLib;
using MeshLib;
using MeshLib.Entity;
using SinsuiCore.BuisinessLogic.Entities.Contour;
using System;
using System.Collections.Generic;
using System.Linq;
namespace SinsuiCore.BuisinessLogic {
    internal class ContourManager : DataManager {
        public const int ConvertVersion = 0; //等高線変換エンティティのバージョン
        public ContourManager() : base(string.Empty) {
        }


        public List<ContourGroupEntity> Make(List<MeshEntity> meshs, Dictionary<string, List<MeshEntity>> allMeshs, 
            MeshcodeDimension dimension, List<LegendLib.Legend> legends) {
            var legman = new LegendManager(legends);
            var meshlist = GroupByRank(meshs, legman).Where(m => m.Value.Any()).OrderBy(m => m.Key).ToList();
            var list = new List<KeyValuePair<int, ContourGroupEntity>>();
            foreach (var mesh in meshlist) {
                // An OperationCanceledException caught below ends only the current rank. Groups
                // already added stay in the list, and the loop moves on to the next rank.
                try {
                    var lv = legman.GetLevel(mesh.Key);
                    //メッシュのポリゴン情報を取得する
                    foreach (var polygon in MeshLib.MeshUtility.GetPolygons(mesh.Value, allMeshs, false, dimension, legman.GetRank, mesh.Key, this.CancelSource)) {
                        // Cancellation is checked before each polygon is converted.
                        ConfirmCancel();
                        var cs = polygon.OuterBoundary.Select(b => new ContourItemEntity(lv, b)).ToList();
                        list.Add(new KeyValuePair<int, ContourGroupEntity>(mesh.Key, new ContourGroupEntity(lv, cs)));
                        if (polygon.InnerBoundary != null) {
                            foreach (var innerGroup in polygon.InnerBoundary) {
                                var cs2 = innerGroup.Select(b => new ContourItemEntity(lv, b)).ToList();
                                list.Add(new KeyValuePair<int, ContourGroupEntity>(mesh.Key, new ContourGroupEntity(lv, cs2)));
                            }
                        }
                    }
                } catch (OperationCanceledException) {
                }
            }
            // OrderBy is a stable sort, so groups within one rank keep the order they were added
            // in: each outer boundary comes before its inner boundaries.
            return list.OrderBy(g => g.Key).Select(g => g.Value).ToList();
        }

        private Dictionary<int, List<MeshEntity>> GroupByRank(List<MeshEntity> meshs, LegendManager legman) {
            Dictionary<int, List<MeshEntity>> dic = new Dictionary<int, List<MeshEntity>>();
            foreach (var msh in meshs) {
                var rank = legman.GetRank(msh.Value);
                // Meshes with a negative rank are dropped. For example, ranks 2, -1, 2, 0 give {2:
                // [first, third], 0: [fourth]}.
                if (rank >= 0) {
                    if (!dic.ContainsKey(rank)) dic.Add(rank, new List<MeshLib.Entity.MeshEntity>());
                    dic[rank].Add(msh);
                }
            }
            return dic;
        }
    }
}
