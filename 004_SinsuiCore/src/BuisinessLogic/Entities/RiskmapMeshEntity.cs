/*
 * Extends the mesh record with a single integer flood frequency.
 */
using MeshLib.Entity;

namespace SinsuiCore.BuisinessLogic.Entities
{
  /// <summary>
  /// 水災リスクマップ用メッシュ情報
  /// </summary>
  public class RiskmapMeshEntity : MeshEntity
  {
    public int FloodFrequency { get; set; }
  }
}
