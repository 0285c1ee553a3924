using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using CalriVex;
using UnityEngine;
using USocket.Cmd;
using USocket.Messages;
using USocket.Protocols;
using Xunit;

public class BattleTests
{
    // A dungeon battle that the server readies: the player's troops (as the login decodes them) against the enemies
    // of the ready message, fought frame by frame; a win is reported with status 3 and the server's battle-end
    // message fills the result page, a loss is reported with status 0 and opens the fail page; a next fight after a
    // win waits for its own line-up and its start
    [Theory]
    [InlineData(2, 1, true)]
    [InlineData(1, 5, false)]
    public void DungeonBattleRunsToTheResultOfItsWinner(int nFriends, int nEnemies, bool bWin)
    {
        Game game = TestWorld.Start();
        game.mainShape = new MainPlayer();
        using Server server = new Server();
        server.Send(Troops(nFriends));
        server.Send(Msg(Command.MSG_S2C_LOGIN_PARTER, (ushort)0));
        // as DungeonPage's Fight button sets the battle up (dungeon 1101, in scene 101, passed before)
        Battlefield battle = Battlefield.GetInstance();
        battle.SetSceneID(101);
        battle.SetDungeonID(1101);
        battle.SetFirstBlood(false);
        battle.pktype = Battlefield.PK_TYPE.PK_NORMAL;
        server.Send(Ready(nEnemies));
        Until(() => CloverUtils.GetUIObjByName("BattleCardUI") != null);
        Assert.Equal(1000u, battle.friendTroops[0].tagTFPty.dwMaxHp);
        Assert.Equal(nEnemies, battle.enemyTroops.Count);

        // A click is SendMessage("OnClick"), which the stubbed UIButton turns into a run of its
        // onClick list.
        CloverUtils.GetUIObjByName("BattleCardUI").transform.Find("3DUI/Scale/button_On").gameObject.SendMessage("OnClick");
        Until(() => battle.init);
        Assert.Equal(GameState.BATTLE, game.GetGameState());
        // Waits for init to rise and then fall again: the fight starts, then ends.
        Until(() => !battle.init);
        Assert.Equal(bWin, battle.isWin);
        // SendBattleResult's message (262412): the troops' positions, then the status (2^0 cleared, 2^1 won) with
        // the fight's detail count above it
        UMessage result = server.Receive(Command.MSG_C2S_BATTLE_TEST);
        // The count is a ushort, and each troop is a GUID and a byte, read only to reach the
        // status.
        for (int i = result.ReaduShort(); i > 0; i--)
        {
            result.ReadGuid();
            result.ReadByte();
        }
        int nStatus = result.ReadInt();
        // The low three bits are the status and the rest is the detail count: 12 details and a win
        // give 12 * 8 + 3 = 99.
        Assert.Equal(bWin ? 3 : 0, nStatus & 7);
        Assert.Equal(battle.detailList.Count, nStatus >> 3);
        Assert.NotEmpty(battle.detailList);

        if (!bWin)
        {
            Assert.NotNull(CloverUtils.GetUIObjByName("FailPage"));
            Assert.Null(battle.resultPage);
            return;
        }
        Assert.False(battle.resultPage.gameObject.activeSelf);
        // 2 stars, a reward of 2 rifles, no dial
        server.Send(Msg(Command.MSG_S2C_BATTLE_END, (byte)2, (ushort)1, 10101u, (ushort)2, (ushort)0));
        Until(() => battle.resultPage.gameObject.activeSelf);
        Assert.Equal(2, battle.cStar);
        Transform page = battle.resultPage.transform;
        Assert.Equal("100", page.Find("Reward/R0/Number").GetComponent<UILabel>().text);
        Assert.Equal("10101", page.Find("Reward/R3/Icon").GetComponent<UISprite>().spriteName);
        Assert.Equal("x2", page.Find("Reward/R3/Number").GetComponent<UILabel>().text);
        Assert.Equal("1", page.Find("Items/I1/Icon").GetComponent<UISprite>().spriteName);
        Assert.Equal("2", page.Find("Items/I2/Icon").GetComponent<UISprite>().spriteName);

        // the next fight readied from the page the result opens, while the won battle's scene is still loaded: its
        // line-up opens and waits for its start
        server.Send(Ready(1));
        Until(() => CloverUtils.GetUIObjByName("BattleCardUI") != null);
        // Half a second of frames with the line-up open shows that the fight does not start before
        // the click.
        Frames.Run(0.5f);
        Assert.NotNull(CloverUtils.GetUIObjByName("BattleCardUI"));
        Assert.False(battle.init);
        CloverUtils.GetUIObjByName("BattleCardUI").transform.Find("3DUI/Scale/button_On").gameObject.SendMessage("OnClick");
        Until(() => battle.init);
    }

    // Frames run until it is so
    private static void Until(Func<bool> done)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!done())
        {
            // This is wall time, not frame time, so at 0.05 s a step a condition that never comes
            // true still fails after 10 seconds.
            Assert.True(watch.ElapsedMilliseconds < 10000, "timed out");
            Frames.Step(0.05f);
        }
    }

    private static UMessage Msg(Command cmd, params object[] values)
    {
        UMessage msg = new UMessage((uint)cmd);
        foreach (object v in values)
        {
            // Only byte, ushort, uint and Guid are written; any other value, such as an uncast int
            // literal, is skipped silently.
            switch (v)
            {
                case byte b: msg.Add(b); break;
                case ushort w: msg.Add(w); break;
                case uint dw: msg.Add(dw); break;
                case Guid g: msg.Add(g); break;
            }
        }
        return msg;
    }

    // MSG_S2C_LOGIN_PLAYER_ARMY: troops of army 1011, level 1, on positions 1..n, going to fight, no equipment
    private static UMessage Troops(int nFriends)
    {
        UMessage msg = Msg(Command.MSG_S2C_LOGIN_PLAYER_ARMY, (ushort)nFriends);
        for (int i = 1; i <= nFriends; i++)
        {
            msg.Add((ushort)1011); msg.Add((ushort)1); msg.Add((byte)i); msg.Add(Guid.NewGuid()); msg.Add((byte)1); msg.Add(0u); msg.Add(100u); msg.Add((ushort)0);
        }
        return msg;
    }

    // MSG_S2C_BATTLE_READY: enemies of army 10011, level 1, on positions 1..n
    private static UMessage Ready(int nEnemies)
    {
        UMessage msg = Msg(Command.MSG_S2C_BATTLE_READY, (ushort)nEnemies);
        for (int i = 1; i <= nEnemies; i++)
        {
            msg.Add((ushort)10011); msg.Add((ushort)1); msg.Add((byte)i);
        }
        return msg;
    }

    // The server's end of NetManager's connection
    private sealed class Server : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly Socket socket;
        private readonly UMessageWireProtocol wire = new UMessageWireProtocol();

        public Server()
        {
            // Listening starts before ResetServer, so the game's connect is queued and
            // AcceptSocket takes it. Port 0 lets the system pick a free port.
            listener.Start();
            Assert.True(NetManager.getInstance().ResetServer(IPAddress.Loopback.ToString(), ((IPEndPoint)listener.LocalEndpoint).Port));
            socket = listener.AcceptSocket();
            // Receive then throws after 10 seconds instead of blocking the test run.
            socket.ReceiveTimeout = 10000;
        }

        public void Send(UMessage msg)
        {
            socket.Send(wire.GetBytes(msg));
        }

        // The next message of that command that the game sends
        public UMessage Receive(Command cmd)
        {
            byte[] buffer = new byte[8192];
            while (true)
            {
                int nCount = socket.Receive(buffer);
                Assert.True(nCount > 0, "the game closed the connection");
                // Messages of other commands are dropped, and so is any message after the match in
                // the same read.
                foreach (IScsMessage msg in wire.CreateMessages(buffer[..nCount]))
                {
                    if (((UMessage)msg).GetMsgType() == (uint)cmd)
                    {
                        return (UMessage)msg;
                    }
                }
            }
        }

        public void Dispose()
        {
            NetManager.getInstance().Disconnect();
            socket.Close();
            listener.Stop();
        }
    }
}
