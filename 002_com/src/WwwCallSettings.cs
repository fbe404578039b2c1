/*
 * Asset holding production and dev server URLs, with the dev one used in debug builds when it is
 * set, plus an empty PreCall hook.
 */
using UnityEngine;
using System.Collections.Generic;

[UnityEngine.CreateAssetMenu]
public class WwwCallSettings : ScriptableObject
{
	public string ServerUrl;
	public string DevServerUrl;
	
	public virtual string GetServerUrl()
	{
		if (Debug.isDebugBuild && !string.IsNullOrEmpty(DevServerUrl))
			return DevServerUrl;
		return ServerUrl;
	}

	public virtual void PreCall(WwwCall call, Dictionary<string, string> headers, string url)
	{
	}

}
