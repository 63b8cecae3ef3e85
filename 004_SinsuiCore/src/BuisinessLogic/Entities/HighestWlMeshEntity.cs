/*
 * Extends the mesh record with two doubles: the highest water level and a Froude number.
 */
using MeshLib.Entity;

namespace SinsuiCore.BuisinessLogic.Entities
{
  /// <summary>
  /// 最大水位を含むメッシュ情報
  /// </summary>
  public class HighestWlMeshEntity : MeshEntity
  {
    public double HighestWl { get; set; }
    public double Froude { get; set; }
  }
}
