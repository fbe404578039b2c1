/*
 * Sends a named custom analytics event. Its properties come from key/value argument pairs plus the
 * player's login state. In debug builds or the editor it also logs the event and any exception,
 * and otherwise it swallows exceptions.
 */
using System;
using UnityEngine;
using UnityEngine.Analytics;
using System.Linq;
using System.Collections.Generic;

public class SrAnalytics
{
	public SrAnalytics ()
	{		
	}
	
	public static void Track (string eventname,params object[] args)
	{
		try {
			Dictionary <string, object> props = new Dictionary<string, object>();
			// Arguments are read as pairs, and an odd trailing one is ignored: 5 arguments give 2
			// properties. A repeated key, RegisteredUser included, makes Add throw, so the event
			// is not sent.
			for(int i = 0; i < args.Length/2; i++) {
				props.Add(args[i*2].ToString(), args[i*2+1]);
			}
			props.Add("RegisteredUser", OnlineInfoManager.Instance.IsLoggedIn);
			Analytics.CustomEvent(eventname, props );
			if(Debug.isDebugBuild || Application.isEditor) {
				var desc = string.Join(" ", props.Keys.Select(x => x + "=" + props[x].ToString()).ToArray());
				Debug.LogFormat("Track: {0}: {1}", eventname, desc);				
			}
		}
		catch(Exception e) {
			if(Debug.isDebugBuild || Application.isEditor) {
				Debug.LogException(e);
			}
		}
	}
}
