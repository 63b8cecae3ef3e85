/*
 * Result codes with NG as -1, OK as 0 and CONV_OK as 1.
 */
using System.Linq.Expressions;

namespace SinsuiCore.Converter.Mesh
{
  public enum Mesh2ShapeResultCode
  {
    NG = -1,
    OK = 0,
    CONV_OK = 1
  }
}
