/*
 * Classifies a case as typhoon, low pressure or swell-type high waves. The values are 1, 2 and 4,
 * with no 3.
 */
using System.Reflection.Emit;
using SinsuiCore.Attribute;

namespace SinsuiCore.BuisinessLogic.Entities
{
    public enum TyphoonAttribute
    {
        [LabeledEnum("台風")]
        Typhoon = 1,
        [LabeledEnum("低気圧")]
        LowPressure = 2,
        [LabeledEnum("うねり性高波")]
        HighWave = 4
    }
}
