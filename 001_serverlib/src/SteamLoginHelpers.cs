using System.Text;

public static class SteamLoginHelpers {

	/// <summary>
	/// The first size bytes of the ticket as lowercase hex, two digits a byte.
	/// </summary>
	public static string ConvertTicketToHex(byte[] ticket, int size) {
		StringBuilder sb = new StringBuilder(size * 2);
		for (int i = 0; i < size; i++) {
			sb.Append(ticket[i].ToString("x2"));
		}
		return sb.ToString();
	}
}
