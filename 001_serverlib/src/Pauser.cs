/*
 * Uses the pause button's enabled flag as the pause state: IsPaused is true between StartPause and
 * EndPause, and Start clears it.
 */
using UnityEngine;

public class Pauser : MonoBehaviour 
{

	public GuiButton pauseButton;

	public void Start()
	{
		pauseButton.enabled = false;
	}

	public void StartPause()
	{
		pauseButton.enabled = true;
	}

	public void EndPause()
	{
		pauseButton.enabled = false;
	}

	public bool IsPaused
	{
		get { return pauseButton.enabled; }
	}


}
