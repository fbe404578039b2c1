/*
 * Wraps a WWW request in a coroutine that checks it every 0.1 seconds and gives up after timeout
 * seconds. Afterwards error holds "timeout", the request's own error, or stays null on success.
 */
using System.Collections;
using UnityEngine;

public class HTTPSenderWithTimeout
{
    public float timeout;
    public WWW www;
    public string error;

    public HTTPSenderWithTimeout(WWW wwwObj, float sendingTimeout = 5f)
    {
        www = wwwObj;
        timeout = sendingTimeout;
    }

    public IEnumerator Send()
    {
        // The deadline uses real time, so Time.timeScale does not stretch it.
        var endTime = Time.realtimeSinceStartup + timeout;
        while (true)
        {
            if (www.isDone)
            {
                break;
            }
            if (Time.realtimeSinceStartup > endTime)
            {
                error = "timeout";
                yield break;
            }
            yield return new WaitForSeconds(0.1f);
        }
        if (www.error != null)
        {
            error = www.error;
            yield break;
        }
    }

}
