/*
 * Keeps at most one live instance of a prefab, parented under the target or, when there is none,
 * under this object. Instantiate returns the existing instance instead of making another.
 * SetPrefab replaces the current instance.
 */
using UnityEngine;

public class PrefabManager : MonoBehaviour {
	public GameObject prefab;
	public GameObject target;

	GameObject mPrefabInstance;

	public void SetPrefab(GameObject o) {
		prefab = o;

		// Calls this class's Destroy, which also clears the reference so the Instantiate call
		// below builds the new prefab.
		if (mPrefabInstance != null)
			Destroy();

		Instantiate();
	}

	public void SetTarget(GameObject o) {
		target = o;
	}

	public GameObject Instantiate() {
		if (mPrefabInstance == null && prefab != null) {
			mPrefabInstance = GameObject.Instantiate (prefab);
			var parent = target == null ? this.gameObject : target;
			mPrefabInstance.transform.SetParent (parent.transform, false);

			// Applies values taken from parent's transform to the instance after parenting.
			new TransformStruct (parent.transform).SetTransform (mPrefabInstance.transform);
		}

		return mPrefabInstance;
	}

	public void Destroy() {
		if (mPrefabInstance != null) {
			Destroy (mPrefabInstance);
			mPrefabInstance = null;
		}
	}
}
