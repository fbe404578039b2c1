/*
 * Moves an object under the transform of every item whose condition equals the given string.
 */
using UnityEngine;

public class ConditionalReparenter : MonoBehaviour {
	[System.Serializable]
	public class ConditionalReparenterItem {
		public string condition;
		public Transform transform;
	}

	public ConditionalReparenterItem[] items;

	public void Reparent(GameObject o, string condition) {
		// With several matches the last one wins; false keeps the object's local position,
		// rotation and scale.
		foreach (var item in items) {
			if (item.condition == condition)
				o.transform.SetParent(item.transform, false);
		}
	}
}
