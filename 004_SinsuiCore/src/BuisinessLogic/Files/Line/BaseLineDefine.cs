/*
 * Base class for line layouts, holding one public, settable CsvLine field.
 */
namespace SinsuiCore.BuisinessLogic.Files.Line
{
  public class BaseLineDefine
  {
    /// <summary>１行の情報</summary>
    public CsvLine LineInfo;
  }
}
