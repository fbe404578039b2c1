/*
 * Wraps a WWW form post with retries and an optional timeout, driven by polling. The constructor
 * starts the request. PeriodicUpdate moves it through a small state machine and is called once a
 * second by RunCoroutine or by the caller. Success marks the request done. An error or timeout
 * goes through Fail, which either ends it with an error or schedules a new request.
 */
using UnityEngine;
using System.Collections;
using System;

public class WwwPlus {
	WWW mWww;
	string mUrl;
	WWWForm mForm;
	float mNextRetry = -1;
	public int retryCount;
	public int failureCount;
	/// <summary>
	/// A value of zero or less disables the timeout check in PeriodicUpdate.
	/// </summary>
	float TimeoutSecs = -1;
	float mTimeoutTime;
	
	bool mDone;
	string mError;
	
	public WwwPlusCompleteDelegate OnCompleteDelegate;
	
	public WwwPlus (string url, WWWForm form)
	{
		mUrl = url;
		mForm = form;
		StartDownload();
		mDone = false;
		mError = null;
	}
	
	void StartDownload ()
	{
		if(Debug.isDebugBuild)
		{
			Debug.Log(String.Format("WwwPlus: {0} failure:{1} data:{2}", mUrl, failureCount, mForm.data));
		}
		mTimeoutTime = TimeoutSecs > 0 ? Time.time + TimeoutSecs : -1;
		mWww = new WWW (mUrl, mForm);
	}
	
	public IEnumerator RunCoroutine ()
	{
		while (!isDone) {
			PeriodicUpdate ();
			yield return new WaitForSeconds (1);
		}
	}
	
	void Fail (string error)
	{
		mWww = null;
		failureCount ++;
		if (retryCount == 0) {
			mNextRetry = -1;
			mDone = true;
			mError = error;
		} else {
			// Retry delays by failure count: 1 gives 1 s, 2 gives 4 s, 3 gives 9 s, and 4 or more
			// gives 10 s.
			mNextRetry = Time.time + Mathf.Min(10, failureCount * failureCount * 1);
			// A negative retryCount retries without limit, and a positive one counts down. When it
			// reaches 0, the next failure is final and sets the error.
			retryCount = retryCount < 0 ? retryCount : retryCount - 1;
			Debug.Log (string.Format ("Failed {0} next={1} failureCount={2} retryCount={3}", mUrl, mNextRetry - Time.time, failureCount, retryCount));
		}
	}
	
	public void PeriodicUpdate ()
	{
		if (mDone) {
			return;
		}
		if ((mWww != null) && mWww.isDone && mWww.error == null) {
			mDone = true;
			mWww = null; //forget about it.
		} else if ((mWww == null) && (Time.time >= mNextRetry)) {
			StartDownload ();
		} else if ((mWww != null) && mWww.isDone && mWww.error != null) {
			Fail (mWww.error);
		} else if (mTimeoutTime > 0 && mWww != null && !mWww.isDone && (Time.time > mTimeoutTime)) {
			Fail ("Request Timeout");
		}
	}
	
	public bool isDone {
		get {
			return mDone;
		}
	}
	
	public bool isError {
		get {
			return mError != null;
		}
	}
}
