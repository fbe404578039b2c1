/*
 * Supplies the per-mode behaviour of a battle board: how a game is installed into the UI, saved,
 * ended and described in the board's labels. The base class gives a default end-of-game message
 * box and a generic objective label. The campaign handler builds a single-player GameState and, on
 * a win, runs achievements, level completion and the reward screen. The online handler builds a
 * multiplayer GameState, either fresh or from a saved GameDat, and wires it into the
 * NetworkManager. Each handler builds its state in its constructor and only StartGame hands it to
 * the UI, so StartGame must run before the other methods, which read ui.game.
 */
using System;

using UnityEngine;
using System.Xml;

public class BattleInfo {
	public string MainLabel {get;set;}
	public string TurnLabel {get;set;}
	public SelectedExpansions Expansions { get;set;}
}

public class BattleBoardEventHandler {
	public virtual void StartGame(AppUi ui) {
	}
	public virtual void SaveGame(AppUi ui) {
	}
	public virtual void PreEndTurn(AppUi ui) {
	}
	public virtual void EndGame(AppUi ui, GamePlayer winner, string msg) {
		// Any outcome shows a one-button message box, and pressing OK returns to the main menu.
		ui.PushInputHandler(new MessageBoxInputHandler(ui, msg, "OK", null,
		                                               () => { ui.BackToMainMenu(); }));
	}
	public virtual BattleInfo GetBattleInfo(AppUi ui) {
		return new BattleInfo {
			MainLabel = "Objective: Defeat your opponent!",
			TurnLabel = string.Format("Turn {0}", ui.game.Turn),
			Expansions = null
		};
	}
}

public class BattleboardCampaignHandler : BattleBoardEventHandler {

	private GameState mGame;
	public BattleboardCampaignHandler(string level, SinglePlayerNewGameInfo info) {
		mGame = new GameState();
		mGame.StartSinglePlayerLevel(level, info);
	} 
	public BattleboardCampaignHandler(StartGameInfo info) {
		mGame = new GameState();
		mGame.StartGame(GameMode.SinglePlayer, info);
	} 

	/// <summary>
	/// The UI back-reference is set before PostStartGame runs, so the start logic runs with the UI
	/// attached.
	/// </summary>
	public override void StartGame(AppUi ui) {
		ui.game = mGame;
		ui.game.Ui = ui;
		ui.achievementButton.gameObject.SetActive(true);		
		ui.game.PostStartGame();

	}

	public override void SaveGame(AppUi ui) {
		GameState game = ui.game;
		// Only a campaign that reports itself saveable is written; otherwise this does nothing.
		if (game.Campaign.IsSaveable()) {
			SaveGameManager.SaveGame(new StartGameInfo(game));
		}
	}

	public override void EndGame(AppUi ui, GamePlayer winner, string msg) {
		// The save is cancelled before the outcome is handled, whether the level was won or lost.
		SaveGameManager.CancelSaveGame();

		// A win is decided by reference equality with the local player, so a null winner counts as
		// a loss. WinCount and LoseCount are always 1 and 0 or 0 and 1.
		bool won = winner == ui.game.localPlayer;
		SrAnalytics.Track("EndLevel", new object[] {
			"Level", ui.game.LevelStrShort,
			"WinCount", won ? 1f : 0f,
			"LoseCount", won ? 0f : 1f
		});

		if (won) {
			// Mark achievements etc
			CompleteSinglePlayer(ui, msg, ui.game.LevelStr);

		} else {
			base.EndGame(ui, winner, msg);
		}

	}

	public void ShowEarnedCard(LevelReward reward) {
		EndGameScreen s = GameObject.FindObjectOfType<EndGameScreen>();
		s.SetWonCard(reward.RewardedCardName, reward.count);
		s.gameObject.SetActive(true);
	}

	private void CompleteSinglePlayer(AppUi ui, string msg, string level) {
		// Achievements are tracked and the level is marked complete before the panel opens. When
		// the panel closes, a reward leads to the earned-card screen instead of the main menu.
		int points = Achievements.Instance.TrackAchievements(ui.game);
		
		// Save that we have completed
		LevelReward reward = LevelManager.Instance.MarkComplete(level);
		
		ui.PushInputHandler(new NullInputHandler());
		var p = GameObject.FindObjectOfType<AchievementPanel>();
		p.Show(points, true, () => {
			if (reward != null) {
				ShowEarnedCard(reward);
			} else {
				ui.BackToMainMenu();
			}
		});
	}

	public override BattleInfo GetBattleInfo(AppUi ui) {
		// Each level/ingametext/p paragraph is joined with a trailing newline, so paragraphs "A"
		// and "B" give "A\nB\n". With no paragraphs, the default objective is used. The turn label
		// appends the cutscene header, as in "Turn 3 - header". Expansions stays null.
		XmlDocument xd = new XmlDocument();
		xd.LoadXml(AppUtils.LoadTextResource(ui.game.LevelStr, "xml"));
		string ingametext = string.Empty;
		foreach (XmlNode t in xd.SelectNodes("level/ingametext/p")) {
			ingametext += t.InnerText + "\n";
		}
		if (ingametext.Length == 0) ingametext = "Objective: Defeat your opponent!";
		return new BattleInfo {
			TurnLabel = string.Format("Turn {0} - {1}", ui.game.Turn, xd.SelectSingleNode("level/cutscene/@header").Value),
			MainLabel = ingametext
		};
	}
}

public class BattleboardOnlineHandler : BattleBoardEventHandler {
	
	public enum OnlineStartMode {
		Init,
		LoadRemote,
		LoadLocal
	}

	private GameState mGame;
	private OnlineGameInfo mInfo;
	private OnlineStartMode mMode;
	private GameDat mDat;

	// Start with new game
	public BattleboardOnlineHandler(OnlineGameInfo info, InitGamePlayerInfo[] players, SelectedExpansions exp) {
		mInfo = info;
		mMode = OnlineStartMode.Init;
		mDat = null;
		mGame = new GameState();
		mGame.OnlineGameId = info.gameId;

		// The player whose name matches the signed-in name gets the stored avatar before the game
		// starts.
		foreach (var p in players) {
			if (p.Name == OnlineInfoManager.Instance.PlayerName) {
				p.Avatar = OnlineInfoManager.Instance.PlayerAvatar.Value;
			}
		}
		mGame.StartGame(GameMode.MultiHost, players, exp, (uint) info.gameId);
	} 

	// Start with a saved game
	public BattleboardOnlineHandler(OnlineStartMode mode, OnlineGameInfo info, GameDat dat) {
		mInfo = info;
		mMode = mode;
		mDat = dat;
		mGame = new GameState();
		mGame.OnlineGameId = info.gameId;

		dat.start.OnlineGameId = info.gameId;
		foreach (var p in dat.start.Players) {
			if (p.Name == OnlineInfoManager.Instance.PlayerName) {
				p.Avatar = OnlineInfoManager.Instance.PlayerAvatar.Value;
			}
		}

		// LoadRemote starts from the turn-start snapshot and replays messages later in StartGame.
		// LoadLocal starts from the end snapshot and keeps the start snapshot as StartTurnState.
		// Init is rejected here.
		if (mode == OnlineStartMode.LoadRemote) {
			mGame.StartOnlineGame(dat.start, info.localPlayer);
		} else if (mode == OnlineStartMode.LoadLocal) {
			mGame.StartOnlineGame(dat.end, info.localPlayer);
			mGame.StartTurnState = dat.start;
		} else {
			throw new ArgumentException("Invalid mode");
		}
	} 

	public override void StartGame(AppUi ui) {
		ui.game = mGame;
		ui.game.Ui = ui;
		NetworkManager.Instance.Game = mGame;
		NetworkManager.Instance.Mode = NetworkManagerMode.Online;
		ui.dcIndicator.enabled = AppUtils.IsDesktop;

		// The saved queue is restored into the NetworkManager, and SaveGame writes that queue
		// back.
		if (mMode == OnlineStartMode.LoadLocal) {
			NetworkManager.Instance.MessageQueue = mDat.messages;
		}

		// Only LoadRemote with a non-empty queue replays through a coroutine instead of calling
		// PostStartGame directly.
		if (mMode == OnlineStartMode.LoadRemote && mDat.messages != null && mDat.messages.Count > 0) {
			ui.StartCoroutine(ui.StartOnlineResetAndReplay(mDat.messages));
		} else {
			ui.game.PostStartGame();
		}
	}

	public OnlineGameTurnTime TurnTime {
		get { return mInfo.turnTime;}
	}
	
	public override void SaveGame(AppUi ui) {
		// The save bundles the start-of-turn state, the current message queue and a snapshot of
		// the current game, stored under the local player's name.
		GameDat dat = new GameDat(ui.game.StartTurnState, NetworkManager.Instance.MessageQueue, new StartGameInfo(ui.game));
		SaveGameManager.SaveOnlineGame(dat, OnlineInfoManager.Instance.PlayerName);
	}
	
	public override BattleInfo GetBattleInfo(AppUi ui) {
		return new BattleInfo {
			MainLabel =	string.Empty,
			TurnLabel = string.Format("Turn {0} vs {1}", ui.game.Turn, ui.game.remotePlayer.name),
			Expansions = mInfo.expansions
		};
	}
}
