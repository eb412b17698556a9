using System;
using GameDonkey;
using StateMachineBuddy;

namespace RoboJetsLib
{
    class RoboJetsStateMachine : StateMachine
    {

        /// <summary>
        /// The main machine of one form. States 0 and 1 are the engine's EState values, 2 to 4 the
        /// ERoboJetBaseState values, then the five ERobotThrusterStates (robot) or the EJetState
        /// values (jet). Messages are numbered and named like the states.
        /// </summary>
        public RoboJetsStateMachine(bool isJet) : base()
        {
            int iNumStates = isJet ? (int)EJetState.NumJetStates
                : (int)ERoboJetBaseState.NumStates + Enum.GetValues(typeof(ERobotThrusterStates)).Length;

            // Setup state machine maps
            Set(iNumStates, iNumStates, (int)ERoboJetBaseState.NumStates, 0);

            // Setup string names
            for (int iIndex = 0; iIndex < iNumStates; iIndex++)
            {
                String sName;
                if (iIndex < (int)ERoboJetBaseState.Transforming)
                {
                    sName = ((EState)iIndex).ToString();
                }
                else if (iIndex < (int)ERoboJetBaseState.NumStates)
                {
                    sName = ((ERoboJetBaseState)iIndex).ToString();
                }
                else if (isJet)
                {
                    sName = ((EJetState)iIndex).ToString();
                }
                else
                {
                    sName = ((ERobotThrusterStates)(iIndex - (int)ERoboJetBaseState.NumStates)).ToString();
                }
                SetStateName(iIndex, sName);
                SetMessageName(iIndex, sName);
            }

            // A hit kills, and in robot form BankRight turns the robot into a jet
            for (int iState = (int)ERoboJetBaseState.NumStates; iState < iNumStates; iState++)
            {
                SetEntry(iState, (int)EState.Hit, (int)EState.Dead);
                if (!isJet)
                {
                    SetEntry(iState, (int)ModeState.BankRight, (int)ModeState.BankLeft);
                }
            }
        }
    }
}
