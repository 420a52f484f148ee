/*
 * Builds a fading trail of textured triangles behind a weapon swing, driven by the owner's
 * position and transform. readCollisionPoints takes local hit points from the model's bones. Each
 * updateCollisionPoints call fades old vertices, moves last frame's world points into the previous
 * array and recomputes the current world points. While IsOwnerDamaging is set, it also appends a
 * quad joining points 0 and 1 of both frames. fixPreviousUpdate can then spread the newest quads
 * along the owner's motion when several update steps ran at once, and the static loadContent must
 * run before draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using JigLibX.Collision;

using Snakes;


namespace Snakes
{
    public class MotionSwingComponent
    {
        public MotionSwingComponent(DrawableObject owner )
        {
            // A quarter-second fade and a starting capacity of 512 vertices, which is room for 85
            // full quads of six vertices before the list has to grow.
            this.owner = owner;
            SwingRemoveTime = 0.25f;
            swingVertices.Capacity = 512;
        }

        /// <summary>
        /// Returns the component to its idle state between uses; zeroing previousPosition and the
        /// point arrays means the first later update adds no quad, and fixPreviousUpdate moves
        /// nothing until PreviousPosition is set.
        /// </summary>
        public void construct()
        {
            IsOwnerDamaging = false;

            swingVertices.Clear();
            for (int i = 0; i < previousCollisionPointsPositions.Length; i++)
            {
                previousCollisionPointsPositions[i] = Vector2.Zero;
            }

            for (int i = 0; i < collisionPointsPositions.Length; i++)
            {
                collisionPointsPositions[i] = Vector2.Zero;
            }

            previousPosition = Vector2.Zero;
        }

        int baseAlpha = 255;

        public int BaseAlpha
        {
            get { return baseAlpha; }
            set { baseAlpha = value; }
        }

        public void destroy()
        {
        }

        List<Vector2> collisionPoints = new List<Vector2>();

        public List<Vector2> CollisionPoints
        {
            get { return collisionPoints; }
            set { collisionPoints = value; }
        }

        /// <summary>
        /// Function to read the collision points of a weapon.
        /// string used to form the bone identifier.
        /// </summary>
        /// <param name="model"></param>
        public void readCollisionPoints( Model model )
        {
            collisionPoints.Clear();

            Matrix[] bones = new Matrix[model.Bones.Count];
            model.CopyBoneTransformsTo(bones);

            ModelBone bone;
            // Reads bones named HIT0, HIT1 and so on and stops at the first missing number, so
            // HIT0, HIT1 and HIT3 give two points; only the X and Y translation of each bone's
            // parent-relative transform is kept.
            for (int i = 0; model.Bones.TryGetValue("HIT" + i, out bone); i++)
            {
                collisionPoints.Add(new Vector2(bones[model.Bones["HIT" + i].Index].M41, bones[model.Bones["HIT" + i].Index].M42));
            }

            previousCollisionPointsPositions[0] = Vector2.Zero;
        }

        protected List<VertexPositionColorTexture> swingVertices = new List<VertexPositionColorTexture>();
       
        DrawableObject owner;
        /// <summary>
        /// Both point arrays have a fixed length of 64, so collisionPoints may hold at most 64
        /// points for the copy in updateCollisionPoints.
        /// </summary>
        Vector2[] previousCollisionPointsPositions = new Vector2[64]; 
        Vector2[] collisionPointsPositions = new Vector2[64]; 
        Vector2 previousPosition = Vector2.Zero;


        /// <summary>
        /// Function to interpolate swing positions when framrate is low and > SimulationDelta.
        /// It is assumed that the positions are arranged as a list of triangles.
        /// </summary>
        /// <param name="updateSteps"></param>
        public void fixPreviousUpdate(int updateSteps)
        {
            //iterate over 6 points
            int points = 6;
            // The newest updateSteps blocks of six vertices sit at the end of the list; the list
            // must hold at least updateSteps * 6 vertices or the list indexer throws.
            int offset = swingVertices.Count - updateSteps * points;

            // A zero previousPosition is taken as unset, so nothing is moved.
            if ( previousPosition != Vector2.Zero )
            {
                for ( int step = 0; step < updateSteps; step++ )
                {
                    for ( int p = 0; p < points; p++ )
                    {
                        // Vertices 0, 1 and 3 of each quad come from the previous points and get
                        // one extra step of shift; vertices 2, 4 and 5 are the current points.
                        int skip = 1;
                        switch ( p ) // O = two, first vertex
                        {
                            case 2: // o
                            case 4: // o
                            case 5: // O
                                skip = 0;
                                break;
                        }

                        Vector3 velocity = Extensions.toVector3(owner.Position - previousPosition);

                        // Step 0 reads the newest block, so older blocks move further back along
                        // -velocity. With updateSteps 2, the newest block keeps its current
                        // vertices and moves its previous ones by half the velocity. The older
                        // block moves its current vertices by half; its previous vertices get a
                        // factor of 2/2, fail the check below and stay put.
                        int readIndex = offset + (updateSteps - 1 - step) * points + p;
                        VertexPositionColorTexture vertex = swingVertices[readIndex];
                        vertex.Position += ((float)(step + skip) / updateSteps) * -velocity;
                        if (step + skip < updateSteps)
                        {
                            swingVertices[readIndex] = vertex;
                        }
                    }

                        
                }
            }
        }

        public Vector2 PreviousPosition
        {
            get { return previousPosition; }
            set { previousPosition = value; }
        }

        protected float zPosition;

        public float ZPosition
        {
            get { return zPosition; }
            set { zPosition = value; }
        }

        static Texture2D swingTexture;

        public static void loadContent()
        {
            swingTexture = TheGame.Get.Content.Load<Texture2D>("Models/Weapons/melee_swing");
        }


        public Vector2[] PreviousCollisionPointsPositions
        {
            get { return previousCollisionPointsPositions; }
            set { previousCollisionPointsPositions = value; }
        }

        public Vector2[] CollisionPointsPositions
        {
            get { return collisionPointsPositions; }
            set { collisionPointsPositions = value; }
        }

        /// <summary>
        /// Gets or sets whether owner is swinging and can do damage.
        /// </summary>
        /// <value>true if damaging</value>
        public bool IsOwnerDamaging
        {
            get { return isOwnerDamaging; }
            set { isOwnerDamaging = value; }
        }

        /// <summary>
        /// Gets or sets time it takes to remove the swing
        /// </summary>
        /// <value>Remove time in seconds</value>
        public float SwingRemoveTime
        {
            get { return swingRemoveTime; }
            set { swingRemoveTime = value; }
        }

        bool isOwnerDamaging;
        float swingRemoveTime;

        public void updateAlpha( float time )
        {
            for (int i = 0; i < swingVertices.Count; i++)
            {
                VertexPositionColorTexture vertex = swingVertices[i];
                // Alpha drops by 255 / swingRemoveTime per second: with 0.25 seconds and a 0.016
                // second step that is about 16 per call, so a vertex added at 255 is gone after
                // 0.25 seconds; Math.Max keeps the value at or above zero before the byte cast.
                vertex.Color.A = (byte)Math.Max(0, vertex.Color.A - 255.0f / swingRemoveTime * time);
                swingVertices[i] = vertex;
            }

            // Vertices are appended in time order, so this drops the fully faded run at the front
            // up to the first visible vertex, and clears the list when every vertex has alpha
            // zero.
            for (int i = 0; i < swingVertices.Count; i++)
            {
                Color color = swingVertices[i].Color;
                if (color.A != 0)
                {
                    swingVertices.RemoveRange(0, i);
                    break;
                }
                else if (i == swingVertices.Count - 1)
                {
                    swingVertices.Clear();
                }
            }
        }

        public void updateCollisionPoints( float time )
        {
            // With no collision points read, nothing fades and no points move.
            if (collisionPoints.Count == 0)
            {
                return;
            }

            updateAlpha(time);
            
            // Order matters: last frame's world points go into the previous array before the
            // current array is overwritten with local points and transformed.
            collisionPointsPositions.CopyTo( previousCollisionPointsPositions, 0 );
            collisionPoints.CopyTo(collisionPointsPositions, 0);

            for (int i = 0; i < collisionPoints.Count; i++)
            {
                // Each local point is rotated and scaled by the owner's transform and then offset
                // by the owner's position.
                collisionPointsPositions[i] = owner.Position + Vector2.Transform( collisionPointsPositions[i], owner.Transform );        
            }

            if ( IsOwnerDamaging )
            {
                // A zero first previous point means there is no earlier frame yet, as right after
                // construct; the quad below uses points 0 and 1 only.
                if ( previousCollisionPointsPositions != null && previousCollisionPointsPositions[0] != Vector2.Zero )
                {
                    VertexPositionColorTexture vertex;

                    // Every new vertex starts at baseAlpha, the value updateAlpha then fades down
                    // from.
                    vertex.Color = new Color(Color.White, (byte)baseAlpha);

                    // Two triangles, previous0-previous1-current1 and previous0-current1-current0,
                    // with U running from previous to current and V from point 0 to point 1;
                    // fixPreviousUpdate relies on this vertex order.
                    vertex.Position = Extensions.toVector3(previousCollisionPointsPositions[0], ZPosition);
                    vertex.TextureCoordinate = new Vector2(0,0);
                    swingVertices.Add(vertex);
                    
                    vertex.Position = Extensions.toVector3(previousCollisionPointsPositions[1], ZPosition);
                    vertex.TextureCoordinate = new Vector2(0, 1);
                    swingVertices.Add(vertex);

                    vertex.Position = Extensions.toVector3(collisionPointsPositions[1], ZPosition);
                    vertex.TextureCoordinate = new Vector2(1, 1);
                    swingVertices.Add(vertex);


                    vertex.Position = Extensions.toVector3(previousCollisionPointsPositions[0], ZPosition);
                    vertex.TextureCoordinate = new Vector2(0, 0);
                    swingVertices.Add(vertex);

                    vertex.Position = Extensions.toVector3(collisionPointsPositions[1], ZPosition);
                    vertex.TextureCoordinate = new Vector2(1, 1);
                    swingVertices.Add(vertex);

                    vertex.Position = Extensions.toVector3(collisionPointsPositions[0], ZPosition);
                    vertex.TextureCoordinate = new Vector2(1, 0);
                    swingVertices.Add(vertex);
                }
            }
        }

        public bool hasFadedAway()
        {
            // True once updateAlpha has removed every vertex.
            return swingVertices.Count == 0;
        }

        /// <summary>
        /// Kept between draw calls and only reallocated, at twice the needed size, when the vertex
        /// list outgrows it.
        /// </summary>
        VertexPositionColorTexture[] verticesArray = new VertexPositionColorTexture[1];

        public void draw(DrawParameters drawParameters)
        {
            if (swingVertices.Count < 6)
            {
                // there are no triangles in the swing
                // draw nothing
                return;
            }

            if (verticesArray.Length < swingVertices.Count)
            {
                verticesArray = new VertexPositionColorTexture[swingVertices.Count * 2];
            }
            swingVertices.CopyTo(verticesArray);

            // Culling is off so the trail shows whichever way its triangles wind.
            drawParameters.cullMode = CullMode.None;

            RenderTools.setRenderState();
            // Only the first swingVertices.Count entries are drawn, since the array can be longer
            // than the list.
            RenderTools.drawTexturedMesh(drawParameters, verticesArray, swingVertices.Count, swingTexture);
        }
    }
}
