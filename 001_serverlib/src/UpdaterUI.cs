/*
 * Runs the version check once at start and fills the version label from versionTextTemplate, with
 * the latest version as {0}.
 */
using System.Collections;
using UnityEngine;

public class UpdaterUI : MonoBehaviour {

	private UpdaterLogic updateLogic;

	public GameObject background;
	public GameObject updatePanel;
	public GameObject downloadPanel;
	public GameObject completedPanel;
	
	public GuiButton updateNotifier;
	public GuiLabel versionText;
	public GuiLabel releaseNotes;
	public GuiLabel downloadProgress;
	public GuiButton autoUpdateButton;
	
	public string versionTextTemplate;

	// The notifier shows only when the server names a newer version.
	IEnumerator Start() {
		updateLogic = new UpdaterLogic();
		// Disabled before the check starts so the notifier cannot show while the request is
		// pending.
		updateNotifier.enabled = false;
		yield return StartCoroutine(updateLogic.CheckVersion());
		if (updateLogic.UpdateAvailable) {
			versionText.text = string.Format(versionTextTemplate, updateLogic.LatestVersion);
			updateNotifier.enabled = true;
		}
	}
}
