/*
 * Shows a troop's current stats beside a preview of its next grade, checks the level and goods the
 * upgrade needs, and sends the upgrade request once every requirement holds. UpdateLeftPage is the
 * entry point: it stores the troop, fills the left panel and calls UpdateRightPage, which rebuilds
 * the requirement list and the preview from the upgrade table. OnClick reads that list, so it
 * reflects whatever UpdateRightPage last built. A stat message can be queued with
 * DelyUpdateRightPage; Update applies it after a short delay, adding the received gains onto the
 * current troop's attack, defence and max HP. After a success, SetDicText fills the result popup's
 * texts and plays the effects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BaseDef;
using USocket.Messages;

namespace CalriVex
{
    public class PJUpPage : UIPage
    {
        /// <summary>
        /// Left-panel root, filled from the current troop; InitPage reassigns it, so any value set
        /// in the inspector is replaced.
        /// </summary>
        public GameObject current;
        /// <summary>
        /// Preview panel for the next grade; hidden when the troop's PJ is 7 or more, and shown
        /// again at the end of UpdateRightPage.
        /// </summary>
        public GameObject next;
        /// <summary>
        /// Parent of the requirement slots named I0, I1 and so on; UpdateRightPage hides all of its
        /// children, then activates one per visible requirement.
        /// </summary>
        public GameObject itemsNeed;
        public UILabel levelNeed;

        public GameObject Up;

        /// <summary>
        /// Result popup created once in InitPage and reused for every upgrade; SetDicText writes
        /// its text dictionary before the effect plays.
        /// </summary>
        public OprateSucessShowPage oprateSucessPage;

        /// <summary>
        /// Not assigned in this class; Back reads its TroopShowPage component, so it has to be set
        /// before Back is clicked.
        /// </summary>
        public GameObject troopShowPage;

        private TroopSelf currentTroop;
        /// <summary>
        /// Preview model; UpdateLeftPage recreates it empty, UpdateRightPage() gives it IDs and
        /// army data, and UpdateRightPage(UMessage) gives it stats.
        /// </summary>
        private Troop nextTroop;

        /// <summary>
        /// Requirements checked in order by OnClick; the first failing entry decides which tip is
        /// shown.
        /// </summary>
        private List<Limit4PJUp> limit = new List<Limit4PJUp>();

        /// <summary>
        /// One upgrade requirement: type -1 is the troop level, 0 an ordinary goods item, and 1 to
        /// 3 are specific goods IDs that each have their own tip text.
        /// </summary>
        private class Limit4PJUp
        {
            public uint goodsID;
            public uint need;
            public uint own;
            public int type;

            /// <summary>
            /// Met when the owned amount reaches the needed one; e.g. own 5, need 5 passes, own 4
            /// fails.
            /// </summary>
            public bool Pass()
            {
                return own >= need;
            }
        }

        /// <summary>
        /// Seconds to wait after DelyUpdateRightPage before the queued stat message is applied.
        /// </summary>
        private const float delyUpdateRightTime = 0.1f;
        private bool delyUpdateRight = false;
        private float delyUpdateRightTimer = 0.0f;

        /// <summary>
        /// Stored by DelyUpdateRightPage and read once, when the delay in Update runs out.
        /// </summary>
        private UMessage msg;

        private GameObject effect;
        /// <summary>
        /// Plays the page's upgrade effect; Update advances it every frame.
        /// </summary>
        private UIEffectController uiec = new UIEffectController();

        private GameObject fx2;

        public override void InitPage()
        {
            // Runs first so that the named lookups below can resolve their objects.
            data.InitDM(gameObject);

            current = data.GetUIObject("TroopIcon_C");
            next = data.GetUIObject("TroopIcon_N");
            itemsNeed = data.GetUIObject("ItemsNeed");
            levelNeed = data.GetUIElem<UILabel>("LevelNeed");

            oprateSucessPage = UIFactory.Creator<OprateSucessShowPage>("UI/TroopPackage/", "TroopGotShow", true, true);
            oprateSucessPage.gameObject.transform.parent = this.gameObject.transform;
            oprateSucessPage.gameObject.SetActive(false);

            //点击返回
            UIEventListener.Get(data.GetUIObject("Back")).onClick = this.OnClick;
            //点击强化
            Up = data.GetUIObject("Up");
            UIEventListener.Get(Up).onClick = this.OnClick;

            effect = data.GetUIObject("Effect");
            fx2 = data.GetUIObject("fx2");
        }
        public override void DestroyPage()
        {
            Destroy(gameObject);
        }

        /// <summary>
        /// 更新左边的界面数据
        /// </summary>
        /// <param name="troop"></param>
        public void UpdateLeftPage(TroopSelf troop)
        {
            // Each call starts a new, empty preview troop; UpdateRightPage then copies the level
            // and type into it.
            currentTroop = troop;
            nextTroop = new Troop(Guid.Empty);
            CloverUtils.FillTroopUIData(current.transform, currentTroop);
            // At PJ 7 or above the upgrade button and preview are hidden; UpdateRightPage still
            // runs afterwards and, if upgrade data exists, shows the preview again at its end.
            if (troop.armyData.PJ >= 7)
            {
                Up.SetActive(false);
                next.SetActive(false);
            }
            else
            {
                Up.SetActive(true);
            }
            UpdateRightPage();
        }

        /// <summary>
        /// Queues a stat message instead of applying it now; a second call before the delay ends
        /// replaces the stored message and restarts the timer.
        /// </summary>
        public void DelyUpdateRightPage(UMessage msg)
        {
            this.msg = msg;
            delyUpdateRight = true;
            delyUpdateRightTimer = 0.0f;
        }

        //更新右边的界面数据
        private void UpdateRightPage(UMessage msg)
        {
            // A message for any troop other than the one shown is dropped, and so is one that
            // arrives before a troop is set.
            Guid guid = msg.ReadGuid();
            if (null == currentTroop || guid != currentTroop.guid)
            {
                return;
            }

            // After the GUID, the three gains are read in the order attack, defence, max HP; e.g.
            // current attack 120 plus a gain of 15 shows 135 in the preview.
            uint gAtk = msg.ReadUInt();
            uint gDef = msg.ReadUInt();
            uint gMaxHp = msg.ReadUInt();

            nextTroop.tagTFPty.dwAtk = currentTroop.tagTFPty.dwAtk + gAtk;
            nextTroop.tagTFPty.dwDef = currentTroop.tagTFPty.dwDef + gDef;
            nextTroop.tagTFPty.dwMaxHp = currentTroop.tagTFPty.dwMaxHp + gMaxHp;

            next.transform.Find("ATK").GetComponent<UILabel>().text = "[54ff00]" + nextTroop.tagTFPty.dwAtk;
            next.transform.Find("DEF").GetComponent<UILabel>().text = "[54ff00]" + nextTroop.tagTFPty.dwDef;
            next.transform.Find("HP").GetComponent<UILabel>().text = "[54ff00]" + nextTroop.tagTFPty.dwMaxHp;
        }

        public void UpdateRightPage()
        {
            // Cleared first so requirements from the previously shown troop never linger; if no
            // upgrade data is found, the list stays empty and the right side is left as it was.
            limit.Clear();
            TroopUpgrade up = Singleton<TroopDataReader>.GetInstance().FindUpgradeData(currentTroop.tagTPty.wArmyID);
            if (null == up)
            {
                return;
            }

            // The level requirement is always added first, so a low level is reported before any
            // missing goods.
            Limit4PJUp slevel = new Limit4PJUp();
            slevel.need = up.nNeedLevel;
            slevel.own = currentTroop.tagTPty.wLevel;
            slevel.type = -1;
            limit.Add(slevel);

            // Shows owned/needed, red when short and green when met; e.g. level 12 against 15
            // gives a red 12 followed by a white /15.
            levelNeed.text = (slevel.own < slevel.need ? "[ff0000]" : "[00ff00]") + slevel.own + "[ffffff]/" + slevel.need;

            uint nextID = up.nNextID;

            //先把所有材料设置不可见
            for (int i = 0; i < itemsNeed.transform.childCount; i++)
            {
                itemsNeed.transform.GetChild(i).gameObject.SetActive(false);
            }
            // Counts visible slots only, so shown goods fill I0, I1 and so on without gaps even
            // when entries are skipped.
            int idx = 0;
            for (int i = 0; i < up.listNeedGoods.Count; i++)
            {
                tagDropGoods dropG = up.listNeedGoods[i];
                // An entry whose goods cannot be found is left out of both the requirement list
                // and the display.
                Goods g = Singleton<GoodsReader>.GetInstance().FindGoods(dropG.nGoodsID);
                if (null != g)
                {
                    Limit4PJUp s = new Limit4PJUp();
                    s.goodsID = dropG.nGoodsID;
                    s.need = dropG.nCount;
                    s.own = Game.GetInstance().mainShape.GetGoodsTotalNum(dropG.nGoodsID);
                    // These three IDs get their own failure tips in OnClick; every other goods ID
                    // keeps type 0.
                    if (dropG.nGoodsID == 50000u)
                    {
                        s.type = 1;
                    }
                    else if (dropG.nGoodsID == 50003u)
                    {
                        s.type = 2;
                    }
                    else if (dropG.nGoodsID == 50004u)
                    {
                        s.type = 3;
                    }
                    // Goods with a zero count are still added as requirements; with need 0 they
                    // always pass.
                    limit.Add(s);

                    //客户端只显示有数量的材料
                    if (0 != dropG.nCount)
                    {
                        // Requires itemsNeed to have a child I<idx> for every visible requirement.
                        Transform item = itemsNeed.transform.Find("I" + idx);
                        item.gameObject.SetActive(true);
                        item.transform.Find("Icon").GetComponent<UISprite>().spriteName = g.strImage;
                        item.transform.Find("Icon").GetChild(0).GetComponent<UILabel>().text = (s.own < s.need ? "[ff0000]" : "[00ff00]") + s.own + "[ffffff]/" + s.need;

                        item.transform.Find("Icon").GetChild(0).gameObject.name = g.dwIndex.ToString();
                        UIEventListener.Get(item.transform.Find("Icon").gameObject).onClick = CloverUtils.OnClick4Item;

                        idx++;
                    }
                }
            }

            // The preview keeps the current troop's level and type, but takes the next army ID and
            // its army data from the upgrade entry.
            nextTroop.tagTPty.XD = currentTroop.tagTPty.XD;
            nextTroop.tagTPty.wLevel = currentTroop.tagTPty.wLevel;
            nextTroop.tagTPty.wType = currentTroop.tagTPty.wType;

            nextTroop.tagTPty.wArmyID = (ushort)nextID;
            nextTroop.armyData = Singleton<ArmyDataReader>.GetInstance().GetArmyData((ushort)nextID);

            Transform t = next.transform;

            CloverUtils.FillTroopUIData(t, nextTroop);

            next.SetActive(true);
        }

        private void OnClick(GameObject go)
        {
            if ("Back" == go.name)
            {
                // Back switches off every fx2 child before hiding the page, then refreshes the
                // troop view with the current troop.
                for (int i = 0; i < fx2.transform.childCount; i++)
                {
                    fx2.transform.GetChild(i).gameObject.SetActive(false);
                }
                gameObject.SetActive(false);
                troopShowPage.GetComponent<TroopShowPage>().UpdateView(currentTroop);
            }
            else if ("Up" == go.name)
            {
                // Checked again on click, even though the button is hidden at this grade.
                if (currentTroop.armyData.PJ >= 7)
                {
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11u, 69u), null, 0, true);
                    return;
                }

                // Stops at the first unmet requirement and shows one tip for it; the upgrade
                // message is sent only when every entry passes.
                for (int i = 0; i < limit.Count; i++)
                {
                    if (!limit[i].Pass())
                    {
                        switch (limit[i].type)
                        {
                            case -1:
                                Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11u, 66u), null, 0, true);
                                break;
                            case 0:
                                {
                                    // Tips for type 0 show the goods name and image; the other
                                    // types use fixed strings.
                                    Goods g = Singleton<GoodsReader>.GetInstance().FindGoods(limit[i].goodsID);
                                    Game.GetInstance().ShowTips(g.strName + StringUtil.GetInstance().GetString(11u, 62u), g.strImage, 0, false);
                                }
                                break;
                            case 1:
                                Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11u, 60u), null, 0, true);
                                break;
                            case 2:
                                Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11u, 7u), null, 0, true);
                                break;
                            case 3:
                                Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11u, 6u), null, 0, true);
                                break;
                        }

                        return;
                    }
                }

                //发送强化部队消息
                NetManager.getInstance().SendTroopUpMsg(currentTroop.guid);
            }
        }

        /// <summary>
        /// Fills the result popup for a troop that has just reached a new grade, then plays the
        /// effects through UpgradeSucess.
        /// </summary>
        public void SetDicText(Troop troop)
        {
            oprateSucessPage.dicText.Clear();
            List<int> sIDs = Singleton<TroopDataReader>.GetInstance().GetMaxPJSkillList(troop.tagTPty.wArmyID);
            // Index PJ - 1 picks the skill for the grade just reached; e.g. PJ 3 reads entry 2, so
            // PJ must be at least 1 and within the list.
            string skillname = SkillReader.GetInstance().GetSkillData(sIDs[troop.armyData.PJ - 1]).name;
            string des = StringUtil.GetInstance().GetString(14u, 202u) + troop.armyData.PJ.ToString() + StringUtil.GetInstance().GetString(14u, 203u) + skillname;
            oprateSucessPage.dicText.Add("Des", des);

            string tg_pj = StringUtil.GetInstance().GetString(14u, 204u);

            // Builds the old grade, a run of spaces, then the new grade, each followed by the
            // grade suffix; e.g. PJ 4 gives 3 and 4.
            string lvup = (troop.armyData.PJ - 1).ToString() + tg_pj + "            " + troop.armyData.PJ.ToString() + tg_pj;
            oprateSucessPage.dicText.Add("LV_Up", lvup);

            string talent = SkillReader.GetInstance().GetSkillData(troop.armyData.nXpSkillID).name;
            oprateSucessPage.dicText.Add("SkillName", talent);

            UpgradeSucess(troop);
        }

        public void UpgradeSucess(Troop troop)
        {

            // Hands the popup the next-grade icon object before playing its effect.
            GameObject nextLvUp = data.GetUIObject("TroopIcon_N_LvUp");
            oprateSucessPage.ChangeDataGameObject(nextLvUp);
            oprateSucessPage.PlayEffect(troop, true, false);

            //先重置
            for (int i = 0; i < fx2.transform.childCount; i++)
            {
                // Resets each fx2 child's sprite animation before the page effect starts; every
                // child needs a UISpriteAnimation component.
                fx2.transform.GetChild(i).GetComponent<UISpriteAnimation>().Reset();
            }

            uiec.Play("UIEffect/PJUpPage", effect.transform);
        }

        void Update()
        {
            // Advances the effect controller every frame, whether or not a message is pending.
            uiec.UpdateTime();

            if (delyUpdateRight)
            {
                // The timer is checked before it is increased; e.g. with 0.04 s frames it reads 0,
                // 0.04, 0.08 and then 0.12, so the message is applied on the fourth frame.
                if (delyUpdateRightTimer > delyUpdateRightTime)
                {
                    delyUpdateRight = false;
                    delyUpdateRightTimer = 0.0f;
                    UpdateRightPage(msg);
                }

                delyUpdateRightTimer += Time.deltaTime;
            }
        }

    }
}
