/*
 * Drives a tabbed activity screen whose current tab number lives in the shared static
 * UIFactory.cActivityPage (1 to 9), so it is kept between openings of the page. InitPage wires
 * every button to OnClick, fills fixed content, asks the server for boss and lottery state and
 * calls Refresh. Refresh shows one of five panels (normal activity, treasure, worship,
 * subscription, exchange code). For tabs 1 to 5 it also loads the rewards, the opening time and
 * the descriptive texts. OnClick either changes the tab, which calls Refresh again, or acts on the
 * current tab. Public methods such as SpecialUpdate, RefreshWorshipPage, RefreshWorshipTimes and
 * PlayGotEffect let other code redraw parts of the page when new data arrives.
 */
namespace CalriVex
{
    public class ActivityPage : UIPage
    {
        /// <summary>
        /// These values equal the tab numbers that Refresh maps to the treasure panel (6) and the
        /// worship panel (7).
        /// </summary>
        public static class ack_type { public const byte ACTIVITY_PAGE_TREASURE = 6, ACTIVITY_PAGE_WORSHIP = 7; }
        /// <summary>
        /// Reward button of the gate tab; ShowSelect shows it and attaches OnClick only while tab 1
        /// is current.
        /// </summary>
        private UnityEngine.GameObject rewardBtn;
        private UnityEngine.GameObject worshipPage;
        private UnityEngine.GameObject worshipHelp;
        /// <summary>
        /// Worship line that is currently marked as selected; OnClick4WorshipItem clears its
        /// "Selected" child before marking another line.
        /// </summary>
        private UnityEngine.GameObject worshipItem;
        private UnityEngine.GameObject treasurePage;
        private UnityEngine.GameObject actNormal;
        private UnityEngine.GameObject subscribe;
        private UnityEngine.GameObject codeUI;
        /// <summary>
        /// Reward notice effect, switched through SetRewardNotice.
        /// </summary>
        private UnityEngine.GameObject fx101;
        /// <summary>
        /// Effect on the join button; Refresh and ShowSelect switch it per tab according to whether
        /// something can be done there.
        /// </summary>
        private UnityEngine.GameObject fx201;
        private UnityEngine.GameObject gateshopBtn;
        /// <summary>
        /// Tab names in tab-number order: entry i belongs to tab i+1, and RefreshSelect indexes it
        /// with cActivityPage - 1, so the order must match the numbers set in OnClick.
        /// </summary>
        private System.Collections.Generic.List<string> listSelect = new System.Collections.Generic.List<string>();
        private UIInput input;
        private UIDataManager textManager;
        /// <summary>
        /// Helper for the treasure panel, created and bound to treasurePage in InitPage, and
        /// refreshed by Refresh on tab 6.
        /// </summary>
        public TreasurePage treasure;
        /// <summary>
        /// Holds the opening-time entry last examined by SetActivityTime, and afterwards the
        /// formatted "HH:mm-HH:mm" text that Refresh puts in the Time label.
        /// </summary>
        private string strOpenTime;
        /// <summary>
        /// Set by ShowSelect on tab 5 when the sinew count is above zero; OnClick's join branch for
        /// tab 5 reads it to decide whether to send the claim.
        /// </summary>
        private bool getSinew;
        private ushort sinew;
        public System.DateTime beginTime;
        public System.DateTime endTime;
        private UILabel time;
        private UILabel leftTime;
        /// <summary>
        /// Goods IDs shown as rewards on tabs 1 to 5, replaced by each Refresh of those tabs from
        /// ActivityRewardReader and drawn by UpdateRewardItem.
        /// </summary>
        private System.Collections.Generic.List<uint> rewardList = new System.Collections.Generic.List<uint>();
        /// <summary>
        /// Side buttons in the order that UpdateActivityBtn tests config bits: Gate, Boss, Lottery,
        /// DBA, Worship, GetGold, Vodka, Subscribe, Code. This differs from listSelect, where Vodka
        /// is fifth and Worship seventh.
        /// </summary>
        private System.Collections.Generic.List<UnityEngine.GameObject> ListActivityBtn = new System.Collections.Generic.List<UnityEngine.GameObject>();

        public ActivityPage()
        {
            this.beginTime = new System.DateTime();
            this.endTime = new System.DateTime();
            this.textManager = new UIDataManager();
        }

        /// <summary>
        /// The data manager must be initialised before any GetUIObject call. listSelect and
        /// treasure must be filled before Refresh, because RefreshSelect indexes listSelect and tab
        /// 6 calls treasure.Refresh.
        /// </summary>
        public override void InitPage()
        {
            this.data.InitDM(base.gameObject);
            this.treasurePage = this.data.GetUIObject("TreasurePage");
            this.rewardBtn = this.data.GetUIObject("Reward");
            this.worshipPage = this.data.GetUIObject("WorshipPage");
            this.worshipHelp = this.data.GetUIObject("WorshipDetail");
            this.actNormal = this.data.GetUIObject("ActNormal");
            this.subscribe = this.data.GetUIObject("SubscribePage");
            this.codeUI = this.data.GetUIObject("ExchangeCode");
            this.input = this.data.GetUIElem<UIInput>("Input");
            this.leftTime = this.data.GetUIObject("LeftTime").GetComponent<UILabel>();
            this.time = this.data.GetUIElem<UILabel>("Time");
            this.fx101 = this.data.GetUIObject("fx001");
            this.fx201 = this.data.GetUIObject("fx20111");
            this.gateshopBtn = this.data.GetUIObject("GateShop");
            this.ListActivityBtn.Add(this.data.GetUIObject("Gate"));
            this.ListActivityBtn.Add(this.data.GetUIObject("Boss"));
            this.ListActivityBtn.Add(this.data.GetUIObject("Lottery"));
            this.ListActivityBtn.Add(this.data.GetUIObject("DBA"));
            this.ListActivityBtn.Add(this.data.GetUIObject("Worship"));
            this.ListActivityBtn.Add(this.data.GetUIObject("GetGold"));
            this.ListActivityBtn.Add(this.data.GetUIObject("Vodka"));
            this.ListActivityBtn.Add(this.data.GetUIObject("Subscribe"));
            this.ListActivityBtn.Add(this.data.GetUIObject("Code"));
            // Every tab and action button shares OnClick, which tells them apart by GameObject
            // name; the Reward button is hooked up later in ShowSelect.
            UIEventListener.Get(this.data.GetUIObject("Back")).onClick = new UIEventListener.VoidDelegate(this.OnClick);
            UIEventListener.Get(this.gateshopBtn).onClick = new UIEventListener.VoidDelegate(this.OnClick);
            UIEventListener.Get(this.data.GetUIObject("Gate")).onClick = new UIEventListener.VoidDelegate(this.OnClick);
            UIEventListener.Get(this.data.GetUIObject("Boss")).onClick = new UIEventListener.VoidDelegate(this.OnClick);
            UIEventListener.Get(this.data.GetUIObject("Lottery")).onClick = new UIEventListener.VoidDelegate(this.OnClick);
            UIEventListener.Get(this.data.GetUIObject("DBA")).onClick = new UIEventListener.VoidDelegate(this.OnClick);
            UIEventListener.Get(this.data.GetUIObject("Rank")).onClick = new UIEventListener.VoidDelegate(this.OnClick);
            UIEventListener.Get(this.data.GetUIObject("Jion")).onClick = new UIEventListener.VoidDelegate(this.OnClick);
            UIEventListener.Get(this.data.GetUIObject("Vodka")).onClick = new UIEventListener.VoidDelegate(this.OnClick);
            UIEventListener.Get(this.data.GetUIObject("GetGold")).onClick = new UIEventListener.VoidDelegate(this.OnClick);
            UIEventListener.Get(this.data.GetUIObject("Worship")).onClick = new UIEventListener.VoidDelegate(this.OnClick);
            UIEventListener.Get(this.data.GetUIObject("WorshipHelp")).onClick = new UIEventListener.VoidDelegate(this.OnClick);
            UIEventListener.Get(this.data.GetUIObject("Collider4wsHelp")).onClick = new UIEventListener.VoidDelegate(this.OnClick);
            UIEventListener.Get(this.data.GetUIObject("Subscribe")).onClick = new UIEventListener.VoidDelegate(this.OnClick);
            UIEventListener.Get(this.data.GetUIObject("SubscribeBtn")).onClick = new UIEventListener.VoidDelegate(this.OnClick);
            UIEventListener.Get(this.data.GetUIObject("Code")).onClick = new UIEventListener.VoidDelegate(this.OnClick);
            // The exchange-code confirm button is found by a path below this page rather than
            // through the data manager, and gets its own handler.
            UIEventListener.Get(this.gameObject.transform.Find("BG_Right/ExchangeCode/Code_BG2/Confirm").gameObject).onClick = new UIEventListener.VoidDelegate(this.OnConfirmClick);
            this.listSelect.Add("Gate");
            this.listSelect.Add("Boss");
            this.listSelect.Add("Lottery");
            this.listSelect.Add("DBA");
            this.listSelect.Add("Vodka");
            this.listSelect.Add("GetGold");
            this.listSelect.Add("Worship");
            this.listSelect.Add("Subscribe");
            this.listSelect.Add("Code");
            this.treasure = new TreasurePage();
            this.treasure.Init(this.treasurePage);
            // These two server requests run on every open; the answers arrive later and are drawn
            // through the public refresh methods.
            NetManager.getInstance().AskCanChallengeBoss();
            NetManager.getInstance().AskVipLotteryLeftTimes();
            // Draws the tab stored in UIFactory.cActivityPage. That value must be 1 to 9, or
            // RefreshSelect indexes listSelect out of range.
            this.Refresh();
            this.FillMonthCardRewards();
            // Runs last, so the visible side buttons are laid out after all other setup.
            this.UpdateActivityBtn();
        }

        /// <summary>
        /// Besides removing the page, it clears NetManager.isHideTips, which Refresh also clears
        /// whenever the tab changes.
        /// </summary>
        public override void DestroyPage()
        {
            UnityEngine.Object.Destroy(base.gameObject);
            NetManager.getInstance().isHideTips = false;
        }

        /// <summary>
        /// Lets other code act as if the user had clicked the named child object, going through the
        /// same OnClick dispatch. If no object has that name, only an error naming this page and
        /// objName is logged.
        /// </summary>
        public void AutoClick(string objName)
        {
            UnityEngine.GameObject uIObject = this.data.GetUIObject(objName);
            if (uIObject)
            {
                this.OnClick(uIObject);
            }
            else
            {
                UnityEngine.Debug.LogError(base.gameObject.name + "没有名称为" + objName + "的物体!");
            }
        }

        /// <summary>
        /// b stays 0 for action buttons. Tab buttons set it to their tab number, and the check at
        /// the end switches tabs only when b differs from the current tab, so clicking the active
        /// tab does nothing.
        /// </summary>
        private void OnClick(UnityEngine.GameObject go)
        {
            byte b = 0;
            if ("Back" == go.name)
            {
                this.DestroyPage();
                Game.GetInstance().mainUI.gameObject.SetActive(true);
                Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.ACHIEVEMENT_MARK);
            }
            else if ("WorshipHelp" == go.name)
            {
                this.worshipHelp.SetActive(true);
            }
            else if ("Collider4wsHelp" == go.name)
            {
                this.worshipHelp.SetActive(false);
            }
            else if ("SubscribeBtn" == go.name)
            {
                // The subscription purchase route depends on the platform's billing mode. With
                // BM_NULL none of the branches runs and nothing happens.
                if (Platform.GetInstance().ePayMode == BaseDef.eBillMode.BM_MYCARD)
                {
                    BaseDef.ProductionInfo subscribe = Platform.GetInstance().GetSubscribe();
                    if (subscribe != null)
                    {
                        // The price string is reduced to a number by GetMathByStr and turned back
                        // into text for the SDK call.
                        int mathByStr = ClientTool.getClientTool().GetMathByStr(subscribe.strMoney);
                        string strValue = mathByStr.ToString();
                        string paymentID = ClientTool.getClientTool().GetPaymentID();
                        MyCard_SDK_Plugin.GetInstance().MakeTransaction(paymentID, strValue, subscribe.strProductId);
                    }
                    else
                    {
                        Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 1403), null, 0, true, 0.8f);
                    }
                }
                else if (Platform.GetInstance().ePayMode == BaseDef.eBillMode.BM_RK || Platform.GetInstance().ePayMode == BaseDef.eBillMode.BM_RK_AN)
                {
                    // PKPayType 0 sends the full player and server details to Platform.OnPay; any
                    // other value goes through Platform.IAP with only the product ID.
                    if (Singleton<PatcherConfig>.GetInstance().PKPayType == 0)
                    {
                        BaseDef.ProductionInfo subscribe2 = Platform.GetInstance().GetSubscribe();
                        ServerData serverDataByID = Singleton<GlobalConfig>.GetInstance().GetServerDataByID(Game.GetInstance().CurServerId);
                        int mathByStr2 = ClientTool.getClientTool().GetMathByStr(subscribe2.strMoney);
                        string strValue2 = mathByStr2.ToString();
                        Platform.GetInstance().OnPay(Game.GetInstance().mainShape.ID.ToString(), Game.GetInstance().mainShape.name, Game.GetInstance().mainShape.tagPPty.wLevel.ToString(), Game.GetInstance().mainShape.FindGoodsINResPkg(50003u).ToString(), Game.GetInstance().mainShape.tagPPty.wVIP.ToString(), Singleton<UnionDataReader>.GetInstance().myUnion.unionName, serverDataByID.strName, subscribe2.strProductId, (int)subscribe2.dwNum, subscribe2.dwGoodsID.ToString(), subscribe2.strProductId, float.Parse(strValue2), Game.GetInstance().CurServerId.ToString(), Platform.GetInstance().PayServerId);
                    }
                    else
                    {
                        BaseDef.ProductionInfo subscribe3 = Platform.GetInstance().GetSubscribe();
                        if (subscribe3 != null)
                        {
                            Platform.GetInstance().IAP(subscribe3.strProductId);
                        }
                    }
                    // On both RK modes the order ID is stored as CurRequstOrder and the charge
                    // request is reported through TDGAVirtualCurrency, whichever pay call was made
                    // above.
                    BaseDef.ProductionInfo subscribe4 = Platform.GetInstance().GetSubscribe();
                    if (subscribe4 != null)
                    {
                        string strValue3 = ClientTool.getClientTool().GetMathByStr(subscribe4.strMoney).ToString();
                        string text = ClientTool.getClientTool().GetPaymentID();
                        string strProductId = subscribe4.strProductId;
                        double num = double.Parse(strValue3);
                        double dwNum = (double)subscribe4.dwNum;
                        Platform.GetInstance().CurRequstOrder = text;
                        TDGAVirtualCurrency.OnChargeRequest(text, strProductId, num, "CH", dwNum, "PT");
                    }
                }
                else if (Platform.GetInstance().ePayMode != BaseDef.eBillMode.BM_NULL)
                {
                    BaseDef.ProductionInfo subscribe5 = Platform.GetInstance().GetSubscribe();
                    if (subscribe5 != null)
                    {
                        Platform.GetInstance().Subscribe(subscribe5.strProductId);
                    }
                    else
                    {
                        Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 1403), null, 0, true, 0.8f);
                    }
                }
            }
            else if ("GateShop" == go.name)
            {
                // The shop opens only if the "Gate" feature is open; IsOpen is passed true here,
                // while RefreshMark passes false.
                if (!CloverUtils.IsOpen("Gate", true))
                {
                    return;
                }
                UIFactory.Creator<GateShopPage>("UI/Activity/", "GateShopPage", true, true, false);
            }
            else if ("Gate" == go.name)
            {
                b = 1;
            }
            else if ("Boss" == go.name)
            {
                b = 2;
            }
            else if ("Lottery" == go.name)
            {
                b = 3;
            }
            else if ("DBA" == go.name)
            {
                b = 4;
            }
            else if ("Vodka" == go.name)
            {
                b = 5;
            }
            else if ("GetGold" == go.name)
            {
                b = 6;
            }
            else if ("Worship" == go.name)
            {
                b = 7;
            }
            else if ("Subscribe" == go.name)
            {
                b = 8;
            }
            else if ("Code" == go.name)
            {
                b = 9;
            }
            else if ("Reward" == go.name)
            {
                // The reward page is moved to z = -2 after creation.
                GateRewardPage gateRewardPage = UIFactory.Creator<GateRewardPage>("UI/Activity/", "RewardPage", true, true, false);
                gateRewardPage.gameObject.transform.localPosition = new UnityEngine.Vector3(0f, 0f, -2f);
            }
            else if ("Rank" == go.name)
            {
                // Only tabs 1, 2 and 4 pick a rank type; on any other tab cRankPage keeps whatever
                // value it had before.
                if (UIFactory.cActivityPage == 1)
                {
                    UIFactory.cRankPage = BaseDef.eRankType.RT_GATE;
                }
                else if (UIFactory.cActivityPage == 2)
                {
                    UIFactory.cRankPage = BaseDef.eRankType.RT_BOSS;
                }
                else if (UIFactory.cActivityPage == 4)
                {
                    UIFactory.cRankPage = BaseDef.eRankType.RT_SHOOT;
                }
                // This page is only hidden, not destroyed, and is handed to the rank page as its
                // parent.
                base.gameObject.SetActive(false);
                RankPage rankPage = UIFactory.Creator<RankPage>("UI/Rank/", "GameRankPage", true, true, false);
                rankPage.parent = base.gameObject;
            }
            else if ("Jion" == go.name)
            {
                if (UIFactory.cActivityPage == 1)
                {
                    if (!CloverUtils.IsOpen("Gate", true))
                    {
                        return;
                    }
                    // Joining the gate tab checks, in order: feature open, cost data present, VIP
                    // level high enough, then for a paid join the owned amount of goods 50003 and
                    // the remaining buy count. Each failed check shows a tip or box and returns.
                    GateJCData curCost4JoinGate = Singleton<GateReviveReader>.GetInstance().GetCurCost4JoinGate();
                    if (curCost4JoinGate == null)
                    {
                        Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 141), null, 0, true, 0.8f);
                        return;
                    }
                    if (curCost4JoinGate.vipLv > Game.GetInstance().mainShape.tagPPty.wVIP)
                    {
                        Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 141), null, 0, true, 0.8f);
                        return;
                    }
                    if (curCost4JoinGate.price > 0)
                    {
                        uint num = Game.GetInstance().mainShape.FindGoodsINResPkg(50003u);
                        if (num < curCost4JoinGate.price)
                        {
                            // When the owned amount is below the price, a message box is offered
                            // whose confirm action is CloverUtils.Go2Charge.
                            CloverUtils.OpenMsgBox(StringUtil.GetInstance().GetString(11, 7), base.gameObject.name, new MessageBox.MsgBoxDo(CloverUtils.Go2Charge), null);
                            return;
                        }
                        string text = StringUtil.GetInstance().GetString(14, 838);
                        text = string.Format(text, curCost4JoinGate.price);
                        int leftBuyTimes2JoinGate = Singleton<GateReviveReader>.GetInstance().GetLeftBuyTimes2JoinGate();
                        if (leftBuyTimes2JoinGate == 0)
                        {
                            Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 141), null, 0, true, 0.8f);
                            return;
                        }
                        // A paid join at difficulty 0 asks for confirmation first;
                        // IWantBuyGateTime then goes on to the difficulty page and the purchase.
                        // At any other difficulty the code falls through to the check below and
                        // enters the gate without this box.
                        if (Singleton<GT4>.GetInstance().wDiff == 0)
                        {
                            CloverUtils.OpenMessageBox(text, BaseDef.MSGBOX_TYPE.NORMAL, (ushort)leftBuyTimes2JoinGate, new MessageBox.MessageBoxDo(this.IWantBuyGateTime), null);
                            return;
                        }
                    }
                    // wDiff == 0 opens the difficulty choice; any other value means a difficulty
                    // is set, so the page closes and the game goes straight to GT4.
                    if (Singleton<GT4>.GetInstance().wDiff == 0)
                    {
                        GateDiffPage gateDiffPage = UIFactory.Creator<GateDiffPage>("UI/Activity/", "GateDiffPage", true, true, false);
                        gateDiffPage.parent = this;
                        AudioContorller.GetInstance().Play("Audio/Effect/anniu");
                    }
                    else
                    {
                        this.DestroyPage();
                        Game.GetInstance().Go2GT4();
                        AudioContorller.GetInstance().Play("Audio/Effect/anniu");
                    }
                }
                else if (UIFactory.cActivityPage == 2)
                {
                    // This page is hidden and handed to the boss page as parent, the same pattern
                    // the rank and lotto pages use.
                    BossPage bossPage = UIFactory.Creator<BossPage>("UI/Activity/", "BossPage", true, true, false);
                    bossPage.parent = base.gameObject;
                    base.gameObject.SetActive(false);
                }
                else if (UIFactory.cActivityPage == 3)
                {
                    base.gameObject.SetActive(false);
                    LottoPage lottoPage = UIFactory.Creator<LottoPage>("UI/Activity", "LottoPage", true, true, false);
                    lottoPage.parent = base.gameObject;
                    lottoPage.SetDialData(1);
                }
                else if (UIFactory.cActivityPage == 4)
                {
                    if (!CloverUtils.IsOpen("Resource", true))
                    {
                        return;
                    }
                    // The flag on the DBA singleton is set before the switch; the page is
                    // destroyed after Go2DBA.
                    Singleton<DBA>.GetInstance().isAcitivity = true;
                    Game.GetInstance().Go2DBA();
                    this.DestroyPage();
                    AudioContorller.GetInstance().Play("Audio/Effect/anniu");
                }
                else if (UIFactory.cActivityPage == 5)
                {
                    // getSinew comes from the last ShowSelect run on tab 5, so it reflects the
                    // sinew count shown on screen.
                    if (!this.getSinew)
                    {
                        Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 182), null, 0, true, 0.8f);
                        return;
                    }
                    NetManager.getInstance().SendGetSinew();
                }
            }
            // Applies a tab change picked above and redraws the page for the new tab.
            if (b > 0 && b != UIFactory.cActivityPage)
            {
                UIFactory.cActivityPage = b;
                this.Refresh();
            }
        }

        /// <summary>
        /// Sends the typed exchange code to the server. An empty or null input only shows a tip.
        /// </summary>
        private void OnConfirmClick(UnityEngine.GameObject go)
        {
            if (!string.IsNullOrEmpty(this.input.value))
            {
                NetManager.getInstance().SendExchangeGoods(this.input.value);
            }
            else
            {
                Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 111), null, 0, true, 0.8f);
            }
        }

        /// <summary>
        /// Confirm callback of the paid-join box. It repeats the difficulty check because wDiff may
        /// have changed while the box was open. At difficulty 0 it opens the difficulty page and
        /// then buys a join at the current price.
        /// </summary>
        private void IWantBuyGateTime()
        {
            if (Singleton<GT4>.GetInstance().wDiff == 0)
            {
                GateDiffPage gateDiffPage = UIFactory.Creator<GateDiffPage>("UI/Activity/", "GateDiffPage", true, true, false);
                gateDiffPage.parent = this;
                AudioContorller.GetInstance().Play("Audio/Effect/anniu");
                GateJCData curCost4JoinGate = Singleton<GateReviveReader>.GetInstance().GetCurCost4JoinGate();
                CloverUtils.PurchasDiamond(BaseDef.PurchaseWay.Gate_Join, curCost4JoinGate.price, 1, "");
            }
            else
            {
                this.DestroyPage();
                Game.GetInstance().Go2GT4();
                AudioContorller.GetInstance().Play("Audio/Effect/anniu");
            }
        }

        /// <summary>
        /// Redraws the tab details and the side-button badges without changing panels or sending
        /// requests; public so other code can call it when data changes.
        /// </summary>
        public void SpecialUpdate()
        {
            this.ShowSelect();
            this.RefreshMark();
        }

        public void SetRewardNotice(bool bShow)
        {
            this.fx101.SetActive(bShow);
        }

        /// <summary>
        /// Rebuilds the texts, background and join button of the normal panel for tabs 1 to 5. It
        /// starts by resetting shared parts to defaults so nothing from the previous tab remains.
        /// For tabs 6 to 9 only those defaults apply.
        /// </summary>
        private void ShowSelect()
        {
            string text = "";
            string text2 = "";
            // Each tab appends its own name to this folder, so for tab 3 the texture path becomes
            // "Texture/Background/Frame_Activity_3".
            string text3 = "Texture/Background/";
            this.SetRewardNotice(false);
            this.gateshopBtn.SetActive(false);
            this.actNormal.transform.Find("Jion/Cost4Gate").gameObject.SetActive(false);
            this.actNormal.transform.Find("Jion/Label").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, 860);
            (this.actNormal.transform.Find("Jion/Background") as UnityEngine.Transform).GetComponent<UISprite>().spriteName = "20";
            this.fx201.SetActive(true);
            if (UIFactory.cActivityPage == 1)
            {
                this.actNormal.transform.Find("Rank").gameObject.SetActive(true);
                // The first text line shows a caption followed by the number of gate joins left.
                text = StringUtil.GetInstance().GetString(14, 801) + Singleton<GateReviveReader>.GetInstance().GetLeftTimes4JoinGate();
                text2 = StringUtil.GetInstance().GetString(14, 802);
                text3 += "Frame_Activity_1";
                this.rewardBtn.SetActive(true);
                this.gateshopBtn.SetActive(true);
                UIEventListener.Get(this.rewardBtn).onClick = new UIEventListener.VoidDelegate(this.OnClick);
                GateJCData curCost4JoinGate = Singleton<GateReviveReader>.GetInstance().GetCurCost4JoinGate();
                if (curCost4JoinGate != null)
                {
                    // The cost label is shown only when the VIP level is enough, the join costs
                    // something and no difficulty is chosen yet. Sprite "27" is used when the cost
                    // data is missing or the VIP level is too low.
                    if (curCost4JoinGate.vipLv <= Game.GetInstance().mainShape.tagPPty.wVIP)
                    {
                        UILabel component = this.actNormal.transform.Find("Jion/Cost4Gate").GetComponent<UILabel>();
                        if (curCost4JoinGate.price > 0 && Singleton<GT4>.GetInstance().wDiff == 0)
                        {
                            component.text = CloverUtils.FormatShow((long)((ulong)curCost4JoinGate.price));
                            component.gameObject.SetActive(true);
                            this.actNormal.transform.Find("Jion/Label").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, 862);
                        }
                    }
                    else
                    {
                        (this.data.GetUIObject("Jion").transform.Find("Background") as UnityEngine.Transform).GetComponent<UISprite>().spriteName = "27";
                    }
                }
                else
                {
                    (this.data.GetUIObject("Jion").transform.Find("Background") as UnityEngine.Transform).GetComponent<UISprite>().spriteName = "27";
                }
                // The reward notice follows whether gate rewards can be collected; it was cleared
                // to false at the top of this method.
                bool bShow = Singleton<GateRewardReader>.GetInstance().CanGetReward();
                this.SetRewardNotice(bShow);
            }
            else if (UIFactory.cActivityPage == 2)
            {
                this.data.GetUIObject("Rank").SetActive(true);
                text = StringUtil.GetInstance().GetString(14, 801) + StringUtil.GetInstance().GetString(14, 816);
                text2 = StringUtil.GetInstance().GetString(14, 802);
                text3 += "Frame_Activity_2";
                this.rewardBtn.SetActive(false);
            }
            else if (UIFactory.cActivityPage == 3)
            {
                this.data.GetUIObject("Rank").SetActive(false);
                // Both lines are captions followed by counts: VIP lottery times, and the lottery
                // count that GetLotteryIDTimes returns for ID 1.
                text = StringUtil.GetInstance().GetString(14, 803) + Game.GetInstance().mainShape.dwVipLotTimes;
                text2 = StringUtil.GetInstance().GetString(14, 804) + Game.GetInstance().mainShape.GetLotteryIDTimes(1);
                text3 += "Frame_Activity_3";
                this.rewardBtn.SetActive(false);
                // The join effect is hidden when GetLottery reports nothing left.
                if (Game.GetInstance().mainShape.GetLottery() <= 0)
                {
                    this.fx201.SetActive(false);
                }
            }
            else if (UIFactory.cActivityPage == 4)
            {
                this.rewardBtn.SetActive(false);
                this.data.GetUIObject("Rank").SetActive(true);
                text = StringUtil.GetInstance().GetString(14, 801) + StringUtil.GetInstance().GetString(14, 816);
                text2 = StringUtil.GetInstance().GetString(14, 802);
                text3 += "Frame_Activity_4";
                // The effect is first hidden, then shown again only with free DBA times left and
                // the "Resource" feature open, the same test RefreshMark uses for the DBA badge.
                this.fx201.SetActive(false);
                uint totalFreeTimes = Singleton<DBA>.GetInstance().GetTotalFreeTimes();
                if (totalFreeTimes > 0u && CloverUtils.IsOpen("Resource", false))
                {
                    this.fx201.SetActive(true);
                }
            }
            else if (UIFactory.cActivityPage == 5)
            {
                this.rewardBtn.SetActive(false);
                this.data.GetUIObject("Rank").SetActive(false);
                (this.data.GetUIObject("Jion").transform.Find("Label") as UnityEngine.Transform).GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, 861);
                // The sinew count is cached in fields here, because OnClick's join branch for tab
                // 5 reads getSinew.
                this.sinew = (ushort)Singleton<QuestManager>.GetInstance().GetSinewNum();
                this.getSinew = (this.sinew > 0);
                // Shows 1 while any sinew can be claimed and 0 otherwise; the next line shows the
                // count itself, for example 3.
                text = StringUtil.GetInstance().GetString(14, 801) + (this.getSinew ? 1 : 0);
                text2 = StringUtil.GetInstance().GetString(14, 830) + this.sinew;
                text3 += "Frame_Activity_5";
                // Sprite "21" marks the join button as usable and "22" as not usable.
                if (this.getSinew)
                {
                    this.fx201.SetActive(true);
                    (this.data.GetUIObject("Jion").transform.Find("Background") as UnityEngine.Transform).GetComponent<UISprite>().spriteName = "21";
                }
                else
                {
                    (this.data.GetUIObject("Jion").transform.Find("Background") as UnityEngine.Transform).GetComponent<UISprite>().spriteName = "22";
                }
            }
            // All tabs end by writing both lines and loading the chosen background texture through
            // ResourcesManager.
            this.leftTime.text = text;
            this.data.GetUIObject("Label1").GetComponent<UILabel>().text = text2;
            this.data.GetUIObject("Texture_Imag").GetComponent<UITexture>().mainTexture = (ResourcesManager.GetInstance().Load(text3) as UnityEngine.Texture);
        }

        /// <summary>
        /// Each entry is read as a window: its first five and last five characters are turned into
        /// begin and end times, so "10:00-11:00" gives "10:00" and "11:00". The loop keeps the
        /// first window whose end has not passed. On the boss tab (2) it skips a window that has
        /// already begun while the boss is not alive. Entries of four characters or fewer are
        /// passed over.
        /// </summary>
        private void SetActivityTime(System.Collections.Generic.List<string> openTime)
        {
            System.DateTime serverTime = Game.GetInstance().GetServerTime();
            for (int i = 0; i < openTime.Count; i++)
            {
                this.strOpenTime = openTime[i];
                if (this.strOpenTime.Length > 4)
                {
                    string value = this.strOpenTime.Substring(0, 5);
                    string value2 = this.strOpenTime.Substring(this.strOpenTime.Length - 5);
                    this.beginTime = Singleton<QuestManager>.GetInstance().GetFormatTime(value);
                    this.endTime = Singleton<QuestManager>.GetInstance().GetFormatTime(value2);
                    // Example with windows 10:00-11:00 and 20:00-21:00 at server time 15:00: the
                    // first end has passed, so the loop moves on and stops at the second window.
                    if (serverTime <= this.endTime)
                    {
                        if (UIFactory.cActivityPage != 2)
                        {
                            break;
                        }
                        tagBossInfo bossInfo = Singleton<QuestManager>.GetInstance().stBoss;
                        if (bossInfo.isAlive || !(serverTime > this.beginTime))
                        {
                            break;
                        }
                    }
                }
            }
            // The last entry examined decides whether formatting happens. If the final end time
            // has already passed, for example at 22:00 in the example above, the first window is
            // used again, moved one day ahead.
            if (this.strOpenTime.Length > 4)
            {
                if (serverTime > this.endTime)
                {
                    this.strOpenTime = openTime[0];
                    string value3 = this.strOpenTime.Substring(0, 5);
                    string value4 = this.strOpenTime.Substring(this.strOpenTime.Length - 5);
                    this.beginTime = Singleton<QuestManager>.GetInstance().GetFormatTime(value3);
                    this.endTime = Singleton<QuestManager>.GetInstance().GetFormatTime(value4);
                    this.beginTime = this.beginTime.AddDays(1.0);
                    this.endTime = this.endTime.AddDays(1.0);
                }
                // Writes the chosen window back as zero-padded hours and minutes, for example
                // "10:00-11:00".
                this.strOpenTime = string.Format("{0:D2}", this.beginTime.Hour) + ":" + string.Format("{0:D2}", this.beginTime.Minute) + "-" + string.Format("{0:D2}", this.endTime.Hour) + ":" + string.Format("{0:D2}", this.endTime.Minute);
            }
        }

        /// <summary>
        /// Hides every slot under ActNormal/Item, then fills slots "I0", "I1" and so on with the
        /// reward images. Each slot found must exist. Tab 5 shows no rewards.
        /// </summary>
        private void UpdateRewardItem()
        {
            UnityEngine.GameObject gameObject = base.gameObject.transform.Find("BG_Right/ActNormal/Item").gameObject;
            for (int i = 0; i < gameObject.transform.childCount; i++)
            {
                gameObject.transform.GetChild(i).gameObject.SetActive(false);
            }
            if (this.rewardList != null && UIFactory.cActivityPage != 5)
            {
                for (int j = 0; j < this.rewardList.Count; j++)
                {
                    UnityEngine.GameObject gameObject2 = gameObject.transform.Find("I" + j).gameObject;
                    UISprite component = gameObject2.transform.GetChild(0).GetComponent<UISprite>();
                    component.spriteName = Singleton<GoodsReader>.GetInstance().FindGoods(this.rewardList[j]).strImage;
                    // The icon object is renamed to the goods ID, the same naming
                    // FillMonthCardRewards uses before attaching CloverUtils.OnClick4Item.
                    component.gameObject.name = this.rewardList[j].ToString();
                    gameObject2.SetActive(true);
                    UIEventListener.Get(gameObject2).onClick = new UIEventListener.VoidDelegate(CloverUtils.OnClick4Item);
                }
            }
        }

        /// <summary>
        /// Fills the subscription panel with the month-card goods list, once per InitPage. Slots
        /// are assigned only to goods that GoodsReader finds, so unknown IDs leave no gap. For
        /// example, with three drops where the second is unknown, slots I0 and I1 are used and I2
        /// stays hidden.
        /// </summary>
        private void FillMonthCardRewards()
        {
            System.Collections.Generic.List<BaseDef.tagDropGoods> monthCardGoodsList = Singleton<QuestManager>.GetInstance().monthCardGoodsList;
            UnityEngine.Transform transform = this.subscribe.transform.Find("Item");
            for (int i = 0; i < transform.childCount; i++)
            {
                // Every slot is hidden first, so slots left over from a longer list stay hidden.
                transform.Find("I" + i).gameObject.SetActive(false);
            }
            int num = 0;
            using (System.Collections.Generic.List<BaseDef.tagDropGoods>.Enumerator enumerator = monthCardGoodsList.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    BaseDef.tagDropGoods current = enumerator.Current;
                    Goods goods = Singleton<GoodsReader>.GetInstance().FindGoods(current.nGoodsID);
                    if (goods != null)
                    {
                        UnityEngine.Transform transform2 = transform.Find("I" + num);
                        transform2.gameObject.SetActive(true);
                        transform2.GetChild(0).GetComponent<UISprite>().spriteName = goods.strImage;
                        // The amount label shows nCount through CloverUtils.FormatShow.
                        transform2.GetChild(0).Find("Count").GetComponent<UILabel>().text = CloverUtils.FormatShow((long)current.nCount);
                        transform2.GetChild(0).gameObject.name = current.nGoodsID.ToString();
                        UIEventListener.Get(transform2.gameObject).onClick = new UIEventListener.VoidDelegate(CloverUtils.OnClick4Item);
                        num++;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps a single selected worship line: the previous line's "Selected" marker is turned
        /// off before the clicked one is turned on and stored.
        /// </summary>
        private void OnClick4WorshipItem(UnityEngine.GameObject go)
        {
            if (this.worshipItem != null)
            {
                this.worshipItem.transform.Find("Selected").gameObject.SetActive(false);
            }
            go.transform.Find("Selected").gameObject.SetActive(true);
            go.transform.Find("Selected").GetComponent<UITexture>().UpdateVisibility(true);
            this.worshipItem = go;
        }

        /// <summary>
        /// The clicked button's parent is a worship line that RefreshWorshipPage named after its
        /// type, so that name is parsed back into the index for GetTagTypeWorshipInfo. The player's
        /// own entry sends the worship request directly. Any other entry stores the type as cPos,
        /// switches to the Colossus view, restores the main UI and closes this page.
        /// </summary>
        private void DoWorship(UnityEngine.GameObject go)
        {
            if (!CloverUtils.IsOpen("Worship", true))
            {
                return;
            }
            byte index = byte.Parse(go.transform.parent.name);
            BaseDef.TagWorshipInfo tagTypeWorshipInfo = Singleton<Worship>.GetInstance().GetTagTypeWorshipInfo(index);
            if (tagTypeWorshipInfo.name == Game.GetInstance().mainShape.name)
            {
                NetManager.getInstance().DoWorship(tagTypeWorshipInfo.type);
            }
            else
            {
                Singleton<Worship>.GetInstance().cPos = tagTypeWorshipInfo.type;
                Singleton<Worship>.GetInstance().Go2Colossus();
                Game.GetInstance().mainUI.gameObject.SetActive(true);
                this.DestroyPage();
            }
        }

        /// <summary>
        /// The head icon sits two levels below the line, so the line name, which is the worship
        /// type, is read from parent.parent. Clicking another player's head copies that entry's
        /// details and its head sprite name into PVPDataReader; clicking one's own head does
        /// nothing.
        /// </summary>
        private void OnWorshipPlayerClick(UnityEngine.GameObject go)
        {
            byte index = byte.Parse(go.transform.parent.parent.name);
            BaseDef.TagWorshipInfo tagTypeWorshipInfo = Singleton<Worship>.GetInstance().GetTagTypeWorshipInfo(index);
            if (tagTypeWorshipInfo.guid != Game.GetInstance().mainShape.ID)
            {
                string spriteName = go.GetComponent<UISprite>().spriteName;
                tagPlayerInfo tagPlayerInfo = new tagPlayerInfo();
                tagPlayerInfo.cSex = tagTypeWorshipInfo.cSex;
                tagPlayerInfo.nLevel = tagTypeWorshipInfo.level;
                tagPlayerInfo.nMilitaryRank = tagTypeWorshipInfo.mLevel;
                tagPlayerInfo.nVIP = tagTypeWorshipInfo.wVip;
                tagPlayerInfo.strName = tagTypeWorshipInfo.name;
                Singleton<PVPDataReader>.GetInstance().AddPlayerInfo(tagTypeWorshipInfo.guid, tagPlayerInfo, tagTypeWorshipInfo.fight, spriteName);
            }
        }

        /// <summary>
        /// Updates only the count label of lines already present in the grid, found by their type
        /// name; entries without a line are skipped.
        /// </summary>
        public void RefreshWorshipTimes()
        {
            UIGrid component = this.worshipPage.transform.Find("ListView/Grid_Right").GetComponent<UIGrid>();
            System.Collections.Generic.List<BaseDef.TagWorshipInfo> worshipList = Singleton<Worship>.GetInstance().worshipList;
            for (int i = 0; i < worshipList.Count; i++)
            {
                if (component.transform.Find(worshipList[i].type.ToString()) != null)
                {
                    component.transform.Find(string.Format("{0}/Info/Times", worshipList[i].type)).GetComponent<UILabel>().text = string.Format(StringUtil.GetInstance().GetString(14, 831), worshipList[i].count);
                }
            }
        }

        /// <summary>
        /// Most sprite and text choices are derived from the entry's type. For type 3, the Combat
        /// sprite is "203" and the caption uses string 847 (844 + 3).
        /// </summary>
        private void FillWorshipItem(UnityEngine.GameObject line, BaseDef.TagWorshipInfo data)
        {
            line.transform.Find("Info/Taitou").GetComponent<UISprite>().spriteName = data.type.ToString();
            line.transform.Find("Info/VIP").GetComponent<UISprite>().spriteName = data.wVip.ToString();
            // The head icon name goes through int.Parse and back, so a value such as "07" becomes
            // "7"; a non-numeric value would throw.
            line.transform.Find("Info/Head").GetComponent<UISprite>().spriteName = int.Parse(Singleton<MilitaryrankReader>.GetInstance().GetPlayerHeadIconSquare(data.mLevel, data.cSex)).ToString();
            line.transform.Find("Info/Name").GetComponent<UILabel>().text = data.name;
            line.transform.Find("Info/Combat").GetComponent<UISprite>().spriteName = (200 + data.type).ToString();
            line.transform.Find("Info/Combat/CombatNum").GetComponent<UILabel>().text = data.nParam.ToString();
            line.transform.Find("Info/Combat/Label001").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, (uint)(data.type + 844));
            line.transform.Find("Info/Times").GetComponent<UILabel>().text = string.Format(StringUtil.GetInstance().GetString(14, 831), data.count);
            line.transform.Find("Worship/Label").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, 422);
            line.transform.Find("Worshiped").GetComponent<UISprite>().spriteName = "13";
            // The head always gets a click handler; the Worship button only gets one when
            // worshipping is possible, and otherwise it is hidden and the "Worshiped" mark is
            // shown.
            UIEventListener.Get(line.transform.Find("Info/Head").gameObject).onClick = new UIEventListener.VoidDelegate(this.OnWorshipPlayerClick);
            if (data.canWorship)
            {
                line.transform.Find("Worshiped").gameObject.SetActive(false);
                UIEventListener.Get(line.transform.Find("Worship").gameObject).onClick = new UIEventListener.VoidDelegate(this.DoWorship);
            }
            else
            {
                line.transform.Find("Worshiped").gameObject.SetActive(true);
                line.transform.Find("Worship").gameObject.SetActive(false);
            }
            // For the player's own entry, the label and the "Worshiped" sprite ("110") are
            // changed, the same sprite PlayGotEffect uses.
            if (data.name == Game.GetInstance().mainShape.name)
            {
                line.transform.Find("Worship/Label").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, 420);
                line.transform.Find("Worshiped").GetComponent<UISprite>().spriteName = "110";
            }
        }

        /// <summary>
        /// Finds the worship line named after the given type and plays the effect on it. The line
        /// must exist, because the result of Find is used directly.
        /// </summary>
        public void PlayGotEffect(byte type)
        {
            UIGrid component = this.worshipPage.transform.Find("ListView/Grid_Right").GetComponent<UIGrid>();
            this.PlayGotEffect(component.transform.Find(type.ToString()));
        }

        /// <summary>
        /// Swaps the Worship button for the "Worshiped" mark and plays that mark's animation and
        /// the animation of "Texture1". Both children must have an animation component.
        /// </summary>
        private void PlayGotEffect(UnityEngine.Transform father)
        {
            father.Find("Worship").gameObject.SetActive(false);
            UnityEngine.GameObject gameObject = father.Find("Worshiped").gameObject;
            gameObject.GetComponent<UISprite>().spriteName = "110";
            gameObject.SetActive(true);
            gameObject.animation.Play();
            UnityEngine.GameObject gameObject2 = father.Find("Texture1").gameObject;
            gameObject2.SetActive(true);
            gameObject2.animation.Play();
        }

        /// <summary>
        /// Reuses grid children when there are enough and adds new ones from the
        /// "UI/Activity/WorshipItem" resource otherwise, then hides any extra children. Each line
        /// is named after its worship type; DoWorship, OnWorshipPlayerClick, RefreshWorshipTimes
        /// and PlayGotEffect all find lines through that name.
        /// </summary>
        public void RefreshWorshipPage()
        {
            UIGrid component = this.worshipPage.transform.Find("ListView/Grid_Right").GetComponent<UIGrid>();
            System.Collections.Generic.List<BaseDef.TagWorshipInfo> worshipList = Singleton<Worship>.GetInstance().worshipList;
            for (int i = 0; i < worshipList.Count; i++)
            {
                UnityEngine.GameObject gameObject = null;
                if (i < component.transform.childCount)
                {
                    gameObject = component.transform.GetChild(i).gameObject;
                    gameObject.SetActive(true);
                }
                else
                {
                    gameObject = (ResourcesManager.GetInstance().Load("UI/Activity/WorshipItem") as UnityEngine.GameObject);
                    // Text setup runs on the loaded resource before NGUITools.AddChild makes the
                    // copy placed in the grid.
                    this.textManager.InitText(gameObject);
                    gameObject = NGUITools.AddChild(component.gameObject, gameObject);
                }
                gameObject.name = worshipList[i].type.ToString();
                UIEventListener.Get(gameObject).onClick = new UIEventListener.VoidDelegate(this.OnClick4WorshipItem);
                this.FillWorshipItem(gameObject, worshipList[i]);
            }
            for (int j = worshipList.Count; j < component.transform.childCount; j++)
            {
                component.transform.GetChild(j).gameObject.SetActive(false);
            }
            // Lets the grid lay the lines out again after lines were added, refilled or hidden.
            component.repositionNow = true;
            this.RefreshMark();
        }

        /// <summary>
        /// Marks the current tab's side button with sprite "11" and all others with "10", by name
        /// lookup under BG_Left/Panel/Grid.
        /// </summary>
        private void RefreshSelect()
        {
            string text = this.listSelect[UIFactory.cActivityPage - 1];
            for (int i = 0; i < this.listSelect.Count; i++)
            {
                string path = "BG_Left/Panel/Grid/" + this.listSelect[i] + "/Background";
                if (this.listSelect[i] == text)
                {
                    this.gameObject.transform.Find(path).GetComponent<UISprite>().spriteName = "11";
                }
                else
                {
                    this.gameObject.transform.Find(path).GetComponent<UISprite>().spriteName = "10";
                }
            }
        }

        /// <summary>
        /// Each branch turns on exactly one of the five panels and turns off the other four.
        /// </summary>
        private void Refresh()
        {
            this.fx201.SetActive(false);
            this.RefreshSelect();
            this.RefreshMark();
            NetManager.getInstance().isHideTips = false;
            if (UIFactory.cActivityPage == 6)
            {
                // Treasure data is requested from the server only until stTreasure.bSend is set;
                // after that the helper redraws from local data.
                if (!Singleton<QuestManager>.GetInstance().stTreasure.bSend)
                {
                    NetManager.getInstance().GetTreasurePageData();
                }
                else
                {
                    this.treasure.Refresh();
                }
                this.codeUI.SetActive(false);
                this.treasurePage.SetActive(true);
                this.worshipPage.SetActive(false);
                this.actNormal.SetActive(false);
                this.subscribe.SetActive(false);
            }
            else if (UIFactory.cActivityPage == 7)
            {
                // Requests fresh worship counts and at the same time draws the list from current
                // data; RefreshWorshipTimes updates the counts later.
                NetManager.getInstance().Quest4WorshipTimes();
                this.RefreshWorshipPage();
                this.codeUI.SetActive(false);
                this.treasurePage.SetActive(false);
                this.worshipPage.SetActive(true);
                this.actNormal.SetActive(false);
                this.subscribe.SetActive(false);
            }
            else if (UIFactory.cActivityPage == 8)
            {
                this.codeUI.SetActive(false);
                this.treasurePage.SetActive(false);
                this.worshipPage.SetActive(false);
                this.actNormal.SetActive(false);
                this.subscribe.SetActive(true);
                this.RefreshSubscribe();
            }
            else if (UIFactory.cActivityPage == 9)
            {
                this.codeUI.SetActive(true);
                this.treasurePage.SetActive(false);
                this.worshipPage.SetActive(false);
                this.actNormal.SetActive(false);
                this.subscribe.SetActive(false);
            }
            else
            {
                this.codeUI.SetActive(false);
                this.treasurePage.SetActive(false);
                this.worshipPage.SetActive(false);
                this.actNormal.SetActive(true);
                this.subscribe.SetActive(false);
                // For tabs 1 to 5, rewards and the gate-info request are done before the activity
                // lookup. If FindActivity returns null, the normal panel stays visible with its
                // old texts and times.
                this.rewardList = Singleton<ActivityRewardReader>.GetInstance().GetActRewardList(UIFactory.cActivityPage);
                if (!Singleton<QuestManager>.GetInstance().stGate.bSend)
                {
                    NetManager.getInstance().SendGateInfo();
                }
                tagActivity tagActivity = Singleton<QuestManager>.GetInstance().FindActivity(UIFactory.cActivityPage);
                if (tagActivity == null)
                {
                    return;
                }
                this.SetActivityTime(tagActivity.openTime);
                this.ShowSelect();
                this.UpdateRewardItem();
                this.data.GetUIElem<UILabel>("Name").text = tagActivity.strTitle;
                this.data.GetUIElem<UILabel>("Desc").text = StringUtil.GetInstance().GetString(14, 805) + "        " + tagActivity.strDesc;
                this.time.text = StringUtil.GetInstance().GetString(14, 806) + this.strOpenTime;
            }
        }

        /// <summary>
        /// Sets the badge on each side button from current game state. Gate, DBA and Vodka pass
        /// false to IsOpen, unlike the click handlers.
        /// </summary>
        public void RefreshMark()
        {
            bool flag = false;
            if (CloverUtils.IsOpen("Gate", false))
            {
                if (Singleton<GateRewardReader>.GetInstance().CanGetReward() || Singleton<GateReviveReader>.GetInstance().CanJoinGate())
                {
                    flag = true;
                }
            }
            this.data.GetUIObject("Gate").transform.Find("Status").gameObject.SetActive(flag);
            flag = false;
            if (Singleton<QuestManager>.GetInstance().stBoss.isAlive)
            {
                flag = true;
            }
            this.data.GetUIObject("Boss").transform.Find("Status").gameObject.SetActive(flag);
            flag = false;
            // The lottery badge number adds GetLottery to the VIP lottery times, for example 2 + 1
            // shows "3".
            int num = (int)Game.GetInstance().mainShape.GetLottery() + Game.GetInstance().mainShape.dwVipLotTimes;
            if (num > 0)
            {
                flag = true;
            }
            this.data.GetUIObject("Lottery").transform.Find("Status").gameObject.SetActive(flag);
            this.data.GetUIObject("Lottery").transform.Find("Status/Number").GetComponent<UILabel>().text = num.ToString();
            flag = false;
            uint totalFreeTimes = Singleton<DBA>.GetInstance().GetTotalFreeTimes();
            if (totalFreeTimes > 0u && CloverUtils.IsOpen("Resource", false))
            {
                flag = true;
            }
            this.data.GetUIObject("DBA").transform.Find("Status").gameObject.SetActive(flag);
            this.data.GetUIObject("DBA").transform.Find("Status/Number").GetComponent<UILabel>().text = totalFreeTimes.ToString();
            flag = false;
            // The GetGold badge depends on CanDoXBOrComPatch, while its number comes from
            // available treasure times. With 0 or fewer times the label shows "!", for example
            // when only the other condition makes the badge visible.
            int availibleTreasureTimes = Singleton<QuestManager>.GetInstance().GetAvilibleTreasureTimes();
            if (Singleton<QuestManager>.GetInstance().CanDoXBOrComPatch())
            {
                flag = true;
            }
            this.data.GetUIObject("GetGold").transform.Find("Status").gameObject.SetActive(flag);
            this.data.GetUIObject("GetGold").transform.Find("Status/Number").GetComponent<UILabel>().text = (availibleTreasureTimes <= 0) ? "!" : availibleTreasureTimes.ToString();
            flag = false;
            if (Singleton<QuestManager>.GetInstance().GetSinewNum() > 0u)
            {
                flag = true;
            }
            this.data.GetUIObject("Vodka").transform.Find("Status").gameObject.SetActive(flag);
            flag = Singleton<Worship>.GetInstance().CandoAnyWorship();
            this.data.GetUIObject("Worship").transform.Find("Status").gameObject.SetActive(flag);
        }

        /// <summary>
        /// The label shows SubscribeDate as a number, and the buy button appears only while that
        /// value is 0.
        /// </summary>
        private void RefreshSubscribe()
        {
            if (this.subscribe)
            {
                UILabel component = this.subscribe.transform.FindChild("Label").GetComponent<UILabel>();
                component.text = Game.GetInstance().SubscribeDate.ToString();
                if (Game.GetInstance().SubscribeDate == 0)
                {
                    this.subscribe.transform.FindChild("SubscribeBtn").gameObject.SetActive(true);
                }
                else
                {
                    this.subscribe.transform.FindChild("SubscribeBtn").gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Bits 4, 8, 16 up to 1024 of uActivityConfig switch the nine buttons in ListActivityBtn
        /// order, each bit being twice the one before. For example, bit 64 controls the Worship
        /// button at index 4.
        /// </summary>
        private void UpdateActivityBtn()
        {
            if ((Game.GetInstance().uActivityConfig & 4u) != 0u)
            {
                this.ListActivityBtn[0].SetActive(true);
            }
            else
            {
                this.ListActivityBtn[0].SetActive(false);
            }
            if ((Game.GetInstance().uActivityConfig & 8u) != 0u)
            {
                this.ListActivityBtn[1].SetActive(true);
            }
            else
            {
                this.ListActivityBtn[1].SetActive(false);
            }
            if ((Game.GetInstance().uActivityConfig & 16u) != 0u)
            {
                this.ListActivityBtn[2].SetActive(true);
            }
            else
            {
                this.ListActivityBtn[2].SetActive(false);
            }
            if ((Game.GetInstance().uActivityConfig & 32u) != 0u)
            {
                this.ListActivityBtn[3].SetActive(true);
            }
            else
            {
                this.ListActivityBtn[3].SetActive(false);
            }
            if ((Game.GetInstance().uActivityConfig & 64u) != 0u)
            {
                this.ListActivityBtn[4].SetActive(true);
            }
            else
            {
                this.ListActivityBtn[4].SetActive(false);
            }
            if ((Game.GetInstance().uActivityConfig & 128u) != 0u)
            {
                this.ListActivityBtn[5].SetActive(true);
            }
            else
            {
                this.ListActivityBtn[5].SetActive(false);
            }
            if ((Game.GetInstance().uActivityConfig & 256u) != 0u)
            {
                this.ListActivityBtn[6].SetActive(true);
            }
            else
            {
                this.ListActivityBtn[6].SetActive(false);
            }
            if ((Game.GetInstance().uActivityConfig & 512u) != 0u)
            {
                this.ListActivityBtn[7].SetActive(true);
            }
            else
            {
                this.ListActivityBtn[7].SetActive(false);
            }
            if ((Game.GetInstance().uActivityConfig & 1024u) != 0u)
            {
                this.ListActivityBtn[8].SetActive(true);
            }
            else
            {
                this.ListActivityBtn[8].SetActive(false);
            }
            // Stacks the visible buttons from y = 0 downward in steps of 95, so hidden ones leave
            // no gap. For example, with Boss hidden, Gate sits at 0 and Lottery at -95.
            int num = 0;
            int i = 0;
            int count = this.ListActivityBtn.Count;
            while (i < count)
            {
                if (this.ListActivityBtn[i].activeSelf)
                {
                    this.ListActivityBtn[i].transform.localPosition = new UnityEngine.Vector3(0f, (float)num, 0f);
                    num -= 95;
                }
                i++;
            }
        }
    }
}
