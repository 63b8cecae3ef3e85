/*
 * Tsunami break factors, with NoBreak at zero, followed by OverPlan and OverDike.
 */
namespace SinsuiCore.Common
{
  public enum TsunamiBreakFactor
  {
    NoBreak = 0,
    OverPlan = 1,
    OverDike = 2
  }
}
