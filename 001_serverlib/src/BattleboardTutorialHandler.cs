/*
 * A campaign handler for the given level, started with default single-player game info.
 */
using UnityEngine;

public class BattleboardTutorialHandler : BattleboardCampaignHandler
{
	public BattleboardTutorialHandler(string level) : base(level, new SinglePlayerNewGameInfo())
	{
	}
}
