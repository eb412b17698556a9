/*
 * Computer-controlled variant of the player. On top of the normal attack input, it fires its
 * missile pod each time a 3-unit countdown runs out and then restarts the countdown. Reset creates
 * that countdown, so Reset must run before Update or GetPlayerAttackInput.
 */
using GameDonkey;
using GameTimer;
using HadoukInput;
using FlockBuddy;
using System.Collections.Generic;

namespace RoboJetsLib
{
    public class RoboJetsAiObject : RoboJetsPlayerObject
    {
        #region Properties
        CountdownTimer ShootTimer { get; set; }
        #endregion
        #region Constructors

        public RoboJetsAiObject(HitPauseClock rClock, int iQueueID, List<IBaseEntity> explosions)
            : base(rClock, iQueueID, explosions)
        { }
        #endregion  
        #region Methods

        public override void Reset()
        {
            base.Reset();
            ShootTimer = new CountdownTimer();
            ShootTimer.Start(3);
        }

        public override void Update(bool bUpdateGravity)
        {
            base.Update(bUpdateGravity);
            // The countdown advances on CharacterClock, the same clock that drives this
            // character's meters and weapons.
            ShootTimer.Update(CharacterClock);
        }

        public override void GetPlayerAttackInput(InputWrapper rController, List<PlayerQueue> listBadGuys)
        {
            base.GetPlayerAttackInput(rController, listBadGuys);
            if (ShootTimer.RemainingTime() <= 0)
            {
                Missiles.FireWeapon();
                ShootTimer.Start(3);
            }
        }

        #endregion
    }
}
