using System.Collections.Generic;

/// <summary>
/// A normal turn of the person at the board: a card in hand is played, a card of the trade row
/// bought, a base or ship in play used (its action, ally or scrap ability; with several, the
/// player picks), an opposing base or the opponent's portrait attacked, and a pile looked at.
/// The Play All / End Turn button ends the turn.
/// </summary>
public class StandardInputHandler : CardInputHandler {
  public StandardInputHandler(AppUi aui) : base(aui) {
  }

  public override bool HasPlayAll() {
    return true;
  }

  GameState game { get { return ui.game; } }

  public override bool CardClicked(CardScript cs) {
    GameCard gc = cs.card;
    GamePlayer me = game.currentPlayer;
    if (me != game.localPlayer)
      return false;
    switch (gc.loc) {
    case CardLoc.Hand:
      if (gc.owner != me)
        return false;
      ui.PlayCard(gc, PlayCardMode.Play);
      return true;
    case CardLoc.CenterRow:
    case CardLoc.ExplorerRow:
      if (gc.def.tradeCost > me.trade) {
        ui.ShowMessage("Not enough trade to acquire " + gc.def.name);
      } else {
        game.AcquireCard(gc);
        ui.SaveGamePeriodic();
        ui.OnInput();
      }
      return true;
    case CardLoc.Base:
    case CardLoc.Played:
      if (gc.owner == me)
        UseCard(gc);
      else
        Attack(gc);
      return true;
    case CardLoc.Discard:
      ui.ZoomDiscard(gc.owner);
      return true;
    case CardLoc.Deck:
      ui.ZoomDeck(gc.owner);
      return true;
    }
    return false;
  }

  public override bool CardDoubleClicked(GameCard gc) {
    CardScript cs = CardScript.Get(gc);
    return cs != null && CardClicked(cs);
  }

  public override void CardRightClicked(GameCard gc) {
    if (gc.owner == game.localPlayer && game.currentPlayer == gc.owner && gc.def.HasScrapAbility()
        && (gc.loc == CardLoc.Base || gc.loc == CardLoc.Played))
      ui.PlayCard(gc, PlayCardMode.Scrap);
  }

  public override void PlayerClicked(GamePlayer pl) {
    if (pl == game.localPlayer || game.currentPlayer != game.localPlayer)
      return;
    if (game.currentPlayer.combat <= 0) {
      ui.ShowMessage("You have no combat");
      return;
    }
    game.AttackCard(null);
    ui.SaveGamePeriodic();
  }

  void Attack(GameCard gc) {
    if (gc.def.cardType != CardType.Base)
      return;
    if (game.otherPlayer.IsBaseAttackable(gc) && gc.def.health > game.currentPlayer.combat) {
      ui.ShowMessage("Not enough combat to destroy " + gc.def.name);
      return;
    }
    game.AttackCard(gc);
    ui.SaveGamePeriodic();
  }

  void UseCard(GameCard gc) {
    var modes = new List<PlayCardMode>();
    if (gc.IsActionAvailable())
      modes.Add(PlayCardMode.Activate);
    if (game.IsAllyAvailable(gc))
      modes.Add(PlayCardMode.Ally);
    if (gc.def.HasScrapAbility())
      modes.Add(PlayCardMode.Scrap);
    if (modes.Count == 1) {
      ui.PlayCard(gc, modes[0]);
    } else if (modes.Count > 1) {
      string[] titles = modes.ConvertAll(m => m == PlayCardMode.Activate ? "Use" : m.ToString()).ToArray();
      ui.PromptChoice(gc, gc.def.name, titles, gc, delegate(object data, int result) {
        if (result >= 0)
          ui.PlayCard(gc, modes[result]);
      }, null, true);
    }
  }
}
