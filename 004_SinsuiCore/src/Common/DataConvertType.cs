/*
 * Lists three conversion kinds; None, being zero, is the default value.
 */
namespace SinsuiCore.Common
{
    public enum DataConvertType
    {
        None, Mesh, Contour
    }
}
