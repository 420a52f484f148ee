using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Snakes;
using Xunit;

/// <summary>
/// Polygon.movingPointCollision: the swept test bullets (ShootingWeapon), the laser (Laser) and
/// moving-point objects (GameObject) use to hit a character's collider; and Polygon.collision, the
/// push that separates two overlapping polygons.
/// </summary>
public class PolygonTests
{
    // A diamond collider of radius 1 around the given position: points (±1, 0) and (0, ±1).
    static Polygon Diamond(Vector2 position)
    {
        return new Polygon
        {
            Points = new[] { new Vector2(1, 0), new Vector2(0, 1), new Vector2(-1, 0), new Vector2(0, -1) },
            Position = position
        };
    }

    static Vector2 Sweep(List<Polygon> colliders, Vector2 start, Vector2 end, out bool hit)
    {
        return Polygon.movingPointCollision(colliders, start, end, out hit);
    }

    [Fact]
    public void BulletCrossingACharacterHitsWhereItEntersTheCollider()
    {
        bool hit;
        Vector2 point = Sweep(new List<Polygon> { Diamond(new Vector2(5, 0)) }, new Vector2(0, 0.5f), new Vector2(10, 0.5f), out hit);

        Assert.True(hit);
        Assert.Equal(4.5f, point.X, 4);   // the near edge, not the far one at 5.5
        Assert.Equal(0.5f, point.Y, 4);
    }

    [Theory]
    [InlineData(4f, 0.8f, 4.5f, 0.8f)]     // stops short of the edge it is heading for
    [InlineData(3.6f, 0.4f, 4f, -0.4f)]    // crosses the line of an edge, but past the corner
    public void MoveThatCrossesNoEdgeMisses(float startX, float startY, float endX, float endY)
    {
        bool hit;
        Sweep(new List<Polygon> { Diamond(new Vector2(5, 0)) }, new Vector2(startX, startY), new Vector2(endX, endY), out hit);

        Assert.False(hit);
    }

    [Fact]
    public void HitIsTheNearestCrossingOverEveryColliderInTheList()
    {
        List<Polygon> colliders = new List<Polygon> { Diamond(new Vector2(8, 0)), Diamond(new Vector2(5, 0)) };

        bool hit;
        Vector2 point = Sweep(colliders, new Vector2(0, 0.5f), new Vector2(10, 0.5f), out hit);

        Assert.True(hit);
        Assert.Equal(4.5f, point.X, 4);
    }

    [Fact]
    public void CollisionPushesTheFirstPolygonOutOfTheSecond()
    {
        Polygon a = Diamond(new Vector2(1.5f, 0.2f)), b = Diamond(Vector2.Zero);

        Vector2 push = Polygon.collision(a, b);

        Assert.True(push.X > 0);
        a.Position += push * 1.01f;
        Assert.Equal(Vector2.Zero, Polygon.collision(a, b));
    }
}
