/*
 * Builds HTTP requests for one endpoint under the server URL from a WwwCallSettings asset.
 * Generate assembles the URL and headers, and the JSON variants add a UTF-8 JSON body and JSON
 * headers before calling it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;

public class WwwCall : MonoBehaviour
{
	public WwwCallSettings settings;
	public string endpoint;
	public bool noLog;
	public bool addTimestamp = true;
	
	public WWWGenerator Generate(byte[] post = null, Dictionary<string, string> addheaders = null)
	{
		var headers = new Dictionary<string, string>();
		if (addheaders != null)
		{
			foreach (var x in addheaders)
			{
				headers.Add(x.Key, x.Value);
			}
		}

		// Only one leading slash is dropped, so the base URL needs its own trailing slash: "base/"
		// and "/api" give "base/api".
		string url = settings.GetServerUrl() + 
			 (endpoint.StartsWith("/") ? endpoint.Substring(1) : endpoint);
		if (addTimestamp)
		{
			// Appends with & when the URL already has a query, else with ?; the stamp is local
			// time to the second.
			if (url.IndexOf('?') > 0)
				url = url + "&";
			else
				url = url + "?";
			url = url + "ts=" + DateTime.Now.ToString("yyyyMMddHHmmss");
		}
		if (!noLog && Debug.isDebugBuild)
			Debug.Log("ServerCall " + url);

		// Settings can add headers here, after the URL is final.
		settings.PreCall(this, headers, url);
		
		
		return new WWWGenerator {url = url, headers = headers, data = post};
	}

	public WWW CreateWWW()
	{
		return this.Generate().CreateWWW();
	}

	public WWWGenerator GenerateJson(Dictionary<string, object> jsoncall)
	{
		var headers = new Dictionary<string, string>();
		headers["Accept"] = "application/json";
		headers["Content-Type"] = "application/json";

		string json = JsonConvert.SerializeObject(jsoncall);
		byte[] post = Encoding.UTF8.GetBytes(json);

		return this.Generate(post, headers);
	}
	
	public WWW CreateJsonWWW(Dictionary<string, object> jsoncall)
	{
		return this.GenerateJson(jsoncall).CreateWWW();
	}

}
