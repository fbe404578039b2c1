using UnityEngine;

// Apple doesn't need this class, but iOS and Android have
// to have identical object names for this to work.
public class IosIapHelper : MonoBehaviour {
	
	/// <summary>
	/// Keeps the shared object name but removes itself as soon as it starts.
	/// </summary>
	void Start() {
		Object.Destroy(gameObject);
	}
}
