/// <summary>
/// Declares a network completion callback and an interface that sends XML and disconnects.
/// </summary>
public delegate string NetworkCompletionHandler( PerformNetworkScript script, string txt );


public interface INetworkInterface {
    void Send( string xml );
    void Disconnect();
}
