/*
 * Builds a MonoGame game that hands loading, updating and drawing to a RoboJetsXnaDonkey engine.
 * LoadContent creates the engine, adds a keyboard player and an AI player, then starts the match.
 * After that, each Update and Draw call goes to the engine before the base Game runs its own step.
 */
using FilenameBuddy;
using GameDonkey;
using Microsoft.Xna.Framework;
using RenderBuddy;
using RoboJetsLib;

namespace RoboJets
{
    /// <summary>
    /// The game: player one (human, on the keyboard) against player two (AI).
    /// </summary>
    public class RoboJetsGame : Game
    {
        public RoboJetsXnaDonkey Donkey { get; private set; }

        public RoboJetsGame()
        {
            // The manager registers itself with the game when it is constructed, so no field has
            // to keep it. Without it, Draw would have no GraphicsDevice to clear.
            new GraphicsDeviceManager(this);
        }

        protected override void LoadContent()
        {
            // LoadContent is the first point where the graphics device exists, so the renderer and
            // engine are built here rather than in the constructor.
            Donkey = new RoboJetsXnaDonkey(new XNARenderer(this), this);
            Donkey.LoadContent();
            Donkey.LoadPlayer(Color.Red, new Filename("Robot\\Robot.xml"), PlayerIndex.One, "Player One", EObjectType.Human);
            Donkey.LoadPlayer(Color.Blue, new Filename("Robot\\Robot.xml"), PlayerIndex.Two, "Player Two", EObjectType.AI);
            // Start comes after both LoadPlayer calls, so the match begins with both players in
            // place.
            Donkey.Start();
        }

        protected override void Update(GameTime gameTime)
        {
            Donkey.Update(gameTime);
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            // The screen is cleared before the engine draws, so each frame starts on a fresh
            // background.
            GraphicsDevice.Clear(Color.CornflowerBlue);
            Donkey.Render();
            base.Draw(gameTime);
        }

        public static void Main()
        {
            // The using block disposes the game after Run returns, which happens when the window
            // closes.
            using (RoboJetsGame game = new RoboJetsGame())
            {
                game.Run();
            }
        }
    }
}
