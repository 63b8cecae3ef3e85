/*
 * Extends the shared case header with two corner coordinates, a bottom-left one and a top-right
 * one.
 */
using MeshLib.Entity;

namespace SinsuiCore.BuisinessLogic.Entities
{
  public class CaseDefineHeaderNaisuiEntity : CaseDefineHeaderEntity
  {
    public CoordinateEntity BottomLeftCoordinate { get; set; }
    public CoordinateEntity TopRightCoordinate { get; set; }
  }
}
