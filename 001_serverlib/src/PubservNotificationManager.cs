/*
 * Adapts PubservClient to INotificationManager. Login keeps one client for the current player
 * name: it keeps the client if the name is unchanged and otherwise replaces it. Logout and
 * Shutdown stop the client and drop it. NextMessage polls the client's queue and returns null when
 * no client exists.
 */
using UnityEngine;

class PubservNotificationManager : INotificationManager
{
	PubservClient mPubserv;
	
	public PubservNotificationManager ()
	{
	}
	
	public bool IsConnected {
		get {
			return mPubserv != null && mPubserv.Connected;
		}
	}
	
	public void Login ()
	{
		var email = OnlineInfoManager.Instance.PlayerName;
		if (string.IsNullOrEmpty (email)) {
			return;
		}
		if (mPubserv != null && mPubserv.Email == email) {
			return;
		}
		if (mPubserv != null && mPubserv.Email != email) {
			mPubserv.Disconnect ();
		}
		mPubserv = new PubservClient (email);
		mPubserv.Connect ();
	}
	
	public void Logout ()
	{
		if (mPubserv != null) {
			mPubserv.Disconnect ();
			mPubserv = null;
		}
	}
	
	public PubservMessage NextMessage ()
	{
		if (mPubserv == null) {
			return null;
		}
		return mPubserv.ReadNext ();
	}
	
	public void Shutdown ()
	{
		if (mPubserv != null) {
			mPubserv.Disconnect ();
			mPubserv = null;
		}
	}
	
	public void Startup ()
	{
	}
}
