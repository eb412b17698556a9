// Stand-in for the MatrixExtensions library: a rotation matrix from an angle, and a vector transformed
// by a matrix.
using Microsoft.Xna.Framework;

namespace MatrixExtensions
{
    public static class MatrixExtensions
    {
        public static Matrix Orientation(this float angle)
        {
            return Matrix.CreateRotationZ(angle);
        }

        public static Vector2 Multiply(this Matrix mat, Vector2 vec)
        {
            return Vector2.Transform(vec, mat);
        }
    }
}
