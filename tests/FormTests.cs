/*
 * Checks how a robot's eight state containers are read and linked: their fixed order and names, a
 * read that stops at the first container that fails, and how the robot and jet machines switch
 * forms and set the thruster, aileron and weapon sub-machines. Most tests force states with
 * ForceStateChange or feed keys with Press, then read each container's CurrentState. The last
 * tests cover the jet's turning, the way the model is drawn in each form, and the heading and
 * speed taken from the velocity. Container indices follow the order checked in the first test.
 */
using System.Collections.Generic;
using System.Linq;
using GameDonkey;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using StateMachineBuddy;
using Xunit;

namespace RoboJetsLib.Tests
{
    public class FormTests : GameTest
    {
        /// <summary>
        /// Unwraps container number container into its state machine. The cast fails for any
        /// container that is not a SingleStateContainer.
        /// </summary>
        private StateMachine Machine(int container) => ((SingleStateContainer)P1.States.Containers[container]).StateMachine;

        [Fact]
        public void TheStateContainersAreReadInOrderAndReadingStopsAtTheFirstFailure()
        {
            // This order fixes the container indices that every other test uses, from 0 for robot
            // states to 7 for countermeasures.
            Assert.Equal(new[] { "Robot States", "Jet States", "Robot Thruster", "Jet Thruster", "Jet Aileron", "Gun", "Missiles", "Countermeasures" },
                         P1.States.Containers.Select(container => ((SingleStateContainer)container).Name));
            Assert.Equal(new[] { "Dead", "Hit", "Transforming", "SwitchToRobotStateMachine", "SwitchToJetStateMachine", "SitStill", "Forward", "Backward", "Up", "Down" },
                         Machine(0).StateNames);
            // Each robot state has a message of the same name, in the same order.
            Assert.Equal(Machine(0).StateNames, Machine(0).MessageNames);
            Assert.Equal(20, Machine(1).StateNames.Length);
            Assert.Equal("BankDownTurnDown", Machine(1).StateNames[19]);
            Assert.Equal(new[] { "SitStill", "Forward", "Backward", "Up", "Down" }, Machine(2).StateNames);
            Assert.Equal(new[] { "Neutral", "Afterburner", "Brake", "BankUp", "BankDown" }, Machine(3).StateNames);
            Assert.Equal(new[] { "Neutral", "Up", "Down" }, Machine(4).StateNames);
            // The gun machine takes a single message, Shoot.
            Assert.Equal(new[] { "Shoot" }, Machine(5).MessageNames);

            // Adds an extra Hover state to the data for container 3, the jet thruster.
            // ReadXmlStateContainer must then return false and stop at four containers, reading
            // nothing after the failed one.
            PlayerObjectData data = new PlayerObjectData(new FilenameBuddy.Filename("Robot\\Robot.xml"));
            data.StateContainers[3].States.Add("Hover");
            RoboJetsStateContainer states = new RoboJetsStateContainer();
            Assert.False(states.ReadXmlStateContainer(data, Donkey, 0, P1));
            Assert.Equal(4, states.Containers.Count);

            states = new RoboJetsStateContainer();
            // The serialized read from unchanged data, with null as its first argument, builds all
            // eight containers. Its robot and jet machines have 10 and 20 states.
            states.ReadSerializedStateContainer(null, new PlayerObjectData(new FilenameBuddy.Filename("Robot\\Robot.xml")).StateContainers, Donkey, 0, P1);
            Assert.Equal(8, states.Containers.Count);
            Assert.Equal(new[] { 10, 20 }, states.Containers.Take(2).Select(container => ((SingleStateContainer)container).StateMachine.StateNames.Length));
            // 7 is Backward in the robot list. After StateChange and ExecuteActions, the robot
            // thruster must be in its state 2, which is also Backward.
            states.Containers[0].ForceStateChange(7);
            states.StateChange(null, null);
            states.ExecuteActions(P1.CharacterClock);
            Assert.Equal(2, states.Containers[2].CurrentState());
        }

        [Fact]
        public void ATowardTheFacingDirectionTurnsTheRobotIntoAJetAndBankRightTurnsItBack()
        {
            // Pressing A does not transform the robot when no direction is held, when Left is
            // held, or when Right is held while the robot moves at 150.
            Step(0.02f);
            Press(Keys.A);
            Press(Keys.Left, Keys.A);
            P1.Velocity = new Vector2(150f, 0f);
            Press(Keys.Right, Keys.A);
            Assert.False(P1.IsJetMode);

            P1.Velocity = Vector2.Zero;
            // With the robot still and its thruster forced to Up, an empty frame followed by Right
            // with A must turn it into a jet. The robot thruster is then back to 0, SitStill.
            P1.States.Containers[2].ForceStateChange(3);
            Press();
            Press(Keys.Right, Keys.A);
            Assert.True(P1.IsJetMode);
            Assert.Equal((int)ModeState.BankLeft, P1.States.Containers[0].CurrentState());
            Assert.Equal((int)EJetState.FlyNeutralNoTurn, P1.States.CurrentState());
            Assert.Equal(0, P1.States.Containers[2].CurrentState());

            // Sets the jet thruster to Brake and the aileron to Up, then banks right. The robot
            // must come back in the same NumStates state it starts a match in, with both jet
            // sub-machines reset to Neutral.
            P1.States.Containers[3].ForceStateChange(2);
            P1.States.Containers[4].ForceStateChange(1);
            P1.States.Containers[1].ForceStateChange((int)ModeState.BankRight);
            Assert.False(P1.IsJetMode);
            Assert.Equal((int)ERoboJetBaseState.NumStates, P1.States.CurrentState());
            Assert.Equal(0, P1.States.Containers[3].CurrentState());
            Assert.Equal(0, P1.States.Containers[4].CurrentState());
        }

        [Fact]
        public void EveryMainStateChangeRederivesTheActiveFormsSubMachines()
        {
            // Forcing the robot to Backward sets its thruster to Backward at once, without a step.
            P1.States.Containers[0].ForceStateChange(7);
            Assert.Equal(2, P1.States.Containers[2].CurrentState()); // Backward
            P1.States.Containers[0].ForceStateChange((int)ModeState.BankLeft);
            // AfterburnerTurnDown sets the jet thruster to Afterburner and the aileron to Down. A
            // jet Dead state resets both to Neutral.
            P1.States.Containers[1].ForceStateChange((int)EJetState.AfterburnerTurnDown);
            Assert.Equal(1, P1.States.Containers[3].CurrentState());
            Assert.Equal(2, P1.States.Containers[4].CurrentState());
            P1.States.Containers[1].ForceStateChange((int)EState.Dead);
            Assert.Equal(0, P1.States.Containers[3].CurrentState());
            Assert.Equal(0, P1.States.Containers[4].CurrentState());

            // ExecuteActions runs the jet's sub-machines and the weapons, not the robot thrusters
            P1.States.Containers[1].ForceStateChange((int)EJetState.BrakeNoTurn);
            // Records each container's state timer before the step, so the time each one ran can
            // be taken as a difference. Rounding to three places absorbs float error.
            List<float> before = P1.States.Containers.Select(container => ((SingleStateContainer)container).StateTimer.CurrentTime).ToList();
            Step(0.1f);
            List<float> ran = P1.States.Containers.Select((container, i) => ((SingleStateContainer)container).StateTimer.CurrentTime - before[i]).ToList();
            Assert.Equal(new[] { 0f, 0.1f, 0f, 0.1f, 0.1f, 0.1f, 0.1f, 0.1f }, ran.Select(time => (float)System.Math.Round(time, 3)));
        }

        [Fact]
        public void TheJetTurnsTowardTheStickTheShorterWayAndIsDrawnUprightFacingLeft()
        {
            // Banking left makes P1 a jet before its rotation is tested.
            P1.States.Containers[0].ForceStateChange((int)ModeState.BankLeft);
            Step(0.1f);
            P1.CurrentRotation = 0.9f * MathHelper.Pi;
            Press(Keys.Left, Keys.Up);
            P1.UpdateRotation();
            // The stick points up and left. One UpdateRotation must raise the rotation from 0.9π
            // by 0.15π, through π, which the test name calls the shorter way.
            Assert.Equal(0.9f * MathHelper.Pi + 0.15f * MathHelper.Pi, P1.CurrentRotation, 4);
            P1.UpdateAnimation();
            Vector2 torso = P1.AnimationContainer.Model.GetBone("Torso Nekkid").AnchorPosition;
            // Although the jet is turned past π, its torso is drawn more than 90 units above the
            // position, so the model is shown upright.
            Assert.True(torso.Y < P1.Position.Y - 90f);

            P1.States.Containers[1].ForceStateChange((int)ERoboJetBaseState.Transforming);
            P1.UpdateRotation();
            // While transforming, UpdateRotation must leave the rotation at 1.05π.
            Assert.Equal(1.05f * MathHelper.Pi, P1.CurrentRotation, 4);

            P1.States.Containers[1].ForceStateChange((int)ModeState.BankRight);
            P1.CurrentRotation = 0f;
            // Back in robot form and flipped, the muzzle is drawn 300 units to the left. The
            // unflipped gun in the weapon tests fires from 300 to the right.
            P1.Flip = true;
            P1.UpdateRotation();
            P1.UpdateAnimation();
            Assert.Equal(P1.Position.X - 300f, P1.AnimationContainer.Model.GetBone("Muzzle").AnchorPosition.X, 2);
        }

        [Fact]
        public void HeadingAndSpeedFollowTheVelocityAndTheRobotDrawsThemAndHandsOnItsFacing()
        {
            // A velocity straight along +Y gives a Heading of exactly UnitY, and a Speed equal to
            // the velocity's length of 500.
            P1.Velocity = new Vector2(0f, 500f);
            Step(0.01f);
            Assert.Equal(Vector2.UnitY, P1.Heading);
            Assert.Equal(P1.Velocity.Length(), P1.Speed);

            // A rotation of π/2 must give the controller a facing of (0, 1), checked to four
            // places.
            P1.CurrentRotation = MathHelper.PiOver2;
            Press();
            Vector2 facing = Donkey.Players[0].InputWrapper.Controller.Facing;
            Assert.Equal(0f, facing.X, 4);
            Assert.Equal(1f, facing.Y, 4);

            RecordingPrimitive prim = new RecordingPrimitive();
            P1.Render(prim, Color.Red);
            Assert.Equal((P1.Position, 300f), Assert.Single(prim.Circles));
            Assert.Equal((P1.Position, P1.Position + 300f * P1.Heading), Assert.Single(prim.Lines));
        }
    }
}
