/*
 * Holds one client TCP connection. SocketConnection connects and starts a background reader that
 * cuts the stream into messages and queues them. Send writes framed messages on the caller's
 * thread, and CopyMessage drains the queue under the same lock the reader uses. bConnected is
 * shared by both threads and turns false on a failed send, on close, or when the current
 * connection's reader stops.
 */
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using USocket.Messages;
using USocket.Protocols;

namespace USocket.Net
{
    /// <summary>
    /// 与服务器的 TCP 连接: 后台线程接收消息放进队列, NetManager 每帧用 CopyMessage 取走处理.
    /// </summary>
    public class UnitySocket
    {
        private Socket socket;
        private IScsWireProtocol protocol;
        private Queue<IScsMessage> msgQueue = new Queue<IScsMessage>();
        /// <summary>
        /// Volatile because the reader thread clears it while other threads read it.
        /// </summary>
        private volatile bool bConnected = false;

        public bool SocketConnection(string ip, int port)
        {
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                socket.Connect(ip, port);
            }
            catch (SocketException)
            {
                socket.Close();
                return false;
            }
            bConnected = true;
            // The reader gets this connection's socket and protocol as arguments, so a later
            // SocketConnection that replaces the fields does not switch an older thread over to
            // the new ones.
            Socket sock = socket;
            IScsWireProtocol wire = protocol = new UMessageWireProtocol();
            Thread thread = new Thread(() => ReceiveLoop(sock, wire));
            thread.IsBackground = true;
            thread.Start();
            return true;
        }

        public void Send(UMessage msg)
        {
            if (!bConnected)
                return;
            try
            {
                socket.Send(protocol.GetBytes(msg));
            }
            catch (SocketException)
            {
                bConnected = false;
            }
        }

        //取走收到的全部消息
        public Queue<IScsMessage> CopyMessage()
        {
            lock (msgQueue)
            {
                // Copying and clearing inside one lock hands each message over once, even while
                // the reader is enqueuing.
                Queue<IScsMessage> queue = new Queue<IScsMessage>(msgQueue);
                msgQueue.Clear();
                return queue;
            }
        }

        public bool Connected()
        {
            return bConnected;
        }

        public void close()
        {
            bConnected = false;
            if (socket != null)
            {
                socket.Close();
            }
        }

        //后台线程: 接收一个连接的消息直到断开
        private void ReceiveLoop(Socket sock, IScsWireProtocol wire)
        {
            byte[] buffer = new byte[8192];
            while (true)
            {
                int nCount;
                try
                {
                    nCount = sock.Receive(buffer);
                }
                catch (System.Exception e) when (e is SocketException || e is System.ObjectDisposedException)
                {
                    break;
                }
                if (nCount <= 0)
                    break;
                // Slicing copies just the bytes read, because the buffer is reused by the next
                // Receive.
                foreach (IScsMessage msg in wire.CreateMessages(buffer[..nCount]))
                {
                    lock (msgQueue)
                    {
                        msgQueue.Enqueue(msg);
                    }
                }
            }
            wire.Reset();
            // Only the reader of the current socket marks the connection down, so a thread left
            // over from an earlier connection cannot clear a newer connection's flag.
            if (sock == socket)
            {
                bConnected = false;
            }
        }
    }
}
