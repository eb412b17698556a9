/*
 * A homing-missile weapon whose manager steers each missile with the flocking behaviors set on
 * BoidTemplate. The pod drains its meter through SubtractMeter whenever the manager raises
 * WeaponFired. The owning player sets the setter-only BadGuys, Countermeasures and Explosions
 * lists on each input pass. Each setter casts BulletManager to SimpleMissileManager and passes its
 * list on as Targets, Enemies or Obstacles.
 */
using Microsoft.Xna.Framework;
using AnimationLib;
using BulletCircus;
using FilenameBuddy;
using GameDonkey;
using FlockBuddy;
using HadoukInput;
using System.Collections.Generic;

namespace RoboJetsLib
{
    public class MissilePod : BaseWeapon
    {
        #region Properties
        public List<IMover> BadGuys { set { (BulletManager as SimpleMissileManager).Targets = value; } }
        public List<IMover> Countermeasures { set { (BulletManager as SimpleMissileManager).Enemies = value; } }
        public List<IBaseEntity> Explosions { set { (BulletManager as SimpleMissileManager).Obstacles = value; } } 
        #endregion
        #region Constructors
        public MissilePod(IStateContainer states, BaseObject owner, Bone rootBone, Meter meter, IGameDonkey rEngine, Color color)
            : base (states, owner, rootBone, meter, 
            new MissileManager(rEngine, color, 
                                "soundfx\\fireMissile.wav", 
                                "Robot\\ParticleEffects\\FireMissile.xml","Robot\\ParticleEffects\\MissileFlame.xml","Robot\\ParticleEffects\\MissileExhaust.xml") { Scale=2f},
            rEngine, 0f, EKeystroke.X, false, "Torso Nekkid", new Filename("Scripts\\RobotMissiles.xml"), new Filename("Sprites\\Missile.png"), color)
        {
            MissileManager mngr = BulletManager as MissileManager;
            mngr.BulletRadius = 50;
            // Missiles query neighbours and react to threats and panic up to 1000 units away, but
            // they look for obstacles only 100 units ahead.
            mngr.BoidTemplate.QueryRadius = 1000;
            mngr.BoidTemplate.EvadeThreatRange = 1000;
            mngr.BoidTemplate.FleePanicDistance = 1000;
            mngr.BoidTemplate.ObstacleAvoidanceDetectionDistance = 100;
            mngr.BoidTemplate.SetBehavior(EBehaviorType.Arrive, true, 2);
            mngr.BoidTemplate.SetBehavior(EBehaviorType.Seek, true, 0.5f);
            mngr.BoidTemplate.SetBehavior(EBehaviorType.ObstacleAvoidance, true, 500);
            mngr.BoidTemplate.SetBehavior(EBehaviorType.Separation, true, 10);
            mngr.BoidTemplate.SetBehavior(EBehaviorType.Radar, true, 0.01f);
            // ObstacleSeparation is turned off with the false flag. The other five behaviors are
            // on, each with the float given beside it.
            mngr.BoidTemplate.SetBehavior(EBehaviorType.ObstacleSeparation, false, 50);
            mngr.WeaponFired += SubtractMeter;
        }
        #endregion
    }
}
