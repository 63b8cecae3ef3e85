using MeshLib;
using MeshLib.Entity;
using SinsuiCore.BuisinessLogic.Entities;
using SinsuiCore.BuisinessLogic.Files.Columns;
using SinsuiCore.BuisinessLogic.Files.Line;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Tile.Entity;
using System.Collections.Generic;
using System.IO;
using static SinsuiCore.Common.GlobalValue;

namespace SinsuiCore.BuisinessLogic.Files
{
  /// <summary>
  /// リスクマップファイルの操作クラス
  /// </summary>
  public class CsvRiskmapFile : CsvFile
  {
    /// <summary>浸水深0.5m以上リスクマップファイル名</summary>
    public const string FileNameDeeper50cm = "RISKMAP_Deeper0.5m.CSV";

    /// <summary>浸水深3.0m以上リスクマップファイル名</summary>
    public const string FileNameDeeper3m = "RISKMAP_Deeper3.0m.CSV";

    /// <summary>全浸水域リスクマップファイル名</summary>
    public const string FileNameAll = "RISKMAP_ALL.CSV";

    /// <summary>生成したフォーマットのバージョン</summary>
    public const int FormatCheckVersion = 0;

    /// <summary>CSVの種類</summary>
    protected override CsvType CsvType => CsvType.Riskmap;

    /// <summary>データ行番号</summary>
    protected override int DataLineNo => LineData.LineInfo.LineNo;


    /// <summary>行定義クラス「メッシュ数見出し行」</summary>
    private class LineMeshCountHeaderDefine : BaseLineDefine
    {
      public LineMeshCountHeaderDefine()
      {
        LineInfo = new CsvLine(0, 1);
      }
    }

    /// <summary>行定義クラス「メッシュ数見出し行」</summary>
    private LineMeshCountHeaderDefine LineMeshCountHeader = new LineMeshCountHeaderDefine();


    /// <summary>行定義クラス「メッシュ数行」</summary>
    private class LineMeshCountDefine : BaseLineDefine
    {
      /// <summary>列定義クラス「メッシュ数行」</summary>
      public class ColDefine : BaseColDefine
      {
        /// <summary>メッシュ数</summary>
        public CsvColumn MeshCount = new CsvColumnInt(0, 1, null, 0, null);
      }
      /// <summary>列定義クラス「メッシュ数行」</summary>
      public ColDefine Col = new ColDefine();

      public LineMeshCountDefine()
      {
        LineInfo = new CsvLine(1, Col);
      }
    }

    /// <summary>行定義クラス「メッシュ数行」</summary>
    private LineMeshCountDefine LineMeshCount = new LineMeshCountDefine();


    /// <summary>行定義クラス「データ見出し行」</summary>
    private class LineDataHeaderDefine : BaseLineDefine
    {
      public LineDataHeaderDefine()
      {
        LineInfo = new CsvLine(2, 10);
      }
    }

    /// <summary>行定義クラス「データ見出し行」</summary>
    private LineDataHeaderDefine LineDataHeader = new LineDataHeaderDefine();


    /// <summary>行定義クラス「データ行」</summary>
    private class LineDataDefine : BaseLineDefine
    {
      /// <summary>列定義クラス「データ行」</summary>
      public class ColDefine : BaseColDefine
      {
        /// <summary>メッシュコード</summary>
        public CsvColumn MeshCode = new CsvColumnMeshCode(0);

        /// <summary>氾濫頻度</summary>
        public CsvColumn FloodFrequency = new CsvColumnInt(1, 1, null, 1, 7);

        /// <summary>１座標のX</summary>
        public CsvColumn P1Lon = new CsvColumnLongitude(2);

        /// <summary>１座標のY</summary>
        public CsvColumn P1Lat = new CsvColumnLatitude(3);

        /// <summary>２座標のX</summary>
        public CsvColumn P2Lon = new CsvColumnLongitude(4);

        /// <summary>２座標のY</summary>
        public CsvColumn P2Lat = new CsvColumnLatitude(5);

        /// <summary>３座標のX</summary>
        public CsvColumn P3Lon = new CsvColumnLongitude(6);

        /// <summary>３座標のY</summary>
        public CsvColumn P3Lat = new CsvColumnLatitude(7);

        /// <summary>４座標のX</summary>
        public CsvColumn P4Lon = new CsvColumnLongitude(8);

        /// <summary>４座標のY</summary>
        public CsvColumn P4Lat = new CsvColumnLatitude(9);
      }
      /// <summary>列定義クラス「データ行」</summary>
      public ColDefine Col = new ColDefine();

      public LineDataDefine()
      {
        LineInfo = new CsvLine(3, Col);
      }
    }

    /// <summary>行定義クラス「データ行」</summary>
    private LineDataDefine LineData = new LineDataDefine();


    /// <summary>メッシュ数</summary>
    private int MeshCount = 0;

    /// <summary>メッシュ行数</summary>
    private int MeshLineCount = 0;


    /// <summary>コンストラクタ</summary>
    /// <param name="filePath">ファイルパス</param>
    public CsvRiskmapFile(string filePath) : base(filePath)
    { }


    /// <summary>
    /// フォーマットチェック：行
    /// </summary>
    /// <param name="cols">列情報</param>
    /// <returns></returns>
    protected override List<FormatCheckResultInfo> CheckFormatLine(string[] cols)
    {
      List<FormatCheckResultInfo> results = null;

      // Dispatch on the current zero-based line; any line other than 0, 1 or 2 falls through to
      // the data-row branch.
      if (CurrentLineNo == LineMeshCountHeader.LineInfo.LineNo)
      {
        results = CheckFormatLine(cols, LineMeshCountHeader.LineInfo.ColCount, LineMeshCountHeader.LineInfo.ColInfos);
      }
      else if (CurrentLineNo == LineMeshCount.LineInfo.LineNo)
      {
        results = CheckFormatLine(cols, LineMeshCount.LineInfo.ColCount, LineMeshCount.LineInfo.ColInfos);
        // The count is parsed only after its column checks pass. A bad value leaves MeshCount at
        // 0, which then fails the count comparison unless there are no data rows.
        if (IsOK(results)) MeshCount = int.Parse(cols[LineMeshCount.Col.MeshCount.ColumnNo]);
      }
      else if (CurrentLineNo == LineDataHeader.LineInfo.LineNo)
      {
        results = CheckFormatLine(cols, LineDataHeader.LineInfo.ColCount, LineDataHeader.LineInfo.ColInfos);
      }
      else
      {
        results = CheckFormatLine(cols, LineData.LineInfo.ColCount, LineData.LineInfo.ColInfos);
        if (IsOK(results))
        {
          // The entity is built only after the row's columns have passed their checks, because
          // DataLine2Entity parses its numbers with no guard of its own.
          var entity = DataLine2Entity<RiskmapMeshEntity>(cols);
          var r = CheckMeshCode(entity);
          // The corner check runs only when the mesh code check returned null, so a row reports at
          // most one of the two errors.
          if (r == null) r = CheckFourCorners(entity);
          // Rows passing both checks are kept for the whole-file corner check in CheckFormatLines;
          // a failing row adds its single result to this line's list instead.
          if (r == null)
            CorrectCsvLineFormatCheckMeshEntities(entity);
          else
            results.Add(r);
        }
        // Every data row is counted, valid or not. Example: a declared count of 3 with four data
        // rows, one of them malformed, still gives MeshLineCount 4 and a mismatch.
        ++MeshLineCount;
      }

      return results;
    }


    /// <summary>
    /// フォーマットチェック：メッシュ数とメッシュ行数の一致、四隅座標のチェック
    /// </summary>
    /// <param name="reader">読込み担当</param>
    /// <returns></returns>
    protected override List<FormatCheckResultInfo> CheckFormatLines(StreamReader reader)
    {
      // The checks below read MeshCount, MeshLineCount and FormatCheckMeshEntities, so they run
      // only after the base pass over the reader.
      List<FormatCheckResultInfo> results = base.CheckFormatLines(reader);

      if (MeshCount != MeshLineCount)
      {
        // The shared error counter rises even when no message is added, so past 100 errors the
        // mismatch is counted but not reported.
        if (++FormatCheckErrorCount <= 100)
          results.Add(new FormatCheckResultInfo(ResultCode.NG, "浸水メッシュ数と浸水メッシュ行数が一致しません。浸水メッシュ数、浸水メッシュ行のいずれかを修正してください。"));
      }

      // Corners are compared only across rows kept by CheckFormatLine, which leaves out rows that
      // failed their own checks.
      results.AddRange(CheckAllFourCorners(FormatCheckMeshEntities));

      // An empty but otherwise valid file is accepted; the extra OK entry just notes that the mesh
      // count is zero.
      if (IsOK(results) && MeshCount == 0)
      {
        results.Add(new FormatCheckResultInfo(ResultCode.OK, "正常", FilePath, "メッシュ数がゼロです。"));
      }

      return results;
    }





    /// <summary>
    /// Builds a RiskmapMeshEntity from one split data row, taking corner n from columns 2n (Lon)
    /// and 2n+1 (Lat): corner 1 from 2 and 3, corner 4 from 8 and 9. Because of the as-cast, a T
    /// that the entity cannot be cast to yields null.
    /// </summary>
    protected override T DataLine2Entity<T>(string[] cols) => new RiskmapMeshEntity()
    {
      MeshCode = cols[LineData.Col.MeshCode.ColumnNo],
      FloodFrequency = int.Parse(cols[LineData.Col.FloodFrequency.ColumnNo]),
      P1Coordinate = new CoordinateEntity() { Lon = double.Parse(cols[LineData.Col.P1Lon.ColumnNo]), Lat = double.Parse(cols[LineData.Col.P1Lat.ColumnNo]) },
      P2Coordinate = new CoordinateEntity() { Lon = double.Parse(cols[LineData.Col.P2Lon.ColumnNo]), Lat = double.Parse(cols[LineData.Col.P2Lat.ColumnNo]) },
      P3Coordinate = new CoordinateEntity() { Lon = double.Parse(cols[LineData.Col.P3Lon.ColumnNo]), Lat = double.Parse(cols[LineData.Col.P3Lat.ColumnNo]) },
      P4Coordinate = new CoordinateEntity() { Lon = double.Parse(cols[LineData.Col.P4Lon.ColumnNo]), Lat = double.Parse(cols[LineData.Col.P4Lat.ColumnNo]) },
    } as T;


    /// <summary>
    /// Opens the file and converts each row from ReadLine into a tile mesh keyed by its mesh code
    /// and carrying its flood frequency, stopping at the first null.
    /// </summary>
    public List<TileMeshEntity> LoadFloodDepthTileMeshEntities()
    {
      var list = new List<TileMeshEntity>();

      try
      {
        Open();
        while (true)
        {
          var entity = ReadLine<RiskmapMeshEntity>();
          if (entity == null) break;
          list.Add(new TileMeshEntity(new MeshCodeInfo(entity.MeshCode), entity.FloodFrequency));
        }
      }
      finally
      {
        // Close runs even when reading or parsing throws. The exception still propagates, so no
        // partial list is returned.
        Close();
      }

      return list;
    }
  }
}
