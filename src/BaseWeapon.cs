/*
 * Provides the shared firing logic for a robot's weapons. Each frame Update advances the reload
 * timer, pins the manager's top bullets to the weapon bone and updates the bullet manager, while
 * UpdateInput fires once the reload countdown has run out and the trigger keystroke is seen.
 * FireWeapon sets up the bullet manager from the bone, the owner and the meter, shoots the
 * BulletML script and restarts the reload. Draw, DrawDebug and CheckCollisions all walk the same
 * manager's bullet list.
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
using Microsoft.Xna.Framework.Graphics;
using BasicPrimitiveBuddy;
using RenderBuddy;
using StateMachineBuddy;
using XmlBuddy;
using ParticleBuddy;
using GameTimer;

namespace RoboJetsLib
{
	#region Weapons
	public abstract class BaseWeapon
	{
		#region Properties
		protected CountdownTimer ReloadTimer
		{
			get;
			set;
		}
		protected float ReloadTime
		{
			get;
			set;
		}
		protected Meter ReloadMeter
		{
			get;
			set;
		}
		protected HadoukInput.EKeystroke Trigger
		{
			get;
			set;
		}
		protected bool TriggerOnKeyHeld
		{
			get;
			set;
		}
		protected AnimationLib.Bone WeaponBone
		{
			get;
			set;
		}
		protected BulletPattern Script
		{
			get;
			set;
		}
		public ISimpleBulletManager BulletManager
		{
			get;
			private set;
		}
		protected BulletSprite Sprite
		{
			get;
			set;
		}
		protected Color BulletColor
		{
			get;
			set;
		}
		protected BaseObject Owner
		{
			get;
			private set;
		}
		protected IStateContainer States
		{
			get;
			private set;
		}
		#endregion

		protected BaseWeapon(IStateContainer states,
							BaseObject owner, AnimationLib.Bone rootBone,
							Meter meter,
							ISimpleBulletManager bulletManager,
							IGameDonkey rEngine,
							float reloadTime,
							HadoukInput.EKeystroke trigger,
							bool triggerOnHeld,
							string boneName,
							Filename bulletFile,
							Filename bulletTexture,
							Color color)
		{
			ReloadTimer = new CountdownTimer();
			ReloadTime = reloadTime;
			Trigger = trigger;
			ReloadMeter = meter;
			TriggerOnKeyHeld = triggerOnHeld;
			BulletManager = bulletManager;
			BulletColor = color;
			Owner = owner;
			States = states;

			// Update and FireWeapon check this bone for null and skip the work that needs it.
			WeaponBone = rootBone.GetBone(boneName);

			// Script and Sprite are loaded only with an XNARenderer; with any other renderer both
			// stay null.
			if (rEngine.Renderer is XNARenderer)
			{
				Script = new BulletPattern();
				Script.ParseXML(bulletFile.File);
				Texture2D bulletTex = rEngine.Renderer.Content.Load<Texture2D>(bulletTexture.GetRelPathFileNoExt());
				Sprite = new BulletSprite(bulletTex);
			}
		}

		public void Reset()
		{
			ReloadTimer.Start();
		}
		public virtual void Update(GameClock timer)
		{
			ReloadTimer.Update(timer);
			if (null != WeaponBone)
			{
				// Keeps the manager's top bullets at the bone's anchor each frame, before the
				// manager itself updates.
				BulletManager.UpdateTopBulletPositions(WeaponBone.AnchorPosition);
			}
			BulletManager.Update(timer);
		}
		public void UpdateInput(HadoukInput.ControllerWrapper controller)
		{
			// Firing is allowed only once the reload countdown reaches zero; TriggerOnKeyHeld
			// chooses between a held check and a single keystroke check.
			if (0f >= ReloadTimer.RemainingTime())
			{
				bool bTrigger;
				if (TriggerOnKeyHeld)
				{
					bTrigger = controller.CheckKeystrokeHeld(Trigger);
				}
				else
				{
					bTrigger = controller.CheckKeystroke(Trigger);
				}
				if (bTrigger)
				{
					FireWeapon();
				}
			}
		}
		public virtual void FireWeapon()
		{
			if (null == WeaponBone)
			{
				return;
			}
			// The bullet tier follows the meter level at the moment of the shot.
			BulletManager.Tier(ReloadMeter.Level);
			BulletManager.StartPosition = WeaponBone.AnchorPosition;

			BulletManager.StartHeading = WeaponBone.TrueRotation();
			// Bullets inherit the owner's velocity.
			BulletManager.InitialVelocity = Owner.Velocity;
			BulletManager.Shoot(Script);
			// The reload grows as the meter drains: with ReloadTime 0.5, a level of 1 gives 0.5
			// and a level of 0 gives 0.5 + 6 × 0.5 = 3.5. A ReloadTime of 0 always gives 0.
			ReloadTimer.Start(ReloadTime + (6 * ReloadTime * (1f - ReloadMeter.Level)));
			States.SendStateMessage((int)WeaponMessage.Shoot);
		}
		public virtual void Draw(SpriteBatch spriteBatch)
		{
			for (int i = 0; i < BulletManager.Bullets.Count; ++i)
			{
				BulletManager.Bullets[i].Render(spriteBatch, Sprite, BulletColor);
			}
		}
		public virtual void DrawDebug(IBasicPrimitive prim)
		{
			for (int i = 0; i < BulletManager.Bullets.Count; ++i)
			{
				BulletManager.Bullets[i].Render(prim, Color.Red);
			}
		}
		public void SubtractMeter()
		{
			ReloadMeter.Fire();
		}
		public void CheckCollisions(ISimpleBulletManager enemyBullets)
		{
			for (int i = 0; i < BulletManager.Bullets.Count; ++i)
			{
				// Only live bullets on both sides are tested; on the first hit both bullets are
				// killed and the break moves on to this weapon's next bullet, so one bullet
				// cancels at most one enemy bullet per call.
				if (BulletManager.Bullets[i].Used ==false)
				{
					continue;
				}
				for (int j = 0; j < enemyBullets.Bullets.Count; ++j)
				{
					if (enemyBullets.Bullets[j].Used == false)
					{
						continue;
					}
					if (CollisionBuddy.CollisionCheck.CircleCircleCollision(BulletManager.Bullets[i].Physics,
															enemyBullets.Bullets[j].Physics))
					{
						BulletManager.Bullets[i].KillBullet();
						enemyBullets.Bullets[j].KillBullet();
						break;
					}
				}
			}
		}
	}
	#endregion
}
