using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using CalriVex;
using UnityEngine;
using USocket.Cmd;
using USocket.Messages;
using USocket.Protocols;
using Xunit;

// The game's pages, each opened by its first-commit caller (a button of the page that opens it, or the network
// handler that looks it up, fed the server's message) and doing what that caller asks of it
public partial class PagesTests
{
    /// <summary>
    /// These ids are shared by every test in the class. EnterMain sends them in, so the asserts can
    /// find them in what the client sends.
    /// </summary>
    private static readonly Guid troopID = Guid.NewGuid();
    private static readonly Guid rifleID = Guid.NewGuid();

    // Main screen "LiaoTian": the world chat, a line that comes while it is open shown at once; a name clicked asks who
    // it is, "PM" asks to talk, the server's yes opens the talk, "Send" sends to that player, "Back" shows the main
    // screen again. A friend's "PrivateFriend" opens the chat on the talk with that friend, "Back" shows the friends again
    [Fact]
    public void ChatStartsAPrivateTalkFromTheWorldChatOrAFriend()
    {
        Game game = EnterMain();
        NetManager net = NetManager.getInstance();
        // This line comes before the chat opens and must still be listed. Channel 2 is the world
        // chat.
        net.OnOtherMessage(Msg(Command.MSG_S2C_OTHER_CHAT, (byte)2, "Tom", "hello"));
        using Wire wire = new Wire();
        Click(game.mainUI, "LiaoTian");
        Frames.Run(0.2f);
        Transform chat = Page("ChatPage");
        Transform line = chat.Find("ChatGrid").GetChild(0);
        Assert.Equal("Tom", Text(line, "Name"));
        Assert.Equal("hello", Text(line, "Text"));
        net.OnOtherMessage(Msg(Command.MSG_S2C_OTHER_CHAT, (byte)2, "Ann", "hi all"));
        // A line that comes while the page is open is added at once, as the second child.
        Assert.Equal("hi all", Text(chat.Find("ChatGrid").GetChild(1), "Text"));
        Click(line, "Name");
        // A click on a name sends the name itself.
        Assert.Equal("Tom", wire.Next(Command.MSG_C2S_OTHER_CHAT_INFO).ReadString());
        net.OnOtherMessage(Msg(Command.MSG_S2C_OTHER_CHAT_INFO, "Tom", (byte)1, (ushort)1, (ushort)12, (ushort)3));
        Frames.Run(0.2f);
        Assert.Equal("VIP3", Text(chat, "PlayerInfo/VIP"));
        Click(chat, "PM");
        Assert.Equal("Tom", wire.Next(Command.MSG_C2S_OTHER_ADD_CHAT).ReadString());
        // 1 is the server's yes, which opens the private talk with Tom.
        net.OnOtherMessage(Msg(Command.MSG_S2C_OTHER_ADD_CHAT, (byte)1));
        Assert.Equal("Tom", Text(chat, "PMGrid/Tom/Name"));
        chat.Find("Input").GetComponent<UIInput>().value = "hi";
        Click(chat, "Send");
        UMessage sent = wire.Next(Command.MSG_C2S_OTHER_CHAT);
        // The order of what is sent is channel (1, private), then the target, then the text.
        Assert.Equal((byte)1, sent.ReadByte());
        Assert.Equal("Tom", sent.ReadString());
        Assert.Equal("hi", sent.ReadString());
        Click(chat, "Back");
        Assert.True(game.mainUI.gameObject.activeSelf);

        net.OnFriendMessage(Msg(Command.MSG_S2C_FRIEND_INIT, (ushort)1, "Ann", (ushort)8, (byte)2, (byte)1, (ushort)1,
            (ushort)0, 900u, (byte)0, 0u));
        Click(game.mainUI, "HaoYou");
        Click(Page("FriendPage").Find("Grid/Ann"), "PrivateFriend");
        Frames.Run(0.2f);
        chat = Page("ChatPage");
        Assert.Equal("Ann", Text(chat, "PMGrid/Ann/Name"));
        Assert.True(chat.Find("PMGrid/Ann/Selected").gameObject.activeSelf);
        Assert.False(chat.Find("PMGrid/Tom/Selected").gameObject.activeSelf);
        Click(chat, "Back");
        Assert.True(Page("FriendPage").gameObject.activeSelf);
    }

    // Main screen "ChongZhi": the VIP level and exp, redrawn when the server changes the exp; the gifts' bought states,
    // asked for on the first opening, show in "Privilege"; "Back" shows the main screen
    [Fact]
    public void ChargeShowsTheVipExpAsTheServerChangesIt()
    {
        Game game = EnterMain();
        using Wire wire = new Wire();
        Click(game.mainUI, "ChongZhi");
        // The VIP gifts' states are asked for when the page opens for the first time.
        wire.Next(Command.MSG_C2S_GOODS_VIP_PACKAGE);
        NetManager.getInstance().OnGoodsMessage(Msg(Command.MSG_S2C_GOODS_VIP_SHOP_PRE, (ushort)1, (byte)1));
        Transform vip = Page("VipPage");
        Assert.Equal("VIP0", Text(vip, "VipLevel"));
        Assert.Equal("50/100", Text(vip, "VipExp/Label"));
        // the player's attribute 34 (UPDATE_VIP_EXP), a dword (2)
        NetManager.getInstance().OnShapeMessage(Msg(Command.MSG_S2C_SHAPE_CHANGE_ATTR, (ushort)1, game.mainShape.ID,
            (ushort)1, (byte)34, (byte)2, 80u));
        Frames.Run(0.2f);
        Assert.Equal("80/100", Text(vip, "VipExp/Label"));
        Click(vip, "Privilege");
        Transform info = Page("VipInfoPage");
        Click(info, "Panel/Grid/1");
        Assert.Equal("35", info.Find("Buy/Background").GetComponent<UISprite>().spriteName);
        Click(info, "Back");
        Click(vip, "Back");
        Assert.True(game.mainUI.gameObject.activeSelf);
    }

    // Main screen "Info" lists the short infos; the GM console that the main screen makes sends a command to the server
    [Fact]
    public void MainScreenListsShortInfosAndRunsGmCommands()
    {
        Game game = EnterMain();
        // A local time, shown as month-day and hour:minute, "05-06 07:08".
        game.AddNewShortInfo(1, new DateTime(2024, 5, 6, 7, 8, 0), "Tom");
        Click(game.mainUI, "Info");
        Transform line = Page("ShortInfoPage").Find("Grid").GetChild(0);
        Assert.Equal("info1", line.Find("Icon").GetComponent<UISprite>().spriteName);
        Assert.Equal("05-06 07:08", Text(line, "Time"));

        using Wire wire = new Wire();
        // The main screen makes the GM console, so nothing else opens it.
        Transform gm = Page("Whosyourfather");
        Click(gm, "GM");
        Assert.True(gm.Find("Console").gameObject.activeSelf);
        gm.Find("Input").GetComponent<UIInput>().value = "addgoods 50003 100";
        Click(gm, "Run");
        Assert.Equal("addgoods 50003 100", wire.Next(Command.MSG_C2S_OTHER_GM).ReadString());
    }

    // The troop package's "Format" shows the formations, marked active when the server says so; a troop's weapon slot
    // lists the package's rifle, and "Equip" asks the server to mount it on that troop
    [Fact]
    public void TroopPackageOpensFormationsAndEquipSelection()
    {
        Game game = EnterMain();
        Click(game.mainUI, "BingZhong");
        Transform package = Page("TroopPackagePage");
        Click(package, "Format");
        Transform format = Page("FormatPage");
        Transform form = format.Find("Grid/1");
        Assert.Equal("1/5", Text(format, "Need0"));
        Assert.False(form.Find("Active").gameObject.activeSelf);
        NetManager.getInstance().OnTroopMessage(Msg(Command.MSG_S2C_ARMY_FORM_ACTIVATE, (ushort)1));
        Assert.True(form.Find("Active").gameObject.activeSelf);

        Click(package.Find("Grid").GetChild(0), "0");
        Click(Page("TroopShowPage"), "Equip/ET_WEAPON");
        Transform select = Page("GoodsSelectPage");
        Transform line = select.Find("Grid").GetChild(0);
        Assert.EndsWith("步枪", Text(line, "Name"));
        using Wire wire = new Wire();
        Click(line, "Equip");
        UMessage sent = wire.Next(Command.MSG_C2S_ARMY_EQUIP_OPERATOR);
        Assert.Equal(troopID, sent.ReadGuid());
        Assert.Equal(rifleID, sent.ReadGuid());
        // The select page closes once Equip is sent.
        Assert.False(select.gameObject.activeSelf);
    }

    // Main screen "JiNeng" goes to the gate scene with its page; the gate page's "Star" lists the star rewards, marked
    // got when the server says so; leaving the gate takes the scene's page away
    [Fact]
    public void GateSceneShowsItsPageAndStarRewardsAndLeavesWithTheScene()
    {
        Game game = EnterMain();
        NetManager net = NetManager.getInstance();
        // gate 1, best 5 stars, 2 now, none got, no cost, goods or buffs, no revives or runs, level 4, difficulty 1
        net.OnGateMessage(Msg(Command.MAG_S2C_GATE_ALL_INFO, (ushort)1, (ushort)5, (ushort)2, (ushort)0, (ushort)0,
            (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)4, (ushort)1, (ushort)0, (ushort)1));
        // the code gives "JiNeng" no listener (the prefab did); AutoClick takes its branch of the main screen's OnClick
        game.mainUI.AutoClick("JiNeng");
        // 3.5 seconds let the gate scene load with its page.
        Frames.Run(3.5f);
        Transform gt4 = Page("GameTable4Page");
        Assert.Equal("1", Text(gt4, "Gate"));
        Assert.Equal("2/2", Text(gt4, "Star"));

        Assert.True(Page("GatePage").gameObject.activeSelf);
        Click(Page("GatePage"), "Star");
        Transform line = Page("RewardPage").Find("Grid/3");
        Assert.Equal("3", Text(line, "Star"));
        Assert.True(line.Find("Get").gameObject.activeSelf);
        net.OnGateMessage(Msg(Command.MSG_S2C_GATE_STAR_REWARD, (ushort)1));
        Assert.True(line.Find("Got").gameObject.activeSelf);
        Assert.False(line.Find("Get").gameObject.activeSelf);

        Click(Page("RewardPage"), "Close");
        Click(Page("GatePage"), "Close");
        Frames.Step(0.02f);
        // Leaving the gate takes the scene's page away with it.
        Assert.Null(Page("GameTable4Page"));
        Assert.NotNull(Page("ActivityPage"));
    }

    // The commander page's "Button" shows the attribute notes, their collider hides them; the inviter page goes when
    // the player accepts the inviter that the server found
    [Fact]
    public void CommanderNotesShowAndInviterPageGoesOnAccept()
    {
        Game game = EnterMain();
        Click(game.mainUI, "ZhiHuiGuang");
        Transform commander = Page("CommanderPage");
        Transform notes = commander.Find("AttrDescInfoPage");
        Click(commander, "Button");
        Assert.True(notes.gameObject.activeSelf);
        Click(notes, "Collider");
        Assert.False(notes.gameObject.activeSelf);

        // FriendCommanderPage is made directly, so the accept has a page to remove.
        UIFactory.Creator<FriendCommanderPage>("UI/Friend/", "FriendCommanderPage");
        NetManager.getInstance().OnFriendMessage(Msg(Command.MSG_S2C_FRIEND_LINK_ACCEPT_CODE, (ushort)1, "Tom"));
        Click(Page("MessageBox"), "Confirm");
        Frames.Step(0.02f);
        Assert.Null(Page("FriendCommanderPage"));
    }

    // Main screen "PaiHangBang": the rank page asks for the rank it shows; a tab of Grid1 (from the page's layout) asks
    // for its own rank and shows itself selected
    [Fact]
    public void RankTabAsksForItsRank()
    {
        Game game = EnterMain();
        // as a new game starts: the rank page opens on the range's rank, and no rank was asked for yet
        UIFactory.cRankPage = BaseDef.eRankType.RT_SHOOT;
        Singleton<DBACostReader>.GetInstance().m_dicRankFlag.Clear();
        using Wire wire = new Wire();
        Click(game.mainUI, "PaiHangBang");
        Transform rank = Page("GameRankPage");
        Assert.Equal((byte)BaseDef.eRankType.RT_SHOOT, wire.Next(Command.MSG_C2S_RANK_REQUEST).ReadByte());
        Click(rank, "Grid1/RT_GATE");
        Assert.Equal((byte)BaseDef.eRankType.RT_GATE, wire.Next(Command.MSG_C2S_RANK_REQUEST).ReadByte());
        Assert.Equal("02", rank.Find("Grid1/RT_GATE/Background").GetComponent<UISprite>().spriteName);
    }

    // A level 10 player in the main city, as the login messages bring one: a rifle in the package, an infantry troop
    // in the fight
    private static Game EnterMain()
    {
        // Each test starts a new world, and the player's login messages follow.
        Game game = TestWorld.Start();
        NetManager net = NetManager.getInstance();
        net.OnLoginMessage(Msg(Command.MSG_S2C_LOGIN_PLAYERDATA, Guid.NewGuid(), "Commander", 2, 0f, 0f, (byte)1, (ushort)10,
            0u, 100u, (ushort)0, 50u, (ushort)1, 0u, 60u, 10u, 10u, 10u, 0u, (ushort)5));
        net.OnLoginMessage(Msg(Command.MSG_S2C_LOGIN_PLAYER_GOODS, (ushort)0, (ushort)1, rifleID, 10101u, (ushort)1,
            (ushort)0, (ushort)0));
        net.OnLoginMessage(Msg(Command.MSG_S2C_LOGIN_PLAYER_ARMY, (ushort)1, (ushort)1011, (ushort)1, (byte)0, troopID,
            (byte)1, 0u, 100u, (ushort)0));
        net.OnLoginMessage(Msg(Command.MSG_S2C_LOGIN_PLAYER_QUEST, (ushort)0));
        net.OnLoginMessage(Msg(Command.MSG_S2C_LOGIN_PLAYER_OTHER, (byte)0, (short)0, (ushort)0));
        // A tenth of a second lets the main city's screen build from the login data.
        Frames.Run(0.1f);
        return game;
    }

    /// <summary>
    /// Only direct children of the UI camera are searched, and the first one with the name is
    /// found.
    /// </summary>
    private static Transform Page(string name) => Game.GetInstance().GetUICamera().transform.Find(name);

    private static string Text(Transform tr, string path) => tr.Find(path).GetComponent<UILabel>().text;

    /// <summary>
    /// The argument is a Component, so both Transforms and mainUI can be passed. SendMessage calls
    /// OnClick on every component of the found object.
    /// </summary>
    private static void Click(Component tr, string path) => tr.transform.Find(path).gameObject.SendMessage("OnClick");

    // What the action writes to the log (standard output)
    private static string Log(Action action)
    {
        TextWriter stdout = Console.Out;
        StringWriter log = new StringWriter();
        // Console.SetOut is process-wide. It is restored in finally, so a throwing action does not
        // leave the output taken.
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(stdout);
        }
        return log.ToString();
    }

    // A message of the values in the order given, each written as its type
    private static UMessage Msg(Command cmd, params object[] values)
    {
        UMessage msg = new UMessage((uint)cmd);
        foreach (object value in values)
            msg.Add((dynamic)value);
        return msg;
    }

    // The server's end of the client's connection, for what the client sends; disposed, the client disconnects
    private class Wire : IDisposable
    {
        private readonly Socket socket;
        private readonly UMessageWireProtocol protocol = new UMessageWireProtocol();
        private readonly Queue<UMessage> received = new Queue<UMessage>();

        public Wire()
        {
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            NetManager.getInstance().ResetServer("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            // This blocks until the client, pointed here by ResetServer, connects.
            socket = listener.AcceptSocket();
            // Receive fails after 5 seconds when the awaited message never comes, so the test ends
            // instead of hanging.
            socket.ReceiveTimeout = 5000;
            // Stopping the listener does not close the socket already accepted.
            listener.Stop();
        }

        public void Dispose()
        {
            NetManager.getInstance().Disconnect();
            socket.Close();
        }

        // The next message of this command; others (the friend list query...) are passed over
        public UMessage Next(Command cmd)
        {
            while (true)
            {
                // One read can bring several messages, so the queued ones are checked first.
                // Messages of other commands are dropped and cannot be asked for later.
                while (received.Count > 0)
                {
                    UMessage msg = received.Dequeue();
                    if (msg.GetMsgType() == (uint)cmd)
                        return msg;
                }
                byte[] buffer = new byte[4096];
                int count = socket.Receive(buffer);
                // Only the bytes read, count of them, go to the protocol.
                foreach (IScsMessage msg in protocol.CreateMessages(buffer[..count]))
                    received.Enqueue((UMessage)msg);
            }
        }
    }
}
