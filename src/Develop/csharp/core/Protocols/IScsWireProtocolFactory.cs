namespace USocket.Protocols
{
    
    /// <summary>
    /// This interface is used to create IScsWireProtocols for each connection for server.
    /// </summary>
    public interface IScsWireProtocolFactory
    {
        /// <summary>
        /// Creates a new IScsWireProtocol implementation.
        /// </summary>
        /// <returns>New IScsWireProtocol implementation object</returns>
        IScsWireProtocol CreateWireProtocol();
    }
}
