// Stand-in for the BulletCircus library: bullet managers that fire BulletML patterns, move their
// bullets, steer missiles by boids, end bullets after a lifetime and report the ones removed.
using System;
using System.Collections.Generic;
using BasicPrimitiveBuddy;
using BulletMLLib;
using CellSpacePartitionLib;
using CollisionBuddy;
using FlockBuddy;
using GameTimer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Vector2Extensions;

namespace BulletCircus
{
    public class PositionEventArgs : EventArgs
    {
        public Vector2 Position { get; private set; }

        public PositionEventArgs(Vector2 position)
        {
            Position = position;
        }
    }

    public class BulletSprite
    {
        public Texture2D Texture { get; private set; }

        public BulletSprite(Texture2D texture)
        {
            Texture = texture;
        }
    }

    public interface IBullet
    {
        void Init(Vector2 pos, float radius, Vector2 dir, float speed, float bulletmlScale, Vector2 initialVelocity);
    }

    public class SimpleBullet : IBullet, IMover
    {
        public int ID { get; private set; }
        public Vector2 Position { get; set; }
        public Vector2 Velocity { get; set; }
        public Circle Physics { get; private set; }
        public bool Used { get; set; }
        public float Age { get; set; }

        public Vector2 Heading
        {
            get { return (Velocity == Vector2.Zero) ? Vector2.UnitX : Vector2.Normalize(Velocity); }
        }

        public float Speed
        {
            get { return Velocity.Length(); }
        }

        public float BoundingRadius
        {
            get { return Physics.Radius; }
        }

        public SimpleBullet()
        {
            ID = new RoundRobinID().ID;
        }

        public virtual void Init(Vector2 pos, float radius, Vector2 dir, float speed, float bulletmlScale, Vector2 initialVelocity)
        {
            Position = pos;
            Physics = new Circle(pos, radius);
            Velocity = dir * speed * bulletmlScale + initialVelocity;
            Age = 0f;
            Used = true;
        }

        public virtual void Move(float fTimeDelta)
        {
            Position += Velocity * fTimeDelta;
            Physics.Pos = Position;
        }

        public virtual void PostUpdate()
        {
        }

        public virtual void KillBullet()
        {
            Used = false;
        }

        public void Render(SpriteBatch spriteBatch, BulletSprite sprite, Color color)
        {
            Texture2D tex = sprite.Texture;
            spriteBatch.Draw(tex, Position, null, color, Heading.Angle(),
                             new Vector2(tex.Width, tex.Height) / 2f, 2f * BoundingRadius / tex.Width, SpriteEffects.None, 0f);
        }

        public virtual void Render(IBasicPrimitive prim, Color color)
        {
            prim.Circle(Position, BoundingRadius, color);
        }
    }

    public class SimpleMissile : SimpleBullet
    {
        private readonly SimpleMissileManager m_Manager;

        public Boid MyBoid { get; private set; }

        public SimpleMissile(SimpleMissileManager myBulletManager)
        {
            m_Manager = myBulletManager;
        }

        public override void Init(Vector2 pos, float radius, Vector2 dir, float speed, float bulletmlScale, Vector2 initialVelocity)
        {
            base.Init(pos, radius, dir, speed, bulletmlScale, initialVelocity);
            MyBoid = m_Manager.BoidTemplate.Clone();
            MyBoid.MaxSpeed = Speed;
        }

        public override void Move(float fTimeDelta)
        {
            Velocity = MyBoid.Update(this, fTimeDelta, m_Manager.Bullets, m_Manager.Targets, m_Manager.Enemies, m_Manager.Obstacles);
            base.Move(fTimeDelta);
        }
    }

    public interface ISimpleBulletManager
    {
        event EventHandler<PositionEventArgs> BulletRemovedEvent;
        List<SimpleBullet> Bullets { get; }
        Vector2 StartPosition { get; set; }
        float StartHeading { get; set; }
        Vector2 InitialVelocity { get; set; }
        void Tier(float fLevel);
        void Shoot(BulletPattern pattern);
        void UpdateTopBulletPositions(Vector2 position);
        void Update(GameClock rClock);
    }

    public class SimpleBulletManager : ISimpleBulletManager
    {
        /// <summary>
        /// Seconds a bullet flies before it ends.
        /// </summary>
        public const float BulletLifetime = 5f;

        public event EventHandler<PositionEventArgs> BulletRemovedEvent;

        public List<SimpleBullet> Bullets { get; private set; }
        public List<SimpleBullet> TopBullets { get; private set; }
        public Vector2 StartPosition { get; set; }

        /// <summary>
        /// The direction the patterns fire along, in radians.
        /// </summary>
        public float StartHeading { get; set; }
        public Vector2 InitialVelocity { get; set; }
        public float Scale { get; set; }
        public float BulletRadius { get; set; }

        protected SimpleBulletManager BulletManager
        {
            get { return this; }
        }

        /// <summary>
        /// getPlayerPosition is for aimed fire, which the BulletML subset does not have.
        /// </summary>
        public SimpleBulletManager(Func<Vector2> getPlayerPosition)
        {
            Bullets = new List<SimpleBullet>();
            TopBullets = new List<SimpleBullet>();
            Scale = 1f;
            BulletRadius = 10f;
        }

        public void InitBullet(IBullet bullet)
        {
            Bullets.Add((SimpleBullet)bullet);
        }

        public void InitTopBullet(IBullet bullet)
        {
            TopBullets.Add((SimpleBullet)bullet);
        }

        public virtual IBullet CreateBullet()
        {
            SimpleBullet bullet = new SimpleBullet();
            InitBullet(bullet);
            return bullet;
        }

        public virtual IBullet CreateTopBullet()
        {
            SimpleBullet bullet = new SimpleBullet();
            InitTopBullet(bullet);
            return bullet;
        }

        /// <summary>
        /// The stand-in fires every pattern at one tier.
        /// </summary>
        public void Tier(float fLevel)
        {
        }

        /// <summary>
        /// A top bullet runs the pattern at StartPosition and fires each of its bullets at once.
        /// </summary>
        public void Shoot(BulletPattern pattern)
        {
            Vector2 heading = new Vector2((float)Math.Cos(StartHeading), (float)Math.Sin(StartHeading));
            CreateTopBullet().Init(StartPosition, 0f, heading, 0f, Scale, InitialVelocity);
            foreach (BulletPattern.Fire fire in pattern.Fires)
            {
                // Every fire direction is added to StartHeading, whatever its BulletML type. In
                // BulletML, a direction with no type is aimed at the player.
                float fAngle = StartHeading + MathHelper.ToRadians(fire.Direction);
                CreateBullet().Init(StartPosition, BulletRadius, new Vector2((float)Math.Cos(fAngle), (float)Math.Sin(fAngle)), fire.Speed, Scale, InitialVelocity);
            }
        }

        public void UpdateTopBulletPositions(Vector2 position)
        {
            foreach (SimpleBullet top in TopBullets)
            {
                top.Position = position;
            }
        }

        public virtual void Update(GameClock rClock)
        {
            // The subset's patterns have fired everything by now, so their top bullets are done.
            TopBullets.Clear();
            foreach (SimpleBullet bullet in Bullets)
            {
                if (!bullet.Used)
                {
                    continue;
                }
                bullet.Age += rClock.TimeDelta;
                if (bullet.Age >= BulletLifetime)
                {
                    bullet.KillBullet();
                    continue;
                }
                bullet.Move(rClock.TimeDelta);
                bullet.PostUpdate();
            }
            for (int i = Bullets.Count - 1; i >= 0; i--)
            {
                SimpleBullet bullet = Bullets[i];
                if (!bullet.Used)
                {
                    Bullets.RemoveAt(i);
                    if (null != BulletRemovedEvent)
                    {
                        BulletRemovedEvent(this, new PositionEventArgs(bullet.Position));
                    }
                }
            }
        }
    }

    public class SimpleMissileManager : SimpleBulletManager
    {
        public List<IMover> Targets { get; set; }
        public List<IMover> Enemies { get; set; }
        public List<IBaseEntity> Obstacles { get; set; }
        public Boid BoidTemplate { get; private set; }

        public SimpleMissileManager()
            : base(null)
        {
            BoidTemplate = new Boid();
        }
    }
}
