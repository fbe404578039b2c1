using UnityEngine;
using System.Collections;

/// <summary>
/// A screen under a UiNavManager. As it wakes, the manager fades its root group in and hands it
/// the arguments it was pushed with.
/// </summary>
public class UiScreen : MonoBehaviour {
	public UiNavManager navManager;
	public CanvasGroup rootGroup;

	public Hashtable Args { get; private set; }

	protected virtual void Awake() {
		Args = navManager.ScreenAwake(this, new Hashtable());
	}

	public string GetStringArg(string name, string def) {
		return Args.ContainsKey(name) ? (string)Args[name] : def;
	}
}
