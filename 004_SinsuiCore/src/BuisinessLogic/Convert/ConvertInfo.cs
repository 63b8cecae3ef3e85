/*
 * Declares an empty class with no members or behaviour.
 */
namespace SinsuiCore.BuisinessLogic.Convert
{
    public class ConvertInfo
    {

    }
}
