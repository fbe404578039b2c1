using UnityEngine;

/// <summary>
/// The times, in seconds, that cards take for their usual moves on the board.
/// </summary>
[System.Serializable]
public class AnimationSpeeds
{
	public float FromDeckToHandSpeed = 0.4f;
	public float FromPlayedToDiscardAnimSpeed = 0.4f;
	public float FromDiscardToDeckAnimSpeed = 0.3f;

	/// <summary>
	/// A factor of 2 makes every move twice as fast.
	/// </summary>
	public void ScaleSpeedsBy(int factor)
	{
		FromDeckToHandSpeed /= factor;
		FromPlayedToDiscardAnimSpeed /= factor;
		FromDiscardToDeckAnimSpeed /= factor;
	}
}
