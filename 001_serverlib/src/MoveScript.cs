/*
 * Moves and spins an object at constant per-second rates and destroys it once it has lived long
 * enough and left the view.
 */
using UnityEngine;
using System.Collections;

//signal self destruct after a time & if x_invisible = true
public class MoveScript : MonoBehaviour
{
	public Vector3 velocity;	//units & rotation for movement in world space
	public Vector3 rotation;	//degrees per second

	public float dieAfter;	//die at least after these seconds
	public float waitAfterInvisible;	//if x_invisible, die after this many seconds

	// Use this for initialization
	void Start () {
		StartCoroutine (CheckDie ());
	}
	
	/// <summary>
	/// After dieAfter seconds, checks once a second whether the object's position lies outside the
	/// main camera's 0 to 1 viewport. If it does, it waits waitAfterInvisible seconds and then
	/// destroys the object.
	/// </summary>
	IEnumerator CheckDie()
	{
		yield return new WaitForSeconds (dieAfter);

		while (true) {
			yield return new WaitForSeconds (1);

			Vector3 screenPos = Camera.main.WorldToViewportPoint (transform.position);
			if (screenPos.x < 0 || screenPos.x > 1 || screenPos.y < 0 || screenPos.y > 1) { //self destruct!
				yield return new WaitForSeconds (waitAfterInvisible);
				Destroy (gameObject);
				yield return null;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		//move
		float ft = Time.deltaTime;
		transform.position += velocity * ft;
		transform.Rotate (rotation * ft);
	}
}
