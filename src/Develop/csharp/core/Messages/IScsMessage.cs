/*
 * Defines the minimal message contract: settable unsigned message ID and length.
 */
namespace USocket.Messages
{
    public interface IScsMessage
    {
        uint MsgID { get; set; }

        uint MsgLength { get; set; }
    }

}
