/*
 * Carries one game's messages over an SrServerConnection. Each message is sent as a header line
 * with the game id and a sequence number, the body, and an end marker. Incoming messages are
 * delivered only in sequence, and each one is acknowledged.
 */
namespace serverlib
{
	public class SrGameConnection
	{
		public SrServerConnection ServerConnection;
		
		int mNextSeq = 1;
		
		public SrGameConnection ()
		{
		}

		public string GameId { get; set; }

		public bool IsServer { get; set; }

		public string OtherPlayerName { get; set; }

		public SrGameMsgCallback OnRcvMsg { get; set; }
		
		public void SendGameMsg (string msg)
		{
			ServerConnection.SendMessage ("gamemsg " + GameId + " " + mNextSeq);
			ServerConnection.SendMessage (msg);
			ServerConnection.SendMessage ("//END//");
			mNextSeq++;
		}
		
		public void RcvGameMsg (int seq, string msg)
		{
			// A repeated or out-of-order sequence number is ignored, with no ack and no callback.
			// Sending and receiving advance the same counter.
			if (seq == mNextSeq) {
				mNextSeq++;
				ServerConnection.SendMessage ("ack " + GameId + " " + seq);
				OnRcvMsg (this, msg);
			}
		}
	}
}
