// Stand-in for the GameDonkey engine: a plain engine that lets the library run. It reads the character
// file, keeps each character's state containers, flies a living character toward its left stick,
// runs the frame loop, frames the players with the camera and draws each character as a blank
// placeholder tinted with its player's colour.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using AnimationLib;
using CollisionBuddy;
using FilenameBuddy;
using GameTimer;
using HadoukInput;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ParticleBuddy;
using RenderBuddy;
using StateMachineBuddy;

namespace GameDonkey
{
    public enum EObjectType
    {
        Human,
        AI
    }

    /// <summary>
    /// The engine's base states, which every character's main machines begin with.
    /// </summary>
    public enum EState
    {
        Dead,
        Hit
    }

    public class Hit
    {
    }

    /// <summary>
    /// A clock whose time stands still while a hit pause is pending.
    /// </summary>
    public class HitPauseClock : GameClock
    {
        private float m_fHitPause;

        public void AddHitPause(float fTime)
        {
            m_fHitPause += fTime;
        }

        public override void Update(float fTimeDelta)
        {
            if (m_fHitPause > 0f)
            {
                m_fHitPause = Math.Max(0f, m_fHitPause - fTimeDelta);
                fTimeDelta = 0f;
            }
            base.Update(fTimeDelta);
        }
    }

    public interface IGameDonkey
    {
        IRenderer Renderer { get; }
        ParticleEngine ParticleEngine { get; }
        SoundEffect LoadSound(Filename file);
    }

    #region Character data

    /// <summary>
    /// A state container of the character file: the names of the states it holds actions for.
    /// </summary>
    public class StateContainerXML
    {
        public string Name { get; set; }
        public List<string> States { get; set; }
    }

    public class BaseObjectData
    {
        public float Height { get; set; }
        public List<Bone> Bones { get; set; }
        public List<StateContainerXML> StateContainers { get; set; }
    }

    public class PlayerObjectData : BaseObjectData
    {
        public PlayerObjectData(Filename file)
        {
            XElement root = XDocument.Load(file.File).Root;
            Height = (float)root.Element("Height");
            Bones = root.Elements("Bone").Select(bone => new Bone((string)bone.Attribute("name"),
                new Vector2((float)bone.Attribute("x"), (float)bone.Attribute("y")))).ToList();
            StateContainers = root.Elements("StateContainer").Select(container => new StateContainerXML
            {
                Name = (string)container.Attribute("name"),
                States = container.Elements("State").Select(state => (string)state.Attribute("name")).ToList()
            }).ToList();
        }
    }

    #endregion
    #region State containers

    public interface IStateContainer
    {
        int CurrentState();
        void SendStateMessage(int iMessage);
        void StateChange(object sender, StateChangeEventArgs eventArgs);
        void ForceStateChange(int iState);
        void Reset();
        void ExecuteActions(GameClock rClock);
    }

    /// <summary>
    /// One state machine and the time spent in its current state, which ExecuteActions runs.
    /// </summary>
    public class SingleStateContainer : IStateContainer
    {
        public string Name { get; private set; }
        public StateMachine StateMachine { get; private set; }
        public CountdownTimer StateTimer { get; private set; }

        public SingleStateContainer(StateMachine rStateMachine, string strName)
        {
            StateMachine = rStateMachine;
            Name = strName;
            StateTimer = new CountdownTimer();
            StateTimer.Start();
        }

        public int CurrentState()
        {
            return StateMachine.CurrentState;
        }

        public void SendStateMessage(int iMessage)
        {
            StateMachine.SendStateMessage(iMessage);
        }

        public virtual void StateChange(object sender, StateChangeEventArgs eventArgs)
        {
            StateTimer.Start();
        }

        public void ForceStateChange(int iState)
        {
            StateMachine.ForceState(iState);
        }

        public void Reset()
        {
            StateMachine.ResetToInitialState();
        }

        public void ExecuteActions(GameClock rClock)
        {
            StateTimer.Update(rClock);
        }

        /// <summary>
        /// Fails when the file names a state that the machine does not have.
        /// </summary>
        public bool ReadXmlSingleStateContainer(StateContainerXML rXmlNode, IGameDonkey rEngine, int iMessageOffset, BaseObject rOwner)
        {
            return rXmlNode.States.All(strState => StateMachine.StateNames.Contains(strState));
        }

        public void ReadSerializedSingleStateContainer(ContentManager rContent, StateContainerXML rXmlNode, IGameDonkey rEngine, int iMessageOffset, BaseObject rOwner)
        {
            ReadXmlSingleStateContainer(rXmlNode, rEngine, iMessageOffset, rOwner);
        }
    }

    public class SingleStateAppenderContainer : SingleStateContainer
    {
        public SingleStateAppenderContainer(StateMachine rStateMachine, string strName)
            : base(rStateMachine, strName)
        {
        }
    }

    /// <summary>
    /// A character's containers. CurrentStateMachine picks the main one that holds its state.
    /// </summary>
    public abstract class PlayerObjectStateContainer
    {
        public List<IStateContainer> Containers { get; private set; }
        public int CurrentStateMachine { get; private set; }

        protected PlayerObjectStateContainer()
        {
            Containers = new List<IStateContainer>();
        }

        public int CurrentState()
        {
            return Containers[CurrentStateMachine].CurrentState();
        }

        public void SendStateMessage(int iMessage)
        {
            Containers[CurrentStateMachine].SendStateMessage(iMessage);
        }

        public virtual void StateChange(object sender, StateChangeEventArgs eventArgs)
        {
        }

        /// <summary>
        /// Makes another main machine current, starting from its initial state.
        /// </summary>
        public virtual void StateMachineIndex(int iIndex, StateChangeEventArgs eventArgs)
        {
            CurrentStateMachine = iIndex;
            Containers[iIndex].Reset();
        }

        public virtual void ExecuteActions(GameClock rGameClock)
        {
            Containers[CurrentStateMachine].ExecuteActions(rGameClock);
        }

        public void Reset()
        {
            CurrentStateMachine = 0;
            foreach (IStateContainer container in Containers)
            {
                container.Reset();
            }
        }

        public abstract bool ReadXmlStateContainer(BaseObjectData xmlData, IGameDonkey rEngine, int iMessageOffset, BaseObject rOwner);
        public abstract void ReadSerializedStateContainer(ContentManager rContent, List<StateContainerXML> childNodes, IGameDonkey rEngine, int iMessageOffset, BaseObject rOwner);
    }

    #endregion
    #region Objects

    /// <summary>
    /// The character's body: a circle of half its height around its position.
    /// </summary>
    public class Physics
    {
        private readonly BaseObject m_Owner;

        public Physics(BaseObject rOwner)
        {
            m_Owner = rOwner;
        }

        public bool CheckCircleCollision(Circle circle)
        {
            return CollisionCheck.CircleCircleCollision(new Circle(m_Owner.Position, m_Owner.Height * 0.5f), circle);
        }
    }

    public abstract class BaseObject
    {
        private static int g_iNextGlobalID;
        private Texture2D m_Placeholder;
        protected Vector2 m_Position;

        public int GlobalID { get; private set; }
        public virtual Vector2 Position
        {
            get { return m_Position; }
            set { m_Position = value; }
        }
        public Vector2 Velocity { get; set; }
        public float CurrentRotation { get; set; }
        public bool Flip { get; set; }
        public float Scale { get; set; }
        public float Height { get; set; }
        public Color PlayerColor { get; set; }
        public HitPauseClock CharacterClock { get; private set; }
        public AnimationContainer AnimationContainer { get; private set; }
        public Physics Physics { get; private set; }
        public PlayerObjectStateContainer States { get; protected set; }

        protected BaseObject(HitPauseClock rClock)
        {
            GlobalID = g_iNextGlobalID++;
            CharacterClock = rClock;
            AnimationContainer = new AnimationContainer();
            Physics = new Physics(this);
            Scale = 1f;
        }

        public virtual void Reset()
        {
            Velocity = Vector2.Zero;
            CurrentRotation = 0f;
            Flip = false;
            States.Reset();
        }

        /// <summary>
        /// Moves the character and runs its states. The dead stay still.
        /// </summary>
        public virtual void Update(bool bUpdateGravity)
        {
            if (0 == States.CurrentState())
            {
                Velocity = Vector2.Zero;
            }
            Position = Position + Velocity * CharacterClock.TimeDelta;
            States.ExecuteActions(CharacterClock);
        }

        public virtual void UpdateRotation()
        {
        }

        public virtual void UpdateAnimation()
        {
            AnimationContainer.Update(CharacterClock, m_Position, Flip, Scale, CurrentRotation, false);
        }

        public virtual void CheckCollisions(BaseObject rBadGuy)
        {
        }

        public virtual void CheckWorldCollisions(Rectangle rWorldBoundaries)
        {
        }

        protected abstract void RespondToGroundHit(Hit rGroundHit, IGameDonkey rEngine);
        protected abstract void RespondToCeilingHit(Hit rGroundHit, IGameDonkey rEngine);
        protected abstract void RespondToLeftWallHit(Hit rGroundHit, IGameDonkey rEngine);
        protected abstract void RespondToRightWallHit(Hit rGroundHit, IGameDonkey rEngine);

        public void SendStateMessage(int iMessage)
        {
            States.SendStateMessage(iMessage);
        }

        protected virtual void StateChanged(object sender, StateChangeEventArgs eventArgs)
        {
            States.StateChange(sender, eventArgs);
        }

        /// <summary>
        /// Only the machine of the current main container holds the character's state.
        /// </summary>
        private void MainStateChanged(object sender, StateChangeEventArgs eventArgs)
        {
            if (sender == ((SingleStateContainer)States.Containers[States.CurrentStateMachine]).StateMachine)
            {
                StateChanged(sender, eventArgs);
            }
        }

        public virtual bool ParseXmlData(BaseObjectData childNode, IGameDonkey rEngine, int iMessageOffset)
        {
            Height = childNode.Height;
            AnimationContainer.Model.Bones.AddRange(childNode.Bones);
            bool bRet = States.ReadXmlStateContainer(childNode, rEngine, iMessageOffset, this);
            foreach (SingleStateContainer container in States.Containers)
            {
                container.StateMachine.StateChangedEvent += MainStateChanged;
            }
            return bRet;
        }

        /// <summary>
        /// Draws the missing character art as a blank placeholder in the player's colour.
        /// </summary>
        public virtual void Render(IRenderer rRenderer)
        {
            XNARenderer rend = (XNARenderer)rRenderer;
            if (null == m_Placeholder)
            {
                m_Placeholder = new Texture2D(rend.Graphics, 1, 1);
                m_Placeholder.SetData(new[] { Color.White });
            }
            Bone root = AnimationContainer.Model;
            rend.SpriteBatch.Draw(m_Placeholder, root.AnchorPosition, null, PlayerColor, root.TrueRotation(), new Vector2(0.5f),
                                  new Vector2(Height, Height * 0.5f) * Scale, SpriteEffects.None, 0f);
        }
    }

    public abstract class PlayerObject : BaseObject
    {
        /// <summary>
        /// Top speed of the plain engine's flight, in world units a second.
        /// </summary>
        public const float MaxSpeed = 1200f;

        protected Vector2 m_ThumbstickDirection;

        protected PlayerObject(HitPauseClock rClock, int iQueueID)
            : base(rClock)
        {
        }

        public abstract void UpdateInput(InputWrapper rController, InputState rInput);

        /// <summary>
        /// Reads the left stick and flies toward where it points.
        /// </summary>
        public virtual void GetPlayerInput(InputWrapper rController, List<PlayerQueue> listBadGuys)
        {
            m_ThumbstickDirection = rController.Controller.Thumbsticks.LeftThumbstick.Direction;
            Velocity += (m_ThumbstickDirection * MaxSpeed - Velocity) * Math.Min(1f, 3f * CharacterClock.TimeDelta);
        }

        public abstract void GetPlayerAttackInput(InputWrapper rController, List<PlayerQueue> listBadGuys);
    }

    public class InputWrapper
    {
        public ControllerWrapper Controller { get; private set; }

        public InputWrapper(ControllerWrapper rController)
        {
            Controller = rController;
        }

        public void Update(InputState rInput, bool bFlip, Vector2 facing)
        {
            Controller.Update(rInput, bFlip, facing);
        }
    }

    /// <summary>
    /// One player: its character, its controller and the clock its character runs on.
    /// </summary>
    public abstract class PlayerQueue
    {
        protected HitPauseClock m_CharacterClock;
        protected int m_iNextObjectID;

        public HitPauseClock CharacterClock
        {
            get { return m_CharacterClock; }
        }
        public PlayerObject Character { get; set; }
        public InputWrapper InputWrapper { get; set; }

        protected PlayerQueue(Color PlayerColor, int iQueueID)
        {
            m_CharacterClock = new HitPauseClock();
        }

        public abstract PlayerObject CreateHumanPlayer();
        public abstract PlayerObject CreateAiPlayer();

        public bool CheckIfDead()
        {
            return 0 == Character.States.CurrentState();
        }
    }

    #endregion

    public abstract class XnaDonkey : IGameDonkey
    {
        protected static Random g_Random = new Random();
        private readonly XNARenderer m_Renderer;
        private readonly InputState m_Input = new InputState();
        private readonly CountdownTimer m_MatchTimer = new CountdownTimer();

        /// <summary>
        /// Seconds a match lasts before CheckForTimeOver ends it.
        /// </summary>
        public const float TimeLimit = 99f;

        public bool GameOver { get; protected set; }
        public IRenderer Renderer
        {
            get { return m_Renderer; }
        }
        public ParticleEngine ParticleEngine { get; private set; }
        public GameClock CharacterClock { get; protected set; }
        public List<PlayerQueue> Players { get; private set; }
        public Vector2 CenterVelocity { get; set; }

        protected XnaDonkey(XNARenderer rRenderer, Game game)
        {
            m_Renderer = rRenderer;
            ParticleEngine = new ParticleEngine();
            CharacterClock = new GameClock();
            Players = new List<PlayerQueue>();
        }

        public virtual void LoadContent()
        {
        }

        /// <summary>
        /// Loads a sound by its name without extension, as content is loaded.
        /// </summary>
        public SoundEffect LoadSound(Filename file)
        {
            return Renderer.Content.Load<SoundEffect>(file.GetRelPathFileNoExt());
        }

        public abstract PlayerQueue CreatePlayerQueue(Color myColor, int iQueueID);

        public virtual PlayerQueue LoadPlayer(Color myColor, Filename strCharacterFile, PlayerIndex eIndex, string strPlayerName, EObjectType playerType)
        {
            PlayerQueue queue = CreatePlayerQueue(myColor, Players.Count);
            queue.InputWrapper = new InputWrapper(new ControllerWrapper(eIndex, PlayerIndex.One == eIndex));
            queue.Character = (EObjectType.Human == playerType) ? queue.CreateHumanPlayer() : queue.CreateAiPlayer();
            queue.Character.PlayerColor = myColor;
            queue.Character.ParseXmlData(new PlayerObjectData(strCharacterFile), this, 0);
            Players.Add(queue);
            return queue;
        }

        /// <summary>
        /// Starts a match: every character is reset at its place in a row.
        /// </summary>
        public virtual void Start()
        {
            GameOver = false;
            m_MatchTimer.Start(TimeLimit);
            for (int i = 0; i < Players.Count; i++)
            {
                Players[i].Character.Position = new Vector2(2000f * i - 1000f * (Players.Count - 1), 0f);
                Players[i].Character.Reset();
            }
        }

        public void Update(GameTime gameTime)
        {
            float fTimeDelta = (float)gameTime.ElapsedGameTime.TotalSeconds;
            Renderer.Camera.Update(fTimeDelta);
            if (GameOver)
            {
                return;
            }
            CharacterClock.Update(fTimeDelta);
            m_MatchTimer.Update(CharacterClock);
            m_Input.Update();
            foreach (PlayerQueue queue in Players)
            {
                queue.CharacterClock.Update(CharacterClock.TimeDelta);
            }
            foreach (PlayerQueue queue in Players)
            {
                if (!queue.CheckIfDead())
                {
                    queue.Character.UpdateInput(queue.InputWrapper, m_Input);
                    queue.Character.GetPlayerInput(queue.InputWrapper, Players);
                    queue.Character.GetPlayerAttackInput(queue.InputWrapper, Players);
                }
            }
            foreach (PlayerQueue queue in Players)
            {
                queue.Character.Update(false);
                queue.Character.UpdateRotation();
                queue.Character.UpdateAnimation();
            }
            CollisionDetection();
            UpdateStuff();
            CheckForTimeOver();
            ParticleEngine.Update(CharacterClock);
        }

        protected virtual void CollisionDetection()
        {
            for (int i = 0; i < Players.Count; i++)
            {
                for (int j = i + 1; j < Players.Count; j++)
                {
                    Players[i].Character.CheckCollisions(Players[j].Character);
                }
                Players[i].Character.CheckWorldCollisions(Rectangle.Empty);
            }
        }

        protected virtual void UpdateStuff()
        {
        }

        protected virtual void CheckForTimeOver()
        {
            if (0f >= m_MatchTimer.RemainingTime())
            {
                GameOver = true;
            }
        }

        public virtual void Render()
        {
            Matrix cameraMatrix = GetCameraMatrix();
            RenderLevel(cameraMatrix);
            RenderParticleEffects(cameraMatrix);
            RenderCharacterTrails(cameraMatrix);
            RenderCharacters(cameraMatrix);
        }

        /// <summary>
        /// Frames all the players, moved by the camera's shake.
        /// </summary>
        protected Matrix GetCameraMatrix()
        {
            Viewport viewport = m_Renderer.Graphics.Viewport;
            Vector2 min = new Vector2(float.MaxValue), max = new Vector2(float.MinValue);
            foreach (PlayerQueue queue in Players)
            {
                min = Vector2.Min(min, queue.Character.Position);
                max = Vector2.Max(max, queue.Character.Position);
            }
            Vector2 center = (min + max) / 2f;
            float fZoom = Math.Min(viewport.Width / (max.X - min.X + 2000f), viewport.Height / (max.Y - min.Y + 2000f));
            Vector2 screenCenter = new Vector2(viewport.Width, viewport.Height) / 2f + Renderer.Camera.ShakeOffset;
            return Matrix.CreateTranslation(-center.X, -center.Y, 0f) * Matrix.CreateScale(fZoom, fZoom, 1f) *
                   Matrix.CreateTranslation(screenCenter.X, screenCenter.Y, 0f);
        }

        /// <summary>
        /// The plain engine's level is empty.
        /// </summary>
        protected void RenderLevel(Matrix cameraMatrix)
        {
        }

        protected void RenderParticleEffects(Matrix cameraMatrix)
        {
            Renderer.SpriteBatchBegin(BlendState.AlphaBlend, cameraMatrix);
            ParticleEngine.Render(m_Renderer.SpriteBatch);
            Renderer.SpriteBatchEnd();
        }

        /// <summary>
        /// The plain engine draws no trails.
        /// </summary>
        protected void RenderCharacterTrails(Matrix cameraMatrix)
        {
        }

        protected void RenderCharacters(Matrix cameraMatrix)
        {
            Renderer.SpriteBatchBegin(BlendState.AlphaBlend, cameraMatrix);
            foreach (PlayerQueue queue in Players)
            {
                queue.Character.Render(Renderer);
            }
            Renderer.SpriteBatchEnd();
        }
    }
}
