using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using JigLibX.Physics;
using JigLibX.Collision;
using JigLibX.Geometry;
using JigLibX.Math;

using Snakes;


namespace Snakes.PhysicObjects
{
    /// <summary>
    /// Rigid body with a capsule, a small box and an offset sphere as collision parts, all sharing
    /// one material.
    /// </summary>
    public class BowlingPin : PhysicObject
    {
        public BowlingPin(Game game, Model model, Matrix orientation, Vector3 position)
            : base(game, model)
        {
            // Create body and collision skin
            body = new Body();
            collision = new CollisionSkin(body);

            // Create primitives that represents the object, these are used for collision detection

            Primitive capsule = new JigLibX.Geometry.Capsule(Vector3.Zero, Matrix.Identity, 0.1f, 1.3f);
            // The corner at -0.1 with size 0.2 centres this box on the origin.
            Primitive box = new JigLibX.Geometry.Box(new Vector3(-0.1f, -0.1f, -0.1f), Matrix.Identity, Vector3.One * 0.2f);
            // The sphere sits 0.3 along z, so the collision shape is not symmetric about the
            // origin.
            Primitive sphere = new JigLibX.Geometry.Sphere(new Vector3(0, 0, 0.3f), 0.3f);

            MaterialProperties material = new MaterialProperties(0.1f, 0.5f, 0.5f);

            // Add primitives to the collision skin
            collision.AddPrimitive(capsule, material);
            collision.AddPrimitive(box, material);
            collision.AddPrimitive(sphere, material);

            // Add the collision skin to the body to make a rigid body
            body.CollisionSkin = collision;

            // SetMass returns the centre of mass offset, which is needed later to shift the
            // collision skin.
            Vector3 masscmoff = SetMass(0.5f);

            // Move the object, the MoveTo function moves an object to the specified
            // position and orientation in world space
            body.MoveTo(position, orientation);

            // Offset the collision skin by the centre of mass

            collision.ApplyLocalTransform(new Transform(-masscmoff, Matrix.Identity));
            // Enabled only after the move and the skin offset, so the body starts in its final
            // place.
            body.EnableBody();

            // Visual scale only; the collision parts above stay unscaled.
            scale = Vector3.One * 10;
        }


        public override void ApplyEffects(BasicEffect effect)
        {
            effect.DiffuseColor = color;
        }

     }
}
