/*
 * Builds a rigid body of mass 1 whose collision skin is three boxes forming an arch: a 6-wide bar
 * on top and a 1-wide, 4-tall leg under each end. The body starts 10 units up with no rotation,
 * and ApplyEffects leaves the effect unchanged.
 */
using JigLibX.Math;
using JigLibX.Physics;
using JigLibX.Collision;
using JigLibX.Geometry;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Snakes.PhysicObjects
{
    public class TestObject : PhysicObject
    {
        public TestObject(Game game, Model model) :
            base(game, model)
        {
            body = new Body();
            collision = new CollisionSkin(body);

            // Each box is given by a corner and side lengths: the bar spans x -3 to 3 and y 0 to
            // 1, and the legs span y -3 to 1 at x -3 to -2 and 2 to 3.
            collision.AddPrimitive(new Box(new Vector3(-3, 0, -0.5f), Matrix.Identity, new Vector3(6, 1, 1)),
                                  new MaterialProperties(0.2f, 0.7f, 0.6f));
            collision.AddPrimitive(new Box(new Vector3(-3, -3, -0.5f), Matrix.Identity, new Vector3(1, 4, 1)),
                                  new MaterialProperties(0.2f, 0.7f, 0.6f));
            collision.AddPrimitive(new Box(new Vector3(2, -3, -0.5f), Matrix.Identity, new Vector3(1, 4, 1)),
                                  new MaterialProperties(0.2f, 0.7f, 0.6f));

            body.CollisionSkin = collision;
            Vector3 com = SetMass(1.0f);

            body.MoveTo(Vector3.Up * 10, Matrix.Identity);
            // Shifting the skin by minus the centre of mass keeps the body turning about it.
            collision.ApplyLocalTransform(new Transform(-com, Matrix.Identity));
            body.EnableBody();
        }

        public override void ApplyEffects(BasicEffect effect)
        {
        }
    }
}
