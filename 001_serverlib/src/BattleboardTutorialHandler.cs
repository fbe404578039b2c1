using UnityEngine;

public class BattleboardTutorialHandler : BattleBoardEventHandler
{
	GameState mGame;

	public BattleboardTutorialHandler(string level)
	{
		mGame = new GameState();
		SinglePlayerNewGameInfo i = new SinglePlayerNewGameInfo();
		mGame.StartSinglePlayerLevel(level, i);
	}

	public override void StartGame(AppUi ui)
	{
		ui.game = mGame;
		ui.game.Ui = ui;
		ui.game.PostStartGame();
	}
}
