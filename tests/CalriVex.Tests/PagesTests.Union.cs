using System;
using CalriVex;
using UnityEngine;
using USocket.Cmd;
using Xunit;

// The union's own page (UnionManagePage), reached from the main screen's "Union" once the player's union is created
public partial class PagesTests
{
    // "Build", "Mend": the mend bought is logged at the cost that the page shows for it (UnionMend.txt: the first,
    // 100 diamonds), not at the next one's
    [Fact]
    public void UnionMendLogsTheCostShown()
    {
        Game game = EnterMain();
        NetManager net = NetManager.getInstance();
        // This gives 1000 diamonds, more than the mend's 100.
        net.OnShapeMessage(Msg(Command.MSG_S2C_SHAPE_CHANGE_RESOURCE, 50003u, 1000u));
        using Wire wire = new Wire();
        Click(game.mainUI, "Union");
        Frames.Step(0.02f);
        // the union created (guid, name, level, wealth, defence, icon, occupied, members, leader), the player its
        // leader (guid, name, level, sex, military rank, fight, VIP, post, points)
        net.OnUnionMessage(Msg(Command.MSG_S2C_UNION_CREATE, Guid.NewGuid(), "Owls", (ushort)1, 0u, 1000u, (ushort)0,
            (byte)0, (ushort)1, "Commander", (ushort)1, game.mainShape.ID, "Commander", (ushort)10, (byte)1, (ushort)1,
            0u, (ushort)0, (byte)1, 0u));
        Transform manage = CloverUtils.FindChild(Page("UnionPage"), "UnionManagePage");
        Click(manage, "Build");
        // The cost is read before Mend, since after the buy the page shows the next one's cost.
        string cost = Text(manage, "BuildDeffence/MendCost");
        Assert.Equal("100", cost);
        string log = Log(() => Click(manage, "BuildDeffence/Mend"));
        wire.Next(Command.MSG_C2S_UNION_DEFEND);
        // The line ends at NewLine, so a longer number starting with the same digits would not
        // pass.
        Assert.Contains("Union_Mend x1 for " + cost + Environment.NewLine, log);
    }
}
