/*
 * Static helpers for drawing textured triangles through one shared effect and for drawing 2D text
 * and textures through a caller's SpriteBatch. loadContent must run first: it creates the vertex
 * declaration, loads the effect and white texture, and measures textLineHeight from the main font.
 * drawTexturedMesh checks lastRenderStateSetter, and when the previous draw also came from here it
 * skips camera matrices, constant states and sampler filters. Other drawing code therefore has to
 * set that field to its own value, or stale settings carry over. The static vertex list and the
 * single-line text block are reused on every call, so results must be consumed before the next
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Snakes
{
    /// <summary>
    /// Tools for drawing and getting info about rendering states.
    /// </summary>
    public class RenderTools
    {
        /// <summary>
        /// Lines of text drawn one below another by drawTextLines.
        /// </summary>
        public class TextBlock
        {
            public readonly List<string> lines = new List<string>();

            public TextBlock()
            {
                // drawTextLine overwrites this single line on each call.
                this.lines.Add("");
            }
            public TextBlock(List<string> lines)
            {
                // Keeps the caller's list itself, so later changes to that list show up in the
                // block.
                this.lines = lines;
            }
        }

        static VertexDeclaration vertexDeclaration;

        /// <summary>
        /// Shared buffer that createQuad clears and refills; every call returns this same list.
        /// </summary>
        private static List<VertexPositionColorTexture> vertices = new List<VertexPositionColorTexture>();

        static Effect defaultEffect;
        private static Texture2D whiteSquare;
        public static Texture2D WhiteSquare
        {
            get { return RenderTools.whiteSquare; }
        }

        /// <summary>
        /// Records which drawing code last touched device state, so drawTexturedMesh can skip
        /// settings it already made.
        /// </summary>
        public static RenderStateSetter lastRenderStateSetter = RenderStateSetter.None;

        /// <summary>
        /// Unscaled height in pixels of one line of the main font, measured from "X"; drawing
        /// multiplies it by fontSize.
        /// </summary>
        public static int textLineHeight;

        static TextBlock singleLineTextBlock = new TextBlock();

        /// <summary>
        /// Becomes true after the first drawTexturedMesh call, so technique and world matrix are
        /// set only once.
        /// </summary>
        static bool isEffectSet = false;

        public enum RenderStateSetter
        {
            None,
            RenderTools,
            ParticleManager,
            DrawableObject,
            SpriteBatch
        }
        

        public static void loadContent()
        {
            vertexDeclaration = new VertexDeclaration(TheGame.Get.GraphicsDevice, VertexPositionColorTexture.VertexElements);
            defaultEffect = TheGame.Get.Content.Load<Effect>("Effects/weapon_swing");
            whiteSquare = TheGame.Get.Content.Load<Texture2D>("Models/white_square");

            textLineHeight = (int)GameUI.MainFont.MeasureString("X").Y;
        }

        /// <summary>
        /// position is the center of the square, each corner of the square the same distance away from the middle in magnitiude
        /// and 90 degrees around the middle from the one before it.
        /// The square is returned as two triangles.
        /// </summary>
        public static List<VertexPositionColorTexture> createQuad(Vector3 position, float size, Matrix rotationMatrix, Vector2 textureOffset, Vector2 textureSize, Color color)
        {
            // Clearing the shared list also empties any list returned by an earlier call, since it
            // is the same object.
            vertices.Clear();
            VertexPositionColorTexture vertex = new VertexPositionColorTexture();
            vertex.Color = color;

            // Unit corners at ±0.5 are rotated and then scaled, so size is the side length: with
            // size 2 the corners lie 1 unit from position on each axis.
            vertex.Position = position + Vector3.Transform(new Vector3(-.5f, +.5f, 0), rotationMatrix) * size;
            // Texture coordinates scale the unit square by textureSize and shift it by
            // textureOffset; offset (0.5, 0) with size (0.5, 1) maps the quad to the right half of
            // the texture.
            vertex.TextureCoordinate = new Vector2(0, 0) * textureSize + textureOffset;
            vertices.Add(vertex);

            vertex.Position = position + Vector3.Transform(new Vector3(+.5f, +.5f, 0), rotationMatrix) * size;
            vertex.TextureCoordinate = new Vector2(1, 0) * textureSize + textureOffset;
            vertices.Add(vertex);

            vertex.Position = position + Vector3.Transform(new Vector3(+.5f, -.5f, 0), rotationMatrix) * size;
            vertex.TextureCoordinate = new Vector2(1, 1) * textureSize + textureOffset;
            vertices.Add(vertex);

            vertex.Position = position + Vector3.Transform(new Vector3(-.5f, -.5f, 0), rotationMatrix) * size;
            vertex.TextureCoordinate = new Vector2(0, 1) * textureSize + textureOffset;
            vertices.Add(vertex);

            // The second triangle reuses the top-left and bottom-right corners, so both triangles
            // share that diagonal.
            vertex.Position = position + Vector3.Transform(new Vector3(-.5f, +.5f, 0), rotationMatrix) * size;
            vertex.TextureCoordinate = new Vector2(0, 0) * textureSize + textureOffset;
            vertices.Add(vertex);

            vertex.Position = position + Vector3.Transform(new Vector3(+.5f, -.5f, 0), rotationMatrix) * size;
            vertex.TextureCoordinate = new Vector2(1, 1) * textureSize + textureOffset;
            vertices.Add(vertex);

            return vertices;
        }

        /// <summary>
        /// Sets wrap addressing on samplers 0 and 1 and the same alpha-blend, alpha-test and depth
        /// states drawTexturedMesh uses, with depth writes off; it leaves lastRenderStateSetter
        /// unchanged.
        /// </summary>
        public static void setRenderState()
        {
            RenderState renderState = TheGame.Get.GraphicsDevice.RenderState;

            TheGame.Get.GraphicsDevice.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
            TheGame.Get.GraphicsDevice.SamplerStates[0].AddressV = TextureAddressMode.Wrap;
            TheGame.Get.GraphicsDevice.SamplerStates[1].AddressU = TextureAddressMode.Wrap;
            TheGame.Get.GraphicsDevice.SamplerStates[1].AddressV = TextureAddressMode.Wrap;

            renderState.AlphaBlendEnable = true;
            renderState.AlphaBlendOperation = BlendFunction.Add;
            renderState.SourceBlend = Blend.SourceAlpha;
            renderState.DestinationBlend = Blend.InverseSourceAlpha;
            renderState.AlphaTestEnable = true;
            renderState.AlphaFunction = CompareFunction.Greater;
            renderState.ReferenceAlpha = 0;
            renderState.DepthBufferEnable = true;
            renderState.DepthBufferWriteEnable = false;
        }

        

        public static void drawTexturedMesh(DrawParameters drawParameters, VertexPositionColorTexture[] verticesArray, int numVertices, Texture2D texture)
        {
            // Returns before touching any state, so lastRenderStateSetter is not updated either.
            if (numVertices == 0)
                return;

            Effect effect = defaultEffect;
            if (isEffectSet == false)
            {
                effect.CurrentTechnique = effect.Techniques["Textured_2_0"];
                effect.Parameters["xWorld"].SetValue(Matrix.Identity);
            }

            /// calling SetValue for each one might not be that costly
            /// depends on how the command buffer works with synchronization, but I guess TheGame.Draw does not
            /// return before all of them are executed and then we're back here
            if (lastRenderStateSetter != RenderStateSetter.RenderTools)
            {
                effect.Parameters["xView"].SetValue(drawParameters.viewMatrix);
                effect.Parameters["xProjection"].SetValue(drawParameters.projectionMatrix);
                effect.Parameters["lightView"].SetValue(drawParameters.lightViewMatrix);
                effect.Parameters["lightProjection"].SetValue(drawParameters.lightProjectionMatrix);
                effect.Parameters["xShadowMap"].SetValue(drawParameters.shadowMap);
            }

            /// somewhat unique
            effect.Parameters["xTexture"].SetValue(texture);

            // Point lights and ambient colour are set on every call, whichever code drew last.
            effect.Parameters["PointLightsPositions"].SetValue(DrawableObject.PointLightsPositions);
            effect.Parameters["PointLightsRanges"].SetValue(DrawableObject.PointLightsRanges);
            effect.Parameters["PointLightsColors"].SetValue(DrawableObject.PointLightsColors);
            // The shader gets ambient and diffuse colour summed into one value.
            effect.Parameters["AmbientColor"].SetValue(drawParameters.ambientColor + drawParameters.diffuseColor);

            GraphicsDevice graphicsDevice = TheGame.Get.GraphicsDevice;
            RenderState renderState = graphicsDevice.RenderState;


            /// these set values don't change and get called very often, so they are only set
            /// when another RenderStateSetter was last

            // Cleanup at the end resets depth writes, alpha test and blending, so these three are
            // set on every call.
            renderState.AlphaBlendEnable = true;
            renderState.AlphaTestEnable = true;
            renderState.DepthBufferWriteEnable = false;
            if (lastRenderStateSetter != RenderStateSetter.RenderTools)
            {
                renderState.AlphaBlendOperation = BlendFunction.Add;
                renderState.SourceBlend = Blend.SourceAlpha;
                renderState.AlphaFunction = CompareFunction.Greater;
                renderState.ReferenceAlpha = 0;
                renderState.DepthBufferEnable = true;
            }

            /// these change often
            renderState.CullMode = drawParameters.cullMode;
            renderState.DepthBufferFunction = drawParameters.depthTestFunction;
            // Blend mode gives normal alpha blending; every other mode adds the source onto the
            // destination.
            renderState.DestinationBlend = drawParameters.transparencyMode == DrawParameters.TransparencyMode.Blend ? Blend.InverseSourceAlpha : Blend.One;


            effect.Begin();

            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Begin();

                if (lastRenderStateSetter != RenderStateSetter.RenderTools)
                {
                    // Anisotropic filtering on sampler 0 is set only when other code drew last.
                    TheGame.Get.GraphicsDevice.SamplerStates[0].MinFilter = TextureFilter.Anisotropic;
                    TheGame.Get.GraphicsDevice.SamplerStates[0].MagFilter = TextureFilter.Anisotropic;
                    TheGame.Get.GraphicsDevice.SamplerStates[0].MipFilter = TextureFilter.Linear;
                    TheGame.Get.GraphicsDevice.SamplerStates[0].MaxAnisotropy = 16;
                }
                
                effect.CommitChanges();

                graphicsDevice.VertexDeclaration = vertexDeclaration;
                // The primitive count is numVertices / 3 with integer division: six vertices from
                // createQuad give two triangles, and leftover vertices beyond a multiple of three
                // are not drawn.
                graphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, verticesArray, 0, numVertices / 3);

                pass.End();
            }
            
            effect.End();

            // Restores depth writes, turns blending and alpha test off and resets culling, so
            // drawing that follows starts from these defaults.
            graphicsDevice.RenderState.PointSpriteEnable = false;
            renderState.DepthBufferEnable = true;
            renderState.DepthBufferWriteEnable = true;
            renderState.AlphaBlendEnable = false;
            renderState.AlphaTestEnable = false;
            renderState.CullMode = CullMode.CullCounterClockwiseFace;

            isEffectSet = true;
            // Marks this code as the last setter, so the next call can skip the constant settings.
            lastRenderStateSetter = RenderStateSetter.RenderTools;
        }

        public static void drawTextLine(SpriteBatch spriteBatch, Vector2 position, Vector2 space, bool center, String oneLine, Color color, float fontSize)
        {
            // Reuses the shared block instead of allocating a new one per line.
            singleLineTextBlock.lines[0] = oneLine;
            drawTextLines(spriteBatch, position, space, center, singleLineTextBlock, color, fontSize);
        }

        public static void drawTextLines(SpriteBatch spriteBatch, Vector2 position, Vector2 space, bool center, TextBlock textBlock, Color color, float fontSize)
        {
            for (int i = 0; i < textBlock.lines.Count; i++)
            {
                string oneLine = textBlock.lines[i];
                Vector2 lineOffset = Vector2.Zero;
                if (center)
                {
                    // Centres each line horizontally by its own width and the whole block
                    // vertically. For space 600 by 40, width 400, line height 40, fontSize 0.25
                    // and one line, the offset is (250, 15), then (252, 17) after the nudge below.
                    lineOffset = (space - new Vector2(GameUI.MainFont.MeasureString(oneLine).X, textBlock.lines.Count * textLineHeight) * fontSize) / 2;
                    lineOffset += new Vector2(0, 2); // because it is calculated from height and fontSize is centered in its space, small numbers don't have space below them
                }
                // Line i is moved down by i scaled line heights; when center is false, space is
                // ignored.
                spriteBatch.DrawString(GameUI.MainFont, oneLine, position + lineOffset + new Vector2(0, textLineHeight * fontSize * i), color, 
                    0, Vector2.Zero, fontSize, new SpriteEffects(), 0);
            }
        }

        /// <summary>
        /// Uses the game's main font.
        /// </summary>
        public static void drawText(SpriteBatch spriteBatch, string text, Vector2 position, float size, Color color)
        {
            drawText(spriteBatch, GameUI.MainFont, text, position, size, color);
        }
        public static void drawText(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, float size, Color color)
        {
            spriteBatch.DrawString(font, text, position, color,
                0, Vector2.Zero, size, new SpriteEffects(), 0);
        }

        public static void drawTexture2D(SpriteBatch spriteBatch, Texture2D texture, Vector2 position, Vector2 size, Color color)
        {
            // Position and size are truncated to whole pixels.
            spriteBatch.Draw(texture, new Rectangle((int)position.X, (int)position.Y, (int)size.X, (int)size.Y), color);
        }

        /// <summary>
        /// Viewport width and height in pixels as a vector.
        /// </summary>
        public static Vector2 CurrentViewportSize
        {
            get 
            {
                Viewport viewport = TheGame.Get.GraphicsDevice.Viewport;
                return new Vector2(viewport.Width, TheGame.Get.GraphicsDevice.Viewport.Height);
            }
        }

        /// <summary>
        /// Returns the viewport's title-safe rectangle whatever IsXbox is.
        /// </summary>
        public static Rectangle getSafeArea()
        {
            Rectangle titleSafeArea = TheGame.Get.GraphicsDevice.Viewport.TitleSafeArea;
            if (TheGame.IsXbox == false)
            {
                titleSafeArea = TheGame.Get.GraphicsDevice.Viewport.TitleSafeArea;
            }
            return titleSafeArea;
        }

        /// removes all bad characters, better for drawing
        public static string makeStringSafe(string str, SpriteFont font)
        {
            // Replace swaps every occurrence of the character, and the length stays the same, so
            // the loop indices remain valid; if the font lacks 'é', "café" becomes "caf ".
            for (int i = 0; i < str.Length; i++)
            {
                if (font.Characters.Contains(str[i]) == false)
                {
                    str = str.Replace(str[i], ' ');
                }
            }
            return str;
        }

        public static Vector2 projection2D(Vector3 position3D, DrawParameters drawParameters)
        {
            // Viewport.Project maps the world point to screen coordinates using the camera's
            // projection and view matrices and an identity world matrix.
            Vector2 position2D = TheGame.Get.Graphics.GraphicsDevice.Viewport.Project(position3D, drawParameters.projectionMatrix, drawParameters.viewMatrix, Matrix.Identity).toVector2();
            return position2D;
        }
        
    }
}
