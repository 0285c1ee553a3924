using System;
using CalriVex;
using UnityEngine;
using USocket.Cmd;
using Xunit;

// Refreshes: the union page opened after a rob's battle (its chat line, the harass result), the fury roll's time left
// from the login config, a mail line after Clean; each reached from its button or the server's message
public partial class PagesTests
{
    // Main screen "Union" after a rob's battle: the page hidden for the battle is gone, so the page opened again gets
    // the union channel's line in its chat and the harass result, which gives back its "Back"
    [Fact]
    public void UnionPageAfterARobGetsItsChatAndHarassResult()
    {
        Game game = EnterMain();
        NetManager net = NetManager.getInstance();
        Guid hawks = Guid.NewGuid();
        // the unions: Hawks (level 1, wealth 3000, defence 1000, icon 2, 20 members, leader Bravo); the player's state
        // (mend time, 2 donate CDs, 3 robs, welfare, exit time, no shop rows) in Eagles (the same values, income 1)
        net.OnUnionMessage(Msg(Command.MSG_S2C_UNION_ALL_INFO, (ushort)0, (ushort)1, hawks, "Hawks", (ushort)1, 3000u,
            1000u, (ushort)2, (byte)0, (ushort)20, "Bravo", (ushort)0, (ushort)0));
        // The player is in Eagles, so Hawks is the union that can be robbed.
        net.OnUnionMessage(Msg(Command.MSG_S2C_UNION_PLAYER, (ushort)0, (ushort)0, (ushort)0, (ushort)3, (byte)0, 0u,
            (ushort)0, Guid.NewGuid(), "Eagles", (ushort)1, 3000u, 1000u, (ushort)2, (byte)0, (ushort)20, "Bravo", 1f));
        using Wire wire = new Wire();
        Click(game.mainUI, "Union");
        Frames.Step(0.02f);
        // the rob's troop at its target (War3 sets the battle's type): the battle readied, then failed
        Battlefield.GetInstance().pktype = Battlefield.PK_TYPE.PK_UNION_ROB;
        net.OnBattleMessage(Msg(Command.MSG_S2C_BATTLE_READY, (ushort)1, (ushort)10011, (ushort)1, (byte)1));
        net.OnBattleMessage(Msg(Command.MSG_S2C_BATTLE_FAIL));
        Click(Page("FailPage"), "Close");
        // After FailPage closes, 0.2 seconds let the way back to the city finish.
        Frames.Run(0.2f);
        // Page finds the first child with that name. A page kept hidden from before the battle
        // would be found instead of the new one.
        Click(game.mainUI, "Union");
        Frames.Step(0.02f);
        Transform page = Page("UnionPage");
        // Channel 4 is the union's, where 2 is the world's.
        net.OnOtherMessage(Msg(Command.MSG_S2C_OTHER_CHAT, (byte)4, "Ann", "hi union"));
        Assert.EndsWith("hi union", Text(page, "UnionChat/UnionChatBg/ChatList/UIGrid/Msglist"));

        Click(page, "UnionRob");
        // The rob page's lines are named by the union's guid.
        Click(page.Find("UnionRobPage/Grid/" + hawks), "Harass");
        // harassed: 200 union funds, the target's defence left 1300
        net.OnUnionMessage(Msg(Command.MSG_S2C_UNION_HARASS_TYPE, (byte)0, 200u, 1300u));
        Assert.Equal("1300", Text(page, "RobResultTable/Defend"));
        Click(page, "Collider4RobResult");
        Click(page, "Back");
        Frames.Step(0.02f);
        Assert.Null(Page("UnionPage"));
    }

    // The login config ends with the time-limited activities' end times: LTAct's fury roll shows its time left
    [Fact]
    public void FuryRollShowsTheTimeLeftThatTheLoginConfigSends()
    {
        Game game = EnterMain();
        NetManager net = NetManager.getInstance();
        net.OnLoginMessage(Msg(Command.MSG_S2C_LOGIN_SYSTEM_STATE, int.MaxValue));
        net.OnOtherMessage(Msg(Command.MSG_S2C_OTHER_ACTIVITY_PRE, (ushort)3, (ushort)2));
        // 2 days and 1830 seconds is 2 days, 0 hours, 30 minutes and 30 seconds. The spare 30
        // seconds keep the minutes at 30 while the frames run.
        uint end = (uint)new DateTimeOffset(game.GetServerTime().AddDays(2).AddSeconds(1830)).ToUnixTimeSeconds();
        // no rows, no shop, gamble multiple 1, no gamble costs or online rewards, the march free to join, no server VIP
        // data; the end times of the fury roll, the money gods, the fury march and the happy gift
        net.OnLoginMessage(Msg(Command.MSG_S2C_LOGIN_CONFIG, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0,
            (ushort)0, 1f, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)1, (ushort)0, (ushort)0, end, end, end, end));
        Click(game.mainUI, "LTAct");
        Frames.Run(0.2f);
        Assert.Equal("02天00时30分", Text(Page("TimeLimitActPage"), "FuryRollPage/FinishTime"));
    }

    // Mail "Clean": the mail moved up to a line shows its own goods only, without the got-effect of the line's last mail
    [Fact]
    public void MailLineAfterCleanShowsOnlyItsOwnGoods()
    {
        Game game = EnterMain();
        NetManager net = NetManager.getInstance();
        // mail 1 (gold and diamonds) and mail 2 (gold), unread
        net.OnMailMessage(Msg(Command.MSG_S2C_MAIL_INIT, (ushort)2, 1u, "a", "", 1765000000u, (byte)0, (ushort)2, 50000u,
            100u, 50003u, 10u, 2u, "b", "", 1765000000u, (byte)0, (ushort)1, 50000u, 50u));
        using Wire wire = new Wire();
        Click(game.mainUI, "YouJian");
        Transform mail = Page("Mail");
        Click(mail, "Grid/0/Get");
        net.OnMailMessage(Msg(Command.MSG_S2C_MAIL_REMARK, 1u));
        Click(mail, "Clean");
        net.OnMailMessage(Msg(Command.MSG_S2C_MAIL_DEL, 1u));
        // Three seconds let the deletion and the moving up of the lines finish.
        Frames.Run(3f);
        Transform line = mail.Find("Grid/0");
        Assert.Equal("b", Text(line, "Title"));
        // Mail "b" has one goods, so the second slot stays hidden.
        Assert.False(line.Find("2").gameObject.activeSelf);
        Assert.False(line.Find("Texture1").gameObject.activeSelf);
    }
}
