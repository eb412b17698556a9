/*
 * Runs a live match and checks its combat rules: which bullets cancel one another, how a hit robot
 * dies, what killed missiles and countermeasures leave behind, how an explosion draws and expires,
 * hit pauses, the rubber band around the centre, and the time limit. Most tests place bullets
 * directly with Place, advance the donkey with Step, and then read bullet, explosion, particle and
 * clock state. A bullet whose Used is false is read as taken out of play, and one still Used as
 * alive.
 */
using System.Linq;
using BulletCircus;
using GameDonkey;
using GameTimer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace RoboJetsLib.Tests
{
    public class CombatTests : GameTest
    {
        /// <summary>
        /// Creates a bullet straight from the manager, bypassing any weapon, and inits it with
        /// fixed arguments so that only its position differs between calls. The cast fails for any
        /// manager that is not a SimpleBulletManager.
        /// </summary>
        private static SimpleBullet Place(ISimpleBulletManager manager, Vector2 position)
        {
            SimpleBullet bullet = (SimpleBullet)((SimpleBulletManager)manager).CreateBullet();
            bullet.Init(position, 30f, Vector2.UnitX, 1f, 1f, Vector2.Zero);
            return bullet;
        }

        [Fact]
        public void EnemyBulletsCancelMissilesAndCountermeasuresAndExplosionsKillAllThree()
        {
            // Each cancelling pair shares one of these points, and the points are 1000 units apart
            // on the Y axis, far from both robots.
            Vector2 a = new Vector2(0f, -3000f), b = new Vector2(0f, -4000f), c = new Vector2(0f, -5000f);
            // The pairs are P1 missile with P2 gun bullet, P1 missile with P2 countermeasure, and
            // P1 countermeasure with P2 gun bullet.
            SimpleBullet[] cancelling =
            {
                Place(P1.Missiles.BulletManager, a), Place(P2.Guns.BulletManager, a),
                Place(P1.Missiles.BulletManager, b), Place(P2.Countermeasures.BulletManager, b),
                Place(P1.Countermeasures.BulletManager, c), Place(P2.Guns.BulletManager, c)
            };
            // This extra P1 countermeasure overlaps the missile and enemy countermeasure at b, yet
            // it is expected to stay in play after the step.
            SimpleBullet survivor = Place(P1.Countermeasures.BulletManager, b);
            Step(0.001f);
            // new bool[6] is six false values, so all six bullets must be cancelled in the same
            // step.
            Assert.Equal(new bool[6], cancelling.Select(bullet => bullet.Used));
            Assert.True(survivor.Used);

            Vector2 far = new Vector2(0f, 5000f);
            // An explosion with radius 200 and one second to live. Bullets of all three kinds
            // placed on its centre must all be gone after a single step.
            Donkey.Explosions.Add(new Explosion(far, 200f, 1f));
            SimpleBullet[] caught = { Place(P1.Missiles.BulletManager, far), Place(P1.Countermeasures.BulletManager, far), Place(P1.Guns.BulletManager, far) };
            Step(0.001f);
            Assert.All(caught, bullet => Assert.False(bullet.Used));
        }

        [Fact]
        public void ARobotHitByAnEnemyBulletExplodesOnceAndStaysDead()
        {
            int exploded = 0;
            P2.Exploded += (sender, args) => exploded++;
            // A P1 gun bullet 300 units to the left of P2 must reach P2 within one 0.01 s step.
            SimpleBullet bullet = Place(P1.Guns.BulletManager, P2.Position + new Vector2(-300f, 0f));
            Step(0.01f);
            Assert.False(bullet.Used);
            Assert.Equal(1, exploded);
            // 0 is the first robot state, the one the robot state list names Dead.
            Assert.Equal(0, P2.States.CurrentState());
            Explosion explosion = (Explosion)Assert.Single(Donkey.Explosions);
            Assert.Equal(P2.Position, explosion.Position);
            // The death explosion is centred on P2 and expected to have a radius of 600 to 800.
            Assert.InRange(explosion.BoundingRadius, 600f, 800f);
            // The death adds 13 particle emitters: the first in P2's player colour and the last in
            // white.
            Assert.Equal(13, Donkey.ParticleEngine.Emitters.Count);
            Assert.Equal(P2.PlayerColor, Donkey.ParticleEngine.Emitters[0].Color);
            Assert.Equal(Color.White, Donkey.ParticleEngine.Emitters[12].Color);
            Step(0.1f);
            // The character clock is still frozen a tenth of a second after the hit.
            Assert.Equal(0f, Donkey.CharacterClock.TimeDelta);

            // A second hit on the dead robot must not explode it again. The 500 set here must be
            // zeroed, and the dead robot must drop out of P1's missile targets.
            Place(P1.Missiles.BulletManager, P2.Position);
            P2.Velocity = new Vector2(500f, 0f);
            Step(0.1f);
            Assert.Equal(1, exploded);
            Assert.Equal(Vector2.Zero, P2.Velocity);
            Assert.Empty(((SimpleMissileManager)P1.Missiles.BulletManager).Targets);
        }

        [Fact]
        public void RemovedMissilesAndCountermeasuresExplodeNearWhereTheyDied()
        {
            // Per the weapon tests, this fires three missiles and two countermeasures. Bullets[1]
            // is the middle missile.
            P1.Missiles.FireWeapon();
            P1.Countermeasures.FireWeapon();
            SimpleBullet missile = P1.Missiles.BulletManager.Bullets[1];
            SimpleBullet counter = P1.Countermeasures.BulletManager.Bullets[0];
            missile.KillBullet();
            counter.KillBullet();
            Step(0.001f);
            // One explosion for each removed bullet, with the missile's first.
            Assert.Equal(2, Donkey.Explosions.Count);
            Explosion missileExplosion = (Explosion)Donkey.Explosions[0], counterExplosion = (Explosion)Donkey.Explosions[1];
            Assert.InRange(missileExplosion.BoundingRadius, 300f, 500f);
            // The missile's explosion must lie within one and a half of its own radii of where the
            // missile died.
            Assert.InRange(Vector2.Distance(missileExplosion.Position, missile.Position), 0f, missileExplosion.BoundingRadius * 1.5f);
            Assert.InRange(counterExplosion.BoundingRadius, 150f, 250f);
            // After a 0.001 s step, about 0.6 s is left on the missile's explosion and 0.4 s on
            // the countermeasure's, checked to two decimal places.
            Assert.Equal(0.6f, missileExplosion.Timer.RemainingTime(), 2);
            Assert.Equal(0.4f, counterExplosion.Timer.RemainingTime(), 2);
            Step(0.001f);
            Assert.Equal(0f, Donkey.CharacterClock.TimeDelta);
            // By the second step the character clock is frozen and the camera is shaking.
            Assert.NotEqual(Vector2.Zero, Donkey.Renderer.Camera.ShakeOffset);
        }

        [Fact]
        public void AnExplosionIsBlackAtFirstShrinksAtTheEndAndIsFreed()
        {
            // Radius 100 with one second to live. Render and Update are driven directly here, with
            // a clock of its own.
            Explosion explosion = new Explosion(Vector2.Zero, 100f, 1f);
            GameClock clock = new GameClock();
            Assert.Equal(Color.Black, Pixel(explosion));
            clock.Update(0.5f);
            explosion.Update(clock);
            // Black when new, white at half its life, and still at full radius then. At 0.9 s the
            // radius is down to 50.
            Assert.Equal(Color.White, Pixel(explosion));
            Assert.Equal(100f, explosion.BoundingRadius);
            clock.Update(0.4f);
            explosion.Update(clock);
            Assert.Equal(50f, explosion.BoundingRadius, 3);

            // Its own clock is already at 0.9 s. The donkey's steps then bring it to 0.95 s, when
            // it is still listed, and to 1.05 s, when it has been removed.
            Donkey.Explosions.Add(explosion);
            Step(0.05f);
            Assert.Single(Donkey.Explosions);
            Step(0.1f);
            Assert.Empty(Donkey.Explosions);
        }

        /// <summary>
        /// Draws the explosion into a 4 by 4 target cleared to red. The translation by 2 moves the
        /// explosion's origin to the target's centre, and opaque blending lets the drawn colour
        /// replace the red. pixels[5] is row 1, column 1, since the index is y times 4 plus x, so a
        /// red result means nothing covered that pixel.
        /// </summary>
        private Color Pixel(Explosion explosion)
        {
            using (RenderTarget2D target = new RenderTarget2D(Game.GraphicsDevice, 4, 4))
            {
                Game.GraphicsDevice.SetRenderTarget(target);
                Game.GraphicsDevice.Clear(Color.Red);
                Donkey.Renderer.SpriteBatchBegin(BlendState.Opaque, Matrix.CreateTranslation(2f, 2f, 0f));
                explosion.Render(((RenderBuddy.XNARenderer)Donkey.Renderer).SpriteBatch, Donkey.ExplosionTex);
                Donkey.Renderer.SpriteBatchEnd();
                // Switches back to the back buffer before the target's data is read.
                Game.GraphicsDevice.SetRenderTarget(null);
                Color[] pixels = new Color[16];
                target.GetData(pixels);
                return pixels[5];
            }
        }

        [Fact]
        public void AHitPauseFreezesTheCharacterClock()
        {
            ((HitPauseClock)Donkey.CharacterClock).AddHitPause(0.1f);
            // A 0.1 s hit pause holds P1 still through two 0.05 s steps, even at 600 units a
            // second. The third step moves it.
            P1.Velocity = new Vector2(600f, 0f);
            Vector2 start = P1.Position;
            Step(0.05f);
            Step(0.05f);
            Assert.Equal(start, P1.Position);
            Step(0.05f);
            Assert.True(P1.Position.X > start.X);
        }

        [Fact]
        public void TheRubberBandPullsStrayRobotsTowardTheCentre()
        {
            // Both robots start 3100 units from their midpoint.
            P1.Position = new Vector2(-4200f, 0f);
            P2.Position = new Vector2(2000f, 0f);
            Step(0.001f);
            // The centre is the midpoint of the starting positions: (-4200 + 2000) / 2 = -1100.
            Assert.Equal(new Vector2(-1100f, 0f), Donkey.CenterPoint);
            // P1, 100 too far, is pulled in by 5 and pushes P2 back by 5; then P2, 95 too far, by 4.75
            Assert.Equal(-4190.25f, P1.Position.X, 2);
            Assert.Equal(1990.25f, P2.Position.X, 2);
            Assert.Equal(new Vector2(1100f, 0f), Donkey.CenterVelocity);
        }

        [Fact]
        public void TheMatchDoesNotEndOnTime()
        {
            // Runs one second past the time limit. The next step must still leave the match going,
            // with the full 0.1 s passed on to the character clock.
            Step(XnaDonkey.TimeLimit + 1f);
            Step(0.1f);
            Assert.False(Donkey.GameOver);
            Assert.Equal(0.1f, Donkey.CharacterClock.TimeDelta);
        }
    }
}
