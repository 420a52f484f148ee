/*
 * Provides 2D polygons for collision, each stored as points in local space around a pivot
 * position, with a bounding rectangle cached both relative to the pivot (min, max) and in world
 * space (the abs fields). readFromModelMesh builds the outline from a mesh's x and y coordinates
 * and moves the pivot to its centre. collision runs a separating-axis test and returns the vector
 * that pushes A out of B, and polygonListsCollision applies it to every pair after a cheap
 * bounding-box rejection. movingPointCollision sweeps a segment against polygon edges and returns
 * the nearest hit point. World bounds change only in computeBoundingRect, which the Position
 * setter and polygonListsCollision (for list A) call, and the static scratch lists are shared by
 * every call.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Diagnostics;
using System.Linq;
using JigLibX.Collision;

namespace Snakes
{
    #region Polygon
    public class Polygon
    {
        Vector2[] points = null; // in meters, local space, origin = pivot
        Vector2 position = new Vector2(0f, 0f);     // in meters, world space

        /// <summary>
        /// Bounding corners relative to position; fastCollision and the list test add position to
        /// them.
        /// </summary>
        Vector2 min;
        Vector2 max;

        /// <summary>
        /// World-space bounds; these go stale when points change, until computeBoundingRect runs
        /// again.
        /// </summary>
        float absMinX;
        float absMaxX;
        float absMinY;
        float absMaxY;

        #region Variables, variable acessors
        public Vector2[] Points
        {
            get { return points; }
            set { points = value; }
        }
        public Vector2 Position
        {
            get { return position; }
            set { position = value; computeBoundingRect(); }
        }
        /// <summary>
        /// Setting this allocates a new array of zero vectors and drops every existing point.
        /// </summary>
        public int numPoints
        {
            get { return points.Length; }
            set { points = new Vector2[value]; }
        }
        /// <summary>
        /// An index equal to the count wraps to point 0, so the last edge closes back to the first
        /// point; larger indexes throw.
        /// </summary>
        public Vector2 getPoint(int point)
        {
            if (point < numPoints)
            {
                return points[point];
            }
            else if (point == points.Length)
            {
                return points[0];
            }

            throw new Exception("invalid point index:" + point);
        }
        /// <summary>
        /// Unlike getPoint, there is no wrap here: an index equal to the count throws.
        /// </summary>
        public void setPoint(int point, Vector2 value)
        {
            if (point < numPoints)
            {
                points[point] = value;
            }
            else
            {
                throw new Exception("invalid point index:" + point);
            }
        }
        /// <summary>
        /// Edge i runs from point i to point i + 1, and the last edge ends at point 0.
        /// </summary>
        public Vector2 getEdgeDirection(int edge)
        {
            return getPoint(edge + 1) - getPoint(edge);
        }
        public Vector2 Max
        {
            get { return max; }
            set { max = value; }
        }
        public Vector2 Min
        {
            get { return min; }
            set { min = value; }
        }
        #endregion

        public void readFromModelMesh(ModelMesh mesh)
        {
            // read vertex data     (ASSUMES: VertexElement.Position comes first in model's vertices)
            VertexBuffer vb = mesh.VertexBuffer;
            // The buffer is read as raw floats; the loop below takes each vertex as 6 floats with
            // x and y first and z ignored.
            float[] vertices = new float[vb.SizeInBytes / 4];
            vb.GetData<float>(vertices);

            // read index data      (ASSUMES: IndexType = INT16)
            IndexBuffer ib = mesh.IndexBuffer;
            Trace.Assert(ib.IndexElementSize == IndexElementSize.SixteenBits);
            short[] indices = new short[ib.SizeInBytes / 2];
            ib.GetData<short>(indices);

            // substract points which aren't unique
            Dictionary<Vector2, object> distinctVertices = new Dictionary<Vector2, object>();
            // Vertex v sits at floats v * 6 and v * 6 + 1; points that differ only in z, or repeat
            // exactly, collapse into one key.
            for (int v = 0; v < vertices.Length / 6; v++)
            {
                Vector2 vertex = new Vector2(vertices[v * 6], vertices[v * 6 + 1]);
                if (!distinctVertices.ContainsKey(vertex))
                {
                    distinctVertices.Add(vertex, null);
                }
            }
            List<Vector2> distinctVerticesList = new List<Vector2>(distinctVertices.Keys.ToArray());

            // wrap polygon around its "middle" - sort vertices by their angle around it
            Vector2 min = distinctVerticesList[0];
            Vector2 max = distinctVerticesList[0];
            foreach (Vector2 vertex in distinctVerticesList)
            {
                if (vertex.X < min.X) min.X = vertex.X;
                if (vertex.Y < min.Y) min.Y = vertex.Y;
                if (vertex.X > max.X) max.X = vertex.X;
                if (vertex.Y > max.Y) max.Y = vertex.Y;
            }
            Vector2 middle = (min + max) / 2;
            // Orders the points by angle around the bounding-box centre; this matches the order
            // along the outline when the outline is convex. The comparer never returns 0.
            distinctVerticesList.Sort(
                delegate(Vector2 a, Vector2 b)
                {
                    return (CommonTools.angleFrom(a - middle) < CommonTools.angleFrom(b - middle) ? -1 : 1);
                }
            );

            points = distinctVerticesList.ToArray();
            computeMiddleAndBoundingRect();
        }

        public void computeBoundingRect()
        {
            min = points[0];
            max = points[0];

            for (int i = 1; i < points.Length; i++)
            {
                if (points[i].X < min.X) min.X = points[i].X;
                if (points[i].Y < min.Y) min.Y = points[i].Y;
                if (points[i].X > max.X) max.X = points[i].X;
                if (points[i].Y > max.Y) max.Y = points[i].Y;
            }

            absMinX = min.X + position.X;
            absMaxX = max.X + position.X;
            absMinY = min.Y + position.Y;
            absMaxY = max.Y + position.Y;
        }
        /// <summary>
        /// Moves the pivot to the bounding-box centre. Example: points (0,0), (4,0), (4,2) give
        /// middle (2,1), position (2,1) and points (-2,-1), (2,-1), (2,1). Any earlier position is
        /// overwritten.
        /// </summary>
        public void computeMiddleAndBoundingRect()
        {
            computeBoundingRect();

            Vector2 middle = (max + min) / 2;
            position = middle;
            min -= middle;
            max -= middle;
            
            for (int i = 0; i < points.Length; i++)
            {
                points[i] -= middle;
            }
        }

        /// <summary>
        /// Scratch lists reused on every call so each test does not allocate. Because they are
        /// shared, calls must not overlap, and a list returned from one call is cleared by the
        /// next.
        /// </summary>
        static List<Vector2> edgesPerpendiculars = new List<Vector2>();
        static List<float> depths = new List<float>();
        static List<Vector2> collisionResults = new List<Vector2>(); // declared as static for optimization purposes (prevent memory alloc spam)
        static List<Polygon> foundPolygons = new List<Polygon>(100);


        /// <summary>
        /// Bounding-box overlap only; because the comparisons are strict, boxes that just touch
        /// count as overlapping.
        /// </summary>
        public static bool fastCollision(Polygon A, Polygon B)
        {
            Vector2 minA = A.position + A.min;
            Vector2 maxA = A.position + A.max;
            Vector2 minB = B.position + B.min;
            Vector2 maxB = B.position + B.max;

            if (maxA.X < minB.X || maxB.Y < minA.Y || maxB.X < minA.X || maxA.Y < minB.Y)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Projects the local points onto the axis, which need not have unit length; the offset
        /// between the polygons is added later by intersect.
        /// </summary>
        void getProjection(Vector2 perpendicular, out float start, out float end)
        {
            start = end = Vector2.Dot(getPoint(0), perpendicular);        // temp results with value of first projection
            for (int i = 1; i < numPoints; i++)
            {
                float curProj = Vector2.Dot(getPoint(i), perpendicular);

                if (curProj < start)
                {
                    start = curProj;
                }
                else if (curProj > end) end = curProj;
            }
        }
        /// <summary>
        /// Example: A projected (with offset) to [0,2] and B to [1,5] give depthA = 0 - 5 = -5 and
        /// depthB = 1 - 2 = -1; they overlap, and -1, the smaller overlap, is recorded. A positive
        /// depth means a gap along this axis.
        /// </summary>
        static bool intersect(Polygon A, Polygon B, Vector2 perpendicular, Vector2 offset, List<float> depths)
        {
            float startA, endA;
            A.getProjection(perpendicular, out startA, out endA);
            float startB, endB;
            B.getProjection(perpendicular, out startB, out endB);
            float offsetProj = Vector2.Dot(offset, perpendicular);   // shift A's projection by the offset between the polygons
            startA += offsetProj;
            endA += offsetProj;

            float depthA = startA - endB;
            float depthB = startB - endA;
            if (depthA > 0 || depthB > 0) // no intersection if either is positive
            {
                return false;
            }
            depths.Add(depthA > depthB ? depthA : depthB);   // used later to find direction of escape vector
            return true;
        }
        /// <summary>
        /// Returns a zero vector as soon as any axis separates the polygons; otherwise returns the
        /// shortest push that moves A out of B. The axis test treats both polygons as convex.
        /// </summary>
        public static Vector2 collision(Polygon A, Polygon B)
        {
            // main physics params
            Vector2 offset = A.position - B.position;

            // check if polygons AREN'T intersecting
            edgesPerpendiculars.Clear();
            depths.Clear();
            for (int point = 0; point < A.numPoints; point++)
            {
                // Axes are the normals of A's edges, then of B's. An intersect call that passes
                // adds one depth, and a failing one returns at once, so at the end depths[c]
                // matches edgesPerpendiculars[c].
                Vector2 perpendicular = A.getEdgeDirection(point);
                perpendicular = new Vector2(-perpendicular.Y, perpendicular.X);  // rotated 90'
                edgesPerpendiculars.Add(perpendicular);

                if (!Polygon.intersect(A, B, perpendicular, offset, depths))
                {
                    return new Vector2(0f);
                }
            }
            for (int point = 0; point < B.numPoints; point++)
            {
                Vector2 perpendicular = B.getEdgeDirection(point);
                perpendicular = new Vector2(-perpendicular.Y, perpendicular.X);  // rotated 90'
                edgesPerpendiculars.Add(perpendicular);

                if (!Polygon.intersect(A, B, perpendicular, offset, depths))
                {
                    return new Vector2(0f);
                }
            }
            // if passed, polygons are considered to be intersecting, so escape direction is found
            Vector2 escapeDir;   // direction in which escape should be done(and minimum depth) 
            float minDepth = 0f;
            escapeDir = new Vector2(0f, 0f);
            for (int c = 0; c < edgesPerpendiculars.Count; c++)
            {
                Vector2 curNormal = new Vector2(edgesPerpendiculars[c].X, edgesPerpendiculars[c].Y);
                curNormal.Normalize();
                // Dividing by the axis length turns the projected depth into a distance: depth -4
                // on an axis of length 2 is an overlap of 2.
                float curDepth = depths[c] / edgesPerpendiculars[c].Length();
                // Keeps the largest depth, which is the least negative and therefore the smallest
                // overlap; c == 0 seeds the search.
                if (curDepth > minDepth || c == 0)
                {
                    minDepth = curDepth;
                    escapeDir = curNormal;
                }
            }
            // offset points from B to A, so after this flip the returned vector moves A away from
            // B; minDepth is negative, so it is negated to give the overlap's length.
            if (Vector2.Dot(escapeDir, offset) < 0) // force normal to face polygon A
            {
                escapeDir = -escapeDir;
            }
            return escapeDir * -minDepth;
        }
        /// <summary>
        /// Returns one push vector for each overlapping pair, without saying which pair it came
        /// from, in the shared collisionResults list.
        /// </summary>
        public static List<Vector2> polygonListsCollision(List<Polygon> listA, List<Polygon> listB)
        {
            collisionResults.Clear();
            foreach (Polygon polyA in listA)
            {
                // Refreshes only list A's bounds; list B is tested against its cached abs fields,
                // so those must already be current.
                polyA.computeBoundingRect();
            }
            foreach (Polygon polyA in listA)
            {
                Vector2 abMinA = polyA.position + polyA.min;
                Vector2 abMaxA = polyA.position + polyA.max;
                foreach (Polygon polyB in listB)
                {
                    Vector2 res;
                    if (abMaxA.X < polyB.absMinX || polyB.absMaxX < abMinA.X
                        || polyB.absMaxY < abMinA.Y || abMaxA.Y < polyB.absMinY)
                    {
                        res = Vector2.Zero;
                    }
                    else
                    {
                        res = collision(polyA, polyB);
                    }
                    // A zero result, from a separating axis or exact touching, adds no entry.
                    if (res != new Vector2(0f))
                    {
                        collisionResults.Add(res);
                    }
                }
            }
            return collisionResults;
        }
        // finds if point C is on the left or right of line AB
        public static float orderTest(Vector2 a, Vector2 b, Vector2 c)
        {
            // 0 = colinear, + = clockwise, - = counter-clockwise
            return (b.X - a.X) * (c.Y - b.Y) - (b.Y - a.Y) * (c.X - b.X);
        }
        /// <summary>
        /// Same as the fuller overload, with the collision normal thrown away.
        /// </summary>
        public static Vector2 movingPointCollision(List<Polygon> polygonList, Vector2 startPos, Vector2 endPos, out bool didCollide)
        {
            Vector2 trash;
            return movingPointCollision(polygonList, startPos, endPos, out didCollide, out trash);
        }
        public static Vector2 movingPointCollision(List<Polygon> polygonList, Vector2 startPos, Vector2 endPos, out bool didCollide, out Vector2 collisionNormal)
        {
            return movingPointCollision(polygonList, startPos, endPos, out didCollide, out collisionNormal, 0, polygonList.Count - 1);
        }
        /// <summary>
        /// Moves the first shared character collider to the object's position; the Position setter
        /// refreshes that collider's world bounds before the sweep. The other colliders keep their
        /// cached bounds.
        /// </summary>
        public static Vector2 movingPointCollision(GameObject gameObject, Vector2 startPos, Vector2 endPos, out bool didCollide, out Vector2 collisionNormal)
        {
            GameObject.characterColliders[0].Position = gameObject.Position;

            return movingPointCollision(GameObject.characterColliders, startPos, endPos,
                out didCollide, out collisionNormal, 0, GameObject.characterColliders.Count - 1);
        }


        /// <summary>
        /// Sweeps the segment from startPos to endPos against the edges of polygons firstPolygon
        /// through lastPolygon and returns the nearest crossing point, or endPos if nothing is
        /// crossed. collisionNormal stays zero when there is no hit.
        /// </summary>
        public static Vector2 movingPointCollision(List<Polygon> polygonList, Vector2 startPos, Vector2 endPos,
            out bool didCollide, out Vector2 collisionNormal, int firstPolygon, int lastPolygon)
        {
            collisionNormal = Vector2.Zero;
            didCollide = false;

            if (startPos == endPos)
            {
                return startPos;
            }

            float minA = float.PositiveInfinity;
            // Starts as the full movement, so with no hit the result is startPos + (endPos -
            // startPos), which is endPos.
            Vector2 result = (endPos - startPos);

            float minX = Math.Min(startPos.X, endPos.X);    // sum = movedObjRect - not to check too many polygons
            float minY = Math.Min(startPos.Y, endPos.Y);
            float maxX = Math.Max(startPos.X, endPos.X);
            float maxY = Math.Max(startPos.Y, endPos.Y);

            for (int p = firstPolygon; p <= lastPolygon; p++)
            {
                Polygon curPolygon = polygonList[p];
                // Skips polygons whose cached world bounds miss the segment's bounding box.
                if (minX > curPolygon.absMaxX || maxX < curPolygon.absMinX || minY > curPolygon.absMaxY || maxY < curPolygon.absMinY)
                {
                    continue;
                }
                for (int e = 0, edgesCount = curPolygon.numPoints; e < edgesCount; e++)
                {
                    Vector2 edgeA = curPolygon.points[e] + curPolygon.position;
                    Vector2 edgeB = curPolygon.points[(e == edgesCount - 1 ? 0 : e + 1)] + curPolygon.position;

                    // check if line crosses this segment
                    var value = (endPos.X - startPos.X) * (edgeA.Y - endPos.Y)
                        - (endPos.Y - startPos.Y) * (edgeA.X - endPos.X);

                    // value and value2 are cross products that tell which side of the movement
                    // line each edge endpoint lies on; opposite signs mean the edge straddles the
                    // line.
                    var value2 = (endPos.X - startPos.X) * (edgeB.Y - endPos.Y)
                        - (endPos.Y - startPos.Y) * (edgeB.X - endPos.X);
                    if (value * value2 < 0)
                    {
                        // is charSeg crossing edgeSeg?
                        if (orderTest(edgeA, edgeB, startPos) * orderTest(edgeA, edgeB, endPos) < 0)
                        {
                            // find intersection point (relative to startPos)

                            // line charSeg: a * x + b * y = c
                            // line edgeSeg: d * x + e * y + f = 0
                            // solution: x = (-c *  e + b * f) / (a * e - b * d)
                            //           y = (-a * f + c * d) / (a * e - b * d)

                            var line_delta = endPos - startPos;
                            // Edge endpoints made relative to startPos, so the movement line
                            // passes through the origin and its c term is 0.
                            var intersectionPointA = edgeA - startPos;
                            var intersectionPointB = edgeB - startPos;
                            float interline_a = -line_delta.Y;
                            float interline_b = +line_delta.X;
                            float interline_c = 0;
                            float interline_d;
                            float interline_e;
                            float interline_f;
                            // A horizontal edge uses the form y + f = 0. Otherwise the form x + e
                            // * y + f = 0 is used: for the edge from (1,0) to (1,2), e = 0 and f =
                            // -1, which gives x = 1.
                            if (intersectionPointA.Y == intersectionPointB.Y)
                            {
                                interline_d = 0f;
                                interline_e = 1f;
                            }
                            else
                            {
                                interline_d = 1f;
                                interline_e = -(intersectionPointA.X - intersectionPointB.X) / (intersectionPointA.Y - intersectionPointB.Y);
                            }
                            interline_f = -interline_d * intersectionPointA.X - interline_e * intersectionPointA.Y;

                            // Cramer's rule for the two line equations; the solution is the
                            // crossing point relative to startPos.
                            float delta = interline_a * interline_e - interline_b * interline_d;
                            float delta1 = -interline_c * interline_e + interline_b * interline_f;
                            float delta2 = -interline_a * interline_f + interline_c * interline_d;
                            float x = delta1 / delta;
                            float y = delta2 / delta;
                            var vector = new Vector2(x, y);
                            // The length is the distance travelled from startPos, so the nearest
                            // crossing across all edges and polygons wins.
                            if (vector.Length() < minA)
                            {
                                minA = vector.Length();
                                result = vector;
                                collisionNormal = (edgeB - edgeA).perpendicular().normalizedCopy();
                                // Makes the normal face against the motion: for motion (1,0) and
                                // normal (1,0), |(2,0)| > |(0,0)|, so the normal flips to (-1,0).
                                if ((endPos - startPos + collisionNormal).LengthSquared() > (endPos - startPos - collisionNormal).LengthSquared())
                                {
                                    collisionNormal = -collisionNormal;
                                }
                            }
                            // Set for any crossing, not only for the one that ends up nearest.
                            didCollide = true;
                        }
                    }
                }
            }
            return result + startPos;
        }
    }
    #endregion
}
