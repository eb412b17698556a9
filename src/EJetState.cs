/*
 * Lists every RoboJet flight state as one thrust mode (neutral, afterburner, brake, bank up, bank
 * down) paired with one turn direction.
 */
namespace RoboJetsLib
{
    // All the possible RoboJet states
    public enum EJetState
    {
        FlyNeutralNoTurn = 5,
        FlyNeutralTurnUp,
        FlyNeutralTurnDown,
        AfterburnerNoTurn,
        AfterburnerTurnUp,
        AfterburnerTurnDown,
        BrakeNoTurn,
        BrakeTurnUp,
        BrakeTurnDown,
        BankUpNoTurn,
        BankUpTurnUp,
        BankUpTurnDown,
        BankDownNoTurn,
        BankDownTurnUp,
        BankDownTurnDown,
        /// <summary>
        /// Numbering starts at 5, so this value is 20, not the 15 states listed.
        /// </summary>
        NumJetStates
    };
}
