/*
 * Checks that a CSV cell is one of the sixteen compass points, comparing case-insensitively by
 * upper-casing the cell first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SinsuiCore.BuisinessLogic.Result;

namespace SinsuiCore.BuisinessLogic.Files.Columns
{
  class CsvColumnDirection : CsvColumn
  {
    static readonly string[] Directions = new[] { "N", "NNE", "NE", "ENE", "E", "ESE", "SE", "SSE", "S", "SSW", "SW", "WSW", "W", "WNW", "NW", "NNW" };

    public CsvColumnDirection(int no) : base(no) { }

    public override List<FormatCheckResult> CheckFormat(string col)
    {
      var infos = new List<FormatCheckResult>();
      
      // For example, "nne" passes as NNE, while "North" or an empty cell adds one NG result
      // listing all sixteen points. A null cell throws at ToUpper.
      if (!Directions.Any(d => d.Equals(col.ToUpper())))
      {
        infos.Add(CreateCheckedInfoNg(string.Format("方角は次のいずれかを入力してください。[{0}]", string.Join(",", Directions))));
      }

      return infos;
    }
  }
}
