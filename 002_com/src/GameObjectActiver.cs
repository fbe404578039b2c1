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
	public string condition;
	public ConditionalActiverItem[] conditionalItems;

    public bool DeactivateOnWake = true;
	
	/// <summary>
	/// Only objects under an item matching c are switched on, and only when b is true; all others
	/// go off.
	/// </summary>
	public void ActivateCondition(string c, bool b) {
		condition = c;

		foreach (var conditionalItem in conditionalItems) {
			foreach (var o in conditionalItem.objects)
				o.SetActive(conditionalItem.condition == c && b);
		}
	}

	void Start () {
        if (DeactivateOnWake) {
            SetListActive(false);
            // A null condition turns every conditional object off unless an item's condition is
            // null too.
            ActivateCondition(null, false);
        }
	}
	
	public void SetListActive(bool b) {
		if (list != null) {
			for (int i = 0; i < list.Length; ++i)
				list[i].SetActive(b);
		}

		if (behaviours != null) {
			for (int i = 0; i < behaviours.Length; ++i)
				behaviours[i].enabled = b;
		}

		// Reapplies the stored condition so conditional objects switch along with the list.
		ActivateCondition(condition, b);
	}

	public bool IsListActive {
		get {
			// Behaviours are not counted; active means any listed or conditional object is active
			// itself.
			if (list.Length == 0 && conditionalItems.Length == 0)
				return false;

			var more = conditionalItems.SelectMany(c => c.objects.ToList());

			return list.Any((GameObject a) => a.activeSelf) ||
				more.Any((GameObject o) => o.activeSelf);
		}
	}

    /// <summary>
    /// Any active object counts as on, so a partly active set toggles to all off.
    /// </summary>
    public void Toggle() {
        SetListActive(!IsListActive);
    }
}
