using System.Collections;
using UnityEngine;

/// <summary>
/// Asks the server which version is the latest for this platform, and whether this build is
/// older.
/// </summary>
public class UpdaterLogic {

	public QualeniaVersionNumber LatestVersion;
	public bool UpdateAvailable;

	public IEnumerator CheckVersion() {
		WWW www = OnlineInfoManager.Instance.GetVersionForDevice();
		yield return www;
		if (www.error != null) {
			Debug.Log("Version check failed: " + www.error);
			yield break;
		}
		LatestVersion = new QualeniaVersionNumber(www.text.Trim());
		UpdateAvailable = QualeniaVersionNumber.Instance.IsBefore(LatestVersion);
	}
}
