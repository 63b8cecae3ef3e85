/*
 * Selects an input file format; an unset value defaults to Auto, the zero member.
 */
namespace SinsuiCore.Common
{
    /// <summary>
    /// ファイル種別(自動検出、CSV、NetCDF)
    /// </summary>
    public enum FileType
    {
        Auto,
        CSV,
        NetCDF
    };
}
