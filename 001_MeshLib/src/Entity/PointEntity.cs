/*
 * Holds a mutable integer X/Y point whose constructor sets both coordinates.
 */
namespace MeshLib.Entity
{
    public class PointEntity
    {
        public int X { get; set; }

        public int Y { get; set; }

        public PointEntity(int x, int y)
        {
            this.X = x;
            this.Y = y;
        }
    }
}
