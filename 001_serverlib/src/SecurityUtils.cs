using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Keeps the synced progress unreadable at rest: AES with a key made up here (not the game's own),
/// a fresh IV before each text, Base64 outside. The same key on every device lets the server copy be
/// read anywhere.
/// </summary>
public static class SecurityUtils
{
	static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("synced-progress"));

	public static string Encrypt(string plain)
	{
		using (var aes = Aes.Create())
		{
			aes.Key = Key;
			aes.GenerateIV();
			byte[] data = aes.EncryptCbc(Encoding.UTF8.GetBytes(plain), aes.IV);
			var all = new byte[aes.IV.Length + data.Length];
			aes.IV.CopyTo(all, 0);
			data.CopyTo(all, aes.IV.Length);
			return Convert.ToBase64String(all);
		}
	}

	public static string Decrypt(string cipher)
	{
		byte[] all = Convert.FromBase64String(cipher);
		using (var aes = Aes.Create())
		{
			aes.Key = Key;
			byte[] iv = new byte[aes.BlockSize / 8];
			Array.Copy(all, iv, iv.Length);
			byte[] data = aes.DecryptCbc(new ReadOnlySpan<byte>(all, iv.Length, all.Length - iv.Length), iv);
			return Encoding.UTF8.GetString(data);
		}
	}
}
