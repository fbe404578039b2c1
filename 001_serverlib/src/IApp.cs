/*
 * Contract for a UI that is told of card moves, card creation, shuffles, player variable and
 * effect changes, messages and the game's end, and that exposes the GameState it shows.
 */
using System.Collections.Generic;
using System.Collections;

public delegate void ResetUiEndDelegate();

public interface IAppUi {
    void CardMoved( GameCard gc, CardMovedReason reason, 
                    CardLoc prevLoc, int prevIdx );

    void ShuffleDiscard( GamePlayer pl );

    void CardsMoved( List<GameCard> cards, CardMovedReason reason );

    void CardCreated( GameCard gc );
    
    void ResetUi( bool startTurn );

    /// <summary>
    /// The old parameter carries the variable's earlier value, and the context comes with it.
    /// </summary>
    void PlayerVarChanged( GamePlayer pl, PlayerVar pv, int old, GameContext ctx );
    void PlayerEffectChanged( GamePlayer pl );

    void BeginSeq();
    void CommitSeq();

    /// <summary>
    /// Returns an IEnumerator, the form Unity coroutines iterate, so a caller can yield on it.
    /// </summary>
    IEnumerator WaitAnim();

    GameState game {
        get;
    }
    
    void ShowMessage( string title );
    void ShowMessage( string title, GameContext ctx );

    void EndGame( GamePlayer winner, string msg );
}
