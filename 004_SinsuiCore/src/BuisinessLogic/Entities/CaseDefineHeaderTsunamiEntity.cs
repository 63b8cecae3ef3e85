/*
 * Extends the shared case header with a fault parameter text, a source name and attribute, and a
 * list of tsunami sources. Each source pairs a coordinate with a time, and the list starts empty
 * instead of null.
 */
using System;
using System.Collections.Generic;
using MeshLib.Entity;

namespace SinsuiCore.BuisinessLogic.Entities
{
  public class TsunamiSourceEntity
  {
    public CoordinateEntity Coordinate { get; set; }
    public DateTime Time { get; set; }
  }

  public class CaseDefineHeaderTsunamiEntity : CaseDefineHeaderEntity
  {
    public string FaultParameter { get; set; }
    public string TsunamiSourceName { get; set; }
    public TsunamiSourceAttribute Attribute { get; set; }
    public List<TsunamiSourceEntity> TsunamiSources { get; set; } = new List<TsunamiSourceEntity>();
  }
}
