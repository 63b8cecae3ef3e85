/*
 * Holds one parsed data row of the Takashio station CSV, which CsvWlStationTakashioFile fills
 * column by column. The row gives the breakpoint's position and name, an optional flood start time
 * and the typhoon position. It also gives the name, position, office number and observatory number
 * for both a tide level observatory and a wave observatory.
 */
using System;

namespace SinsuiCore.BuisinessLogic.Entities
{
  public class WlStationTakashioEntity : WlStationEntity
  {
    public double BreakpointLongitude { get; set; }
    public double BreakpointLatitude { get; set; }
    public DateTime? FloodBeginTime { get; set; }
    public double TyphoonLongitude { get; set; }
    public double TyphoonLatitude { get; set; }
    public string BreakpointName { get; set; }
    public string TideLevelObservatoryName { get; set; }
    public double TideLevelObservatoryLongitude { get; set; }
    public double TideLevelObservatoryLatitude { get; set; }
    public int TideLevelOfficeNo { get; set; }
    public int TideLevelObservatoryNo { get; set; }
    public string WaveObservatoryName { get; set; }
    public double WaveObservatoryLongitude { get; set; }
    public double WaveObservatoryLatitude { get; set; }
    public int WaveOfficeNo { get; set; }
    public int WaveObservatoryNo { get; set; }
  }
}
