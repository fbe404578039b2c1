/*
 * Profile screen that shows the player's name, avatar and stats, with actions to sync progress and
 * log out. Start sends a user-info request, and Update checks it each frame. When it completes,
 * Update formats the reply into the detail label and clears the request. SyncData fetches the
 * server's data, pushes back the merged result and saves locally.
 */
using System.Collections;
using UnityEngine;
using UnityExtensions;

public class UserProfileScreen : StartMenuScreen {
	public GuiLabel nameLabel;
	public GuiLabel detailLabel;
	public GuiButton syncButton;
	public GuiButton okButton;
	public GuiImage avatarImage;
	public GuiButton restorePurchasesBtn;
	
	WWW userInfo;

	string detailText;

	public void Start()
	{
		base.Start();
		
		nameLabel.text = OnlineInfoManager.Instance.PlayerName;
		detailLabel.text = "Fetching...";
		GetUserInfo();
		
		
		// The avatar value names a texture in the Resources avatar folder.
		string imageName = "avatar/" + OnlineInfoManager.Instance.PlayerAvatar.Value;
		Texture2D picture = Resources.Load(imageName) as Texture2D;
		avatarImage.texture = picture.ToGuiTexture();
	}
		
	public void Update()
	{
		base.Update();		
		
		// Clearing userInfo after handling it stops the result from being shown twice and lets
		// GetUserInfo send a new request.
		if (userInfo != null && userInfo.isDone) {
			if (userInfo.error != null) {
				detailLabel.text = "Error: " + userInfo.error;
			} else {
				UserProfile profile = new UserProfile(userInfo.text);

				string losses = string.Empty;
				// At level 5 or above, the veteran note is added as the last line.
				if (profile.level >= 5) {
					losses = "\nYou have reached Level 5 and are now considered a veteran. Losses now count against your wins.";
				}
				// {5:P0} prints the ratio as a whole percent, e.g. a winPercentage of 0.25 shows
				// as 25 percent.
				detailText = string.Format("Level {0}    {1}/{2} wins\n\n{3} Total Wins\n{4} Total Games\n{5:P0} Win Percentage\n{6}",
				                           profile.level,
				                           profile.currentStars,
				                           profile.totalStars,
				                           profile.wins,
				                           profile.totalGames,
				                           profile.winPercentage,
				                           losses);
				detailLabel.text = detailText;
			}
			
			userInfo = null;
		}
	}
		
	void GetUserInfo()
	{
		Debug.Log ("userInfo = " + userInfo + " busy=" + OnlineInfoManager.Instance.IsBusy);

		if (userInfo != null) {
			return;		// already have outstanding request
		}

		// While the manager is busy no request is made, and the label stays at "Fetching..."
		// because nothing here retries.
		if (OnlineInfoManager.Instance.IsBusy) {
			return;
		}

		Debug.Log ("Start fetching games list");
		userInfo = OnlineInfoManager.Instance.GetUserInfoWww(OnlineInfoManager.Instance.PlayerName);
	}
	
	public void SyncData()
	{
		StartCoroutine(Sync());
	}

	// The server's copy of the progress is merged into this device's, and the merge is sent back.
	IEnumerator Sync()
	{
		detailLabel.text = "Syncing...";
		WWW fetch = OnlineInfoManager.Instance.FetchSyncData();
		yield return fetch;
		// A reply starting with "EX" counts as a server error, and the text after those two
		// letters is shown.
		if (fetch.error != null || fetch.text.StartsWith("EX")) {
			detailLabel.text = "Error: " + (fetch.error ?? fetch.text.Substring(2).Trim());
			yield break;
		}
		WWW push = OnlineInfoManager.Instance.PushSyncedData(DataManager.Instance.ProcessFetchedData(fetch.text));
		yield return push;
		// Local data is saved even when the push failed.
		DataManager.Instance.SaveData();
		detailLabel.text = push.error == null ? "Progress synced." : "Error: " + push.error;
	}

	public void Logout()
	{
		OnlineInfoManager.Instance.Logout();
		FadeOut();
		GuiNavManager.Instance.GoBackBy(2);
	}
}
