using UnityEngine;

/// <summary>
/// Runs in the editor too, so the tint buttons work without entering play mode.
/// </summary>
[ExecuteInEditMode]
public class TestGuiScript : MonoBehaviour
{
	public GUIStyle style;
	public CardScript card;
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	void OnGUI()
	{
		GUILayout.BeginArea(new Rect(0, 0, 300, 100));
		if(GUILayout.Button("Tint1")) {
			// Throws if no card is assigned in the inspector.
			card.Tint = CardTintStyle.Red;
		}
		if(GUILayout.Button("Tint2")) {
			card.Tint = CardTintStyle.Selectable;
		}
		GUILayout.EndArea();
	}
}
