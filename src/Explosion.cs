/*
 * Models a timed blast whose collision circle holds its starting radius and then shrinks to zero
 * over the last fifth of its life. The constructor starts a CountdownTimer for the whole duration.
 * Update advances the timer, shrinks Physics.Radius and clears Used when time runs out. Render
 * draws a texture sized from the current radius, black for the first tenth of the life and white
 * after.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameTimer;
using CollisionBuddy;
using FlockBuddy;
using BasicPrimitiveBuddy;

namespace RoboJetsLib
{
    public class Explosion : BaseEntity
    {
        #region Properties
        public CountdownTimer Timer { get; private set; }
        public bool Used { get; set; }
        public Circle Physics { get; private set; }

        private float StartRadius { get; set; }
        public override float BoundingRadius
        {
            get
            {
                return Physics.Radius;
            }
        }

        private float BlackTime { get; set; }
        private float StartShrink { get; set; }
        private float ShrinkTime { get; set; }
        #endregion
        #region Constructors

        public Explosion(Vector2 pos, float r, float time)
            : base(pos, r)
        {
            Physics = new Circle(pos, r);
            StartRadius = r;
            // With time 2, BlackTime is 0.2, StartShrink is 1.6 and ShrinkTime is 0.4.
            BlackTime = time * 0.1f;
            StartShrink = time * 0.8f;
            ShrinkTime = time - StartShrink;
            Timer = new CountdownTimer();
            Timer.Start(time);
            Used = true;
        }
        #endregion
        #region Methods
        public override void Update(GameClock curTime)
        {
            Timer.Update(curTime);
            if (0 >= Timer.RemainingTime())
            {
                Used = false;
                return;
            }
            if (StartShrink <= Timer.CurrentTime)
            {
                // shrinkDelta runs from 0 at StartShrink to 1 at the full time. With time 2 and
                // CurrentTime 1.8 it is 0.2 / 0.4 = 0.5, so the radius is half of StartRadius.
                float shrinkDelta = (Timer.CurrentTime - StartShrink) / ShrinkTime;
                Physics.Radius = StartRadius - (StartRadius * shrinkDelta);
            }
        }

        public void Render(SpriteBatch spriteBatch, Texture2D circle)
        {
            Color color = Color.White;
            if (BlackTime >= Timer.CurrentTime)
            {
                color = Color.Black;
            }
            // The square is centred on Position, and the radius is truncated to int before
            // doubling, so a radius of 12.7 gives a 24 by 24 rectangle.
            Rectangle rect = new Rectangle((int)(Position.X - BoundingRadius), (int)(Position.Y - BoundingRadius),
                                            ((int)BoundingRadius) * 2, ((int)BoundingRadius) * 2);
            spriteBatch.Draw(circle, rect, color);
        }

        public override void DrawPhysics(IBasicPrimitive prim, Color color)
        {
            prim.Thickness = 20;
            prim.Circle(Position, BoundingRadius, color);
        }
        #endregion
    }
}
