// Stand-in for the game's login/game server: answers each client message from a replies file, and serves the files
// that the game fetches over HTTP (the login notice) from a folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using USocket.Cmd;
using USocket.Messages;
using USocket.Protocols;

namespace CalriVex.Server
{
    // One message to send back: its command and its bytes on the wire (built for each request when its values
    // take the request's fields, $N, or the connection's kept values, %name)
    class Reply
    {
        public Command cmd;
        public byte[] bytes;
        public List<string> tokens;
    }

    // The replies to one client message, the types of the request's fields that they take, the values that those
    // fields must have for these replies (null: any), and the kept values that they must find
    class Section
    {
        public List<string> types = new List<string>();
        public List<string> values = new List<string>();
        public Dictionary<string, string> keptValues = new Dictionary<string, string>();
        public List<Reply> replies = new List<Reply>();
    }

    class Program
    {
        // usage: Server [port] [replies file] [HTTP port [folder]] (the folder defaults to www beside the program)
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 7100;
            string path = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "replies.txt");
            Dictionary<Command, List<Section>> replies = LoadReplies(path);
            if (args.Length > 2)
            {
                string folder = args.Length > 3 ? args[3] : Path.Combine(AppContext.BaseDirectory, "www");
                HttpListener http = new HttpListener();
                http.Prefixes.Add("http://127.0.0.1:" + args[2] + "/");
                http.Start();
                Console.WriteLine("serving " + folder + " on http://127.0.0.1:" + args[2] + "/");
                new Thread(() => ServeFiles(http, folder)).Start();
            }
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("listening on 127.0.0.1:" + port + ", replies from " + path);
            UMessageWireProtocolFactory factory = new UMessageWireProtocolFactory();
            while (true)
            {
                Socket client = listener.AcceptSocket();
                new Thread(() => Serve(client, factory.CreateWireProtocol(), replies)).Start();
            }
        }

        // Answers one connection until the client closes it.
        static void Serve(Socket client, IScsWireProtocol protocol, Dictionary<Command, List<Section>> replies)
        {
            byte[] buffer = new byte[8192];
            Dictionary<string, string> kept = new Dictionary<string, string>();
            try
            {
                int count;
                while ((count = client.Receive(buffer)) > 0)
                {
                    foreach (IScsMessage msg in protocol.CreateMessages(buffer[..count]))
                    {
                        Command cmd = (Command)msg.MsgID;
                        Console.WriteLine("recv " + cmd + " (" + msg.MsgLength + " bytes)");
                        if (!replies.TryGetValue(cmd, out List<Section> sections))
                            continue;
                        List<string> fields = Fields((UMessage)msg, sections[0].types);
                        Section section = sections.Find(s => Enumerable.Range(0, s.values.Count).All(i => s.values[i] == null || s.values[i] == fields[i])
                            && s.keptValues.All(k => kept.GetValueOrDefault(k.Key, "0") == k.Value));
                        if (section == null)
                            continue;
                        // a request's replies go out together, as one answer
                        List<byte> answer = new List<byte>();
                        foreach (Reply reply in section.replies)
                        {
                            if (reply.bytes == null && reply.tokens[0].StartsWith("%"))
                            {
                                reply.tokens.ForEach(t => Value(t, fields, kept));
                                continue;
                            }
                            byte[] bytes = reply.bytes ?? Build(reply.tokens.ConvertAll(t => Value(t, fields, kept)), (UMessageWireProtocol)protocol).bytes;
                            answer.AddRange(bytes);
                            Console.WriteLine("send " + reply.cmd + " (" + bytes.Length + " bytes)");
                        }
                        client.Send(answer.ToArray());
                    }
                }
            }
            catch (SocketException)
            {
            }
            client.Close();
        }

        // A reply value: "$N" is the request's N-th field; "%name" is the value that the connection keeps under the
        // name, "%name=amount" sets it, "%name+amount" and "%name-amount" change it (amount: numbers, $N or kept
        // values joined with "*"; a value not kept yet counts as 0, and none goes below 0); each sends the kept value.
        // A line of kept values alone only keeps them.
        static string Value(string token, List<string> fields, Dictionary<string, string> kept)
        {
            if (token.StartsWith("$"))
                return fields[int.Parse(token.Substring(1)) - 1];
            if (!token.StartsWith("%"))
                return token;
            int op = token.IndexOfAny(new[] { '=', '+', '-' });
            if (op < 0)
                return kept[token.Substring(1)];
            string name = token.Substring(1, op - 1);
            string amount = token.Substring(op + 1).Split('*').Select(f => Value(f, fields, kept))
                .Aggregate((a, b) => (long.Parse(a) * long.Parse(b)).ToString());
            kept[name] = token[op] == '=' ? amount : Math.Max(0, long.Parse(kept.GetValueOrDefault(name, "0")) + (token[op] == '+' ? 1 : -1) * long.Parse(amount)).ToString();
            return kept[name];
        }

        // The request's fields, read in the order of the section's types, as reply values
        static List<string> Fields(UMessage msg, List<string> types)
        {
            return types.ConvertAll(type => type switch
            {
                "u8" => msg.ReadByte().ToString(),
                "i8" => ((sbyte)msg.ReadByte()).ToString(),
                "u16" => msg.ReaduShort().ToString(),
                "i16" => msg.ReadShort().ToString(),
                "u32" => msg.ReadUInt().ToString(),
                "i32" => msg.ReadInt().ToString(),
                "f32" => msg.ReadSingle().ToString(CultureInfo.InvariantCulture),
                "str" => msg.ReadString(),
                "guid" => msg.ReadGuid().ToString(),
                _ => throw new FormatException("unknown type " + type)
            });
        }

        // GET /<file>: the file from the folder, else 404
        static void ServeFiles(HttpListener http, string folder)
        {
            while (true)
            {
                HttpListenerContext context = http.GetContext();
                string file = Path.Combine(folder, context.Request.Url.AbsolutePath.TrimStart('/'));
                context.Response.StatusCode = File.Exists(file) ? 200 : 404;
                Console.WriteLine("http GET " + context.Request.Url.AbsolutePath + " " + context.Response.StatusCode);
                if (File.Exists(file))
                {
                    byte[] bytes = File.ReadAllBytes(file);
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                context.Response.Close();
            }
        }

        // Replies file: "[CLIENT_COMMAND]" starts the replies to that client message ("[CLIENT_COMMAND type ...]" also
        // names the types of the request's fields, so that a reply value "$N" is its N-th field; "type=value" answers
        // only the requests whose field has that value, "%name=value" only while the connection keeps that value: the
        // first section of the command that fits answers); a line starting with a command name starts a reply,
        // followed by "type value" pairs; an indented line continues the reply. Types: u8 i8 u16 i16 u32 i32 f32 str
        // guid (a number N: the guid 00000000-0000-0000-0000-N, in hex). "#" starts a comment; a str value with spaces
        // is quoted. A value "%..." is a value that the connection keeps (see Value); a line of them alone sends
        // nothing.
        static Dictionary<Command, List<Section>> LoadReplies(string path)
        {
            Dictionary<Command, List<Section>> replies = new Dictionary<Command, List<Section>>();
            Section section = null;
            List<string> tokens = null;
            UMessageWireProtocol protocol = new UMessageWireProtocol();
            int lineNo = 0;
            foreach (string line in File.ReadLines(path))
            {
                lineNo++;
                List<string> words = Split(line);
                if (words.Count == 0)
                    continue;
                if (char.IsWhiteSpace(line[0]))
                {
                    if (tokens == null)
                        throw new FormatException(path + ":" + lineNo + ": values outside a reply");
                    tokens.AddRange(words);
                    continue;
                }
                if (tokens != null)
                    section.replies.Add(Build(tokens, protocol));
                tokens = null;
                if (words[0].StartsWith("["))
                {
                    Command key = Enum.Parse<Command>(words[0].Trim('[', ']'));
                    if (!replies.TryGetValue(key, out List<Section> sections))
                        replies[key] = sections = new List<Section>();
                    sections.Add(section = new Section());
                    foreach (string word in words.GetRange(1, words.Count - 1).ConvertAll(w => w.TrimEnd(']')))
                    {
                        string[] kv = word.Split('=');
                        if (word.StartsWith("%"))
                        {
                            section.keptValues[kv[0].Substring(1)] = kv[1];
                            continue;
                        }
                        section.types.Add(kv[0]);
                        section.values.Add(kv.Length > 1 ? kv[1] : null);
                    }
                }
                else if (section == null)
                {
                    throw new FormatException(path + ":" + lineNo + ": reply before any [COMMAND]");
                }
                else
                {
                    tokens = words;
                }
            }
            if (tokens != null)
                section.replies.Add(Build(tokens, protocol));
            return replies;
        }

        static Reply Build(List<string> tokens, UMessageWireProtocol protocol)
        {
            Reply reply = new Reply();
            if (tokens[0].StartsWith("%"))
            {
                reply.tokens = tokens;
                return reply;
            }
            reply.cmd = Enum.Parse<Command>(tokens[0]);
            if (tokens.Exists(t => t.StartsWith("$") || t.StartsWith("%")))
            {
                reply.tokens = tokens;
                return reply;
            }
            UMessage msg = new UMessage((uint)reply.cmd);
            if (tokens.Count % 2 == 0)
                throw new FormatException(reply.cmd + ": a type without its value");
            for (int i = 1; i < tokens.Count; i += 2)
            {
                string value = tokens[i + 1];
                switch (tokens[i])
                {
                    case "u8": msg.Add(byte.Parse(value)); break;
                    case "i8": msg.Add(sbyte.Parse(value)); break;
                    case "u16": msg.Add(ushort.Parse(value)); break;
                    case "i16": msg.Add(short.Parse(value)); break;
                    case "u32": msg.Add(uint.Parse(value)); break;
                    case "i32": msg.Add(int.Parse(value)); break;
                    case "f32": msg.Add(float.Parse(value, CultureInfo.InvariantCulture)); break;
                    case "str": msg.Add(value); break;
                    case "guid": msg.Add(long.TryParse(value, out long n) ? Guid.Parse("00000000-0000-0000-0000-" + n.ToString("x12")) : Guid.Parse(value)); break;
                    default: throw new FormatException(reply.cmd + ": unknown type " + tokens[i]);
                }
            }
            reply.bytes = protocol.GetBytes(msg);
            return reply;
        }

        // Words of a line up to a "#" comment; "..." keeps spaces in one word.
        static List<string> Split(string line)
        {
            List<string> words = new List<string>();
            int i = 0;
            while (i < line.Length)
            {
                if (char.IsWhiteSpace(line[i]))
                {
                    i++;
                }
                else if (line[i] == '#')
                {
                    break;
                }
                else if (line[i] == '"')
                {
                    int end = line.IndexOf('"', i + 1);
                    words.Add(line.Substring(i + 1, end - i - 1));
                    i = end + 1;
                }
                else
                {
                    int start = i;
                    while (i < line.Length && !char.IsWhiteSpace(line[i]))
                        i++;
                    words.Add(line.Substring(start, i - start));
                }
            }
            return words;
        }
    }
}
