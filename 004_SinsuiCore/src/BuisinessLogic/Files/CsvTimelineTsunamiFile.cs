/*
 * Checks Tsunami timeline CSV files. The zero-based layout is a four-column point heading (0) and
 * a point row (1) with longitude, latitude, name and target. Three heading/value pairs each hold a
 * time and a tide level: surface fluctuation (2, 3), maximum wave arrival (4, 5) and other (6, 7).
 * The count heading and row are at 8 and 9 and a two-column data heading at 10, with time and
 * tide-level data rows from 11 on. The constructor installs the point and data definitions and
 * moves the count lines to 8 and 9. CheckFormatLine tests each line number, stores the declared
 * count and counts data rows.
 */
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
  public class CsvTimelineTsunamiFile: CsvTimelineFile
  {
    /// <summary>ファイル名の形式</summary>
    public static string FileNameFormat => $"^{CaseTsunamiFolder.Prefix}" + @"[0-9]{" + CaseTsunamiFolder.NumDigits + @"}_ARRIVALTIME[0-9]{3}" + $"{Extension}$";


    /// <summary>行定義クラス「地点識別行」</summary>
    private class LinePointHeaderTsunamiDefine : LinePointHeaderDefine
    {
      public LinePointHeaderTsunamiDefine()
      {
        LineInfo = new CsvLine(0, 4);
      }
    }


    /// <summary>行定義クラス「地点行」</summary>
    private class LinePointTsunamiDefine : LinePointDefine
    {
      /// <summary>列定義クラス「地点行」</summary>
      public class ColTsunamiDefine : LinePointDefine.ColDefine
      {
        /// <summary>対象津波</summary>
        public CsvColumn TargetTsunami = new CsvColumnStr(3, 7, 7, true, false, CaseTsunamiFolder.Format);
      }

      public LinePointTsunamiDefine()
      {
        Col = new ColTsunamiDefine();
        LineInfo = new CsvLine(1, Col);
      }
    }


    /// <summary>行定義クラス「地面変動時間行」</summary>
    private LineTimeTideLevelHeaderDefine LineSurfaceFluctuationTimeHeader = new LineTimeTideLevelHeaderDefine(2);


    /// <summary>行定義クラス「地面変動時間行」</summary>
    private LineTimeTideLevelDefine LineSurfaceFluctuationTime = new LineTimeTideLevelDefine(3);


    /// <summary>行定義クラス「最大波来襲時間行」</summary>
    private LineTimeTideLevelHeaderDefine LineMaxWaveArrivalTimeHeader = new LineTimeTideLevelHeaderDefine(4);


    /// <summary>行定義クラス「最大波来襲時間行」</summary>
    private LineTimeTideLevelDefine LineMaxWaveArrivalTime = new LineTimeTideLevelDefine(5);


    /// <summary>行定義クラス「その他時間行」</summary>
    private LineTimeTideLevelHeaderDefine LineOtherTimeHeader = new LineTimeTideLevelHeaderDefine(6);


    /// <summary>行定義クラス「その他時間行」</summary>
    private LineTimeTideLevelDefine LineOtherTime = new LineTimeTideLevelDefine(7);


    /// <summary>行定義クラス「時間と潮位行」</summary>
    private class LineTimeTideLevelHeaderDefine : BaseLineDefine
    {
      public LineTimeTideLevelHeaderDefine(int lineno)
      {
        // Each heading of a time/tide-level pair has this shape: two columns at the given line (2,
        // 4 or 6).
        LineInfo = new CsvLine(lineno, 2);
      }
    }


    /// <summary>行定義クラス「時間と潮位行」</summary>
    private class LineTimeTideLevelDefine : BaseLineDefine
    {
      /// <summary>列定義クラス「時間と潮位行」</summary>
      public class ColDefine : BaseColDefine
      {
        /// <summary>時間</summary>
        public CsvColumn Time = new CsvColumnDateTime(0, false);

        /// <summary>潮位</summary>
        public CsvColumn TideLevel = new CsvColumnReal(1, 1, null, 0, null);
      }
      /// <summary>列定義クラス「時間と潮位行」</summary>
      public ColDefine Col = new ColDefine();

      public LineTimeTideLevelDefine(int lineno)
      {
        // The value row of each pair sits one line below its heading (3, 5 or 7) and is checked as
        // a time and a tide level; Col is ready because field initializers run before the
        // constructor body.
        LineInfo = new CsvLine(lineno, Col);
      }
    }


    /// <summary>行定義クラス「データ見出し行」</summary>
    private class LineDataHeaderTsunamiDefine : LineDataHeaderDefine
    {
      public LineDataHeaderTsunamiDefine()
      {
        LineInfo = new CsvLine(10, 2);
      }
    }


    /// <summary>行定義クラス「データ行」</summary>
    private class LineDataTsunamiDefine : LineDataDefine
    {
      /// <summary>列定義クラス「データ行」</summary>
      public class ColTsunamiDefine : LineDataDefine.ColDefine
      {
        /// <summary>潮位（m単位）</summary>
        public CsvColumn TideLevel = new CsvColumnReal(1, 1, null, 0, null);
      }

      public LineDataTsunamiDefine()
      {
        Col = new ColTsunamiDefine();
        LineInfo = new CsvLine(11, Col);
      }
    }


    public CsvTimelineTsunamiFile(string filePath) : base(filePath)
    {
      // Every definition the base leaves unset is assigned here before any check runs.
      LinePointHeader = new LinePointHeaderTsunamiDefine();
      LinePoint = new LinePointTsunamiDefine();
      // The count lines move from the base defaults 2 and 3 to 8 and 9. Left at 2 and 3, the
      // surface fluctuation branches would match those lines first, DataCount would stay 0, and
      // any data rows would fail the count comparison.
      LineDataCountHeader.LineInfo.LineNo = 8;
      LineDataCount.LineInfo.LineNo = 9;
      LineDataHeader = new LineDataHeaderTsunamiDefine();
      LineData = new LineDataTsunamiDefine();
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
      else if (CurrentLineNo == LineSurfaceFluctuationTimeHeader.LineInfo.LineNo)
      {
        // The three time/tide-level pairs are checked alike; only their line numbers differ.
        return CheckFormatLine(cols, LineSurfaceFluctuationTimeHeader.LineInfo.ColCount, LineSurfaceFluctuationTimeHeader.LineInfo.ColInfos);
      }
      else if (CurrentLineNo == LineSurfaceFluctuationTime.LineInfo.LineNo)
      {
        return CheckFormatLine(cols, LineSurfaceFluctuationTime.LineInfo.ColCount, LineSurfaceFluctuationTime.LineInfo.ColInfos);
      }
      else if (CurrentLineNo == LineMaxWaveArrivalTimeHeader.LineInfo.LineNo)
      {
        return CheckFormatLine(cols, LineMaxWaveArrivalTimeHeader.LineInfo.ColCount, LineMaxWaveArrivalTimeHeader.LineInfo.ColInfos);
      }
      else if (CurrentLineNo == LineMaxWaveArrivalTime.LineInfo.LineNo)
      {
        return CheckFormatLine(cols, LineMaxWaveArrivalTime.LineInfo.ColCount, LineMaxWaveArrivalTime.LineInfo.ColInfos);
      }
      else if (CurrentLineNo == LineOtherTimeHeader.LineInfo.LineNo)
      {
        return CheckFormatLine(cols, LineOtherTimeHeader.LineInfo.ColCount, LineOtherTimeHeader.LineInfo.ColInfos);
      }
      else if (CurrentLineNo == LineOtherTime.LineInfo.LineNo)
      {
        return CheckFormatLine(cols, LineOtherTime.LineInfo.ColCount, LineOtherTime.LineInfo.ColInfos);
      }
      else if (CurrentLineNo == LineDataCountHeader.LineInfo.LineNo)
      {
        return CheckFormatLine(cols, LineDataCountHeader.LineInfo.ColCount, LineDataCountHeader.LineInfo.ColInfos);
      }
      else if (CurrentLineNo == LineDataCount.LineInfo.LineNo)
      {
        var results = CheckFormatLine(cols, LineDataCount.LineInfo.ColCount, LineDataCount.LineInfo.ColInfos);
        // DataCount is set only from a count row that passed its checks, so a bad count row leaves
        // it at 0.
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

        // Every data line is counted, even one that failed. Example: a count of 5 with six data
        // lines gives one mismatch error in the base comparison.
        ++DataLineCount;

        return results;
      }
    }
  }
}
