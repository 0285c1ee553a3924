using System.Collections.Generic;
using USocket.Messages;

namespace USocket.Protocols
{
    /// <summary>
    /// This keeps per-connection state between calls, because partial bytes from one CreateMessages
    /// call wait for the next. Each connection therefore gets its own instance from the factory,
    /// and Reset clears that state on disconnect.
    /// </summary>
    public interface IScsWireProtocol
    {
        /// <summary>
        /// This method converts a Message to a byte array to send to the client.
        /// </summary>
        /// <param name="message">Message to convert</param>
        /// <returns>Bytes of the message to send to the client</returns>
        byte[] GetBytes(IScsMessage message);

        /// <summary>
        /// This method builds Messages from a byte array received from the client.
        /// It may return more than one Message if more than one Message is coming in the same packet.
        /// It also stores incomplete bytes in an internal buffer to combine it with the next packet and build the Message.
        /// </summary>
        /// <param name="receivedBytes">Bytes received from the client</param>
        /// <returns>List of built Messages</returns>
        IEnumerable<IScsMessage> CreateMessages(byte[] receivedBytes);

        /// <summary>
        /// This method is called when a wire is disconnected, and used to reset protocol for next uses.
        /// </summary>
        void Reset();
    }
}
