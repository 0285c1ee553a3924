/*
 * Shows one border town's level panel: its name with the level, the outputs at the current and
 * next level, and the level-up cost items with held against needed counts. UpdateView fills all of
 * it and records the town id, the level and whether every cost is covered. OnClick's Up branch
 * uses those recorded values to refuse at max level or when short of items, or to send the
 * level-up request and close. Closing the page also sets isClick on BorderlandsPage.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
namespace CalriVex
{
    /// <summary>
    ///边疆城镇界面
    /// </summary>
    public class BorderInfoPage : UIPage
    {
        Transform reward0, reward1, levelUp, arrow;
        UILabel borderName;
        byte cID;
        byte curLevel;
        /// <summary>
        /// Set by UpdateView only when GetCost returns a dictionary, and true only if every listed
        /// cost is covered by the held count.
        /// </summary>
        bool isCanUpdate;
        public BorderInfoPage()
            : base()
        {
            isCanUpdate = false;
        }
        public override void InitPage()
        {
            data.InitDM(gameObject);
            gameObject.transform.localPosition = new Vector3(0, 0, -2);
            reward0 = data.GetUIObject("Reward0").transform;
            reward1 = data.GetUIObject("Reward1").transform;
            levelUp = data.GetUIObject("LevelUp").transform;
            arrow = data.GetUIObject("Arrow").transform;
            borderName = data.GetUIElem<UILabel>("BorderName");
            UIEventListener.Get(data.GetUIObject("Back")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Up")).onClick = OnClick;
        }
        public override void DestroyPage()
        {
            UnityEngine.Object.Destroy(gameObject);
        }
        /// <summary>
        /// Hides every child of the three containers first, so slots that this level leaves unused
        /// stay hidden. Each dictionary entry then shows slots I0, I1 and on in enumeration order.
        /// </summary>
        public void UpdateView(byte id, byte currentLevel)
        {
            cID = id;
            curLevel = currentLevel;
            //重置
            int i = 0;
            for (; i < reward0.childCount; ++i)
            {
                reward0.GetChild(i).gameObject.SetActive(false);
            }
            for (i = 0; i < reward1.childCount; ++i)
            {
                reward1.GetChild(i).gameObject.SetActive(false);
            }
            for (i = 0; i < levelUp.childCount; ++i)
            {
                levelUp.GetChild(i).gameObject.SetActive(false);
            }
            //重置结束
            borderName.text = Singleton<BorderlandsReader>.GetInstance().GetBorderName(id) + "Lv." + currentLevel;
            Dictionary<uint, int> oper = Singleton<BorderlandsReader>.GetInstance().GetOutput(id, currentLevel);
            if (oper != null)
            {
                i = 0;
                foreach (var pair in oper)
                {
                    reward0.Find("I" + i).gameObject.SetActive(true);
                    Goods temp = Singleton<GoodsReader>.GetInstance().FindGoods(pair.Key);
                    reward0.Find("I" + i + "/Sprite").GetComponent<UISprite>().spriteName = temp.strImage;
                    reward0.Find("I" + i + "/Label").GetComponent<UILabel>().text = CloverUtils.FormatShow((uint)pair.Value);
                    ++i;
                }
            }
            // Output at currentLevel + 1: each filled slot also shows its arrow A{i}, and the
            // arrows after the filled count up to A2 are hidden; two entries show A0 and A1 and
            // hide A2.
            oper = Singleton<BorderlandsReader>.GetInstance().GetOutput(id, (byte)(currentLevel + 1));
            if (oper != null)
            {
                i = 0;
                foreach (var pair in oper)
                {
                    reward1.Find("I" + i).gameObject.SetActive(true);
                    Goods temp = Singleton<GoodsReader>.GetInstance().FindGoods(pair.Key);
                    reward1.Find("I" + i + "/Sprite").GetComponent<UISprite>().spriteName = temp.strImage;
                    reward1.Find("I" + i + "/Label").GetComponent<UILabel>().text = CloverUtils.FormatShow((uint)pair.Value);
                    arrow.Find("A"+i).gameObject.SetActive(true);
                    ++i;
                }
                for (; i < 3; ++i)
                {
                    arrow.Find("A" + i).gameObject.SetActive(false);
                }
            }
            oper = Singleton<BorderlandsReader>.GetInstance().GetCost(id, currentLevel);
            if (oper != null)
            {
                i = 0;
                isCanUpdate = true;
                foreach (var pair in oper)
                {
                    levelUp.Find("I" + i).gameObject.SetActive(true);
                    Goods temp = Singleton<GoodsReader>.GetInstance().FindGoods(pair.Key);
                    uint bag = Game.GetInstance().mainShape.FindGoodsINResPkg(pair.Key);
                    // enough decides both the green or red markup and isCanUpdate; a single short
                    // item blocks the upgrade.
                    bool enough = bag >= pair.Value;
                    if (!enough)
                        isCanUpdate = false;
                    levelUp.Find("I" + i + "/Sprite").GetComponent<UISprite>().spriteName = temp.strImage;
                    // Substring(1) drops the first character of each FormatShow result; the label
                    // reads the held count coloured by enough, a white slash, then the needed
                    // count.
                    levelUp.Find("I" + i + "/Label").GetComponent<UILabel>().text = (enough ? "[00ff00]" : "[ff0000]") +
                        CloverUtils.FormatShow(bag).Substring(1) + "[ffffff]/" + CloverUtils.FormatShow((uint)pair.Value).Substring(1);
                    ++i;
                }
            }
        }
        void OnClick(UnityEngine.GameObject go)
        {
            if ("Back" == go.name)
            {
                gameObject.SetActive(false);
                CloverUtils.GetUIObjByName("BorderlandsPage").GetComponent<BorderlandsPage>().isClick = true;
                return;
            }
            if ("Up" == go.name)
            {
                // Max level is checked before the items, so a town at max level shows that tip
                // even when every cost is covered.
                if (Singleton<BorderlandsReader>.GetInstance().isMaxLevel(cID, curLevel))
                {
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 200),null,0,true,0.8f);
                    return;
                }
                if (isCanUpdate)
                {
                    // After sending, BorderlandsPage is asked to DelyUpdate if it is found, and
                    // the page then closes through the Back branch, which also sets isClick.
                    NetManager.getInstance().SendBorderLevelup(cID);
                    UnityEngine.GameObject border = CloverUtils.GetUIObjByName("BorderlandsPage");
                    if (border)
                        border.GetComponent<BorderlandsPage>().DelyUpdate();
                    else
                        Debug.Log("更新失败！");
                    OnClick(data.GetUIObject("Back"));
                    return;
                }
                // Reached when isCanUpdate is false, meaning at least one cost item is short.
                Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 41), null, 0, true, 0.8f);
            }
        }
    }
}
