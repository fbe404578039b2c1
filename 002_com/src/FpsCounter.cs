/*
 * Shows a smoothed frame time and frame rate in a UI text each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class FpsCounter : MonoBehaviour {
	public Text text;

	private float deltaTime = 0.0f;
	
	void Update () {
		// Moving average: each frame moves the value 10% toward the newest frame time.
		deltaTime += (Time.deltaTime - deltaTime) * 0.1f;

		var msec = deltaTime * 1000.0f;
		var fps = 1.0f / deltaTime;
	
		text.text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
	}
}
