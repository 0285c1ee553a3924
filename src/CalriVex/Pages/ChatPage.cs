/*
 * A chat window that shows one channel's history at a time, plus a list of private-chat partners
 * in the PM channel. RefreshList is the hub: it stores the channel both here and on Game, shows
 * input and send only for world and PM, repaints the channel buttons and refills the rows from
 * chatMap or privateChatMap. Rows are pooled grid children that are reused by index and hidden
 * when surplus. Picking a world-chat name either shows cached info from mapStrenger or calls
 * CheckIfPlayerExits. The PM button calls SendAddChat, and AddNewPMPlayer completes the addition
 * of a partner.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalriVex
{
    /// <summary>
    /// 聊天界面：按频道列出聊天记录，私聊频道列出私聊对象
    /// </summary>
    public class ChatPage : UIPage
    {
        /// <summary>
        /// Each button's GameObject name must equal the enum member name. InitPage finds the
        /// buttons by that name, and OnChannelClick parses it back with Enum.Parse.
        /// </summary>
        private static readonly BaseDef.CHAT_DATA[] channels = new BaseDef.CHAT_DATA[]
        {
            BaseDef.CHAT_DATA.CHAT_DATA_WORLD, BaseDef.CHAT_DATA.CHAT_DATA_PM,
            BaseDef.CHAT_DATA.CHAT_DATA_SYSTEM, BaseDef.CHAT_DATA.CHAT_DATA_ORDINARY
        };

        public GameObject parent;
        //当前频道
        public byte cChannel;
        //当前私聊对象
        public string strPrivate;

        private UIGrid chatGrid;
        private UIGrid pmGrid;
        private UIInput input;
        private GameObject send;
        private UIScrollBar scroll;
        private GameObject playerInfo;
        //世界频道中点选的玩家
        private string strSelect;

        public override void InitPage()
        {
            data.InitDM(gameObject);

            chatGrid = data.GetUIElem<UIGrid>("ChatGrid");
            pmGrid = data.GetUIElem<UIGrid>("PMGrid");
            input = data.GetUIElem<UIInput>("Input");
            send = data.GetUIObject("Send");
            scroll = data.GetUIElem<UIScrollBar>("ScrollBar");
            playerInfo = data.GetUIObject("PlayerInfo");
            // Stays hidden until info for a selected player is found in ShowPlayerInfo.
            playerInfo.SetActive(false);

            UIEventListener.Get(data.GetUIObject("Back")).onClick = OnClick;
            UIEventListener.Get(send).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("PM")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Collider4PlayerInfo")).onClick = OnClick;
            //频道按钮以频道名命名
            for (int i = 0; i < channels.Length; i++)
            {
                UIEventListener.Get(data.GetUIObject(channels[i].ToString())).onClick = OnChannelClick;
            }

            // Starts on the channel last stored on Game, which RefreshList updates on every
            // switch.
            cChannel = Game.GetInstance().cChatChannel;
            //打开者创建后才设置频道和私聊对象
            DelyUpdate();
        }

        public override void DestroyPage()
        {
            Destroy(gameObject);
        }

        protected override void UpdateView4Dely()
        {
            // Passes false, so a delayed refresh leaves the scroll position as it is.
            RefreshList(cChannel, false);
        }

        //私聊对象在线，开始私聊
        public void AddNewPMPlayer()
        {
            if (string.IsNullOrEmpty(strPrivate))
            {
                return;
            }
            // AddChatText is called, with the main player's name, null text and strPrivate, only
            // when that partner has no history yet.
            if (!Game.GetInstance().privateChatMap.ContainsKey(strPrivate))
            {
                Game.GetInstance().AddChatText((byte)BaseDef.CHAT_DATA.CHAT_DATA_PM, Game.GetInstance().mainShape.name, null, strPrivate);
            }
            // Redraws the stored channel rather than forcing PM, with the scroll reset.
            RefreshList(Game.GetInstance().cChatChannel, true);
        }

        //刷新频道的聊天记录，bReset为真时滚到最新
        public void RefreshList(byte channel, bool bReset)
        {
            cChannel = channel;
            Game.GetInstance().cChatChannel = channel;

            bool bPM = channel == (byte)BaseDef.CHAT_DATA.CHAT_DATA_PM;
            bool bWorld = channel == (byte)BaseDef.CHAT_DATA.CHAT_DATA_WORLD;
            // Sending is offered only on world and PM; the system and ordinary channels have no
            // input here.
            input.gameObject.SetActive(bPM || bWorld);
            send.SetActive(bPM || bWorld);
            pmGrid.gameObject.SetActive(bPM);
            ShowSelect();

            List<BaseDef.tagChat> list = null;
            if (bPM)
            {
                RefreshPMList();
                if (!string.IsNullOrEmpty(strPrivate))
                {
                    // With no partner chosen, list stays null and an empty history is shown.
                    Game.GetInstance().privateChatMap.TryGetValue(strPrivate, out list);
                }
            }
            else
            {
                Game.GetInstance().chatMap.TryGetValue(channel, out list);
            }
            // A missing entry is drawn as an empty list, which hides every pooled row.
            FillChatList(list ?? new List<BaseDef.tagChat>());

            ShowPlayerInfo();

            if (bReset)
            {
                scroll.value = 1;
            }
        }

        private void ShowSelect()
        {
            for (int i = 0; i < channels.Length; i++)
            {
                GameObject btn = data.GetUIObject(channels[i].ToString());
                // The active channel's background gets sprite 02 and the others get 01. For
                // example, when cChannel is PM, only the PM button shows 02.
                btn.transform.Find("Background").GetComponent<UISprite>().spriteName = (byte)channels[i] == cChannel ? "02" : "01";
            }
        }

        private void FillChatList(List<BaseDef.tagChat> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                GameObject line = GetLine(chatGrid, i, "UI/Chat/ChatLine");
                // Rows are named by index. OnNameClick reads the label text, not the row name.
                line.name = i.ToString();

                GameObject name = line.transform.Find("Name").gameObject;
                name.GetComponent<UILabel>().text = list[i].strSendName;
                line.transform.Find("Text").GetComponent<UILabel>().text = list[i].strText;
                line.transform.Find("Time").GetComponent<UILabel>().text = list[i].infoTime.ToString("HH:mm");
                // Assigning onClick replaces any handler left on a reused row instead of adding a
                // second one.
                UIEventListener.Get(name).onClick = OnNameClick;
            }
            // Surplus rows from a longer earlier list are hidden, not destroyed. For example, with
            // 5 children and 3 messages, children 3 and 4 are hidden.
            for (int i = list.Count; i < chatGrid.transform.childCount; i++)
            {
                chatGrid.transform.GetChild(i).gameObject.SetActive(false);
            }
            // Rows were shown, hidden or added, so the grid is asked to lay them out again.
            chatGrid.repositionNow = true;
        }

        private void RefreshPMList()
        {
            int i = 0;
            foreach (string name in Game.GetInstance().privateChatMap.Keys)
            {
                GameObject line = GetLine(pmGrid, i, "UI/Chat/PMLine");
                // The row is named after the partner, so OnPMPlayerClick can take the partner from
                // go.name.
                line.name = name;
                line.transform.Find("Name").GetComponent<UILabel>().text = name;
                line.transform.Find("Selected").gameObject.SetActive(name == strPrivate);
                UIEventListener.Get(line).onClick = OnPMPlayerClick;
                i++;
            }
            // Continues from the partner count to hide any leftover rows.
            for (; i < pmGrid.transform.childCount; i++)
            {
                pmGrid.transform.GetChild(i).gameObject.SetActive(false);
            }
            pmGrid.repositionNow = true;
        }

        //第i行，没有则从预制体添加
        private GameObject GetLine(UIGrid grid, int i, string path)
        {
            // Callers ask for 0, 1, 2 in order, so when i equals childCount the new row is
            // appended at index i and child index keeps matching i.
            if (i < grid.transform.childCount)
            {
                GameObject line = grid.transform.GetChild(i).gameObject;
                line.SetActive(true);
                return line;
            }
            return NGUITools.AddChild(grid.gameObject, ResourcesManager.GetInstance().Load(path) as GameObject);
        }

        //点选的玩家信息到了才显示
        private void ShowPlayerInfo()
        {
            tagPlayerInfo info = null;
            // Info is looked up in mainShape.mapStrenger by name. With no selection, or no entry
            // for that name, the panel is hidden.
            if (strSelect == null || !Game.GetInstance().mainShape.mapStrenger.TryGetValue(strSelect, out info))
            {
                playerInfo.SetActive(false);
                return;
            }
            playerInfo.SetActive(true);
            playerInfo.transform.Find("Head").GetComponent<UISprite>().spriteName = Singleton<MilitaryrankReader>.GetInstance().GetPlayerHeadIconSquare(info.nMilitaryRank, info.cSex);
            playerInfo.transform.Find("Name").GetComponent<UILabel>().text = info.strName;
            playerInfo.transform.Find("Level").GetComponent<UILabel>().text = info.nLevel.ToString();
            playerInfo.transform.Find("VIP").GetComponent<UILabel>().text = "VIP" + info.nVIP;
        }

        private void OnChannelClick(GameObject go)
        {
            // go.name is expected to be a CHAT_DATA member name, as set up in InitPage.
            BaseDef.CHAT_DATA channel = (BaseDef.CHAT_DATA)Enum.Parse(typeof(BaseDef.CHAT_DATA), go.name);
            // Switching channel drops the selected player, so RefreshList hides its info panel.
            strSelect = null;
            RefreshList((byte)channel, true);
        }

        private void OnPMPlayerClick(GameObject go)
        {
            strPrivate = go.name;
            RefreshList((byte)BaseDef.CHAT_DATA.CHAT_DATA_PM, true);
        }

        private void OnNameClick(GameObject go)
        {
            // The name comes from the label text, which is the strSendName that FillChatList
            // displayed.
            string name = go.GetComponent<UILabel>().text;
            // Names can be picked only in world chat; empty names and the main player's own name
            // are ignored.
            if (cChannel != (byte)BaseDef.CHAT_DATA.CHAT_DATA_WORLD || string.IsNullOrEmpty(name) || name == Game.GetInstance().mainShape.name)
            {
                return;
            }
            strSelect = name;
            if (Game.GetInstance().mainShape.mapStrenger.ContainsKey(name))
            {
                ShowPlayerInfo();
            }
            else
            {
                //回复到了会刷新本界面
                NetManager.getInstance().CheckIfPlayerExits(name);
            }
        }

        private void OnClick(GameObject go)
        {
            if ("Back" == go.name)
            {
                DestroyPage();
                if (parent != null)
                {
                    // Back destroys this page, then shows parent again if one was set.
                    parent.SetActive(true);
                }
            }
            else if ("Send" == go.name)
            {
                string text = input.value;
                if (string.IsNullOrEmpty(text))
                {
                    return;
                }
                // On every channel other than PM, the main player's own name is passed as the
                // receiver.
                string revName = Game.GetInstance().mainShape.name;
                if (cChannel == (byte)BaseDef.CHAT_DATA.CHAT_DATA_PM)
                {
                    if (string.IsNullOrEmpty(strPrivate))
                    {
                        return;
                    }
                    revName = strPrivate;
                }

                // Blocked words are masked before sending, so SendChat receives the text with
                // asterisks in their place.
                text = Singleton<QNMLGB>.GetInstance().QNMLGB2HEHE(text);
                NetManager.getInstance().SendChat(cChannel, revName, text);
                // The input is cleared only after a send. Empty input, or PM with no partner,
                // returns earlier and keeps the text.
                input.value = "";
            }
            else if ("PM" == go.name)
            {
                //问服务器对方是否在线，在线则回来加入私聊
                strPrivate = strSelect;
                // The picked name becomes strPrivate, which AddNewPMPlayer reads later.
                strSelect = null;
                playerInfo.SetActive(false);
                NetManager.getInstance().SendAddChat(strPrivate);
            }
            else if ("Collider4PlayerInfo" == go.name)
            {
                // Clicking outside the info panel clears the selection and closes the panel.
                strSelect = null;
                playerInfo.SetActive(false);
            }
        }
    }
}
