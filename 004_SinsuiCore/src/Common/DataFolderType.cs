/*
 * Kinds of data folder, with Unknown as the zero default value.
 */
namespace SinsuiCore.Common
{
  public enum DataFolderType
  {
    Unknown,
    Shinsui,
    Hanran,
    Riskmap
  }
}
