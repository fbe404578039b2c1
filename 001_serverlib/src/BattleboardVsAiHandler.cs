/*
 * Sets up a game against one AI. The constructor builds the GameState, StartGame attaches it to
 * the UI, and saves use the normal slot. EndGame cancels that save and records an analytics event
 * before the base handler runs.
 */
using UnityEngine;

public class BattleboardVsAiHandler : BattleBoardEventHandler
{
	GameState mGame;

	public BattleboardVsAiHandler(InitGamePlayerInfo aiInfo, SelectedExpansions exp)
	{
		InitGamePlayerInfo playerInfo = new InitGamePlayerInfo("Player", "Fleet HQ");
		InitGamePlayerInfo[] info;
		// Random.Range with int bounds excludes the upper bound, so this is 0 or 1, and the human
		// sits first or second with even odds.
		if (Random.Range(0, 2) == 0)
		{
			info = new InitGamePlayerInfo[2] { playerInfo, aiInfo };
		}
		else
		{
			info = new InitGamePlayerInfo[2] { aiInfo, playerInfo };
		}
		
		mGame = new GameState();
		mGame.StartGame(GameMode.SinglePlayer, info, exp, 0);
	}

	public BattleboardVsAiHandler(StartGameInfo info)
	{
		mGame = new GameState();
		mGame.StartGame(GameMode.SinglePlayer, info);
	}

	public override void StartGame(AppUi ui)
	{
		ui.game = mGame;
		ui.game.Ui = ui;
		ui.game.PostStartGame();
	}

	public override void SaveGame(AppUi ui)
	{
		SaveGameManager.SaveGame(new StartGameInfo(ui.game));
	}

    public override void EndGame(AppUi ui, GamePlayer winner, string msg)
    {
        SaveGameManager.CancelSaveGame();
		// Win and lose counts go out as 1 or 0, so analytics can total them per level.
		bool winnerIsLocal = (winner == ui.game.localPlayer);
		SrAnalytics.Track("EndLevel", 
			"Level", ui.game.LevelStrShort,
			"ExpFlags", ui.game.StartExpansions.ToString(),
			"WinCount", winnerIsLocal ? 1f : 0f,
			"LoseCount", winnerIsLocal ? 0f : 1f
		);
        base.EndGame(ui, winner, msg);
    }
}
