/*
 * Lists the modes; Kozui is the only member and is also the default value 0.
 */
namespace SinsuiCore.Config
{
    public enum SinsuiMode
    {
        Kozui = 0
    }
}
