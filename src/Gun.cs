/*
 * A rapid-fire weapon built on BaseWeapon. The constructor sets up a simple bullet manager at
 * scale 2 with a bullet radius of 30 and loads a firing sound. Each shot plays that sound and also
 * calls Fire on ReloadMeter.
 */
using BulletCircus;
using FilenameBuddy;
using GameDonkey;
using AnimationLib;
using HadoukInput;
using Microsoft.Xna.Framework;
using GameTimer;
using Microsoft.Xna.Framework.Audio;

namespace RoboJetsLib
{
    public class Gun : BaseWeapon
    {
        SoundEffect _sound;

        public Gun(IStateContainer states, BaseObject owner, Bone rootBone, Meter meter, IGameDonkey rEngine, Color color)
            :base(states, owner, rootBone, meter, 
                    new SimpleBulletManager(() => { return Vector2.Zero; }) { Scale = 2f }, 
                    rEngine, .035f, EKeystroke.Y, true, "Muzzle", 
                    new Filename("Scripts\\RobotBullet.xml"), new Filename("Sprites\\Bullet.png"), color)
        {
            SimpleBulletManager simpBulletMngr = BulletManager as SimpleBulletManager;
            simpBulletMngr.BulletRadius = 30;

            _sound = rEngine.LoadSound(new Filename("soundfx\\gun.wav"));
        }
        
        public override void FireWeapon()
        {
            base.FireWeapon();
            // The sound is skipped when LoadSound gave back null.
            if (null != _sound) _sound.Play();
            ReloadMeter.Fire();
        }
    }
}
