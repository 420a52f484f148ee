using JigLibX.Math;
using JigLibX.Collision;
using JigLibX.Physics;
using JigLibX.Geometry;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Snakes.PhysicObjects
{
    /// <summary>
    /// Box-shaped physics object.
    /// </summary>
    public class BoxObject : PhysicObject
    {
        /// <summary>
        /// Box's constructor.
        /// </summary>
        /// <param name="game">Game.</param>
        /// <param name="model">Model.</param>
        /// <param name="sideLengths">Box's size in x, y and z.</param>
        /// <param name="orientation">The orientation.</param>
        /// <param name="position">The position.</param>
        public BoxObject(Game game, Model model, Vector3 sideLengths, Matrix orientation, Vector3 position)
            : base(game, model)
        {
            // The body must exist before the collision skin, since the skin is built around it.
            body = new Body();
            collision = new CollisionSkin(body);
            // The box's corner is placed at minus half its size, so the box is centred on the
            // body's origin.
            collision.AddPrimitive(new Box(-0.5f * sideLengths, orientation, sideLengths),
                new MaterialProperties(0.8f, 0.8f, 0.7f));
            body.CollisionSkin = collision;

            // Mass is set after the skin is attached; the returned centre of mass is used below to
            // shift the skin.
            Vector3 com = SetMass(1.0f);

            body.MoveTo(position, Matrix.Identity);
            // Shifting the skin by minus the centre of mass keeps the shape lined up with the
            // body's position.
            collision.ApplyLocalTransform(new Transform(-com, Matrix.Identity));
            body.EnableBody();
            // The side lengths double as the model scale, which assumes a unit-sized model.
            this.scale = sideLengths;
        }

        /// <summary>
        /// Applies the effects.
        /// </summary>
        /// <param name="effect">The effect.</param>
        public override void ApplyEffects(BasicEffect effect)
        {
            effect.DiffuseColor = color;
        }
    }
}
