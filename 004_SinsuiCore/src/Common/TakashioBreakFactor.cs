/*
 * Takashio break factors, with NoBreak at zero so that a default value means no break.
 */
namespace SinsuiCore.Common
{
    public enum TakashioBreakFactor
    {
        NoBreak = 0,
        BreakTideLevel = 1,
        BreakWaveLaunch = 2,
        BreakOverTop = 3,
    }
}
