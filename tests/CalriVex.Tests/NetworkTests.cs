/*
 * Exercises the client's networking: a full login against a separate server process, the UMessage
 * write and read round trip, the wire protocol's rebuilding of split and joined byte chunks, and
 * the MD5 password helper. The login test steps the game's frames while it waits for the server's
 * reply to take effect.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using CalriVex;
using USocket.Messages;
using USocket.Protocols;
using UnityEngine;
using Xunit;

public class NetworkTests
{
    // The game's login: Game.LoginServer connects NetManager to the server stand-in and sends the account; the
    // stand-in's reply (two roles on realm 7) reaches OnLoginMessage through OnMessage, which opens the role list
    [Fact]
    public void LoginReplyFromTheServerOpensTheRoleList()
    {
        Game game = TestWorld.Start();
        string dir = Directory.CreateTempSubdirectory("CalriVexNet").FullName;
        string replies = Path.Combine(dir, "replies.txt");
        File.WriteAllLines(replies, new[]
        {
            "[MSG_C2L_LOGIN_VALID]",
            "MSG_L2C_LOGIN_VALID i32 1 i16 2",
            "    guid 11111111-2222-3333-4444-555555555555 str 指挥官",
            "    guid 66666666-7777-8888-9999-000000000000 str Bob",
            "    i16 1 i32 7 i32 1",
        });
        // Binding port 0 lets the OS pick a free port; the listener stops at once so the server
        // process can bind that port.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        ProcessStartInfo info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
        info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Server.dll"));
        info.ArgumentList.Add(port.ToString());
        info.ArgumentList.Add(replies);
        NetManager net = NetManager.getInstance();
        using Process server = Process.Start(info);
        try
        {
            // The server's first output line confirms it listens on the chosen port before the
            // client connects.
            Assert.StartsWith("listening on 127.0.0.1:" + port, server.StandardOutput.ReadLine());
            net.strIP = "127.0.0.1";
            net.port = port;
            // A true result does not yet show the role list, which is awaited below.
            Assert.True(game.LoginServer("acc", "psw"));

            Transform page = null;
            // Up to 250 rounds of a 20 ms sleep plus a frame step, about 5 seconds, until the page
            // exists.
            for (int i = 0; i < 250 && page == null; i++)
            {
                Thread.Sleep(20);
                Frames.Step(0.02f);
                page = game.GetUICamera().transform.Find("RoleSelectPage");
            }
            Assert.NotNull(page);
            // Realm 7 and the two roles come from the reply file, and each role's Grid child is
            // named by its GUID.
            Assert.Equal(7, page.GetComponent<RoleSelectPage>().servID);
            Transform grid = page.Find("Grid");
            Assert.Equal(2, grid.childCount);
            Assert.Equal("11111111-2222-3333-4444-555555555555", grid.GetChild(0).name);
            Assert.Equal("指挥官", grid.GetChild(0).Find("Name").GetComponent<UILabel>().text);
            Assert.Equal("Bob", grid.GetChild(1).Find("Name").GetComponent<UILabel>().text);
        }
        finally
        {
            // Disconnect first, then kill the server with its child processes and wait for it to
            // exit before removing the temporary directory that holds the reply file.
            net.Disconnect();
            server.Kill(true);
            server.WaitForExit();
            Directory.Delete(dir, true);
            game.QuitGame();
        }
    }

    // Each type the callers write comes back as written, numbers in the byte order that ClientTool.BytesToStruct
    // reads (QuestManager reads serverVipData so: 13 ushorts, 2 bytes of alignment, a float)
    [Fact]
    public void MessageReadsBackEveryTypeAsWritten()
    {
        Guid guid = Guid.NewGuid();
        // A type above 16 bits checks that the message type is kept whole.
        UMessage msg = new UMessage(0x3FE01u);
        msg.Add((byte)200); msg.Add((byte)'A'); msg.Add((short)-2); msg.Add((ushort)65000);
        msg.Add(-70000); msg.Add(4000000000u); msg.Add(1.5f); msg.Add("指挥官 A"); msg.Add("");
        msg.Add(guid);
        // Fourteen ushorts take 28 bytes: the struct's thirteen plus a fourteenth filling its two
        // alignment bytes, so the float lands at offset 28 as serverVipData expects.
        for (ushort i = 1; i <= 14; i++)
            msg.Add(i);
        msg.Add(0.25f);

        UMessageWireProtocol wire = new UMessageWireProtocol();
        UMessage got = (UMessage)wire.CreateMessages(wire.GetBytes(msg)).Single();
        Assert.Equal(0x3FE01u, got.GetMsgType());
        Assert.Equal((byte)200, got.ReadByte());
        Assert.Equal('A', got.ReadChar());
        Assert.Equal((short)-2, got.ReadShort());
        Assert.Equal((ushort)65000, got.ReaduShort());
        Assert.Equal(-70000, got.ReadInt());
        Assert.Equal(4000000000u, got.ReadUInt());
        Assert.Equal(1.5f, got.ReadSingle());
        Assert.Equal("指挥官 A", got.ReadString());
        Assert.Equal("", got.ReadString());
        Assert.Equal(guid, got.ReadGuid());
        serverVipData vip = (serverVipData)ClientTool.getClientTool().BytesToStruct(
            got.ReadBytes(Marshal.SizeOf<serverVipData>()), typeof(serverVipData));
        Assert.Equal((ushort)1, vip.wVip1Goods);
        // wMarchTimes is the thirteenth ushort, so it holds 13; the fourteenth, 14, sits in the
        // padding and is not read.
        Assert.Equal((ushort)13, vip.wMarchTimes);
        Assert.Equal(0.25f, vip.fArmyInheritRaito);
    }

    // Received bytes split inside a header and two messages joined in one packet are rebuilt into whole messages
    [Fact]
    public void WireProtocolRebuildsSplitAndJoinedMessages()
    {
        UMessageWireProtocol wire = new UMessageWireProtocol();
        UMessage first = new UMessage(65281u);
        first.Add("acc");
        UMessage second = new UMessage(65282u);
        second.Add(7u);
        byte[] bytes = wire.GetBytes(first).Concat(wire.GetBytes(second)).Concat(wire.GetBytes(first)).ToArray();

        // A separate reader keeps the unfinished bytes between CreateMessages calls, so each chunk
        // continues the last one.
        UMessageWireProtocol reader = new UMessageWireProtocol();
        // Three bytes end inside the first header, so no message is complete yet.
        Assert.Empty(reader.CreateMessages(bytes[..3]));
        // The middle chunk completes the first and second messages and stops four bytes short of
        // the end of the third.
        List<IScsMessage> got = reader.CreateMessages(bytes[3..^4]).ToList();
        got.AddRange(reader.CreateMessages(bytes[^4..]));
        Assert.Equal(new[] { 65281u, 65282u, 65281u }, got.Select(m => m.MsgID));
        Assert.Equal("acc", ((UMessage)got[0]).ReadString());
        Assert.Equal(7u, ((UMessage)got[1]).ReadUInt());
        Assert.Equal("acc", ((UMessage)got[2]).ReadString());
    }

    // LoginServer sends the password as the 32 lowercase hex digits of its MD5
    [Fact]
    public void Md5HelperGivesTheLowercaseHexDigest()
    {
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5Helper.GetMd5String("abc"));
    }
}
