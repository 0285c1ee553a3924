/*
 * Shows the decomposition preview for one equipment item and sends the decompose request. Init
 * binds the widgets and sets mode 1, then UpdatePage must be called with an item. It fills the
 * icon, grade stars and three result slots: money, up to two material stacks and, in mode 1, a
 * random-return entry. The mode is kept in disType: 1 for the NormalDis toggle and 2 for the Boli
 * toggle. Changing the mode reruns UpdatePage with the stored item. PlayEffect and ClearEffect
 * switch the effect objects and the public isPlayingEffect flag.
 */
using UnityEngine;
using BaseDef;

namespace CalriVex
{
    public class GoodsDisintegrate
    {
        public GameObject uiPage;
        public UISprite icon;
        public Transform result;
        /// <summary>
        /// Set to the item's quality; it picks the random-return text and, from 4 up, makes
        /// Disintegrate ask for confirmation first.
        /// </summary>
        int scoreNum;
        tagGoods thisGoods;
        int grade;
        int et;
        int level0;
        UIDataManager textManager;
        GameObject fx001;
        GameObject fx002;

        public bool isPlayingEffect;

        /// <summary>
        /// Sent with the decompose request and used to choose the return formulas.
        /// </summary>
        byte disType;
        UIToggle expertBoli;
        UIToggle normalDis;
        UILabel price;

        public GoodsDisintegrate()
        {
            textManager = new UIDataManager();
        }

        public void Init(GameObject disintegratePage)
        {
            uiPage = disintegratePage;
            textManager.InitText(uiPage);
            icon = uiPage.transform.Find("Icon").GetComponent<UISprite>();
            result = disintegratePage.transform.Find("Result");
            price = uiPage.transform.Find("Disintegrate/Price").GetComponent<UILabel>();
            expertBoli = uiPage.transform.Find("Boli").GetComponent<UIToggle>();
            normalDis = uiPage.transform.Find("NormalDis").GetComponent<UIToggle>();
            // Starts in mode 1 so UpdatePage has a defined mode before its first call.
            InitExpertBoli();
            UIEventListener.Get(disintegratePage.transform.Find("Disintegrate").gameObject).onClick = OnClick;
            UIEventListener.Get(disintegratePage.transform.Find("Back").gameObject).onClick = OnClick;
            UIEventListener.Get(uiPage.transform.Find("Boli").gameObject).onClick = OnClick;
            UIEventListener.Get(uiPage.transform.Find("NormalDis").gameObject).onClick = OnClick;
            fx001 = disintegratePage.transform.Find("Effect/fx1/fx001").gameObject;
            fx002 = disintegratePage.transform.Find("Effect/fx2/fx002").gameObject;
        }

        /// <summary>
        /// Resets the toggles and the mode to 1 without redrawing; UpdatePage must run afterwards
        /// for the slots to match.
        /// </summary>
        public void InitExpertBoli()
        {
            normalDis.value = true;
            expertBoli.value = false;
            disType = 1;
        }
        
        /// <summary>
        /// Reads quality, equipment type and strengthen level from the item and redraws everything
        /// from them; the mode-switch handlers call it again with the stored item.
        /// </summary>
        public void UpdatePage(tagGoods goods)
        {
            thisGoods = goods;
            grade = (int)goods.goods.GetAttrEx(GOODS_ADDON_PROPERTIES.GAP_QUALITY).lValue1;
            et = (int)goods.goods.GetAttrEx(GOODS_ADDON_PROPERTIES.GAP_EQUIPTYPE).lValue1;
            level0 = (int)thisGoods.goods.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_LEVEL).lValue1;
            scoreNum = grade;
            // Only mode 2 shows a price; mode 1 shows 0.
            price.text = CloverUtils.FormatShow((uint)(disType == 2 ? GoodsStrengthenDataReader.GetInstance().GetTagEquipExpertDecomPrice(grade, level0) : 0));
            //显示装备信息和强化等级
            icon.spriteName = goods.goods.strImage;
            if (level0 != 0)
            {
                icon.transform.Find("Level0").GetComponent<UILabel>().text = "+" + level0;
            }
            else        //强化等级为0就不显示了
            {
                icon.transform.Find("Level0").GetComponent<UILabel>().text = "";
            }

            Transform gradeSign = icon.transform.Find("Grade");
            // Turns on one star per quality point, up to five: quality 3 lights G0 to G2.
            for (int i = 0; i < 5; i++)
            {
                if (grade > i)
                {
                    gradeSign.Find("G" + i).gameObject.SetActive(true);
                }
                else
                {
                    gradeSign.Find("G" + i).gameObject.SetActive(false);
                }
            }

            string gradeGet = GoodsReader.GetInstance().GetGoodsNameColor(grade);
            icon.transform.Find("Label").GetComponent<UILabel>().text = gradeGet + goods.goods.strName;

            // Clears all three result slots first, so a slot not filled below stays empty instead
            // of keeping the previous item's data.
            for (int i = 0; i < 3; i++)
            {
                result.Find("R" + i + "/Icon").GetComponent<UISprite>().spriteName = "";
                result.Find("R" + i + "/Name").GetComponent<UILabel>().text = "";
                result.Find("R" + i + "/Icon").GetChild(0).GetComponent<UILabel>().text = "";
            }

            uint cost = GoodsStrengthenDataReader.GetInstance().GetAllCostMoney(grade, (EQUIP_TYPE)et,level0);          
            // In mode 1 the return is quality times 1000 plus the strengthening cost scaled by the
            // configured money factor; quality 3, cost 2000 and a factor of 0.5 would give 3000 +
            // 1000 = 4000. Mode 2 returns the full cost.
            float caculateReturnCost = grade*1000 +cost*GlobalConfig.GetInstance().fEquipDisReturn_Money;
            if (disType == 2)
                caculateReturnCost = cost;
            int moneyReturnCount = Mathf.CeilToInt(caculateReturnCost);    //拆解得到的金钱
            // Rounds to nearest with halves going up: 2.3 has ceiling 3, more than 0.5 above, so
            // 2; 2.5 stays at 3.
            cost = (uint) (moneyReturnCount - caculateReturnCost > 0.5f ? moneyReturnCount - 1: moneyReturnCount);
            result.Find("R0/Icon").GetComponent<UISprite>().spriteName = "60001";
            result.Find("R0/Icon").GetChild(0).GetComponent<UILabel>().text = CloverUtils.FormatShow(cost);   

            uint prenticedOne;
            uint pCount1;
            uint prenticedTwo;
            uint pCount2;

            // Gets the two material kinds and counts spent on strengthening; each count is scaled
            // by the goods factor in mode 1 and rounded like the money.
            GoodsStrengthenDataReader.GetInstance().GetAllCostItems(grade, (EQUIP_TYPE)et, level0, out prenticedOne, out pCount1, out prenticedTwo, out pCount2);

            caculateReturnCost = (float)pCount1*GlobalConfig.GetInstance().fEquipDisReturn_Goods;
            if (disType == 2)
                caculateReturnCost = pCount1;
            int chipReturnCount = Mathf.CeilToInt(caculateReturnCost);
            pCount1 = (uint)(chipReturnCount-caculateReturnCost > 0.5f ? chipReturnCount-1: chipReturnCount);
            // First free slot for the random-return entry: 1 if the first material is not shown, 2
            // if it is, plus one if the second material is shown.
            ushort randomReturn = 0;
            if (pCount1 != 0)
            {
                Goods goodsOne = GoodsReader.GetInstance().FindGoods(prenticedOne);
                result.Find("R1/Icon").GetComponent<UISprite>().spriteName = goodsOne.strImage;
                int g1 = (int)goodsOne.GetAttrEx(GOODS_ADDON_PROPERTIES.GAP_QUALITY).lValue1;
                string gradeGetOne = GoodsReader.GetInstance().GetGoodsNameColor(g1);
                result.Find("R1/Icon").GetChild(0).GetComponent<UILabel>().text ="X"+ pCount1;            
                randomReturn = 2;               
            }
            else
            {
                randomReturn = 1;
            }

            caculateReturnCost = (float)pCount2*GlobalConfig.GetInstance().fEquipDisReturn_Goods;
            if (disType == 2)
                caculateReturnCost = pCount2;
            int chipTwoReturnCount = Mathf.CeilToInt(caculateReturnCost);
            pCount2 = (uint)(chipTwoReturnCount-caculateReturnCost > 0.5f?chipTwoReturnCount-1: chipTwoReturnCount);
            if (pCount2 != 0)
            {
                Goods goodsTwo = GoodsReader.GetInstance().FindGoods(prenticedTwo);
                result.Find("R2/Icon").GetComponent<UISprite>().spriteName = goodsTwo.strImage;               
                int g2 = (int)goodsTwo.GetAttrEx(GOODS_ADDON_PROPERTIES.GAP_QUALITY).lValue1;
                string gradeGetTwo = GoodsReader.GetInstance().GetGoodsNameColor(g2);
                result.Find("R2/Icon").GetChild(0).GetComponent<UILabel>().text =  "X"+ pCount2;           
                // With both materials shown this reaches 3, and FillRandomReturn then draws
                // nothing.
                randomReturn++;
            }                                 
            if (disType == 1)
                FillRandomReturn(randomReturn,goods);            
        }

     
        /// <summary>
        /// Writes the random-return entry into slot R1 or R2, with no count; its text is string 301
        /// + quality, so 304 for quality 3.
        /// </summary>
        void FillRandomReturn(ushort randomPlace, tagGoods goods)
        { 
            if (randomPlace > 2)
                return;
                result.Find("R" + randomPlace + "/Icon").GetComponent<UISprite>().spriteName = 60000u.ToString();              
                result.Find("R" + randomPlace + "/Icon").GetChild(0).GetComponent<UILabel>().text = "";        
                string info = StringUtil.GetInstance().GetString(14,(uint)(301+scoreNum));
                result.Find("R" + randomPlace + "/Name").GetComponent<UILabel>().text = info;                   
        }

        /// <summary>
        /// Handles the Disintegrate, mode toggle and Back buttons by object name.
        /// </summary>
        void OnClick(GameObject go)
        {
            if ("Disintegrate" == go.name)
            {            
                // Quality 4 or more opens a message box instead, and the request is then sent only
                // from ConfirmClicked.
                if (scoreNum >= 4)
                {
                    string message = StringUtil.GetInstance().GetString(14, 301);
                    CloverUtils.OpenMessageBox(message, MSGBOX_TYPE.NORMAL, ConfirmClicked, null);
                    return;
                }

                NetManager.getInstance().SendDecompseGoodsMsg(thisGoods.guid, disType);
                // On the PT_RK platform, mode 2 records a diamond purchase of the expert price and
                // mode 1 records an item use with TDGAItem.
                if (PlatformType.PT_RK == Platform.GetInstance().pType)
                {
                    if (2 == disType)
                    {
                        int num = Singleton<GoodsStrengthenDataReader>.GetInstance().GetTagEquipExpertDecomPrice(grade, level0);
                        CloverUtils.PurchasDiamond(PurchaseWay.Expert_GoodsDis, num, 1, thisGoods.goods.strName + grade);
                    }
                    else if (1 == disType)
                    {
                        TDGAItem.OnUse(thisGoods.goods.strName, 1);
                    }   
                }
            }
            else if ("NormalDis" == go.name)
            {
                // Clicking the active option sets its toggle back on so it stays selected;
                // switching modes turns the other toggle off and redraws.
                if (disType == 1)
                {
                    normalDis.value = true;
                }
                else
                {
                    expertBoli.value = false;
                    disType = 1;
                    UpdatePage(thisGoods);
                }
            }
            else if ("Boli" == go.name)
            {
                // Mode 2 needs a strengthen level above 0; otherwise a tip is shown and the toggle
                // is set back off without changing the mode.
                if (level0 <= 0)
                {
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11,49), null, 0, true, 0.8f);
                    expertBoli.value = false;
                    return;
                }
                if (disType == 2)
                {
                    expertBoli.value = true;
                }
                else
                {
                    normalDis.value = false;
                    disType = 2;
                    UpdatePage(thisGoods);
                }
            }
            else if ("Back" == go.name)
            {
                // Stops the effects before hiding the page so they are not still showing on the
                // next open.
                ClearEffect();
                uiPage.SetActive(false);
            }
        }
        /// <summary>
        /// Runs when the high-quality confirmation is accepted and repeats the send and platform
        /// recording of the Disintegrate branch.
        /// </summary>
        void ConfirmClicked()
        {
            NetManager.getInstance().SendDecompseGoodsMsg(thisGoods.guid,disType);
            if (PlatformType.PT_RK == Platform.GetInstance().pType)
            {
                if (2 == disType)
                {
                    int num = Singleton<GoodsStrengthenDataReader>.GetInstance().GetTagEquipExpertDecomPrice(grade, level0);
                    CloverUtils.PurchasDiamond(PurchaseWay.Expert_GoodsDis, num, 1, thisGoods.goods.strName + grade);
                }
                else if (1 == disType)
                {
                    TDGAItem.OnUse(thisGoods.goods.strName, 1);
                }
            }
        }

        /// <summary>
        /// Activates both effect objects and restarts their tweens and sprite animation, so each
        /// call replays the effect from the start.
        /// </summary>
        public void PlayEffect()
        {
            isPlayingEffect = true;
            fx001.SetActive(true);
            fx001.GetComponent<TweenAlpha>().enabled = true;
            fx001.GetComponent<TweenAlpha>().ResetToBeginning();
            fx001.GetComponent<TweenPosition>().enabled = true;
            fx001.GetComponent<TweenPosition>().ResetToBeginning();
            fx001.GetComponent<TweenScale>().enabled = true;
            fx001.GetComponent<TweenScale>().ResetToBeginning();
            fx002.SetActive(true);
            fx002.GetComponent<UISpriteAnimation>().Reset();
        }

        public void ClearEffect()
        {
            isPlayingEffect = false;
            fx001.SetActive(false);
            fx002.SetActive(false);
        }
    }
}
