/*
 * Reads the pairing and turn-time choices, builds the start-game request through OnlineInfoManager
 * and hands it to the network screen.
 */
using UnityEngine;


public class OnlineStartGameMenuScript : StartMenuScreen
{
	public SelectedExpansionsScript2 expansions;
	public RadioButtonScript TimePerTurnRadio;
	public RadioButtonScript PairingRadio;
	public GameObject quickMatchLabel;

	public void OnPairingClick()
	{
		// Index 0 shows only the quick-match label, and index 1 shows only the expansion picker.
		quickMatchLabel.SetActive(PairingRadio.SelectedIndex == 0);
		expansions.gameObject.SetActive(PairingRadio.SelectedIndex == 1);
	}

	public void StartGame()
	{
		// Turn-time radio index 0 is the long turn time, and any other index the short one.
		OnlineGameTurnTime turnTime = TimePerTurnRadio.SelectedIndex == 0 ? OnlineGameTurnTime.Long : OnlineGameTurnTime.Short;
		// Pairing index 0 sends the fixed value 128 instead of the picker's bit field.
		int expbits = PairingRadio.SelectedIndex == 0 
			? 128 
				: expansions.GetSelectedExpansions().BitField;
		Debug.Log("ExpBits= " + expbits);
		var www = OnlineInfoManager.Instance.getStartGameWww(turnTime, expbits);

		PerformNetworkScript.Init("Start Game", "Starting Game...", www, (PerformNetworkScript script, string wtext) => 
		{
			return "b:2";
		}, true);
		this.LoadMenu("PerformNetworkScreen");
		
		
	}
}
