/*
 * Builds a physics-driven sphere: a single sphere primitive of the given radius on a body of mass
 * 10, moved to position plus the centre-of-mass offset that SetMass returns and then enabled; the
 * render scale equals the radius, and drawing uses color as the diffuse tint.
 */
using JigLibX.Physics;
using JigLibX.Collision;
using JigLibX.Geometry;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Snakes.PhysicObjects
{
    public class SphereObject : PhysicObject
    {
        public SphereObject(Game game, Model model, float radius, Matrix orientation, Vector3 position) :
            base(game, model)
        {
            body = new Body();
            collision = new CollisionSkin(body);

            // Vector3.Zero * 5f is still the zero vector, so the sphere is centred on the body
            // origin.
            collision.AddPrimitive(new Sphere(Vector3.Zero * 5f, radius),
                                  new MaterialProperties(0.5f, 0.7f, 0.6f));

            body.CollisionSkin = collision;
            var com = SetMass(10.0f);

            body.MoveTo(position + com, orientation);
            body.EnableBody();
            scale = Vector3.One * radius;
        }

        public override void ApplyEffects(BasicEffect effect)
        {
            effect.DiffuseColor = color;
        }
    }
}
