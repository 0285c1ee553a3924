/*
 * Lets the player pick a left troop whose experience passes into the right troop, shows the
 * preview figures and sends the inherit request. The right troop is set first through
 * UpdateRightTroop. Clicking TroopL opens TroopSelect4InheritPage, whose Confirm calls
 * UpdateLeftTroop; once both sides are set, QuestTroopInherit asks the server for a preview, and
 * UpdateOther displays such figures. Inherit checks the stored cost and sends SendTroopInheritMsg.
 * DelyUpdatePage and Update then redraw both sides after delyUpdateTime seconds and clear the left
 * side. InitPage must run first, because it creates the selection and success pages and binds the
 * objects the other methods use.
 */
using UnityEngine;
using System;

namespace CalriVex
{
    public class TroopInheritPage : UIPage 
    {
        /// <summary>
        /// Seconds Update waits after DelyUpdatePage before redrawing both sides.
        /// </summary>
        const float delyUpdateTime = 0.100f;

        /// <summary>
        /// 输出部队对象
        /// </summary>
        public GameObject leftTroopObj;
        /// <summary>
        /// 接受部队对象
        /// </summary>
        public GameObject rightTroopObj;
        /// <summary>
        /// 其它信息对象
        /// </summary>
        public GameObject other;
        /// <summary>
        /// 继承按钮
        /// </summary>
        public GameObject inheritBtn;
        /// <summary>
        /// 部队展示页面
        /// </summary>
        public TroopShowPage troopShowPage;
        /// <summary>
        /// 部队筛选页面
        /// </summary>
        public TroopSelect4InheritPage troopSelectPage;

        /// <summary>
        /// 部队升级成功界面
        /// </summary>
        public OprateSucessShowPage oprateSucessShowPage;
        /// <summary>
        /// 输出部队
        /// </summary>
        public TroopSelf startTroop;
        /// <summary>
        /// 输出部队
        /// </summary>
        TroopSelf leftTroop;
        /// <summary>
        /// 接受部队
        /// </summary>
        TroopSelf rightTroop;
        /// <summary>
        /// 是否需要延时更新
        /// </summary>
        bool delyUpdate = false;
        /// <summary>
        /// 延时更新计时器
        /// </summary>
        float delyUpdateTimer = 0;
        /// <summary>
        /// 分配部队所需要的资源
        /// </summary>
        uint dwNeedMoney;

        public TroopInheritPage()
        {
        }
        
        public override void InitPage()
        {
            data.InitDM(gameObject);
            this.leftTroopObj = data.GetUIObject("TroopIconL");
            this.leftTroopObj.SetActive(false);
            this.rightTroopObj = data.GetUIObject("TroopIconR");
            this.other = data.GetUIObject("Other");
            this.other.SetActive(false);
            UIEventListener.Get(data.GetUIObject("TroopL")).onClick = OnClick;
            this.inheritBtn = data.GetUIObject("Inherit");
            UIEventListener.Get(this.inheritBtn).onClick = OnClick;
			UIEventListener.Get(data.GetUIObject("Back")).onClick = OnClick;

            // The selection page is created once here and reused by every TroopL click. It sits at
            // z = -4 and starts hidden.
            this.troopSelectPage = UIFactory.Creator<TroopSelect4InheritPage>("UI/TroopPackage/", "TroopSelect4InheritPage", true, true, false);
            this.troopSelectPage.transform.localPosition = new Vector3(0, 0, -4);
            this.troopSelectPage.gameObject.SetActive(false);

            this.oprateSucessShowPage = UIFactory.Creator<OprateSucessShowPage>("UI/TroopPackage/", "TroopGotShow", true, true, false);
            // Parented under this page, so destroying this page also destroys it; the selection
            // page is not a child and is destroyed separately in DestroyPage.
            this.oprateSucessShowPage.gameObject.transform.parent = this.gameObject.transform;
            this.oprateSucessShowPage.gameObject.SetActive(false);

            this.effect = data.GetUIObject("Effect");

            this.fx2 = data.GetUIObject("fx2");
        }

        /// <summary>
        /// 销毁页面
        /// </summary>
        public override void DestroyPage()
        {
            GameObject.Destroy(troopSelectPage.gameObject);
            UnityEngine.Object.Destroy(gameObject);
        }

        /// <summary>
        /// 延时更新页面接口
        /// </summary>
        /// <param name="troop"></param>
        public void DelyUpdatePage(TroopSelf troop)
        {
            // Stores the refreshed troop on whichever side has the same guid and starts the timer
            // that Update checks. A troop matching neither side cancels the delay and logs an
            // error.
            this.delyUpdate = true;
            this.delyUpdateTimer = 0;

            if (troop.guid == this.leftTroop.guid)
            {
                leftTroop = troop;
            }
            else if (troop.guid == this.rightTroop.guid)
            {
                rightTroop = troop;
            }
            else
            {
                this.delyUpdate = false;
                Debug.LogError("艹");
            }
        }

        /// <summary>
        /// 更新其它页面的内容
        /// </summary>
        /// <param name="exp">左侧获得的经验</param>
        /// <param name="money">需要消耗的金币</param>
        /// <param name="ratio">继承经验的比例</param>
        /// <param name="level">右侧部队继承后的等级</param>
        public void UpdateOther(uint exp, uint money, float ratio, ushort level)
        {
            // The cost is kept for the Inherit check. For exp 1000 and ratio 0.5 the Exp label
            // reads 1000*50%. The level labels show the left troop going to Lv.1 and the right
            // troop going to the given level.
            this.dwNeedMoney = money;
            this.other.transform.Find("Money").GetComponent<UILabel>().text = money.ToString();
            this.other.transform.Find("Exp").GetComponent<UILabel>().text = exp + "*" + ratio * 100 + "%";
            this.other.transform.Find("LLevel2").GetComponent<UILabel>().text = "Lv." + this.leftTroop.tagTPty.wLevel + "            Lv.1";
            this.other.transform.Find("RLevel2").GetComponent<UILabel>().text = "Lv."+ this.rightTroop.tagTPty.wLevel + "            Lv." + level;
            this.other.SetActive(true);
        }

        /// <summary>
        /// 更新左侧部队
        /// </summary>
        /// <param name="troop"></param>
        public void UpdateLeftTroop(TroopSelf troop)
        {
            // Requests a new preview unless a delayed refresh is pending. rightTroop must already
            // be set, since its guid is sent.
            this.leftTroopObj.SetActive(true);
            leftTroop = troop;
            CloverUtils.FillTroopUIData(leftTroopObj.transform, troop);
            if (!this.delyUpdate)
            {
                NetManager.getInstance().QuestTroopInherit(leftTroop.guid, rightTroop.guid);
            }
        }

        /// <summary>
        /// 更新右侧部队
        /// </summary>
        /// <param name="troop"></param>
        public void UpdateRightTroop(TroopSelf troop)
        {
            this.rightTroop = troop;
            CloverUtils.FillTroopUIData(rightTroopObj.transform, troop);
            // The right side can be set on its own; a preview is requested only once a left troop
            // exists.
            if (leftTroop!=null && !this.delyUpdate)
            {
                NetManager.getInstance().QuestTroopInherit(leftTroop.guid, rightTroop.guid);
            }
        }

		#region 监听

        /// <summary>
        /// 点击
        /// </summary>
        /// <param name="go"></param>
		private void OnClick(GameObject go)
		{
            if ("TroopL" == go.name)
            {
                gameObject.SetActive(false);
                troopSelectPage.gameObject.SetActive(true);
                troopSelectPage.inheritPage = this;
                troopSelectPage.leftTroop = true;
                // Both current guids are passed so the list leaves out the troops already on
                // either side; an empty left side passes Guid.Empty.
                troopSelectPage.hideGuidLeft = null == this.leftTroop ? Guid.Empty : this.leftTroop.guid;
                troopSelectPage.hideGuidRight = this.rightTroop.guid;
                troopSelectPage.UpdateTroopList();
            }
			else if("Inherit" == go.name)
			{
                // The cost from the last preview is compared with FindGoodsINResPkg(50000); if the
                // count is lower, a tip is shown and nothing is sent.
                if (Game.GetInstance().mainShape.FindGoodsINResPkg(50000) < this.dwNeedMoney)
                {
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 60));
                    return;
                }
                // A missing side only shows a tip. Otherwise the request is sent, the right level
                // text is stored for the success page, a sound plays and troopShowPage is told to
                // update after a delay.
                if(leftTroop!=null && rightTroop!=null)
				{
                    NetManager.getInstance().SendTroopInheritMsg(this.leftTroop.guid, this.rightTroop.guid);
                    SetDicText();
                    AudioContorller.GetInstance().Play("Audio/Effect/TroopUp");
                    troopShowPage.DelyUpdate();
				}
				else
				{
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 68));
				}
			}
			else if("Back" == go.name)
			{
                // Back hides every fx2 child, clears the left side and the preview, and passes the
                // right troop back to troopShowPage before dropping it.
                for (int i = 0; i < fx2.transform.childCount; i++)
                {
                    fx2.transform.GetChild(i).gameObject.SetActive(false);
                }
                other.SetActive(false);
                leftTroop = null;
                leftTroopObj.SetActive(false);
                gameObject.SetActive(false);
                troopShowPage.UpdateView(rightTroop);
                rightTroop = null;
			}
        }

        /// <summary>
        /// Shows the success page for the right troop on the TroopIconR_LvUp object, resets each
        /// sprite animation under fx2 and starts the page effect through uiec.
        /// </summary>
        public void InheritSucess()
        {
            GameObject icon = data.GetUIObject("TroopIconR_LvUp");
            this.oprateSucessShowPage.ChangeDataGameObject(icon);
            this.oprateSucessShowPage.PlayEffect(rightTroop, true, false);
            for (int i = 0; i < fx2.transform.childCount; i++)
            {
                UISpriteAnimation uisa = fx2.transform.GetChild(i).GetComponent<UISpriteAnimation>();
                uisa.Reset();
            }
           
            uiec.Play("UIEffect/TroopInheritPage", this.effect.transform);
        }

        private void SetDicText()
        {
            // The RLevel2 text is stored under LV_Up only when that key is absent; if the key
            // already exists, the earlier text is kept.
            if (!this.oprateSucessShowPage.dicText.ContainsKey("LV_Up"))
            {
                string tmText = this.other.transform.Find("RLevel2").GetComponent<UILabel>().text;
                this.oprateSucessShowPage.dicText.Add("LV_Up", tmText);
            }

        }
		#endregion
        /// <summary>
        /// Ticked every frame in Update to drive the effect started in InheritSucess.
        /// </summary>
        UIEffectController uiec = new UIEffectController();
        GameObject effect;
        GameObject fx2;
        void Update()
        {
            uiec.UpdateTime();
            // The timer is checked before it is incremented, so the redraw happens on the first
            // frame after more than delyUpdateTime (0.1 s) has built up.
            if (this.delyUpdate)
            {
                if (this.delyUpdateTimer > TroopInheritPage.delyUpdateTime)
                {
                    // delyUpdate is still true during these two calls, so both sides redraw
                    // without requesting a preview. Afterwards the left side and the preview are
                    // cleared, leaving only the refreshed right troop.
                    UpdateLeftTroop(leftTroop);
                    UpdateRightTroop(rightTroop);
                    this.delyUpdate = false;
                    this.delyUpdateTimer = 0;
                    this.leftTroopObj.SetActive(false);
                    this.leftTroop = null;
                    this.other.SetActive(false);
                }
                this.delyUpdateTimer += Time.deltaTime;
            }
        }
    }
}
