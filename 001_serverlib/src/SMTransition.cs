using UnityEngine;

/// <summary>
/// The transition between two scenes: it fades in over the screen, loads screenId while the
/// screen is covered, fades out in the new scene and goes.
/// </summary>
public class SMTransition : MonoBehaviour
{
	public string screenId;
	public float fadeTime = 0.5f;
	public SMTransitionState state = SMTransitionState.In;

	float mStateTime;

	void Start()
	{
		DontDestroyOnLoad(gameObject);
		mStateTime = Time.time;
	}

	void Update()
	{
		if (state == SMTransitionState.In && Time.time - mStateTime >= fadeTime)
		{
			state = SMTransitionState.Hold;
			Application.LoadLevel(screenId);
		}
		else if (state == SMTransitionState.Out && Time.time - mStateTime >= fadeTime)
		{
			Destroy(gameObject);
		}
	}

	void OnLevelWasLoaded(int level)
	{
		state = SMTransitionState.Out;
		mStateTime = Time.time;
	}
}
