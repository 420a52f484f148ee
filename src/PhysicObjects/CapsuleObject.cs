using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using JigLibX.Physics;
using JigLibX.Collision;
using JigLibX.Geometry;
using JigLibX.Math;

namespace Snakes.PhysicObjects
{
    public class CapsuleObject : PhysicObject
    {
        public CapsuleObject(Game game, Model model, float radius, float length, Matrix orientation, Vector3 position)
            : base(game, model)

        {
            // Create the body and collision skin
            body = new Body();
            collision = new CollisionSkin(body);

            // Create primitives that represents the object, these are used for collision detection
            collision.AddPrimitive(new Capsule( Vector3.Transform(new Vector3(-0.5f, 0, 0), orientation) , orientation , radius, length), (int)MaterialTable.MaterialID.BouncyNormal);

            // Add the collision skin to the body to make a rigid body
            body.CollisionSkin = collision;

            // A fixed mass of 10 regardless of size; the returned offset is the centre of mass.
            Vector3 masscmoff = SetMass(10);

            // Move the object, the MoveTo function moves an object to the specified
            // position and orientation in world space
            body.MoveTo(position + masscmoff, Matrix.Identity);

            // Offset the collision skin by the centre of mass

            collision.ApplyLocalTransform(new Transform(-masscmoff, Matrix.Identity));

            // Enable the body so it will react to forces and collisions
            body.EnableBody();

            // The model is scaled by radius across and half the length along z, so it needs to be
            // unit sized.
            scale = new Vector3(radius, radius, length / 2);
        }


        public override void ApplyEffects(BasicEffect effect)
        {
            effect.DiffuseColor = color;
        }

    }
}
