/*
 * Builds a state machine whose states mirror ERobotThrusterStates. It sizes the machine from the
 * enum's member count, then labels each state index with the matching enum name.
 */
using System;
using StateMachineBuddy;

namespace RoboJetsLib
{
    enum ERobotThrusterStates
    {
        SitStill,
        Forward,
        Backward,
        Up,
        Down,
    }

    internal class RobotThrusterStateMachine : StateMachine
    {

        public RobotThrusterStateMachine() : base()
        {
            // Setup state machine maps
            Set(Enum.GetValues(typeof(ERobotThrusterStates)).Length, 0, 0, 0);

            // Setup string names
            int iIndex = 0;
            // GetNames returns names in value order, and the members are numbered 0 to 4, so each
            // index gets its own member's name.
            foreach (String sName in Enum.GetNames(typeof(ERobotThrusterStates)))
            {
                SetStateName(iIndex, sName);
                iIndex++;
            }
        }
    }
}
