using SinsuiCore.BuisinessLogic.Files.Columns;
using SinsuiCore.BuisinessLogic.Files.Line;
using SinsuiCore.BuisinessLogic.Result;
using System.Collections.Generic;
using static SinsuiCore.Common.Constant;

namespace SinsuiCore.BuisinessLogic.Files
{
  /// <summary>
  /// タイムラインファイルの操作クラス
  /// </summary>
  public class CsvTimelineTakashioFile : CsvTimelineFile
  {
    /// <summary>ファイル名の形式</summary>
    public static string FileNameFormat => $"^{CaseTakashioFolder.Prefix}" + @"[0-9]{" + CaseTakashioFolder.NumDigits + @"}_TIMELINE[0-9]{3}" + $"{Extension}$";


    /// <summary>行定義クラス「地点識別行」</summary>
    private class LinePointHeaderTakashioDefine : LinePointHeaderDefine
    {
      public LinePointHeaderTakashioDefine()
      {
        LineInfo = new CsvLine(0, 5);
      }
    }


    /// <summary>行定義クラス「地点行」</summary>
    private class LinePointTakashioDefine : LinePointDefine
    {
      /// <summary>列定義クラス「地点行」</summary>
      public class ColTakashioDefine : LinePointDefine.ColDefine
      {
        /// <summary>コース名</summary>
        public CsvColumn CourseName = new CsvColumnStr(3, 1, null, true, true);

        /// <summary>対象台風</summary>
        public CsvColumn TargetTyphoon = new CsvColumnStr(4, 7, 7, true, false, CaseTakashioFolder.Format);
      }

      public LinePointTakashioDefine()
      {
        // Col is replaced before LineInfo is built, so the line uses the five-column set; the base
        // ColDefine from the inherited field initializer is discarded.
        Col = new ColTakashioDefine();
        LineInfo = new CsvLine(1, Col);
      }
    }


    /// <summary>行定義クラス「データ見出し行」</summary>
    private class LineDataHeaderTakashioDefine : LineDataHeaderDefine
    {
      public LineDataHeaderTakashioDefine()
      {
        LineInfo = new CsvLine(4, 5);
      }
    }


    /// <summary>行定義クラス「データ行」</summary>
    private class LineDataTakashioDefine : LineDataDefine
    {
      /// <summary>列定義クラス「データ行」</summary>
      public class ColTakashioDefine : LineDataDefine.ColDefine
      {
        /// <summary>気圧（hPa単位）</summary>
        public CsvColumn AtmosphericPressure = new CsvColumnInt(1, 1, null, 0, null);

        /// <summary>風向方角</summary>
        public CsvColumn WindDirection = new CsvColumnDirection(2);

        /// <summary>風速</summary>
        public CsvColumn WindSpeed = new CsvColumnReal(3, 1, null, 0, null);

        /// <summary>海面水位（m)</summary>
        public CsvColumn SeaLevel = new CsvColumnReal(4, 1, null, null, null);
      }

      public LineDataTakashioDefine()
      {
        Col = new ColTakashioDefine();
        LineInfo = new CsvLine(5, Col);
      }
    }


    public CsvTimelineTakashioFile(string filePath) : base(filePath)
    {
      // The base leaves these four definitions unset, so each must be assigned here before any
      // format check runs.
      LinePointHeader = new LinePointHeaderTakashioDefine();
      LinePoint = new LinePointTakashioDefine();
      // These values equal the base defaults, so the count lines sit directly after the point row.
      LineDataCountHeader.LineInfo.LineNo = 2;
      LineDataCount.LineInfo.LineNo = 3;
      LineDataHeader = new LineDataHeaderTakashioDefine();
      LineData = new LineDataTakashioDefine();
    }


    /// <summary>
    /// フォーマットチェック：行
    /// </summary>
    /// <param name="cols">列情報</param>
    /// <returns></returns>
    protected override List<FormatCheckResultInfo> CheckFormatLine(string[] cols)
    {
      if (CurrentLineNo == LinePointHeader.LineInfo.LineNo)
      {
        return CheckFormatLine(cols, LinePointHeader.LineInfo.ColCount, LinePointHeader.LineInfo.ColInfos);
      }
      else if (CurrentLineNo == LinePoint.LineInfo.LineNo)
      {
        return CheckFormatLine(cols, LinePoint.LineInfo.ColCount, LinePoint.LineInfo.ColInfos);
      }
      else if (CurrentLineNo == LineDataCountHeader.LineInfo.LineNo)
      {
        return CheckFormatLine(cols, LineDataCountHeader.LineInfo.ColCount, LineDataCountHeader.LineInfo.ColInfos);
      }
      else if (CurrentLineNo == LineDataCount.LineInfo.LineNo)
      {
        var results = CheckFormatLine(cols, LineDataCount.LineInfo.ColCount, LineDataCount.LineInfo.ColInfos);
        // Only a count row that passed its checks sets DataCount. Otherwise it stays 0, and the
        // base comparison reports a mismatch whenever data rows exist.
        if (IsOK(results)) DataCount = int.Parse(cols[LineDataCount.Col.Count.ColumnNo]);
        return results;
      }
      else if (CurrentLineNo == LineDataHeader.LineInfo.LineNo)
      {
        return CheckFormatLine(cols, LineDataHeader.LineInfo.ColCount, LineDataHeader.LineInfo.ColInfos);
      }
      else
      {
        var results = CheckFormatLine(cols, LineData.LineInfo.ColCount, LineData.LineInfo.ColInfos);

        // Counted whether or not the row passed, so the total is the number of data lines present.
        ++DataLineCount;

        return results;
      }
    }
  }
}
