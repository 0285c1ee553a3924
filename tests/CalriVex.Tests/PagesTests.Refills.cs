using System;
using CalriVex;
using UnityEngine;
using USocket.Cmd;
using Xunit;

// Lists filled again or from the player's state: the chapters' locks, the arena exchange refreshed, the workers'
// page data sent again
public partial class PagesTests
{
    // Main screen "FuBen": a chapter with an open dungeon shows no lock, a chapter with none shows its lock
    [Fact]
    public void ChapterListLocksTheChaptersWithNoOpenDungeon()
    {
        Game game = EnterMain();
        // The only passed dungeon is 1102, so chapter 2 has no open dungeon and keeps its lock.
        NetManager.getInstance().OnLoginMessage(Msg(Command.MSG_S2C_LOGIN_PLAYER_QUEST, (ushort)1, 1102, (byte)3,
            (short)2, (ushort)0));
        Click(game.mainUI, "FuBen");
        Frames.Run(0.5f);
        Transform grid = Page("ChapterSelectPage").Find("Grid");
        Assert.False(grid.Find("1/Locked").gameObject.activeSelf);
        Assert.True(grid.Find("2/Locked").gameObject.activeSelf);
    }

    // The arena exchange's list refreshed by the server's used counts keeps one row an entry
    [Fact]
    public void ArenaExchangeRefreshedKeepsOneRowAnEntry()
    {
        EnterMain();
        PVPExchangePage page = UIFactory.Creator<PVPExchangePage>("UI/PVP/", "PVPExchangePage", true, true, false);
        Transform grid = page.transform.Find("ExchangeListView/Grid");
        // The rows are counted before the refresh, which must neither add rows nor drop them.
        int nRows = grid.childCount;
        NetManager.getInstance().OnPVPMessage(Msg(Command.MSG_S2C_ASYN_GOODS_EXCHANGE_PRE, (ushort)0));
        Assert.Equal(nRows, grid.childCount);
    }

    // The workers' page data comes each time the page opens: a rescue sent again is kept once
    [Fact]
    public void CaptureInfoSentAgainKeepsEachRescueOnce()
    {
        EnterMain();
        Guid girl = Guid.NewGuid();
        // Each send has a fresh first guid but the same rescued guid, and one entry must be kept
        // for it.
        for (int i = 0; i < 2; i++)
        {
            NetManager.getInstance().OnCaptureMessage(Msg(Command.MSG_S2C_CAPTURE_INFO, (ushort)0, (ushort)0,
                (ushort)0, (ushort)1, Guid.NewGuid(), "Golf", 0u, girl, 60001u, (ushort)0));
        }
        Assert.Single(Singleton<BorderlandsReader>.GetInstance().dicRescue);
    }
}
