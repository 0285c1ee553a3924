/*
 * Shows the player's friend list and its actions: InitPage wires the buttons and calls
 * UpdateFriend, which fills the grid from mainShape.mapFriend by reusing existing rows, adding
 * rows from a prefab and destroying leftovers. Each row is named after its map key, and its delete
 * and private-chat buttons read that name from their parent. Deleting goes through a confirmation
 * box, with the name kept in delPName between OnDel and SureToDelFriend. The add-friend input is
 * toggled by one button and sent by Confirm after a friend-limit check.
 */
using UnityEngine;

using BaseDef;





using USocket.Messages;

namespace CalriVex
{
    public class FriendPage : UIPage
    {
        UILabel friendnum;

        UIGrid grid;


        GameObject addfriend;
        UIInput inputfriend;
        GameObject oldgo;

        UIDataManager textManager;


        /// <summary>
        /// Default shown limit, replaced by the VIP level's friendLimit in UpdateFriend when that
        /// VIP entry exists.
        /// </summary>
        uint MAX_FRIENDS = 20;

        /// <summary>
        /// Holds the friend chosen in OnDel, because the message box callback takes no arguments.
        /// </summary>
        string delPName;

        public FriendPage()
        {

            textManager = new UIDataManager();
        }

        public override void  InitPage()
        {

            data.InitDM(gameObject);
            data.GetUIElem<UITexture>("Texture").MakeFullScreenPixel(1280);

            friendnum = data.GetUIElem<UILabel>("friendnum");
            grid = data.GetUIElem<UIGrid>("Grid");
            addfriend = data.GetUIObject("inputfriend");
            inputfriend = data.GetUIElem<UIInput>("inputfriend");
            UIEventListener.Get(data.GetUIObject("Confirm")).onClick = OnConfirm;
            UIEventListener.Get(data.GetUIObject("Return")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("AddFriend")).onClick = OnAdd;
            addfriend.SetActive(false);
            UpdateFriend();
        }
         
       

 


           




        public override void DestroyPage() 
        { 
        Object.Destroy(gameObject);
        
        }


        void OnClick(GameObject go)
        {
            if ("Return" == go.name)
            {
                this.DestroyPage();
                if (Game.GetInstance().mainUI)
                {
                    Game.GetInstance().mainUI.gameObject.SetActive(true);
                    Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.ACHIEVEMENT_MARK);
                }
            }


         
        }

        void OnConfirm(GameObject go)
        {
            // Hides the input first, so it closes even when the limit check stops the request.
            addfriend.SetActive(false);
            var q = Singleton<QuestManager>.GetInstance().FindVip(Game.GetInstance().mainShape.tagPPty.wVIP);
            // At or above the VIP friend limit only a tip shows; an empty input sends nothing.
            if (Game.GetInstance().mainShape.mapFriend.Count >= q.friendLimit)
            {
                string str = StringUtil.GetInstance().GetString(11u, 172u);
                Game.GetInstance().ShowTips(str, null, 0, true, 0.8f);
                return;
            }
            if (!string.IsNullOrEmpty(inputfriend.value))
            {
                NetManager.getInstance().SendAddFriendMsg(inputfriend.value);
            }

        }


        void OnAdd(GameObject go)
        {
            if (addfriend.activeSelf)
            {
                addfriend.SetActive(false);
            }
            else {
                addfriend.SetActive(true);
            }


        }

        void OnDel(GameObject go)
        {
           

               // Delete buttons are direct children of a row named after the friend, so the
               // parent's name is the friend key.
               delPName = go.transform.parent.name;
                string content = StringUtil.GetInstance().GetString(14u, 707u);

                content = string.Format(content, go.transform.parent.name);

                CloverUtils.OpenMessageBox(content, BaseDef.MSGBOX_TYPE.NORMAL, this.SureToDelFriend, null);
            

        }
        void SureToDelFriend()
        {
            NetManager.getInstance().SendDelFriendMsg(delPName);
        }


        void OnPmFriend(GameObject go)
        {


            // Private chat with an offline friend is refused with a tip.
            if (!Game.GetInstance().mainShape.FindFriend(go.transform.parent.name).bOnline)
            {
                string str = StringUtil.GetInstance().GetString(11u, 164u);
                Game.GetInstance().ShowTips(str, null, 0, true, 0.8f);
                return;

            }


            ChatPage page = UIFactory.Creator<ChatPage>("UI/Chat", "ChatPage", true, true, false);
            page.strPrivate = go.transform.parent.name;
            page.cChannel = 1;
            // An existing private conversation is refreshed on channel 1; otherwise AddChatText
            // starts one for this friend.
            if (Game.GetInstance().privateChatMap.ContainsKey(page.strPrivate))
            {
                page.RefreshList(page.cChannel, true);
            }

            else
            {
                Game.GetInstance().AddChatText(1, Game.GetInstance().mainShape.name, null, go.transform.parent.name);

            }

            // Hides this page and gives the chat page this object as parent.
            page.parent = gameObject;
            gameObject.SetActive(false);
        }


        public void UpdateFriend()
        {
            int index = 0;
            int cout = grid.transform.childCount;
            var data = Game.GetInstance().mainShape.mapFriend;
            foreach (var d in data)
            {
                GameObject line = null;
                // Reuses existing rows first, so 5 rows and 3 friends reuse rows 0 to 2 and the
                // loop below destroys rows 3 and 4.
                if (index < cout)
                {
                    line = grid.transform.GetChild(index).gameObject;
                }
                else
                {
                    line = ResourcesManager.GetInstance().Load("UI/Friend/FriendItemLine") as GameObject;

                    textManager.InitText(line);
                    line = NGUITools.AddChild(grid.transform.gameObject, line);


                }
                index++;
                // The row name is the map key, which OnDel and OnPmFriend read back through the
                // buttons' parent.
                line.name = d.Key;
                UIEventListener.Get(line).onClick = this.OnClickItem;


                FillFriendData(line, d.Value);

            }

            for (; index < cout; index++)
            {
                Object.Destroy(grid.transform.GetChild(index).gameObject);
            }

            grid.repositionNow = true;

            var vip = Singleton<QuestManager>.GetInstance().FindVip(Game.GetInstance().mainShape.tagPPty.wVIP);
            if (vip != null)
            {
                MAX_FRIENDS = vip.friendLimit;
            }

            friendnum.text = data.Count.ToString() + "/" + MAX_FRIENDS.ToString();



        }


        void OnClickItem(GameObject go)
        {
            // Turns off the previous row's highlight before showing this one, so at most one row
            // looks selected.
            if (this.oldgo != null)
            {
                this.oldgo.transform.FindChild("Information/Selected").gameObject.SetActive(false);
            }
                go.transform.FindChild("Information/Selected").gameObject.SetActive(true);
                go.transform.Find("Information/Selected").GetComponent<UITexture>().UpdateVisibility(true);

                oldgo = go;
        }


        void FillFriendData(GameObject line, tagFriend friend)

        {
            var imFriendIcon = line.transform.Find("Information/Head").GetComponent<UISprite>();
            imFriendIcon.spriteName = int.Parse(Singleton<MilitaryrankReader>.GetInstance().GetPlayerHeadIconSquare(friend.nMilitaryRank, friend.cSex)).ToString();
            // Offline friends get a gray head icon.
            if (!friend.bOnline)
            {
                imFriendIcon.color = Color.gray;
            }

            line.transform.Find("BG_Man").gameObject.SetActive(false);
            line.transform.Find("BG_Woman").gameObject.SetActive(false);
            // Sex 1 and 2 each turn on one background; any other value leaves both off and only
            // logs.
            if (friend.cSex == 1)
            {
                line.transform.Find("BG_Man").gameObject.SetActive(true);
            }
            else if (friend.cSex == 2)
            {
                line.transform.Find("BG_Woman").gameObject.SetActive(true);
            }
            else
            {
                Debug.Log("人妖没有背景图片！");
            }




            var imVip = line.transform.Find("Information/VIP").GetComponent<UISprite>();
            imVip.spriteName = friend.nVIP.ToString();
            // The VIP badge is visible only while the global bVip setting is on.
            imVip.gameObject.SetActive(Singleton<GlobalConfig>.GetInstance().bVip);



            var htName = line.transform.Find("Information/Name").GetComponent<UILabel>();
            htName.text = friend.strName;


            var htlevel = line.transform.Find("Information/Level").GetComponent<UILabel>();
            htlevel.text = friend.nLevel.ToString();




           var htfight = line.transform.Find("Information/Fight").GetComponent<UILabel>();
            htfight.text = friend.nFight.ToString();



            var htrecently = line.transform.Find("Information/Recentiy").GetComponent<UILabel>();

            // Offline friends show their last login time, online ones a fixed text.
            if (!friend.bOnline)
            {
                htrecently.text = Game.GetInstance().mainShape.GetLastLoginTime(friend.lastLoginTime);
            }
            else
            {
                htrecently.text = StringUtil.GetInstance().GetString(14u, 713u);

            }



            GameObject delFriend = line.transform.Find("RemoveFriend").gameObject;

            UIEventListener.Get(delFriend).onClick = this.OnDel;
            GameObject pmFriend = line.transform.Find("PrivateFriend").gameObject;
            UIEventListener.Get(pmFriend).onClick = this.OnPmFriend;
        }





    } 
}
