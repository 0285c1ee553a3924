/*
 * Holds a message's command ID and a growing byte buffer. Senders append values in order with Add,
 * and readers pull them back in the same order through a cursor that only moves forward. Received
 * messages start with their payload already copied in. Reading past the end throws from the span
 * operations.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

namespace USocket.Messages
{
    /// <summary>
    /// 网络消息: 命令号 + 按顺序写入/读出的数据.
    /// 数值按本机字节序(小端)存放, 与 ClientTool.BytesToStruct 相同; 字符串为 ushort 字节数 + UTF8.
    /// </summary>
    public class UMessage : IScsMessage
    {
        public uint MsgID { get; set; }

        //整条消息的字节数(含消息头), 由协议收发时填写
        public uint MsgLength { get; set; }

        private List<byte> listData = new List<byte>();
        /// <summary>
        /// Read cursor into listData. Only reads advance it, and Add never resets it.
        /// </summary>
        private int nReadPos = 0;

        public UMessage(uint cmd)
        {
            MsgID = cmd;
        }

        //收到的消息
        internal UMessage(uint cmd, byte[] data)
        {
            MsgID = cmd;
            listData.AddRange(data);
        }

        internal byte[] GetData()
        {
            return listData.ToArray();
        }

        public uint GetMsgType()
        {
            return MsgID;
        }

        //写入数值: byte ushort int uint float Guid ...
        public void Add<T>(T value) where T : unmanaged
        {
            // Copies the value's raw bytes. For example, Add((ushort)5) appends 05 00 on a
            // little-endian machine, and a Guid appends its 16 in-memory bytes.
            listData.AddRange(MemoryMarshal.AsBytes(new ReadOnlySpan<T>(ref value)));
        }

        public void Add(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            // The prefix is the UTF-8 byte count, not the char count, so Add("ab") appends 02 00
            // 61 62. A string must encode to at most 65535 bytes for the prefix to hold its
            // length.
            Add((ushort)bytes.Length);
            listData.AddRange(bytes);
        }

        public byte ReadByte()
        {
            return Read<byte>();
        }

        //服务器的 char 占一个字节
        public char ReadChar()
        {
            // Values 0 to 255 map straight to chars with those code points.
            return (char)Read<byte>();
        }

        public short ReadShort()
        {
            return Read<short>();
        }

        public ushort ReaduShort()
        {
            return Read<ushort>();
        }

        public int ReadInt()
        {
            return Read<int>();
        }

        public uint ReadUInt()
        {
            return Read<uint>();
        }

        public float ReadSingle()
        {
            return Read<float>();
        }

        public Guid ReadGuid()
        {
            return Read<Guid>();
        }

        public string ReadString()
        {
            int nLen = ReaduShort();
            // Decodes the next nLen bytes, so an empty string is just a zero prefix.
            string str = Encoding.UTF8.GetString(CollectionsMarshal.AsSpan(listData).Slice(nReadPos, nLen));
            nReadPos += nLen;
            return str;
        }

        public byte[] ReadBytes(int nCount)
        {
            byte[] bytes = listData.GetRange(nReadPos, nCount).ToArray();
            nReadPos += nCount;
            return bytes;
        }

        private T Read<T>() where T : unmanaged
        {
            T value = MemoryMarshal.Read<T>(CollectionsMarshal.AsSpan(listData).Slice(nReadPos));
            // Advances by the type's size, for example 4 for int and 16 for Guid.
            nReadPos += Unsafe.SizeOf<T>();
            return value;
        }
    }
}
