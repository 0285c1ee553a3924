/*
 * Builds one line per entry in the game's briefing list when the page opens. Entries with
 * autoState 1 get a Go button that closes the page and triggers the matching button on the main
 * UI. Lines are named by list index, which OnGo uses to look the entry back up.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CalriVex
{
    /// <summary>
    /// 简报界面：列出简报，可自动前往的简报点击后到主界面对应的功能
    /// </summary>
    public class ShortInfoPage : UIPage
    {
        private UIGrid grid;

        public override void InitPage()
        {
            data.InitDM(gameObject);

            grid = data.GetUIElem<UIGrid>("Grid");
            UIEventListener.Get(data.GetUIObject("Close")).onClick = OnClick;

            List<BaseDef.tagShortInfo> list = Game.GetInstance().shortInfoList;
            // Lines here are always instantiated and never reused, because the page is built once.
            for (int i = 0; i < list.Count; i++)
            {
                GameObject line = ResourcesManager.GetInstance().Load("UI/Chat/ShortInfoLine") as GameObject;
                line = NGUITools.AddChild(grid.gameObject, line);
                line.name = i.ToString();
                line.transform.Find("Icon").GetComponent<UISprite>().spriteName = list[i].icon;
                line.transform.Find("Text").GetComponent<UILabel>().text = list[i].strText;
                // The time is shown as month-day and 24-hour time.
                line.transform.Find("Time").GetComponent<UILabel>().text = list[i].infoTime.ToString("MM-dd HH:mm");

                GameObject go = line.transform.Find("Go").gameObject;
                go.SetActive(list[i].autoState == 1);
                UIEventListener.Get(go).onClick = OnGo;
            }
            grid.repositionNow = true;
        }

        public override void DestroyPage()
        {
            Destroy(gameObject);
        }

        //autoWay是主界面上的功能按钮名
        private void OnGo(GameObject go)
        {
            // The entry is read before DestroyPage, looked up by index, so the list must still be
            // in the order used when the lines were built.
            string autoWay = Game.GetInstance().shortInfoList[int.Parse(go.transform.parent.name)].autoWay;
            DestroyPage();
            Game.GetInstance().mainUI.AutoClick(autoWay);
        }

        private void OnClick(GameObject go)
        {
            if ("Close" == go.name)
            {
                DestroyPage();
            }
        }
    }
}
