using SinsuiCore.BuisinessLogic.Files.Columns;
using SinsuiCore.BuisinessLogic.Files.Line;
using SinsuiCore.BuisinessLogic.Result;
using System.Collections.Generic;
using System.IO;

namespace SinsuiCore.BuisinessLogic.Files
{
  /// <summary>
  /// タイムラインファイルの操作クラス
  /// </summary>
  public class CsvTimelineFile: CsvFile
  {
    /// <summary>生成したフォーマットのバージョン</summary>
    public const int FormatCheckVersion = 0;


    /// <summary>行定義クラス「地点識別行」</summary>
    protected class LinePointHeaderDefine : BaseLineDefine
    {
      /// <summary>
      /// LineInfo is not set here; each subclass sets its own line number and column count.
      /// </summary>
      public LinePointHeaderDefine()
      { }
    }

    /// <summary>行定義クラス「地点識別行」</summary>
    protected LinePointHeaderDefine LinePointHeader;


    /// <summary>行定義クラス「地点行」</summary>
    protected class LinePointDefine : BaseLineDefine
    {
      /// <summary>列定義クラス「地点行」</summary>
      public class ColDefine : BaseColDefine
      {
        /// <summary>地点経度</summary>
        public CsvColumn PointLongitude = new CsvColumnLongitude(0);

        /// <summary>地点緯度</summary>
        public CsvColumn PointLatitude = new CsvColumnLatitude(1);

        /// <summary>地点名</summary>
        public CsvColumn PointName = new CsvColumnStr(2, 1, null, false, true);
      }
      /// <summary>列定義クラス「地点行」</summary>
      public ColDefine Col = new ColDefine();

      /// <summary>
      /// Only Col is created here; subclasses replace it with an extended column set and then build
      /// LineInfo from that.
      /// </summary>
      public LinePointDefine()
      { }
    }

    /// <summary>行定義クラス「地点行」</summary>
    protected LinePointDefine LinePoint;


    /// <summary>行定義クラス「データ数見出し行」</summary>
    protected class LineDataCountHeaderDefine : BaseLineDefine
    {
      public LineDataCountHeaderDefine()
      {
        LineInfo = new CsvLine(2, 2);
      }
    }

    /// <summary>行定義クラス「データ数見出し行」</summary>
    protected LineDataCountHeaderDefine LineDataCountHeader = new LineDataCountHeaderDefine();


    /// <summary>行定義クラス「データ数行」</summary>
    protected class LineDataCountDefine : BaseLineDefine
    {
      /// <summary>列定義クラス「データ数行」</summary>
      public class ColDefine : BaseColDefine
      {
        /// <summary>データ数</summary>
        public CsvColumn Count = new CsvColumnInt(0, 1, null, 1, null);

        /// <summary>時間間隔</summary>
        public CsvColumn TimeInterval = new CsvColumnInt(1, 1, null, 0, null);
      }
      /// <summary>列定義クラス「データ数行」</summary>
      public ColDefine Col = new ColDefine();

      public LineDataCountDefine()
      {
        LineInfo = new CsvLine(3, Col);
      }
    }

    /// <summary>行定義クラス「データ数行」</summary>
    protected LineDataCountDefine LineDataCount = new LineDataCountDefine();


    /// <summary>行定義クラス「データ見出し行」</summary>
    protected class LineDataHeaderDefine : BaseLineDefine
    {
      public LineDataHeaderDefine()
      { }
    }

    /// <summary>行定義クラス「データ見出し行」</summary>
    protected LineDataHeaderDefine LineDataHeader;


    /// <summary>行定義クラス「データ行」</summary>
    protected class LineDataDefine : BaseLineDefine
    {
      /// <summary>列定義クラス「データ行」</summary>
      public class ColDefine : BaseColDefine
      {
        /// <summary>日時</summary>
        public CsvColumn Time = new CsvColumnDateTime(0, false);
      }
      /// <summary>列定義クラス「データ行」</summary>
      public ColDefine Col = new ColDefine();

      /// <summary>
      /// Col holds only the time column here; subclasses add the value columns that follow it.
      /// </summary>
      public LineDataDefine()
      { }
    }

    /// <summary>行定義クラス「データ行」</summary>
    protected LineDataDefine LineData;


    /// <summary>データのレコード数</summary>
    protected int DataCount = 0;

    /// <summary>データの行数</summary>
    protected int DataLineCount = 0;


    /// <summary>コンストラクタ</summary>
    /// <param name="filePath">ファイルパス</param>
    public CsvTimelineFile(string filePath) : base(filePath)
    { }


    /// <summary>
    /// Runs the base pass, then reports an error when the declared data count differs from the
    /// number of data rows counted.
    /// </summary>
    protected override List<FormatCheckResultInfo> CheckFormatLines(StreamReader reader)
    {
      List<FormatCheckResultInfo> results = base.CheckFormatLines(reader);

      // Example: a declared count of 10 with 9 data rows adds one NG result, provided fewer than
      // 100 errors came before.
      if (DataCount != DataLineCount)
      {
        // Shares the 100-message cap with other format errors; the counter keeps rising past the
        // cap.
        if (++FormatCheckErrorCount <= 100)
          results.Add(new FormatCheckResultInfo(ResultCode.NG, "データ数とデータ行数が一致しません。データ数、データ行のいずれかを修正してください。"));
      }

      return results;
    }
  }
}
