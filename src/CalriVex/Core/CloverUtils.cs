/*
 * Static helpers shared by UI, battle and data code. They find UI objects under the UI camera,
 * open message boxes, the waiting overlay and shop or item pages, and check whether features are
 * unlocked by a passed dungeon or by player level. They also format numbers, times and vectors,
 * fill troop panels, apply troop counter rules, map positions between scene, screen and terrain,
 * and forward analytics events. Most lookups go through FindChild, a depth-first name search; the
 * only mutable state is the single waiting overlay and the bShowFight flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using USocket.Messages;
using System.Globalization;

namespace CalriVex
{
    /// <summary>
    /// 通用的小工具：找界面、消息框、等待界面、功能开放、格式化、坐标换算...
    /// </summary>
    public static class CloverUtils
    {
        public static Color Selected = new Color(1.0f, 0.85f, 0.3f);
        public static Color TuHuangSe = new Color(0.85f, 0.65f, 0.13f);
        public static Color Green01 = new Color(0.4f, 1.0f, 0.4f);

        // 战斗力变化时是否显示
        public static bool bShowFight = true;

        /// <summary>
        /// The one waiting overlay, reused while it exists. After a timed Destroy, Unity's
        /// overloaded null check makes it compare equal to null, so the next open builds a new one.
        /// </summary>
        private static GameObject waitingPage;

        #region 界面
        // UI摄像机下面（激活的）名为strName的界面
        public static GameObject GetUIObjByName(string strName)
        {
            // FindChild returns the first name match in depth-first order even if it is inactive.
            // That match is then rejected unless active, without looking further for an active
            // one.
            Transform tr = FindChild(Game.GetInstance().GetUICamera().transform, strName);
            return tr != null && tr.gameObject.activeInHierarchy ? tr.gameObject : null;
        }

        // UI摄像机下面名为strName的界面（隐藏的也找）
        public static GameObject GetUIObjUnderCameraByName(string strName)
        {
            // Transform.Find matches only direct children or a slash-separated path, but it also
            // returns inactive objects, unlike GetUIObjByName.
            Transform tr = Game.GetInstance().GetUICamera().transform.Find(strName);
            return tr == null ? null : tr.gameObject;
        }

        public static MessageBox OpenMessageBox(string strMsg, BaseDef.MSGBOX_TYPE type = BaseDef.MSGBOX_TYPE.NORMAL, MessageBox.MessageBoxDo confirmDo = null, MessageBox.MessageBoxDo cancelDo = null)
        {
            // Every overload builds the box the same way: create it with the cancel action, set
            // the text and type, then attach the confirm action.
            MessageBox box = NewMessageBox(cancelDo);
            box.SetMessageBox(strMsg, type);
            box.SetMessageBoxConfirmDo(confirmDo);
            return box;
        }

        // 带次数（和VIP等级）的消息框
        public static MessageBox OpenMessageBox(string strMsg, BaseDef.MSGBOX_TYPE type, ushort wTimes, MessageBox.MessageBoxDo confirmDo, MessageBox.MessageBoxDo cancelDo = null)
        {
            MessageBox box = NewMessageBox(cancelDo);
            box.SetMessageBox(wTimes, strMsg, type);
            box.SetMessageBoxConfirmDo(confirmDo);
            return box;
        }

        // 确定时以strParam调用did
        public static MessageBox OpenMsgBox(string strMsg, string strParam, MessageBox.MsgBoxDo did, MessageBox.MessageBoxDo cancelDo = null)
        {
            MessageBox box = NewMessageBox(cancelDo);
            box.SetMessageBox(strMsg, BaseDef.MSGBOX_TYPE.NORMAL);
            box.SetMessageBoxConfirmDo(did, strParam);
            return box;
        }

        private static MessageBox NewMessageBox(MessageBox.MessageBoxDo cancelDo)
        {
            MessageBox box = UIFactory.Creator<MessageBox>("UI/", "MessageBox");
            box.SetMessageBoxCancelDo(cancelDo);
            return box;
        }

        // 等待服务器回复时的遮罩；fTime大于0时到时自动关闭
        public static void OpenWaitingPage(float fTime = 0, string strText = "")
        {
            if (waitingPage == null)
            {
                // Created once as a child of the UI camera object and renamed, so name lookups can
                // find it.
                waitingPage = NGUITools.AddChild(Game.GetInstance().GetUICamera().gameObject, ResourcesManager.GetInstance().Load("UI/WaitingPage") as GameObject);
                waitingPage.name = "WaitingPage";
            }
            // The label is reset on every call, so an empty strText clears an earlier message.
            waitingPage.transform.Find("Label").GetComponent<UILabel>().text = strText;
            if (fTime > 0)
            {
                // This only schedules destruction; the field keeps the object until then.
                UnityEngine.Object.Destroy(waitingPage, fTime);
            }
        }

        public static void CloseWaitingPage()
        {
            UnityEngine.Object.Destroy(waitingPage);
            waitingPage = null;
        }

        // 钻石不够，从strPageName界面去充值
        public static void Go2Charge(string strPageName)
        {
            // If the calling page is missing or inactive, page is null. The VIP page still opens
            // with a null parent, and nothing is hidden.
            GameObject page = GetUIObjByName(strPageName);
            VIPPage vipPage = UIFactory.Creator<VIPPage>("UI/Vip/", "VipPage");
            vipPage.parent = page;
            if (page != null)
            {
                page.SetActive(false);
            }
        }

        // 物品图标的第一个子节点名为物品ID，点击显示物品信息
        public static void OnClick4Item(GameObject go)
        {
            // The icon's first child must be named with a decimal goods ID, because uint.Parse
            // throws on anything else. An unknown ID gets null from FindGoods, and no page opens.
            Goods goods = Singleton<GoodsReader>.GetInstance().FindGoods(uint.Parse(go.transform.GetChild(0).name));
            if (goods != null)
            {
                UIFactory.Creator<ItemInfoPage>("UI/", "ItemInfoPage").SetGoods(goods);
            }
        }

        // 背包里没有的物品直接弹出购买框
        public static void OpenFreeBuyBox(uint nGoodsID, GameObject parent)
        {
            ShopItemData data = Singleton<ShopDataReader>.GetInstance().GetTarSellItemData(nGoodsID);
            if (data == null)
            {
                return;
            }
            BoxMessagePage boxPage = UIFactory.Creator<BoxMessagePage>("UI/", "BoxMessagePage");
            boxPage.parent = parent;
            // The last argument is true only when the shop entry's limit is negative.
            boxPage.SetBuyGoods(nGoodsID, data.price, data.leftTime, data.limit < 0);
        }

        /// <summary>
        /// 按顺序点开各界面上的按钮，直到目标界面；有界面或按钮找不到返回false
        /// </summary>
        public static bool AutoOpenTagUI(List<AutoUIData> list, int nIndex)
        {
            // Starting at nIndex lets a caller resume a partly walked chain; an empty list or an
            // index past the end returns true. Each click must make the next page active at once,
            // because GetUIObjByName only finds active pages. Example: for [Main/BtnA,
            // PageA/BtnB], the loop clicks BtnA and then needs PageA active to click BtnB.
            for (int i = nIndex; i < list.Count; ++i)
            {
                GameObject page = GetUIObjByName(list[i].pageName);
                if (page == null)
                {
                    return false;
                }
                Transform btn = FindChild(page.transform, list[i].objName);
                if (btn == null)
                {
                    return false;
                }
                // SendMessage invokes OnClick on the scripts of the button object, the same
                // handler a real click reaches.
                btn.gameObject.SendMessage("OnClick");
            }
            return true;
        }

        // tr下面（任意层）名为strName的节点
        public static Transform FindChild(Transform tr, string strName)
        {
            // Pre-order depth-first search, and tr itself is never matched. Example: if A has
            // children B and X, and B has its own child X, the X under B is returned first.
            for (int i = 0; i < tr.childCount; ++i)
            {
                Transform child = tr.GetChild(i);
                if (child.name == strName)
                {
                    return child;
                }
                Transform found = FindChild(child, strName);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
        #endregion

        #region 功能开放
        /// <summary>
        /// 功能是否已开放（通过GlobalConfig里的关卡或到达等级）；未开放且bShowTips时提示开放条件
        /// </summary>
        public static bool IsOpen(string strName, bool bShowTips = false)
        {
            // Unknown names return true, so any feature not listed here counts as always open.
            GlobalConfig gc = Singleton<GlobalConfig>.GetInstance();
            switch (strName)
            {
                case "BingZhong": return IsDungeonPassed(gc.ID4BingZhongOpen, bShowTips);
                case "ZhuangBei": return IsDungeonPassed(gc.ID4ZhuangBeiOpen, bShowTips);
                case "FuGuang":
                case "MeiNvFuGuan": return IsDungeonPassed(gc.ID4FuGuangOpen, bShowTips);
                case "ZhiHuiGuang": return IsDungeonPassed(gc.ID4ZhiHuiGuangOpen, bShowTips);
                case "GuYong": return IsDungeonPassed(gc.ID4GuYongOpen, bShowTips);
                case "Resource": return IsDungeonPassed(gc.ID4ResourceOpen, bShowTips);
                case "JingJi": return IsDungeonPassed(gc.ID4JingJiOpen, bShowTips);
                case "HaoYou": return IsDungeonPassed(gc.ID4HaoYouOpen, bShowTips);
                case "LingDi": return IsDungeonPassed(gc.ID4LingDiOpen, bShowTips);
                case "Union": return IsDungeonPassed(gc.ID4UnionOpen, bShowTips);
                case "Daily": return IsDungeonPassed(gc.ID4DailyOpen, bShowTips);
                case "Technology": return IsDungeonPassed(gc.ID4TroopTecOpen, bShowTips);
                case "Get1": return IsDungeonPassed(gc.ID4Cons1TypeOpen, bShowTips);
                case "Team": return IsDungeonPassed(gc.nTeamOpen, bShowTips);
                case "Format": return IsDungeonPassed(gc.nFormatOpen, bShowTips);
                case "Gate": return IsLevelReached(gc.Lv4GateOpen, bShowTips);
                case "Worship": return IsLevelReached(gc.Lv4WorshipOpen, bShowTips);
                default: return true;
            }
        }

        private static bool IsDungeonPassed(int nDungeonID, bool bShowTips)
        {
            DungeonData data;
            // ID 0 means there is no requirement. Otherwise the dungeon must be in the player's
            // record with cState above zero.
            if (nDungeonID == 0 || (Game.GetInstance().mainShape.dungeonDic.TryGetValue(nDungeonID, out data) && data.cState > 0))
            {
                return true;
            }
            if (bShowTips)
            {
                DungeonData open = Singleton<DungeonDataReader>.GetInstance().GetDungeonData(nDungeonID);
                // The tip is string 11/900, formatted with the required dungeon's name.
                Game.GetInstance().ShowTips(string.Format(StringUtil.GetInstance().GetString(11, 900), open.name));
            }
            return false;
        }

        private static bool IsLevelReached(int nLevel, bool bShowTips)
        {
            // Example: with wLevel 20, a requirement of 20 passes. A requirement of 21 fails and,
            // when tips are on, shows string 11/901 with 21.
            if (Game.GetInstance().mainShape.tagPPty.wLevel >= nLevel)
            {
                return true;
            }
            if (bShowTips)
            {
                Game.GetInstance().ShowTips(string.Format(StringUtil.GetInstance().GetString(11, 901), nLevel));
            }
            return false;
        }

        // 通过这个关卡后新开放的功能（主界面按钮名），没有返回""
        public static string CheckNewOpen(int nDungeonID)
        {
            GlobalConfig gc = Singleton<GlobalConfig>.GetInstance();
            // The checks run in this order and the first match wins, so features sharing an unlock
            // dungeon report only the earlier name. Only these ten features are reported here;
            // dungeon-unlocked ones such as Resource or Daily never are.
            if (nDungeonID == gc.ID4BingZhongOpen) return "BingZhong";
            if (nDungeonID == gc.ID4ZhuangBeiOpen) return "ZhuangBei";
            if (nDungeonID == gc.ID4FuGuangOpen) return "FuGuang";
            if (nDungeonID == gc.ID4ZhiHuiGuangOpen) return "ZhiHuiGuang";
            if (nDungeonID == gc.ID4GuYongOpen) return "GuYong";
            if (nDungeonID == gc.ID4JingJiOpen) return "JingJi";
            if (nDungeonID == gc.ID4HaoYouOpen) return "HaoYou";
            if (nDungeonID == gc.ID4LingDiOpen) return "LingDi";
            if (nDungeonID == gc.ID4UnionOpen) return "Union";
            if (nDungeonID == gc.ID4TroopTecOpen) return "Technology";
            return "";
        }
        #endregion

        #region 格式化
        // 数量显示："x" + 数量，大数用K/M
        public static string FormatShow(long nNum)
        {
            // Integer division truncates. 12,345,678 gives x12M, 123,456 gives x123K, 9,999,999
            // gives x9999K, and 99,999 stays x99999.
            if (nNum >= 10000000)
            {
                return "x" + nNum / 1000000 + "M";
            }
            if (nNum >= 100000)
            {
                return "x" + nNum / 1000 + "K";
            }
            return "x" + nNum;
        }

        // 去掉累加产生的浮点误差
        public static float BeautyFloat(float fValue)
        {
            // Rounds to four decimals, e.g. a sum landing on 0.99999994 becomes 1.
            return (float)Math.Round(fValue, 4);
        }

        private static readonly string[] chineseNo = { "零", "一", "二", "三", "四", "五", "六", "七", "八", "九" };

        // 0~99 的阿拉伯数字转成中文
        public static string ArabicNo2ChineseNo(int nNo)
        {
            if (nNo < 10)
            {
                return chineseNo[nNo];
            }
            // The tens digit is written only when it is 2 or more, so 15 gives 十五 and 37 gives
            // 三十七.
            string str = (nNo / 10 > 1 ? chineseNo[nNo / 10] : "") + "十";
            // A zero units digit adds nothing: 20 gives 二十 and 10 gives 十.
            return nNo % 10 == 0 ? str : str + chineseNo[nNo % 10];
        }

        // 服务器时间（1970年起的秒数）转成本地时间
        public static DateTime CPlusTime2CSharp(uint dwTime)
        {
            // dwTime counts UTC seconds from the Unix epoch; the result is then converted to the
            // device's local zone.
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(dwTime).ToLocalTime();
        }

        // "x,y,z"
        public static Vector3 String2Vector3(string str)
        {
            // Needs at least three comma-separated parts, and extra parts are ignored. The
            // invariant culture keeps the dot as the decimal mark on every locale, so 1.5,0,-2
            // parses the same everywhere.
            string[] ss = str.Split(',');
            return new Vector3(float.Parse(ss[0], CultureInfo.InvariantCulture), float.Parse(ss[1], CultureInfo.InvariantCulture), float.Parse(ss[2], CultureInfo.InvariantCulture));
        }

        // 属性值按数据类型从消息里读出，转成字符串
        public static string GetDataByATTRIBUTE_DATA_TYPE(UMessage msg, BaseDef.ATTRIBUTE_DATA_TYPE eType)
        {
            // Each call reads one value from msg, so calls must follow the message layout in
            // order. Any type other than the three listed is read with ReadSingle.
            switch (eType)
            {
                case BaseDef.ATTRIBUTE_DATA_TYPE.ATTR_DATA_BOOL: return msg.ReadByte().ToString();
                case BaseDef.ATTRIBUTE_DATA_TYPE.ATTR_DATA_WORD: return msg.ReaduShort().ToString();
                case BaseDef.ATTRIBUTE_DATA_TYPE.ATTR_DATA_DWORD: return msg.ReadUInt().ToString();
                default: return msg.ReadSingle().ToString();
            }
        }
        #endregion

        #region 部队
        /// <summary>
        /// An extension method. tr needs children Head, Name, Level and Type that carry these
        /// components, or the chained call throws. The Type sprite is named after the numeric troop
        /// type.
        /// </summary>
        public static void FillTroopUIData(this Transform tr, Troop troop)
        {
            tr.Find("Head").GetComponent<UISprite>().spriteName = troop.armyData.strICon;
            tr.Find("Name").GetComponent<UILabel>().text = troop.armyData.strName;
            tr.Find("Level").GetComponent<UILabel>().text = troop.tagTPty.wLevel.ToString();
            tr.Find("Type").GetComponent<UISprite>().spriteName = troop.tagTPty.wType.ToString();
        }

        // 有装备加成的属性用绿色
        public static void UpdateTroopAttrColor(this Transform tr, Dictionary<Guid, tagGoods> mapEquipt)
        {
            // Gathers the fight attribute of every extra attribute on every equipped item; only
            // Contains is used later, so duplicates don't matter. Example: one item with an attack
            // bonus turns Atk green and leaves Def and Hp white.
            List<BaseDef.TROOP_FIGHTATTR_TYPE> listAttr = new List<BaseDef.TROOP_FIGHTATTR_TYPE>();
            foreach (tagGoods goods in mapEquipt.Values)
            {
                foreach (Goods.tagGoodsAttriTExtro attr in goods.goods.mapExtroAttr.Values)
                {
                    listAttr.Add(Singleton<ArmyDataReader>.GetInstance().GetFightTypeByGoodsAttr((BaseDef.GOODS_ADDON_PROPERTIES)attr.lIndex));
                }
            }
            SetAttrColor(tr, "Atk", listAttr.Contains(BaseDef.TROOP_FIGHTATTR_TYPE.FAT_ATK));
            SetAttrColor(tr, "Def", listAttr.Contains(BaseDef.TROOP_FIGHTATTR_TYPE.FAT_DEF));
            SetAttrColor(tr, "Hp", listAttr.Contains(BaseDef.TROOP_FIGHTATTR_TYPE.FAT_MAXHP));
        }

        private static void SetAttrColor(Transform tr, string strName, bool bAdd)
        {
            // Resets to white when there is no bonus, so a reused label is recoloured on every
            // update.
            tr.Find(strName).GetComponent<UILabel>().color = bAdd ? Green01 : Color.white;
        }

        // 战斗力显示在obj的Label上
        public static void ForceLevel2Obj(uint nForce, Transform obj)
        {
            obj.Find("Label").GetComponent<UILabel>().text = nForce.ToString();
        }

        /// <summary>
        /// 兵种相克：步兵克骑兵，骑兵克炮兵，炮兵克步兵；0 攻方克制，1 被克制，99 无
        /// </summary>
        public static byte GetAtkType(ushort wAtkType, ushort wDefType)
        {
            // Equal types, 0, or any value above 3 give 99, meaning no counter relation.
            if (wAtkType == wDefType || wAtkType > 3 || wDefType > 3 || wAtkType == 0 || wDefType == 0)
            {
                return 99;
            }
            // Returns 0 when the defender is exactly the type the attacker restrains; any other
            // valid distinct pair gives 1.
            return (byte)(wDefType == Restrain(wAtkType) ? 0 : 1);
        }

        private static ushort Restrain(ushort wType)
        {
            // INFANTRY maps to TANK and TANK to MACHINERY. Every other value, MACHINERY included,
            // maps to INFANTRY.
            switch ((BaseDef.TROOP_TYPE)wType)
            {
                case BaseDef.TROOP_TYPE.TYPE_INFANTRY: return (ushort)BaseDef.TROOP_TYPE.TYPE_TANK;
                case BaseDef.TROOP_TYPE.TYPE_TANK: return (ushort)BaseDef.TROOP_TYPE.TYPE_MACHINERY;
                default: return (ushort)BaseDef.TROOP_TYPE.TYPE_INFANTRY;
            }
        }

        // 单位的反应灵敏度：骑兵快，炮兵慢，再加一点随机
        public static float GenerateSensitivity(BaseDef.TROOP_TYPE eType)
        {
            // TANK has base 3, MACHINERY 1 and all others 2. The random factor spreads this by 20
            // percent, so TANK yields 2.4 to 3.6.
            float fBase = eType == BaseDef.TROOP_TYPE.TYPE_TANK ? 3.0f : (eType == BaseDef.TROOP_TYPE.TYPE_MACHINERY ? 1.0f : 2.0f);
            return fBase * UnityEngine.Random.Range(0.8f, 1.2f);
        }

        // 目标部队不在或已阵亡时不再加buff
        public static bool DisableBuff(byte id)
        {
            Troop troop = Battlefield.GetInstance().GetTroopByID(id);
            // True means the buff should be skipped: no troop has this id, or the troop is dead.
            return troop == null || troop.IsDied();
        }

        // 掉落物品的模型
        public static string GoodsID2ModelName(uint nGoodsID)
        {
            return "Model/Goods/" + nGoodsID;
        }
        #endregion

        #region 坐标
        // 场景里的位置换到UI上的位置
        public static Vector3 World2Screen(Vector3 pos)
        {
            // Goes to screen pixels through the main camera, then back to world space through the
            // UI camera. Both z values are zeroed, so the result lies on the UI plane.
            Vector3 screen = Camera.main.WorldToScreenPoint(pos);
            screen.z = 0;
            Vector3 ui = Game.GetInstance().GetUICamera().ScreenToWorldPoint(screen);
            ui.z = 0;
            return ui;
        }

        // 贴到地面上（下面没有地形时地面为y=0）
        public static Vector3 ClampToTerrain(Vector3 pos)
        {
            RaycastHit hit;
            // The ray starts 100 units above pos and runs 200 units down. It hits only the Terrain
            // layer, so only terrain within 100 units of pos is found.
            if (Physics.Raycast(new Ray(pos + Vector3.up * 100, -Vector3.up), out hit, 200, 1 << LayerMask.NameToLayer("Terrain")))
            {
                pos.y = hit.point.y;
            }
            else
            {
                pos.y = 0;
            }
            return pos;
        }
        #endregion

        #region 统计
        // 钻石消费
        public static void PurchasDiamond(BaseDef.PurchaseWay eWay, double fPrice, int nCount = 1, string strName = "")
        {
            // The item name is eWay's enum name followed by strName.
            TDGAItem.OnPurchase(eWay + strName, nCount, fPrice);
        }

        // 游戏里获得钻石
        public static void GetDiamondInGame(BaseDef.ResInOutWay eWay, int nCount)
        {
            TDGAVirtualCurrency.OnReward(nCount, eWay.ToString());
        }

        // 自定义事件
        public static void PrivteDefineStaticType(BaseDef.PriDefineType eType, Dictionary<string, object> table)
        {
            // The event id is the enum member's name, and table is passed through as the event's
            // parameters.
            TalkingDataGA.OnEvent(eType.ToString(), table);
        }
        #endregion
    }
}
