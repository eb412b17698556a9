// Stand-in for the FlockBuddy flocking library: movers, entities, and a boid that steers by the
// weighted sum of its enabled behaviours, toward its targets, away from enemies and obstacles, and
// apart from its neighbours.
using System.Collections.Generic;
using BasicPrimitiveBuddy;
using GameTimer;
using Microsoft.Xna.Framework;

namespace FlockBuddy
{
    public interface IMover
    {
        int ID { get; }
        Vector2 Position { get; }
        Vector2 Velocity { get; }
        Vector2 Heading { get; }
        float Speed { get; }
        float BoundingRadius { get; }
    }

    public interface IBaseEntity
    {
        Vector2 Position { get; }
        float BoundingRadius { get; }
    }

    public class BaseEntity : IBaseEntity
    {
        private readonly float m_fRadius;

        public Vector2 Position { get; set; }

        public virtual float BoundingRadius
        {
            get { return m_fRadius; }
        }

        public BaseEntity(Vector2 position, float fRadius)
        {
            Position = position;
            m_fRadius = fRadius;
        }

        public virtual void Update(GameClock rClock)
        {
        }

        public virtual void DrawPhysics(IBasicPrimitive prim, Color color)
        {
            prim.Circle(Position, BoundingRadius, color);
        }
    }

    public enum EBehaviorType
    {
        Seek,
        Arrive,
        Radar,
        Evade,
        EvadeThreats,
        ObstacleAvoidance,
        ObstacleSeparation,
        Separation,
        Alignment
    }

    public class Boid
    {
        private float[] m_Weights = new float[9];
        private List<IMover> m_Neighbors = new List<IMover>();
        private Vector2 m_Position, m_Velocity, m_Force;

        public float QueryRadius { get; set; }
        public float EvadeThreatRange { get; set; }
        public float FleePanicDistance { get; set; }
        public float ObstacleAvoidanceDetectionDistance { get; set; }

        /// <summary>
        /// Seek where the target will be rather than where it is.
        /// </summary>
        public bool ViciousPursuit { get; set; }
        public float MaxSpeed { get; set; }

        public void SetBehavior(EBehaviorType eBehavior, bool bOn, float fWeight)
        {
            m_Weights[(int)eBehavior] = bOn ? fWeight : 0f;
        }

        public Boid Clone()
        {
            Boid boid = (Boid)MemberwiseClone();
            boid.m_Neighbors = new List<IMover>();
            return boid;
        }

        /// <summary>
        /// The boid's new velocity after steering for fTimeDelta seconds.
        /// </summary>
        public Vector2 Update(IMover self, float fTimeDelta, IEnumerable<IMover> flock, List<IMover> targets, List<IMover> enemies, List<IBaseEntity> obstacles)
        {
            m_Position = self.Position;
            m_Velocity = self.Velocity;
            m_Neighbors.Clear();
            foreach (IMover other in flock)
            {
                if ((other != self) && (Vector2.Distance(other.Position, m_Position) < QueryRadius))
                {
                    m_Neighbors.Add(other);
                }
            }

            Vector2[] forces = new Vector2[m_Weights.Length];
            IMover target = Closest(targets);
            if (null != target)
            {
                Vector2 aim = ViciousPursuit ? target.Position + target.Velocity * (Vector2.Distance(target.Position, m_Position) / MaxSpeed) : target.Position;
                forces[(int)EBehaviorType.Seek] = Toward(aim, MaxSpeed);
                forces[(int)EBehaviorType.Arrive] = Toward(target.Position, MathHelper.Min(MaxSpeed, Vector2.Distance(target.Position, m_Position)));
                Vector2 center = Vector2.Zero;
                foreach (IMover each in targets)
                {
                    center += each.Position / targets.Count;
                }
                forces[(int)EBehaviorType.Radar] = Toward(center, MaxSpeed);
            }
            IMover enemy = Closest(enemies);
            if ((null != enemy) && (Vector2.Distance(enemy.Position, m_Position) < FleePanicDistance))
            {
                forces[(int)EBehaviorType.Evade] = Away(enemy.Position + enemy.Velocity * 0.5f);
            }
            foreach (IMover each in enemies ?? new List<IMover>())
            {
                if (Vector2.Distance(each.Position, m_Position) < EvadeThreatRange)
                {
                    forces[(int)EBehaviorType.EvadeThreats] += Away(each.Position);
                }
            }
            foreach (IBaseEntity obstacle in obstacles ?? new List<IBaseEntity>())
            {
                float fGap = Vector2.Distance(obstacle.Position, m_Position) - obstacle.BoundingRadius - self.BoundingRadius;
                if (fGap < ObstacleAvoidanceDetectionDistance)
                {
                    forces[(int)EBehaviorType.ObstacleAvoidance] += Away(obstacle.Position);
                }
                if (fGap < 0f)
                {
                    forces[(int)EBehaviorType.ObstacleSeparation] += Away(obstacle.Position);
                }
            }
            foreach (IMover neighbor in m_Neighbors)
            {
                forces[(int)EBehaviorType.Separation] += Away(neighbor.Position) * (1f - Vector2.Distance(neighbor.Position, m_Position) / QueryRadius);
                forces[(int)EBehaviorType.Alignment] += (neighbor.Heading * MaxSpeed - m_Velocity) / m_Neighbors.Count;
            }

            m_Force = Vector2.Zero;
            for (int i = 0; i < forces.Length; i++)
            {
                m_Force += m_Weights[i] * forces[i];
            }
            m_Force = Truncate(m_Force, 2f * MaxSpeed);
            return Truncate(m_Velocity + m_Force * fTimeDelta, MaxSpeed);
        }

        public void DrawNeigbors(IBasicPrimitive prim)
        {
            foreach (IMover neighbor in m_Neighbors)
            {
                prim.Line(m_Position, neighbor.Position, Color.Yellow);
            }
        }

        public void DrawVectors(IBasicPrimitive prim)
        {
            prim.Line(m_Position, m_Position + m_Velocity, Color.Green);
            prim.Line(m_Position, m_Position + m_Force, Color.Red);
        }

        private IMover Closest(List<IMover> movers)
        {
            IMover closest = null;
            foreach (IMover each in movers ?? new List<IMover>())
            {
                if ((null == closest) || (Vector2.Distance(each.Position, m_Position) < Vector2.Distance(closest.Position, m_Position)))
                {
                    closest = each;
                }
            }
            return closest;
        }

        /// <summary>
        /// The steering that turns the current velocity into one of fSpeed toward the point.
        /// </summary>
        private Vector2 Toward(Vector2 point, float fSpeed)
        {
            Vector2 direction = point - m_Position;
            if (direction != Vector2.Zero)
            {
                direction.Normalize();
            }
            return direction * fSpeed - m_Velocity;
        }

        private Vector2 Away(Vector2 point)
        {
            return Toward(2f * m_Position - point, MaxSpeed);
        }

        private static Vector2 Truncate(Vector2 vec, float fMax)
        {
            return (vec.Length() > fMax) ? Vector2.Normalize(vec) * fMax : vec;
        }
    }
}
