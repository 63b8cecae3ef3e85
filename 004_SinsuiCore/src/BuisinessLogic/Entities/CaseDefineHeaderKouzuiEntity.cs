/*
 * Extends the shared case header with a symbol mark, which defaults to Cross, and a single
 * coordinate.
 */
using MeshLib.Entity;

namespace SinsuiCore.BuisinessLogic.Entities
{
  public class CaseDefineHeaderKouzuiEntity : CaseDefineHeaderEntity
  {
    public SymbolMark SymbolMarkNo { get; set; } = SymbolMark.Cross;
    public CoordinateEntity Coordinate { get; set; }
  }
}
