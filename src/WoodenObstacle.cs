/*
 * Obstacle built from the wooden model with 1.5 life points, which heal restores to 1.5.
 * loadContent must run before any instance is made, because the constructor reads the static
 * model.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Snakes;
namespace Snakes
{
    public class WoodenObstacle : Obstacle
    {
        static Model thisModel;

        public WoodenObstacle()
        {
            setModel(thisModel);

            addObstacleAnimations();
            
            lifePoints = 1.5f;
        }

        public override void heal()
        {
            base.heal();

            lifePoints = 1.5f;
        }

        public static void loadContent()
        {
            thisModel = TheGame.Get.Content.Load<Model>(@"Obstacles/wooden");
        }


    }
}
