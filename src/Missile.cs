/*
 * Wraps a steered missile bullet in particle effects. Init starts a pause timer and plays the
 * launch effect, and the manager advances that timer through Update. Once the timer expires,
 * PostUpdate creates the flame and smoke emitters and from then on keeps them trailing the missile
 * each frame. KillBullet stops both emitters before the base kill.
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
	#region Missiles
	public class Missile : SimpleMissile
	{
		#region Vars
		/// <summary>
		/// Counts down PauseTime from Init; until it reaches zero no flame or smoke emitter is
		/// created.
		/// </summary>
		private CountdownTimer _particleTimer = new CountdownTimer();
		#endregion
		#region Properties
		private Emitter Flames
		{
			get;
			set;
		}
		private Emitter Smoke
		{
			get;
			set;
		}
		private IGameDonkey Engine
		{
			get;
			set;
		}
		private EmitterTemplate ShootTemplate
		{
			get;
			set;
		}
		private EmitterTemplate FireTemplate
		{
			get;
			set;
		}
		private EmitterTemplate SmokeTemplate
		{
			get;
			set;
		}
		public virtual float PauseTime
		{
			get
			{
				return 0.5f;
			}
		}
		public virtual float SmokeOffset
		{
			get
			{
				return 0.2f;
			}
		}
		public Color FlameColor
		{
			get;
			set;
		}
		#endregion
		#region Methods
		public Missile(SimpleMissileManager myBulletManager,
							IGameDonkey rEngine,
							EmitterTemplate shootTemplate,
							EmitterTemplate fireTemplate,
							EmitterTemplate smokeTemplate,
							Color flameColor)
			: base(myBulletManager)
		{
			Engine = rEngine;
			ShootTemplate = shootTemplate;
			FireTemplate = fireTemplate;
			SmokeTemplate = smokeTemplate;
			FlameColor = flameColor;
		}
		public override void Init(Vector2 pos,
									float radius,
									Vector2 dir,
									float speed,
									float bulletmlScale,
									Vector2 initialVelocity)
		{
			base.Init(pos, radius, dir, speed, bulletmlScale, initialVelocity);

			_particleTimer.Start(PauseTime);

			if (null != ShootTemplate)
			{
				// The launch effect's velocity is the inherited velocity scaled by 50.
				Engine.ParticleEngine.PlayParticleEffect(ShootTemplate,
															initialVelocity * 50,
															Position,
															Vector2.Zero,
															Color.White,
															false);
			}
		}

		/// <summary>
		/// Not an override: MissileManager.Update calls it for each bullet so the particle timer
		/// advances.
		/// </summary>
		public void Update(GameClock time)
		{
			_particleTimer.Update(time);
		}
		public override void PostUpdate()
		{
			base.PostUpdate();

			// Update stuff
			if (null != Flames)
			{
				Flames.Velocity = Velocity * -1;
				Flames.Position = Position + Flames.Velocity * 0.05f;
			}
			else if (0 >= _particleTimer.RemainingTime())
			{
				// Templates are null for top bullets, so those never get flames or smoke.
				if (null != FireTemplate)
				{
					Flames = Engine.ParticleEngine.PlayParticleEffect(FireTemplate,
																	Velocity * -1,
																	Position,
																	Vector2.Zero,
																	FlameColor,
																	false);
				}
			}
			if (null != Smoke)
			{
				Smoke.Velocity = Velocity * -1;
				Smoke.Position = Position + Smoke.Velocity * SmokeOffset;
			}
			else if (0 >= _particleTimer.RemainingTime())
			{
				if (null != SmokeTemplate)
				{
					Smoke = Engine.ParticleEngine.PlayParticleEffect(SmokeTemplate,
																	Vector2.Zero,
																	Position,
																	Vector2.Zero,
																	Color.White,
																	false);
				}
			}
		}
		/// <summary>
		/// Adds the boid's neighbour and vector drawing on top of the base debug rendering.
		/// </summary>
		public override void Render(IBasicPrimitive prim, Color color)
		{
			base.Render(prim, color);
			MyBoid.DrawNeigbors(prim);
			MyBoid.DrawVectors(prim);
		}
		public override void KillBullet()
		{
			// Stops each trailing emitter's timer before the base kill.
			if (null != Flames)
			{
				Flames.EmitterTimer.Stop();
			}
			if (null != Smoke)
			{
				Smoke.EmitterTimer.Stop();
			}
			base.KillBullet();
		}
		#endregion
	}

	#endregion
}
