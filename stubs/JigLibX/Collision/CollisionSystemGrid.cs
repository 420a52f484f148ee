// Stand-in for JigLibX's CollisionSystemGrid, not the original: the grid's size does not matter here.
namespace JigLibX.Collision
{
    public class CollisionSystemGrid : CollisionSystem
    {
        public CollisionSystemGrid(int nx, int ny, int nz, float dx, float dy, float dz)
        {
        }
    }
}
