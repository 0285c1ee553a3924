using System.IO;
using CalriVex;
using UnityEngine;

// Where the engine and data tests start: the start object (made once, as the player makes it: a second one would
// load the tables twice), no page open, PlayerPrefs in a fresh folder
static class TestWorld
{
    public static Game Start()
    {
        Application.persistentDataPath = Directory.CreateTempSubdirectory("CalriVex").FullName;
        Game game = Game.GetInstance();
        // The one start object is reset rather than remade, and the frame lets the quit take
        // effect.
        game.StopAllCoroutines();
        game.QuitGame();
        Frames.Step(0.02f);
        return game;
    }
}
