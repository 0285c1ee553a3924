using System;
using System.IO;
using CalriVex;
using UnityEngine;
using USocket.Cmd;
using USocket.Messages;
using Xunit;

// Joins between the pages and the network, each reached from its button or the server's message as the program joins it
public partial class PagesTests
{
    // The main quest completed with remind opens its reward; its Confirm starts the guide of the quest's chapter
    [Fact]
    public void CompletedMainQuestOpensItsRewardWhoseConfirmStartsTheGuide()
    {
        // EnterMain's state is made fresh in each test, but Guide, the pages and the NetManager
        // are shared instances that stay between tests.
        Game game = EnterMain();
        NetManager net = NetManager.getInstance();
        // Quest 1 is added with the remind byte set, and adding alone opens no reward, as the next
        // assert checks.
        net.OnQuestMessage(Msg(Command.MSG_S2C_QUEST_ADD, 1, (byte)1));
        Assert.Null(Page("QuestRewardPage"));
        net.OnQuestMessage(Msg(Command.MSG_S2C_QUEST_COMPLETE, 1, (byte)1));
        Transform reward = Page("QuestRewardPage");
        Assert.Equal("100", Text(reward, "Item/I0/Label"));
        Click(reward, "Confirm");
        // Confirm's guide is looked for only after one frame has been stepped.
        Frames.Step(0.02f);
        Assert.True(Guide.isGuide);
        Assert.NotNull(Page("GuidePage"));
        // Guide is a singleton, so it is cleared here and later tests start with no guide running.
        Singleton<Guide>.GetInstance().Clear();
    }

    // The main quest completed in a battle waits; back in the city (the guide dungeon's way back) its reward opens
    [Fact]
    public void MainQuestCompletedInBattleOpensItsRewardBackInTheCity()
    {
        Game game = EnterMain();
        NetManager net = NetManager.getInstance();
        net.OnQuestMessage(Msg(Command.MSG_S2C_QUEST_ADD, 1, (byte)1));
        // Region 101 puts the player in battle. A completion that arrives there must wait and not
        // open the reward in the fight.
        game.ChangeRgn(101);
        Frames.Run(0.1f);
        net.OnQuestMessage(Msg(Command.MSG_S2C_QUEST_COMPLETE, 1, (byte)1));
        Assert.Null(Page("QuestRewardPage"));
        // Region 2 is the city. The reward held back in battle opens only after this move and its
        // frames.
        game.ChangeRgn(2);
        Frames.Run(0.1f);
        Assert.Equal("100", Text(Page("QuestRewardPage"), "Item/I0/Label"));
    }

    // Main screen "YouJian", "GetAll": each mail that the server marks read takes the next unread one, up to the last
    [Fact]
    public void MailGetAllReadsOneMailAfterAnother()
    {
        Game game = EnterMain();
        NetManager net = NetManager.getInstance();
        // mails 1 and 2 unread with money, 3 read: id, title, text, time, read, goods (id, count)
        net.OnMailMessage(Msg(Command.MSG_S2C_MAIL_INIT, (ushort)3, 1u, "a", "", 1765000000u, (byte)0, (ushort)1, 50000u,
            100u, 2u, "b", "", 1765000000u, (byte)0, (ushort)1, 50000u, 50u, 3u, "c", "", 1765000000u, (byte)1, (ushort)0));
        using Wire wire = new Wire();
        // Only what the client sends after the Wire is made reaches it, because its constructor
        // points the client at its own listener.
        Click(game.mainUI, "YouJian");
        Click(Page("Mail"), "GetAll");
        // GetAll sends a read for the first unread mail only. Mail 3 is already read and is never
        // sent.
        Assert.Equal(1u, wire.Next(Command.MSG_C2S_MAIL_READ).ReadUInt());
        net.OnMailMessage(Msg(Command.MSG_S2C_MAIL_REMARK, 1u));
        // The next read goes out only after the server's REMARK for the one before it.
        Assert.Equal(2u, wire.Next(Command.MSG_C2S_MAIL_READ).ReadUInt());
        net.OnMailMessage(Msg(Command.MSG_S2C_MAIL_REMARK, 2u));
        Assert.True(Page("Mail").Find("Grid/1/Got").gameObject.activeSelf);
        // This is 0 and not 1, because mail 3 came in already read.
        Assert.Equal(0, game.mainShape.GetUnReadMail());
    }

    // MSG_S2C_SHAPE_NEWDAY: the day's buys of an unlimited shop item come back (BoxMessagePage buys it) and the
    // arena's season ends on the coming Sunday
    [Fact]
    public void NewDayRefillsTheShopAndSetsTheArenaSeason()
    {
        Game game = EnterMain();
        NetManager net = NetManager.getInstance();
        // the login config: no seven-day, daily, flag, level or lottery rows; the shop: exp potion, 10 diamonds,
        // unlimited (-1); gamble multiple, no gamble costs, online rewards, march rows or server VIP data; no end times
        net.OnLoginMessage(Msg(Command.MSG_S2C_LOGIN_CONFIG, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0,
            (ushort)1, (byte)1, 20001u, (ushort)1, 10u, (short)-1, (byte)0, 1f, 1f, (ushort)0, (ushort)0, (ushort)0,
            (ushort)0, (ushort)0, (ushort)0, 0u, 0u, 0u, 0u));
        net.OnShapeMessage(Msg(Command.MSG_S2C_SHAPE_NEWDAY, (ushort)5, (ushort)0, (ushort)3));
        // This gives 100 of resource 50003 (diamonds, as the other tests' comments have it), more
        // than the shop item's 10.
        net.OnShapeMessage(Msg(Command.MSG_S2C_SHAPE_CHANGE_RESOURCE, 50003u, 100u));
        DateTime season = Singleton<PVPDataReader>.GetInstance().seasonClose;
        Assert.Equal(DayOfWeek.Sunday, season.DayOfWeek);
        // The season ends on the coming Sunday, so it is between 0 and 7 days after the server's
        // time.
        Assert.InRange((season - game.GetServerTime()).TotalDays, 0, 7);

        using Wire wire = new Wire();
        Click(game.mainUI, "Shop");
        Click(Page("ShopPage"), "Grid/20001/Buy");
        // Buy only opens the box. The goods' id is sent after its Confirm.
        Click(Page("BoxMessagePage"), "Confirm");
        Assert.Equal(20001u, wire.Next(Command.MSG_C2S_OTHER_BUY_GOODS).ReadUInt());
    }

    // The disintegrate machine (package "DisMechine"): after the server's decompose reply the page takes the next fill
    [Fact]
    public void DisintegrateMachineTakesTheNextFillAfterADecompose()
    {
        Game game = EnterMain();
        NetManager net = NetManager.getInstance();
        using Wire wire = new Wire();
        Click(game.mainUI, "ZhuangBei");
        Click(Page("GoodsPackagePage"), "DisMechine");
        Transform page = Page("DisintegrateMechinePage");
        Click(page, "QuickFill");
        Click(page, "Confirm");
        Assert.Equal(rifleID, wire.Next(Command.MSG_C2S_GOODS_DECOMPOSE).ReadGuid());
        // the rifle gone from the package (option 4, package 1), a second one gained, the decompose done
        net.OnGoodsMessage(Msg(Command.MSG_S2C_GOODS_OPERATE, (byte)4, (byte)1, rifleID));
        Guid second = Guid.NewGuid();
        // The new goods are 10101, the same item as EnterMain's rifle, so the second fill has one
        // to pick.
        net.OnGoodsMessage(Msg(Command.MSG_S2C_GOODS_OPERATE, (byte)1, (byte)1, second, 10101u, (ushort)1, (ushort)0));
        net.OnGoodsMessage(Msg(Command.MSG_S2C_GOODS_DECOMPOSE));
        // The page is given 1.2 seconds after the decompose reply before the next fill.
        Frames.Run(1.2f);
        Click(page, "QuickFill");
        Click(page, "Confirm");
        Assert.Equal(second, wire.Next(Command.MSG_C2S_GOODS_DECOMPOSE).ReadGuid());
    }

    // Strengthening the rifle takes the exp potions that the package holds (GoodsStrengthen.txt: one for level 0)
    [Fact]
    public void StrengthenCountsTheMaterialInThePackage()
    {
        Game game = EnterMain();
        // Five of goods 20001 go into package 1, the material counted on the strengthen page.
        NetManager.getInstance().OnGoodsMessage(Msg(Command.MSG_S2C_GOODS_OPERATE, (byte)1, (byte)1, Guid.NewGuid(),
            20001u, (ushort)5, (ushort)0));
        // This gives 1000 of resource 50000 (gold), so the cost in money does not stop the send.
        NetManager.getInstance().OnShapeMessage(Msg(Command.MSG_S2C_SHAPE_CHANGE_RESOURCE, 50000u, 1000u));
        using Wire wire = new Wire();
        Click(game.mainUI, "ZhuangBei");
        Click(Page("GoodsPackagePage").Find("Grid").GetChild(0), "Strengthen");
        Transform page = CloverUtils.FindChild(Page("GoodsPackagePage"), "StrengthenPage");
        // "5/1" means five held over the one that level 0 needs.
        Assert.Equal("5/1", page.Find("Items/I1/Icon").GetChild(0).GetComponent<UILabel>().text);
        Click(page, "Strengthen");
        Assert.Equal(rifleID, wire.Next(Command.MSG_C2S_GOODS_STRENGTHEN).ReadGuid());
    }

    // The server's strengthening to the top level (GoodsStrengthen.txt has no cost from +2) leaves the view with no
    // next cost, and the package's money shown again after it does not fail on the missing cost
    [Fact]
    public void StrengthenToTheTopLevelShowsNoNextCost()
    {
        Game game = EnterMain();
        Click(game.mainUI, "ZhuangBei");
        Click(Page("GoodsPackagePage").Find("Grid").GetChild(0), "Strengthen");
        string log = Log(() =>
        {
            NetManager.getInstance().OnGoodsMessage(Msg(Command.MSG_S2C_GOODS_UPDATE_PROPERTY, rifleID, (ushort)1,
                (ushort)2, 2f, 0f));
            // Two frames, both inside the captured log, so the money redrawn after the update runs
            // while its output is caught.
            Frames.Step(0.2f);
            Frames.Step(0.2f);
        });
        Assert.DoesNotContain("Exception", log);
        Transform page = CloverUtils.FindChild(Page("GoodsPackagePage"), "StrengthenPage");
        Assert.False(page.Find("Items").gameObject.activeSelf);
    }

    // Activities' treasure hunt "Start" digs and logs the gold it brings (BaseGet, shown as "x<gold>") as bought
    [Fact]
    public void TreasureDigLogsItsGold()
    {
        Game game = EnterMain();
        NetManager net = NetManager.getInstance();
        // int.MaxValue sets every bit of the system state below the sign bit.
        net.OnLoginMessage(Msg(Command.MSG_S2C_LOGIN_SYSTEM_STATE, int.MaxValue));
        using Wire wire = new Wire();
        Click(game.mainUI, "HuoDong");
        // GetGold is found with FindChild at any depth under the page, so Click's fixed path is
        // not used.
        CloverUtils.FindChild(Page("ActivityPage"), "GetGold").gameObject.SendMessage("OnClick");
        // no dig today, 2 map patches, the map reward not got
        net.OnOtherMessage(Msg(Command.MSG_S2C_OTHER_GOLD_EXCHANGE_PRE, (ushort)0, (ushort)2, (byte)0));
        Transform treasure = Page("ActivityPage").Find("BG_Right/TreasurePage");
        string strGold = Text(treasure, "BaseGet");
        Assert.StartsWith("x", strGold);
        string log = Log(() => Click(treasure, "Start"));
        wire.Next(Command.MSG_C2S_OTHER_GOLD_EXCHANGE);
        // The log line holds the gold exactly as shown, e.g. " x500 for ".
        Assert.Contains(" " + strGold + " for ", log);
    }

    // FailPage's "Strength" goes back to the city, where the "to be stronger" page opens the package from its own
    // button; the package's "Close" shows that page again
    [Fact]
    public void FailPageStrengthOpensThePackageFromToBeStronger()
    {
        Game game = EnterMain();
        // FailPage is made directly, with no battle behind it.
        Transform fail = UIFactory.Creator<FailPage>("UI/Battle/", "FailPage").transform;
        Click(fail, "Strength");
        Frames.Run(0.5f);
        Transform stronger = Game.GetInstance().GetUICamera().transform.Find("ToBeStrengethPage");
        // The "to be stronger" page stays hidden while the package opened from it is shown.
        Assert.False(stronger.gameObject.activeSelf);
        Click(Page("GoodsPackagePage"), "Close");
        Assert.True(stronger.gameObject.activeSelf);
    }

    // The main screen's Facebook button (a player of the default login) signs in and binds the account
    [Fact]
    public void FacebookButtonBindsTheSignedInAccount()
    {
        Platform platform = Platform.GetInstance();
        BaseDef.eLoginMode mode = platform.eLoginMode;
        // The default login mode is what this test needs, and the mode from before is kept to be
        // set again at the end.
        platform.InitSdk(BaseDef.eLoginMode.LM_DEFAULT);
        Game game = EnterMain();
        // This is the Facebook user id for the sign-in, set only for the click and cleared right
        // after it.
        Environment.SetEnvironmentVariable("CALRIVEX_FB_USER", "10001");
        using Wire wire = new Wire();
        Click(game.mainUI, "LM_FACEBOOK");
        Environment.SetEnvironmentVariable("CALRIVEX_FB_USER", null);
        UMessage band = wire.Next(Command.MSG_C2S_LOGIN_BIND);
        // the SDK signed out and not initialized, as at the start
        platform.sdk.Logout();
        // The static flag is reset by reflection, so a later InitSdk starts from an SDK that is
        // not initialized.
        typeof(Facebook.FB).GetProperty("IsInitialized").SetValue(null, false);
        platform.InitSdk(mode);
        // The asserts come after the SDK and the variable are restored, so a failing one leaves
        // neither changed for other tests.
        Assert.Equal((ushort)BaseDef.eLoginMode.LM_FACEBOOK, band.ReaduShort());
        Assert.Equal("10001", band.ReadString());
    }

    // Main screen "Union" in the union boss's time (12:00-14:00): the boss's news, at once, places it on its way;
    // "FightSB" sends the troop, whose attack ends the fight; its result gives the page back its "Back"
    [Fact]
    public void UnionBossFightEndsAndThePageGoesBack()
    {
        EnterMain();
        using Wire wire = new Wire();
        // 12.5 hours is 12:30, inside the boss's time of 12:00 to 14:00.
        Transform page = UnionWithBossAt(12.5);
        Click(page, "SelfBoss/FightSB");
        wire.Next(Command.MSG_C2S_UNION_BOSS_BATTLE_BEGIN);
        // Twenty seconds let the troop reach the boss and attack, which sends the battle's end.
        Frames.Run(20f);
        wire.Next(Command.MSG_C2S_UNION_BOSS_BATTLE_END);
        // rewards: union funds 100; hurt 800
        NetManager.getInstance().OnUnionMessage(Msg(Command.MSG_S2C_UNION_BOSS_BATTLE_END, (ushort)1, 50009u, 100u, 800u));
        Assert.Equal("800", Text(page, "BossResultTable/Hurt"));
        // The result table's collider must close it before "Back" can do anything.
        Click(page, "Collider4BossResult");
        Click(page, "Back");
        Frames.Step(0.02f);
        Assert.Null(Page("UnionPage"));
    }

    // In the first tenth of the boss's time the boss starts its way from its first point (index -1): the lines are
    // found then too
    [Fact]
    public void UnionBossNewsAtTheStartOfItsTimePlacesIt()
    {
        EnterMain();
        using Wire wire = new Wire();
        // 12.05 hours is 12:03, inside the first tenth of the two-hour time (12:00 to 12:12).
        Assert.NotNull(UnionWithBossAt(12.05).Find("SelfBoss/FightSB"));
    }

    // Main screen "Union" at that hour of the server's day, then the news of union boss 10011 fighting (hp 5000, no
    // revive wait)
    private static Transform UnionWithBossAt(double hours)
    {
        NetManager net = NetManager.getInstance();
        // DateTime.Today is local, and DateTimeOffset takes the machine's offset, so the seconds
        // sent stand for that local hour.
        DateTime time = DateTime.Today.AddHours(hours);
        net.OnShapeMessage(Msg(Command.MSG_S2C_SHAPE_SERVER_TIME, (uint)new DateTimeOffset(time).ToUnixTimeSeconds()));
        Click(Game.GetInstance().mainUI, "Union");
        Frames.Step(0.02f);
        Transform page = Page("UnionPage");
        net.OnUnionMessage(Msg(Command.MSG_S2C_UNION_BOSS_INFO, (byte)1, (ushort)10011, 5000u, 0u));
        // The page is given 0.2 seconds to place the boss from its news.
        Frames.Run(0.2f);
        return page;
    }
}
