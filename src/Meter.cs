/*
 * Tracks a level between 0 and 1, and the Level setter clamps every write to that range. Fire
 * lowers the level by FireRate, and Update raises it by RechargeRate times the clock's TimeDelta.
 * A new meter starts full.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using GameTimer;
using RandomExtensions;

namespace RoboJetsLib
{
    public class Meter
    {
        #region Properties
        #region Fields

        static int numMeters;

        // the activation level [0:1]
        float _level;

        #endregion

        public float Level
        {
            get { return _level; }
            set { _level = Math.Max( 0f, Math.Min( 1f, value ) ); }
        }

        public float FireRate { get; set; }
        public float RechargeRate { get; set; }
        #endregion
        #region Constructors
        public Meter(float fireRate, float rechargeRate)
        {
            ++numMeters;

            FireRate = fireRate;
            RechargeRate = rechargeRate;

            Reset();
        }
        #endregion
        #region Methods
        public void Reset()
        {
            _level = 1;
        }

        public void Update(GameClock timer)
        {
            float newValue = Level + timer.TimeDelta * RechargeRate;
            Level = Math.Min(newValue, 1);
        }

        public void Fire()
        {
            // With FireRate 0.15, a full meter reads 0.85 after one shot. It is clamped to 0 on
            // the seventh shot, where 1 - 7 × 0.15 would give -0.05.
            float newValue = Level - FireRate;
            Level = Math.Max(newValue, 0);
        }

        #endregion
    }
}
