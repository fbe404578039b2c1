/*
 * Holds one player's resources (trade, combat, authority) and their cards split into hand, deck,
 * played, discard and permanents. It offers queries across those zones. The top of the deck is the
 * last list element, and StartGameDraw and PeekDeck both work from that end. Permanents hold bases
 * and outposts, and they drive the attack rules.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class GamePlayer {
	public int PlayerId;
	public string name;
	public string avatar;
	public GameState game;
	public List<GamePlayerEffect> effects = new List<GamePlayerEffect>( );
	public int trade;
	public int combat;
	public int authority;
	public List<GameCard> hand = new List<GameCard>( );
	public List<GameCard> deck = new List<GameCard>( );
	public List<GameCard> played = new List<GameCard>( );
	public List<GameCard> discard = new List<GameCard>( );
	public List<GameCard> mPermanents = new List<GameCard>( );
	public int discardAtStart;
	public AiBehavior ai;
	public GamePlayer( )
	{

	}

	public bool IsAi {
		get {
			return ai != null;
		}
	}

	/// <summary>
	/// Returns a new combined list on each call, so changing it leaves the zones untouched.
	/// </summary>
	public List<GameCard> TotalDeck {
		get {
			var lst = new List<GameCard>( );
			lst.AddRange( hand );
			lst.AddRange( deck );
			lst.AddRange( played );
			lst.AddRange( discard );
			lst.AddRange( mPermanents );
			return lst;
		}
	}

	/// <summary>
	/// Returns the live zone list; any other location, such as the center row, throws.
	/// </summary>
	public List<GameCard> GetCards( CardLoc loc )
	{
		switch( loc ) {
		case CardLoc.Hand: return hand;
		case CardLoc.Played: return played;
		case CardLoc.Discard: return discard;
		case CardLoc.Base: return mPermanents;
		case CardLoc.Deck: return deck;
		}
		throw new System.ArgumentException( "Invalid CardLoc " + loc );
	}
	/// <summary>
	/// Builds the starting deck of 8 Scouts and 2 Vipers, shuffles it with the game's random
	/// source, sets authority to 50 and draws the opening hand.
	/// </summary>
	public void StartGame( int draw )
	{
		game.CreateCards( this, deck, 8, "Scout", CardLoc.Deck );
		game.CreateCards( this, deck, 2, "Viper", CardLoc.Deck );
		deck.Shuffle( game.rand );
		trade = 0;
		combat = 0;
		authority = 50;
		StartGameDraw(draw);
	}
	/// <summary>
	/// Takes cards from the end of the deck list, which is the top; it assumes the deck holds at
	/// least draw cards.
	/// </summary>
	public void StartGameDraw(int draw)
	{
		for( int i = 0; i < draw; i++ ) {
			var gc = deck[ deck.Count - 1 ];
			deck.RemoveAt( deck.Count - 1 );
			gc.loc = CardLoc.Hand;
			hand.Add( gc );
		}
	}
	public override string ToString( )
	{
		return name + "(" + PlayerId + ")";
	}

	public bool HasOutposts {
		get {
			foreach( var gc in Permanents ) {
				if( gc.def.isOutpost )
					return true;
			}
			return false;
		}
	}

	public int RealBaseCount {
		get {
			int cnt = 0;
			foreach( var gc in Permanents ) {
				if( gc.def.IsBase )
					++cnt;
			}
			return cnt;
		}
	}

	/// <summary>
	/// Adds bases still in the played zone to the bases among permanents.
	/// </summary>
	public int BaseCountInPlay {
		get {
			int cnt = RealBaseCount;
			foreach( var gc in played ) {
				if( gc.def.IsBase )
					++cnt;
			}
			return cnt;
		}
	}

	static IEnumerable<GameCard> FilterBases( List<GameCard> lst )
	{
		foreach( var gc in lst ) {
			if( gc.def.IsBase )
				yield return gc;
		}
	}

	public IEnumerable<GameCard> RealBases {
		get {
			return FilterBases( mPermanents );
		}
	}

	public IEnumerable<GameCard> Permanents {
		get {
			return mPermanents;
		}
	}


	/// <summary>
	/// A non-base card is never attackable. An outpost always is, and any other base only once no
	/// outposts remain.
	/// </summary>
	public bool IsBaseAttackable( GameCard gc )
	{
		if( !gc.def.IsBase )
			return false;
		if( gc.def.isOutpost )
			return true;
		// Must attack outpost first
		return !HasOutposts;
	}

	public bool IsPlayerAttackable {
		get {
			// Must attack outpost plyaers
			return !HasOutposts;
		}
	}

	/// <summary>
	/// Counts matching cards in all five zones, deck included; EveryCardInPlay below checks only
	/// permanents and played cards.
	/// </summary>
	public int EveryCard( GameCardFilterDelegate dlg )
	{
		int cnt = 0;
		foreach( var c in mPermanents )
			cnt += dlg( c ) ? 1 : 0;
		foreach( var c in discard )
			cnt += dlg( c ) ? 1 : 0;
		foreach( var c in hand )
			cnt += dlg( c ) ? 1 : 0;
		foreach( var c in deck )
			cnt += dlg( c ) ? 1 : 0;
		foreach( var c in played )
			cnt += dlg( c ) ? 1 : 0;

		return cnt;
	}

	public int EveryCardInPlay( GameCardFilterDelegate dlg )
	{
		int cnt = 0;
		foreach( var c in mPermanents )
			cnt += dlg( c ) ? 1 : 0;
		foreach( var c in played )
			cnt += dlg( c ) ? 1 : 0;

		return cnt;
	}


	public IEnumerable<GameCard> AllCardsExceptDeck {
		get {
			return mPermanents.Concat( hand ).Concat( played ).Concat( discard );
		}
	}

	/// <summary>
	/// i counts down from the top: 0 is the top card, and a depth past the bottom returns null.
	/// </summary>
	public GameCard PeekDeck( int i )
	{
		int index = deck.Count - i - 1;
		if( index < 0 )
			return null;
		return deck[ index ];
	}

	public int TotalDeckCount {
		get{
			return mPermanents.Count + hand.Count + deck.Count + played.Count + discard.Count;
		}
	}
	public void AddPermanent( GameCard gc )
	{
		mPermanents.Add( gc );
	}
	public void RemovePermanent( GameCard gc )
	{
		mPermanents.Remove( gc );
	}
}
