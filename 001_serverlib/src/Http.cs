/*
 * Completion callbacks for HTTP requests: one receives a text argument, one takes nothing.
 */
using UnityEngine;

using SimpleJSON;


public delegate void onHttpRequestComplete( string text );
public delegate void WwwPlusCompleteDelegate();
