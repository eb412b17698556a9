/*
 * A character that switches between a robot form and a jet form and carries three weapons: a gun,
 * a missile pod and a countermeasure pod. ParseXmlData builds the weapons once base parsing is
 * done, so Update and the collision checks need it to have run first. Each frame, Update derives
 * Speed and Heading from Velocity and advances both meters and all weapons. GetPlayerInput hands
 * the weapons fresh target lists gathered from living opponents. Bullet hits are checked in both
 * directions between two characters, and the shared Explosions list clears this character's
 * bullets that touch a blast.
 */
using System;
using System.Collections.Generic;
using AnimationLib;
using GameDonkey;
using GameTimer;
using HadoukInput;
using RenderBuddy;
using Microsoft.Xna.Framework;
using FlockBuddy;
using CellSpacePartitionLib;
using CollisionBuddy;
using Vector2Extensions;
using MatrixExtensions;
using BasicPrimitiveBuddy;
using BulletCircus;
using StateMachineBuddy;


namespace RoboJetsLib
{
    public class RoboJetsPlayerObject : PlayerObject, IMover
    {
        #region Properties
        /// <summary>
        /// Jet-mode turn rate is 3π/2 radians per unit of TimeDelta, which at a TimeDelta of 1/60
        /// is about 0.0785 per frame.
        /// </summary>
        const float FlyingRotationSpeed = MathHelper.PiOver2 * 3;
        const float _gunFireRate = .15f, _gunRechargeRate = 0.45f;
        /// <summary>
        /// A missile FireRate of 1 empties a full meter in one shot, and at 0.3 per unit of
        /// TimeDelta the meter takes about 3.3 units to refill.
        /// </summary>
        const float _missileFireRate = 1, _missileRechargeRate = .3f;
        RoundRobinID _id;
        float _animationRotation;
        bool _animationFlip;
        Vector2 _heading;

        public event EventHandler<RobotEventArgs> Exploded;
        public int ID { get { return _id.ID; } }
        private Vector2 RightThumbstickDirection { get; set; }
        /// <summary>
        /// Machine 0 is the robot form and machine 1 is the jet form, as numbered in
        /// ERoboJetStateMachines.
        /// </summary>
        public bool IsJetMode { get { return States.CurrentStateMachine > 0; } }
        public Gun Guns { get; private set; }
        public MissilePod Missiles { get; private set; }
        public CountermeasurePod Countermeasures { get; private set; }
        public Meter GunMeter { get; private set; }
        /// <summary>
        /// ParseXmlData gives this one meter to both the missile pod and the countermeasure pod, so
        /// firing either one drains the same level.
        /// </summary>
        public Meter MissilesMeter { get; private set; }
        private List<IBaseEntity> Explosions { get; set; }

        public Vector2 Heading { get { return _heading; } }
        public float Speed {get; set;}

        public float BoundingRadius { get { return Height * .5f; } }
        public override Vector2 Position {
            get
            {
                return base.Position;
            }
            // The setter saves the previous position before moving, so after each move OldPosition
            // holds where the character was before it.
            set
            {
                OldPosition = base.Position;
                base.Position = value;
            }
        }
        public Vector2 OldPosition { get; private set; }

        #endregion
        #region Constructors
        public RoboJetsPlayerObject(HitPauseClock rClock, int iQueueID, List<IBaseEntity> explosions)
            : base(rClock, iQueueID)
        {
            States = new RoboJetsStateContainer();
            Explosions = explosions;
            GunMeter = new Meter(_gunFireRate, _gunRechargeRate);
            MissilesMeter = new Meter(_missileFireRate, _missileRechargeRate);
        }
        #endregion
        #region Methods
        public override void Reset()
        {
            RightThumbstickDirection = Vector2.UnitX;
            // The weapons are still null on a Reset that comes before ParseXmlData, so each one is
            // checked first.
            if (null != Guns) Guns.Reset();
            if (null != Missiles) Missiles.Reset();
            if (null != Countermeasures) Countermeasures.Reset();
             
            _id = new RoundRobinID();
            _heading = Vector2.UnitX;
            Speed = 0;

            // Setting OldPosition equal to Position means no stale movement is carried across a
            // reset.
            OldPosition = Position;

            // This is last because it may rely on members of this derived class
            base.Reset();
        }

        public override void Update(bool bUpdateGravity)
        {
            base.Update(bUpdateGravity);

            Speed = Velocity.Length();
            // Heading is Velocity scaled to unit length, so a velocity of (3, 4) gives Speed 5 and
            // Heading (0.6, 0.8). At zero speed the last heading is kept.
            if (0 != Speed)
            {
                _heading = Velocity;
                _heading /= Speed;
            }

            GunMeter.Update(CharacterClock);
            MissilesMeter.Update(CharacterClock);

            // Guns, Missiles and Countermeasures are used without null checks, so ParseXmlData
            // must have built them first.
            Guns.Update(CharacterClock);
            Missiles.Update(CharacterClock);

            Countermeasures.Update(CharacterClock);
        }

        public override void UpdateRotation()
        {
            if ((int)EState.Dead == States.CurrentState()) return;
            
            if (IsJetMode)
            {
                // While transforming, the rotation and the animation values stay as they were last
                // set.
                if ((int)ERoboJetBaseState.Transforming == States.CurrentState()) return;
                // With no thumbstick input, the rotation is left as it is.
                if (0 != m_ThumbstickDirection.LengthSquared())
                {
                    Vector2 direction = m_ThumbstickDirection;
                    float rotation = direction.Angle();
                    float delta = CurrentRotation - rotation;
                    // While flipped, delta is forced to 0, so the snap branch below sets the new
                    // angle at once.
                    if (Flip) delta = 0;
                    // If the remaining turn is smaller than one frame's step, the rotation snaps
                    // to the target; otherwise it moves by one step.
                    if(Math.Abs(delta) < (FlyingRotationSpeed * CharacterClock.TimeDelta))
                        CurrentRotation = rotation;
                    else
                    {
                        // Wrapping delta into (-π, π] makes the turn take the short way round.
                        // Turning from 3.0 toward -3.0, delta 6.0 becomes about -0.28, so the
                        // rotation grows past π instead of sweeping back through zero.
                        if (delta > MathHelper.Pi) delta -= MathHelper.TwoPi;
                        else if (delta <= -MathHelper.Pi)
                            delta += MathHelper.TwoPi;
                        if (delta < 0)
                            CurrentRotation += (FlyingRotationSpeed * CharacterClock.TimeDelta);
                        else
                            CurrentRotation -= (FlyingRotationSpeed * CharacterClock.TimeDelta);
                    }
                }
                // Jet mode never keeps Flip set; the rotation alone carries the facing.
                Flip = false;
                // Angles outside (-π/2, π/2] point leftward, so the sprite is drawn flipped and
                // turned a further π. For example, a rotation of 2.5 is drawn at 5.64 with the
                // flip on.
                if (CurrentRotation > MathHelper.PiOver2 || CurrentRotation <= -MathHelper.PiOver2)
                {
                    _animationRotation = CurrentRotation + MathHelper.Pi;
                    _animationFlip = true;
                }
                else
                {
                    _animationRotation = CurrentRotation;
                    _animationFlip = false;
                }
                return;
            }
            // In robot form, the animation uses the rotation and flip exactly as they are.
            _animationRotation = CurrentRotation;
            _animationFlip = Flip;
        }
        public override void UpdateAnimation()
        {
            AnimationContainer.Update(CharacterClock, m_Position, _animationFlip, Scale, _animationRotation, false);
        }

        public override void UpdateInput(InputWrapper rController, InputState rInput)
        {
            if ((int)EState.Dead == States.CurrentState()) return;

            RightThumbstickDirection = rController.Controller.Thumbsticks.RightThumbstick.Direction;
            // The controller gets the facing vector: (1, 0), or (-1, 0) when flipped, turned by
            // CurrentRotation, passed along with Flip.
            Matrix mat = CurrentRotation.Orientation();
            Vector2 vec = mat.Multiply(new Vector2(Flip ? -1 : 1, 0));
            rController.Update(rInput, Flip, vec);
        }

        public override void CheckCollisions(BaseObject rBadGuy)
        {
            RoboJetsPlayerObject badGuy = rBadGuy as RoboJetsPlayerObject;
            if (null == badGuy) return;
            
            // Each IsShotDown call kills at most one bullet, and || stops at the first hit, so
            // this check removes at most one opponent bullet per call.
            if (IsShotDown(badGuy.Guns.BulletManager) || IsShotDown(badGuy.Missiles.BulletManager) || IsShotDown(badGuy.Countermeasures.BulletManager))
                this.SendHitStateMessage();
            
            // This character's missiles can be destroyed by the opponent's gun bullets and
            // countermeasures, and its countermeasures by gun bullets. The same checks then run
            // again with the roles swapped.
            Missiles.CheckCollisions(badGuy.Guns.BulletManager);
            Missiles.CheckCollisions(badGuy.Countermeasures.BulletManager);
            Countermeasures.CheckCollisions(badGuy.Guns.BulletManager);

            if (badGuy.IsShotDown(this.Guns.BulletManager) || badGuy.IsShotDown(this.Missiles.BulletManager) || badGuy.IsShotDown(this.Countermeasures.BulletManager))
                badGuy.SendHitStateMessage();

            badGuy.Missiles.CheckCollisions(this.Guns.BulletManager);
            badGuy.Missiles.CheckCollisions(this.Countermeasures.BulletManager);
            badGuy.Countermeasures.CheckCollisions(this.Guns.BulletManager);
        }

        private bool IsShotDown(ISimpleBulletManager bullets)
        {
            // Only the first bullet found touching this character is killed, and any others are
            // left for later frames.
            for (int ith = 0; ith < bullets.Bullets.Count; ++ith)
            {
                if (this.Physics.CheckCircleCollision(bullets.Bullets[ith].Physics))
                {
                    bullets.Bullets[ith].KillBullet();
                    return true;
                }
            }
            return false;
        }

        public override void CheckWorldCollisions(Rectangle rWorldBoundaries)
        {
            // Each entry must be an Explosion, because the cast result is used without a null
            // check. Only this character's bullets are tested; every character runs the same check
            // for its own bullets.
            for (int ith = 0; ith < Explosions.Count; ++ith)
            {
                Explosion exp = Explosions[ith] as Explosion;
                for (int jth = 0; jth < Missiles.BulletManager.Bullets.Count; ++jth)
                {
                    if (CollisionCheck.CircleCircleCollision(exp.Physics, Missiles.BulletManager.Bullets[jth].Physics))
                    {
                        Missiles.BulletManager.Bullets[jth].KillBullet();
                    }
                }
                for (int jth = 0; jth < Countermeasures.BulletManager.Bullets.Count; ++jth)
                {
                    if(CollisionCheck.CircleCircleCollision(exp.Physics, Countermeasures.BulletManager.Bullets[jth].Physics))
                    {
                        Countermeasures.BulletManager.Bullets[jth].KillBullet();
                    }
                }
                for (int jth = 0; jth < Guns.BulletManager.Bullets.Count; ++jth)
                {
                    if (CollisionCheck.CircleCircleCollision(exp.Physics, Guns.BulletManager.Bullets[jth].Physics))
                    {
                        Guns.BulletManager.Bullets[jth].KillBullet();
                    }
                }
            }
        }

        private void SendHitStateMessage() 
        {
            // Exploded is raised only when the character is not already dead. It is invoked
            // without a null check, so it needs a subscriber. The Hit message is sent in both
            // cases.
            if ((int)EState.Dead != States.CurrentState())
            {
                Exploded(this, new RobotEventArgs(this));
            }
            SendStateMessage((int)(EState.Hit));
        }

        public override void GetPlayerInput(InputWrapper rController, List<PlayerQueue> listBadGuys)
        {
            if ((int)EState.Dead == States.CurrentState()) return;

            // The lists are rebuilt on every call, so they reflect only this frame's opponents and
            // bullets.
            List<IMover> missiles = new List<IMover>();
            List<IMover> countermeasures = new List<IMover>();
            List<IMover> targets = new List<IMover>();

            base.GetPlayerInput(rController, listBadGuys);
            CheckMovementMessages(rController);

            for (int ith = 0; ith < listBadGuys.Count; ++ith)
            {
                // This skips the character itself and any dead opponents; every other entry is
                // cast to RoboJetsPlayerObject and used without a null check.
                if (this.GlobalID != listBadGuys[ith].Character.GlobalID && !listBadGuys[ith].CheckIfDead())
                {
                    RoboJetsPlayerObject bad = listBadGuys[ith].Character as RoboJetsPlayerObject;
                    targets.Add(bad);
                    missiles.AddRange(bad.Missiles.BulletManager.Bullets);
                    countermeasures.AddRange(bad.Countermeasures.BulletManager.Bullets);
                }
            }
            // Opponents become the missiles' targets, and opponents' countermeasures become the
            // missiles' enemies. Opponents' missiles are handed to the countermeasure pod as its
            // Missiles.
            Missiles.BadGuys = targets;
            Missiles.Countermeasures = countermeasures;
            Missiles.Explosions = Explosions;
            
            Countermeasures.Missiles = missiles;
            Countermeasures.Explosions = Explosions;
        }

        public override void GetPlayerAttackInput(InputWrapper rController, List<PlayerQueue> listBadGuys)
        {
            if ((int)EState.Dead == States.CurrentState()) return;
            Guns.UpdateInput(rController.Controller);
            Missiles.UpdateInput(rController.Controller);
            Countermeasures.UpdateInput(rController.Controller);
        }

        private void CheckMovementMessages(InputWrapper rController)
        {
            if ((int)EState.Dead == States.CurrentState()) return;
            // Only the robot form responds to the A keystroke here.
            if (IsJetMode) return;

            if (!Flip)
            {
                // Pressing A toward the facing side sends the ModeState.BankRight message (value
                // 3), but only while horizontal velocity toward that side is under 100.
                if (rController.Controller.CheckKeystroke(EKeystroke.A, Flip, new Vector2(1, 0)))
                    if (100 > Velocity.X)
                        SendStateMessage((int)(ModeState.BankRight));
            }
            else
            {
                if (rController.Controller.CheckKeystroke(EKeystroke.A, Flip, new Vector2(-1, 0)))
                    if (-100 < Velocity.X)
                        SendStateMessage((int)(ModeState.BankRight));
            }
        }

        protected override void StateChanged(object sender, StateChangeEventArgs eventArgs)
        {
            base.StateChanged(sender, eventArgs);
            // The active machine's state is read after the base handler runs. State 3
            // (SwitchToRobotStateMachine) switches to the robot machine, state 4 switches to the
            // jet machine, and any other state is passed to the active container.
            switch ((ModeState)States.Containers[States.CurrentStateMachine].CurrentState())
            {
                case ModeState.BankRight:
                    // RoboJetsStateContainer.StateMachineIndex also resets the sub-machines of the
                    // form being left.
                    States.StateMachineIndex((int)ERoboJetStateMachines.Robot, eventArgs);
                    break;
                case ModeState.BankLeft:
                    States.StateMachineIndex((int)ERoboJetStateMachines.Jet, eventArgs);
                    break;
                default:
                    States.Containers[States.CurrentStateMachine].StateChange(sender, eventArgs);
                    break;
            }
        }

        public override void Render(IRenderer rRenderer)
        {
            XNARenderer rend = rRenderer as XNARenderer;
            // Weapons are drawn only when the renderer is an XNARenderer, and always before
            // base.Render.
            if(null != rend)
            {
                Guns.Draw( rend.SpriteBatch );
                Missiles.Draw( rend.SpriteBatch );
                Countermeasures.Draw( rend.SpriteBatch );
            }
            base.Render(rRenderer);
        }

        public virtual void Render(IBasicPrimitive prim, Color color)
        {
            prim.Circle(Position, BoundingRadius, color);
            // Debug view showing the bounding circle and a line of length BoundingRadius along
            // Heading.
            prim.Line(Position, Position + BoundingRadius * Heading, color);
        }

        /// <summary>
        /// Hitting the ground, the ceiling or either wall produces no response for this character.
        /// </summary>
        protected override void RespondToGroundHit(Hit rGroundHit, IGameDonkey rEngine)
        { }
        protected override void RespondToCeilingHit(Hit rGroundHit, IGameDonkey rEngine)
        { }
        protected override void RespondToLeftWallHit(Hit rGroundHit, IGameDonkey rEngine) 
        { }
        protected override void RespondToRightWallHit(Hit rGroundHit, IGameDonkey rEngine)
        { }
        
        public override bool ParseXmlData(BaseObjectData childNode, IGameDonkey rEngine, int iMessageOffset)
        {
            PlayerObjectData playerData = childNode as PlayerObjectData;
            // Data that is not PlayerObjectData returns false before any weapon is built.
            if (null == playerData) return false;
            
            bool bRet = base.ParseXmlData(childNode, rEngine, iMessageOffset);
            
            // These lines use States.Containers and AnimationContainer.Model, so they come after
            // base.ParseXmlData, and they run even when bRet is false. The indexes are the
            // EContainers values 5, 6 and 7.
            Guns = new Gun(States.Containers[(int)EContainers.Gun], this, AnimationContainer.Model, GunMeter, rEngine, Color.White);
            Missiles = new MissilePod(States.Containers[(int)EContainers.Missile], this, AnimationContainer.Model, MissilesMeter, rEngine, PlayerColor);
            Countermeasures = new CountermeasurePod(States.Containers[(int)EContainers.CounterMeasure], this, AnimationContainer.Model, MissilesMeter, rEngine, PlayerColor);

            return bRet;
        }

        /// <summary>
        /// This explicit IMover member exposes the inherited Velocity to code that holds this
        /// object as an IMover, such as the missile manager's Targets list.
        /// </summary>
        Vector2 IMover.Velocity { get { return Velocity; } }
        #endregion
    }
}
