/*
 * Turns UMessage objects into length-prefixed byte frames and back, for a TCP stream that can
 * split or merge frames. GetBytes builds one frame per message. CreateMessages adds each received
 * chunk to a buffer kept between calls and cuts out every complete frame, leaving any partial
 * frame for a later call. Reset drops that buffer when a connection ends.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using USocket.Messages;

namespace USocket.Protocols
{
    /// <summary>
    /// UMessage 的收发格式: [uint 整条长度(含头)][uint 命令号][数据], 本机字节序(小端).
    /// </summary>
    public class UMessageWireProtocol : IScsWireProtocol
    {
        private const int HEAD_SIZE = 8;

        //还没有凑成整条消息的字节
        private List<byte> listReceived = new List<byte>();

        public byte[] GetBytes(IScsMessage message)
        {
            byte[] data = ((UMessage)message).GetData();
            // The framed size is also written onto the message, so the caller sees it too: 5 data
            // bytes give 13.
            message.MsgLength = (uint)(HEAD_SIZE + data.Length);
            byte[] bytes = new byte[message.MsgLength];
            BitConverter.TryWriteBytes(bytes.AsSpan(0), message.MsgLength);
            BitConverter.TryWriteBytes(bytes.AsSpan(4), message.MsgID);
            data.CopyTo(bytes, HEAD_SIZE);
            return bytes;
        }

        public IEnumerable<IScsMessage> CreateMessages(byte[] receivedBytes)
        {
            listReceived.AddRange(receivedBytes);
            List<IScsMessage> messages = new List<IScsMessage>();
            while (listReceived.Count >= HEAD_SIZE)
            {
                // The span is taken again on each pass because RemoveRange below shifts the list,
                // and a span taken before that would no longer match it.
                ReadOnlySpan<byte> span = CollectionsMarshal.AsSpan(listReceived);
                // The length counts the 8-byte header too, so a frame carrying 10 data bytes reads
                // 18 here.
                int nLength = (int)BitConverter.ToUInt32(span);
                // An incomplete frame stays buffered until later chunks complete it.
                if (listReceived.Count < nLength)
                    break;
                UMessage msg = new UMessage(BitConverter.ToUInt32(span.Slice(4)), span.Slice(HEAD_SIZE, nLength - HEAD_SIZE).ToArray());
                msg.MsgLength = (uint)nLength;
                messages.Add(msg);
                // Dropping the consumed frame leaves the next frame's header at index 0 for the
                // next pass.
                listReceived.RemoveRange(0, nLength);
            }
            return messages;
        }

        public void Reset()
        {
            listReceived.Clear();
        }
    }
}
