/*
 * Tests advance simulated time through Frames and check a singleton component, a per-second timer,
 * a settings button and a timed opening sequence; UI tests first call TestWorld.Start, whose
 * returned Game supplies the UI camera.
 */
using CalriVex;
using UnityEngine;
using Xunit;

// An MBSingleton that counts its frames
public class Ticker : MBSingleton<Ticker>
{
    /// <summary>
    /// Incremented once per Update, so it counts frames run since the instance appeared.
    /// </summary>
    public int nFrames;

    void Update()
    {
        nFrames++;
    }
}

public class EngineTests
{
    [Fact]
    public void MBSingletonMakesOneObjectThatFramesUpdate()
    {
        Ticker ticker = Ticker.GetInstance();
        Assert.Same(ticker, Ticker.GetInstance());
        // GetInstance also places the component on a GameObject named after the type.
        Assert.Same(ticker, GameObject.Find("Ticker").GetComponent<Ticker>());
        Frames.Run(1f, 0.1f);
        // One second in 0.1-second steps gives ten Update calls.
        Assert.Equal(10, ticker.nFrames);
    }

    [Fact]
    public void TimerUtilsCountsDownASecondAtATime()
    {
        TimerUtils timer = TimerUtils.GetInstance();
        timer.SetTimer("EngineTests", 3);
        Frames.Run(2.5f);
        // Set to 3, only two whole-second ticks fit in 2.5 seconds, leaving 1.
        Assert.Equal(1f, timer.GetTimer("EngineTests"));
        Frames.Run(1f);
        Assert.Equal(0f, timer.GetTimer("EngineTests"));
        // The timer stops at 0 and its key stays registered.
        Assert.True(timer.Exsit("EngineTests"));
    }

    [Fact]
    public void SettingsPageMusicButtonTurnsMusicOffAndOn()
    {
        TestWorld.Start();
        SettingsPage page = UIFactory.Creator<SettingsPage>("UI/", "SettingsPage", true, true, false);
        Frames.Step(0.02f);
        GameObject music = page.transform.Find("Music").gameObject;

        // The first click mutes music and saves that choice; the second restores both.
        music.SendMessage("OnClick");
        Assert.False(Singleton<SaveData>.GetInstance().IsPlayMusic());
        Assert.Equal(0f, MusicController.GetInstance().audio.volume);

        music.SendMessage("OnClick");
        Assert.True(Singleton<SaveData>.GetInstance().IsPlayMusic());
        Assert.Equal(1f, MusicController.GetInstance().audio.volume);
    }

    // Invokes set in Awake, run on a hidden object, not before their time; Destroy makes == null
    [Fact]
    public void OpeningShowsAfterASecondAndHandsOverToItsSecondPart()
    {
        Game game = TestWorld.Start();
        OpeningStartCG cg = UIFactory.Creator<OpeningStartCG>("UI/CG/", "CG_01_Panel");
        Frames.Run(0.9f);
        Assert.False(cg.gameObject.activeSelf);
        Frames.Run(0.2f);
        Assert.True(cg.gameObject.activeSelf);

        Frames.Run(9f);
        Assert.False(cg == null);
        Frames.Run(0.2f);
        // The panel destroys itself between 10.1 and 10.3 seconds and hands over to CG_02_Panel.
        Assert.True(cg == null);
        Assert.NotNull(game.GetUICamera().transform.Find("CG_02_Panel").GetComponent<OpeningEndCG>());
    }
}
