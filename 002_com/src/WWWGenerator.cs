/*
 * Holds a request's URL, headers and body until a WWW is made from them.
 */
using UnityEngine;
using System.Collections.Generic;

public class WWWGenerator
{
	public string url;
	public Dictionary<string, string> headers;
	public byte[] data;

	public WWW CreateWWW()
	{
		return new WWW(url, data, headers);
	}
}
