// Stand-in for the HadoukInput library: the keyboard and gamepads read once a frame, and a controller
// per player that tells which buttons are pressed or held and where its thumbsticks point (screen
// space: up is -Y). Player one plays on the keyboard: arrow keys for the left stick, A, X and Y for
// the buttons of those names and Q for the left trigger.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace HadoukInput
{
    public enum EKeystroke
    {
        A,
        X,
        Y,
        EKeystroke_TriggerLeft
    }

    public class InputState
    {
        public KeyboardState CurrentKeyboard { get; set; }
        public GamePadState[] CurrentGamePads { get; set; }

        public InputState()
        {
            CurrentGamePads = new GamePadState[4];
        }

        public void Update()
        {
            CurrentKeyboard = Keyboard.GetState();
            for (int i = 0; i < CurrentGamePads.Length; i++)
            {
                CurrentGamePads[i] = GamePad.GetState((PlayerIndex)i);
            }
        }
    }

    public class Thumbstick
    {
        public Vector2 Direction { get; set; }
    }

    public class Thumbsticks
    {
        public Thumbstick LeftThumbstick { get; private set; }
        public Thumbstick RightThumbstick { get; private set; }

        public Thumbsticks()
        {
            LeftThumbstick = new Thumbstick();
            RightThumbstick = new Thumbstick();
        }
    }

    public class ControllerWrapper
    {
        private static readonly Keys[] g_Keys = { Keys.A, Keys.X, Keys.Y, Keys.Q };
        private static readonly Buttons[] g_Buttons = { Buttons.A, Buttons.X, Buttons.Y, Buttons.LeftTrigger };

        private readonly PlayerIndex m_eIndex;
        private readonly bool m_bUseKeyboard;
        private bool[] m_Held = new bool[g_Keys.Length];
        private bool[] m_PrevHeld = new bool[g_Keys.Length];

        public Thumbsticks Thumbsticks { get; private set; }

        /// <summary>
        /// The facing vector handed over with the last update.
        /// </summary>
        public Vector2 Facing { get; private set; }

        public ControllerWrapper(PlayerIndex eIndex, bool bUseKeyboard)
        {
            m_eIndex = eIndex;
            m_bUseKeyboard = bUseKeyboard;
            Thumbsticks = new Thumbsticks();
        }

        public void Update(InputState rInput, bool bFlip, Vector2 facing)
        {
            Facing = facing;
            KeyboardState keys = rInput.CurrentKeyboard;
            GamePadState pad = rInput.CurrentGamePads[(int)m_eIndex];
            bool[] temp = m_PrevHeld;
            m_PrevHeld = m_Held;
            m_Held = temp;
            for (int i = 0; i < m_Held.Length; i++)
            {
                m_Held[i] = pad.IsButtonDown(g_Buttons[i]) || (m_bUseKeyboard && keys.IsKeyDown(g_Keys[i]));
            }

            Vector2 left = new Vector2(pad.ThumbSticks.Left.X, -pad.ThumbSticks.Left.Y);
            if (m_bUseKeyboard)
            {
                left += new Vector2((keys.IsKeyDown(Keys.Right) ? 1 : 0) - (keys.IsKeyDown(Keys.Left) ? 1 : 0),
                                    (keys.IsKeyDown(Keys.Down) ? 1 : 0) - (keys.IsKeyDown(Keys.Up) ? 1 : 0));
            }
            if (left.LengthSquared() > 1f)
            {
                left.Normalize();
            }
            Thumbsticks.LeftThumbstick.Direction = left;
            Thumbsticks.RightThumbstick.Direction = new Vector2(pad.ThumbSticks.Right.X, -pad.ThumbSticks.Right.Y);
        }

        /// <summary>
        /// The key went down this frame.
        /// </summary>
        public bool CheckKeystroke(EKeystroke eKey)
        {
            return m_Held[(int)eKey] && !m_PrevHeld[(int)eKey];
        }

        /// <summary>
        /// The key went down this frame while the left stick points toward direction.
        /// </summary>
        public bool CheckKeystroke(EKeystroke eKey, bool bFlip, Vector2 direction)
        {
            return CheckKeystroke(eKey) && (Vector2.Dot(Thumbsticks.LeftThumbstick.Direction, direction) > 0.5f);
        }

        public bool CheckKeystrokeHeld(EKeystroke eKey)
        {
            return m_Held[(int)eKey];
        }
    }
}
