/*
 * Extends the XNA game engine for the robot jet game. It loads explosion and death assets, keeps
 * players within range of each other after each collision pass, and turns bullet removals and
 * robot deaths into explosions. LoadPlayer wires each player's missile and countermeasure managers
 * and Exploded event to the explosion handlers. These add to the shared Explosions list, shake the
 * camera and add hit pause on the HitPauseClock that Start installs. UpdateStuff updates and
 * prunes that list, and Render draws it between particles and character trails.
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
using System.Collections.Generic;
using ParticleBuddy;
using GameTimer;
using RandomExtensions;
using Vector2Extensions;

namespace RoboJetsLib
{
	public class RoboJetsXnaDonkey : XnaDonkey
	{
		#region Properties
		public Texture2D ExplosionTex
		{
			get ;
			set ;
		}
		private XNABasicPrimitive Prim
		{
			get;
			set;
		}
		private SoundEffect MissileExplosion
		{
			get;
			set;
		}
		private SoundEffect CountermeasureExplosion
		{
			get;
			set;
		}
		private Vector2 m_CenterPoint;
		public Vector2 CenterPoint
		{
			get
			{
				return m_CenterPoint;
			}
		}
		/// <summary>
		/// Every entry is played when a player explodes; duplicated files, such as the two
		/// DeathCalf entries, play that effect twice.
		/// </summary>
		private List<EmitterTemplate> DeathParticles = new List<EmitterTemplate>();
		/// <summary>
		/// Shared with each RoboJetsPlayerQueue and filled by the explosion handlers; entries are
		/// removed once their Used flag is false.
		/// </summary>
		public List<IBaseEntity> Explosions;
		public float GetRank()
		{
			return 0.5f;
		}
		#endregion
		public RoboJetsXnaDonkey(XNARenderer rRenderer, Game game)
			: base(rRenderer, game)
		{
			// BulletMLLib reads its difficulty through this delegate, which always returns 0.5.
			BulletMLLib.GameManager.GameDifficulty = GetRank;
			m_CenterPoint = Vector2.Zero;
			Explosions = new List<IBaseEntity>();
		}
		#region Content
		public override void LoadContent()
		{
			base.LoadContent();
			XNARenderer rRenderer = Renderer as XNARenderer;
			Prim = new XNABasicPrimitive(rRenderer.Graphics, rRenderer.SpriteBatch);
			ExplosionTex = Renderer.Content.Load<Texture2D>("Sprites\\Explosion");
			DeathParticles.Add(new EmitterTemplate(new Filename("Robot\\ParticleEffects\\DeathSplosion.xml")));
			DeathParticles.Add(new EmitterTemplate(new Filename("Robot\\ParticleEffects\\DeathCalf.xml")));
			DeathParticles.Add(new EmitterTemplate(new Filename("Robot\\ParticleEffects\\DeathCalf.xml")));
			DeathParticles.Add(new EmitterTemplate(new Filename("Robot\\ParticleEffects\\DeathCrotch.xml")));
			DeathParticles.Add(new EmitterTemplate(new Filename("Robot\\ParticleEffects\\DeathForearm.xml")));
			DeathParticles.Add(new EmitterTemplate(new Filename("Robot\\ParticleEffects\\DeathForearm.xml")));
			DeathParticles.Add(new EmitterTemplate(new Filename("Robot\\ParticleEffects\\DeathHead.xml")));
			DeathParticles.Add(new EmitterTemplate(new Filename("Robot\\ParticleEffects\\DeathShoulder.xml")));
			DeathParticles.Add(new EmitterTemplate(new Filename("Robot\\ParticleEffects\\DeathShoulder.xml")));
			DeathParticles.Add(new EmitterTemplate(new Filename("Robot\\ParticleEffects\\DeathThigh.xml")));
			DeathParticles.Add(new EmitterTemplate(new Filename("Robot\\ParticleEffects\\DeathThigh.xml")));
			DeathParticles.Add(new EmitterTemplate(new Filename("Robot\\ParticleEffects\\DeathTorso.xml")));
			DeathParticles.Add(new EmitterTemplate(new Filename("Robot\\ParticleEffects\\DeathWeapon.xml")));
			// Each template reads its XML and then loads its content with the renderer.
			foreach (EmitterTemplate e in DeathParticles)
			{
				e.ReadXmlFile();
				e.LoadContent(rRenderer);
			}
			MissileExplosion = LoadSound(new Filename(@"soundfx\missileExplosion.wav"));
			CountermeasureExplosion = LoadSound(new Filename(@"soundfx\countermeasureExplosion.wav"));
		}
		#endregion
		#region GameLoop
		public override void Start()
		{
			// The explosion handlers cast CharacterClock to HitPauseClock, so it is replaced here
			// before the base start runs.
			CharacterClock = new HitPauseClock();
			base.Start();
		}
		public override PlayerQueue CreatePlayerQueue(Color myColor, int iQueueID)
		{
			// Each player queue gets the shared Explosions list.
			return new RoboJetsPlayerQueue(myColor, iQueueID, Explosions);
		}
		protected override void CollisionDetection()
		{
			base.CollisionDetection();
			// Rubber banding runs after every base collision pass.
			RubberBand();
		}
		#endregion
		#region Updates
		/// <summary>
		/// Computes the players' mean position. Any player more than 3000 units from it is moved
		/// toward the centre by 5% of the excess, and every other player is moved the same amount
		/// the opposite way: at distance 3400 the pull is (3400 - 3000) × 0.05 = 20. The centre is
		/// not recomputed inside the loop.
		/// </summary>
		public void RubberBand()
		{
			Vector2 oldCenter = m_CenterPoint;
			m_CenterPoint = Vector2.Zero;
			for (int i = 0; i < Players.Count; ++i)
			{
				m_CenterPoint += Players[i].Character.Position;
			}
			// Needs at least one player, because the player count is the divisor.
			m_CenterPoint /= Players.Count;
			// Old minus new, so this points against the centre's movement during this pass.
			CenterVelocity = oldCenter - m_CenterPoint;
			for (int i = 0; i < Players.Count; ++i)
			{
				float pullStrength = 0.05f;
				Vector2 dirToCenter = m_CenterPoint - Players[i].Character.Position;
				float distance = dirToCenter.Length();
				if (distance > 3000f)
				{
					float distToPull = (distance - 3000f) * pullStrength;
					dirToCenter.Normalize();
					Players[i].Character.Position += distToPull * dirToCenter;
					for (int j = 0; j < Players.Count; ++j)
					{
						if (j != i)
						{
							Players[j].Character.Position = Players[j].Character.Position + (distToPull * -1 * dirToCenter);
						}
					}
				}
			}
		}
		public virtual void AddMissileExplosion(object sender, PositionEventArgs eventArgs)
		{
			// The size is random between 300 and 500, and the explosion is shifted from the
			// removed bullet's position by up to that size on each axis.
			float size = g_Random.NextFloat(300f, 500f);
			Vector2 pos = eventArgs.Position + g_Random.NextVector2(-size, size, -size, size);
			Explosion exp = new Explosion(pos, size, 0.6f);
			Explosions.Add(exp);
			Renderer.Camera.AddCameraShake(0.3f, 3f);
			HitPauseClock hitPauseClock = CharacterClock as HitPauseClock;
			hitPauseClock.AddHitPause(0.02f);
			if (null != MissileExplosion)
			{
				MissileExplosion.Play();
			}
		}
		public virtual void AddCountermeasureExplosion(object sender, PositionEventArgs eventArgs)
		{
			// Same steps as the missile case, with a smaller size range of 150 to 250, a milder
			// shake and half the hit pause.
			float size = g_Random.NextFloat(150, 250f);
			Vector2 pos = eventArgs.Position + g_Random.NextVector2(-size, size, -size, size);
			Explosion exp = new Explosion(pos, size, 0.4f);
			Explosions.Add(exp);
			Renderer.Camera.AddCameraShake(0.2f, 0.5f);
			HitPauseClock hitPauseClock = CharacterClock as HitPauseClock;
			hitPauseClock.AddHitPause(0.01f);

			if (null != CountermeasureExplosion)
			{
				CountermeasureExplosion.Play();
			}
		}
		public virtual void AddPlayerExplosion(object sender, RobotEventArgs eventArgs)
		{
			// Centred on the player with no offset, and uses the largest shake and hit pause.
			// Every death effect inherits 70% of the player's velocity, and only the first one,
			// DeathSplosion, takes the player's colour.
			float size = g_Random.NextFloat(600, 800f);
			Explosion exp = new Explosion(eventArgs.Player.Position, size, 0.4f);
			Explosions.Add(exp);
			Renderer.Camera.AddCameraShake(1f, 3f);
			HitPauseClock hitPauseClock = CharacterClock as HitPauseClock;
			hitPauseClock.AddHitPause(0.15f);
			for (int i = 0; i < DeathParticles.Count; ++i)
			{
				ParticleEngine.PlayParticleEffect(DeathParticles[i],
												eventArgs.Player.Velocity * 0.7f,
												eventArgs.Player.Position,
												Vector2.Zero,
												i != 0 ? Color.White : eventArgs.Player.PlayerColor);
			}
		}

		public override PlayerQueue LoadPlayer(Color myColor, Filename strCharacterFile, PlayerIndex eIndex, string strPlayerName, EObjectType playerType)
		{
			PlayerQueue pReturn = base.LoadPlayer(myColor, strCharacterFile, eIndex, strPlayerName, playerType);
			// Requires the loaded character to be a RoboJetsPlayerObject, since its weapons and
			// Exploded event are hooked directly.
			RoboJetsPlayerObject pPlayer = pReturn.Character as RoboJetsPlayerObject;
			pPlayer.Missiles.BulletManager.BulletRemovedEvent += AddMissileExplosion;
			pPlayer.Countermeasures.BulletManager.BulletRemovedEvent += AddCountermeasureExplosion;
			pPlayer.Exploded += AddPlayerExplosion;
			return pReturn;
		}
		protected override void UpdateStuff()
		{
			//Update explosions
			for (int i = 0; i < Explosions.Count; ++i)
			{
				Explosion exp = Explosions[i] as Explosion;
				// Explosions run on CharacterClock, the same clock that the handlers add hit pause
				// to.
				exp.Update(CharacterClock);
			}
			FreeExplosions();
		}
		private void FreeExplosions()
		{
			for (int i = 0; i < Explosions.Count; ++i)
			{
				Explosion exp = Explosions[i] as Explosion;
				if (false == exp.Used)
				{
					// Decrementing i rechecks the slot that the next entry moved into: removing
					// index 2 of 5 moves the old index 3 down to 2.
					Explosions.Remove(Explosions[i]);
					--i;
				}
			}
		}
		protected override void CheckForTimeOver()
		{ 
			// Does nothing, so the base time-over check never runs here.
			return;
		}
		#endregion
		#region Render
		public override void Render()
		{
			// Draw order is level, particle effects, explosions, character trails, then
			// characters.
			Matrix cameraMatrix = GetCameraMatrix();
			RenderLevel(cameraMatrix);
			RenderParticleEffects(cameraMatrix);
			RenderExplosions(cameraMatrix);
			RenderCharacterTrails(cameraMatrix);
			RenderCharacters(cameraMatrix);
		}

		private void RenderExplosions(Matrix cameraMatrix)
		{
			XNARenderer rRenderer = Renderer as XNARenderer;
			Renderer.SpriteBatchBegin(BlendState.AlphaBlend, cameraMatrix);
			for (int i = 0; i < Explosions.Count; ++i)
			{
				Explosion exp = Explosions[i] as Explosion;
				exp.Render(rRenderer.SpriteBatch, ExplosionTex);
				// Each explosion's physics shape is also drawn in half-transparent white over its
				// sprite.
				exp.DrawPhysics(Prim, new Color(1f, 1f, 1f, 0.5f));
			}
			Renderer.SpriteBatchEnd();
		}
		#endregion
	}
}
