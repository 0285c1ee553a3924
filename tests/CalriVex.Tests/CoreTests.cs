using System;
using CalriVex;
using UnityEngine;
using USocket.Cmd;
using USocket.Messages;
using Xunit;

public class CoreTests
{
    // The raids page, opened as the dungeon page opens it: its InitPage shows the commander's stamina out of the config's cap
    [Fact]
    public void CreatorOpensAPageThatInitsAndFillsItsLabels()
    {
        Game game = TestWorld.Start();
        game.mainShape = new MainPlayer();
        game.mainShape.tagPPty.dwStrength = 40;
        SDPage page = UIFactory.Creator<SDPage>("UI/Dungeon/", "RaidsPage");
        Assert.Same(page.transform, game.GetUICamera().transform.Find("RaidsPage"));
        Assert.Equal("40/100", page.transform.Find("Tili/Number").GetComponent<UILabel>().text);
        // A stamina of 40 against a cap of 100 gives 0.4.
        Assert.Equal(0.4f, page.transform.Find("Tili").GetComponent<UISlider>().value);
    }

    [Fact]
    public void StringUtilReturnsTheTablesStringAsWritten()
    {
        TestWorld.Start();
        Assert.Equal("等级达到{0}级后开放", StringUtil.GetInstance().GetString(11u, 901u));
        Assert.Equal("Facebook", StringUtil.GetInstance().GetString(14, 3904));
    }

    [Fact]
    public void ShowTipsPutsItsTextOnTheTipUI()
    {
        Game game = TestWorld.Start();
        // Frames.Run(0.9f) below outlasts the 0.8 given here.
        game.ShowTips(StringUtil.GetInstance().GetString(11, 260), null, 0, true, 0.8f);
        // The tip is only on the UI after a frame has run.
        Frames.Step(0.02f);
        Assert.Equal("请输入账号", Tip(game).Find("Label").GetComponent<UILabel>().text);
        Assert.False(Tip(game).Find("Icon").gameObject.activeSelf);
        Frames.Run(0.9f);
        Assert.Null(Tip(game));
    }

    // The raids page under the dungeon page, as the dungeon page puts it: found while open, not once closed
    [Fact]
    public void GetUIObjByNameFindsAnOpenPage()
    {
        Game game = TestWorld.Start();
        game.mainShape = new MainPlayer();
        DungeonPage dungeon = UIFactory.Creator<DungeonPage>("UI/Dungeon/", "DungeonPage", true, true, false);
        SDPage raids = UIFactory.Creator<SDPage>("UI/Dungeon/", "RaidsPage");
        raids.transform.parent = dungeon.transform;
        Assert.Same(raids.gameObject, CloverUtils.GetUIObjByName("RaidsPage"));
        raids.DestroyPage();
        Assert.Null(CloverUtils.GetUIObjByName("RaidsPage"));
        Assert.Same(dungeon.gameObject, CloverUtils.GetUIObjByName("DungeonPage"));
    }

    // An ordinary tip replaces the ordinary ones still waiting, a forced one waits its turn; each stays its time;
    // quitting the game drops the tips with the pages
    [Fact]
    public void OrdinaryTipsReplaceWaitingOnesAndForcedTipsQueue()
    {
        Game game = TestWorld.Start();
        // These two are still queued when QuitGame runs. QuitGame must drop them, or they would
        // come before the tips below.
        game.AddForcePlayTips("left over");
        game.AddForcePlayTips("left over too");
        Frames.Step(0.02f);
        game.QuitGame();
        game.AddForcePlayTips("forced", "50003", 123456, true, 0.5f);
        game.ShowTips("first");
        game.ShowTips("second");
        Frames.Step(0.02f);
        Assert.Equal("forced", Tip(game).Find("Label").GetComponent<UILabel>().text);
        Assert.Equal("50003", Tip(game).Find("Icon").GetComponent<UISprite>().spriteName);
        // 123456 shows as x123K: whole thousands, with the remainder left out.
        Assert.Equal("x123K", Tip(game).Find("Icon/Count").GetComponent<UILabel>().text);
        // 0.55 outlasts the forced tip's 0.5. "first" was replaced by "second" while it waited, so
        // "second" comes next.
        Frames.Run(0.55f);
        Assert.Equal("second", Tip(game).Find("Label").GetComponent<UILabel>().text);
        Frames.Run(2.1f);
        Assert.Null(Tip(game));
    }

    // Widgets by name at any depth or by path; one added after InitDM is looked up under the page; a missing one is null
    [Fact]
    public void UIDataManagerFindsWidgetsUnderItsPage()
    {
        GameObject page = new GameObject("Page");
        GameObject panel = new GameObject("Panel");
        panel.transform.parent = page.transform;
        GameObject label = new GameObject("Name");
        label.AddComponent<UILabel>();
        label.transform.parent = panel.transform;
        UIDataManager data = new UIDataManager();
        data.InitDM(page);

        // This is added after InitDM and is still found, because the lookup goes under the page at
        // call time.
        GameObject item = new GameObject("Item");
        item.transform.parent = panel.transform;
        Assert.Same(label.GetComponent<UILabel>(), data.GetUIElem<UILabel>("Name"));
        Assert.Same(label, data.GetUIObject("Panel/Name"));
        Assert.Same(item, data.GetUIObject("Item"));
        Assert.Null(data.GetUIObject("Missing"));
    }

    // The server's clock an hour behind: the game's time follows it, the login time is the first one heard
    [Fact]
    public void ServerTimeFollowsTheServersClock()
    {
        Game game = TestWorld.Start();
        long now = DateTimeOffset.Now.ToUnixTimeSeconds() - 3600;
        DateTime server = DateTimeOffset.FromUnixTimeSeconds(now).LocalDateTime;
        // The message goes straight to NetManager, with no connection needed.
        NetManager.getInstance().OnShapeMessage(ServerTime(now));
        // The clock is checked only to within a second, which allows for the time that passes
        // between the two reads.
        Assert.InRange((game.GetServerTime() - server).TotalSeconds, 0, 1);
        // nextDay is midnight after the server's date.
        Assert.Equal(server.Date.AddDays(1), game.nextDay);

        NetManager.getInstance().OnShapeMessage(ServerTime(now + 600));
        // The server's time is 600 seconds later here. The game's time moves with it, while the
        // login time keeps the first message's.
        Assert.InRange((game.GetServerTime() - server).TotalSeconds, 600, 601);
        Assert.Equal(server, game.GetLoginTime());
    }

    // A feature opens once the dungeon the config names is passed, or at the config's level; closed, a tip says how
    [Fact]
    public void IsOpenFollowsTheConfiguredDungeonAndLevel()
    {
        Game game = TestWorld.Start();
        game.mainShape = new MainPlayer();
        // A second argument of 0 leaves LingDi shut and 3 opens it, so 0 does not count as passed.
        game.mainShape.AddDungeon(1102, 0);
        Assert.False(CloverUtils.IsOpen("LingDi"));
        game.mainShape.AddDungeon(1102, 3);
        Assert.True(CloverUtils.IsOpen("LingDi"));

        game.mainShape.tagPPty.wLevel = 9;
        Assert.False(CloverUtils.IsOpen("Gate", true));
        Frames.Step(0.02f);
        // This is string (11, 901), "等级达到{0}级后开放", with the configured level 10 in place of {0}.
        Assert.Equal("等级达到10级后开放", Tip(game).Find("Label").GetComponent<UILabel>().text);
        game.mainShape.tagPPty.wLevel = 10;
        Assert.True(CloverUtils.IsOpen("Gate"));
    }

    private static Transform Tip(Game game)
    {
        return game.GetUICamera().transform.Find("Tips");
    }

    private static UMessage ServerTime(long dwNow)
    {
        UMessage msg = new UMessage((uint)Command.MSG_S2C_SHAPE_SERVER_TIME);
        // The cast keeps the low 32 bits of the seconds.
        msg.Add((uint)dwNow);
        return msg;
    }
}
