/*
 * Drives a number-reel draw panel. A Begin click checks the remaining draw times and the owned
 * amount of goods 50003, then sends the request, and DecodeResult stores the amount won in result.
 * While the panel is active, Update spins the unsettled digit labels, then settles one per
 * interval from the highest child down to child 0; after that the tip is shown and the cost labels
 * refresh. canStart blocks new clicks from the moment a request is sent until ShowResultTips has
 * shown a result. When the panel is not active, a result is shown as a tip at once instead of
 * animated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalriVex
{
    public class MoneyGodsPage
    {
        /// <summary>
        /// True while the panel is shown; when it is false, Update does nothing and DecodeResult
        /// skips the animation.
        /// </summary>
        bool bOnWork;
        GameObject uiPage;
        GameObject numGroup;
        UISprite limitTime;
        UILabel endingTime;
        UILabel cost;
        UILabel baseGet;
        UILabel ownDiamond;

        /// <summary>
        /// bStart makes the digits spin and bSetResult starts settling them one by one. timer
        /// measures the showTime of spin before settling begins, jTimer the jInterval between spin
        /// steps, and rTimer the interval between settled digits.
        /// </summary>
        bool bStart;
        bool bSetResult;
        float timer = 0.0f;
        float jTimer = 0.0f;
        float rTimer = 0.0f;
        float showTime = 1.0f;
        float interval = 1.0f;
        float jInterval = 0.05f;
        /// <summary>
        /// Amount won from the last reply; 0 means no result is waiting, which ShowResultTips and
        /// CloseShow both check.
        /// </summary>
        uint result;
        /// <summary>
        /// Count of digits not yet settled; the labels named 0 to resultIndex-1 still spin.
        /// </summary>
        byte resultIndex = 5;
        bool canStart = true;

        public MoneyGodsPage()
        {
            bOnWork = false;
        }

        public void Init(GameObject mgUI)
        {
            uiPage = mgUI;
            numGroup = uiPage.transform.Find("NumGroup").gameObject;
            limitTime = uiPage.transform.Find("TimeLimit").GetComponent<UISprite>();
            endingTime = uiPage.transform.Find("EndingTime").GetComponent<UILabel>();
            cost = uiPage.transform.Find("Begin/Cost").GetComponent<UILabel>();
            baseGet = uiPage.transform.Find("BaseGet").GetComponent<UILabel>();
            ownDiamond = uiPage.transform.Find("OwnDia").GetComponent<UILabel>();
            UIEventListener.Get(uiPage.transform.Find("Begin").gameObject).onClick = OnClick;
        }

        public void SetActive(bool bActive)
        {
            bOnWork = bActive;
            if(bOnWork == false)
            {
                // Hiding the panel stops any animation, scrambles the digits and shows any result
                // that was still waiting.
                ResetPage();
            }
            else
            {
                Refresh();
            }
            uiPage.SetActive(bActive);
        }

        void ResetPage()
        {
            bStart = false;
            bSetResult = false;
            resultIndex = 5;
            for(int i = 0, iEnd = numGroup.transform.childCount; i < iEnd; i++)
            {
                // Each digit label gets a random 0 to 9, since Range with int arguments excludes
                // the upper bound 10.
                numGroup.transform.GetChild(i).GetComponent<UILabel>().text = UnityEngine.Random.Range(0, 10).ToString();
            }
            CloseShow();
        }

        public void CloseShow()
        {
            if(result != 0)
            {
                ShowResultTips();
            }
        }

        void RefreshRes()
        {
            uint num = Game.GetInstance().mainShape.FindGoodsINResPkg(50003);
            ownDiamond.text = CloverUtils.FormatShow(num);
        }

        void Refresh()
        {
            // The sprite is picked by the remaining draw count: with 3 times left, sprite 3 is
            // used.
            limitTime.spriteName = Game.GetInstance().mainShape.gamebleTimes.ToString();
            //用次数限制取消费者列表
            if(Game.GetInstance().mainShape.gamebleTimes > 0)
            {
                List<ushort> gamebleCost = Singleton<QuestManager>.GetInstance().gamebleCostList;
                // Costs are taken from the end of the list backward as times drop. With 5 costs, 5
                // times left uses entry 0 and 1 time left uses entry 4. The base gain is the cost
                // times gamebleBaseMulti, rounded.
                ushort costNum = gamebleCost[gamebleCost.Count - Game.GetInstance().mainShape.gamebleTimes];
                cost.text = CloverUtils.FormatShow(costNum);
                int baseGetNum = Mathf.RoundToInt(costNum * Singleton<QuestManager>.GetInstance().gamebleBaseMulti);
                baseGet.text = CloverUtils.FormatShow((uint)baseGetNum);
            }
            else
            {
                cost.text = "";
                baseGet.text = "";
            }
            RefreshRes();
        }

        private void UpdateAcCloseLabel()
        {
            if(!Singleton<QuestManager>.GetInstance().IsTagActivityOpen(Activity_Type.Activity_yingcaishen))
            {
                endingTime.text = "";
                return;
            }

            if(Game.GetInstance().mainShape.gamebleTimes <= 0)
            {
                endingTime.gameObject.SetActive(false);
                return;
            }
            endingTime.gameObject.SetActive(true);
            string Day = StringUtil.GetInstance().GetString(14, 929);
            string Hour = StringUtil.GetInstance().GetString(14, 930);
            string Min = StringUtil.GetInstance().GetString(14, 931);
            // TotalDays and TotalHours are positive for any positive span, so days and hours are
            // always added then, even at zero: 5 minutes left shows 00, Day text, 00, Hour text,
            // 05, Min text.
            TimeSpan last = CloverUtils.CPlusTime2CSharp(Singleton<QuestManager>.GetInstance().moneyGod_EndingTime) - Game.GetInstance().GetServerTime();
            endingTime.text = (last.TotalDays > 0 ? last.Days.ToString("D2") + Day : "")
                + (last.TotalHours > 0 ? last.Hours.ToString("D2") + Hour : "") + last.Minutes.ToString("D2") + Min;
        }

        void ShowResult()
        {
            // Steps each unsettled digit up by one and wraps 9 to 0; digits at resultIndex and
            // above already hold their final value and stay put.
            for(int i = 0; i < resultIndex; i++)
            {
                int num = int.Parse( numGroup.transform.Find(i.ToString()).GetComponent<UILabel>().text );
                num++;
                if(num > 9)
                {
                    num = 0;
                }
                numGroup.transform.Find(i.ToString()).GetComponent<UILabel>().text = num.ToString();
            }
        }

        void SetRandomResult()
        {
            result = (uint)UnityEngine.Random.Range(120, 8001);
            bStart = true;
        }

        void SetResult()
        {
            // Settles the highest unsettled digit. For result 4321 at resultIndex 5, 4321 % 100000
            // / 10000 = 0 goes to label 4; at index 4, 4321 % 10000 / 1000 = 4 goes to label 3; at
            // index 1, the units digit 1 goes to label 0.
            UILabel temp = numGroup.transform.Find((resultIndex - 1).ToString()).GetComponent<UILabel>();
            int basePow = (int)Mathf.Pow(10, resultIndex);
            int lastPow = (int)Mathf.Pow(10, resultIndex - 1);
            int tempNum = (int)result % basePow / lastPow;
            temp.text = tempNum.ToString();
            resultIndex--;
            // Once label 0 is set the draw ends: the tip is shown, which clears result, and the
            // state returns to its start values before the cost labels refresh for the next draw.
            if(resultIndex < 1)
            {
                ShowResultTips();
                resultIndex = 5;
                bStart = false;
                bSetResult = false;
                result = 0;
                Refresh();
            }
        }

        /// <summary>
        /// 请求返回
        /// </summary>
        /// <param name="msg"></param>
        public void DecodeResult(USocket.Messages.UMessage msg)
        {
            result = msg.ReadUInt();
            // While the panel is active the reply only starts the spin, and the tip waits until
            // SetResult settles the last digit.
            if(true == bOnWork)
            {
                bStart = true;
                return;
            }
            ShowResultTips();  
        }

        void ShowResultTips()
        {
            if(result == 0)
            {
                return;
            }
            // The tip shows the amount won with the name and image of goods 50003. Clearing result
            // keeps the same win from showing twice, and resetting canStart lets Begin work again.
            Goods item = Singleton<GoodsReader>.GetInstance().FindGoods(50003);
            string tip = string.Format(StringUtil.GetInstance().GetString(11, 11), item.strName);
            Game.GetInstance().AddForcePlayTips(tip, item.strImage, (int)result);
            result = 0;
            canStart = true;
        }

        void OnClick(GameObject go)
        {
            if("Begin" == go.name)
            {
                if(canStart == false)
                    return;
                if(Game.GetInstance().mainShape.gamebleTimes <= 0)
                {
                    Game.GetInstance().AddForcePlayTips(StringUtil.GetInstance().GetString(11, 146));
                    return;
                }
                uint num = Game.GetInstance().mainShape.FindGoodsINResPkg(50003);
                List<ushort> gamebleCost = Singleton<QuestManager>.GetInstance().gamebleCostList;
                // Uses the same cost lookup as Refresh. When the owned amount falls short, a
                // message box offers to go charge and no request is sent.
                ushort costNum = gamebleCost[gamebleCost.Count - Game.GetInstance().mainShape.gamebleTimes];
                if(num < costNum)
                {
                    CloverUtils.OpenMsgBox(StringUtil.GetInstance().GetString(11, 7), "TimeLimitActPage", CloverUtils.Go2Charge);
                    return;
                }
                NetManager.getInstance().DoGameble();
                // Further Begin clicks are ignored until a result has been shown.
                canStart = false;
            }
        }

        public void Update()
        {
            if(false == bOnWork)
            {
                return;
            }
            UpdateAcCloseLabel();
            // A spin step happens every jInterval (0.05 s); after showTime (1 s) of spin, settling
            // is switched on and stays on.
            if(true == bStart)
            {
                jTimer += Time.deltaTime;
                timer += Time.deltaTime;
                if(timer >= showTime)
                {
                    timer = 0.0f;
                    bSetResult = true;
                }
                if(jTimer >= jInterval)
                {
                    jTimer = 0.0f;
                    ShowResult();
                }
            }

            if(true == bSetResult)
            {
                // rTimer is checked before it grows, so the first digit settles about one interval
                // (1 s) after settling starts, and each further digit about 1 s later.
                if(rTimer >= interval)
                {
                    rTimer = 0.0f;
                    SetResult();
                }
                rTimer += Time.deltaTime;
            }
        }
    }
}
