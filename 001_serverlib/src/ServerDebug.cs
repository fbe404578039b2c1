/*
 * Logs a string.Format-style message through Unity's Debug.Log.
 */
using UnityEngine;

public class ServerDebug
{
	public ServerDebug ()
	{
	}
	
	static public void Log (string msg, params object[] args)
	{
		Debug.Log(string.Format(msg, args));
	}
}
