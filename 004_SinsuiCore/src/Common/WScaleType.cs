/*
 * Scale types, with Unknown at zero, followed by L2, L1, L1d, Any and Free.
 */
namespace SinsuiCore.Common
{
  public enum WScaleType
  {
    Unknown,
    L2,
    L1,
    L1d,
    Any,
    Free
  }
}
