/*
 * Classifies a tsunami source as trench, active fault, volcano or other, each with a LabeledEnum
 * display label.
 */
using System.Reflection.Emit;
using SinsuiCore.Attribute;

namespace SinsuiCore.BuisinessLogic.Entities
{
  public enum TsunamiSourceAttribute
  {
    [LabeledEnum("海溝型")]
    Trench = 1,
    [LabeledEnum("活断層型")]
    ActiveFault = 2,
    [LabeledEnum("火山")]
    Volcano = 3,
    [LabeledEnum("その他")]
    Other = 4
  }
}
