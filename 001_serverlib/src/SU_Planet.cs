using UnityEngine;

public class SU_Planet : MonoBehaviour {

	public Vector3 planetRotation = new Vector3(0.0f, 0.0f, 0.0f);

	private Transform _cacheTransform;

	// Use this for initialization
	void Start () {
		_cacheTransform = transform;
	}
	
	// Update is called once per frame
	void Update () {
		// Start caches the transform, so nothing rotates until Start has run.
		if (_cacheTransform != null)
		{
			// planetRotation is in degrees per second, scaled by the frame time.
			_cacheTransform.Rotate(planetRotation * Time.deltaTime);
		}
	}
}
