/*
 * Shows another player's commander summary and six troop slots, looked up by GUID. InitPage caches
 * the labels and sprites and hides the page. UpdateView fills them from the PVP data and shows the
 * page only if that succeeds. It destroys the page instead if the player is unknown or filling
 * throws. Tapping Collider closes the page.
 */
using UnityEngine;
using System;

namespace CalriVex
{
    public class PlayerInfoPage : UIPage
    {
        private UILabel cmdName;
        private UILabel cmdLevel;
        private UILabel cmdFight;
        private UISprite cmdHead;
        private UISprite vipIcon;
        private UISprite hGirlHead;
        private GameObject troopRoot;

        public PlayerInfoPage()
            : base()
        {
        }

        public override void InitPage()
        {
            data.InitDM(this.gameObject);

            this.gameObject.transform.localPosition = new Vector3(0, 0, -4);

            cmdName = data.GetUIElem<UILabel>("CmdName");
            cmdLevel = data.GetUIElem<UILabel>("CmdLevel");
            cmdFight = data.GetUIElem<UILabel>("CmdFight");
            cmdHead = data.GetUIElem<UISprite>("CmdHead");
            hGirlHead = data.GetUIElem<UISprite>("GirlHead");
            vipIcon = data.GetUIElem<UISprite>("Vip");

            // VIP icon visibility follows a global setting, whichever player is shown.
            vipIcon.gameObject.SetActive(Singleton<GlobalConfig>.GetInstance().bVip);
           
            troopRoot = data.GetUIObject("troops");
            UIEventListener.Get(data.GetUIObject("Collider")).onClick = OnClick;

            this.gameObject.SetActive(false);
        }

        public override void DestroyPage()
        {
            GameObject.Destroy(this.gameObject);
        }

        public void UpdateView(System.Guid tagGuid)
        {
            PlayerInfo info =Singleton<PVPDataReader>.GetInstance().GetTagPlayerInfo(tagGuid);
            if (info == null)
            {
                Debug.LogError("获取GUID为" + tagGuid + "的玩家信息失败！");
                this.DestroyPage();
                return;
            }
            // Any exception while filling, such as a null inside info or a missing child object,
            // logs an error and destroys the page rather than showing it half filled.
            try
            {
                cmdName.text = info.cmdInfo.strName;
                cmdLevel.text = info.cmdInfo.nLevel.ToString();
                // A level of zero or below shows as an empty label.
                if (info.cmdInfo.nLevel <= 0)
                {
                    cmdLevel.text = "";
                }
                cmdFight.text = info.fight.ToString();

                // Fight of zero or below shows a string-table text instead of the number.
                if (info.fight <= 0)
                {
                    cmdFight.text = StringUtil.GetInstance().GetString(14, 110);
                }
                cmdHead.spriteName = info.headSprite;
                // The VIP sprite is named after the VIP level number; a level of 0 or below clears
                // it.
                if (info.cmdInfo.nVIP > 0)
                {
                    vipIcon.spriteName = info.cmdInfo.nVIP.ToString();
                }
                else
                {
                    vipIcon.spriteName = null;
                }
                var girlGoods = Singleton<GoodsReader>.GetInstance().FindGoods(info.hGirlID);
                // Without matching goods for hGirlID, the head sprite is cleared.
                hGirlHead.spriteName = girlGoods != null ? girlGoods.strImage : null;

                Transform child;
                UILabel label;
                UILabel pj;
                UILabel level;
                UISprite quality;
                UISprite sprite;

                // Always fills six slots, the first six children of troopRoot. Slots past the end
                // of troopList are cleared and given quality sprite "9".
                for (int i = 0; i < 6; ++i)
                {
                    child = troopRoot.transform.GetChild(i);
                    label = child.Find("Name").GetComponent<UILabel>();
                    pj = child.Find("PJ").GetComponent<UILabel>();
                    level = child.Find("Level").GetComponent<UILabel>();
                    quality = child.Find("Quality").GetComponent<UISprite>();
                    sprite = child.GetComponent<UISprite>();

                    if (i >= info.troopList.Count)
                    {
                        sprite.spriteName = null;
                        label.text = "";
                        pj.text = "";
                        level.text = "";
                        quality.spriteName = "9";
                    }
                    else
                    {
                        ArmyData army = info.troopList[i].armyData;
                        sprite.spriteName = army.strICon;
                        label.text = army.strName;
                        pj.text = "+" + army.PJ;
                        quality.spriteName = (army.XD - 1).ToString();
                        level.text = info.troopList[i].tagTPty.wLevel.ToString();
                    }
                }
            }
            catch 
            {
                Debug.LogError("指挥官信息页面刷新失败！");
                this.DestroyPage();
                return;
            }

            // Reached only when every field was filled without error.
            this.gameObject.SetActive(true);
        }

        private void OnClick(GameObject go)
        {
            if ("Collider" == go.name)
            {
                this.DestroyPage();
            }
        }
    }
}
