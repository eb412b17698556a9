/*
 * Builds and runs the state containers for a player that switches between a robot mode and a jet
 * mode. Loading from XML or from serialized content appends eight containers in a fixed order: the
 * robot and jet machines come first, followed by the thruster, aileron and weapon machines, so
 * both enums can index Containers directly. When the active mode machine changes state, that
 * mode's child machines are reset and forced to states computed from the parent's current state.
 * When the active machine switches, the other mode's children are reset. Each frame runs the
 * active mode's children and the three weapon machines.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using SPFSettings;
using GameDonkey;
using StateMachineBuddy;

namespace RoboJetsLib
{
    /// <summary>
    /// Values start at 2 because positions 0 and 1 of Containers hold the robot and jet machines
    /// (ERoboJetStateMachines), so RobotThrusters through CounterMeasure are 2 to 7.
    /// </summary>
    enum EContainers
    {
        RobotThrusters = 2,
        JetThrusters,
        JetAilerons,
        Gun,
        Missile,
        CounterMeasure,
    }
    /// <summary>
    /// Transforming is 2, the two switch states are 3 and 4, and NumStates is 5. The thruster and
    /// aileron mappings below subtract 5 to get a state's offset past these base states.
    /// </summary>
    public enum ERoboJetBaseState
    {
        Transforming = 2,
        SwitchToRobotStateMachine,
        SwitchToJetStateMachine,
        NumStates
    }
    /// <summary>
    /// Indexes the robot and jet machines in Containers.
    /// </summary>
    public enum ERoboJetStateMachines
    {
        Robot,
        Jet
    }
    /// <summary>
    /// Entering BankRight switches to the robot machine, entering BankLeft to the jet machine.
    /// </summary>
    public enum ModeState
    {
        /// <summary>
        /// These values alias the base states 3 and 4, so a ModeState and a base state share the
        /// same number.
        /// </summary>
        BankRight = ERoboJetBaseState.SwitchToRobotStateMachine,
        BankLeft = ERoboJetBaseState.SwitchToJetStateMachine
    }
    public class RoboJetsStateContainer : GameDonkey.PlayerObjectStateContainer
    {
        public RoboJetsStateContainer() :
            base()
        {
        }

        /// <summary>
        /// The base handler runs first, so CurrentStateMachine and CurrentState() already reflect
        /// the new state. The child machines do not advance on their own here: each is reset and
        /// then forced to the state derived from the parent state by the mapping methods below.
        /// </summary>
        public override void StateChange(object sender, StateMachineBuddy.StateChangeEventArgs eventArgs)
        {
            base.StateChange(sender, eventArgs);

            if (CurrentStateMachine == (int)ERoboJetStateMachines.Robot)
            {
                // In robot mode, sync the robot thrusters with the current state
                Containers[(int)EContainers.RobotThrusters].Reset();
                Containers[(int)EContainers.RobotThrusters].ForceStateChange(RobotThrusterState());
            }
            else
            {
                // In jet mode, sync the jet thrusters and ailerons with the current state
                Containers[(int)EContainers.JetThrusters].Reset();
                Containers[(int)EContainers.JetThrusters].ForceStateChange(JetThrusterState());
                Containers[(int)EContainers.JetAilerons].Reset();
                Containers[(int)EContainers.JetAilerons].ForceStateChange(JetAileronState());
            }
        }

        /// <summary>
        /// Called when the active machine index changes. Only the children of the mode being left
        /// are reset, which stops the idle mode's thrusters or ailerons from keeping a stale state.
        /// The new mode's children get their state on its next StateChange.
        /// </summary>
        public override void StateMachineIndex(int iIndex, StateMachineBuddy.StateChangeEventArgs eventArgs)
        {
            base.StateMachineIndex(iIndex, eventArgs);
            
            if (iIndex == (int)ERoboJetStateMachines.Robot)
            {
                // Turn off the jet thruster and aileron state machines
                Containers[(int)EContainers.JetThrusters].Reset();
                Containers[(int)EContainers.JetAilerons].Reset();
            }
            else
            {
                // Turn off the robot thruster state machine
                Containers[(int)EContainers.RobotThrusters].Reset();
            }
        }

        /// <summary>
        /// Maps the parent state to one of five robot thruster states, cycling every five states
        /// past NumStates. Example: state 12 gives 12 - 5 = 7, and 7 % 5 = 2. Any base state below
        /// 5, such as 3, gives a negative offset and falls back to 0.
        /// </summary>
        public int RobotThrusterState()
        {
            int result = CurrentState() - (int)ERoboJetBaseState.NumStates;
            if (result >= 0)
            {
                result %= 5;
            }
            else
            {
                result = 0;
            }

            return result;
        }

        /// <summary>
        /// Together with JetAileronState, this treats the jet states past NumStates as rows of
        /// three. The thruster state is the row: state 12 gives offset 7, and 7 / 3 = 2. Base
        /// states give 0.
        /// </summary>
        public int JetThrusterState()
        {
            int result = CurrentState() - (int)ERoboJetBaseState.NumStates;
            if (result >= 0)
            {
                result /= 3;
            }
            else
            {
                result = 0;
            }

            return result;
        }

        /// <summary>
        /// The aileron state is the column within a row of three. State 12 gives offset 7, and 7 %
        /// 3 = 1, so states 5, 6 and 7 give ailerons 0, 1 and 2 with thruster 0. Base states give
        /// 0.
        /// </summary>
        public int JetAileronState()
        {
            int result = CurrentState() - (int)ERoboJetBaseState.NumStates;
            if (result >= 0)
            {
                result %= 3;
            }
            else
            {
                result = 0;
            }

            return result;
        }

        /// <summary>
        /// Only the active mode's child machines execute, matching the resets in StateMachineIndex.
        /// </summary>
        public override void ExecuteActions(GameTimer.GameClock rGameClock)
        {
            base.ExecuteActions(rGameClock);


            // active state machine and childen
            if (CurrentStateMachine == (int)ERoboJetStateMachines.Robot)
            {
                Containers[(int)EContainers.RobotThrusters].ExecuteActions(rGameClock);
            }
            else
            {
                Containers[(int)EContainers.JetThrusters].ExecuteActions(rGameClock);
                Containers[(int)EContainers.JetAilerons].ExecuteActions(rGameClock);
            }
            // The weapon machines run in both modes, whichever mode machine is active.
            Containers[(int)EContainers.Gun].ExecuteActions(rGameClock);
            Containers[(int)EContainers.Missile].ExecuteActions(rGameClock);
            Containers[(int)EContainers.CounterMeasure].ExecuteActions(rGameClock);
        }

        /// <summary>
        /// Each reader adds its container to Containers before returning, so the call order here
        /// sets the container indices. The robot and jet machines must be read first, then the
        /// children in EContainers order. The first failure returns false at once, and the
        /// containers already added stay in Containers.
        /// </summary>
        public override Boolean ReadXmlStateContainer(BaseObjectData xmlData, IGameDonkey rEngine, int iMessageOffset, GameDonkey.BaseObject rOwner)
        {
            StateContainerXML stateNode = (StateContainerXML)xmlData.StateContainers[(int)ERoboJetStateMachines.Robot];
            if (ReadXmlRobotStates(stateNode, rEngine, iMessageOffset, rOwner) == false)
            {
                return false;
            }
            
            stateNode = (StateContainerXML)xmlData.StateContainers[(int)ERoboJetStateMachines.Jet];
            if (ReadXmlJetStates(stateNode, rEngine, iMessageOffset, rOwner) == false)
            {
                return false;
            }

            // The child nodes are taken from StateContainers at the same EContainers numbers that
            // their containers will occupy in Containers.
            if (ReadXmlRobotThrusterStates((StateContainerXML)xmlData.StateContainers[(int)EContainers.RobotThrusters], rEngine, iMessageOffset, rOwner) == false)
            {
                return false;
            }

            if (ReadXmlJetThrusterStates((StateContainerXML)xmlData.StateContainers[(int)EContainers.JetThrusters], rEngine, iMessageOffset, rOwner) == false)
            {
                return false;
            }

            if (ReadXmlJetAileronStates((StateContainerXML)xmlData.StateContainers[(int)EContainers.JetAilerons], rEngine, iMessageOffset, rOwner) == false)
            {
                return false;
            }

            if (ReadXmlWeaponStates((StateContainerXML)xmlData.StateContainers[(int)EContainers.Gun], rEngine, iMessageOffset, rOwner, "Gun") == false)
            {
                return false;
            }

            if (ReadXmlWeaponStates((StateContainerXML)xmlData.StateContainers[(int)EContainers.Missile], rEngine, iMessageOffset, rOwner, "Missiles") == false)
            {
                return false;
            }

            if (ReadXmlWeaponStates((StateContainerXML)xmlData.StateContainers[(int)EContainers.CounterMeasure], rEngine, iMessageOffset, rOwner, "Countermeasures") == false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the robot mode machine with RoboJetsStateMachine(false); the jet machine uses
        /// true. Unlike the child machines, no StateChangedEvent subscription is made here.
        /// </summary>
        private Boolean ReadXmlRobotStates(StateContainerXML rXmlNode, IGameDonkey rEngine, int iMessageOffset, GameDonkey.BaseObject rOwner)
        {
            SingleStateAppenderContainer rRobotStateContainer =
                new SingleStateAppenderContainer(new RoboJetsStateMachine(false), "Robot States");
            Containers.Add(rRobotStateContainer);
            
            return rRobotStateContainer.ReadXmlSingleStateContainer(rXmlNode, rEngine, iMessageOffset, rOwner); 
        }
        
        private Boolean ReadXmlJetStates(StateContainerXML rXmlNode, IGameDonkey rEngine, int iMessageOffset, GameDonkey.BaseObject rOwner)
        {
            SingleStateAppenderContainer rJetStateContainer =
                new SingleStateAppenderContainer(new RoboJetsStateMachine(true), "Jet States");
            Containers.Add(rJetStateContainer);
            
            return rJetStateContainer.ReadXmlSingleStateContainer(rXmlNode, rEngine, iMessageOffset, rOwner); 
        }

        /// <summary>
        /// The child readers all follow one pattern. Each creates the machine, wraps it in an
        /// appender container, and appends the container. It then subscribes the container's
        /// StateChange to the machine's StateChangedEvent, so later ForceStateChange calls on the
        /// container's machine reach the container, and finally reads the XML.
        /// </summary>
        private Boolean ReadXmlRobotThrusterStates(StateContainerXML rXmlNode, IGameDonkey rEngine, int iMessageOffset, GameDonkey.BaseObject rOwner)
        {
            // Create the state machine and state machine container
            RobotThrusterStateMachine rStateMachine = new RobotThrusterStateMachine();
            SingleStateAppenderContainer rStateMachineContainer =
                new SingleStateAppenderContainer(rStateMachine, "Robot Thruster");
            Containers.Add(rStateMachineContainer);

            // Attach the state machine with its state machine container
            rStateMachine.StateChangedEvent += new EventHandler<StateChangeEventArgs>(rStateMachineContainer.StateChange);
            
            return rStateMachineContainer.ReadXmlSingleStateContainer(rXmlNode, rEngine, iMessageOffset, rOwner); 
        }

        /// <summary>
        /// Same pattern as the robot thruster reader, with a JetThrusterStateMachine; this
        /// container lands at index 3.
        /// </summary>
        private Boolean ReadXmlJetThrusterStates(StateContainerXML rXmlNode, IGameDonkey rEngine, int iMessageOffset, GameDonkey.BaseObject rOwner)
        {
        // Create the state machine and state machine container
            JetThrusterStateMachine rStateMachine = new JetThrusterStateMachine();
            SingleStateAppenderContainer rStateMachineContainer =
                new SingleStateAppenderContainer(rStateMachine, "Jet Thruster");
            Containers.Add(rStateMachineContainer);

            // Attach the state machine with its state machine container
            rStateMachine.StateChangedEvent += new EventHandler<StateChangeEventArgs>(rStateMachineContainer.StateChange);
            
            return rStateMachineContainer.ReadXmlSingleStateContainer(rXmlNode, rEngine, iMessageOffset, rOwner); 

        }

        /// <summary>
        /// Same pattern with a JetAileronStateMachine; this container lands at index 4.
        /// </summary>
        private Boolean ReadXmlJetAileronStates(StateContainerXML rXmlNode, IGameDonkey rEngine, int iMessageOffset, GameDonkey.BaseObject rOwner)
        {
        // Create the state machine and state machine container
            JetAileronStateMachine rStateMachine = new JetAileronStateMachine();
            SingleStateAppenderContainer rStateMachineContainer =
                new SingleStateAppenderContainer(rStateMachine, "Jet Aileron");
            Containers.Add(rStateMachineContainer);

            // Attach the state machine with its state machine container
            rStateMachine.StateChangedEvent += new EventHandler<StateChangeEventArgs>(rStateMachineContainer.StateChange);
            
            return rStateMachineContainer.ReadXmlSingleStateContainer(rXmlNode, rEngine, iMessageOffset, rOwner); 
        }

        /// <summary>
        /// The gun, missile and countermeasure containers all use a WeaponStateMachine. They differ
        /// only in their XML node and the name passed here.
        /// </summary>
        private Boolean ReadXmlWeaponStates(StateContainerXML rXmlNode, IGameDonkey rEngine, int iMessageOffset, GameDonkey.BaseObject rOwner, string name)
        {
            // Create the state machine and state machine container
            WeaponStateMachine rStateMachine = new WeaponStateMachine();
            SingleStateAppenderContainer rStateMachineContainer =
                new SingleStateAppenderContainer(rStateMachine, name);
            Containers.Add(rStateMachineContainer);

            // Attach the state machine with its state machine container
            rStateMachine.StateChangedEvent += new EventHandler<StateChangeEventArgs>(rStateMachineContainer.StateChange);
            
            return rStateMachineContainer.ReadXmlSingleStateContainer(rXmlNode, rEngine, iMessageOffset, rOwner); 
        }

        /// <summary>
        /// childNodes is indexed by ERoboJetStateMachines, then by EContainers, like the character
        /// file's StateContainers.
        /// </summary>
        public override void ReadSerializedStateContainer(ContentManager rContent, List<StateContainerXML> childNodes, IGameDonkey rEngine, int iMessageOffset, GameDonkey.BaseObject rOwner)
        {
            // The robot and jet containers are built inline and read before they are added, but
            // they are still appended first, so indices 0 and 1 match the XML path.
            GameDonkey.SingleStateContainer newSingleContainer = new GameDonkey.SingleStateAppenderContainer(new RoboJetsStateMachine(false), "RobotStates");
            newSingleContainer.ReadSerializedSingleStateContainer(rContent, childNodes[(int)ERoboJetStateMachines.Robot], rEngine, iMessageOffset, rOwner);
            Containers.Add(newSingleContainer);

            newSingleContainer = new GameDonkey.SingleStateAppenderContainer(new RoboJetsStateMachine(true), "JetStates");
            newSingleContainer.ReadSerializedSingleStateContainer(rContent, childNodes[(int)ERoboJetStateMachines.Jet], rEngine, iMessageOffset, rOwner);
            Containers.Add(newSingleContainer);

            // The children reuse the XML readers, so their event wiring and append order are the
            // same as in ReadXmlStateContainer. Each one is appended at its EContainers index.
            ReadXmlRobotThrusterStates(childNodes[(int)EContainers.RobotThrusters], rEngine, iMessageOffset, rOwner);
            ReadXmlJetThrusterStates(childNodes[(int)EContainers.JetThrusters], rEngine, iMessageOffset, rOwner);
            ReadXmlJetAileronStates(childNodes[(int)EContainers.JetAilerons], rEngine, iMessageOffset, rOwner);
            ReadXmlWeaponStates(childNodes[(int)EContainers.Gun], rEngine, iMessageOffset, rOwner, "Gun");
            ReadXmlWeaponStates(childNodes[(int)EContainers.Missile], rEngine, iMessageOffset, rOwner, "Missiles");
            ReadXmlWeaponStates(childNodes[(int)EContainers.CounterMeasure], rEngine, iMessageOffset, rOwner, "Countermeasures");
        }
    }
}
