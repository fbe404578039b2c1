/*
 * On Awake, turns off vsync, sets the target frame rate, then destroys its own object.
 */
using UnityEngine;

public class SetFrameRate : MonoBehaviour
{
	public int targetFrameRate;
	
	void Awake()
	{
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = targetFrameRate;
		
		Destroy(gameObject);
	}
}
