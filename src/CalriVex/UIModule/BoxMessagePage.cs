/*
 * A purchase dialog that lets the player pick how many of one goods item to buy and sends the
 * request. SetBuyGoods stores the goods ID, unit price and remaining purchase limit, fills the
 * icon and text, and calls Refresh to show the quantity and total cost. Add and Decrease keep the
 * quantity between 1 and the limit. Confirm checks the balance held under resource ID 50003
 * against quantity × price and opens a recharge prompt if it is short. InitPage must run before
 * SetBuyGoods, because it sets up the element lookup used by every other method.
 */
using UnityEngine;
namespace CalriVex
{
    public class BoxMessagePage : UIPage
    {
        public GameObject parent;//所加载的父节点，在这个父节点下创建其实例对象
        /// <summary>
        /// The quantity starts at 10 but is overwritten by SetBuyGoods unless that call returns
        /// early because the goods is not found.
        /// </summary>
        private uint nGoodsID;
        private uint nBuyNum = 10;
        private uint nPrice;
        /// <summary>
        /// This is the remaining purchase count. A negative value passed to SetBuyGoods is stored
        /// as 10000, so the Add cap stays effectively open.
        /// </summary>
        private short nLimitTime = 10;
        public override void InitPage()
        {
            // InitDM has to come first so that the GetUIObject lookups below and in later methods
            // can resolve the named elements.
            this.data.InitDM(this.gameObject);
            // The z of -8 places the dialog in front of the page that opened it.
            this.gameObject.transform.localPosition = new Vector3(0, 0, -8);
            UIEventListener.Get(this.data.GetUIObject("Cancle")).onClick = OnClick;
            UIEventListener.Get(this.data.GetUIObject("Confirm")).onClick = OnClick;
            UIEventListener.Get(this.data.GetUIObject("Add")).onClick = OnClick;
            UIEventListener.Get(this.data.GetUIObject("Decrease")).onClick = OnClick;
        }
        public override void DestroyPage()
        {
            Destroy(this.gameObject);
        }
        private void OnClick(GameObject go)
        {

            if ("Cancle" == go.name)
            {
                // The dialog destroys itself and then reactivates the parent, which Sure2Go2Charge
                // may have hidden.
                this.DestroyPage();
                if (this.parent != null)
                {
                    this.parent.gameObject.SetActive(true);
                }
            }
            else if ("Confirm" == go.name)
            {
                // The total cost is a uint product, for example 3 × 20 = 60. Any balance below
                // that opens the recharge message box and sends nothing.
                if (Game.GetInstance().mainShape.FindGoodsINResPkg(50003) < (this.nBuyNum * this.nPrice))
                {//钻石不够，引导充值
                    CloverUtils.OpenMessageBox(StringUtil.GetInstance().GetString(11, 7),
                        BaseDef.MSGBOX_TYPE.NORMAL, Sure2Go2Charge, null);
                    return;
                }
                // With no purchases left, a tip is shown instead of the request.
                if (0 == this.nLimitTime)
                {
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(14, 820), null, 0, true, 0.8f);
                    return;
                }
                // The dialog stays open after sending, so any response handling happens elsewhere.
                NetManager.getInstance().SendBuyGoods(this.nGoodsID, this.nBuyNum, (int)this.nPrice);//购买
            }
            else if ("Add" == go.name)
            {

                // The quantity stops at the limit. For example, with a limit of 5 and a quantity
                // of 5, Add does nothing.
                if (this.nBuyNum == (uint)this.nLimitTime)
                {
                    return;
                }

                this.nBuyNum++;

                this.Refresh();
            }
            else if ("Decrease" == go.name)
            {
                // The quantity never drops below 1.
                if (this.nBuyNum <= 1)
                {
                    return;
                }
                this.nBuyNum--;
                this.Refresh();
            }


        }

        /// <summary>
        /// This runs when the recharge prompt is accepted. It hides the parent and passes this
        /// object's name on to the charge flow.
        /// </summary>
        private void Sure2Go2Charge()
        {
            if (this.parent != null)
                this.parent.SetActive(false);
            CloverUtils.Go2Charge(gameObject.name);
        }
        public void SetBuyGoods(uint nID, uint price, short limit, bool minStart = false)//商品ID，价格，剩余次数
        {
            this.nGoodsID = nID;
            this.nPrice = price;
            this.nLimitTime = limit;
            // A negative limit is stored as 10000. The original `limit` argument is still used
            // below to decide whether the counter is shown.
            if (this.nLimitTime < 0)
            {
                this.nLimitTime = 10000;
            }
            Goods goods = Singleton<GoodsReader>.GetInstance().FindGoods(this.nGoodsID);
            if (goods == null)
            {
                return;
            }
            // The default quantity is the whole remaining limit, so a limit of 3 shows X3 and a
            // cost of 3 × price. Passing minStart starts the quantity at 1 instead.
            this.nBuyNum = (uint)this.nLimitTime;
            if (minStart)
            {
                this.nBuyNum = 1;
            }
            this.data.GetUIObject("Item").GetComponent<UISprite>().spriteName = goods.strImage;
            string strCount = StringUtil.GetInstance().GetString(14, 818);
            strCount = string.Format(strCount, goods.strName);
            this.data.GetUIObject("Info").GetComponent<UILabel>().text = strCount;

            // This tests the raw argument, so a negative limit hides the purchase-count labels
            // even though nLimitTime now holds 10000.
            if (limit >= 0)
            {
                this.data.GetUIObject("BuyTimes").SetActive(true);
                this.data.GetUIObject("BuyTimes").GetComponent<UILabel>().text = this.nLimitTime.ToString();

            }
            else
            {
                this.data.GetUIObject("BuyTimes").SetActive(false);//[购买次数：]
                this.data.GetUIObject("timesinfo").GetComponent<UILabel>().text = ""; //[购买次数：]
                this.data.GetUIObject("BuyTimes").GetComponent<UILabel>().text = ""; //[XX]
            }
            this.Refresh();
        }
        public void SetInfoText(string info)
        {
            this.data.GetUIElem<UILabel>("Info").text = info;
        }
        public void Refresh()
        {
            // Refresh rewrites both the quantity label and the total-cost label from nBuyNum and
            // nPrice. Every change to either value is followed by a call here.
            this.data.GetUIObject("Item/Number").GetComponent<UILabel>().text = "X" + this.nBuyNum;
            this.data.GetUIObject("Diamond/Number").GetComponent<UILabel>().text = "X" + (this.nBuyNum * this.nPrice);
        }
    }
}
