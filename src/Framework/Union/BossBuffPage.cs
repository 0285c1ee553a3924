/*
 * Fills a boss-buff purchase panel from the union data reader and handles its Buy and Close
 * buttons. UpdateAllBuff reuses the child rows already under "BuffList" and writes each buff id
 * into its row's name. OnClick later parses that name to find which buff a Buy click belongs to.
 * SetShowBuffDic rebuilds the shared dicBuffShow on every update, and the "GainBuff" label is
 * built from it, with bought buffs summed by description.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CalriVex
{
    public class BossBuffPage : UIPage
    {
        /// <summary>
        /// Bought-buff totals keyed by buff description; SetShowBuffDic clears and refills this on
        /// every UpdateAllBuff call.
        /// </summary>
        Dictionary<string, float> dicBuffShow;
        string cmSprite = "14";
        string strAvilible = "19";
        string strUnavilible = "29";

        public BossBuffPage()
        {
            dicBuffShow = new Dictionary<string, float>();
        }

        public override void InitPage()
        {
            data.InitDM( this.gameObject );
            UIEventListener.Get(data.GetUIObject("Close")).onClick = OnClick;
        }

        public override void DestroyPage()
        {
            Object.Destroy(this.gameObject);
        }

        public void UpdateAllBuff()
        {
            Dictionary<uint, BossBuffData> allBuff = Singleton<UnionDataReader>.GetInstance().dicBossBuff;

            Transform trans = data.GetUIObject("BuffList").transform;

            // Every row is hidden first so that rows left over from a longer earlier list do not
            // stay visible.
            for (int i = 0, max = trans.childCount; i < max; i++)
            {
                trans.GetChild(i).gameObject.SetActive( false );
            }

            int index = 0;
            // index advances only for buffs that BuffReader returns, so the shown rows stay packed
            // from the first child with no gaps.
            foreach (KeyValuePair<uint, BossBuffData> buff in allBuff)
            {
                BuffData bd = Singleton<BuffReader>.GetInstance().GetBuff(buff.Key);

                if (null != bd)
                {
                    // The row name carries the buff id, and OnClick reads it back with uint.Parse
                    // on a Buy click.
                    trans.GetChild(index).gameObject.name = buff.Key.ToString();
                    // The value is multiplied by 100 so that a fraction reads as a percentage; the
                    // bracketed hex tags are NGUI colour tags around the number.
                    trans.GetChild(index).Find("Dec").GetComponent<UILabel>().text = bd.buffDesc + "[54ff00]" + bd.value * 100 + "[ffffff]%";
                    trans.GetChild(index).Find("Cost").GetComponent<UILabel>().text = CloverUtils.FormatShow(buff.Value.cost);
                    // The remaining purchase count is clamped at zero, so lTimes 5 and bTimes 7
                    // show 0 rather than -2.
                    int times = buff.Value.lTimes - buff.Value.bTimes;
                    if (times < 0)
                    {
                        times = 0;
                    }
                    trans.GetChild(index).Find("Times").GetComponent<UILabel>().text = times.ToString();
                    // The button is first wired and marked available, then undone when
                    // CanBuyTagBuff refuses, so a reused row never keeps its previous state.
                    UIEventListener.Get(trans.GetChild(index).Find("Buy").gameObject).onClick = OnClick;
                    trans.GetChild(index).Find("Buy/Background").GetComponent<UISprite>().spriteName = strAvilible;

                    if( !Singleton<UnionDataReader>.GetInstance().CanBuyTagBuff( buff.Value ))
                    {
                        UIEventListener.Get(trans.GetChild(index).Find("Buy").gameObject).onClick = null;
                        trans.GetChild(index).Find("Buy/Background").GetComponent<UISprite>().spriteName = strUnavilible;
                    }

                    SetCondition( buff.Value, trans.GetChild( index ) );
                    trans.GetChild(index).gameObject.SetActive(true);
                    index++;
                }
            }

            SetShowBuffDic();

            UILabel label = data.GetUIElem<UILabel>("GainBuff");
            string buffShow = "";
            // Each entry is padded with trailing spaces as a separator, and Trim drops the padding
            // after the last one.
            foreach (KeyValuePair<string, float> buff in dicBuffShow)
            {
                buffShow += buff.Key + "[54ff00]" + buff.Value * 100 + "[ffffff]%       ";
            }
            buffShow = buffShow.Trim();
            label.text = buffShow;
        }

        void SetShowBuffDic()
        {
            Dictionary<uint, float> boughtBuff = Singleton<UnionDataReader>.GetInstance().dicBoughtBuff;
            dicBuffShow.Clear();

            foreach (KeyValuePair<uint, float> buff in boughtBuff)
            {
                BuffData bd = Singleton<BuffReader>.GetInstance().GetBuff(buff.Key);
                // Buffs that share a description add up: two bought buffs of 0.1 become one entry
                // of 0.2, which the label shows as 20%.
                if (dicBuffShow.ContainsKey(bd.buffDesc))
                {
                    dicBuffShow[bd.buffDesc] = dicBuffShow[bd.buffDesc] + bd.value;
                }
                else
                {
                    dicBuffShow.Add(bd.buffDesc, bd.value);
                }
            }
        }

        /// <summary>
        /// Inside this method, data is the parameter and hides the page's data field. The badge is
        /// shown only when GlobalConfig's bVip is set. isNeed_CM takes priority over needVipLv, and
        /// with neither set the badge is hidden.
        /// </summary>
        void SetCondition( BossBuffData data, Transform tagObj )
        {
            tagObj.Find("Condition").gameObject.SetActive( Singleton<GlobalConfig>.GetInstance().bVip );
            if (data.isNeed_CM > 0)
            {
                tagObj.Find("Condition").GetComponent<UISprite>().spriteName = cmSprite;
                return;
            }
            if( data.needVipLv > 0 )
            {
                // The sprite name is needVipLv offset by 8, so needVipLv 3 selects sprite "11".
                tagObj.Find("Condition").GetComponent<UISprite>().spriteName = ( 8 + data.needVipLv ).ToString();
                return;
            }
            tagObj.Find("Condition").gameObject.SetActive( false );
        }

        void OnClick(GameObject go)
        {
            if ("Close" == go.name)
            {
                // The panel's parent must carry a UnionPage component, because canOprate is set
                // back to true on it before the panel hides.
                this.gameObject.transform.parent.GetComponent<UnionPage>().canOprate = true;
                this.gameObject.SetActive(false);
            }
            else if ("Buy" == go.name)
            {
                uint buffID = uint.Parse(go.transform.parent.name);

                BossBuffData data = Singleton<UnionDataReader>.GetInstance().GetTagBuffData( buffID );
                if (null == data)
                {
                    Debug.LogError("没有找到BuffID为" + buffID + "的BUFF，看是不是配置错了？");
                    return;
                }

                // The count of item 50003 in the player's package is checked against the buff's
                // cost before any request is sent. A shortfall instead opens a message box whose
                // handler is Go2Charge.
                uint goldNum = Game.GetInstance().mainShape.FindGoodsINResPkg(50003);
                if (goldNum < data.cost)
                {
                    CloverUtils.OpenMsgBox(StringUtil.GetInstance().GetString(11,7), this.gameObject.transform.parent.name, CloverUtils.Go2Charge, null );
                    return;
                }

                // The buy request is sent first, and the same cost is then passed to
                // PurchasDiamond with the buff id as text.
                NetManager.getInstance().BuyBuff4UnionWorldBoss(buffID);
                CloverUtils.PurchasDiamond(BaseDef.PurchaseWay.Union_BuyBuff, data.cost, 1, data.buffID.ToString());
            }
        }
    }
}
