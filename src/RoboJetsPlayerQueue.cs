/*
 * Creates human and AI characters that share this queue's character clock and explosions list.
 * Each one gets the current m_iNextObjectID as its ID, and the counter is then incremented.
 */
using System.Collections.Generic;
using GameDonkey;
using Microsoft.Xna.Framework;
using FlockBuddy;


namespace RoboJetsLib
{
    public class RoboJetsPlayerQueue : PlayerQueue
    {
        #region Properties

        private List<IBaseEntity> Explosions { get; set; }
        #endregion
        #region Constructors

        public RoboJetsPlayerQueue(Color PlayerColor, int iQueueID, List<IBaseEntity> explosions)
            : base(PlayerColor, iQueueID)
        {
            Explosions = explosions;
        }
        #endregion
        #region Methods
        public override PlayerObject CreateHumanPlayer()
        {
            return new RoboJetsPlayerObject(m_CharacterClock, m_iNextObjectID++, Explosions);
        }
        public override PlayerObject CreateAiPlayer()
        {
            // Takes the same arguments as the human player; only the class created is different.
            return new RoboJetsAiObject(m_CharacterClock, m_iNextObjectID++, Explosions); 
        }
        #endregion
    }
}
