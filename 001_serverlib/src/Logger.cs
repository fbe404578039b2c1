/*
 * Logging is switched off: IsLog always reports false and Log discards everything.
 */
using UnityEngine;
using OneShotLib;

public class Logger {
	public static bool IsLog{
		get{
			return false;
		}
	}

	public static void Log( string msg, params string[] parms ){
	}
}
