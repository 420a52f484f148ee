using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using JigLibX.Physics;
using JigLibX.Collision;

namespace Snakes.PhysicObjects
{
    /// <summary>
    /// Game component around a physics body and its collision skin, drawn with its model at the
    /// body's place. Subclasses build the body and skin and set the model's colours.
    /// </summary>
    public abstract class PhysicObject : DrawableGameComponent
    {
        protected Body body;
        protected CollisionSkin collision;
        private Model model;
        protected Vector3 scale = Vector3.One;
        protected Vector3 color = new Vector3(0.8f, 0.8f, 0.8f);

        public PhysicObject(Game game, Model model)
            : base(game)
        {
            this.model = model;
        }

        public Body PhysicsBody
        {
            get { return body; }
        }

        /// <summary>
        /// Gives the body its mass and returns its centre of mass relative to the body, which the
        /// stand-in physics keeps at the body's origin.
        /// </summary>
        protected Vector3 SetMass(float mass)
        {
            body.Mass = mass;
            return Vector3.Zero;
        }

        public abstract void ApplyEffects(BasicEffect effect);

        /// <summary>
        /// Draws the model scaled, turned and moved with the body, seen through the game's camera.
        /// An object without a model draws nothing.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (model == null)
                return;

            Camera camera = ((TheGame)Game).Camera;
            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);
            Matrix world = Matrix.CreateScale(scale) * body.Orientation * Matrix.CreateTranslation(body.Position);

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.World = transforms[mesh.ParentBone.Index] * world;
                    effect.View = camera.View;
                    effect.Projection = camera.Projection;
                    effect.EnableDefaultLighting();
                    ApplyEffects(effect);
                }
                mesh.Draw();
            }

            base.Draw(gameTime);
        }
    }
}
