/*
 * Extends the station record with observatory, river and position text, office and observatory
 * numbers, and an optional time.
 */
using System;

namespace SinsuiCore.BuisinessLogic.Entities
{
  public class WlStationKouzuiEntity : WlStationEntity
  {
    public string ObservatoryName { get; set; }
    public string RiverName { get; set; }
    public string Position { get; set; }
    public int OfficeNo { get; set; }
    public int ObservatoryNo { get; set; }
    public DateTime? Time { get; set; }
  }
}
