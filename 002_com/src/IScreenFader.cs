/*
 * Exposes StartFader plus a read-only IsFadedOut flag to check.
 */
using UnityEngine;

public interface IScreenFader {
	void StartFader();
	bool IsFadedOut { get;}
}
