/*
 * Creates and updates missile bullets for SimpleMissileManager. The constructor loads one sound
 * and three particle templates from paths that default to missile assets and that subclasses can
 * replace. CreateBullet builds a Missile with those templates and announces it through
 * OnWeaponFired, which plays the sound and raises WeaponFired. Update runs the base update and
 * then ticks each missile's particle timer.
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
using System;
using ParticleBuddy;
using GameTimer;

namespace RoboJetsLib
{
	#region Missiles
	public class MissileManager : SimpleMissileManager
	{
		#region Events
		public delegate void EventHandler();
		/// <summary>
		/// A parameterless event raised each time CreateBullet makes a bullet; CountermeasurePod
		/// hooks SubtractMeter to it.
		/// </summary>
		public event EventHandler WeaponFired;
		#endregion
		#region Vars
		private SoundEffect _sound;
		#endregion
		#region Properties
		protected IGameDonkey Donkey
		{
			get;
			set;
		}
		protected EmitterTemplate ShootTemplate
		{
			get;
			set;
		}
		protected EmitterTemplate FireTemplate
		{
			get;
			set;
		}
		protected EmitterTemplate SmokeTemplate
		{
			get;
			set;
		}
		public Color FlameColor
		{
			get;
			set;
		}
		#endregion
		#region Methods
		public MissileManager(IGameDonkey donkey, Color flameColor,
								string sound = @"soundfx\fireMissile.wav", 
								string fireEmitter = "Robot\\ParticleEffects\\FireMissile.xml",
								string flameEmitter = "Robot\\ParticleEffects\\MissileFlame.xml",
								string smokeEmitter = "Robot\\ParticleEffects\\MissileExhaust.xml")
		{
			Donkey = donkey;
			// OnWeaponFired plays this sound only when it is not null.
			_sound = donkey.LoadSound(new Filename(sound));

			Filename fileName = new Filename(fireEmitter);
			// Each template reads its XML file first and then loads its content with the renderer.
			ShootTemplate = new EmitterTemplate(fileName);
			ShootTemplate.ReadXmlFile();
			ShootTemplate.LoadContent(donkey.Renderer);

			fileName = new Filename(flameEmitter);
			FireTemplate = new EmitterTemplate(fileName);
			FireTemplate.ReadXmlFile();
			FireTemplate.LoadContent(donkey.Renderer);

			fileName = new Filename(smokeEmitter);
			SmokeTemplate = new EmitterTemplate(fileName);
			SmokeTemplate.ReadXmlFile();
			SmokeTemplate.LoadContent(donkey.Renderer);

			FlameColor = flameColor;
		}

		public override IBullet CreateBullet()
		{
			Missile b = new Missile(this,
										Donkey,
										ShootTemplate, 
										FireTemplate,
										SmokeTemplate,
										FlameColor);
			BulletManager.InitBullet(b);
			// Raised after InitBullet, so listeners run once the bullet is initialised.
			OnWeaponFired();
			return b;
		}
		protected void OnWeaponFired()
		{
			if (null != _sound)
			{
				_sound.Play();
			}
			if (null != WeaponFired)
			{
				WeaponFired();
			}
		}
		public override IBullet CreateTopBullet()
		{
			Missile b = new Missile(this, 
										Donkey, 
										null, null, null, 
										FlameColor);
			// Top bullets get no particle templates and do not raise WeaponFired.
			BulletManager.InitTopBullet(b);
			return b;
		}
		public override void Update(GameClock curTime)
		{
			base.Update(curTime);
			// Expects every bullet to be a Missile, which both create methods here produce.
			foreach (SimpleBullet bullet in Bullets)
			{
				Missile missile = bullet as Missile;
				missile.Update(curTime);
			}
		}
		#endregion
	}
	#endregion
}
