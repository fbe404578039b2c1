/*
 * Switches a fixed list of objects and behaviours on or off together, along with groups of objects
 * keyed by condition strings. Only the group whose key matches the current condition can be on.
 * SetListActive sets the fixed list and reapplies the stored condition, while ActivateCondition
 * replaces that condition and switches the groups. IsListActive and Toggle read the current state
 * from which objects are active.
 */
using UnityEngine;
using System.Linq;

public class GameObjectActiver : MonoBehaviour {
	[System.Serializable]
	public class  ConditionalActiverItem {
		public string condition;
		public GameObject[] objects;
	}

	public GameObject[] list;
	public MonoBehaviour[] behaviours;
	/// <summary>
	/// ActivateCondition stores this value, so later SetListActive calls reuse it.
	/// </summary>
	public string condition;
	public ConditionalActiverItem[] conditionalItems;

    public bool DeactivateOnWake = true;
	
	/// <summary>
	/// Only objects under an item matching newCondition are switched on, and only when active is
	/// true; all others go off.
	/// </summary>
	public void ActivateCondition(string newCondition, bool active) {
		condition = newCondition;

		foreach (var conditionalItem in conditionalItems) {
			foreach (var o in conditionalItem.objects)
				o.SetActive(conditionalItem.condition == newCondition && active);
		}
	}

	void Start () {
        if (DeactivateOnWake) {
            SetListActive(false);
            // Passing false turns every condition group off and stores null as the condition.
            ActivateCondition(null, false);
        }
	}
	
	public void SetListActive(bool active) {
		if (list != null) {
			for (int i = 0; i < list.Length; ++i)
				list[i].SetActive(active);
		}

		if (behaviours != null) {
			for (int i = 0; i < behaviours.Length; ++i)
				behaviours[i].enabled = active;
		}

		ActivateCondition(condition, active);
	}

	public bool IsListActive {
		get {
			// With no fixed objects and no condition items, the set counts as off.
			if (list.Length == 0 && conditionalItems.Length == 0)
				return false;

			var conditionalObjects = conditionalItems.SelectMany(c => c.objects.ToList());

			// A single active object, fixed or conditional, makes the whole set count as active,
			// so Toggle then turns everything off.
			return list.Any((GameObject a) => a.activeSelf) ||
				conditionalObjects.Any((GameObject o) => o.activeSelf);
		}
	}

    public void Toggle() {
        SetListActive(!IsListActive);
    }
}
