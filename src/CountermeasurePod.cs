/*
 * Defines the countermeasure weapon: a BaseWeapon on the left trigger with no reload delay, whose
 * bullets are steered boids from a CountermeasureManager. The constructor tunes the manager's boid
 * template, and the Missiles and Explosions setters give the manager its targets and obstacles.
 * Each fired countermeasure drains the meter through the WeaponFired event.
 */
using Android.OS;
using Android.Util;
using Android.Views;
using BulletCircus;
using BulletMLLib;
using CellSpacePartition;
using FilenameBuddy;
using FlockBuddy;
using GameDonkey;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using BasicPrimitiveBuddy;
using RenderBuddy;
using StateMachineBuddy;
using XmlBuddy;
using System.Collections.Generic;
using ParticleBuddy;
using GameTimer;

namespace RoboJetsLib
{
	public class CountermeasurePod : BaseWeapon
	{
		public List<IMover> Missiles
		{
			set
			{
				// The movers become the manager's Targets; this needs BulletManager to be a
				// SimpleMissileManager, which the CountermeasureManager passed to the base
				// constructor is.
				SimpleMissileManager manager = BulletManager as SimpleMissileManager;
				manager.Targets = value;
			}
		}
		public List<IBaseEntity> Explosions
		{
			set
			{
				// Explosions become the manager's Obstacles, alongside the obstacle avoidance
				// behaviour enabled in the constructor.
				SimpleMissileManager manager = BulletManager as SimpleMissileManager;
				manager.Obstacles = value;
			}
		}
		public CountermeasurePod(IStateContainer states, BaseObject owner, AnimationLib.Bone rootBone,
							Meter meter,
							IGameDonkey rEngine, Color color)
			: base(states,
					owner,
					rootBone,
					meter,
					new CountermeasureManager(rEngine, color),
					rEngine,
					0f,
					HadoukInput.EKeystroke.EKeystroke_TriggerLeft,
					false,
					"Torso Nekkid",
					new Filename("Scripts\\RobotAntiMissiles.xml"),
					new Filename("Sprites\\CounterMeasure.png"),
					color)
		{
			MissileManager manager = BulletManager as MissileManager;
			manager.BulletRadius = 120;
			manager.BoidTemplate.QueryRadius = 1000f;
			manager.BoidTemplate.EvadeThreatRange = 1000f;
			manager.BoidTemplate.FleePanicDistance = 1000f;
			manager.BoidTemplate.ObstacleAvoidanceDetectionDistance = 100;

			manager.BoidTemplate.ViciousPursuit = true;

			// Seek, evade, evade threats and obstacle avoidance are switched on, while separation
			// and alignment are switched off.
			manager.BoidTemplate.SetBehavior(EBehaviorType.Seek, true, 2f);
			manager.BoidTemplate.SetBehavior(EBehaviorType.Evade, true, 0.1f);
			manager.BoidTemplate.SetBehavior(EBehaviorType.EvadeThreats, true, 1000f);
			manager.BoidTemplate.SetBehavior(EBehaviorType.ObstacleAvoidance, true, 0.1f);
			manager.BoidTemplate.SetBehavior(EBehaviorType.Separation, false, 10f);
			manager.BoidTemplate.SetBehavior(EBehaviorType.Alignment, false, 50f);

			// Every CreateBullet call raises WeaponFired, so each countermeasure launched
			// subtracts from the meter; top bullets do not.
			manager.WeaponFired += SubtractMeter;
		}
	}
	/// <summary>
	/// Differs from Missile only in a smoke offset of 0.15 instead of 0.2, which puts its smoke
	/// closer behind it.
	/// </summary>
	public class Countermeasure : Missile
	{
		public override float PauseTime
		{
			get
			{
				return 0.5f;
			}
		}
		public override float SmokeOffset
		{
			get
			{
				return 0.15f;
			}
		}
		public Countermeasure(SimpleMissileManager myBulletManager,
								IGameDonkey rEngine,
								EmitterTemplate shootTemplate,
								EmitterTemplate fireTemplate,
								EmitterTemplate smokeTemplate,
								Color flameColor)
			: base(myBulletManager, rEngine,
			shootTemplate, fireTemplate, smokeTemplate, flameColor)
		{
		}
	}
}
