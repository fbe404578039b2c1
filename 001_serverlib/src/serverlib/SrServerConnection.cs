/*
 * Maintains an asynchronous, line-based TCP connection to the match server. Login or Reconnect
 * begins a connect; on success it sends a login line and starts a chain of reads. Received bytes
 * are gathered, split at newlines, and passed to HandleRcv, which calls the login, matchmake and
 * game callbacks. A gamemsg header switches to collecting body lines until the end marker, then
 * hands the body to the current game. Callbacks run on the threads that complete the socket
 * operations.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.IO;

namespace serverlib
{
	public class SrServerConnection
	{
		// The server's address can be set from the environment; the default is the game's own.
		static readonly string SERVER_ADDRESS = Environment.GetEnvironmentVariable("GAME_MATCH_SERVER") ?? "app.gameserver.example";
		/// <summary>
		/// Port from the environment, 7071 by default; a non-numeric value makes int.Parse throw
		/// during type initialization.
		/// </summary>
		static readonly int SERVER_PORT = int.Parse(Environment.GetEnvironmentVariable("GAME_MATCH_PORT") ?? "7071");
		
		TcpClient mClient;
		NetworkStream mStream;
		string mLoginName;
		SrCallback mConnectSuccessCallback;
		SrCallback mConnectFailureCallback;
		
		SrMatchmakeCallback mMatchmakeCallback;
		
		/// <summary>
		/// Bytes received but not yet ended by a newline, kept across reads.
		/// </summary>
		MemoryStream mRcvBuffer = new MemoryStream();
		
		/// <summary>
		/// True between a gamemsg header and its //END// line; while set, every line is body text.
		/// </summary>
		bool mRcvGameMsgMode;
		int mGameMsgSeq;
		MemoryStream mGameMsgBuffer;
		
		public SrServerConnection ()
		{
		}
		
		public SrGameConnection Game { get; set; }

		public SrCallback DisconnectCallback { get; set; }

		public void Login (string username, SrCallback success, SrCallback failure)
		{
			mConnectSuccessCallback = success;
			mConnectFailureCallback = failure;
			mLoginName = username;
			mClient = new TcpClient (System.Net.Sockets.AddressFamily.InterNetwork);
			mClient.BeginConnect (SERVER_ADDRESS, SERVER_PORT, TcpClient_Connected, mClient);
		}

		public void Reconnect ()
		{
			// Reuses the name and failure callback from Login. When the server accepts the login,
			// a game in progress is resumed with a reconnect line.
			mConnectSuccessCallback = Reconnect_Callback;
			mClient = new TcpClient (System.Net.Sockets.AddressFamily.InterNetwork);
			mClient.BeginConnect (SERVER_ADDRESS, SERVER_PORT, TcpClient_Connected, mClient);
		}

		public void Disconnect ()
		{
			// Cleared first, so the read that ends after the close does not invoke it.
			DisconnectCallback = null;
			mStream.Close ();
			mClient.Close ();
		}

		void Reconnect_Callback ()
		{
			if (Game.GameId != null) {
				SendMessage ("reconnect " + Game.GameId);
			}			
		}
		
		public void Matchmake (SrMatchmakeCallback cb)
		{
			mMatchmakeCallback = cb;
			SendMessage ("matchmake");
		}
		
		public void SendMessage (string msg)
		{
			// Each call sends one newline-ended line; a message with embedded newlines arrives as
			// several lines, which is how game bodies travel.
			var buffer = Encoding.UTF8.GetBytes (msg + "\n");
			mStream.BeginWrite (buffer, 0, buffer.Length, ar => {
				mStream.EndWrite (ar);
				mStream.Flush ();
				ServerDebug.Log ("Written " + msg);
			}, null);		
		}
		
		private void OnDisconnect ()
		{
			ServerDebug.Log ("Disconnected");
			if (DisconnectCallback != null) {
				DisconnectCallback ();
			}
		}
		static void CopyStream (Stream input, Stream output)
		{
			byte[] buffer = new byte[32768];
			int read;
			while ((read = input.Read(buffer, 0, buffer.Length)) > 0) {
				output.Write (buffer, 0, read);
			}
		}
		
		void HandleRcv (string rcv)
		{
			ServerDebug.Log ("Rcv:{0}({1}).", rcv, rcv.Length);
			if (mRcvGameMsgMode) {
				if (rcv == "//END//") {
					// Rewound so the reader starts at the first body byte.
					mGameMsgBuffer.Position=0;
					var reader = new StreamReader (mGameMsgBuffer);
					var msg = reader.ReadToEnd();
					Game.RcvGameMsg (mGameMsgSeq, msg);
					mRcvGameMsgMode = false;
				} else {
					// Body lines are appended with a newline between them, as they were sent.
					var bytes = Encoding.UTF8.GetBytes (mGameMsgBuffer.Length > 0 ? "\n" + rcv : rcv);
					 mGameMsgBuffer.Write(bytes, 0, bytes.Length);
				}
				return;
			}
			
			var parts = rcv.Split(' ');
			if (parts.Length == 0) {
				ServerDebug.Log ("unable to parse " + rcv);
				return;
			}
			var cmd = parts [0];
			ServerDebug.Log ("Rcv cmd={0}({1}).", cmd, cmd.Length);
			switch (cmd) {
			case "login":
				// A second word of OK means success and any other word means failure. A missing
				// second word throws, which the read loop treats as a disconnect.
				if (parts [1] == "OK") {
					ServerDebug.Log ("logged in");
					mConnectSuccessCallback ();
				} else {
					ServerDebug.Log ("Login failure");
					mConnectFailureCallback ();
				}
				break;
			case "game":
				// Example: "game server 42 P2" gives IsServer true, GameId "42" and
				// OtherPlayerName "P2".
				Game = new SrGameConnection () {
					ServerConnection = this,
					GameId = parts [2],
					IsServer = parts [1] == "server",
					OtherPlayerName = parts [3]
				};
				mMatchmakeCallback (Game);
				break;
			case "gamemsg":
				string gameId = parts [1];
				// Header form is "gamemsg <gameId> <seq>". A non-numeric seq throws, which the
				// read loop treats as a disconnect.
				mGameMsgSeq = int.Parse (parts [2]);
				if (Game.GameId != gameId) {
					ServerDebug.Log ("Invalid gameid");
					return;
				}
				mGameMsgBuffer = new MemoryStream();
				mRcvGameMsgMode = true;
				break;
			default:
				ServerDebug.Log ("Unable to parse cmd " + cmd + ".");
				break;
			}
		}
		
		void MainLoop ()
		{
			var buffer = new byte[1024];
			// Issues one read; MainLoop_Read calls MainLoop again, so at most one read is
			// outstanding.
			mStream.BeginRead (buffer, 0, buffer.Length, MainLoop_Read, buffer);
		}
		
		void MainLoop_Read (IAsyncResult ar)
		{
			// A connection that is lost or closed ends the read as a disconnect.
			int read;
			try { read = mStream.EndRead (ar); } catch (Exception) { read = 0; }
			if (read <= 0) {
				OnDisconnect ();
				return;
			}
			var buffer = ar.AsyncState as byte[];
			// New bytes go after any leftover partial line, then scanning restarts from the start.
			mRcvBuffer.Seek (0, SeekOrigin.End);
			mRcvBuffer.Write (buffer, 0, read);
			mRcvBuffer.Seek (0, SeekOrigin.Begin);
			
			for (;;) {
				var ch = mRcvBuffer.ReadByte ();
				
				if (ch == '\n') {
					// Position is just past the newline. With "ab\ncd", Position is 3 at the
					// newline and the line is the 2 bytes "ab".
					var singleline = new byte[mRcvBuffer.Position - 1];
					
					Array.Copy (mRcvBuffer.GetBuffer (), singleline, singleline.Length);
					ServerDebug.Log ("Read {0}", singleline.Length);
					var line = Encoding.UTF8.GetString (singleline);
					try {
						HandleRcv (line);
					} catch (Exception e) {
						ServerDebug.Log ("Receive error {0}", e);
						OnDisconnect ();
						return;
					}
					var newStream = new MemoryStream ();
					// Copies from just after the newline, so "cd" becomes the new buffer and waits
					// for more bytes.
					CopyStream (mRcvBuffer, newStream);
					mRcvBuffer = newStream;
					mRcvBuffer.Seek (0, SeekOrigin.Begin);
				} else if (ch == -1)
					break;
			}
			
			// The next read starts only after every complete line has been handled.
			MainLoop ();
		}
		
		void TcpClient_Connected (IAsyncResult ar)
		{
			// A connect that fails (EndConnect throws, e.g. when refused) leaves the client
			// unconnected and reaches the failure callback.
			try { mClient.EndConnect (ar); } catch (Exception) { }
			if (mClient.Connected) {
				ServerDebug.Log ("Connected");
				mStream = mClient.GetStream ();
				// Login is sent on every connect, including Reconnect, before any other line.
				SendMessage ("login " + mLoginName);
				MainLoop ();
			} else {
				ServerDebug.Log ("Error connecting");
				mConnectFailureCallback ();
			}
		}
	}
}
