/*
 * Toggles the in-game menu panel. On opening, it fills the turn and main labels and the expansion
 * list from the UI event handler's battle info. When online, it shows an opponent summary that is
 * fetched over WWW at most once while a request is pending. Update polls that request, formats the
 * result into OnlineLabel, and keeps the concede button's enabled state current while the panel is
 * open.
 */
using UnityEngine;

public class GameMenu : MonoBehaviour
{
	public AppUi Ui;
	public GuiLabel TurnLabel;
	public GuiLabel MainLabel;
	public GuiLabel OnlineLabel;
	public SelectedExpansionsScript2 expansions;
	public GuiElement UiParent;
	
	public GuiButton concedeButton;
	
	private WWW mFetchOppInfo = null;
	/// <summary>
	/// After a success the summary is cached for this object's life, so later opens show it without
	/// refetching.
	/// </summary>
	private string mOppInfo = null;
	
	public static GameMenu Find()
	{
		return (GameMenu)FindObjectOfType(typeof(GameMenu));
	}
	
	public void 
	CloseMenu()
	{
		UiParent.gameObject.SetActive(false);
	}
	
	
	private void
	ShowConcedeButton()
	{
		concedeButton.enabled = Ui.CanConcede;
	}
	
	public void
	ShowMenu()
	{ 
		UiParent.gameObject.SetActive(!UiParent.gameObject.activeSelf);
		if (UiParent.gameObject.activeSelf)
		{
			ShowConcedeButton();
			BattleInfo bi = Ui.mEventHandler.GetBattleInfo(Ui);
			TurnLabel.text = bi.TurnLabel;
			MainLabel.text = bi.MainLabel;
			if (bi.Expansions != null)
			{
				expansions.ShowSelected(bi.Expansions);
				expansions.gameObject.SetActive(true);
			}
			else
			{
				expansions.gameObject.SetActive(false);
				
			}
			OnlineLabel.text = string.Empty;
			if (Ui.IsOnline)
			{
				if (mOppInfo != null)
				{
					OnlineLabel.text = mOppInfo;
				}
				else
				{
					OnlineLabel.text = "Fetching Details...";
				}
				// A new request starts only when none is in flight, and also after an error, since
				// an error leaves mOppInfo null.
				if (mFetchOppInfo == null)
				{
					string opp = Ui.game.remotePlayer.name;
					mFetchOppInfo = OnlineInfoManager.Instance.GetUserInfoWww(opp);
				}
			}
		}
	}
	
	public
	void 
	Update()
	{
		// Check for our REST guy
		if (mFetchOppInfo != null && mFetchOppInfo.isDone == true)
		{
			// On error nothing is shown, and the label keeps "Fetching Details..." until the menu
			// is reopened.
			if (mFetchOppInfo.error != null)
			{
				mFetchOppInfo.Dispose();
				mFetchOppInfo = null;
			}
			else
			{
				UserProfile upr = new UserProfile(mFetchOppInfo.text);
				string opp = Ui.game.remotePlayer.name; // maybe a little redundant but this is the more current playername variable
				mOppInfo = string.Format("{0} is Level <b>{1}</b>  {2} / {3} Wins.", opp, upr.level, upr.currentStars, upr.totalStars);
				OnlineLabel.text = mOppInfo;
				mFetchOppInfo.Dispose();
			}
			// Cleared in both branches so the finished request is not processed again.
			mFetchOppInfo = null;
		}
		
		if (UiParent.gameObject.activeSelf)
		{
			ShowConcedeButton();
		}
	}
}
