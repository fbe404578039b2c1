// Supplies what WebSocketSharp-netstandard 1.0.1 keeps internal and the code calls: a public Opcode
// (the RFC 6455 frame types) and MessageEventArgs.Type.
namespace WebSocketSharp
{
    public enum Opcode : byte { Cont = 0x0, Text = 0x1, Binary = 0x2, Close = 0x8, Ping = 0x9, Pong = 0xa }

    public static class MessageEventArgsType
    {
        extension(MessageEventArgs e)
        {
            public Opcode Type => e.IsText ? Opcode.Text : e.IsBinary ? Opcode.Binary : Opcode.Ping;
        }
    }
}
