/*
 * Uses reflection to collect the CsvColumn objects a derived column set holds in its public
 * fields.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SinsuiCore.BuisinessLogic.Files.Columns
{
  public class BaseColDefine
  {
    /// <summary>
    /// 各csvファイル内のColDefineが持つCsvColumnを返す
    /// </summary>
    public List<CsvColumn> GetCols()
    {
      // GetFields without flags returns public fields, both static and instance. Fields that are
      // null or hold other types are dropped, and the resulting order follows GetFields rather
      // than any column number.
      return GetType().GetFields()
          .Where(f => f.GetValue(this) is CsvColumn)
          .Select(f => (CsvColumn)f.GetValue(this)).ToList();
    }
  }
}
