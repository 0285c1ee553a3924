/*
 * Shows the VIP level, progress towards the next level and the store's charge options, and starts
 * a purchase through the platform when one is clicked. UpdateState rebuilds everything from the
 * player and the platform product list, on open and on the delayed refresh. Back returns to the
 * opener or the main UI. Privilege opens VipInfoPage and hides this page, handing it this object
 * as its parent.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CalriVex
{
    /// <summary>
    /// 充值界面：VIP等级和经验，商店的充值档位
    /// </summary>
    public class VIPPage : UIPage
    {
        /// <summary>
        /// Set by the opener and shown again on Back.
        /// </summary>
        public GameObject parent;

        private UIGrid grid;
        /// <summary>
        /// Kept so that OnBuy can map a line index back to a product ID.
        /// </summary>
        private List<BaseDef.ProductionInfo> listProduct;

        public override void InitPage()
        {
            data.InitDM(gameObject);

            grid = data.GetUIElem<UIGrid>("Grid");
            UIEventListener.Get(data.GetUIObject("Back")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Privilege")).onClick = OnClick;
            //每天第一次打开时向服务器要各级VIP礼包的购买状态
            if (!Singleton<QuestManager>.GetInstance().bSendVip)
            {
                NetManager.getInstance().SendGetVipInfo();
            }

            UpdateState();
        }

        public override void DestroyPage()
        {
            Destroy(gameObject);
        }

        protected override void UpdateView4Dely()
        {
            UpdateState();
        }

        //VIP等级、经验和充值档位
        public void UpdateState()
        {
            MainPlayer player = Game.GetInstance().mainShape;
            ushort wVip = player.tagPPty.wVIP;
            data.GetUIElem<UILabel>("VipLevel").text = "VIP" + wVip;

            UISlider exp = data.GetUIElem<UISlider>("VipExp");
            UILabel expLabel = exp.transform.Find("Label").GetComponent<UILabel>();
            //表中的升级经验是到达该级要的VIP经验
            tagVIP next = Singleton<QuestManager>.GetInstance().FindVip((ushort)(wVip + 1));
            // At the top level the bar is full and the label shows a fixed string.
            if (next == null)
            {
                exp.value = 1.0f;
                expLabel.text = StringUtil.GetInstance().GetString(14, 99);
            }
            else
            {
                // For example, 300 exp with next.nUpExp 1000 gives a bar value of 0.3 and the
                // label 300/1000.
                exp.value = player.tagPPty.dwVipExp / (float)next.nUpExp;
                expLabel.text = player.tagPPty.dwVipExp + "/" + next.nUpExp;
            }

            // A null product list is treated as empty, and the loop below then removes every line.
            listProduct = Platform.GetInstance().GetProductList() ?? new List<BaseDef.ProductionInfo>();
            for (int i = 0; i < listProduct.Count; i++)
            {
                GameObject line = null;
                if (i < grid.transform.childCount)
                {
                    line = grid.transform.GetChild(i).gameObject;
                }
                else
                {
                    line = ResourcesManager.GetInstance().Load("UI/Vip/ChargeItem") as GameObject;
                    line = NGUITools.AddChild(grid.gameObject, line);
                }
                line.name = i.ToString();
                line.transform.Find("Diamond").GetComponent<UILabel>().text = listProduct[i].dwNum.ToString();
                line.transform.Find("Money").GetComponent<UILabel>().text = listProduct[i].strMoney;
                UIEventListener.Get(line).onClick = OnBuy;
            }
            // Walks backwards from the last child and destroys lines beyond the product count.
            for (int i = grid.transform.childCount - 1; i >= listProduct.Count; i--)
            {
                Destroy(grid.transform.GetChild(i).gameObject);
            }
            grid.repositionNow = true;
        }

        //向商店请求购买，到账后服务器会更新VIP
        private void OnBuy(GameObject go)
        {
            // Line names are indexes into listProduct as of the last UpdateState.
            Platform.GetInstance().IAP(listProduct[int.Parse(go.name)].strProductId);
        }

        private void OnClick(GameObject go)
        {
            if ("Back" == go.name)
            {
                DestroyPage();
                if (parent != null)
                {
                    parent.SetActive(true);
                }
                else if (Game.GetInstance().mainUI)
                {
                    Game.GetInstance().mainUI.gameObject.SetActive(true);
                }
            }
            else if ("Privilege" == go.name)
            {
                VipInfoPage page = UIFactory.Creator<VipInfoPage>("UI/Vip/", "VipInfoPage", true, true, false);
                page.parent = gameObject;
                gameObject.SetActive(false);
            }
        }
    }
}
