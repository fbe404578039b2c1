/*
 * Wait screen that reads its texts and a coroutine from the screen arguments and runs that
 * coroutine with itself as the argument. PrepareArgs builds those arguments. Cancel sets
 * IsCancelled for the routine to check. It then calls the action set through OverrideCancel or,
 * when none is set, pops the screen.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class UiWaitScreen : UiScreen {
    public Text header;
    public Text label;
	public Button cancelButton;
	public Text cancelText;

	private Action onCancel;

	public bool IsCancelled = false;

	public delegate IEnumerator WaitCoroutine(UiWaitScreen screen);

	public void Start() {
		// Requires a WaitRoutine entry of type WaitCoroutine in Args.
		var routine = (WaitCoroutine)Args["WaitRoutine"];

        header.text = GetStringArg("headerText", string.Empty);
        label.text = GetStringArg("labelText", string.Empty);
		// PrepareArgs sets no cancelText, so the button reads Cancel unless Args supplies one.
		cancelText.text = GetStringArg("cancelText", "Cancel");

		StartCoroutine(routine(this));
	}

	public void OverrideCancel(string label, string canceltxt, Action oncancel) {
		this.label.text = label;
		cancelText.text = canceltxt;
		onCancel = oncancel;
	}

	public void Cancel() {
		IsCancelled = true;

		if (onCancel != null)
			onCancel();
		else
			navManager.PopScreen();
	}

	public static Hashtable PrepareArgs(string header, string label, WaitCoroutine routine) {
		var args = new Hashtable();

		args ["headerText"] = header;
		args ["labelText"] = label;
		args ["WaitRoutine"] = routine;

		return args;
	}
}
