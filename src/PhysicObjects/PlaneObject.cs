/*
 * Adds an infinite collision plane with normal +Z at distance d to the current JigLibX physics
 * system, with elasticity 0.2, static roughness 0.7 and dynamic roughness 0.6. ApplyEffects leaves
 * the effect unchanged.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using JigLibX.Collision;
using JigLibX.Geometry;
using JigLibX.Physics;

namespace Snakes.PhysicObjects
{
    class PlaneObject : PhysicObject
    {

        public PlaneObject(Game game, Model model, float d)
            : base(game, model)
        {
            
            body = new Body();
            collision = new CollisionSkin(null);
            collision.AddPrimitive(new JigLibX.Geometry.Plane(new Vector3(0, 0, 1), d), new MaterialProperties(0.2f, 0.7f, 0.6f));
            
            PhysicsSystem.CurrentPhysicsSystem.CollisionSystem.AddCollisionSkin(collision);
        }

        public override void ApplyEffects(BasicEffect effect)
        {
        }

    }
}
