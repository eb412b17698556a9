// Stand-in for the RandomExtensions library: random floats and vectors within ranges.
using System;
using Microsoft.Xna.Framework;

namespace RandomExtensions
{
    public static class RandomExtensions
    {
        public static float NextFloat(this Random rand, float min, float max)
        {
            return min + (float)rand.NextDouble() * (max - min);
        }

        public static Vector2 NextVector2(this Random rand, float minX, float maxX, float minY, float maxY)
        {
            return new Vector2(rand.NextFloat(minX, maxX), rand.NextFloat(minY, maxY));
        }
    }
}
