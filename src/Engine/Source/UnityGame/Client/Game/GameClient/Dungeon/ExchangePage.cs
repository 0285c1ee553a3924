/*
 * Shows a two-way exchange between the resources counted under IDs 50001 and 50002, driven by the
 * first two entries of the exchange cost list. InitPage caches labels and icons, routes the Back,
 * Change1 and Change2 buttons to one click handler, fills the fixed icon data once, then calls
 * Refresh. Refresh shows the remaining exchange counts held by the DBA singleton and the player's
 * current amounts, and also refreshes a linked DBAPage if one is assigned. A Change click reaches
 * the server only when a count remains and enough of the input resource is held.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CalriVex
{
    public class ExchangePage : UIPage
    {
        private UILabel labelResA;
        private UILabel labelResB;
        /// <summary>
        /// Remaining exchange counts for each direction, filled from DBA by RefreshChangeTimes.
        /// </summary>
        private UILabel labelChA;
        private UILabel labelChB;

        /// <summary>
        /// Row 1 (A1, B1) shows entry 0 of the list; row 2 (A2, B2) shows entry 1, which turns the
        /// second resource back into the first.
        /// </summary>
        private GameObject iconA1;
        private GameObject iconA2;
        private GameObject iconB1;
        private GameObject iconB2;

        /// <summary>
        /// Needs at least two entries: index 0 backs Change1 and index 1 backs Change2, and both
        /// FillUpBaseData and OnClick index them directly.
        /// </summary>
        List<ExchangeCostData> list;

        /// <summary>
        /// Optional linked page; when set it must carry a DBAPage component, which Refresh updates
        /// and Back flags.
        /// </summary>
        public GameObject DBAPage;

        /// <summary>
        /// Effects played after a Change1 or Change2 request is sent; Back hides both.
        /// </summary>
        GameObject fx301;
        GameObject fx401;

        public override void InitPage()
        {
            this.data.InitDM(gameObject);

            labelResA = data.GetUIElem<UILabel>("NumbA");
            labelResB = data.GetUIElem<UILabel>("NumbB");
            labelChA = data.GetUIElem<UILabel>("ChLabel1");
            labelChB = data.GetUIElem<UILabel>("ChLabel2");

            iconA1 = data.GetUIObject("IconA1");
            iconA2 = data.GetUIObject("IconA2");
            iconB1 = data.GetUIObject("IconB1");
            iconB2 = data.GetUIObject("IconB2");

            // The list must be loaded before FillUpBaseData, which reads entries 0 and 1.
            list = Singleton<ExchangeCostReader>.GetInstance().GetExchangCostList();

            UIEventListener.Get(this.data.GetUIObject("Back")).onClick = (UIEventListener.VoidDelegate)this.OnClick;
            UIEventListener.Get(this.data.GetUIObject("Change1")).onClick = (UIEventListener.VoidDelegate)this.OnClick;
            UIEventListener.Get(this.data.GetUIObject("Change2")).onClick = (UIEventListener.VoidDelegate)this.OnClick;

            FillUpBaseData();

            Refresh();

            // The effects are looked up last; nothing earlier in InitPage touches them, but
            // OnClick needs them set.
            fx301 = this.data.GetUIObject("fx301");
            fx401 = this.data.GetUIObject("fx401");
        }

        public override void DestroyPage()
        {
            GameObject.Destroy(gameObject);
        }

        /// <summary>
        /// Delayed updates redo only the changing values; the icon data from FillUpBaseData is left
        /// as it is.
        /// </summary>
        protected override void UpdateView4Dely()
        {
            Refresh();
        }

        /// <summary>
        /// Both rows reuse the goods of entry 0 for images and names; row 2 swaps the counts,
        /// putting entry 1's output under the first resource and its input under the second.
        /// Example: if entry 1 takes 5 of the second resource for 1 of the first, A2 shows X1 and
        /// B2 shows X5.
        /// </summary>
        private void FillUpBaseData()
        {
            Goods goodsInA = Singleton<GoodsReader>.GetInstance().FindGoods(list[0].inResID);
            Goods goodsOutB = Singleton<GoodsReader>.GetInstance().FindGoods(list[0].outResID);
            iconA1.GetComponent<UISprite>().spriteName = goodsInA.strImage;
            iconA1.transform.Find("Numb").gameObject.GetComponent<UILabel>().text = "X" + list[0].inResCount;
            iconA1.transform.Find("Name").gameObject.GetComponent<UILabel>().text = goodsInA.strName;
            iconB1.GetComponent<UISprite>().spriteName = goodsOutB.strImage;
            iconB1.transform.Find("Numb").gameObject.GetComponent<UILabel>().text = "X" + list[0].outResCount;
            iconB1.transform.Find("Name").gameObject.GetComponent<UILabel>().text = goodsOutB.strName;

            iconA2.GetComponent<UISprite>().spriteName = goodsInA.strImage;
            iconA2.transform.Find("Numb").gameObject.GetComponent<UILabel>().text = "X" + list[1].outResCount;
            iconA2.transform.Find("Name").gameObject.GetComponent<UILabel>().text = goodsInA.strName;
            iconB2.GetComponent<UISprite>().spriteName = goodsOutB.strImage;
            iconB2.transform.Find("Numb").gameObject.GetComponent<UILabel>().text = "X" + list[1].inResCount;
            iconB2.transform.Find("Name").gameObject.GetComponent<UILabel>().text = goodsOutB.strName;
        }

        private void Update()
        {
            base.Update();
        }

        public void RefreshChangeTimes()
        {
            labelChA.text = Singleton<DBA>.GetInstance().uTimesA.ToString();
            labelChB.text = Singleton<DBA>.GetInstance().uTimesB.ToString();
        }

        public void Refresh()
        {
            RefreshChangeTimes();

            labelResA.text = CloverUtils.FormatShow(Game.GetInstance().mainShape.FindGoodsINResPkg(50001));
            labelResB.text = CloverUtils.FormatShow(Game.GetInstance().mainShape.FindGoodsINResPkg(50002));

            // Keeps the linked DBAPage in step after counts change; skipped when no page was
            // assigned.
            if (this.DBAPage != null)
            {
                this.DBAPage.GetComponent<DBAPage>().DelyUpdate();
            }
        }

        private void OnClick(GameObject go)
        {
            // Closing only deactivates the object, so InitPage does not run again on reopening;
            // the effects are turned off first so they are not left showing.
            if ("Back" == go.name)
            {
                fx301.SetActive(false);
                fx401.SetActive(false);
                gameObject.SetActive(false);
                if (this.DBAPage)
                {
                    this.DBAPage.GetComponent<DBAPage>().SetShootflagTrue();
                }
            }
            else if ("Change1" == go.name)
            {
                // Each check shows a tip and returns before any request. Example: holding 80
                // against an input count of 100 shows tip 41 and sends nothing.
                if (Singleton<DBA>.GetInstance().uTimesA <= 0)
                {
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 122));
                    return;
                }

                if (Game.GetInstance().mainShape.FindGoodsINResPkg(50001) < list[0].inResCount)
                {
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 41));
                    return;
                }
                // The request carries the ID of the resource being given up; nothing on this page
                // is refreshed here.
                NetManager.getInstance().SendExhange(50001);
                fx301.SetActive(true);
                // Reset restarts the sprite animation so a repeat click replays it from the start.
                fx301.GetComponent<UISpriteAnimation>().Reset();
            }
            else if ("Change2" == go.name)
            {
                if (Singleton<DBA>.GetInstance().uTimesB <= 0)
                {
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 122));
                    return;
                }
                // The second direction is checked against entry 1's input count, the same value
                // shown under B2.
                if (Game.GetInstance().mainShape.FindGoodsINResPkg(50002) < list[1].inResCount)
                {
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 41));
                    return;
                }
                NetManager.getInstance().SendExhange(50002);
                fx401.SetActive(true);
                fx401.GetComponent<UISpriteAnimation>().Reset();
            }
        }
    }
}
