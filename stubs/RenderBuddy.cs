// Stand-in for the RenderBuddy renderer: the graphics device, a sprite batch, a camera that shakes,
// and content loaded from PNG and WAV files in the Content folder (no content pipeline).
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace RenderBuddy
{
    public class Camera
    {
        private static readonly Random g_Random = new Random();
        private float m_fShakeTime;
        private float m_fShakeAmount;

        /// <summary>
        /// Where the shake moves the picture this frame, in pixels.
        /// </summary>
        public Vector2 ShakeOffset { get; private set; }

        public void AddCameraShake(float fTime, float fAmount)
        {
            m_fShakeTime = Math.Max(m_fShakeTime, fTime);
            m_fShakeAmount = Math.Max(m_fShakeAmount, fAmount);
        }

        public void Update(float fTimeDelta)
        {
            m_fShakeTime -= fTimeDelta;
            if (m_fShakeTime <= 0f)
            {
                m_fShakeAmount = 0f;
            }
            float fAngle = (float)(g_Random.NextDouble() * MathHelper.TwoPi);
            ShakeOffset = m_fShakeAmount * new Vector2((float)Math.Cos(fAngle), (float)Math.Sin(fAngle));
        }
    }

    public class FileContentManager : ContentManager
    {
        private readonly Dictionary<string, object> m_Loaded = new Dictionary<string, object>();
        private readonly GraphicsDevice m_Graphics;

        public FileContentManager(IServiceProvider services, GraphicsDevice rGraphics)
            : base(services, Path.Combine(AppContext.BaseDirectory, "Content"))
        {
            m_Graphics = rGraphics;
        }

        /// <summary>
        /// Loads a texture from assetName.png or a sound from assetName.wav.
        /// </summary>
        public override T Load<T>(string assetName)
        {
            // Unlike MonoGame's ContentManager, which reads .xnb files built by the content
            // pipeline, this stub reads raw files and caches them in its own dictionary by asset
            // name.
            if (!m_Loaded.TryGetValue(assetName, out object asset))
            {
                string strFile = Path.Combine(RootDirectory, assetName.Replace('\\', Path.DirectorySeparatorChar));
                if (typeof(T) == typeof(SoundEffect))
                {
                    asset = SoundEffect.FromFile(strFile + ".wav");
                }
                else
                {
                    // Any type other than SoundEffect is read as a Texture2D, so asking for
                    // another asset type fails at the cast below.
                    asset = Texture2D.FromFile(m_Graphics, strFile + ".png");
                }
                m_Loaded[assetName] = asset;
            }
            return (T)asset;
        }
    }

    public interface IRenderer
    {
        ContentManager Content { get; }
        Camera Camera { get; }
        void SpriteBatchBegin(BlendState blendState, Matrix translation);
        void SpriteBatchEnd();
    }

    public class XNARenderer : IRenderer
    {
        public GraphicsDevice Graphics { get; private set; }
        public SpriteBatch SpriteBatch { get; private set; }
        public ContentManager Content { get; private set; }
        public Camera Camera { get; private set; }

        public XNARenderer(Game game)
        {
            Graphics = game.GraphicsDevice;
            SpriteBatch = new SpriteBatch(Graphics);
            Content = new FileContentManager(game.Services, Graphics);
            Camera = new Camera();
        }

        public void SpriteBatchBegin(BlendState blendState, Matrix translation)
        {
            SpriteBatch.Begin(SpriteSortMode.Deferred, blendState, null, null, null, null, translation);
        }

        public void SpriteBatchEnd()
        {
            SpriteBatch.End();
        }
    }
}
