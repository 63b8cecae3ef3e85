/*
 * Extends the station record with observatory and trunk names, longitude and latitude kept as
 * strings, nullable office and observatory numbers, and a nullable time.
 */
using System;

namespace SinsuiCore.BuisinessLogic.Entities
{
  public class WlStationNaisuiEntity : WlStationEntity
  {
    public string ObservatoryName { get; set; }
    public string TrunkName { get; set; }
    public string Longitude { get; set; }
    public string Latitude { get; set; }
    public int? OfficeNo { get; set; }
    public int? ObservatoryNo { get; set; }
    public DateTime? Time { get; set; }
  }
}
