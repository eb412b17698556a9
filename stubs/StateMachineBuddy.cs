// Stand-in for the StateMachineBuddy library: a state machine of numbered, named states and messages
// with a transition table, which raises StateChangedEvent whenever its state changes.
using System;

namespace StateMachineBuddy
{
    public class StateChangeEventArgs : EventArgs
    {
        public int OldState { get; private set; }
        public int NewState { get; private set; }

        public StateChangeEventArgs(int iOldState, int iNewState)
        {
            OldState = iOldState;
            NewState = iNewState;
        }
    }

    public class StateMachine
    {
        private int[,] m_Transitions;
        private int m_iInitialState;

        public event EventHandler<StateChangeEventArgs> StateChangedEvent;

        public int CurrentState { get; private set; }
        public string[] StateNames { get; private set; }
        public string[] MessageNames { get; private set; }

        public void Set(int iNumStates, int iNumMessages, int iInitialState, int iReserved)
        {
            m_Transitions = new int[iNumStates, iNumMessages];
            for (int iState = 0; iState < iNumStates; iState++)
            {
                for (int iMessage = 0; iMessage < iNumMessages; iMessage++)
                {
                    m_Transitions[iState, iMessage] = -1;
                }
            }
            StateNames = new string[iNumStates];
            MessageNames = new string[iNumMessages];
            m_iInitialState = iInitialState;
            CurrentState = iInitialState;
        }

        public void SetStateName(int iState, string strName)
        {
            StateNames[iState] = strName;
        }

        public void SetMessageName(int iMessage, string strName)
        {
            MessageNames[iMessage] = strName;
        }

        /// <summary>
        /// Message iMessage, received in state iState, moves the machine to iNextState.
        /// </summary>
        public void SetEntry(int iState, int iMessage, int iNextState)
        {
            m_Transitions[iState, iMessage] = iNextState;
        }

        public void SendStateMessage(int iMessage)
        {
            if ((CurrentState < StateNames.Length) && (iMessage < MessageNames.Length) && (m_Transitions[CurrentState, iMessage] >= 0))
            {
                ForceState(m_Transitions[CurrentState, iMessage]);
            }
        }

        public void ForceState(int iState)
        {
            int iOldState = CurrentState;
            CurrentState = iState;
            if ((iOldState != iState) && (null != StateChangedEvent))
            {
                StateChangedEvent(this, new StateChangeEventArgs(iOldState, iState));
            }
        }

        public void ResetToInitialState()
        {
            ForceState(m_iInitialState);
        }
    }
}
