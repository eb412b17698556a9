// Stand-in for the CollisionBuddy library: circles and the circle-circle overlap check.
using Microsoft.Xna.Framework;

namespace CollisionBuddy
{
    public class Circle
    {
        public Vector2 Pos { get; set; }
        public float Radius { get; set; }

        public Circle(Vector2 pos, float radius)
        {
            Pos = pos;
            Radius = radius;
        }
    }

    public static class CollisionCheck
    {
        public static bool CircleCircleCollision(Circle a, Circle b)
        {
            float fRadii = a.Radius + b.Radius;
            return Vector2.DistanceSquared(a.Pos, b.Pos) <= fRadii * fRadii;
        }
    }
}
