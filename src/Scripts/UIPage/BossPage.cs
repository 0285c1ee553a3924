/*
 * Drives the world-boss screen from the shared QuestManager.stBoss. InitPage binds NGUI widgets
 * and click handlers, then asks the server for boss data. Refresh redraws HP, rank, hurt history,
 * buffs, reward-notice effects and the last fight's reward panel. The per-frame Update runs two
 * countdowns against server time: the revive cooldown on the start button, and the boss open/close
 * window, which flips isAlive and enables or disables the start and BuyBuff buttons. The boss
 * model is instantiated as its own object on the 2DUI layer, placed from a fixed per-model
 * transform table, and destroyed together with the page.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalriVex
{
    /// <summary>
    /// Boss详细界面
    /// </summary>
    public class BossPage : UIPage
    {
        /// <summary>
        /// 用于右划返回
        /// </summary>
        public GameObject parent;
        /// <summary>
        /// Holds the most recent instance made by UpdateModel; it is instantiated without a parent,
        /// so DestroyPage destroys it separately from the page.
        /// </summary>
        public GameObject model;    //boss模型 采用UI界面上加mask的方法让其显示出来
        /// <summary>
        /// The RewardPage child, found in InitAllElmt and passed to bossRewardPage.Init for both
        /// reward categories.
        /// </summary>
        public GameObject rewardPage;
        //右下需要显示奖励的elements
        private GameObject hurtNotice;      //有奖领取效果 战斗有伤害数时激活
        private GameObject timesNotice;     //有奖领取效果 刷新时激活
        private GameObject reviveCost;
        private GameObject start;
        /// <summary>
        /// Filled and shown by SetSingleFightReward, and hidden again by a click on its
        /// SingleRewardBG child.
        /// </summary>
        private GameObject rewardInfo;      //单次战斗奖励消息面板（战斗波数、Item，红叉）
        private GameObject bossDetail;      //Boss模型详情板块

        //奖励领取弹出界面
        private BaseDef.BOSSREWARD_TYPE type;
        private UILabel bossName;
        private UILabel relifeCount;        //复活倒计时
        private UILabel nextCost;           //再来一次的列表
        private UILabel openTime;           //下次开放时间
        private UILabel bossHp;             //boss的hp 当前：总共
        private UILabel totalHurt;          //玩家总共造成的伤害 字眼调整计划中
        private UILabel hurtLabel;
        private UILabel totalTimes;         //玩家打的总次数
        private UILabel curRank;            //当前玩家的排名
        private UILabel curBuff;            //当前的buff加成
        private UILabel nextBuff;           //下一个buff加成
        private UILabel diamond;
        private UISlider hpSlider;

        /// <summary>
        /// Maps a model resource path to the local position, Euler rotation and scale for its
        /// instance; UpdateModel shows no model for a path that has no entry here.
        /// </summary>
        private Dictionary<string, BossTransform> dicBossTransform;
        /// <summary>
        /// Plain holder for the three vectors that are copied onto the instantiated model's local
        /// transform.
        /// </summary>
        private class BossTransform
        {
            public Vector3 position;
            public Vector3 rotation;
            public Vector3 scale;
        }

        /// <summary>
        /// Created in InitPage; it opens the reward list and also computes the total damage used by
        /// RewardNoticeJudge.
        /// </summary>
        public BossRewardPage bossRewardPage;

        /// <summary>
        /// Fills the transform table for three boss models, so a new model path needs an entry here
        /// or UpdateModel skips it. Dictionary.Add throws on a duplicate key, so each path may be
        /// added once.
        /// </summary>
        private BossPage()
        {
            //初始化boss的位置、蹲姿信息
            dicBossTransform = new Dictionary<string, BossTransform>();

            BossTransform transform;

            transform = new BossTransform();
            transform.position = new Vector3(-0.1329428f, -0.71f, 2f);
            transform.rotation = new Vector3(0, 142.54f, 0);
            transform.scale = new Vector3(0.1865205f, 0.1865205f, 0.1865205f);
            dicBossTransform.Add("Unit/C_Boss_01", transform);

            transform = new BossTransform();
            transform.position = new Vector3(-0, -0.7f, 2);
            transform.rotation = new Vector3(0, 140.13f, 0);
            transform.scale = new Vector3(0.15f, 0.15f, 0.15f);
            dicBossTransform.Add("Unit/C_Boss_03", transform);

            transform = new BossTransform();
            transform.position = new Vector3(-0.01669276f, -0.6566386f, 2f);
            transform.rotation = new Vector3(3.793953f, 154.6381f, 355.4269f);
            transform.scale = new Vector3(0.1213861f, 0.1213861f, 0.1213861f);
            dicBossTransform.Add("Unit/C_Boss_04", transform);
        }

        /// <summary>
        /// Order matters: InitDM must run before any GetUIElem or GetUIObject lookup, and
        /// bossRewardPage must exist before Refresh reaches RewardNoticeJudge. The boss data
        /// request is sent last, after every widget is bound.
        /// </summary>
        public override void InitPage()
        {
            // Stays true while the page exists; DestroyPage clears it.
            NetManager.getInstance().isBattleReadyPage = true;
            data.InitDM(gameObject);
            data.GetUIElem<UITexture>("Texture_BG").MakeFullScreenPixel(1280);
            bossRewardPage = new BossRewardPage();
            InitAllElmt();

            //第一次界面开启时就是默认buff的状态
            gameObject.transform.Find("BuyBuff/Background").GetComponent<UISprite>().spriteName = "28";
            gameObject.transform.Find("start/Background").GetComponent<UISprite>().spriteName = "28";

            // Only these six objects are wired here; start and BuyBuff get their handlers in
            // SetActivityState, and SingleRewardBG gets its handler in SetSingleFightReward.
            UIEventListener.Get(this.data.GetUIObject("Back")).onClick = this.OnClick;
            UIEventListener.Get(this.data.GetUIObject("rank")).onClick = this.OnClick;
            UIEventListener.Get(this.data.GetUIObject("totalfight")).onClick = this.OnClick;
            UIEventListener.Get(this.data.GetUIObject("totalhurt")).onClick = this.OnClick;
            UIEventListener.Get(this.data.GetUIObject("BossInfo")).onClick = this.OnClick;
            UIEventListener.Get(this.data.GetUIObject("Collider4BossDetail")).onClick = this.OnClick;

            NetManager.getInstance().SendForBossData();
        }

        /// <summary>
        /// Caches labels, the slider and child objects by name. relife_time is blanked until
        /// UpdateRelifeTime writes to it.
        /// </summary>
        private void InitAllElmt()
        {
            bossName = data.GetUIElem<UILabel>("BossName");
            relifeCount = data.GetUIElem<UILabel>("relife_time");
            relifeCount.text = "";
            openTime = data.GetUIElem<UILabel>("timeon");
            nextCost = data.GetUIElem<UILabel>("NextCost");
            bossHp = data.GetUIElem<UILabel>("hp_label");
            hpSlider = data.GetUIElem<UISlider>("Hp");
            hurtLabel = data.GetUIElem<UILabel>("hurt_value");
            curRank = data.GetUIElem<UILabel>("cur_rank");
            totalTimes = data.GetUIElem<UILabel>("TotalTimes");
            totalHurt = data.GetUIElem<UILabel>("TotalHurt");
            curBuff = data.GetUIElem<UILabel>("cur_buff");
            nextBuff = data.GetUIElem<UILabel>("next_buff");

            rewardPage = gameObject.transform.Find("RewardPage").gameObject;
            timesNotice = gameObject.transform.Find("Effect/fx1/fx001").gameObject;
            hurtNotice = gameObject.transform.Find("Effect/fx2/fx201").gameObject;
            reviveCost = gameObject.transform.Find("start/Revive").gameObject;
            rewardInfo = gameObject.transform.Find("Info").gameObject;
            bossDetail = this.data.GetUIObject("BossDetail");

            start = data.GetUIObject("start");
            diamond = data.GetUIElem<UILabel>("Numb");
        }

        /// <summary>
        /// Builds the model for the current boss ID; UpdateModel treats an ID of 0 as no boss.
        /// </summary>
        protected override void UpdateView4Dely()
        {
            UpdateModel(Singleton<QuestManager>.GetInstance().stBoss.nBossID);
        }

        /// <summary>
        /// Clears the three NetManager battle flags, then destroys the separately instantiated
        /// model and the page object.
        /// </summary>
        public override void DestroyPage()
        {
            NetManager.getInstance().isSendBattleBeigenFlag = false;
            NetManager.getInstance().isSendBattleReadyFlag = false;
            NetManager.getInstance().isBattleReadyPage = false;
            UnityEngine.Object.Destroy(model);
            UnityEngine.Object.Destroy(this.gameObject);
        }

        /// <summary>
        /// Switches start and BuyBuff together. Active swaps in sprite "1" and routes clicks to
        /// OnClick; inactive swaps in "28" and removes the handlers, so the buttons do nothing.
        /// Called from Refresh with isAlive, and again whenever the open window flips.
        /// </summary>
        public void SetActivityState(bool state)
        {
            if (state)
            {
                gameObject.transform.Find("BuyBuff/Background").GetComponent<UISprite>().spriteName = "1";
                gameObject.transform.Find("start/Background").GetComponent<UISprite>().spriteName = "1";

                UIEventListener.Get(data.GetUIObject("start")).onClick = OnClick;
                UIEventListener.Get(data.GetUIObject("BuyBuff")).onClick = OnClick;
            }
            else
            {
                gameObject.transform.Find("BuyBuff/Background").GetComponent<UISprite>().spriteName = "28";
                gameObject.transform.Find("start/Background").GetComponent<UISprite>().spriteName = "28";

                UIEventListener.Get(data.GetUIObject("start")).onClick = null;
                UIEventListener.Get(data.GetUIObject("BuyBuff")).onClick = null;
            }
        }

        private void UpdateActivityTime()
        {
            //到达开放时间，boss开始活动
            tagBossInfo boss = Singleton<QuestManager>.GetInstance().stBoss;
            // Runs every frame from Update. While nextTime is still ahead, it shows one prefix
            // while the boss is alive and another while it is not, followed by HH:MM:SS; for
            // example, a gap of 1h 5m 9s prints "01:05:09". Once the gap reaches zero, it flips
            // isAlive, updates the buttons and asks SetNextTime for the next boundary. If the boss
            // has just left, it also clears the hurt list.
            string lable = StringUtil.GetInstance().GetString(14, 807);
            if (boss.isAlive)
            {
                lable = StringUtil.GetInstance().GetString(14, 808);
            }

            TimeSpan cd = boss.nextTime - Game.GetInstance().GetServerTime();
            if (cd > new TimeSpan(0))
            {
                openTime.text = lable + cd.Hours.ToString("D2") + ":" + cd.Minutes.ToString("D2") + ":" + cd.Seconds.ToString("D2");
            }
            else
            {
                //UI更新boss是否活着
                boss.isAlive = !boss.isAlive;
                SetActivityState(boss.isAlive);
                boss.SetNextTime();

                //如果boss走了，将之前攻打的伤害数据清零
                if (!boss.isAlive)
                {
                    boss.ClearListHurt();
                }
            }
        }

        /// <summary>
        /// 立即挑战按钮上的显示（仅此显示是否可用diamond清cd的说明）
        /// </summary>
        public void CountRelife()
        {
            // Sets the start button caption and the revive cost badge. If relifeTime has passed,
            // the badge is hidden and the countdown is cleared. Otherwise the second caption is
            // used and the badge shows dwReviveCost formatted by FormatShow. UpdateRelifeTime
            // later restores the first caption when the cooldown ends.
            tagBossInfo boss = Singleton<QuestManager>.GetInstance().stBoss;
            string lable = StringUtil.GetInstance().GetString(14, 824);
            if ((boss.relifeTime - Game.GetInstance().GetServerTime()) <= new TimeSpan(0))
            {
                reviveCost.SetActive(false);
                relifeCount.text = "";
            }
            else
            {
                lable = StringUtil.GetInstance().GetString(14, 825);
                reviveCost.SetActive(true);
                reviveCost.transform.Find("Number").GetComponent<UILabel>().text = CloverUtils.FormatShow(Singleton<QuestManager>.GetInstance().stBoss.dwReviveCost);
            }
            start.transform.Find("Label009").GetComponent<UILabel>().text = lable;
        }

        /// <summary>
        /// 倒计时
        /// </summary>
        private void UpdateRelifeTime()
        {
            // Per-frame revive countdown. A positive remaining time shows a prefix plus MM:SS,
            // built from the Minutes and Seconds parts; for example, 2m 7s left gives "02:07". At
            // zero or below, it clears the text, restores the no-cooldown caption and hides the
            // cost badge, and it repeats this every frame after expiry.
            tagBossInfo boss = Singleton<QuestManager>.GetInstance().stBoss;
            TimeSpan cd = boss.relifeTime - Game.GetInstance().GetServerTime();
            if (cd.TotalSeconds > 0)
            {
                relifeCount.text = StringUtil.GetInstance().GetString(14, 814) + cd.Minutes.ToString("D2") + ":" + cd.Seconds.ToString("D2");
            }
            else
            {
                relifeCount.text = "";
                start.transform.Find("Label009").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, 824);
                reviveCost.SetActive(false);
            }
        }

        /// <summary>
        /// Takes the model path and name from the army table for wBossID. The zero test reads the
        /// shared stBoss.nBossID, not the argument; when it is 0, the name is blanked and
        /// Unit/C_Boss_03 is used. Nothing is created if the path has no table entry or the
        /// resource fails to load. Otherwise a new instance is placed with the table's transform
        /// and stored in model.
        /// </summary>
        public void UpdateModel(ushort wBossID)
        {
            string strModelID = "";
            if (Singleton<QuestManager>.GetInstance().stBoss.nBossID != 0)
            {
                ArmyData armyData = Singleton<ArmyDataReader>.GetInstance().GetArmyData(wBossID);
                strModelID = armyData.strModelID;
                bossName.text = armyData.strName;
            }
            else
            {
                bossName.text = "";
                strModelID = "Unit/C_Boss_03";
            }


            if (dicBossTransform.ContainsKey(strModelID))
            {
                // This first Load only checks that the resource exists; the instance comes from a
                // second Load call.
                GameObject current = ResourcesManager.GetInstance().Load(strModelID) as GameObject;
                if (current != null)
                {
                    model = UnityEngine.Object.Instantiate(ResourcesManager.GetInstance().Load(strModelID)) as GameObject;
                    model.layer = LayerMask.NameToLayer("2DUI");
                    BossTransform transform = dicBossTransform[strModelID];
                    model.transform.localPosition = transform.position;
                    model.transform.localEulerAngles = transform.rotation;
                    model.transform.localScale = transform.scale;
                }
            }
        }

        /// <summary>
        /// Dispatches on the clicked object's name, so the scene objects must keep these exact
        /// names; any other name falls through with no effect.
        /// </summary>
        private void OnClick(GameObject go)
        {
            if ("BuyBuff" == go.name)
            {
                // If fewer of goods 50003 are held than dwNextCost, a message box offering
                // Go2Charge opens and nothing is sent. For example, holding 30 against a cost of
                // 50 opens the box. A cost of 0 always passes and is not reported to
                // PurchasDiamond.
                if (Game.GetInstance().mainShape.FindGoodsINResPkg(50003) < Singleton<QuestManager>.GetInstance().stBoss.dwNextCost)
                {
                    CloverUtils.OpenMsgBox(StringUtil.GetInstance().GetString(11, 007), gameObject.name,
                        new MessageBox.MsgBoxDo(CloverUtils.Go2Charge), null);
                    return;
                }

                //购买buff
                NetManager.getInstance().BuyBuff4Boss();

                //如果购买需要花费的话，弹出钻石数将对应的扣除
                if (Singleton<QuestManager>.GetInstance().stBoss.dwNextCost > 0)
                {
                    CloverUtils.PurchasDiamond(BaseDef.PurchaseWay.WorldBoss_BuyBuff, (int)Singleton<QuestManager>.GetInstance().stBoss.dwNextCost, 1, "");
                }
            }
            else if ("Back" == go.name)
            {
                // The page is destroyed first and the previous screen shown after; parent takes
                // priority over the main UI when it is set.
                DestroyPage();

                if (parent != null)
                {
                    parent.SetActive(true);
                }
                else
                {
                    Game.GetInstance().mainUI.gameObject.SetActive(true);
                }
            }
            else if ("start" == go.name)
            {
                // Checks in order. A boss outside its window shows one tip, and a boss with nCurHp
                // 0 shows another. Otherwise, an expired revive cooldown sends ReadyForBossBattle.
                // An active cooldown is cleared by ClearCD4Boss when at least dwReviveCost of
                // goods 50003 is held; if not, the recharge box opens.
                if (!Singleton<QuestManager>.GetInstance().stBoss.isAlive)
                {
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 143), null, 0, true);
                    return;
                }

                if (Singleton<QuestManager>.GetInstance().stBoss.nCurHp > 0)
                {
                    if ((Singleton<QuestManager>.GetInstance().stBoss.relifeTime - Game.GetInstance().GetServerTime()) <= new TimeSpan(0))
                    {
                        //发送确认战斗boss指令
                        NetManager.getInstance().ReadyForBossBattle();
                    }
                    else
                    {
                        //玩家如果发起清cd的指令的话，直接就送战斗指令了
                        if (Game.GetInstance().mainShape.FindGoodsINResPkg(50003) >= Singleton<QuestManager>.GetInstance().stBoss.dwReviveCost)
                        {
                            NetManager.getInstance().ClearCD4Boss();
                            CloverUtils.PurchasDiamond(BaseDef.PurchaseWay.WorldBoss_EraseCD, Singleton<QuestManager>.GetInstance().stBoss.dwReviveCost, 1, "");
                        }
                        else
                        {
                            CloverUtils.OpenMsgBox(StringUtil.GetInstance().GetString(11, 007), gameObject.name,
                                new MessageBox.MsgBoxDo(CloverUtils.Go2Charge), null);
                        }
                    }
                }
                else
                {
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 144), null, 0, true);
                }
            }
            else if ("rank" == go.name)
            {
                // This page is hidden, not destroyed, and its object is handed to RankPage through
                // the parent field.
                gameObject.SetActive(false);
                UIFactory.cRankPage = BaseDef.eRankType.RT_BOSS;
                RankPage page = UIFactory.Creator<RankPage>("UI/Rank/", "GameRankPage");
                page.parent = this.gameObject;
            }
            else if ("totalhurt" == go.name)
            {
                // Both reward buttons share bossRewardPage and rewardPage and differ only in the
                // category passed.
                type = BaseDef.BOSSREWARD_TYPE.BR_HURT;
                bossRewardPage.Init(rewardPage, type);
            }
            else if ("totalfight" == go.name)
            {
                type = BaseDef.BOSSREWARD_TYPE.BR_TIMES;
                bossRewardPage.Init(rewardPage, type);
            }
            else if ("SingleRewardBG" == go.name)
            {
                rewardInfo.SetActive(false);
            }
            else if ("BossInfo" == go.name)
            {
                bossDetail.SetActive(true);
            }
            else if ("Collider4BossDetail" == go.name)
            {
                bossDetail.SetActive(false);
            }
        }

        /// <summary>
        /// Shows the held count of goods 50003, formatted by FormatShow.
        /// </summary>
        private void UpdateRes()
        {
            diamond.text = CloverUtils.FormatShow(Game.GetInstance().mainShape.FindGoodsINResPkg(50003));
        }

        /// <summary>
        /// Redraws all data-driven widgets from stBoss in one pass. SetSingleFightReward comes last
        /// because it consumes QuestManager.msg.
        /// </summary>
        public void Refresh()
        {
            UpdateRes();
            tagBossInfo bossInfo = Singleton<QuestManager>.GetInstance().stBoss;
            SetActivityState(bossInfo.isAlive);

            // For example, nCurHp 250 and nMaxHp 1000 give "250/1000" and a slider value of 0.25.
            // When nMaxHp is 0, the slider keeps its previous value instead of dividing by zero.
            bossHp.text = bossInfo.nCurHp.ToString() + "/" + bossInfo.nMaxHp.ToString();
            if (bossInfo.nMaxHp > 0)
                hpSlider.value = ((float)bossInfo.nCurHp) / ((float)bossInfo.nMaxHp);

            string strRank = bossInfo.nRank.ToString();
            // A rank of 0 is shown as a text entry instead of the digit.
            if (bossInfo.nRank == 0)
                strRank = StringUtil.GetInstance().GetString(14, 829);
            curRank.text = StringUtil.GetInstance().GetString(14, 810) + strRank;

            string strHurt = "";
            string LangPattern = StringUtil.GetInstance().GetString(14, 826);
            uint ultoHurt = 0;
            // Each listHurt entry is one fight. It is formatted on its own line and added to
            // ultoHurt, and the entry count is the fight total shown in totalTimes. For example,
            // [1200, 800] gives two lines, a total of 2000 and a count of 2.
            for (int i = 0; i < bossInfo.listHurt.Count; i++)
            {
                string temp = string.Format(LangPattern, bossInfo.listHurt[i]);
                temp += "\n";
                strHurt += temp;
                ultoHurt += bossInfo.listHurt[i];
            }
            hurtLabel.text = strHurt;
            //重算collider的大小
            hurtLabel.autoResizeBoxCollider = true;
            hurtLabel.ResizeCollider();

            totalTimes.text = bossInfo.listHurt.Count.ToString() + StringUtil.GetInstance().GetString(14, 812);
            totalHurt.text = ultoHurt.ToString();

            string strRealTimeBuff = "";
            // Zero values are skipped. A value whose fraction is above its truncation is shown as
            // a rounded percentage, and any other value as a rounded number; for example, 0.15
            // becomes "15%" and 3 becomes "3". The bracketed hex codes are NGUI color tags for the
            // key and the value.
            foreach (KeyValuePair<string, float> item in bossInfo.dicBuff)
            {
                if (item.Value != 0)
                {
                    if ((int)item.Value < item.Value)
                    {
                        strRealTimeBuff += "[299fb9]" + item.Key + "[55ab3e]" + Math.Round(item.Value * 100) + "%\n";
                    }
                    else
                    {
                        strRealTimeBuff += "[299fb9]" + item.Key + "[55ab3e]" + Math.Round(item.Value) + "\n";
                    }
                }
            }
            curBuff.text = strRealTimeBuff;

            string buyBuff = "";
            BuffData buff = Singleton<BuffReader>.GetInstance().GetBuff(bossInfo.nNextBuyID);
            if (buff != null)
            {
                string value = "";
                // Unlike the current buffs, any non-integer value is multiplied by 100 without
                // rounding; for example, 0.25 becomes "25%". An nNextBuyID with no buff leaves the
                // label empty.
                if ((int)buff.value != buff.value)
                {
                    value = buff.value * 100 + "%";
                }
                else
                {
                    value = buff.value.ToString();
                }
                buyBuff = "[299fb9]" + buff.buffDesc + "[55ab3e]" + value + "\n";
            }
            nextBuff.text = buyBuff;
            nextCost.text = "x" + bossInfo.dwNextCost;

            //播放特效判断
            RewardNoticeJudge();
            SetSingleFightReward();
        }

        private void RewardNoticeJudge()
        {
            // Lights each notice effect when some tier is reached but not yet claimed; tier i
            // counts as claimed when bit i of nTimesGot or nHurtGot is set. For example, with 5
            // fights, tier keys enumerated as 3, 5, 10 and nTimesGot 1: tier 0 is claimed (1 & 1),
            // while tier 1 is reached (5 ≥ 5) and unclaimed (1 & 2 = 0), so the effect shows. Tier
            // indexes follow the dictionary's key enumeration order.
            tagBossInfo boss = Singleton<QuestManager>.GetInstance().stBoss;
            List<uint> listHurt = boss.listHurt;

            //玩家的总战斗次数判断
            uint totalTimes = (uint)listHurt.Count;
            //玩家的总伤害判断
            uint totalHurt = bossRewardPage.GetTotalDamage(listHurt);

            ushort hurtFlag = boss.nHurtGot;
            ushort timesFlag = boss.nTimesGot;

            bool show = false;
            Dictionary<uint, List<RewardData>> dic = Singleton<BossRewardReader>.GetInstance().GetTargetRewardData(BaseDef.BOSSREWARD_TYPE.BR_TIMES);
            List<uint> keyTimesList = new List<uint>(dic.Keys);
            for (int i = 0; i < keyTimesList.Count; i++)
            {
                //玩家的战斗次数达到领取标准，且玩家尚未领取该份奖励
                if (totalTimes >= keyTimesList[i] && (timesFlag & (ushort)Mathf.Pow(2, i)) == 0)
                {
                    show = true;
                    break;
                }
            }
            timesNotice.SetActive(show);

            show = false;
            dic = Singleton<BossRewardReader>.GetInstance().GetTargetRewardData(BaseDef.BOSSREWARD_TYPE.BR_HURT);
            List<uint> keyHurtList = new List<uint>(dic.Keys);
            for (int i = 0; i < keyHurtList.Count; i++)
            {
                if (totalHurt >= keyHurtList[i] && (hurtFlag & (ushort)Mathf.Pow(2, i)) == 0)
                {
                    show = true;
                    break;
                }
            }
            hurtNotice.SetActive(show);
        }
        /// <summary>
        /// Lets other code switch one notice effect directly; any category other than BR_TIMES or
        /// BR_HURT changes nothing.
        /// </summary>
        public void SetRewardNotice(bool isShow, BaseDef.BOSSREWARD_TYPE type)
        {
            if (type == BaseDef.BOSSREWARD_TYPE.BR_TIMES)
            {
                timesNotice.SetActive(isShow);
                return;
            }

            if (type == BaseDef.BOSSREWARD_TYPE.BR_HURT)
            {
                hurtNotice.SetActive(isShow);
                return;
            }
        }

        public void SetSingleFightReward()
        {
            //播放这里的时候可以De洗了
            if (Singleton<QuestManager>.GetInstance().stBoss.isCanBeKill == true)
            {
                // The isCanBeKill tip is shown once, because the flag is cleared first.
                Singleton<QuestManager>.GetInstance().stBoss.isCanBeKill = false;
                Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 145), null, 0, true);
            }

            // Hides the panel when no message is pending or no fight is recorded. Otherwise it
            // shows the last fight's damage and reads from msg, in this order: a ushort item
            // count, then a uint goods ID and a uint quantity for each item, filling Item/I0,
            // Item/I1 and so on. msg is set to null afterwards, so a later call hides the panel
            // until a new message arrives.
            List<uint> listHurt = Singleton<QuestManager>.GetInstance().stBoss.listHurt;
            USocket.Messages.UMessage msg = Singleton<QuestManager>.GetInstance().msg;
            if (msg == null || listHurt.Count <= 0)
            {
                rewardInfo.SetActive(false);
                return;
            }
            string hurt = listHurt[listHurt.Count - 1].ToString();
            UILabel damageNumber = rewardInfo.transform.Find("Damage/Number").GetComponent<UILabel>();
            damageNumber.text = hurt;
            UIEventListener.Get(rewardInfo.transform.Find("SingleRewardBG").gameObject).onClick = this.OnClick;

            //隐藏掉奖励的item的部分
            rewardInfo.transform.Find("Item/I0").gameObject.SetActive(false);
            rewardInfo.transform.Find("Item/I1").gameObject.SetActive(false);

            ushort uType = msg.ReaduShort();
            if (uType == 1)
            {
                // With exactly one reward, I0 is moved to the fixed local position (114, -77, 0).
                rewardInfo.transform.Find("Item/I0").localPosition = new Vector3(114, -77, 0);
            }
            for (ushort i = 0; i < uType; i++)
            {
                uint uID = msg.ReadUInt();
                Goods goods = Singleton<GoodsReader>.GetInstance().FindGoods(uID);
                uint uiNum = msg.ReadUInt();
                rewardInfo.transform.Find("Item/I" + i + "/Icon").GetComponent<UISprite>().spriteName = goods.strImage;
                rewardInfo.transform.Find("Item/I" + i + "/Num").GetComponent<UILabel>().text = CloverUtils.FormatShow(uiNum);
                rewardInfo.transform.Find("Item/I" + i).gameObject.SetActive(true);
            }
            rewardInfo.SetActive(true);
            Singleton<QuestManager>.GetInstance().msg = null;
        }

        /// <summary>
        /// Per-frame order: base update, then the revive countdown, then the open-window countdown.
        /// </summary>
        private void Update()
        {
            base.Update();
            UpdateRelifeTime();
            UpdateActivityTime();
        }
    }
}
