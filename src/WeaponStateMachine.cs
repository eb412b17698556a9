/*
 * Builds a state machine with one message, Shoot, and names that message slot from the
 * WeaponMessage enum.
 */
using System;
using StateMachineBuddy;

namespace RoboJetsLib
{
    enum WeaponMessage
    {
        Shoot,
    }
    
    class WeaponStateMachine : StateMachine
    {

        public WeaponStateMachine() : base()
        {
            // Setup state machine maps
            Set(0, (int)WeaponMessage.Shoot + 1, 0, 0);

            // Setup string names
            int iIndex = 0;
            // Shoot is 0, so the message count passed to Set is 1 and only index 0 gets a name.
            foreach (String sName in Enum.GetNames(typeof(WeaponMessage)))
            {
                SetMessageName(iIndex, sName);
                iIndex++;
            }
        }
    }
}
