/*
 * Declares an empty entity class with only a do-nothing parameterless constructor.
 */
namespace MeshLib.Entity
{
    public class BaseEntity
    {
        public BaseEntity()
        {
        }
    }
}
