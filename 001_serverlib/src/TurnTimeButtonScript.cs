/*
 * Toggles a saved turn-time preference between 1 (long) and 2 (short) and shows the matching label
 * on a button.
 */
using UnityEngine;

public class TurnTimeButtonScript : MonoBehaviour 
{
	public GuiButton btn;
	IntPrefBackedVar mTurnTimePref = new IntPrefBackedVar("online.turntime", 1);
	public string ShortGameText = "3 Min (Beta)";
	public string LongGameText = "48 Hours";

	void Start()
	{
		RefreshTimeButton();
	}

	void RefreshTimeButton()
	{
		btn.text = (mTurnTimePref.Value == 1) ? LongGameText : ShortGameText;
	}

	public void TimeButtonClick()
	{
		// Any stored value other than 1 counts as short, and a click from it sets 1.
		mTurnTimePref.Value = (mTurnTimePref.Value == 1) ? 2 : 1;
		RefreshTimeButton();
	}

	public OnlineGameTurnTime TurnTime 
	{
		get { return (mTurnTimePref.Value == 1) ? OnlineGameTurnTime.Long : OnlineGameTurnTime.Short ; }
	}
}
