/*
 * Builds countermeasure bullets by reusing MissileManager with its own sound and particle files.
 * CreateBullet gives each fired Countermeasure the shoot, flame and smoke templates and calls
 * OnWeaponFired, which plays the sound and notifies WeaponFired listeners. CreateTopBullet passes
 * no templates, so top bullets emit no particles and announce nothing.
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
using ParticleBuddy;
using GameTimer;

namespace RoboJetsLib
{
	public class CountermeasureManager : MissileManager
	{
		public CountermeasureManager(IGameDonkey donkey, Color flameColor)
			: base(donkey, flameColor, @"soundfx\fireCountermeasure", 
						"Robot\\ParticleEffects\\FireCounter.xml", 
						"Robot\\ParticleEffects\\CounterFlame.xml", 
						"Robot\\ParticleEffects\\CounterExhaust.xml")
		{
		}
		public override IBullet CreateBullet()
		{
			Countermeasure b = new Countermeasure(this, 
													Donkey,
													ShootTemplate,
													FireTemplate,
													SmokeTemplate,
													FlameColor);
			BulletManager.InitBullet(b);
			OnWeaponFired();
			return b;
		}
		public override IBullet CreateTopBullet()
		{
			Countermeasure b = new Countermeasure(this, 
												Donkey, 
												null, null, null, 
												FlameColor);
			BulletManager.InitTopBullet(b);
			return b;
		}
	}
}
