// Stand-in for Steamworks.NET (Steamworks), the Steam sign-in service: a plain stand-in that gives
// this machine's user an id and a fresh session ticket; it signs nobody in.
using System;

namespace Steamworks
{
    public enum EResult { k_EResultOK = 1, k_EResultFail = 2 }

    public struct CSteamID
    {
        public ulong m_SteamID;
        public CSteamID(ulong id) { m_SteamID = id; }
        public override string ToString() => m_SteamID.ToString();
    }

    public struct HAuthTicket
    {
        public uint m_HAuthTicket;
    }

    public struct GetAuthSessionTicketResponse_t
    {
        public EResult m_eResult;
    }

    public class Callback<T> { }

    public static class SteamUser
    {
        static uint nextTicket = 1;

        // The same from run to run (string.GetHashCode is not).
        public static CSteamID GetSteamID() => new CSteamID(76561197960265728UL + BitConverter.ToUInt32(
            System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.UserName))) % 100000000UL);

        public static HAuthTicket GetAuthSessionTicket(byte[] ticket, int maxSize, out uint size)
        {
            var rnd = new Random();
            size = (uint)Math.Min(maxSize, 240);
            var bytes = new byte[size];
            rnd.NextBytes(bytes);
            Array.Copy(bytes, ticket, size);
            return new HAuthTicket { m_HAuthTicket = nextTicket++ };
        }
    }
}
