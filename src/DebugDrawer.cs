/*
 * Collects the debug line shapes given during a frame into one vertex list, draws them in Draw as
 * a single line strip with the game camera's view and projection, then empties the list. The
 * DrawShape overloads only append vertices. Each shape after the first is joined to the previous
 * shape's last point by two transparent black vertices, so separate shapes can share one strip. A
 * shape appears in a frame only if it is added before that frame's Draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace Snakes
{
    /// <summary>
    /// Draws lines for debugging
    /// </summary>
    public class DebugDrawer : Microsoft.Xna.Framework.DrawableGameComponent
    {

        private BasicEffect basicEffect;
        /// <summary>
        /// Pending strip vertices for the current frame; emptied after each Draw that renders them.
        /// </summary>
        private List<VertexPositionColor> vertexData;
        private VertexDeclaration vertexDeclaration;

        public DebugDrawer( Game game ) : base( game )
        {
            vertexData = new List<VertexPositionColor>();
        }

        protected override void LoadContent()
        {
            base.LoadContent();
        }

        public override void Initialize()
        {
            base.Initialize();

            // Both the effect and the vertex declaration need GraphicsDevice, and they are built
            // once here.
            basicEffect = new BasicEffect(GraphicsDevice, null);
            vertexDeclaration = new VertexDeclaration(GraphicsDevice, VertexPositionColor.VertexElements);
        }

        public override void Draw(GameTime gameTime)
        {
            // With nothing queued, no effect setup or draw call is made.
            if (vertexData.Count == 0)
                return;

            // Requires the component's Game to be a TheGame, whose Camera supplies the view and
            // projection.
            TheGame game = Game as TheGame;

            basicEffect.AmbientLightColor = Vector3.One;

            basicEffect.View = game.Camera.View;
            basicEffect.Projection = game.Camera.Projection;

            basicEffect.VertexColorEnabled = true;
            // Other drawing sets its own vertex layout, so the line strip's is set again each time.
            GraphicsDevice.VertexDeclaration = vertexDeclaration;
            basicEffect.Begin();
            foreach (EffectPass effectPass in basicEffect.CurrentTechnique.Passes)
            {
                effectPass.Begin();
                // A line strip of n vertices has n-1 segments. For example, a 3-point shape plus a
                // 4-point shape gives 3+2+4 = 9 vertices and 8 segments.
                GraphicsDevice.DrawUserPrimitives<VertexPositionColor>(PrimitiveType.LineStrip, vertexData.ToArray(), 0, vertexData.Count - 1);
                effectPass.End();
            }
            basicEffect.End();

            // Because the list is cleared after drawing, a shape shows for one frame only and must
            // be given again each frame to stay visible.
            vertexData.Clear();

            base.Draw(gameTime);
        }

        public void DrawShape( List<Vector3> shape, Color color )
        {
            // Bridge vertices are zero-alpha copies of the previous end point and of this shape's
            // first point, so the joining segment carries no color. Once anything is queued, the
            // shape must not be empty, because shape[0] is read.
            if (vertexData.Count > 0)
            {
                Vector3 last = vertexData[vertexData.Count-1].Position;
                vertexData.Add(new VertexPositionColor(last, new Color(0, 0, 0, 0)));
                vertexData.Add(new VertexPositionColor(shape[0], new Color(0, 0, 0, 0)));
            }

            foreach (Vector3 vector in shape )
                vertexData.Add(new VertexPositionColor( vector, color ));
        }

        /// <summary>
        /// Adds the first point again after the shape so the last segment returns to the start.
        /// </summary>
        public void DrawShape(List<Vector3> shape, Color color, bool closed)
        {
            DrawShape( shape, color );
            Vector3 vector = shape[0];
            vertexData.Add(new VertexPositionColor(vector, color));
        }

        public void DrawShape( List<VertexPositionColor> shape )
        {
            if (vertexData.Count > 0)
            {
                Vector3 last = vertexData[vertexData.Count - 1].Position;
                vertexData.Add(new VertexPositionColor(last, new Color(0, 0, 0, 0)));
                vertexData.Add(new VertexPositionColor(shape[0].Position, new Color(0, 0, 0, 0)));
            }

            foreach (VertexPositionColor vector in shape)
                vertexData.Add(vector);
        }

        public void DrawShape(VertexPositionColor[] shape)
        {
            if (vertexData.Count > 0)
            {
                Vector3 last = vertexData[vertexData.Count - 1].Position;
                vertexData.Add(new VertexPositionColor(last, new Color(0, 0, 0, 0)));
                vertexData.Add(new VertexPositionColor(shape[0].Position, new Color(0, 0, 0, 0)));
            }

            foreach (VertexPositionColor vector in shape)
                vertexData.Add(vector);
        }


        /// <summary>
        /// Repeats the first vertex with its own color to close the outline.
        /// </summary>
        public void DrawShape( List<VertexPositionColor> shape, bool closed )
        {
            DrawShape( shape );
            VertexPositionColor vertexColor = shape[0];
            vertexData.Add(vertexColor);
        }
    }
}
