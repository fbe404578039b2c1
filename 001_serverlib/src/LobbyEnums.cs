/*
 * Lobby enums: the length of an online turn, and the state each lobby button shows, with Tour
 * variants.
 */
using System.Xml.Serialization;


public enum OnlineGameTurnTime {
    Short,
    Long
}





public enum LobbyButtonMode {
    None,
    Challenge,
    ChallengeInactive,
    YourTurn,
    TheirTurn,
    YouWon,
    YouLost,
    WaitJoin,
    
    TourYourTurn,
    TourTheirTurn,
    TourWon,
    TourLost,
}
