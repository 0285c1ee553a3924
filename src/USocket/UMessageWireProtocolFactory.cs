/*
 * Gives each caller a new UMessageWireProtocol, so every connection has its own receive buffer.
 */
namespace USocket.Protocols
{
    public class UMessageWireProtocolFactory : IScsWireProtocolFactory
    {
        public IScsWireProtocol CreateWireProtocol()
        {
            return new UMessageWireProtocol();
        }
    }
}
