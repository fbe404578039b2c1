/*
 * Keeps a background thread connected over TCP to a notification server and queues the messages it
 * pushes. On connect the thread sends the email as one line, then reads newline-ended lines; every
 * line except the ping line is parsed into a PubservMessage and appended to a list under
 * lock(this). ReadNext takes messages from that list in arrival order, so another thread can poll
 * it. Disconnect sets the stop flag and closes the socket; any other failure or a server close
 * starts a new connection.
 */
using UnityEngine;
using System.Net.Sockets;
using System.Threading;
using System.Collections.Generic;
using System.IO;
using System;

public class PubservClient
{
	string mEmail;
	TcpClient mClient;
	/// <summary>
	/// Volatile because Disconnect sets it on a caller thread while MainLoop reads it on the
	/// background thread.
	/// </summary>
	volatile bool mDisconnect;
	Thread mThread;

	List<PubservMessage> mMessageList = new List<PubservMessage>();

	public PubservClient (string email)
	{
		mEmail = email;
	}
	
	public string Email {
		get {
			return mEmail;
		}
	}
	
	public void Connect()
	{
		mThread = new Thread(MainLoop);
		mThread.IsBackground=true;
		mThread.Start();
	}

	public void Disconnect()
	{
		Debug.Log("PubservClient Disconnect()");
		mDisconnect = true;
		if(mClient!=null)
		{
			mClient.Close();
			mClient = null;
		}
	}

	public bool Connected {
		get {
			try {
				return mClient!=null && mClient.Connected;
			}
			catch {
				return false;
			}
		}
	}

	public PubservMessage ReadNext ()
	{
		lock (this) {
			if (mMessageList.Count == 0) {
				return null;
			}
			else {
				PubservMessage result = mMessageList [0];
				mMessageList.RemoveAt (0);
				return result;			
			}
		}
	}
	
	/// <summary>
	/// Failures since the last successful connect; it sets the backoff delay and is reset to 0 on
	/// connect.
	/// </summary>
	int mConnectAttempt=0;
	
	void HandleLine(string line)
	{
		Debug.Log("PubServRCV:"+line+".");
		if(line == "***PING***")
		{
			return;
		}
		try
		{
			// Text up to the first space is dropped: "x g:5 msg:hi" parses "g:5 msg:hi". With no
			// space, IndexOf gives -1, so the whole line is parsed. A line that fails to parse is
			// logged and dropped.
			var msg = PubservMessage.Parse(line.Substring(line.IndexOf(' ')+1).Trim());
			lock(this)
			{
				mMessageList.Add(msg);
			}
		}
		catch(Exception e) {
			Debug.LogError("Error parsing " + line + " " + e);
			return;
		}
	}

	void log(string s)
	{
		Debug.Log(s);
	}
	
	void MainLoop()
	{
		while(!mDisconnect) {
			try{
				log("Connecting to pubserv as "+mEmail + ".");
				mClient = new TcpClient();
				// With no line, pings included, for 90 seconds the read throws and the catch below
				// retries.
				mClient.ReceiveTimeout = 90*1000;
				mClient.Connect(OnlineInfoManager.HOST, OnlineInfoManager.PUBSERV_PORT);
				var stream = mClient.GetStream();
				var writer = new StreamWriter(stream);
				writer.WriteLine(mEmail);
				writer.Flush();
				var reader = new StreamReader(stream);
				mConnectAttempt=0;
				log("Connected to pubserv as "+mEmail+".");
				while(true)
				{
					var line = reader.ReadLine();
					if(line == null)
					{
						break;
					}
					HandleLine(line);
				}
				// A clean close by the server reconnects at once, with no backoff, unless Disconnect was
				// called.
				continue;
			}
			catch(Exception e)
			{
				log ("PubservClient Disconnect " + e);
				// Only a Disconnect request, here or after the backoff, stops the loop; any other failure
				// retries.
				if (mDisconnect) {
					break;
				}
				mConnectAttempt ++;
				// Example: attempt 1 waits 1 s, attempt 2 waits 4 s, attempt 3 waits 9 s, and
				// attempt 4 onward is capped at 10 s.
				int sleeptime = Math.Min (mConnectAttempt * mConnectAttempt * 1000, 10000);
				Thread.Sleep (sleeptime);
			}
			finally
			{
				try {
					// Runs after the continue as well, so each socket is closed before the next
					// attempt. The empty catch also covers mClient already set to null by
					// Disconnect.
					mClient.Close();
				}
				catch {
				}
			}
		}
	}
}
