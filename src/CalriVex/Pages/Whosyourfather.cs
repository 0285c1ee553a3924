/*
 * A small GM console. The GM button toggles the console, and Run sends the typed text to the
 * server as a script, except for one keyword that flips Game's thereisnospoon flag locally. Empty
 * input is ignored, and the input is cleared after each run.
 */
using UnityEngine;

namespace CalriVex
{
    /// <summary>
    /// GM命令台：命令交给服务器执行，thereisnospoon在本地开关全部副本
    /// </summary>
    public class Whosyourfather : UIPage
    {
        private GameObject console;
        private UIInput input;

        public override void InitPage()
        {
            data.InitDM(gameObject);

            console = data.GetUIObject("Console");
            input = data.GetUIElem<UIInput>("Input");
            UIEventListener.Get(data.GetUIObject("GM")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Run")).onClick = OnClick;
            console.SetActive(false);
        }

        public override void DestroyPage()
        {
            Destroy(gameObject);
        }

        private void OnClick(GameObject go)
        {
            if ("GM" == go.name)
            {
                console.SetActive(!console.activeSelf);
            }
            else if ("Run" == go.name)
            {
                string text = input.value;
                if (string.IsNullOrEmpty(text))
                {
                    return;
                }
                if ("thereisnospoon" == text)
                {
                    // Entering the keyword toggles the flag each time, so entering it twice
                    // restores the first value. Nothing is sent to the server.
                    Game.GetInstance().thereisnospoon = !Game.GetInstance().thereisnospoon;
                }
                else
                {
                    NetManager.getInstance().SendRunScript(text);
                }
                input.value = "";
            }
        }
    }
}
