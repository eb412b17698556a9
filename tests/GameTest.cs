/*
 * Each test builds a fresh RoboJetsGame in the constructor and runs one frame before the test body
 * starts, and xUnit disposes of the game through Dispose when the test ends. Turning off test
 * parallelisation keeps any two tests from running at the same time. Step drives the donkey
 * directly with an exact elapsed time. Press feeds player one a single frame of keyboard input. P1
 * and P2 are the two players' characters, and StartTests checks that the game loads both.
 */
using System;
using System.Collections.Generic;
using BasicPrimitiveBuddy;
using HadoukInput;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using RoboJets;
using RoboJetsLib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RoboJetsLib.Tests
{
    /// <summary>
    /// Each test runs the game as the start project joins it, under Xvfb.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly RoboJetsGame Game;

        protected GameTest()
        {
            Game = new RoboJetsGame();
            // One frame loads the game, so Donkey and its players are in place before the test
            // body reads them.
            Game.RunOneFrame();
        }

        public void Dispose()
        {
            Game.Dispose();
        }

        protected RoboJetsXnaDonkey Donkey => Game.Donkey;
        /// <summary>
        /// The casts fail if a player's character is not a RoboJetsPlayerObject. P2 is the AI
        /// robot.
        /// </summary>
        protected RoboJetsPlayerObject P1 => (RoboJetsPlayerObject)Donkey.Players[0].Character;
        protected RoboJetsPlayerObject P2 => (RoboJetsPlayerObject)Donkey.Players[1].Character;

        protected void Step(float seconds)
        {
            // Total game time stays zero, and only the elapsed time carries the step length.
            Donkey.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds)));
        }

        /// <summary>
        /// Player one's input for one frame, as the loop hands it on, with these keys down.
        /// </summary>
        protected void Press(params Keys[] keys)
        {
            // Only the keyboard is set, so Press() with no keys is a frame with nothing held,
            // which releases any keys pressed before.
            InputState input = new InputState { CurrentKeyboard = new KeyboardState(keys) };
            // Three calls in the order the summary describes: the input state goes in, then
            // movement input, then attack input.
            P1.UpdateInput(Donkey.Players[0].InputWrapper, input);
            P1.GetPlayerInput(Donkey.Players[0].InputWrapper, Donkey.Players);
            P1.GetPlayerAttackInput(Donkey.Players[0].InputWrapper, Donkey.Players);
        }
    }

    /// <summary>
    /// Keeps every circle and line drawn through it, dropping colours, so tests can check what a
    /// Render or DrawDebug call drew.
    /// </summary>
    public class RecordingPrimitive : IBasicPrimitive
    {
        public float Thickness { get; set; }
        public List<(Vector2 Position, float Radius)> Circles = new List<(Vector2, float)>();
        public List<(Vector2 Start, Vector2 End)> Lines = new List<(Vector2, Vector2)>();

        public void Circle(Vector2 position, float radius, Color color) => Circles.Add((position, radius));
        public void Line(Vector2 start, Vector2 end, Color color) => Lines.Add((start, end));
    }

    public class StartTests : GameTest
    {
        [Fact]
        public void TheGameLoadsBothRobotsAndRunsFrames()
        {
            // Player one is a plain player object and player two the AI. Each has three weapons
            // and eight containers, and starts in NumStates.
            Assert.IsNotType<RoboJetsAiObject>(P1);
            Assert.IsType<RoboJetsAiObject>(P2);
            foreach (RoboJetsPlayerObject robot in new[] { P1, P2 })
            {
                Assert.NotNull(robot.Guns);
                Assert.NotNull(robot.Missiles);
                Assert.NotNull(robot.Countermeasures);
                Assert.Equal(8, robot.States.Containers.Count);
                Assert.Equal((int)ERoboJetBaseState.NumStates, robot.States.CurrentState());
            }
            Vector2 start = P2.Position;
            // Five real frames must move P2 toward +Y at 600 units a second.
            P2.Velocity = new Vector2(0f, 600f);
            for (int i = 0; i < 5; i++)
            {
                Game.RunOneFrame();
            }
            Assert.True(P2.Position.Y > start.Y);
        }
    }
}
