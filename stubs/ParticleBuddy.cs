// Stand-in for the ParticleBuddy particle engine: each effect is one emitter that lives for its
// template's time, moves with its velocity and is drawn as its template's texture.
using System.Collections.Generic;
using System.Xml.Linq;
using FilenameBuddy;
using GameTimer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RenderBuddy;

namespace ParticleBuddy
{
    public class EmitterTemplate
    {
        private readonly Filename m_File;

        public string TextureName { get; private set; }
        public Texture2D Texture { get; private set; }
        public float Time { get; private set; }
        public float Size { get; private set; }

        public EmitterTemplate(Filename file)
        {
            m_File = file;
        }

        public void ReadXmlFile()
        {
            XElement root = XDocument.Load(m_File.File).Root;
            TextureName = (string)root.Element("Texture");
            Time = (float)root.Element("Time");
            Size = (float)root.Element("Size");
        }

        public void LoadContent(IRenderer rRenderer)
        {
            Texture = rRenderer.Content.Load<Texture2D>(TextureName);
        }
    }

    public class Emitter
    {
        public EmitterTemplate Template { get; private set; }
        public Vector2 Position { get; set; }
        public Vector2 Velocity { get; set; }
        public Color Color { get; private set; }
        public CountdownTimer EmitterTimer { get; private set; }

        public Emitter(EmitterTemplate template, Vector2 velocity, Vector2 position, Color color)
        {
            Template = template;
            Velocity = velocity;
            Position = position;
            Color = color;
            EmitterTimer = new CountdownTimer();
            EmitterTimer.Start(template.Time);
        }
    }

    public class ParticleEngine
    {
        public List<Emitter> Emitters { get; private set; }

        public ParticleEngine()
        {
            Emitters = new List<Emitter>();
        }

        public Emitter PlayParticleEffect(EmitterTemplate template, Vector2 velocity, Vector2 position, Vector2 offset, Color color, bool bLoop = false)
        {
            Emitter emitter = new Emitter(template, velocity, position + offset, color);
            Emitters.Add(emitter);
            return emitter;
        }

        public void Update(GameClock rClock)
        {
            foreach (Emitter emitter in Emitters)
            {
                emitter.EmitterTimer.Update(rClock);
                emitter.Position += emitter.Velocity * rClock.TimeDelta;
            }
            Emitters.RemoveAll(emitter => 0f >= emitter.EmitterTimer.RemainingTime());
        }

        public void Render(SpriteBatch rSpriteBatch)
        {
            foreach (Emitter emitter in Emitters)
            {
                float fSize = emitter.Template.Size;
                rSpriteBatch.Draw(emitter.Template.Texture, new Rectangle((int)(emitter.Position.X - fSize / 2), (int)(emitter.Position.Y - fSize / 2), (int)fSize, (int)fSize), emitter.Color);
            }
        }
    }
}
