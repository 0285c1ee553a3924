/*
 * Builds and drives the gate challenge page: InitPage looks up the widgets, wires every button to
 * one name-based OnClick, fills the player's own fight value on the three difficulty panels and
 * then calls Refresh. Refresh redraws the gate number, star counts, drop list, buffs and
 * difficulty head icons from QuestManager.stGate and the GT4 singleton. UpdateItems and
 * UpdateFight fill the per-difficulty drop item and enemy fight value. SetActive switches the view
 * between the info panel and the difficulty panels. Closing or confirming a reset tears the page
 * down through DestroyPage, which also clears shared GT4 and NetManager state.
 */
using System.Collections.Generic;
using UnityEngine;
using USocket.Messages;
using System.Linq;
using System;

namespace CalriVex
{

    public class GatePage : UIPage
    {

        public GameObject parent = null;
        /// <summary>
        /// The three difficulty panels; index 0..2 stands for difficulty 1..3 in every loop and in
        /// the messages sent from OnClick.
        /// </summary>
        GameObject[] hard;

        public GameObject info = null;
        GameObject grid = null;

        public GameObject rewardNotice;

        Dictionary<ushort, List<RewardData>> dicReward;

        UILabel buff;
        UILabel starNum;
        UILabel starCost;
        UILabel curStar;

        /// <summary>
        /// Tens and units digit sprites of the gate number, set in Refresh.
        /// </summary>
        UISprite num0;
        UISprite num1;

        public GatePage()
        {
            // Allocated here so InitPage can store the panels by index; it needs exactly three
            // entries.
            hard = new GameObject[3];
        }

        public override void InitPage()
        {


            data.InitDM(gameObject);


            // Every button, including each panel's QuickFight child, routes to OnClick, which
            // picks the action from the clicked object's name, so these names must match the
            // checks there.
            UIEventListener.Get(data.GetUIObject("Close")).onClick = this.OnClick;
            hard[0] = data.GetUIObject("Hard1");
            UIEventListener.Get(hard[0]).onClick = this.OnClick;
            UIEventListener.Get(hard[0].transform.Find("QuickFight1").gameObject).onClick = this.OnClick;
            hard[1] = data.GetUIObject("Hard2");
            UIEventListener.Get(hard[1]).onClick = this.OnClick;
            UIEventListener.Get(hard[1].transform.Find("QuickFight2").gameObject).onClick = this.OnClick;
            hard[2] = data.GetUIObject("Hard3");
            UIEventListener.Get(hard[2]).onClick = this.OnClick;
            UIEventListener.Get(hard[2].transform.Find("QuickFight3").gameObject).onClick = this.OnClick;
            UIEventListener.Get(data.GetUIObject("Get")).onClick = this.OnClick;
            UIEventListener.Get(data.GetUIObject("Buy")).onClick = this.OnClick;
            UIEventListener.Get(data.GetUIObject("Rank")).onClick = this.OnClick;
            UIEventListener.Get(data.GetUIObject("Star")).onClick = this.OnClick;
            UIEventListener.Get(data.GetUIObject("Collider4Every")).onClick = this.OnClick;



            dicReward = Singleton<GateRewardReader>.GetInstance().GetRewardData();
            info = data.GetUIObject("Info");
            grid = data.GetUIObject("Grid");
            buff = data.GetUIElem<UILabel>("Buff_label");
            num0 = data.GetUIElem<UISprite>("Num0");
            num1 = data.GetUIElem<UISprite>("Num1");


            starNum = data.GetUIElem<UILabel>("NumHoldDia");
            starCost = data.GetUIElem<UILabel>("NumNeedDia");
            curStar = data.GetUIElem<UILabel>("star_label");

            // Star reward effect, shown or hidden by StarRewardJudge.
            rewardNotice = gameObject.transform.Find("Effect/fx/fx001").gameObject;


            var power = Game.GetInstance().mainShape.GetTotalFight();
            for (int i = 0; i < hard.Length; i++)
            {
                // Difficulty panels start hidden, as does the info panel below; SetActive later
                // chooses which side is visible.
                hard[i].SetActive(false);

                // Puts the player's own total fight value on each panel; the enemy value is filled
                // by UpdateFight.
                hard[i].transform.Find("FtSelf" + (i + 1) + "/Numb").GetComponent<UILabel>().text = power.ToString();

            }
            info.SetActive(false);

            this.Refresh();
        }

        public override void DestroyPage()
        {
            // Resets shared GT4 result, sounds and item cache and the NetManager battle-ready
            // flags before destroying the object, since those singletons outlive this page.
            NetManager.getInstance().isHideTips = false;


            Singleton<GT4>.GetInstance().cLastResult = -1;
            Singleton<GT4>.GetInstance().StopSounds();

            Singleton<GT4>.GetInstance().dicCurrentGateAllItems.Clear();

            NetManager.getInstance().isBattleReadyPage = false;
            NetManager.getInstance().isSendBattleReadyFlag = false;

            UnityEngine.Object.Destroy(gameObject);
        }

        public void SetActive(bool isPass)
        {
            gameObject.SetActive(isPass);
            //开启
            info.SetActive(isPass);
            for (int i = 0; i < hard.Length; i++)
            {
                // Difficulty panels are the opposite of the info panel: with true only the info
                // panel shows, with false only the three difficulties.
                hard[i].SetActive(!isPass);
            }
        }

        void OnClick(GameObject go)
        {
            var gate = Singleton<QuestManager>.GetInstance().stGate;
            if ("Close" == go.name || "Collider4Every" == go.name)
            {
                Singleton<GT4>.GetInstance().DestroyEnemy();
                DestroyPage();
                Game.GetInstance().Return2Scene(false);
                Battlefield.GetInstance().pktype = Battlefield.PK_TYPE.PK_NULL;
                UIFactory.Creator<ActivityPage>("UI/Activity/", "ActivityPage", true, true, false);
                return;
            }
            else if ("Star" == go.name)
            {
                GateRewardPage page = UIFactory.Creator<GateRewardPage>("UI/Activity/", "RewardPage", true, true, false);
                NetManager.getInstance().isHideTips = false;

                page.gameObject.transform.localPosition = new Vector3(0, 0, -2);


            }
            else if ("Hard1" == go.name)
            {
                // Difficulty buttons only send the battle-ready request with their difficulty
                // number; the page stays open.
                NetManager.getInstance().SendGateBattleReady(1);
                return;
            }
            else if ("Hard2" == go.name)
            {
                NetManager.getInstance().SendGateBattleReady(2);
                return;
            }
            else if ("Hard3" == go.name)
            {
                NetManager.getInstance().SendGateBattleReady(3);
                return;
            }
            else if (go.name.StartsWith("QuickFight"))
            {
                // Quick fight needs VIP level 1 or more and either a cleared current difficulty or
                // a gate number no higher than wMaxLevel; any other case falls through to the tip
                // below.
                if (Game.GetInstance().mainShape.tagPPty.wVIP >= 1)
                {
                    if(Singleton<GT4>.GetInstance().IsPass(Singleton<GT4>.GetInstance().wDiff) || gate.nGateID <= Singleton<GT4>.GetInstance().wMaxLevel)
                    {
                        // Takes the difficulty from the last character of the name, so
                        // "QuickFight2" gives 2; it only works for single-digit suffixes.
                        var gateID = Convert.ToUInt16(go.name[go.name.Length-1].ToString());
                        NetManager.getInstance().IHateGate(gateID);
                        return;
                    }
                }
                //通关的或者如果当前可打的到此关卡
                Game.GetInstance().AddForcePlayTips(StringUtil.GetInstance().GetString(11u, 142u), null, 0, true, 0.8f);
                return;
            }



            else if ("Get" == go.name)
            {
                // With an empty drop list a tip is shown instead of the reset confirmation.
                if (gate.listgoods.Count <= 0)
                {
                    string content1 = StringUtil.GetInstance().GetString(11u, 140u);
                    Game.GetInstance().AddForcePlayTips(content1, null, 0, true, 0.8f);
                    return;
                }


                string content = StringUtil.GetInstance().GetString(14u, 817u);

                // OnYesClick runs only if the player confirms the message box.
                CloverUtils.OpenMessageBox(content, BaseDef.MSGBOX_TYPE.NORMAL, OnYesClick, null);
                return;
            }
            else if ("Buy" == go.name)
            {

                // Buying a buff needs at least nextBCost spare stars; with wUseStar 3 and
                // nextBCost 5 only the tip appears.
                if (Singleton<GT4>.GetInstance().wUseStar < Singleton<GT4>.GetInstance().nextBCost)
                {
                    string content1 = StringUtil.GetInstance().GetString(11u, 1301u);
                    Game.GetInstance().AddForcePlayTips(content1, null, 0, true, 0.8f);
                    return;
                }

                NetManager.getInstance().SendGateBuyBuff();

                return;
            }

            else if ("Rank" == go.name)
            {
                // Hides this page and passes it to the rank page as parent; the rank type is set
                // before Creator runs.
                this.gameObject.SetActive(false);
                UIFactory.cRankPage = BaseDef.eRankType.RT_GATE;
                var GameRankPage = UIFactory.Creator<RankPage>("UI/Rank/", "GameRankPage", true, true, false);

                GameRankPage.parent = this.gameObject;
            }
        }

        void OnYesClick()
        {
            var gate = Singleton<QuestManager>.GetInstance().stGate;
            // Clears bSend and the battle type, destroys the page, sends the reset with 1 and
            // returns to the scene with true; cLastResult is set to -1 again after DestroyPage.
            gate.bSend = false;
            Battlefield.GetInstance().pktype = Battlefield.PK_TYPE.PK_NULL;
            DestroyPage();
            NetManager.getInstance().SendGateReset(1);
            Singleton<GT4>.GetInstance().DestroyEnemy();
            Game.GetInstance().Return2Scene(true);
            Singleton<GT4>.GetInstance().currentPos = new Vector3(-2000, 3, 64);
            Singleton<GT4>.GetInstance().cLastResult = -1;

        }
        //刷新数据
        public void Refresh()
        {
            var gate = Singleton<QuestManager>.GetInstance().stGate;
            // Splits the gate number into two digit sprites, e.g. gate 27 gives "2" and "7";
            // numbers above 99 would give a tens value above 9.
            num0.spriteName = (gate.nGateID / 10).ToString();
            num1.spriteName = (gate.nGateID % 10).ToString();

            starNum.text = Singleton<GT4>.GetInstance().wUseStar.ToString() + "/" + gate.nCurStar;
                starCost.text = "X" + Singleton<GT4>.GetInstance().nextBCost;
            curStar.text = "X" + gate.nCurStar.ToString();

            StarRewardJudge();

            for (int i = 0; i < grid.transform.childCount; i++)
            {
                // Unity defers Destroy to the end of the frame, so indexing children while
                // destroying them still visits every old row.
                GameObject.Destroy(grid.transform.GetChild(i).gameObject);
            }

            // Goods are shown two per line, so 5 goods give CeilToInt(2.5) = 3 lines, and the last
            // line has only its left slot.
            var lineCount = Mathf.CeilToInt(gate.listgoods.Count / 2.0f);


            for (int i = 0; i < lineCount; i++)
            {
                GameObject line = ResourcesManager.GetInstance().Load("UI/Activity/GateLine") as GameObject;
                line = NGUITools.AddChild(grid, line);

                //odd 
                var IconObj = line.transform.Find("I1");
                // The right slot starts hidden and is turned on only when a second item exists for
                // this line.
                IconObj.gameObject.SetActive(false);

                //even
                var goods = Singleton<GoodsReader>.GetInstance().FindGoods(gate.listgoods[i * 2].nGoodsID);
                line.transform.Find("I0/Icon").GetComponent<UISprite>().spriteName = goods.strImage;
                line.transform.Find("I0/Icon").GetChild(0).GetComponent<UILabel>().text = "x" + gate.listgoods[i * 2].nCount;
                // The count label is renamed to the goods index, and the icon gets
                // CloverUtils.OnClick4Item as its click handler.
                line.transform.Find("I0/Icon").GetChild(0).gameObject.name = goods.dwIndex.ToString();
                UIEventListener.Get(line.transform.Find("I0/Icon").gameObject).onClick = CloverUtils.OnClick4Item;

                if (i * 2 + 1 < gate.listgoods.Count)
                {
                    var goods2 = Singleton<GoodsReader>.GetInstance().FindGoods(gate.listgoods[i * 2 + 1].nGoodsID);
                    line.transform.Find("I1/Icon").GetComponent<UISprite>().spriteName = goods2.strImage;
                    line.transform.Find("I1/Icon").GetChild(0).GetComponent<UILabel>().text = "x" + gate.listgoods[i * 2 + 1].nCount;
                    line.transform.Find("I1/Icon").GetChild(0).gameObject.name = goods2.dwIndex.ToString();
                    line.transform.Find("I1").gameObject.SetActive(true);
                    UIEventListener.Get(line.transform.Find("I1/Icon").gameObject).onClick = CloverUtils.OnClick4Item;
                }

            }

            // Asks UIGrid to lay out the newly added lines.
            grid.GetComponent<UIGrid>().repositionNow = true;



            buff.text = "";
            foreach (var m in gate.dicBuff)
            {
                if (m.Value != 0)
                {
                    // Lists only non-zero buffs as colored name and percent, e.g. a value of 0.15
                    // shows as 15%.
                    buff.text += "[d47a43]" + m.Key + "[57fc4a]" + Math.Round(m.Value * 100) + "%" + "\n";
                }
            }
            for (ushort i = 1; i <= 3; i++)
            {
                // Difficulty i (1..3) sets the head icon of panel i-1 for the current gate.
                hard[i - 1].transform.FindChild("Head").GetComponent<UISprite>().spriteName = Singleton<GateDataReader>.GetInstance().GetICon(Singleton<QuestManager>.GetInstance().stGate.nGateID,i);
            }
        }


        /// <summary>
        /// 星星奖励判断
        /// </summary>
        public void StarRewardJudge()
        {
          // Shows the reward effect only when GateRewardReader reports a claimable star reward.
          var flag = Singleton<GateRewardReader>.GetInstance().CanGetReward();
            
            rewardNotice.SetActive(flag);
        }

        /// <summary>
        /// 刷新关卡挑战掉落物品数据
        /// </summary>
        public void UpdateItems()
        {
            for (UInt16 i = 1; i <= 3; i++)
            {
                // dicCurrentGateAllItems must hold keys 1, 2 and 3; a missing key makes the
                // Dictionary indexer throw.
                var goods = Singleton<GoodsReader>.GetInstance().FindGoods(Singleton<GT4>.GetInstance().dicCurrentGateAllItems[i].nGoodsID);
                var tItem = hard[i - 1].transform.Find("Item").GetComponent<UISprite>();

                tItem.spriteName = goods.strImage;
                tItem.gameObject.transform.GetChild(0).GetComponent<UILabel>().text = "x" + Singleton<GT4>.GetInstance().dicCurrentGateAllItems[i].nCount;
                tItem.gameObject.transform.GetChild(0).GetComponent<UILabel>().gameObject.name = goods.dwIndex.ToString();
                UIEventListener.Get(tItem.gameObject).onClick = CloverUtils.OnClick4Item;
            }
        }

        //刷新关卡挑战战斗力数据
        public void UpdateFight(UMessage msg)
        {
            // Message layout: a count, then per entry a hero number, a hero count and that many
            // hero IDs; every ID is read even when the entry has no panel, so the read position
            // stays correct.
            var gate = msg.ReaduShort();
            for (UInt16 i = 0; i < gate; i++)
            {
                var heroNumber = msg.ReaduShort();

                UInt32 totalFight = 0;
                var heroCount = msg.ReaduShort();
                for (int j = 0; j < heroCount; j++)
                {
                    var heroID = msg.ReaduShort();

                    // Enemy fight is the sum of each hero's army fight value from ArmyDataReader.
                    totalFight += Singleton<ArmyDataReader>.GetInstance().GetArmyFight(heroID);
                }
                // Entries past the third panel are parsed but not shown.
                if (i < hard.Length)
                {
                    hard[i].transform.Find("FtEnemy" + (i + 1) + "/Numb").GetComponent<UILabel>().text = totalFight.ToString();

                    //for 星星奖励预览
                    string rewardStar = "Texture/Background/Frame_" + (heroNumber + Singleton<GT4>.GetInstance().wDiff - 1) + "star";

                    UITexture star = hard[i].transform.Find("Texture_" + (i + 1) + "Star").GetComponent<UITexture>();
                    star.mainTexture = ResourcesManager.GetInstance().Load(rewardStar) as Texture;
                    star.alphaTexture = ResourcesManager.GetInstance().Load(rewardStar + "_a") as Texture;
                }
            }



        }
    }


}
