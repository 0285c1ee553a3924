using System;
using CalriVex;
using UnityEngine;
using USocket.Cmd;
using USocket.Messages;
using Xunit;

// Taps on the 3D scene, made as the player stand-in's tap makes them; the page helpers are PagesTests'
public partial class PagesTests
{
    // The invite NPC opens the invite page and stops the city listening; "Copy" asks for a code and shows the
    // server's, the tabs switch, "FriendCommander" opens the page where an inviter's code is sent; "Close" listens again
    [Fact]
    public void InviteNpcOpensTheInvitePageWhereCodesAreMadeAndEntered()
    {
        // The invite NPC sits in the city scene, so the test starts from the main screen.
        Game game = EnterMain();
        NetManager net = NetManager.getInstance();
        using Wire wire = new Wire();
        Tap("Scene00/Npc/C_NPC_meinvpinmin_01");
        Transform page = Page("FriendInvitePage");
        Assert.False(game.mainShape.bKeyListen);
        Click(page, "Copy");
        wire.Next(Command.MSG_C2S_FRIEND_GENERATECODE);
        net.OnFriendMessage(Msg(Command.MSG_S2C_FRIEND_LINK_GENERATE_CODE, (ushort)1, "K7Q2-MX41"));
        Assert.Equal("K7Q2-MX41", Text(page, "InvitCode"));
        Click(page, "Return");
        // After the Return tab is clicked, the two tab backgrounds hold these sprites; the assert
        // pins that pair.
        Assert.Equal("12", page.Find("Return/Background").GetComponent<UISprite>().spriteName);
        Assert.Equal("13", page.Find("Invite/Background").GetComponent<UISprite>().spriteName);

        Click(page, "FriendCommander");
        Transform commander = Page("FriendCommanderPage");
        commander.Find("Input").GetComponent<UIInput>().value = "K9Z1-AB22";
        Click(commander, "Confirm");
        Assert.Equal("K9Z1-AB22", wire.Next(Command.MSG_C2S_FRIEND_ACCEPTCODE).ReadString());
        // Close is clicked on the invite page, with the commander page still open over it; that
        // close alone brings the city's listening back.
        Click(page, "Close");
        Assert.True(game.mainShape.bKeyListen);
    }

    // A tap on the ground walks the commander there and tells the server; the worship walk goes to the statue and
    // then asks to worship there, whose Confirm sends the worship of that statue
    [Fact]
    public void CommanderWalksToTheTappedGroundAndToTheStatueToWorship()
    {
        Game game = EnterMain();
        // The statue's point is moved about 16 units from the tapped ground at (6, 8), since
        // sqrt(14² + 8²) is about 16.1. The walk then outlasts the first second, so no MessageBox
        // is up at 1s and one is up by 4s.
        GameObject.Find("Scene00/Paiming/props_paiming_01/point").transform.position = new Vector3(20f, 0f, 0f);
        // worship statues: none worshipped, one: type 0, a player (guid, name, level, rank, sex, param, VIP, fight)
        NetManager.getInstance().OnOtherMessage(Msg(Command.MSG_S2C_OTHER_WORSHIP_DATA, (ushort)0, (ushort)1, (byte)0,
            Guid.NewGuid(), "Marshal", (ushort)60, (ushort)5, (byte)1, 900u, (ushort)6, 88000u));
        // The ground is moved so the tap lands at (6, 0, 8). The move message carries x and then
        // z, 6 then 8.
        GameObject.Find("Scene00/Ground").transform.position = new Vector3(6f, 0f, 8f);
        using Wire wire = new Wire();
        Tap("Scene00/Ground");
        UMessage move = wire.Next(Command.MSG_C2S_SHAPE_MOVE);
        Assert.Equal(6f, move.ReadSingle());
        Assert.Equal(8f, move.ReadSingle());
        Frames.Run(2.5f);
        // This allows 0.5 units of slack for where the walk stops within 2.5s.
        Assert.InRange(Vector3.Distance(game.mainShape.obj.transform.position, new Vector3(6f, 0f, 8f)), 0f, 0.5f);

        // The statue at position 0 is the one the server data lists. The worship message carries
        // this same 0.
        Singleton<Worship>.GetInstance().cPos = 0;
        Singleton<Worship>.GetInstance().Go2Colossus();
        Frames.Run(1f);
        Assert.Null(Page("MessageBox"));
        Frames.Run(3f);
        Click(Page("MessageBox"), "Confirm");
        Assert.Equal((byte)0, wire.Next(Command.MSG_C2S_OTHER_WORSHIP_BEGIN).ReadByte());
    }

    // The range (hire's "Resource"): a tapped target is shot once; the server's full hit shows over the page; the
    // target up again (the reward popup hidden, as the page's prefab saves it), the next tap shoots again
    [Fact]
    public void RangeTargetTappedIsShotAndItsResultShown()
    {
        Game game = EnterMain();
        NetManager net = NetManager.getInstance();
        // the range's state: no hits or rewards, nothing shot; 15 shots a day of A and B, their 10/20/50 discounts
        net.OnRecruitMessage(Msg(Command.MSG_S2C_RECRUIT_QUEST_DBA, (ushort)0, (ushort)0, 0u, 0u, (ushort)0,
            (ushort)15, (ushort)3, (ushort)10, 0.9f, (ushort)20, 0.85f, (ushort)50, 0.8f,
            (ushort)15, (ushort)3, (ushort)10, 0.9f, (ushort)20, 0.85f, (ushort)50, 0.8f));
        Click(game.mainUI, "GuYong");
        Click(Page("NewHirePage"), "Resource");
        // This lets the range scene come up before any target is tapped.
        Frames.Run(1.5f);
        using Wire wire = new Wire();
        Tap("Scene02/DBATargets/T2");
        UMessage shot = wire.Next(Command.MSG_C2S_RECRUIT_SHOOT);
        Assert.Equal((byte)1, shot.ReadByte());
        Assert.Equal((ushort)1, shot.ReaduShort());
        net.OnRecruitMessage(Msg(Command.MSG_S2C_RECRUIT_SHOOT_RE, (byte)1, (ushort)1, (ushort)0, (ushort)0, (ushort)0));
        Assert.Equal("25", Page("DBAPage/Tips(Clone)").GetComponent<UISprite>().spriteName);
        // gold for the second shot (DBACost_c: 10)
        net.OnShapeMessage(Msg(Command.MSG_S2C_SHAPE_CHANGE_RESOURCE, 50000u, 10u));
        // The target needs this second to stand up again before the next tap counts.
        Frames.Run(1f);
        Tap("Scene02/DBATargets/T1");
        wire.Next(Command.MSG_C2S_RECRUIT_SHOOT);
    }

    // The adjutant page's model: a touch on her head plays its voice
    [Fact]
    public void AdjutantHeadTouchedPlaysItsReaction()
    {
        Game game = EnterMain();
        // the adjutant 60001 equipped: level 1, following, intimacy 60
        NetManager.getInstance().OnLoginMessage(Msg(Command.MSG_S2C_LOGIN_PLAYER_GOODS, (ushort)0, (ushort)0, (ushort)1,
            Guid.NewGuid(), 60001u, (ushort)1, (ushort)3, (ushort)2, 1f, 0f, (ushort)28, 1f, 0f, (ushort)29, 60f, 60f));
        Click(game.mainUI, "FuGuang");
        // This gives the adjutant model a frame to appear before its head is looked up.
        Frames.Run(0.1f);
        Tap("60001_G(Clone)/Head");
        Assert.Equal("0", AudioContorller.GetInstance().GetComponent<AudioSource>().clip.name);
    }

    // The player stand-in's tap: the mouse down on that scene object for a frame
    private static void Tap(string path)
    {
        Input.Tap(GameObject.Find(path));
        // One 0.02s frame lets the scene handle the mouse down.
        Frames.Step(0.02f);
    }
}
