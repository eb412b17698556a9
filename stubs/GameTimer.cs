// Stand-in for the GameTimer library: a clock advanced once a frame, and a countdown timer driven by it.
namespace GameTimer
{
    public class GameClock
    {
        public float TimeDelta { get; protected set; }

        public virtual void Update(float fTimeDelta)
        {
            TimeDelta = fTimeDelta;
        }
    }

    public class CountdownTimer
    {
        private float m_fCountdown;
        private bool m_bRunning;

        /// <summary>
        /// Time since the timer was started.
        /// </summary>
        public float CurrentTime { get; private set; }

        public void Start(float fTime = 0f)
        {
            m_fCountdown = fTime;
            CurrentTime = 0f;
            m_bRunning = true;
        }

        public void Stop()
        {
            m_bRunning = false;
        }

        public void Update(GameClock rClock)
        {
            if (m_bRunning)
            {
                CurrentTime += rClock.TimeDelta;
            }
        }

        public float RemainingTime()
        {
            return m_bRunning ? System.Math.Max(0f, m_fCountdown - CurrentTime) : 0f;
        }
    }
}
