/*
 * Checks the three weapons in play. Y fires the gun from its muzzle, and the gun's reload grows as
 * its meter drains. X fires a volley of three missiles and Q fires two countermeasures, and each
 * of these empties the missiles meter. Other tests cover what GetPlayerInput hands the missile and
 * countermeasure managers each frame, the AI's volley timer, a weapon built on an unrelated bone,
 * and DrawDebug. Bullets are counted through each weapon's BulletManager.
 */
using System.Linq;
using AnimationLib;
using BulletCircus;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace RoboJetsLib.Tests
{
    public class WeaponTests : GameTest
    {
        [Fact]
        public void HoldingYFiresTheGunFromTheMuzzleUntilTheMeterSlowsIt()
        {
            // Step first, then give P1 a velocity of 200 that the bullet must inherit.
            Step(0.1f);
            P1.Velocity = new Vector2(200f, 0f);
            Press(Keys.Y);
            SimpleBullet bullet = Assert.Single(P1.Guns.BulletManager.Bullets);
            // The bullet starts 300 units ahead at the muzzle, moves at 3000 plus P1's own
            // velocity, and takes 0.15 off the gun meter.
            Assert.Equal(P1.Position + new Vector2(300f, 0f), bullet.Position);
            Assert.Equal(new Vector2(3000f, 0f) + P1.Velocity, bullet.Velocity);
            Assert.Equal(1f - 0.15f, P1.GunMeter.Level, 4);

            // The reload is ReloadTime + 6 x ReloadTime x (1 - level), the level as the shot leaves
            Step(0.03f);
            Press(Keys.Y);
            Assert.Single(P1.Guns.BulletManager.Bullets);
            Step(0.01f);
            Press(Keys.Y);
            Assert.Equal(2, P1.Guns.BulletManager.Bullets.Count);
            // Adding 0.15 back gives the level before the second shot drained it. The two presses
            // then fall 0.005 s before and after the reload this gives.
            float reload = 0.035f + 6f * 0.035f * (1f - (P1.GunMeter.Level + 0.15f));
            Step(reload - 0.005f);
            Press(Keys.Y);
            Assert.Equal(2, P1.Guns.BulletManager.Bullets.Count);
            Step(0.01f);
            Press(Keys.Y);
            Assert.Equal(3, P1.Guns.BulletManager.Bullets.Count);

            // After a full bullet lifetime plus 0.01 s, every gun bullet is gone and the meter is
            // full again.
            Step(SimpleBulletManager.BulletLifetime);
            Step(0.01f);
            Assert.Empty(P1.Guns.BulletManager.Bullets);
            Assert.Equal(1f, P1.GunMeter.Level);
        }

        [Fact]
        public void XFiresAVolleyOfMissilesThatTrailFlamesAndHomeOnTheEnemy()
        {
            // P2 sits 3000 units straight above P1.
            P2.Position = P1.Position + new Vector2(0f, -3000f);
            Step(0.01f);
            Press(Keys.X);
            // All three missiles start 100 units above P1. The volley empties the missiles meter
            // and starts three particle emitters.
            Assert.Equal(3, P1.Missiles.BulletManager.Bullets.Count);
            Assert.All(P1.Missiles.BulletManager.Bullets, missile => Assert.Equal(P1.Position + new Vector2(0f, -100f), missile.Position));
            Assert.Equal(0f, P1.MissilesMeter.Level);
            Assert.Equal(3, Donkey.ParticleEngine.Emitters.Count);

            // After the pause each missile trails a flame and exhaust, and the launch effects are over
            for (int i = 0; i < 6; i++)
            {
                Step(0.1f);
            }
            // After 0.6 s there are six emitters, a flame and an exhaust for each missile, and the
            // middle missile is heading up toward P2.
            Assert.Equal(6, Donkey.ParticleEngine.Emitters.Count);
            SimpleBullet middle = P1.Missiles.BulletManager.Bullets[1];
            Assert.True(middle.Velocity.Y < 0f);
            middle.PostUpdate();
            // PostUpdate places an emitter 0.2 s of the missile's velocity behind it.
            Assert.Contains(Donkey.ParticleEngine.Emitters, emitter => emitter.Position == middle.Position - middle.Velocity * 0.2f);
        }

        [Fact]
        public void TheLeftTriggerFiresCountermeasuresThatChaseEnemyMissiles()
        {
            P2.Position = P1.Position + new Vector2(1000f, 0f);
            P2.Missiles.FireWeapon();
            Step(0.01f);
            Press(Keys.Q);
            // Q fires two countermeasures, which also drain the missiles meter. Their targets are
            // P2's missiles, in order.
            Assert.Equal(2, P1.Countermeasures.BulletManager.Bullets.Count);
            Assert.Equal(0f, P1.MissilesMeter.Level);
            Assert.Equal(P2.Missiles.BulletManager.Bullets.Cast<object>(), ((SimpleMissileManager)P1.Countermeasures.BulletManager).Targets);

            for (int i = 0; i < 6; i++)
            {
                Step(0.1f);
            }
            SimpleBullet counter = P1.Countermeasures.BulletManager.Bullets[0];
            // After 0.6 s the first countermeasure moves toward +X, where P2's missiles are, and
            // PostUpdate places an emitter 0.15 s of its velocity behind it.
            Assert.True(counter.Velocity.X > 0f);
            counter.PostUpdate();
            Assert.Contains(Donkey.ParticleEngine.Emitters, emitter => emitter.Position == counter.Position - counter.Velocity * 0.15f);
        }

        [Fact]
        public void GetPlayerInputHandsThePodsTheLivingEnemiesTheirBulletsAndTheExplosions()
        {
            P2.Missiles.FireWeapon();
            P2.Countermeasures.FireWeapon();
            Step(0.01f);
            SimpleMissileManager missiles = (SimpleMissileManager)P1.Missiles.BulletManager;
            // The targets hold only living enemies, here P2. The enemies hold P2's
            // countermeasures. The obstacles are the donkey's own explosion list, the same list
            // object.
            Assert.Equal(new object[] { P2 }, missiles.Targets);
            Assert.Equal(P2.Countermeasures.BulletManager.Bullets.Cast<object>(), missiles.Enemies);
            Assert.Same(Donkey.Explosions, missiles.Obstacles);
            Assert.Same(Donkey.Explosions, ((SimpleMissileManager)P1.Countermeasures.BulletManager).Obstacles);

            // Forcing P2's robot machine to 0, Dead, removes it from the targets on the next step.
            P2.States.Containers[0].ForceStateChange(0);
            Step(0.01f);
            Assert.Empty(missiles.Targets);
        }

        [Fact]
        public void TheAiFiresAVolleyEveryThreeSecondsWhileAlive()
        {
            // At 2.91 s the AI has fired nothing. By 3.02 s it has fired one volley of three.
            Step(2.9f);
            Step(0.01f);
            Assert.Empty(P2.Missiles.BulletManager.Bullets);
            Step(0.1f);
            Step(0.01f);
            Assert.Equal(3, P2.Missiles.BulletManager.Bullets.Count);

            // Once P2 is dead, its missiles are all gone after a bullet lifetime and no new volley
            // replaces them.
            P2.States.Containers[0].ForceStateChange(0);
            Step(SimpleBulletManager.BulletLifetime);
            Step(0.01f);
            Assert.Empty(P2.Missiles.BulletManager.Bullets);
        }

        [Fact]
        public void AWeaponWhoseBoneTheCharacterLacksDoesNotFire()
        {
            // The gun is built on a freshly made bone named Root, not one taken from the model,
            // and it must fire nothing.
            Gun gun = new Gun(P1.States.Containers[5], P1, new Bone("Root", Vector2.Zero), P1.GunMeter, Donkey, Color.White);
            gun.FireWeapon();
            Assert.Empty(gun.BulletManager.Bullets);
        }

        [Fact]
        public void DrawDebugDrawsEachBulletsCircleAndEachMissilesBoid()
        {
            P1.Guns.FireWeapon();
            P1.Missiles.FireWeapon();
            Step(0.01f);
            RecordingPrimitive gunPrim = new RecordingPrimitive(), missilePrim = new RecordingPrimitive();
            P1.Guns.DrawDebug(gunPrim);
            P1.Missiles.DrawDebug(missilePrim);
            // A gun bullet is drawn as one circle of radius 30, with no lines. Each of the three
            // missiles is drawn as one circle.
            Assert.Equal(30f, Assert.Single(gunPrim.Circles).Radius);
            Assert.Empty(gunPrim.Lines);
            Assert.Equal(3, missilePrim.Circles.Count);
            // Each missile: a line to each of its two neighbours, then its velocity and steering force
            Assert.Equal(3 * (2 + 2), missilePrim.Lines.Count);
        }
    }
}
