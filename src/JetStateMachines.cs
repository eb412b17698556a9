/*
 * Two state machines for the jet form's parts, each sized to its enum, with state i named after
 * the enum's i-th name. The thruster machine's five states match the groups 0 to 4 returned by
 * RoboJetsStateContainer.JetThrusterState. The aileron machine's three states match the variants 0
 * to 2 returned by JetAileronState.
 */
using GameDonkey;
using StateMachineBuddy;
using System;
using Microsoft.Xna.Framework;
using XmlBuddy;
using GameTimer;

namespace RoboJetsLib
{
    class JetAileronStateMachine : StateMachine
    {
        enum JetAileronStates
        {
            Neutral,
            Up,
            Down
        }
        public JetAileronStateMachine()
        {
            Set(Enum.GetValues(typeof(JetAileronStates)).Length, 0, 0, 0);
            int ith = 0;
            foreach (string name in Enum.GetNames(typeof(JetAileronStates)))
            {
                SetStateName(ith, name);
                ++ith;
            }
        }
    }
    class JetThrusterStateMachine : StateMachine
    {
        enum JetThrusterStates
        {
            Neutral,
            Afterburner,
            Brake,
            BankUp,
            BankDown
        }
        public JetThrusterStateMachine()
        {
            Set(Enum.GetValues(typeof(JetThrusterStates)).Length, 0, 0, 0);
            int ith = 0;
            foreach (string name in Enum.GetNames(typeof(JetThrusterStates)))
            {
                SetStateName(ith, name);
                ++ith;
            }
        }
    }
}
