/*
 * Obstacle with the steel model whose heal restores 8 life points. The constructor calls heal so
 * each new obstacle starts at full life, and loadContent must run before any is constructed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Content;

namespace Snakes
{
    public class SteelObstacle : Obstacle
    {
        private static Model thisModel;

        public SteelObstacle()
        {
            setModel(thisModel);
            addObstacleAnimations();
            heal();
        }

        public override void heal()
        {
            lifePoints = 8;
        }

        public static new void loadContent()
        {
            thisModel = TheGame.Get.Content.Load<Model>("Obstacles/steelObstacle");
        }
    }
}
