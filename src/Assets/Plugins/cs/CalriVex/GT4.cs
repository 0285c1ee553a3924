/*
 * Moves a car object along the z axis in legs of fixed length and, at the end of each leg, asks
 * the server for the stage's drop and enemy data. ResultOP resets the car near its start and acts
 * on the result fields. A pass shows reward tips and resets the stage. A loss (cLastResult 0)
 * opens a revive prompt wired to Go and Giveup. A win with a money entry at key 0 spawns coin
 * objects that Move pops one by one. This class only ever resets cLastResult, isPass and
 * dicCurrentGateAllItems; it never sets them to a win, loss or pass. DestroyEnemy,
 * page.DestroyPage and Return2Scene tear the run down.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalriVex
{
    public class GT4 : Singleton<GT4>
    {
        /// <summary>
        /// Length of one leg. Move stops the car once fMoveDist passes it, and ResultOP uses it to
        /// place coins and the enemy.
        /// </summary>
        private const float MaxMoveDist = 50;
        /// <summary>
        /// Units per second. At 15, a 50-unit leg takes about 3.3 seconds.
        /// </summary>
        private const float MoveSpeed = 15.0f;
        public GatePage page;
        public GameObject u3Car;
        /// <summary>
        /// Coin objects spawned for the current leg, popped in list order through
        /// nPenniesListIndex.
        /// </summary>
        private List<GameObject> penniesList;
        public Vector3 currentPos;
        private bool isMove;
        /// <summary>
        /// Distance covered in the current leg, in step with the car's actual translation. It is
        /// reset to 0 by ResultOP and again when a leg ends.
        /// </summary>
        private float fMoveDist;
        /// <summary>
        /// Leg distance at which the next coin pops. Move ignores it while it is 0, and it is only
        /// set on the win path of ResultOP.
        /// </summary>
        private float fMoveDist4Drop;
        private Vector3 sceneIniPos = Vector3.zero;
        /// <summary>
        /// Base start point. ResultOP adds a random z offset to it at every reset.
        /// </summary>
        private Vector3 carInitPos = new Vector3(-2000f, 3f, 64f);

        /// <summary>
        /// -1 means nothing pending, 0 opens the revive prompt and 1 spawns coin drops. Any other
        /// value just starts the car moving.
        /// </summary>
        public sbyte cLastResult;
        public ushort wReviveTimes;
        public ushort wGateTimes;
        public ushort wMaxLevel;
        /// <summary>
        /// Highest level per difficulty, written by SetMaxLevel and read by GetMaxLevel.
        /// </summary>
        private Dictionary<ushort, ushort> dicMaxLevel;
        
        public ushort nextBCost;
        public ushort wIsGot;
        /// <summary>
        /// Entry 0 is the one read as the money drop by ResultOP and Move.
        /// </summary>
        public Dictionary<ushort, BaseDef.tagDropGoods> dicCurrentGateAllItems;
        public ushort wCurrentSelect;
        public GameObject currentEnemy;
        public bool isPass;
        /// <summary>
        /// Number of coin objects the money drop is split into. It is also the divisor for the
        /// amount shown per coin.
        /// </summary>
        private int nMoneySplitCount;
        /// <summary>
        /// Spacing between coins, and between the distances at which they pop.
        /// </summary>
        private float fStepDist;
        /// <summary>
        /// Index of the next coin Move will pop.
        /// </summary>
        private int nPenniesListIndex;
        public bool bNoticeGateReset;

        public GT4()
        {
            currentPos = new Vector3(-2000f, 3f, 64f);

            cLastResult = -1;
            dicCurrentGateAllItems = new Dictionary<ushort, BaseDef.tagDropGoods>();

            isPass = false;

            penniesList = new List<GameObject>();
            dicMaxLevel = new Dictionary<ushort, ushort>();
        }
        /// <summary>
        /// Hides network tips, starts the fire sounds and runs the first ResultOP.
        /// </summary>
        public void Init()
        {
            NetManager.getInstance().isHideTips = true;
            // i runs from 1 to 9, giving child names Fire_01 through Fire_09.
            for (int i = 1; i < 10; i++)
            {
                AudioSource source = GameObject.Find("Scene03/PAOKU_static_1/FX").transform.Find("Fire_0" + i).GetComponent<AudioSource>();
                if (source != null)
                    source.Play();
            }
            ResultOP();
        }
        /// <summary>
        /// Resets the car for a new leg, then acts on isPass or cLastResult. Unless a pass returns
        /// early, it also spawns the gate's enemy model.
        /// </summary>
        public void ResultOP()
        {
            // Random.Range with int arguments excludes the maximum, so the z offset is a whole
            // number from -10 to 9.
            currentPos = carInitPos + Vector3.forward * UnityEngine.Random.Range(-10, 10);
            if (u3Car == null)
            {
                u3Car = GameObject.Find("Scene03/Car");
            }
            u3Car.transform.position = currentPos;
            fMoveDist = 0.0f;
            // On the normal path the page is created or refreshed and then hidden, because isPass
            // is false here.
            if (!isPass)
            {
                if (page == null)
                {
                    page = UIFactory.Creator<GatePage>("UI/Activity/", "GatePage", true, true);
                }
                else
                {
                    page.Refresh();
                }
                page.SetActive(isPass);
            }
            else
            {
                // Pass path: one tip per goods in stGate.listgoods, then a stage reset. The early
                // return below skips the enemy and coin spawning.
                isMove = false;
                
                tagGateInfo stageData = Singleton<QuestManager>.GetInstance().stGate;
                for (int i = 0; i < stageData.listgoods.Count; i++)
                {
                    Goods pGoods = Singleton<GoodsReader>.GetInstance().FindGoods(stageData.listgoods[i].nGoodsID);
                    string strMsg = StringUtil.GetInstance().GetString(11, 11);
                    strMsg = string.Format(strMsg, pGoods.strName);
                    Game.GetInstance().AddForcePlayTips(strMsg, pGoods.strImage, (int)stageData.listgoods[i].nCount);
                }
                Singleton<QuestManager>.GetInstance().ResetGate();
                if (page == null)
                {
                    page = UIFactory.Creator<GatePage>("UI/Activity/", "GatePage", true, true);
                }
                else
                {
                    page.Refresh();
                }
                // isPass is still true at this point, so the page is shown; it is cleared only
                // afterwards.
                page.SetActive(isPass);
                isPass = false;
                return;
            }

            // Loss path: the prompt shows the cost of the next revive, looked up for wReviveTimes
            // + 1. For example, after two revives it prices entry 3.
            if (cLastResult == 0)
            {
                page.gameObject.SetActive(true);
                string msg = StringUtil.GetInstance().GetString(14, 827);
                ushort useTimes = (ushort)(wReviveTimes + 1);
                List<BaseDef.tagDropGoods> useItems = Singleton<GateReviveReader>.GetInstance().GetReviveData(useTimes);
                string strCost = "";
                // Builds a yellow-tagged list such as "[fff000]2 NameA 5 NameB [ffffff]". Goods
                // that cannot be found are skipped, and an empty cost list uses a fallback string
                // instead.
                if (useItems.Count > 0)
                {
                    string str1 = "[fff000]";
                    for (int i = 0; i < useItems.Count; i++)
                    {
                        Goods temp = Singleton<GoodsReader>.GetInstance().FindGoods(useItems[i].nGoodsID);
                        if (temp != null)
                        {
                            string str2 = useItems[i].nCount + temp.strName + " ";
                            str1 += str2;
                        }
                    }
                    str1 += "[ffffff]";
                    strCost = str1;
                }
                else
                {
                    strCost = StringUtil.GetInstance().GetString(14, 828);
                }
                msg = string.Format(msg, strCost);
                CloverUtils.OpenMessageBox(msg, BaseDef.MSGBOX_TYPE.NORMAL, Go, Giveup);
                isMove = false;
                // Cleared so that a later ResultOP does not prompt again for the same loss.
                cLastResult = -1;
            }
            else
            {
                // Every result other than 0, including -1, starts the car.
                isMove = true;

                if (cLastResult == 1 && dicCurrentGateAllItems.ContainsKey(0))
                {
                    nMoneySplitCount = 1;
                    nPenniesListIndex = 0;
                    penniesList.Clear();
                    // Drops of 2000 or more become count/1000 coins, capped at 10. For example,
                    // 3500 gives 3 coins, fStepDist = 0.6/3*50 = 10 and the first pop at 20.
                    // Smaller drops make one coin, popped at a random 15 to 35 units.
                    if (dicCurrentGateAllItems[0].nCount >= 2000)
                    {
                        nMoneySplitCount = MoneySplit(dicCurrentGateAllItems[0].nCount);
                        fStepDist = 0.6f / nMoneySplitCount * MaxMoveDist;
                        fMoveDist4Drop = 10.0f + fStepDist;
                    }
                    else
                    {
                        fMoveDist4Drop = MaxMoveDist * UnityEngine.Random.Range(0.3f, 0.7f);
                    }
                    // fStepDist is not recomputed for a single coin, but with i = 0 its term below
                    // is zero.
                    for (int i = 0; i < nMoneySplitCount; ++i)
                    {
                        GameObject obj = ResourcesManager.GetInstance().Load(CloverUtils.GoodsID2ModelName(dicCurrentGateAllItems[0].nGoodsID)) as GameObject;
                        obj = UnityEngine.Object.Instantiate(obj) as GameObject;
                        // Each coin sits fMoveDist4Drop + fStepDist*i + 20 units toward -z from
                        // the car's start. Its height is snapped to the terrain plus 1.5.
                        Vector3 pos = currentPos - Vector3.forward * fMoveDist4Drop - Vector3.forward * fStepDist * i - new Vector3(0, 0, 20.0f);
                        pos.y = CloverUtils.ClampToTerrain(pos).y + 1.5f;
                        obj.transform.position = pos;
                        penniesList.Add(obj);
                    }
                }
            }
            // Runs for both loss and win results. With no model configured for the gate, only a
            // log entry is written and no enemy appears.
            string strModel = Singleton<GateDataReader>.GetInstance().GetModel(Singleton<QuestManager>.GetInstance().stGate.nGateID);
            if (!string.IsNullOrEmpty(strModel))
            {
                currentEnemy = ResourcesManager.GetInstance().Load(strModel) as GameObject;
                currentEnemy = UnityEngine.Object.Instantiate(currentEnemy) as GameObject;
                Vector3 temp = currentPos - Vector3.forward * MaxMoveDist - new Vector3(0, 0, 20.0f);
                // The enemy is placed at y = 0 rather than on the terrain, unlike the coins.
                temp.y = 0;
                currentEnemy.transform.position = temp;
            }
            else
            {
                DebugUtil.GetInstance().Log("第" + Singleton<QuestManager>.GetInstance().stGate.nGateID + "层模型ID不存在");
            }
        }

        /// <summary>
        /// Integer division truncates, so 2999 gives 2 and 15000 gives 15, capped to 10. Callers
        /// only pass amounts of 2000 or more, so the result is at least 2.
        /// </summary>
        private int MoneySplit(uint num)
        {
            int result = (int)(num / 1000);
            if (result > 10)
                result = 10;
            return result;
        }

        /// <summary>
        /// Destroys any coins still alive and the enemy. The list itself is cleared on the next win
        /// in ResultOP.
        /// </summary>
        public void DestroyEnemy()
        {
            for (int i = 0; i < penniesList.Count; i++)
            {
                if (penniesList[i] != null)
                {
                    UnityEngine.Object.Destroy(penniesList[i]);
                }
            }
            UnityEngine.Object.Destroy(currentEnemy);
        }

        public void StopSounds()
        {
            for (int i = 1; i < 10; i++)
            {
                AudioSource source = GameObject.Find("Scene03/PAOKU_static_1/FX").transform.Find("Fire_0" + i).GetComponent<AudioSource>();
                if (source != null)
                    source.Stop();
            }
        }

        /// <summary>
        /// Abandons the run: clears the gate's bSend flag and PK type, sends a reset with argument
        /// 1, destroys the scene objects and page, and returns to the previous scene.
        /// </summary>
        private void Giveup()
        {
            Singleton<QuestManager>.GetInstance().stGate.bSend = false;
            Battlefield.GetInstance().pktype = Battlefield.PK_TYPE.PK_NULL;
            NetManager.getInstance().SendGateReset(1);
            DestroyEnemy();
            page.DestroyPage();
            Game.GetInstance().Return2Scene();
        }

        /// <summary>
        /// Confirm handler of the revive prompt. It checks every required item against inventory
        /// before reviving.
        /// </summary>
        private void Go()
        {
            bool isMoney = true;
            bool isCharge = false;
            int cost = 0;
            ushort useTimes = (ushort)(wReviveTimes + 1);
            List<BaseDef.tagDropGoods> useItems = Singleton<GateReviveReader>.GetInstance().GetReviveData(useTimes);
            if (useItems.Count > 0)
            {
                for (int i = 0; i < useItems.Count; i++)
                {
                    // A single item short of its required count is enough to block the revive.
                    if (useItems[i].nCount > Game.GetInstance().mainShape.FindGoodsINResPkg(useItems[i].nGoodsID))
                    {
                        isMoney = false;
                    }
                    // The cost of this goods ID is remembered and passed to PurchasDiamond once
                    // the revive goes ahead.
                    if (useItems[i].nGoodsID == 50003)
                    {
                        isCharge = true;
                        cost = (int)useItems[i].nCount;
                    }
                }
            }
            if (isMoney)
            {
                isMove = true;
                // Incremented so the next loss prices the following revive entry.
                wReviveTimes += 1;
                NetManager.getInstance().SendGateRelife();
                if (isCharge)
                {
                    CloverUtils.PurchasDiamond(BaseDef.PurchaseWay.Gate_Relife, cost, 1);
                }
            }
            else
            {
                // Shows a message with a charge callback, then gives up right away, so the run
                // ends whatever the player picks.
                CloverUtils.OpenMsgBox(StringUtil.GetInstance().GetString(11, 7), page.gameObject.name, CloverUtils.Go2Charge);
                Giveup();
            }
        }

        /// <summary>
        /// Reopens the revive prompt with the header string 863 instead of 827. Cost text, buttons
        /// and result reset are built the same way as in ResultOP.
        /// </summary>
        public void ChargeSuccess()
        {
            string msg = StringUtil.GetInstance().GetString(14, 863);
            ushort useTimes = (ushort)(wReviveTimes + 1);
            List<BaseDef.tagDropGoods> useItems = Singleton<GateReviveReader>.GetInstance().GetReviveData(useTimes);
            string strCost = "";
            if (useItems.Count > 0)
            {
                string str1 = "[fff000]";
                for (int i = 0; i < useItems.Count; i++)
                {
                    Goods temp = Singleton<GoodsReader>.GetInstance().FindGoods(useItems[i].nGoodsID);
                    if (temp != null)
                    {
                        string str2 = useItems[i].nCount + temp.strName + " ";
                        str1 += str2;
                    }
                }
                str1 += "[ffffff]";
                strCost = str1;
            }
            else
            {
                strCost = StringUtil.GetInstance().GetString(14, 828);
            }
            msg = string.Format(msg, strCost);
            CloverUtils.OpenMessageBox(msg, BaseDef.MSGBOX_TYPE.NORMAL, Go, Giveup);
            isMove = false;
            cLastResult = -1;
        }

        /// <summary>
        /// Drives Move each frame while isMove is set.
        /// </summary>
        public void Update()
        {
            if (isMove)
            {
                Move();
            }
        }

        /// <summary>
        /// Advances the car while the page stays hidden. A leg ends once fMoveDist passes
        /// MaxMoveDist, and coins pop at each fMoveDist4Drop threshold along the way.
        /// </summary>
        private void Move()
        {
            if (isMove)
            {
                page.gameObject.SetActive(false);
                fMoveDist += Time.deltaTime * MoveSpeed;
                u3Car.transform.Translate(Vector3.forward * Time.deltaTime * MoveSpeed, Space.World);
                // End of leg: stop, show the page, request drop and enemy data, and flag the
                // battle-ready page.
                if (fMoveDist > MaxMoveDist)
                {
                    fMoveDist = 0.0f;
                    isMove = false;
                    page.gameObject.SetActive(true);
                    NetManager.getInstance().SendForGateDrop();
                    NetManager.getInstance().GetEnemyData();
                    NetManager.getInstance().isBattleReadyPage = true;
                    AudioContorller.GetInstance().Play("Audio/GT4/Enemy");
                }
                else if (fMoveDist4Drop != 0.0f && cLastResult == 1 && fMoveDist > fMoveDist4Drop)
                {
                    // Shows the per-coin share. The cast applies to nCount first, so 3500 over 3
                    // coins shows 1166 by integer division.
                    if (dicCurrentGateAllItems.ContainsKey(0))
                    {
                        Goods pGoods = Singleton<GoodsReader>.GetInstance().FindGoods(dicCurrentGateAllItems[0].nGoodsID);
                        string strMsg = StringUtil.GetInstance().GetString(11, 11);
                        strMsg = string.Format(strMsg, pGoods.strName);
                        strMsg = StringUtil.GetInstance().GetString(11, 168) + strMsg;
                        Game.GetInstance().AddForcePlayTips(strMsg, pGoods.strImage, (int)dicCurrentGateAllItems[0].nCount / nMoneySplitCount, true, 0.8f);
                        AudioContorller.GetInstance().Play("Audio/Battlefield/Star");
                    }
                    // Plays the coin's animation on its "Obj" child and destroys the coin two
                    // seconds later. Only one coin can pop per frame.
                    if (nPenniesListIndex < penniesList.Count && penniesList[nPenniesListIndex] != null)
                    {
                        penniesList[nPenniesListIndex].transform.Find("Obj").animation.Play("Anim_bujijiang1");
                        UnityEngine.Object.Destroy(penniesList[nPenniesListIndex++], 2.0f);
                        
                    }
                    // Stops dropping after a single coin or once every coin has popped. Otherwise
                    // it moves the threshold on, e.g. 20, 30, 40 for 3 coins; the last pop always
                    // falls at 10 + 0.6*50 = 40, inside the leg.
                    if (nMoneySplitCount == 1 || nPenniesListIndex >= penniesList.Count)
                    {
                        cLastResult = -1;
                    }
                    else
                    {
                        fMoveDist4Drop += fStepDist;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the notice flag and opens an OK-only box whose confirm runs OnConfirm.
        /// </summary>
        public void ShowGateResetMsgBox()
        {
            bNoticeGateReset = false;
            string msg = StringUtil.GetInstance().GetString(14, 839);
            CloverUtils.OpenMessageBox(msg, BaseDef.MSGBOX_TYPE.MSG_OK, new MessageBox.MessageBoxDo(OnConfirm), null);
        }

        /// <summary>
        /// Tears the scene down only while the game state is GT4; otherwise it does nothing. Unlike
        /// Giveup, it sends no reset request.
        /// </summary>
        void OnConfirm()
        {
            if (Game.GetInstance().GetGameState() == GameState.GT4)
            {
                Battlefield.GetInstance().pktype = Battlefield.PK_TYPE.PK_NULL;
                DestroyEnemy();
                page.DestroyPage();
                Game.GetInstance().Return2Scene();
            }
        }

        public ushort wMaxDiff;
        public ushort wDiff;
        public ushort wUseStar;
        /// <summary>
        /// Zeroes the got, times, difficulty and star counters and resets stGate. It refreshes
        /// GatePage if it is open, and ActivityPage only when cActivityPage is 1.
        /// </summary>
        public void TweentyFourReset()
        {
            wIsGot = 0;
            wGateTimes = 0;
            wDiff = 0;
            Singleton<QuestManager>.GetInstance().stGate.TweentyfourReset();
            wUseStar = 0;
            // This local page shadows the field and is looked up by UI name, so the stored page
            // field is left untouched.
            GameObject page = CloverUtils.GetUIObjByName("GatePage");
            if (page)
            {
                GatePage gatePage = page.GetComponent<GatePage>();
                gatePage.Refresh();
            }
            page = CloverUtils.GetUIObjByName("ActivityPage");
            if (page && UIFactory.cActivityPage == 1)
            {
                ActivityPage gatePage = page.GetComponent<ActivityPage>();
                gatePage.SpecialUpdate();
            }
        }
        /// <summary>
        /// Inserts or overwrites, so repeated calls keep only the latest level for a difficulty.
        /// </summary>
        public void SetMaxLevel(ushort wDiff, ushort wLevel)
        {
            if (dicMaxLevel.ContainsKey(wDiff))
            {
                dicMaxLevel[wDiff] = wLevel;
            }
            else
            {
                dicMaxLevel.Add(wDiff, wLevel);
            }
        }
        public ushort GetMaxLevel()
        {
            return GetMaxLevel(this.wDiff);
        }
        /// <summary>
        /// Returns 0 for a difficulty never stored, since TryGetValue outputs the default value.
        /// </summary>
        ushort GetMaxLevel(ushort diff)
        {
            ushort result=0;
            dicMaxLevel.TryGetValue(diff, out result);
            return result;
        }
        /// <summary>
        /// Inclusive check: with wMaxDiff 3, difficulties 0 through 3 count as passed.
        /// </summary>
        public bool IsPass(ushort diff)
        {
            return diff <= wMaxDiff;
        }
    }
}
