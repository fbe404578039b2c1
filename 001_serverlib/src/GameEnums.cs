/*
 * Game-wide enums for card packages, expansions, card actions, play modes, player variables, card
 * types and game modes, plus the prompt callback delegate.
 */
using System;

public delegate void PromptCallback( object data, int result);






public enum PackageNames {
    MainPackage,
    GambitsExpansion,
    CrisisBasesAndShips,
    CrisisEvents,
    CrisisHeroes,
    CrisisFleets,
    None,
}





public enum GameCardAction {
    Play,
    Action,
    Ally,
}




public enum StarRealmsExpansion {
    GambitCardsOnly,
    GambitShipsOnly,
    CrisisBasesAndShips,
    CrisisEvents,
    CrisisHeroes,
    CrisisFleets,
    CoreSet,
    Gambits,
};



public enum PlayCardMode {
    BeforePlay,
    Play,
    Activate,
    Scrap,
    Ally
}




public enum PlayerVar {
    Trade,
    Combat,
    Authority,
    DiscardAtStart
}




/// <summary>
/// Values are set explicitly; None is -1, so it sits outside 0 to 4, the range of the real card
/// types.
/// </summary>
public enum CardType {
    Ship = 0,
    Base = 1,
    Gambit = 2,
    SrEvent = 3,
    Hero = 4,
    None = -1,
}




public enum GameMode {
    SinglePlayer,
    PassAndPlay,
    MultiHost,
    MultiClient,
}
