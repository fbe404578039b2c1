/*
 * Wait screen whose routine polls a WWW request once per frame. When the request is done, the
 * routine shows its error in the label or calls the success callback. If the callback throws, the
 * exception message is shown instead. Start takes the request from Args and installs the routine
 * before the base Start runs it.
 */
using System.Collections;
using UnityEngine;

public class WwwWaitScreen : UiWaitScreen {
    public delegate void SuccessDelegate(WwwWaitScreen screen);

    public WWW www;

    public IEnumerator WwwWaitRoutine(UiWaitScreen screen) {
        while (true) {
			// Cancelling ends the routine without showing an error or running the callback.
			if (IsCancelled)
				yield break;

            if (www.isDone)
                break;

            yield return null;
        }

        if (www.error != null) {
            label.text = www.error;
        } else {
            var onSuccess = (SuccessDelegate)Args["successDelegate"];

            try {
                onSuccess(this);
            }
            catch (System.Exception e) {
                label.text = e.Message;
            }
        }
    }

    /// <summary>
    /// Must set WaitRoutine before base.Start reads and starts it.
    /// </summary>
    public void Start() {
        www = Args["www"] as WWW;
		Args ["WaitRoutine"] = new WaitCoroutine(WwwWaitRoutine);

        base.Start();
    }
	
	/// <summary>
	/// Stores the request and callback instead of a routine; Start adds the routine itself.
	/// </summary>
	public new static Hashtable PrepareArgs(string header, string label, WWW www, SuccessDelegate onSuccess) {
		var args = new Hashtable();

		args["headerText"] = header;
		args["labelText"] = label;
		args["www"] = www;
		args["successDelegate"] = onSuccess;

		return args;
	}
}
