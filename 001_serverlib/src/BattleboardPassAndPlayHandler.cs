/*
 * Runs a two-player game on one device. A constructor builds and starts a GameState, either new
 * with both players on the Fleet HQ setup or from saved StartGameInfo, and StartGame then hands it
 * to the UI and calls PostStartGame. Saves go to the pass-and-play slot, which EndGame cancels
 * before the base handler runs.
 */
using UnityEngine;

public class BattleboardPassAndPlayHandler : BattleBoardEventHandler
{
	GameState mGame;

	public BattleboardPassAndPlayHandler(string p1, string p2, SelectedExpansions exp)
	{
		mGame = new GameState();
		InitGamePlayerInfo[] info = new InitGamePlayerInfo[2];
		info[0] = new InitGamePlayerInfo(p1, "Fleet HQ");
		info[1] = new InitGamePlayerInfo(p2, "Fleet HQ");
		mGame.StartGame(GameMode.PassAndPlay, info, exp, 0);
	}

	public BattleboardPassAndPlayHandler(StartGameInfo info)
	{
		mGame = new GameState();
		mGame.StartGame(GameMode.PassAndPlay, info);
	}

	public override void StartGame(AppUi ui)
	{
		ui.game = mGame;
		ui.game.Ui = ui;
		ui.game.PostStartGame();
	}

	public override void SaveGame(AppUi ui)
	{
		SaveGameManager.SavePassAndPlayGame(new StartGameInfo(ui.game));
	}

    public override void EndGame(AppUi ui, GamePlayer winner, string msg)
    {
		SaveGameManager.CancelPassAndPlaySaveGame();
        base.EndGame(ui, winner, msg);
    }
	
	/// <summary>
	/// Hides every card in the local player's hand, played area, deck and discard before the turn
	/// passes, so they show face down at the shared screen.
	/// </summary>
	public override void PreEndTurn(AppUi ui)
	{
		var game = ui.game;
		foreach (var c in game.localPlayer.hand)
			CardScript.Get(c).Hidden = true;
		foreach (var c in game.localPlayer.played)
			CardScript.Get(c).Hidden = true;
		foreach (var c in game.localPlayer.deck)
			CardScript.Get(c).Hidden = true;
		foreach (var c in game.localPlayer.discard)
			CardScript.Get(c).Hidden = true;
	}
}
