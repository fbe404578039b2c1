/*
 * Stores one Hashtable of arguments per type. Set replaces an earlier entry for that type; Get
 * returns it, removing it when reset is true, or def when none exists.
 */
using System.Collections;
using System.Collections.Generic;
using System;

public class InitArgs
{
	static Dictionary<Type, Hashtable> GlobalArgs = new Dictionary<Type, Hashtable>();
	public static void Set(Type typ, Hashtable args)
	{
		GlobalArgs[typ] = args;
	}
	
	public static Hashtable Get(Type typ, bool reset = false, Hashtable def = null)
	{
		if (GlobalArgs.ContainsKey(typ))
		{
			Hashtable res = GlobalArgs[typ];
			if (reset)
				GlobalArgs.Remove(typ);
			return res;
		}
		return def;
	}
}
