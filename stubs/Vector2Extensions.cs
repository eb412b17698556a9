// Stand-in for the Vector2Extensions library: the angle of a vector in radians.
using System;
using Microsoft.Xna.Framework;

namespace Vector2Extensions
{
    public static class Vector2Extensions
    {
        public static float Angle(this Vector2 vec)
        {
            return (float)Math.Atan2(vec.Y, vec.X);
        }
    }
}
