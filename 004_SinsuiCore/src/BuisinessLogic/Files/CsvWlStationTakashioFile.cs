/*
 * Reads the Takashio water level station CSV, whose layout is declared by nested header and data
 * line definitions. Each data row becomes a WlStationTakashioEntity. The base conversion runs
 * first only to obtain the case number, and every other field is read by the column number
 * declared in ColTakashioDefine. Numbers are parsed with double.Parse and int.Parse, so each
 * numeric cell must already hold readable number text.
 */
using SinsuiCore.BuisinessLogic.Entities;
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.BuisinessLogic.Files.Columns;
using SinsuiCore.BuisinessLogic.Files.Line;
using SinsuiCore.Common.Constant;

namespace SinsuiCore.BuisinessLogic.Files
{
  public class CsvWlStationTakashioFile : CsvWlStationFile
  {
    public override string CaseStr => "コース";

    /// <summary>
    /// Replaces the header and data line layouts with the Takashio ones. DataColsToEntity relies on
    /// LineData being a LineDataTakashioDefine.
    /// </summary>
    public CsvWlStationTakashioFile(string filePath) : base(filePath)
    {
      LineHeader = new LineHeaderTakashioDefine();
      LineData = new LineDataTakashioDefine();
    }

    protected override T DataColsToEntity<T>(string[] cols)
    {
      // The base result is used only for CaseNo, and the cast assumes the base returns a
      // WlStationEntity.
      var np = base.DataColsToEntity<T>(cols) as WlStationEntity;
      // Col is typed as the base ColDefine, so it is cast back to reach the Takashio-specific
      // columns.
      var col = LineData.Col as LineDataTakashioDefine.ColTakashioDefine;

      // The new entity is cast with "as T", so any T that WlStationTakashioEntity cannot be cast
      // to yields null. double.Parse and int.Parse use the current culture and throw on unreadable
      // text, so a bad numeric cell stops the whole row.
      return new WlStationTakashioEntity
      {
        CaseNo = np.CaseNo,
        BreakpointLongitude = double.Parse(cols[col.BreakpointLongitude.ColumnNo]),
        BreakpointLatitude = double.Parse(cols[col.BreakpointLatitude.ColumnNo]),
        FloodBeginTime = (col.FloodBeginTime as CsvColumnDateTime).Parse(cols[col.FloodBeginTime.ColumnNo]),
        TyphoonLongitude = double.Parse(cols[col.TyphoonLongitude.ColumnNo]),
        TyphoonLatitude = double.Parse(cols[col.TyphoonLatitude.ColumnNo]),
        BreakpointName = cols[col.BreakpointName.ColumnNo],
        TideLevelObservatoryName = cols[col.TideLevelObservatoryName.ColumnNo],
        TideLevelObservatoryLongitude = double.Parse(cols[col.TideLevelObservatoryLongitude.ColumnNo]),
        TideLevelObservatoryLatitude = double.Parse(cols[col.TideLevelObservatoryLatitude.ColumnNo]),
        TideLevelOfficeNo = int.Parse(cols[col.TideLevelOfficeNo.ColumnNo]),
        TideLevelObservatoryNo = int.Parse(cols[col.TideLevelObservatoryNo.ColumnNo]),
        WaveObservatoryName = cols[col.WaveObservatoryName.ColumnNo],
        WaveObservatoryLongitude = double.Parse(cols[col.WaveObservatoryLongitude.ColumnNo]),
        WaveObservatoryLatitude = double.Parse(cols[col.WaveObservatoryLatitude.ColumnNo]),
        WaveOfficeNo = int.Parse(cols[col.WaveOfficeNo.ColumnNo]),
        WaveObservatoryNo = int.Parse(cols[col.WaveObservatoryNo.ColumnNo]),
      } as T;
    }

    /// <summary>
    /// The sample folder name comes from CaseTakashioFolder, whose Format is also used to check
    /// CaseNo in column 0.
    /// </summary>
    public override string GetCaseFolderSampleName()
    {
      return CaseTakashioFolder.GetFolderNameSample();
    }

    class LineHeaderTakashioDefine : LineHeaderDefine
    {
      public LineHeaderTakashioDefine()
      {
        // The 17 here matches the data row's seventeen columns, numbered 0 through 16.
        LineInfo = new CsvLine(0, 17);
      }
    }

    class LineDataTakashioDefine : LineDataDefine
    {
      public LineDataTakashioDefine()
      {
        Col = new ColTakashioDefine();
        // Column 0 holds the case number and is checked against CaseTakashioFolder.Format. This is
        // set before Col is handed to CsvLine, so the line is created with the case column already
        // in place.
        Col.CaseNo = new CsvColumnStr(0, 1, null, true, false, CaseTakashioFolder.Format);
        LineInfo = new CsvLine(1, Col);
      }

      /// <summary>
      /// Columns 1 to 16 are numbered with none skipped, and each number is the cell index that
      /// DataColsToEntity reads. Because GetCols finds columns by reflecting over public fields,
      /// each column must stay a public field to be picked up.
      /// </summary>
      public class ColTakashioDefine : ColDefine
      {
        public CsvColumn BreakpointLongitude = new CsvColumnLongitude(1);
        public CsvColumn BreakpointLatitude = new CsvColumnLatitude(2);
        public CsvColumn FloodBeginTime = new CsvColumnDateTime(3, true);
        public CsvColumn TyphoonLongitude = new CsvColumnLongitude(4);
        public CsvColumn TyphoonLatitude = new CsvColumnLatitude(5);
        public CsvColumn BreakpointName = new CsvColumnStr(6, 1, 24, true, true);
        public CsvColumn TideLevelObservatoryName = new CsvColumnStr(7, 0, 24, false, true);
        public CsvColumn TideLevelObservatoryLongitude = new CsvColumnLongitude(8);
        public CsvColumn TideLevelObservatoryLatitude = new CsvColumnLatitude(9);
        public CsvColumn TideLevelOfficeNo = new CsvColumnInt(10, 0, 5);
        public CsvColumn TideLevelObservatoryNo = new CsvColumnInt(11, 0, 5);
        public CsvColumn WaveObservatoryName = new CsvColumnStr(12, 0, 24, false, true);
        public CsvColumn WaveObservatoryLongitude = new CsvColumnLongitude(13);
        public CsvColumn WaveObservatoryLatitude = new CsvColumnLatitude(14);
        public CsvColumn WaveOfficeNo = new CsvColumnInt(15, 0, 5);
        public CsvColumn WaveObservatoryNo = new CsvColumnInt(16, 0, 5);
      }
    }
  }
}
