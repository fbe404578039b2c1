/*
 * Builds one shared catalog of card definitions and turns it into card lists for a game. Init
 * fills a name-keyed dictionary with GameCardDef objects, wiring each one's ability slots from
 * nested ability objects, and sets flags that tie cards to an expansion. AddCardDef is the single
 * entry point that stores each definition and also collects the gambit cards into a second list.
 * CreateStartDeck reads the SelectedExpansions switches and asks the GameState to create the
 * chosen quantity of each named card. GetDef is the lookup other code uses. Everything is reached
 * through the static Instance, whose constructor runs Init once.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Process-wide registry. The constructor has no access modifier, so it is private and the only
/// instance is the one held in GlobalInstance; no code path here creates a second CardDefs.
/// </summary>
public class CardDefs
{
	// Map of name -> card def.  Key == Def.name.
	public Dictionary<string, GameCardDef> cardDefs = new Dictionary<string, GameCardDef>();
	/// <summary>
	/// Holds only the definitions whose IsGambit was true when AddCardDef ran, in registration
	/// order; unlike cardDefs it has no de-duplication, so a name registered twice would appear
	/// here twice.
	/// </summary>
	public List<GameCardDef> Gambits = new List<GameCardDef>();

    /// <summary>
    /// Stores the definition object itself, not a copy, so later changes to the same object are
    /// visible through cardDefs. Gambits membership is decided once, at this call, from IsGambit,
    /// so every field that IsGambit could depend on must be set before the definition is
    /// registered.
    /// </summary>
    void AddCardDef(GameCardDef def)
    {
		// Assigns through the indexer rather than Add, so a repeated name silently replaces the
		// earlier definition instead of throwing ArgumentException; card names in Init must
		// therefore be unique to avoid losing a card.
		cardDefs[def.name] = def;
		// Checked after the dictionary write, so a duplicate gambit name leaves one dictionary
		// entry but two list entries.
		if (def.IsGambit)
			Gambits.Add(def);
    }

    // Singleton
    CardDefs() { Init(); }
    /// <summary>
    /// The static initializer runs when the type is first used, so all definitions are built before
    /// any caller sees Instance; an exception thrown inside Init here would surface as a
    /// TypeInitializationException on that first use.
    /// </summary>
    static CardDefs GlobalInstance = new CardDefs();

	// Definitions of all the card stats and abilities
    public void Init()
    {
		
		// Starting from fresh collections makes Init safe to call again: it rebuilds the catalog
		// from scratch rather than adding a second copy of every card. The field initializers
		// already ran before the constructor, so on first construction these assignments simply
		// replace those empty collections.
		cardDefs = new Dictionary<string, GameCardDef>();
		Gambits = new List<GameCardDef>();

		// One variable is reused for every card. Each block constructs a new GameCardDef, sets its
		// ability slots and flags, then registers it; the next assignment points def at a new
		// object, so a registered card is never touched again after its own block.
		GameCardDef def; 

		// Unaligned

		def = new GameCardDef("Scout", CardType.Ship, ASFaction.Unaligned, 0, 0);
		// The constructor takes the name, which becomes the dictionary key, then type, faction and
		// two numbers. In this catalog the last number is 0 for every Ship, Gambit, Hero and event
		// card and nonzero for every Base. Scout, Viper and Explorer are registered but
		// CreateStartDeck never adds them.
		def.playAbility = new AddTradeAbility(1);
		AddCardDef(def);

		def = new GameCardDef("Viper", CardType.Ship, ASFaction.Unaligned, 0, 0);
		def.playAbility = new AddCombatAbility(1);
		AddCardDef(def);

		def = new GameCardDef("Explorer", CardType.Ship, ASFaction.Unaligned, 2, 0);
		def.playAbility = new AddTradeAbility(2);
		// Explorer fills two separate slots: playAbility and scrapAbility are independent fields,
		// so one card can carry several abilities at once.
		def.scrapAbility = new AddCombatAbility(2);
		AddCardDef(def);

        // Federation

   		def = new GameCardDef("Barter World", CardType.Base, ASFaction.Federation, 4, 4);
        // ChoiceAbility takes a title and then ChoiceItems; each item pairs the label text of an
        // option with the ability behind it, and the argument order is the order the options are
        // given in.
        def.actionAbility = new ChoiceAbility("Barter World", 
             new ChoiceItem("Add 2 Authority", new AddAuthorityAbility(2)),
             new ChoiceItem("Add 2 Trade", new AddTradeAbility(2))
        );
		def.scrapAbility = new AddCombatAbility(5);
		AddCardDef(def);

		def = new GameCardDef("Central Office", CardType.Base, ASFaction.Federation, 7, 6);
		// SeqAbility receives its abilities in the order written here, so reordering the arguments
		// reorders the steps. Central Office pairs its trade gain with NextAcquireTopDeckAbility
		// inside one action slot.
		def.actionAbility =  new SeqAbility( 
			new AddTradeAbility(2),
			new NextAcquireTopDeckAbility());
		def.allyAbility =  new DrawCardAbility(1);
		AddCardDef(def);

		def = new GameCardDef("Command Ship", CardType.Ship, ASFaction.Federation, 8, 0);
		def.playAbility =  new SeqAbility( 
			new AddAuthorityAbility(4),
			new AddCombatAbility(5),
			new DrawCardAbility(2));
		// Only the ally slot carries DestroyTargetBaseAbility; the play slot's three steps are
		// unconditional.
		def.allyAbility =  new DestroyTargetBaseAbility();
		AddCardDef(def);

		def = new GameCardDef("Cutter", CardType.Ship, ASFaction.Federation, 2, 0);
		def.playAbility =  new SeqAbility( 
			new AddAuthorityAbility(4),
			new AddTradeAbility(2));
		def.allyAbility =  new AddCombatAbility(4);
		AddCardDef(def);

   		def = new GameCardDef("Defense Center", CardType.Base, ASFaction.Federation, 5, 5);
		def.actionAbility = new ChoiceAbility("Defense Center",
            new ChoiceItem("Add Three Authority", new AddAuthorityAbility(3)),
            new ChoiceItem("Add Two Combat", new AddCombatAbility(2)));
		def.allyAbility =  new AddCombatAbility(2);
		// isOutpost is set only on Base cards in this catalog, but not on all of them: Barter
		// World, Central Office, Fleet HQ and most Blob bases leave it unset.
		def.isOutpost = true;
		AddCardDef(def);

		def = new GameCardDef("Embassy Yacht", CardType.Ship, ASFaction.Federation, 3, 0);
		def.playAbility =  new SeqAbility( 
			new AddTradeAbility(2),
			new AddAuthorityAbility(3),
			new MinBasesAbility( 2, new DrawCardAbility(2)));
		AddCardDef(def);

		def = new GameCardDef("Federation Shuttle", CardType.Ship, ASFaction.Federation, 1, 0);
		def.playAbility =  new AddTradeAbility(2);
		def.allyAbility =  new AddAuthorityAbility(4);
		AddCardDef(def);


		def = new GameCardDef("Flagship", CardType.Ship, ASFaction.Federation, 6, 0);
		def.playAbility =  new SeqAbility( 
			new AddCombatAbility(5),
			new DrawCardAbility(1));
		def.allyAbility =  new AddAuthorityAbility(5);
		AddCardDef(def);

		def = new GameCardDef("Freighter", CardType.Ship, ASFaction.Federation, 4, 0);
		def.playAbility =  new AddTradeAbility(4);
		def.allyAbility = new NextAcquireTopDeckAbility();
		AddCardDef(def);

   		def = new GameCardDef("Port of Call", CardType.Base, ASFaction.Federation, 6, 6);
		def.actionAbility =  new AddTradeAbility(3);
		// The scrap slot is a two-step SeqAbility, so the draw comes before the base destruction.
		def.scrapAbility =  new SeqAbility(new DrawCardAbility(1), new DestroyTargetBaseAbility());;
		def.isOutpost = true;
		AddCardDef(def);

		def = new GameCardDef("Trade Escort", CardType.Ship, ASFaction.Federation, 5, 0);
		def.playAbility =  new SeqAbility( 
			new AddAuthorityAbility(4),
			new AddCombatAbility(4));
		def.allyAbility =  new DrawCardAbility(1);
		AddCardDef(def);

   		def = new GameCardDef("Trading Post", CardType.Base, ASFaction.Federation, 3, 4);
        def.actionAbility = new ChoiceAbility("Trading Post",
             new ChoiceItem("Add One Authority",  new AddAuthorityAbility(1)),
             new ChoiceItem("Add One Trade", new AddTradeAbility(1)));
        def.scrapAbility = new AddCombatAbility(3);
		def.isOutpost = true;
		AddCardDef(def);

		// StarEmpire
      	def = new GameCardDef("Battlecruiser", CardType.Ship, ASFaction.StarEmpire, 6, 0);
        def.playAbility =  new SeqAbility( 
			new AddCombatAbility(5),
			new DrawCardAbility(1));
        // Battlecruiser is one of the few ships that sets play, scrap and ally slots together;
        // each slot holds its own ability objects, nothing is shared between them.
        def.scrapAbility = new SeqAbility( 
			new DrawCardAbility(1),
			new DestroyTargetBaseAbility() );
       	def.allyAbility = new DiscardCardAbility(1);
      	AddCardDef(def);

      	def = new GameCardDef("Corvette", CardType.Ship, ASFaction.StarEmpire, 2, 0);
        def.playAbility =  new SeqAbility( 
			new AddCombatAbility(1),
			new DrawCardAbility(1));
       	def.allyAbility = new AddCombatAbility(2);
      	AddCardDef(def);

      	def = new GameCardDef("Dreadnaught", CardType.Ship, ASFaction.StarEmpire, 7, 0);
        def.playAbility =  new SeqAbility( 
			new AddCombatAbility(7),
			new DrawCardAbility(1));
        def.scrapAbility = new AddCombatAbility(5);
      	AddCardDef(def);

   		def = new GameCardDef("Fleet HQ", CardType.Base, ASFaction.StarEmpire, 8, 8);
        // Fleet HQ sets no play, action or ally ability; its only behaviour comes from
        // triggerAbility.
        def.triggerAbility = new AddCombatPerShipTriggerAbility();
       AddCardDef(def);

      	def = new GameCardDef("Imperial Fighter", CardType.Ship, ASFaction.StarEmpire, 1, 0);
        def.playAbility =  new SeqAbility( 
			new AddCombatAbility(2),
			new DiscardCardAbility(1));
        def.allyAbility = new AddCombatAbility(2);
       AddCardDef(def);

      	def = new GameCardDef("Imperial Frigate", CardType.Ship, ASFaction.StarEmpire, 3, 0);
        def.playAbility =  new SeqAbility( 
			new AddCombatAbility(4),
			new DiscardCardAbility(1));
        def.allyAbility = new AddCombatAbility(2);
        def.scrapAbility = new DrawCardAbility(1);
      	AddCardDef(def);

   		def = new GameCardDef("Recycling Station", CardType.Base, ASFaction.StarEmpire, 4, 4);
        def.actionAbility = new ChoiceAbility("Recycling Station",
            new ChoiceItem("Add One Trade", new AddTradeAbility(1)),
            new ChoiceItem("Discard and redraw 0-2 cards", new DiscardHandAndRedrawAbility("Discard and redraw ",2)));
		def.isOutpost = true;
       	AddCardDef(def);

   		def = new GameCardDef("Royal Redoubt", CardType.Base, ASFaction.StarEmpire, 6, 6);
       	def.actionAbility = new AddCombatAbility(3);
       	def.allyAbility = new DiscardCardAbility(1);
		def.isOutpost = true;
		AddCardDef(def);

   		def = new GameCardDef("Space Station", CardType.Base, ASFaction.StarEmpire, 4, 4);
       	def.actionAbility = new AddCombatAbility(2);
       	def.allyAbility = new AddCombatAbility(2);
       	def.scrapAbility = new AddTradeAbility(4);
		def.isOutpost = true;
       	AddCardDef(def);

		def = new GameCardDef("Survey Ship", CardType.Ship, ASFaction.StarEmpire, 3, 0);
    	def.playAbility = new SeqAbility( 
			new AddTradeAbility(1),
			new DrawCardAbility(1));
    	def.scrapAbility = new DiscardCardAbility(1);
      	AddCardDef(def);

   		def = new GameCardDef("War World", CardType.Base, ASFaction.StarEmpire, 5, 4);
       	def.actionAbility = new AddCombatAbility(3);
       	def.allyAbility = new AddCombatAbility(4);
		def.isOutpost = true;
		AddCardDef(def);

		// MachineCult

      	def = new GameCardDef("Battle Mech", CardType.Ship, ASFaction.MachineCult, 5, 0);
        def.playAbility =  new SeqAbility( 
			new AddCombatAbility(4),
			new ScrapHandDiscardAbility());
       	def.allyAbility = new DrawCardAbility(1);
      	AddCardDef(def);

   		def = new GameCardDef("Battle Station", CardType.Base, ASFaction.MachineCult, 3, 5);
       	def.scrapAbility = new AddCombatAbility(5);
		def.isOutpost = true;
		AddCardDef(def);

   		def = new GameCardDef("Brain World", CardType.Base, ASFaction.MachineCult, 8, 6);
       	def.actionAbility = new ScrapAndRedrawAbility("Scrap cards from your hand or discard pile, then redraw that many cards",2);
		def.isOutpost = true;
		AddCardDef(def);

   		def = new GameCardDef("Junkyard", CardType.Base, ASFaction.MachineCult, 6, 5);
       	def.actionAbility = new ScrapHandDiscardAbility();
		def.isOutpost = true;
		AddCardDef(def);

   		def = new GameCardDef("Machine Base", CardType.Base, ASFaction.MachineCult, 7, 6);
       	def.actionAbility =  new DrawAndDiscardAbility(1, true);
		def.isOutpost = true;
		AddCardDef(def);

   		def = new GameCardDef("Mech World", CardType.Base, ASFaction.MachineCult, 5, 6);
		// Mech World registers no ability at all. It adds three faction entries to def.factions,
		// next to whatever the constructor already placed there for MachineCult.
		def.factions.Add(ASFaction.Federation);
		def.factions.Add(ASFaction.StarEmpire);
		def.factions.Add(ASFaction.Blob);
		def.isOutpost = true;
		AddCardDef(def);

      	def = new GameCardDef("Missile Bot", CardType.Ship, ASFaction.MachineCult, 2, 0);
        def.playAbility =  new SeqAbility( 
			new AddCombatAbility(2),
			new ScrapHandDiscardAbility());
       	def.allyAbility = new AddCombatAbility(2);
      	AddCardDef(def);

      	def = new GameCardDef("Missile Mech", CardType.Ship, ASFaction.MachineCult, 6, 0);
        def.playAbility =  new SeqAbility( 
			new AddCombatAbility(6),
			new DestroyTargetBaseAbility());
       	def.allyAbility = new DrawCardAbility(1);
      	AddCardDef(def);

      	def = new GameCardDef("Patrol Mech", CardType.Ship, ASFaction.MachineCult, 4, 0);
        def.playAbility =  new ChoiceAbility("Patrol Mech",
            new ChoiceItem("Add 3 Trade", new AddTradeAbility(3)),
            new ChoiceItem("Add 5 Combat", new AddCombatAbility(5)));
       	def.allyAbility = new ScrapHandDiscardAbility();
       	AddCardDef(def);

      	def = new GameCardDef("Stealth Needle", CardType.Ship, ASFaction.MachineCult, 4, 0);
        // Stealth Needle uses beforePlayAbility and no other slot.
        def.beforePlayAbility =  new StealthNeedleAbility();
      	AddCardDef(def);

      	def = new GameCardDef("Supply Bot", CardType.Ship, ASFaction.MachineCult, 3, 0);
        def.playAbility =  new SeqAbility( 
			new AddTradeAbility(2),
			new ScrapHandDiscardAbility());
       	def.allyAbility = new AddCombatAbility(2);
      	AddCardDef(def);

      	def = new GameCardDef("Trade Bot", CardType.Ship, ASFaction.MachineCult, 1, 0);
        def.playAbility =  new SeqAbility( 
			new AddTradeAbility(1),
			new ScrapHandDiscardAbility());
       	def.allyAbility = new AddCombatAbility(2);
      	AddCardDef(def);

		// Blob

      	def = new GameCardDef("Battle Blob", CardType.Ship, ASFaction.Blob, 6, 0);
        def.playAbility =  new AddCombatAbility(8);
       	def.allyAbility = new DrawCardAbility(1);
        def.scrapAbility = new AddCombatAbility(4);
      	AddCardDef(def);

      	def = new GameCardDef("Battle Pod", CardType.Ship, ASFaction.Blob, 2, 0);
        def.playAbility =  new SeqAbility( 
			new AddCombatAbility(4),
			new ScrapCenterRowAbility());
       	def.allyAbility = new AddCombatAbility(2);
      	AddCardDef(def);

      	def = new GameCardDef("Blob Carrier", CardType.Ship, ASFaction.Blob, 6, 0);
        def.playAbility =  new AddCombatAbility(7);
       	// The same AcquireShipToTopAbility type is built with different arguments elsewhere
       	// (Megahauler, Customs Frigate), so its behaviour per card comes from the constructor
       	// argument, not the type alone.
       	def.allyAbility = new AcquireShipToTopAbility(99);
      	AddCardDef(def);

      	def = new GameCardDef("Blob Destroyer", CardType.Ship, ASFaction.Blob, 4, 0);
        def.playAbility =  new AddCombatAbility(6);
       	def.allyAbility = new SeqAbility( 
			new DestroyTargetBaseAbility(),
			new ScrapCenterRowAbility());
      	AddCardDef(def);

      	def = new GameCardDef("Blob Fighter", CardType.Ship, ASFaction.Blob, 1, 0);
        def.playAbility =  new AddCombatAbility(3);
       	def.allyAbility = new DrawCardAbility(1);
      	AddCardDef(def);

   		def = new GameCardDef("Blob Wheel", CardType.Base, ASFaction.Blob, 3, 5);
       	def.actionAbility = new AddCombatAbility(1);
       	def.scrapAbility = new AddTradeAbility(3);
		AddCardDef(def);

   		def = new GameCardDef("Blob World", CardType.Base, ASFaction.Blob, 8, 7);
        def.actionAbility = new ChoiceAbility("Blob World",
            new ChoiceItem("Add 5 Combat", new AddCombatAbility(5)),
            new ChoiceItem("Draw for each Blob Card Played", new DrawForEachBlobPlayedAbility()));
		AddCardDef(def);

      	def = new GameCardDef("Mothership", CardType.Ship, ASFaction.Blob, 7, 0);
        def.playAbility =  new SeqAbility( 
			new AddCombatAbility(6),
			new DrawCardAbility(1));
       	def.allyAbility = new DrawCardAbility(1);
      	AddCardDef(def);

      	def = new GameCardDef("Ram", CardType.Ship, ASFaction.Blob, 3, 0);
        def.playAbility =  new AddCombatAbility(5);
       	def.allyAbility = new AddCombatAbility(2);
        def.scrapAbility = new AddTradeAbility(3);
      	AddCardDef(def);

   		def = new GameCardDef("The Hive", CardType.Base, ASFaction.Blob, 5, 5);
       	def.actionAbility = new AddCombatAbility(3);
       	def.allyAbility = new DrawCardAbility(1);
		AddCardDef(def);

      	def = new GameCardDef("Trade Pod", CardType.Ship, ASFaction.Blob, 2, 0);
        def.playAbility =  new AddTradeAbility(3);
       	def.allyAbility = new AddCombatAbility(2);
      	AddCardDef(def);

		// Gambits
      	def = new GameCardDef("Bold Raid", CardType.Gambit, ASFaction.Gambit, 0, 0);
      	// Every card in the Gambits section uses CardType.Gambit, ASFaction.Gambit and zeros for
      	// both numbers, and is flagged IsGambitExpansionCard; none of them is added by
      	// CreateStartDeck.
      	def.scrapAbility = new SeqAbility( 
			new DestroyTargetBaseAbility(),
			new DrawCardAbility(1));
		def.IsGambitExpansionCard = true;
      	AddCardDef(def);

      	def = new GameCardDef("Energy Shield", CardType.Gambit, ASFaction.Gambit, 0, 0);
        // Energy Shield combines a trigger slot with a scrap slot, unlike the other Gambit-type
        // cards.
        def.triggerAbility = new EnergyShieldTriggerAbility(-1);
        def.scrapAbility = new DrawCardAbility(1);
		def.IsGambitExpansionCard = true;
      	AddCardDef(def);

      	def = new GameCardDef("Frontier Fleet", CardType.Gambit, ASFaction.Gambit, 0, 0);
       	// Frontier Fleet is the only Gambit-type card that uses actionAbility instead of
       	// scrapAbility.
       	def.actionAbility = new AddCombatAbility(1);
		def.IsGambitExpansionCard = true;
      	AddCardDef(def);

      	def = new GameCardDef("Surprise Assault", CardType.Gambit, ASFaction.Gambit, 0, 0);
        def.scrapAbility = new AddCombatAbility(8);
		def.IsGambitExpansionCard = true;
      	AddCardDef(def);

      	def = new GameCardDef("Political Maneuver", CardType.Gambit, ASFaction.Gambit, 0, 0);
        def.scrapAbility = new AddTradeAbility(2);
		def.IsGambitExpansionCard = true;
      	AddCardDef(def);

      	def = new GameCardDef("Rise to Power", CardType.Gambit, ASFaction.Gambit, 0, 0);
        def.scrapAbility =  new SeqAbility( 
			new AddAuthorityAbility(8),
			new DrawCardAbility(1));
		def.IsGambitExpansionCard = true;
      	AddCardDef(def);


      	def = new GameCardDef("Salvage Operation", CardType.Gambit, ASFaction.Gambit, 0, 0);
        def.scrapAbility = new FromDiscardToDeckTopAbility();
		def.IsGambitExpansionCard = true;
      	AddCardDef(def);

      	def = new GameCardDef("Smuggling Run", CardType.Gambit, ASFaction.Gambit, 0, 0);
        def.scrapAbility = new AcquireCardForFreeAbility(4);
		def.IsGambitExpansionCard = true;
      	AddCardDef(def);

      	def = new GameCardDef("Unlikely Alliance", CardType.Gambit, ASFaction.Gambit, 0, 0);
        def.scrapAbility = new DrawCardAbility(2);
		def.IsGambitExpansionCard = true;
      	AddCardDef(def);

		def = new GameCardDef("Merc Cruiser", CardType.Ship, ASFaction.Unaligned, 3, 0);
		// Merc Cruiser's options are built in a loop instead of written out: one ChoiceItem per
		// entry of mainFactions, four in all.
		List<ChoiceItem> list = new List<ChoiceItem>();
		string[] mainFactions = new string[] 
		{ 
			ASFaction.Federation, 
			ASFaction.StarEmpire, 
			ASFaction.MachineCult, 
			ASFaction.Blob
		};
		foreach( string faction in mainFactions)
		{
			// Each option's label is the faction string itself, and its SeqAbility gives the same
			// combat amount before AddFactionAbility with that same faction, so the options differ
			// only in faction.
			list.Add( new ChoiceItem( faction, new SeqAbility(
				new AddCombatAbility(5),
				new AddFactionAbility(faction)
			)));
		}
		// ToArray fixes the choices in the order of mainFactions, the order they are offered.
		def.playAbility = new ChoiceAbility( "Select a faction", list.ToArray());
		// Although Merc Cruiser is Unaligned, this flag puts it among the cards that
		// CreateStartDeck adds under GambitsShipsOnly.
		def.IsGambitExpansionCard = true;
		AddCardDef(def);
		
		// Gambit ship only
      	def = new GameCardDef("The Ark", CardType.Ship, ASFaction.MachineCult, 7, 0);
		// The Ark keeps its base-destroying effect in the scrap slot, separate from the two-step
		// play sequence.
		def.scrapAbility = new DestroyTargetBaseAbility();
        def.playAbility =  new SeqAbility( 
			new ScrapAndRedrawAbility("Scrap two cards from your hand or discard pile, then redraw that many cards",2),
			new AddCombatAbility(5));
		def.IsGambitExpansionCard = true;
      	AddCardDef(def);
		
      	def = new GameCardDef("Megahauler", CardType.Ship, ASFaction.Federation, 7, 0);
        def.playAbility =  new SeqAbility( 
			new AddAuthorityAbility(5),
			new AcquireShipToTopAbility(99));
       	def.allyAbility = new DrawCardAbility(1);
		def.IsGambitExpansionCard = true;
      	AddCardDef(def);

      	def = new GameCardDef("Battle Screecher", CardType.Ship, ASFaction.Blob, 4, 0);
		def.allyAbility = new AddTradeAbility(2);
        def.playAbility =  new SeqAbility( 
			new AddCombatAbility(5),
			new ScrapCenterRowAbility(5));
		def.IsGambitExpansionCard = true;
      	AddCardDef(def);

      	def = new GameCardDef("Battle Barge", CardType.Ship, ASFaction.StarEmpire, 4, 0);
        // Battle Barge nests abilities: the combat gain and discard run unconditionally, and the
        // inner SeqAbility (more combat, then ReturnTargetBaseAbility) sits inside the
        // MinBasesAbility wrapper as a single unit.
        def.playAbility =  new SeqAbility( 
			new AddCombatAbility(5),
			new DiscardCardAbility(1),
			new MinBasesAbility( 2,
				new SeqAbility(
					new AddCombatAbility(3),
					new ReturnTargetBaseAbility())));
		def.IsGambitExpansionCard = true;
      	AddCardDef(def);

 		// Gambit bases only
        def = new GameCardDef("Fortress Oblivion", CardType.Base, ASFaction.MachineCult, 3, 4);
		// IfPlayedBaseAbility wraps a count and one inner ability, the same shape MinBasesAbility
		// uses; all four of these bases use a count of 1.
		def.actionAbility = new IfPlayedBaseAbility(1 , new ScrapHandDiscardAbility());
		def.isOutpost = true;
		def.IsGambitExpansionCard = true;
		AddCardDef(def);

		def = new GameCardDef("Breeding Site", CardType.Base, ASFaction.Blob, 4, 7);
		def.actionAbility =  new IfPlayedBaseAbility(1 , new AddCombatAbility(5));
		def.IsGambitExpansionCard = true;
		AddCardDef(def);

		def = new GameCardDef("Starbase Omega", CardType.Base, ASFaction.StarEmpire, 4, 6);
		def.actionAbility =  new IfPlayedBaseAbility(1 , new DrawCardAbility(1));
		def.IsGambitExpansionCard = true;
		AddCardDef(def);

		def = new GameCardDef("Starmarket", CardType.Base, ASFaction.Federation, 4, 6);
		// Here the wrapped ability is a whole ChoiceAbility, so the two options are reached only
		// through the IfPlayedBaseAbility wrapper.
		def.actionAbility = new IfPlayedBaseAbility(1, 
			new ChoiceAbility("Choose one of the abilities", 
			new ChoiceItem("Gain 5 Authority", new AddAuthorityAbility(5)), 
			new ChoiceItem("Gain 3 trade", new AddTradeAbility(3))));
		def.IsGambitExpansionCard = true;
		AddCardDef(def);



		// Crisis //
		def = new GameCardDef("Defense Bot", CardType.Ship, ASFaction.MachineCult, 2, 0);
		// Crisis cards carry IsCrisisExpansionCard and are added only when CreateStartDeck sees
		// CrisisBasesAndShips set.
		def.playAbility =  new SeqAbility( 
			new AddCombatAbility(1),
			new ScrapHandDiscardAbility(),
			new MinBasesAbility( 2, new AddCombatAbility(8)));
		def.IsCrisisExpansionCard = true;
		AddCardDef(def);

		def = new GameCardDef("Construction Hauler", CardType.Ship, ASFaction.Federation, 6, 0);
		def.playAbility =  new SeqAbility(
			new AddAuthorityAbility(3),
			new AddTradeAbility(2),
			new DrawCardAbility(1));
		// AcquireBaseToGame is constructed with no arguments and placed directly in the ally slot.
		def.allyAbility =  new AcquireBaseToGame();
		def.IsCrisisExpansionCard = true;
		AddCardDef(def);

   		def = new GameCardDef("Fighter Base", CardType.Base, ASFaction.StarEmpire, 3, 5);
       	def.allyAbility = new DiscardCardAbility(1);
		def.isOutpost = true;
		def.IsCrisisExpansionCard = true;
		AddCardDef(def);

		def = new GameCardDef("Imperial Trader", CardType.Ship, ASFaction.StarEmpire, 5, 0);
        def.playAbility =  new SeqAbility( 
			new AddTradeAbility(3),
			new DrawCardAbility(1));
		def.allyAbility =  new AddCombatAbility(4);
		def.IsCrisisExpansionCard = true;
      	AddCardDef(def);

		def = new GameCardDef("Mega Mech", CardType.Ship, ASFaction.MachineCult, 5, 0);
        def.playAbility =  new SeqAbility( 
			new AddCombatAbility(6),
			new ReturnTargetBaseAbility());
       	def.allyAbility = new DrawCardAbility(1);
		def.IsCrisisExpansionCard = true;
      	AddCardDef(def);

      	def = new GameCardDef("Obliterator", CardType.Ship, ASFaction.Blob, 6, 0);
		def.playAbility =  new SeqAbility(
			new AddCombatAbility(7),
			new OppMinBasesAbility( 2, new AddCombatAbility(6)));
       	def.allyAbility = new DrawCardAbility(1);
		def.IsCrisisExpansionCard = true;
      	AddCardDef(def);

		def = new GameCardDef("Trade Raft", CardType.Ship, ASFaction.Federation, 1, 0);
		def.playAbility =  new AddTradeAbility(1);
		def.allyAbility =  new DrawCardAbility(1);
		def.scrapAbility = new AddTradeAbility(1);
		def.IsCrisisExpansionCard = true;
		AddCardDef(def);

   		def = new GameCardDef("Trade Wheel", CardType.Base, ASFaction.Blob, 3, 5);
       	def.actionAbility = new AddTradeAbility(1);
       	def.allyAbility = new AddCombatAbility(2);
		def.IsCrisisExpansionCard = true;
		AddCardDef(def);

		// Events
   		def = new GameCardDef("Black Hole", CardType.SrEvent, ASFaction.Event, 0, 0);
		// Event cards use CardType.SrEvent and ASFaction.Event, and fill only playAbility with an
		// EffectAbility that takes two effect arguments; most events pass the same effect type in
		// both.
		def.playAbility = new EffectAbility(
			new BlackHoleEffect(), new BlackHoleEffect()
		);
		def.IsEventsExpansionCard = true;
		AddCardDef(def);

   		def = new GameCardDef("Bombardment", CardType.SrEvent, ASFaction.Event, 0, 0);
		def.playAbility = new EffectAbility(
			new BombardmentEffect(), new BombardmentEffect()
		);
		def.IsEventsExpansionCard = true;
		AddCardDef(def);

   		def = new GameCardDef("Comet", CardType.SrEvent, ASFaction.Event, 0, 0);
		def.playAbility = new EffectAbility(
			new ScrapHandDiscardEffect(2), new ScrapHandDiscardEffect(2)
		);
		def.IsEventsExpansionCard = true;
		AddCardDef(def);

   		def = new GameCardDef("Galactic Summit", CardType.SrEvent, ASFaction.Event, 0, 0);
		// Galactic Summit passes null as the second effect, as Supernova does; the other events
		// pass two effects.
		def.playAbility = new EffectAbility(
			new GalacticSummitEffect(), null
		);
		def.IsEventsExpansionCard = true;
		AddCardDef(def);

   		def = new GameCardDef("Quasar", CardType.SrEvent, ASFaction.Event, 0, 0);
		def.playAbility = new EffectAbility(
			new QuasarEffect(), new QuasarEffect()
		);
		def.IsEventsExpansionCard = true;
		AddCardDef(def);

   		def = new GameCardDef("Supernova", CardType.SrEvent, ASFaction.Event, 0, 0);
		def.playAbility = new EffectAbility(
			new SupernovaEffect(), null
		);
		def.IsEventsExpansionCard = true;
		AddCardDef(def);

   		def = new GameCardDef("Trade Mission", CardType.SrEvent, ASFaction.Event, 0, 0);
		// Trade Mission is the only event whose two arguments are different effect types.
		def.playAbility = new EffectAbility(
			new TradeMissionSelfEffect(), new TradeMissionEffect()
		);
		def.IsEventsExpansionCard = true;
		AddCardDef(def);

   		def = new GameCardDef("Warp Jump", CardType.SrEvent, ASFaction.Event, 0, 0);
		def.playAbility = new EffectAbility(
			new WarpJumpEffect(), new WarpJumpEffect()
		);
		def.IsEventsExpansionCard = true;
		AddCardDef(def);

		// Fleets and Fortresses
		def = new GameCardDef("Patrol Bot", CardType.Ship, ASFaction.MachineCult, 2, 0);
		// Fleets and Fortresses cards carry IsFleetsExpansionCard and are added only when
		// CreateStartDeck sees CrisisFleets set.
		def.playAbility =  new ChoiceAbility("Patrol Bot",
            new ChoiceItem("Add 2 Trade", new AddTradeAbility(2)),
            new ChoiceItem("Add 4 Combat", new AddCombatAbility(4)));
       	def.allyAbility = new ScrapHandDiscardAbility();
		def.IsFleetsExpansionCard = true;
       	AddCardDef(def);

   		def = new GameCardDef("Border Fort", CardType.Base, ASFaction.MachineCult, 4, 5);
		def.isOutpost = true;
		def.actionAbility = new ChoiceAbility("Border Fort",
            new ChoiceItem("Add 1 Trade", new AddTradeAbility(1)),
            new ChoiceItem("Add 2 Combat", new AddCombatAbility(2)));
		def.allyAbility = new ScrapHandDiscardAbility();
		def.IsFleetsExpansionCard = true;
		AddCardDef(def);

		def = new GameCardDef("Cargo Launch", CardType.Ship, ASFaction.StarEmpire, 1, 0);
		def.playAbility =  new DrawCardAbility(1);
		def.scrapAbility = new AddTradeAbility(1);
		def.IsFleetsExpansionCard = true;
		AddCardDef(def);

   		def = new GameCardDef("Star Fortress", CardType.Base, ASFaction.StarEmpire, 7, 6);
		def.isOutpost = true;
		// Star Fortress builds two separate DrawAndDiscardAbility objects with the same arguments,
		// one inside the action sequence and one in the ally slot; nothing is shared between them.
		def.actionAbility = new SeqAbility( new AddCombatAbility(3), new DrawAndDiscardAbility(1,false));
		def.allyAbility =  new DrawAndDiscardAbility(1,false);
		def.IsFleetsExpansionCard = true;
		AddCardDef(def);

		def = new GameCardDef("Customs Frigate", CardType.Ship, ASFaction.Federation, 4, 0);
		def.playAbility =  new AcquireShipToTopAbility(4);
		def.allyAbility =  new AddCombatAbility(4);
		def.scrapAbility = new DrawCardAbility(1);
		def.IsFleetsExpansionCard = true;
      	AddCardDef(def);

   		def = new GameCardDef("Capitol World", CardType.Base, ASFaction.Federation, 8, 6);
		def.isOutpost = true;
		def.actionAbility = new SeqAbility( new AddAuthorityAbility(6), new DrawCardAbility(1));
		def.IsFleetsExpansionCard = true;
		AddCardDef(def);

		def = new GameCardDef("Spike Pod", CardType.Ship, ASFaction.Blob, 1, 0);
		def.playAbility =  new SeqAbility( new AddCombatAbility(3), new ScrapCenterRowAbility(2));
		def.scrapAbility = new AddCombatAbility(2);
		def.IsFleetsExpansionCard = true;
		AddCardDef(def);

   		def = new GameCardDef("Death World", CardType.Base, ASFaction.Blob, 7, 6);
		// ScrapAndRedrawAbility is built into a local first because it needs a property set after
		// construction, which the inline style used elsewhere cannot do.
		ScrapAndRedrawAbility sr = new ScrapAndRedrawAbility("Scrap a non-Blob card and redraw",1);
		// ValidFactions lists the three main factions other than Blob, matching the non-Blob
		// wording of the prompt; adding Blob would let it scrap Blob cards.
		sr.ValidFactions = new string[] { ASFaction.MachineCult, ASFaction.Federation, ASFaction.StarEmpire };
		def.actionAbility =  new SeqAbility( new AddCombatAbility(4), sr  );
		def.IsFleetsExpansionCard = true;
       	AddCardDef(def);


		// Heroes
        def = new GameCardDef("War Elder", CardType.Hero, ASFaction.MachineCult, 1, 0);
		// Every hero uses only scrapAbility, always a SeqAbility whose first step is
		// TriggerAllyAbility for the hero's own faction, followed by one faction-specific effect.
		def.scrapAbility = new SeqAbility( new TriggerAllyAbility( ASFaction.MachineCult ), new ScrapHandAbility());
		def.IsHeroesExpansionCard = true;
      	AddCardDef(def);

        def = new GameCardDef("High Priest Lyle", CardType.Hero, ASFaction.MachineCult, 2, 0);
		def.scrapAbility = new SeqAbility( new TriggerAllyAbility( ASFaction.MachineCult ), new ScrapHandDiscardAbility());
		def.IsHeroesExpansionCard = true;
      	AddCardDef(def);

        def = new GameCardDef("Cunning Captain", CardType.Hero, ASFaction.StarEmpire, 1, 0);
		def.scrapAbility = new SeqAbility( new TriggerAllyAbility( ASFaction.StarEmpire ), new DiscardCardAbility(1) );
		def.IsHeroesExpansionCard = true;
      	AddCardDef(def);

        def = new GameCardDef("Admiral Rasmussen", CardType.Hero, ASFaction.StarEmpire, 2, 0);
		def.scrapAbility = new SeqAbility( new TriggerAllyAbility( ASFaction.StarEmpire ), new DrawCardAbility(1));
		def.IsHeroesExpansionCard = true;
      	AddCardDef(def);

        def = new GameCardDef("Special Ops Director", CardType.Hero, ASFaction.Federation, 1, 0);
		def.scrapAbility = new SeqAbility( new TriggerAllyAbility( ASFaction.Federation ), new AddAuthorityAbility(4));
		def.IsHeroesExpansionCard = true;
      	AddCardDef(def);

        def = new GameCardDef("CEO Torres", CardType.Hero, ASFaction.Federation, 2, 0);
		def.scrapAbility = new SeqAbility( new TriggerAllyAbility( ASFaction.Federation ), new AddAuthorityAbility(7));
		def.IsHeroesExpansionCard = true;
      	AddCardDef(def);

        def = new GameCardDef("Ram Pilot", CardType.Hero, ASFaction.Blob, 1, 0);
		def.scrapAbility = new SeqAbility( new TriggerAllyAbility( ASFaction.Blob ), new AddCombatAbility(2));
		def.IsHeroesExpansionCard = true;
      	AddCardDef(def);
		
        def = new GameCardDef("Blob Overlord", CardType.Hero, ASFaction.Blob, 2, 0);
		def.scrapAbility = new SeqAbility( new TriggerAllyAbility( ASFaction.Blob ), new AddCombatAbility(4));
		def.IsHeroesExpansionCard = true;
      	AddCardDef(def);
    }
	
	/// <summary>
	/// Fixes two of CreateCards' arguments: the first is always null and the location is always
	/// CardLoc.MainDeck, so every card made through this helper is created for that location.
	/// </summary>
	private void AddDeck( GameState owner, List<GameCard> deck, int qty, string name )
	{
		owner.CreateCards( null, deck, qty, name, CardLoc.MainDeck);
	}
	
	/// <summary>
	/// Builds the full card pool for a game, not a player's opening hand. The base set adds 80
	/// cards; each enabled expansion adds its own block, and with all five switches on the call
	/// creates 143 cards.
	/// </summary>
	public void CreateStartDeck(GameState owner, List<GameCard> deck, SelectedExpansions exp)
	{
  		// The base block has 20 cards per faction: Fleet HQ is listed first but belongs with the
  		// Star Empire group at the end. Each name must match a key from Init exactly, since the
  		// dictionary uses the default case-sensitive comparer.
  		AddDeck( owner, deck, 1, "Fleet HQ");
		AddDeck( owner, deck, 3, "Federation Shuttle");
		AddDeck( owner, deck, 3, "Cutter");
		AddDeck( owner, deck, 2, "Trading Post");
		AddDeck( owner, deck, 2, "Embassy Yacht");
		AddDeck( owner, deck, 2, "Freighter");
		AddDeck( owner, deck, 2, "Barter World");
		AddDeck( owner, deck, 1, "Trade Escort");
		AddDeck( owner, deck, 1, "Defense Center");
		AddDeck( owner, deck, 1, "Port of Call");
		AddDeck( owner, deck, 1, "Flagship");
		AddDeck( owner, deck, 1, "Central Office");
		AddDeck( owner, deck, 1, "Command Ship");
		AddDeck( owner, deck, 3, "Blob Fighter");
		AddDeck( owner, deck, 2, "Battle Pod");
		AddDeck( owner, deck, 3, "Trade Pod");
		AddDeck( owner, deck, 2, "Ram");
		AddDeck( owner, deck, 3, "Blob Wheel");
		AddDeck( owner, deck, 2, "Blob Destroyer");
		AddDeck( owner, deck, 1, "The Hive");
		AddDeck( owner, deck, 1, "Battle Blob");
		AddDeck( owner, deck, 1, "Blob Carrier");
		AddDeck( owner, deck, 1, "Mothership");
		AddDeck( owner, deck, 1, "Blob World");
		AddDeck( owner, deck, 3, "Trade Bot");
		AddDeck( owner, deck, 3, "Missile Bot");
		AddDeck( owner, deck, 3, "Supply Bot");
		AddDeck( owner, deck, 1, "Stealth Needle");
		AddDeck( owner, deck, 2, "Battle Station");
		AddDeck( owner, deck, 2, "Patrol Mech");
		AddDeck( owner, deck, 1, "Junkyard");
		AddDeck( owner, deck, 1, "Battle Mech");
		AddDeck( owner, deck, 1, "Mech World");
		AddDeck( owner, deck, 1, "Machine Base");
		AddDeck( owner, deck, 1, "Missile Mech");
		AddDeck( owner, deck, 1, "Brain World");
		AddDeck( owner, deck, 2, "Corvette");
		AddDeck( owner, deck, 3, "Imperial Fighter");
		AddDeck( owner, deck, 3, "Imperial Frigate");
		AddDeck( owner, deck, 3, "Survey Ship");
		AddDeck( owner, deck, 2, "Space Station");
		AddDeck( owner, deck, 1, "War World");
		AddDeck( owner, deck, 2, "Recycling Station");
		AddDeck( owner, deck, 1, "Royal Redoubt");
		AddDeck( owner, deck, 1, "Battlecruiser");
		AddDeck( owner, deck, 1, "Dreadnaught");
		
		// Adds the 12 Crisis cards: 2+1+2+1+1+1+2+2.
		if (exp.CrisisBasesAndShips)
		{
			AddDeck( owner, deck, 2, "Defense Bot");
			AddDeck( owner, deck, 1, "Construction Hauler");
			AddDeck( owner, deck, 2, "Fighter Base");
			AddDeck( owner, deck, 1, "Imperial Trader");
			AddDeck( owner, deck, 1, "Mega Mech");
			AddDeck( owner, deck, 1, "Obliterator");
			AddDeck( owner, deck, 2, "Trade Raft");
			AddDeck( owner, deck, 2, "Trade Wheel");
		}
		
		// Adds all nine cards flagged IsGambitExpansionCard that are not Gambit-type cards, bases
		// included, for 15 cards in total; the Gambit-type cards themselves stay out of the deck.
		if (exp.GambitsShipsOnly)
		{
			AddDeck( owner, deck, 3, "Merc Cruiser");
			AddDeck( owner, deck, 2, "Battle Barge");
			AddDeck( owner, deck, 2, "Battle Screecher");
			AddDeck( owner, deck, 1, "Breeding Site");
			AddDeck( owner, deck, 2, "Fortress Oblivion");
			AddDeck( owner, deck, 1, "Megahauler");
			AddDeck( owner, deck, 1, "Starbase Omega");
			AddDeck( owner, deck, 2, "Starmarket");
			AddDeck( owner, deck, 1, "The Ark");
		}
		
		// Adds 12 Fleets and Fortresses cards: four single bases and four ships at two copies
		// each.
		if (exp.CrisisFleets)
		{
			AddDeck( owner, deck, 1, "Border Fort");
			AddDeck( owner, deck, 1, "Star Fortress");
			AddDeck( owner, deck, 1, "Capitol World");
			AddDeck( owner, deck, 1, "Death World");
			AddDeck( owner, deck, 2, "Patrol Bot");
			AddDeck( owner, deck, 2, "Cargo Launch");
			AddDeck( owner, deck, 2, "Customs Frigate");
			AddDeck( owner, deck, 2, "Spike Pod");
		}
		
		// Adds 12 event cards: four single events and four with two copies.
		if (exp.CrisisEvents)
		{
			AddDeck( owner, deck, 1, "Black Hole");
			AddDeck( owner, deck, 1, "Bombardment");
			AddDeck( owner, deck, 1, "Galactic Summit");
			AddDeck( owner, deck, 1, "Supernova");
			AddDeck( owner, deck, 2, "Comet");
			AddDeck( owner, deck, 2, "Quasar");
			AddDeck( owner, deck, 2, "Trade Mission");
			AddDeck( owner, deck, 2, "Warp Jump");
		}
		
		// Adds 12 heroes: one of each two-cost hero and two of each one-cost hero.
		if (exp.CrisisHeroes)
		{
			AddDeck( owner, deck, 1, "High Priest Lyle");
			AddDeck( owner, deck, 1, "Admiral Rasmussen");
			AddDeck( owner, deck, 1, "CEO Torres");
			AddDeck( owner, deck, 1, "Blob Overlord");
			AddDeck( owner, deck, 2, "War Elder");
			AddDeck( owner, deck, 2, "Cunning Captain");
			AddDeck( owner, deck, 2, "Special Ops Director");
			AddDeck( owner, deck, 2, "Ram Pilot");
		}
	}

    /// <summary>
    /// Looks up one registered definition by exact name and returns the shared object from the
    /// catalog, so changing its fields changes it for every caller.
    /// </summary>
    public GameCardDef GetDef(string name)
    {
		// A null name makes ContainsKey throw ArgumentNullException before this check. An unknown
		// name such as "Scouts" throws a plain System.Exception reading "Unable to find
		// card:Scouts."
		if (!cardDefs.ContainsKey(name))
		{
			throw new System.Exception ("Unable to find card:" + name + ".");
		}
		// Runs a second hash lookup after ContainsKey; TryGetValue would combine the check and the
		// read in one lookup with the same result.
		return cardDefs[name];
    }

    /// <summary>
    /// Only access point to the catalog; it always returns the same instance created by the static
    /// initializer.
    /// </summary>
    public static CardDefs Instance
    {
        get { return GlobalInstance; }
    }
}
