using CalriVex;
using UnityEngine;
using USocket.Cmd;
using Xunit;

// The ways back: after a capture's or a borderland rob's battle, the shooting range's "Back", the troop store's
// technology page
public partial class PagesTests
{
    // A rescue (or an arrest) over, the way back to the city goes on through the borderlands to the workers' page
    [Fact]
    public void CaptureBattleEndLeadsBackToTheWorkersPage()
    {
        EnterMain();
        NetManager net = NetManager.getInstance();
        // the borderlands open (dungeon 1102 passed: 3 stars, 2 times left, no resets); no troop in training,
        // borderland 1 taken at stage 1, today's income not taken
        net.OnLoginMessage(Msg(Command.MSG_S2C_LOGIN_PLAYER_QUEST, (ushort)1, 1102, (byte)3, (short)2, (ushort)0));
        net.OnLoginMessage(Msg(Command.MSG_S2C_LOGIN_MANOR_INFO, (ushort)0, (ushort)1, (ushort)1, (ushort)1, (byte)1,
            (byte)0));
        Battlefield.GetInstance().pktype = Battlefield.PK_TYPE.PK_CAPTURE_RESCUE;
        // ForceEnd ends the battle as lost, which opens FailPage.
        Battlefield.GetInstance().ForceEnd();
        Click(Page("FailPage"), "Close");
        // Half a second lets the way back to the city pass on to the workers' page.
        Frames.Run(0.5f);
        Assert.True(Page("HWorkerPage").gameObject.activeSelf);
    }

    // A borderland revenge over, won or lost, the way back to the city opens the borderlands, where its result shows
    [Theory]
    [InlineData(false, "复仇失败，获得以下物品：")]
    [InlineData(true, "复仇成功，获得以下物品：")]
    public void BorderRevengeEndLeadsBackToTheBorderlandsAndItsResult(bool bWin, string strMsg)
    {
        EnterMain();
        NetManager net = NetManager.getInstance();
        net.OnLoginMessage(Msg(Command.MSG_S2C_LOGIN_PLAYER_QUEST, (ushort)1, 1102, (byte)3, (short)2, (ushort)0));
        Battlefield battle = Battlefield.GetInstance();
        battle.pktype = Battlefield.PK_TYPE.PK_BORDER_PVP;
        if (bWin)
        {
            // A win is set before BattleEnd. The loss goes through ForceEnd and its FailPage,
            // which must be closed.
            battle.isWin = true;
            battle.BattleEnd();
        }
        else
        {
            battle.ForceEnd();
            Click(Page("FailPage"), "Close");
        }
        // the loot: 600 gold
        net.OnBorderlandsMessage(Msg(Command.MSG_S2C_MANOR_BATTLE_END, (ushort)1, 50000u, 600));
        // Three seconds let the borderlands open and show the result.
        Frames.Run(3f);
        Transform page = Page("BorderlandsPage");
        Assert.True(page.gameObject.activeSelf);
        Assert.Equal(strMsg, Text(page, "Msg"));
    }

    // The range's "Back" opens the hire page in the hire scene, whose boxes it finds: its own "Back" goes to the city
    [Fact]
    public void RangeBackOpensAHirePageThatGoesBackToTheCity()
    {
        Game game = EnterMain();
        Click(game.mainUI, "GuYong");
        // "Resource" opens the shooting range, DBAPage.
        Click(Page("NewHirePage"), "Resource");
        Frames.Run(0.5f);
        Click(Page("DBAPage"), "Back");
        Frames.Run(0.5f);
        Click(Page("NewHirePage"), "Back");
        Frames.Step(0.02f);
        Assert.Null(Page("NewHirePage"));
        Assert.True(game.mainUI.gameObject.activeSelf);
    }

    // The troop store's "Technology" opens the technology page in its place, whose "Back" shows the store again
    [Fact]
    public void TroopStoreTechnologyLeadsBackToTheStore()
    {
        Game game = EnterMain();
        Click(game.mainUI, "BingZhong");
        Transform store = Page("TroopPackagePage");
        Click(store, "Technology");
        Assert.False(store.gameObject.activeSelf);
        Click(Page("TroopTechnologyPage"), "Back");
        Frames.Step(0.02f);
        Assert.True(store.gameObject.activeSelf);
        Assert.Null(Page("TroopTechnologyPage"));
    }
}
