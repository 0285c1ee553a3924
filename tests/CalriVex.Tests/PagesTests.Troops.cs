using System;
using CalriVex;
using UnityEngine;
using USocket.Cmd;
using Xunit;

// The troops' own pages, reached from the main screen's "BingZhong" (TroopPackagePage) as the program joins them
public partial class PagesTests
{
    // TroopShowPage "Inherit", "TroopL" → the troop that gives; "Inherit" short of the gold it costs shows 金币不足 and
    // sends nothing; at no cost, "Inherit" twice before the success popup is tapped: both are sent, and the popup's
    // level text, kept once, throws nothing
    [Fact]
    public void InheritTwiceBeforeThePopupIsTappedThrowsNothing()
    {
        Game game = EnterMain();
        // a second troop, to give: 1012, level 4, not fighting
        NetManager.getInstance().OnLoginMessage(Msg(Command.MSG_S2C_LOGIN_PLAYER_ARMY, (ushort)2, (ushort)1011, (ushort)1,
            (byte)0, troopID, (byte)1, 0u, 100u, (ushort)0, (ushort)1012, (ushort)4, (byte)0, Guid.NewGuid(), (byte)0, 0u,
            100u, (ushort)0));
        Click(game.mainUI, "BingZhong");
        Click(Page("TroopPackagePage").Find("Grid").GetChild(0), "0");
        Click(Page("TroopShowPage"), "Inherit");
        Frames.Run(0.1f);
        Transform inherit = Page("TroopInheritPage");
        using Wire wire = new Wire();
        Click(inherit, "TroopL");
        Frames.Run(0.1f);
        Transform select = Page("TroopSelect4InheritPage");
        Click(select.Find("Grid").GetChild(0), "0");
        Click(select, "Confirm");
        // Choosing the giving troop asks the server for the cost first.
        wire.Next(Command.MSG_C2S_ARMY_QUEST_INHERIT);
        // the server's cost, 500 gold, with none in the bag: the tip alone, nothing is sent
        NetManager.getInstance().OnTroopMessage(Msg(Command.MSG_S2C_ARMY_QUEST_INHERIT, 40u, 500u, 0.5f, (ushort)3,
            Guid.Empty, Guid.Empty));
        Click(inherit, "Inherit");
        Frames.Run(0.1f);
        Assert.Equal(StringUtil.GetInstance().GetString(11, 60), Text(Page("Tips"), "Label"));
        // A failed Inherit puts nothing into the popup's texts.
        Assert.Empty(inherit.GetComponent<TroopInheritPage>().oprateSucessShowPage.dicText);
        // This is the same reply with a cost of 0, so Inherit can now be sent.
        NetManager.getInstance().OnTroopMessage(Msg(Command.MSG_S2C_ARMY_QUEST_INHERIT, 40u, 0u, 0.5f, (ushort)3,
            Guid.Empty, Guid.Empty));
        string log = Log(() =>
        {
            // The second click comes while the first one's popup is still up.
            Click(inherit, "Inherit");
            Click(inherit, "Inherit");
        });
        wire.Next(Command.MSG_C2S_ARMY_INHERIT);
        wire.Next(Command.MSG_C2S_ARMY_INHERIT);
        Assert.DoesNotContain("Exception", log);
    }
}
