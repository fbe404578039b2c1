/*
 * Implements card abilities and player effects for a deck-building card game. Abilities
 * (CardAbility) run two ways: an AI path through AI_Process, or a player path where GetPreInputs
 * builds a card-selection filter and Process applies the chosen inputs. Effects (GamePlayerEffect)
 * sit on a player's effect stack. Execute either resolves at once, popping itself and returning
 * true, or pushes a selection handler and returns false; that handler's callback later pops the
 * effect and calls ui.OnInput to resume. Each effect's AI_Process applies the same rule without
 * prompting.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Scraps cards from hand or discard, optionally limited to ValidFactions, and draws one card per
/// card scrapped.
/// </summary>
public class ScrapAndRedrawAbility : CardAbility {
	string mTitle;
	int mCount;

	/// <summary>
	/// Null means every faction is allowed; otherwise a card needs at least one listed faction.
	/// </summary>
	public string[] ValidFactions;

	public ScrapAndRedrawAbility( string atitle, int count )
	{
		mTitle = atitle;
		mCount = count;
	}
	public override void Process( GameContext ctx )
	{
	}

	public override string GetDescription( )
	{
		return mTitle;
	}

	bool IsValidFaction( GameCard gc )
	{
		return ValidFactions == null || ValidFactions.Any( x => gc.HasFaction( x ) );
	}

	/// <summary>
	/// Builds the candidates from the owner's hand plus discard, filtered by faction, and lets the
	/// AI pick one. It returns false when there are no candidates or the AI declines, and true only
	/// after a scrap.
	/// </summary>
	bool AI_TryScrap( GameContext ctx, int count )
	{
		var lst = new List<GameCard>( );
		lst.AddRange( ctx.card.owner.hand );
		lst.AddRange( ctx.card.owner.discard );
		lst.RemoveAll( (GameCard c ) => {
			return !IsValidFaction( c );
		} );

		if( lst.Count == 0 )
			return false;

		// The count passed here is the number of scraps still available, e.g. mCount then mCount -
		// 1.
		GameCard scrapCard = ctx.ai.TryScrapRedraw( ctx, lst, count );
		if( scrapCard != null ) {
			ctx.card.game.ShowMessage( "Scrapping " + scrapCard.def.name, ctx );
			ctx.card.game.ScrapCard( scrapCard );
			return true;
		}
		return false;
	}

	public override void AI_Process( GameContext ctx )
	{
		// Up to two attempts, the second only when the count allows two, each rebuilding the
		// candidate list so an already scrapped card cannot be offered again; draws come after
		// both, e.g. one success means one draw.
		int cardsScrapped = 0;
		if( AI_TryScrap( ctx, mCount ) )
			cardsScrapped += 1;
		if( mCount > 1 && AI_TryScrap( ctx, mCount - 1 ) )
			cardsScrapped += 1;
		for( int i = 0; i < cardsScrapped; i++ )
			ctx.card.game.DrawCard( ctx.card.game.currentPlayer );
		return;
	}

	public override CardAbilityPreInput GetPreInputs( GameContext ctx )
	{
		// The source card itself is excluded, and only the current player's hand or discard cards
		// of a valid faction can be picked, up to mCount of them.
		return new SelectCardPreInput( this, mTitle, mCount, delegate( GameCard gc ) {
			return gc != ctx.card && gc.owner == gc.game.currentPlayer &&
			(gc.loc == CardLoc.Hand || gc.loc == CardLoc.Discard) && IsValidFaction(gc);
		} );
	}

	/// <summary>
	/// Every selection is scrapped before any card is drawn, so a fresh draw can't be scrapped by
	/// the same ability; e.g. two inputs give two scraps, then two draws for the owner.
	/// </summary>
	public override void Process( GameContext ctx, CardAbilityInput[] inputs )
	{
		var g = ctx.card.game;
		foreach( var inp in inputs ) {
			g.ShowMessage( "Scrapping " + inp.SelectedCard.def.name, ctx );
			g.ScrapCard( inp.SelectedCard );
		}
		for( int i = 0; i < inputs.Length; i++ )
			g.DrawCard( ctx.card.owner );
	}
}

public class ScrapCenterRowAbility : CardAbility {
	int mCount = 1;
	public ScrapCenterRowAbility( )
	{
		mCount = 1;
	}
	public ScrapCenterRowAbility( int count )
	{
		mCount = count;
	}
	public override string GetDescription( )
	{
		return "Scrap a card in the center row";
	}

	/// <summary>
	/// Only counts of 1 and 5 have AI behaviour; any other count does nothing for the AI.
	/// </summary>
	public override void AI_Process( GameContext ctx )
	{
		if( mCount == 1 ) {
			var ans = ctx.ai.TryScrapTradeRow( ctx );
			if( ans != null ) {
				ctx.card.game.ShowMessage( "Scrap Trade Row:" + ans.def.name, ctx );
				ctx.card.game.ScrapCard( ans );
			}
		}
		else if( mCount == 5 ) {
			// Iterates a snapshot of the row, so changes ScrapCard makes to the row during the
			// loop don't affect the enumeration.
			var lst = new List<GameCard>( ctx.card.game.CenterRowCardList );
			var best = ctx.ai.ai.GetHighestFactionCountNoTies( );
			foreach( GameCard gc in lst ) {
				// With a count of 5, every center-row card lacking the AI's single leading faction
				// is scrapped, however many that is.
				if( !gc.HasFaction( best ) ) {
					ctx.card.game.ShowMessage( "Scrap Trade Row:" + gc.def.name, ctx );
					ctx.card.game.ScrapCard( gc );
				}
			}
		}
	}


	public override CardAbilityPreInput GetPreInputs( GameContext ctx )
	{
		string texts = ( mCount == 1) ? "Scrap a card in the Trade Row" : "Scrap up to " + mCount + " cards in the Trade Row";
		return new SelectCardPreInput( this, texts, mCount, delegate( GameCard gc ) {
			// Unowned cards in the center row only; up to mCount may be chosen.
			return gc != ctx.card && gc.owner == null && gc.loc == CardLoc.CenterRow;
		} );
	}

	public override void Process( GameContext ctx, CardAbilityInput[] inputs )
	{
		var g = ctx.card.game;
		foreach( var inp in inputs ) {
			g.ShowMessage( "Scrap Trade Row: " + inp.SelectedCard.def.name, ctx );

			g.ScrapCard( inp.SelectedCard );
		}
	}
}


public class ScrapHandAbility : CardAbility {

	public ScrapHandAbility( )
	{
	}
	public override string GetDescription( )
	{
		return "Scrap a card from your hand";
	}

	public override void AI_Process( GameContext ctx )
	{
		var gc = ctx.card;
		var sel = ctx.ai.ChooseScrapFromHand( ctx );
		if( sel != null ) {
			// Logs the card for debugging before the scrap is shown and applied.
			Debug.Log( "AI ScrapHandAbility: Scrapping " + sel );
			gc.game.ShowMessage( "Scrapping " + sel.def.name, ctx );
			gc.game.ScrapCard( sel );
		}
	}

	public override CardAbilityPreInput GetPreInputs( GameContext ctx )
	{
		// Exactly one card from the current player's hand, never the source card.
		return new SelectCardPreInput( this, "Scrap a card from your hand", 1, delegate( GameCard gc ) {
			return gc != ctx.card && gc.owner == gc.game.currentPlayer &&
			( gc.loc == CardLoc.Hand );
		} ) { action = "Scrap" };
	}

	public override void Process( GameContext ctx, CardAbilityInput[] inputs )
	{
		var g = ctx.card.game;
		foreach( var inp in inputs ) {
			g.ShowMessage( "Scrapping " + inp.SelectedCard.def.name, ctx );
			g.ScrapCard( inp.SelectedCard );
		}
	}

	/// <summary>
	/// Skips the prompt when the owner's hand is empty.
	/// </summary>
	public override bool NeedsInput( GameContext ctx )
	{
		return ctx.card.owner.hand.Count > 0;
	}
}

public class ScrapHandDiscardAbility : CardAbility {
	public ScrapHandDiscardAbility( )
	{
	}
	public override string GetDescription( )
	{
		return "Scrap a card from your hand or discard pile";
	}

	public override void AI_Process( GameContext ctx )
	{
		var gc = ctx.card;
		// The AI chooses for the card's owner; null means it declines to scrap.
		var sel = ctx.ai.TryScrapHandDiscard( gc.owner );
		Debug.Log( "AI_Process ScrapHandDiscard ans=" + sel );
		if( sel != null ) {
			gc.game.ShowMessage( "Scrapping " + sel.def.name, ctx );
			gc.game.ScrapCard( sel );
		}
	}

	public override CardAbilityPreInput GetPreInputs( GameContext ctx )
	{
		string action = "Scrap a card from your hand or discard pile";
		// The campaign may supply its own selector and prompt; the out parameter always overwrites
		// action, so the default text above is used only through the literal in the fallback
		// branch.
		var selector = ctx.card.game.Campaign.GetPreInputSelector( ctx, out action );
		if (selector == null) {
			// Fallback filter: one card from the current player's hand or discard, excluding the
			// source card.
			return new SelectCardPreInput( this, "Scrap a card from your hand or discard pile", 1, delegate( GameCard gc ) {
				return gc != ctx.card && gc.owner == gc.game.currentPlayer &&
				( gc.loc == CardLoc.Hand || gc.loc == CardLoc.Discard );
			} ) { action = "Scrap" };
		}
		return new SelectCardPreInput( this, action, 1, selector ) { action = "Scrap" };
	}

	public override void Process( GameContext ctx, CardAbilityInput[] inputs )
	{
		var g = ctx.card.game;
		foreach( var inp in inputs ) {
			g.ShowMessage( "Scrapping " + inp.SelectedCard.def.name, ctx );
			g.ScrapCard( inp.SelectedCard );
		}
	}

	/// <summary>
	/// A positive campaign scrap count forces input. Otherwise input is needed only if there is a
	/// discard pile or a hand card other than the source card itself.
	/// </summary>
	public override bool NeedsInput( GameContext ctx )
	{
		int count = ctx.card.game.Campaign.GetCardCountToScrap(ctx);
		if( count > 0 )
			return true;
		return ctx.card.owner.discard.Count > 0 || ctx.card.owner.hand.Any( c => c != ctx.card );
	}
}

public class TradeMissionAbility : CardAbility {
	public TradeMissionAbility( )
	{

	}

	/// <summary>
	/// Gives the current player 4 trade and sends their next acquisition to the top of their deck.
	/// It then queues a TradeMissionEffect on the other player's stack.
	/// </summary>
	public override void Process( GameContext ctx )
	{
		var g = ctx.card.game;
		g.SetTrade( g.currentPlayer, g.currentPlayer.trade + 4, ctx );
		g.ShowMessage( "Trade Mission: Next ship to top", null );
		g.SetNextAcquireTopDeck( );
		g.PushEffect( g.otherPlayer, new TradeMissionEffect( ), false );
	}
}

public class TriggerAllyAbility : CardAbility {
	string mFaction;

	public TriggerAllyAbility( string fac )
	{
		mFaction = fac;
	}

	/// <summary>
	/// Registers mFaction as a global ally for the game; IsSimple reports that no player input is
	/// needed.
	/// </summary>
	public override void Process( GameContext ctx )
	{
		ctx.card.game.AddGlobalAlly( mFaction );
	}

	public override bool IsSimple( )
	{
		return true;
	}
}



public class BlackHoleEffect : GamePlayerEffect {
	public BlackHoleEffect( )
	{
	}

	/// <summary>
	/// The selection is capped at the hand size, so a hand of one allows only one discard. Choosing
	/// none is allowed, but cancelling is not.
	/// </summary>
	public override bool Execute( AppUi ui )
	{
		int cnt = Math.Min( 2, ui.game.localPlayer.hand.Count );
		string actTxt = "Black Hole: Discard up to two cards. Lose 4 authority for every card not discarded.";
		var sinp = new SelectCardPreInput( null, actTxt, cnt, gc => {
			return gc.loc == CardLoc.Hand && gc.owner == gc.game.currentPlayer;
		} ) { action = "Discard" };
		var inp = new SelectCardInputHandler3( ui, sinp, OnSelected );
		inp.SelectNoneText = "Discard None";
		inp.CanCancel = false;
		ui.PushInputHandler( inp );
		return false;
	}

	/// <summary>
	/// Resolves the choice. Each card not discarded out of two costs 4 authority, e.g. one discard
	/// means 4 lost and none means 8.
	/// </summary>
	void OnSelected( SelectCardInputHandler3 inp )
	{
		var ui = inp.ui;
		var gp = ui.game.localPlayer;
		ui.game.PopEffect( gp );
		int cnt = inp.SelectedCards.Count;
		foreach( var gc in inp.SelectedCards ) {
			ui.game.DiscardCard( gc );
			ui.game.ShowMessage( "Black Hole: Discarding " + gc.def.name, null );
		}
		int authorityLoss = (2 - cnt) * 4;
		if( authorityLoss > 0 ) {
			ui.game.ShowMessage( "Black Hole: Lose " + authorityLoss + " Authority", null );
			// Authority is floored at 1, so this effect alone can never bring a player to zero.
			ui.game.SetAuthority( gp, Math.Max( 1, gp.authority - authorityLoss ), null );
		}

		ui.OnInput( );

	}

	public override void AI_Process( GameState game )
	{
		var gp = game.currentPlayer;
		var ai = gp.ai;
		int cnt = Math.Min( 2, gp.hand.Count );
		int ndiscard = 0;
		// At 30 authority or more the AI keeps its hand and takes the loss. Below that it discards
		// as many as it can, up to two.
		if( gp.authority < 30 ) {
			for( int i = 0; i < cnt; i++ ) {
				var ans = ai.ChooseDiscardFromHand();
				game.DiscardCard( ans );
				game.ShowMessage( "Black Hole: Discarding " + ans.def.name, null );
				ndiscard += 1;
			}

		}
		int authorityLoss = ( 2 - ndiscard ) * 4;
		if( authorityLoss > 0 ) {
			game.ShowMessage( "Black Hole: Lose " + authorityLoss + " Authority", null );
			game.SetAuthority( gp, Math.Max( 1, gp.authority - authorityLoss ), null );
		}
	}
}


public class BombardmentEffect : GamePlayerEffect {
	public BombardmentEffect( )
	{
	}

	/// <summary>
	/// Only the current player's real bases in the Base location can be chosen, and choosing none
	/// takes the 6-authority penalty.
	/// </summary>
	public override bool Execute( AppUi ui )
	{
		string actTxt = "Bombardment: Destroy a base or lose 6 authority.";
		var sinp = new SelectCardPreInput( null, actTxt, 1, gc => {
			return gc.loc == CardLoc.Base && gc.def.IsBase && gc.owner == gc.game.currentPlayer;
		} ) { action = "Destroy" };
		var inp = new SelectCardInputHandler3( ui, sinp, OnSelected );
		inp.SelectNoneText = "Destroy None";
		inp.CanCancel = false;
		ui.PushInputHandler( inp );
		return false;
	}

	void OnSelected( SelectCardInputHandler3 inp )
	{
		var ui = inp.ui;
		var gp = ui.game.localPlayer;
		ui.game.PopEffect( gp );
		int cnt = inp.SelectedCards.Count;
		if( cnt == 1 ) {
			var gc = inp.SelectedCards[ 0 ];
			ui.game.ShowMessage( "Bombardment: Discarded " + gc.def.name, null );
			ui.game.DiscardCard( gc );
		}
		else {
			ui.game.ShowMessage( "Bombardment: Lose 6 Authority", null );
			ui.game.SetAuthority( gp, Math.Max( 1, gp.authority - 6 ), null );
		}

		ui.OnInput( );
	}

	public override void AI_Process( GameState game )
	{
		var gp = game.currentPlayer;
		game.ShowMessage( "Bombardment!", null );
		// The AI takes the 6-authority loss when it has no base in play or can afford it at 30 or
		// more; otherwise it gives up a base.
		if( gp.BaseCountInPlay == 0 || gp.authority >= 30 ) {
			game.ShowMessage( "Bombardment: Lose 6 Authority", null );
			game.SetAuthority( gp, Math.Max( 1, gp.authority - 6 ), null );
		}
		else {
			var bases = gp.RealBases;
			// Each real base is scored as 100 minus its health, and the base Consider returns is
			// discarded.
			var ans = GameCardConsiderRec.Consider( bases, b => {
				return ( 100 - b.def.health );
			} );
			game.ShowMessage( "Bombardment: Discarded " + ans.def.name, null );
			game.DiscardCard( ans );
		}
	}
}


public class DiscardCardGameEffect : GamePlayerEffect {
	public int Value;
	public bool ScrapCard;
	public DiscardCardGameEffect( )
	{
	}

	/// <summary>
	/// Hands the whole discard step to DiscardCardInputHandler with Value and ScrapCard. The
	/// handler resolves it, since this class pops nothing itself.
	/// </summary>
	public override bool Execute( AppUi ui )
	{
		ui.PushInputHandler( new DiscardCardInputHandler( ui, ui.game.currentPlayer, Value, ScrapCard ) );
		return false;
	}
}


public class GalacticSummitEffect : GamePlayerEffect {
	public GalacticSummitEffect( )
	{
	}

	public override bool Execute( AppUi ui )
	{
		AI_Process( ui.game );
		ui.game.PopEffect( ui.game.localPlayer );
		return true;
	}

	public override void AI_Process( GameState game )
	{
		foreach( var gp in game.players ) {
			// Every player gains 7 authority, with the same floor of 1 used elsewhere.
			game.SetAuthority( gp, Math.Max( 1, gp.authority + 7 ), null );
		}
		game.ShowMessage( "Galactic Summit: +7 Authority", null );
	}
}

/// <summary>
/// Base for effects queued on a player. Execute returning true means the effect finished
/// immediately; the default AI_Process does nothing.
/// </summary>
public abstract class GamePlayerEffect {
	public abstract bool Execute( AppUi ui );

	public virtual void AI_Process( GameState game )
	{
	}
}


public class QuasarEffect : GamePlayerEffect {
	public QuasarEffect( )
	{
	}
	public override bool Execute( AppUi ui )
	{
		AI_Process( ui.game );
		ui.game.PopEffect( ui.game.localPlayer );
		return true;
	}

	public override void AI_Process( GameState game )
	{
		// The current player draws two, whichever player's stack held the effect.
		game.DrawCards( game.currentPlayer, 2 );
		game.ShowMessage( "Quasar: Draw Two Cards!", null );
	}
}

public class ScrapHandDiscardEffect : GamePlayerEffect {
	public int mValue;
	public ScrapHandDiscardEffect( )
	{
		mValue = 1;
	}
	public ScrapHandDiscardEffect( int count )
	{
		mValue = count;
	}
	/// <summary>
	/// Lets the player scrap up to mValue cards from their own hand or discard. Selecting fewer is
	/// allowed, but the step cannot be cancelled.
	/// </summary>
	public override bool Execute( AppUi ui )
	{
		string actTxt = "Comet: Scrap up to two cards in your hand or discard pile.";
		var sinp = new SelectCardPreInput( null, actTxt, mValue, delegate( GameCard gc ) {
			return ((gc.loc == CardLoc.Hand) || (gc.loc == CardLoc.Discard))
				&& gc.owner == gc.game.currentPlayer;
		} );
		var inp = new SelectCardInputHandler3( ui, sinp, OnSelected );
		inp.CanCancel = false;
		ui.PushInputHandler( inp );
		return false;
	}

	void OnSelected( SelectCardInputHandler3 inp )
	{
		var ui = inp.ui;
		var gp = ui.game.localPlayer;
		ui.game.PopEffect( gp );
		foreach( var gc in inp.SelectedCards ) {
			ui.game.ShowMessage( "Comet: Scrapping " + gc.def.name, null );
			ui.game.ScrapCard( gc );
		}

		ui.OnInput( );
	}

	public override void AI_Process( GameState game )
	{
		var gp = game.currentPlayer;
		var ai = gp.ai;
		// Asks the AI once per allowed scrap, skipping any round where it returns null.
		for( int i = 0; i < mValue; i++ ) {
			var ans = ai.TryScrapHandDiscard( gp );
			if( ans != null ) {
				game.ShowMessage( "Comet: Scrapping " + ans.def.name, null );
				game.ScrapCard( ans );
			}
		}
	}
}


/*
 * Start the turn. Trigger all automatic abilities.
 */
public class StartTurnEffect : GamePlayerEffect {
	public StartTurnEffect( )
	{
	}

	/// <summary>
	/// Runs the game's automatic ability triggers, then removes itself from the local player's
	/// stack.
	/// </summary>
	public override bool Execute( AppUi ui )
	{
		ui.game.AutoTriggerAbilities( );
		ui.game.PopEffect( ui.game.localPlayer );
		return true;
	}
}

public class SupernovaEffect : GamePlayerEffect {
	public SupernovaEffect( )
	{
	}

	public override bool Execute( AppUi ui )
	{
		AI_Process( ui.game );
		ui.game.PopEffect( ui.game.localPlayer );
		return true;
	}
	public override void AI_Process( GameState game )
	{
		game.ShowMessage( "Supernova!", null );
		// Every player loses 5 authority (floored at 1), then each occupied center-row slot is
		// scrapped and null slots are skipped.
		bool noEffects = true;
		foreach( var gp in game.players ) {
			game.SetAuthority( gp, Math.Max( 1, gp.authority - 5 ), null );
		}
		if( noEffects ) {
			for( int i = 0; i < game.centerRow.Length; i++ ) {
				if( game.centerRow[ i ] != null )
					game.ScrapCard( game.centerRow[ i ] );
			}
		}
	}
}


/// <summary>
/// Makes the current player put discardCount cards back on top of their deck, chosen only from the
/// card ids in validIds.
/// </summary>
public class TopOfDeckEffect : GamePlayerEffect {
	public int discardCount;
	public int[] validIds;
	public TopOfDeckEffect( )
	{
	}

	public TopOfDeckEffect( int adiscard, int[] avalidIds )
	{
		discardCount = adiscard;
		validIds = avalidIds;
	}

	public override bool Execute( AppUi ui )
	{
		string actTxt;
		if( discardCount == 1 ) {
			actTxt = "Warp Jump: Put a card on top of your deck.";
		}
		else {
			actTxt = "Warp Jump: Put " + discardCount + " cards on top of your deck.";
		}
		var sinp = new SelectCardPreInput( null, actTxt, discardCount, delegate( GameCard gc ) {
			return validIds.Contains( gc.CardId );
		} );
		// MinCount equal to the maximum forces exactly discardCount picks.
		sinp.MinCount = discardCount;
		var inp = new SelectCardInputHandler3( ui, sinp, OnSelected );
		inp.CanCancel = false;
		ui.PushInputHandler( inp );
		return false;
	}

	/// <summary>
	/// Cards go to the top in selection order, so the last card selected ends up on top if
	/// ToTopDeck places each above the previous.
	/// </summary>
	void OnSelected( SelectCardInputHandler3 inp )
	{
		var ui = inp.ui;
		var gp = ui.game.currentPlayer;
		ui.game.PopEffect( gp );
		foreach( var gc in inp.SelectedCards ) {
			ui.game.ShowMessage( "Warp Jump: Card to top of deck", null );
			ui.game.ToTopDeck( gc );
		}

		ui.OnInput( );
	}

	public override void AI_Process( GameState game )
	{
	}
}


public class TradeMissionEffect : GamePlayerEffect {
	public TradeMissionEffect( )
	{
	}

	public override bool Execute( AppUi ui )
	{
		AI_Process( ui.game );
		ui.game.PopEffect( ui.game.localPlayer );
		return true;
	}

	public override void AI_Process( GameState game )
	{
		game.DrawCards( game.currentPlayer, 2 );
		game.ShowMessage( "Trade Mission: Draw Two Cards!", null );
	}
}

public class TradeMissionSelfEffect : GamePlayerEffect {
	public TradeMissionSelfEffect( )
	{
	}

	public override bool Execute( AppUi ui )
	{
		AI_Process( ui.game );
		ui.game.PopEffect( ui.game.localPlayer );
		return true;
	}

	public override void AI_Process( GameState game )
	{
		game.SetTrade( game.currentPlayer, game.currentPlayer.trade + 4, null );
		game.ShowMessage( "Trade Mission: Next ship to top", null );
		game.SetNextAcquireTopDeck( );
	}
}


public class WarpJumpEffect : GamePlayerEffect {
	public int DrawValue;
	public int TopOfDeckValue;

	public WarpJumpEffect( )
	{
		DrawValue = 3;
		TopOfDeckValue = 2;
	}


	/// <summary>
	/// Draws DrawValue cards and finds which ones are new by comparing card ids with the hand taken
	/// before the draw. It then replaces itself with a TopOfDeckEffect limited to those new cards.
	/// </summary>
	public override bool Execute( AppUi ui )
	{
		GamePlayer gp = ui.game.currentPlayer;
		int oldHandCount = gp.hand.Count;
		var handCardIds = gp.hand.Select( c => c.CardId ).ToList( );
		ui.game.ShowMessage( "Warp Jump: Drawing " + DrawValue + " cards", null );
		ui.game.DrawCards( gp, DrawValue );
		// The pop comes before the push, so the follow-up effect takes this effect's place on the
		// stack.
		ui.game.PopEffect( gp );
		var newCards = gp.hand.Where( c => !handCardIds.Contains( c.CardId ) ).ToList( );
		int cnt = gp.hand.Count - oldHandCount;
		if( cnt > 0 ) {
			var arrIds = newCards.Select( c => c.CardId ).ToArray( );
			// If fewer cards arrive than TopOfDeckValue, only that many must go back; e.g. 3 drawn
			// gives 2, and 1 drawn gives 1.
			int topDeckCount = Math.Min( TopOfDeckValue, cnt );
			ui.game.PushEffect( gp, new TopOfDeckEffect( topDeckCount, arrIds ), true );
		}
		return true;
	}

	public override void AI_Process( GameState game )
	{
		GamePlayer gp = game.currentPlayer;
		var ai = gp.ai;
		game.ShowMessage( "Warp Jump: Drawing " + DrawValue + " cards", null );
		int oldHandCount = gp.hand.Count;
		var handCardIds = gp.hand.Select( c => c.CardId ).ToList( );
		game.DrawCards( gp, DrawValue );
		int cnt = gp.hand.Count - oldHandCount;
		if( cnt > 0 ) {
			int topDeckCount = Math.Min( TopOfDeckValue, cnt );
			// The hand is briefly swapped for a list of only the new cards, so
			// ChooseDiscardFromHand can pick only freshly drawn cards.
			var fullHand = gp.hand;
			gp.hand = gp.hand.Where( c => !handCardIds.Contains( c.CardId ) ).ToList( );
			List<GameCard> toTopDeck = new List<GameCard>( );
			for( int i = 0; i < topDeckCount; i++ ) {
				var ans = ai.ChooseDiscardFromHand();
				toTopDeck.Add( ans );
				// Removing each pick from the temporary list stops it from being chosen twice.
				gp.hand.Remove( ans );
			}
			// The full hand is restored before ToTopDeck runs, so the chosen cards are moved from
			// the real hand list.
			gp.hand = fullHand;
			foreach( var c in toTopDeck ) {
				game.ShowMessage( "Warp Jump: Card to top of deck", null );
				game.ToTopDeck( c );
			}
		}
	}
}
