using UnityEngine;

/// <summary>
/// Members cover starting, ticking, checking and forcing the end, and debug output.
/// </summary>
public interface IQualeniaAnim {
	void Start();
	void Tick();
	bool IsEnded {get;}
	void End();
	void CreateDebug(GameObject o);
}
