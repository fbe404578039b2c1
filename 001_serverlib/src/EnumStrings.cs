/// <summary>
/// Enumerations shared by the UI and game code: app modes, card locations, reasons a card moved,
/// card tint styles, text alignment and mouse states.
/// </summary>
public enum AppUiMode {
    None,
    SinglePlayer_Campaign,
    Online,
    MultiplayerClient,
    MultiplayerHost,
    PassAndPlay,
    SinglePlayer_vsAI,
    Tutorial,
}


/// <summary>
/// Each location is its own bit, so several can be OR-ed into one mask, e.g. Hand | Discard = 0x1 |
/// 0x8 = 0x9.
/// </summary>
public enum CardLoc {
    Hand = 0x1, 
    Deck = 0x2,
    Played = 0x4,
    Discard = 0x8,
    CenterRow = 0x10,
    MainDeck = 0x20,
    ExplorerRow = 0x40,
    Base = 0x80,
    Null = 0x100,

    OtherPlayerHand = 0x200,
    OtherPlayerDiscard = 0x400,
}


public enum CardMovedReason {
    Draw,
    PlayShip,
    PlayBase,
    Discard,
    Scrap,
    Shuffle,
    FillCenterRow,
    Acquire,
    AcquireTopDeck,
    AcquireBaseToPlay,
    ReturnToTopDeck,
    ReturnToHand,
    RotateCenterRow,
    Create,
    CrisisEvent,
    AcquireHeroToPlay
}


public enum CardTintStyle {
    None,
    Selectable,
    Special,
    Red,
    Gray,
    Selected,
    Hover
}





public enum GuiFixedTextAlignEnum {
    Left,
    Center,
    Right
}


enum MouseState {
    NoState,
    MouseDown,
    LongPress,
    Drag,
    MouseEnter,
    MouseExit
}
