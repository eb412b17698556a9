// Stand-in for the BasicPrimitiveBuddy library: lines and circles drawn with a sprite batch.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Vector2Extensions;

namespace BasicPrimitiveBuddy
{
    public interface IBasicPrimitive
    {
        float Thickness { get; set; }
        void Circle(Vector2 position, float fRadius, Color color);
        void Line(Vector2 start, Vector2 end, Color color);
    }

    public class XNABasicPrimitive : IBasicPrimitive
    {
        private readonly SpriteBatch m_SpriteBatch;
        private readonly Texture2D m_Pixel;

        public float Thickness { get; set; }

        public XNABasicPrimitive(GraphicsDevice rGraphics, SpriteBatch rSpriteBatch)
        {
            m_SpriteBatch = rSpriteBatch;
            m_Pixel = new Texture2D(rGraphics, 1, 1);
            m_Pixel.SetData(new[] { Color.White });
            Thickness = 1f;
        }

        public void Circle(Vector2 position, float fRadius, Color color)
        {
            const int iSegments = 32;
            for (int i = 0; i < iSegments; i++)
            {
                float fStart = MathHelper.TwoPi * i / iSegments;
                float fEnd = MathHelper.TwoPi * (i + 1) / iSegments;
                Line(position + fRadius * new Vector2((float)Math.Cos(fStart), (float)Math.Sin(fStart)),
                     position + fRadius * new Vector2((float)Math.Cos(fEnd), (float)Math.Sin(fEnd)), color);
            }
        }

        public void Line(Vector2 start, Vector2 end, Color color)
        {
            Vector2 delta = end - start;
            m_SpriteBatch.Draw(m_Pixel, start, null, color, delta.Angle(), new Vector2(0f, 0.5f),
                               new Vector2(delta.Length(), Thickness), SpriteEffects.None, 0f);
        }
    }
}
