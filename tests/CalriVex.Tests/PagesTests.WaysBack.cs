using CalriVex;
using UnityEngine;
using USocket.Cmd;
using Xunit;

// The ways back of issue 23: after a capture's battle, and the shooting range's "Back"
public partial class PagesTests
{
    // The range's "Back" opens the hire page in the hire scene, whose boxes it finds: its own "Back" goes to the city
    [Fact]
    public void RangeBackOpensAHirePageThatGoesBackToTheCity()
    {
        Game game = EnterMain();
        Click(game.mainUI, "GuYong");
        Click(Page("NewHirePage"), "Resource");
        Frames.Run(0.5f);
        Click(Page("DBAPage"), "Back");
        Frames.Run(0.5f);
        Click(Page("NewHirePage"), "Back");
        Frames.Step(0.02f);
        Assert.Null(Page("NewHirePage"));
        Assert.True(game.mainUI.gameObject.activeSelf);
    }
}
