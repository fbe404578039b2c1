using UnityEngine;
using System;

public class PubservMessage
{
	public PubservMessage ()
	{
	}
	
	public int GameId { get; set; }

	public int GameTurn { get; set; }

	public string Msg { get; set; }

	/// <summary>
	/// Returns the trimmed text before the first separator and drops it, with the separator, from s;
	/// returns null and leaves s unchanged when the separator is absent.
	/// </summary>
	static public string NextToken (ref string s, char separator)
	{
		int i = s.IndexOf (separator);
		if (i < 0) {
			return null;		
		}
		string result = s.Substring (0, i).Trim ();
		s = s.Substring (i + 1);
		return result;
	}
	
	/// <summary>
	/// Reads "key:value" pairs such as "g:12 t:3 msg:hello there". Everything after msg: is the
	/// message, spaces included. GameId and GameTurn stay -1 when they are absent.
	/// </summary>
	static public PubservMessage Parse (string s)
	{
		PubservMessage result = new PubservMessage (){
			GameId = -1,
			GameTurn = -1,
		};
		for(;;) {
			// An unknown key is skipped, and scanning continues from the text after its colon.
			var tok = NextToken (ref s, ':');
			if (tok == "g") {
				// If the value is the last token, with no space after it, the rest of s is the value.
				result.GameId = int.Parse (NextToken(ref s, ' ') ?? s);
			}
			else if (tok == "t") {
				result.GameTurn = int.Parse (	NextToken(ref s, ' ') ?? s);
			}
			else if (tok == "msg") {
				result.Msg = s.Trim();
				break;
			}
			else if (tok == null) {
				break;
			}
		}

		return result;
	}

	public override string ToString ()
	{
		return string.Format ("[PubservMessage: GameId={0}, GameTurn={1}, Msg={2}]", GameId, GameTurn, Msg);
	}
}
