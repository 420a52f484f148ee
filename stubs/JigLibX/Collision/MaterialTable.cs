// Stand-in for JigLibX's MaterialTable, not the original: only the material ids the code names.
namespace JigLibX.Collision
{
    public class MaterialTable
    {
        public enum MaterialID { NotBouncyNormal, BouncyNormal }
    }
}
