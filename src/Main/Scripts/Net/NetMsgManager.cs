/*
 * Part of NetManager that decodes server messages about shapes and troops and builds the matching
 * client requests. OnShapeMessage and OnTroopMessage each switch on the command id from the
 * message header. Each branch reads its payload fields in a fixed order that must match what the
 * server writes. It then updates state held by singletons such as Game's mainShape, RgnManager and
 * the data readers, and refreshes whichever UI pages are currently found by name. Fight power is
 * kept as running totals, so handlers remove a contribution before changing a troop and add it
 * back afterwards. The Send and Quest methods each build a UMessage with one command id, append
 * fields in order and pass it to the shared socket.
 */
using System;
using System.Collections.Generic;
using USocket.Messages;
using USocket.Net;
using UnityEngine;
using USocket.Cmd;

namespace CalriVex
{
    public partial class NetManager : MonoBehaviour
    {
        //处理形状消息
        public void OnShapeMessage(UMessage msg)
        {
            // The message type selects the branch. Any command not listed falls to default, and
            // its payload is left unread.
            Command cmd = (Command)msg.GetMsgType();
            switch (cmd)
            {
                case USocket.Cmd.Command.MSG_S2C_SHAPE_SETPOS:
                    {
                        // All three fields are read so the payload is consumed, but the branch
                        // only logs an error and changes no shape.
                        Guid guidShape = msg.ReadGuid();
                        float xPos = msg.ReadSingle();
                        float zPos = msg.ReadSingle();

                        Debug.LogError("MSG_S2C_SHAPE_SETPOS 还未处理...");
                        break;
                    }
                case USocket.Cmd.Command.MSG_S2C_SHAPE_MOVE:
                    {
                        Guid guidShape = msg.ReadGuid();
                        float xPos = msg.ReadSingle();
                        float zPos = msg.ReadSingle();

                        // Shapes are looked up by guid in the current region. A move for a shape
                        // that is unknown or has no scene object is read and then dropped.
                        Shape shape = RgnManager.GetInstance().FindShape(guidShape);
                        if(shape != null && shape.obj != null)
                        {
							// Y is fixed at 0, so positions from the server lie on the x/z ground
							// plane.
							shape.MoveTo(new Vector3(xPos,0,zPos));
							// The shape is handled as a Player. Its beyonetta follower is moved to
							// wherever the shape's transform is once MoveTo returns, not to the
							// raw target point.
							Player p =shape as Player;
							if(p.beyonetta.obj)
								p.beyonetta.MoveTo(shape.obj.transform.position);
                            
                        }
                        break;
                    }
                case USocket.Cmd.Command.MSG_S2C_SHAPE_CHANGE_ATTR://形象属性
                    {
                        // The first field picks which kind of shape the attribute block belongs
                        // to. Each branch then reads a guid and hands the message to an
                        // UpdateAttribute method, which reads the remaining fields itself.
                        BaseDef.SHAPE_TYPE type = (BaseDef.SHAPE_TYPE)msg.ReaduShort();
                        if (type == BaseDef.SHAPE_TYPE.TYPE_PLAYER)
                        {
                            Guid guidShape = msg.ReadGuid();
                            // The local player's own shape is checked first. Its update also
                            // refreshes CommanderPage, if open, and sets showAttrChange on it.
                            if (guidShape == Game.GetInstance().mainShape.ID)
                            {
                                Game.GetInstance().mainShape.UpdateAttribute(msg);
                                GameObject pagePPty = CloverUtils.GetUIObjByName("CommanderPage");
                                if (pagePPty)
                                {
                                    pagePPty.GetComponent<CommanderPage>().UpdateView();
                                    pagePPty.GetComponent<CommanderPage>().showAttrChange = true;
                                }
                            }
                            else
                            {
                                // Any other player shape found in the region reads the same
                                // attribute block through its own UpdateAttribute.
                                Shape shape = RgnManager.GetInstance().FindShape(guidShape);
                                if (shape != null && shape.obj != null)
                                {
                                    shape.UpdateAttribute(msg);
                                }
                            }
                        }
                        else if (type == BaseDef.SHAPE_TYPE.TYPE_SELF)
                        {
                            // For TYPE_SELF the guid names one of the main shape's troops. The
                            // troop reads its attributes from the message, and TroopShowPage is
                            // refreshed if open.
                            Guid guidArmy = msg.ReadGuid();
                            TroopSelf troop = Game.GetInstance().mainShape.GetTroop(guidArmy);
                            if (troop != null)
                            {
                                troop.UpdateAttribute(msg);

                            }
                            GameObject page = CloverUtils.GetUIObjByName("TroopShowPage");
                            if (page)
                            {
                                page.GetComponent<TroopShowPage>().RefreshTroop(troop);

                            }
                        }
                        else if (type == BaseDef.SHAPE_TYPE.TYPE_ENEMY)
                        {

                        }
                        break;
                    }
                case USocket.Cmd.Command.MSG_S2C_SHAPE_CHANGE_RESOURCE://资源属性
                    {
                        // The payload is a resource ID followed by its new absolute amount, not a
                        // delta.
                        uint nID = msg.ReadUInt();
                        uint nNew = msg.ReadUInt();

                        // UpdateRes stores the new amount and returns the previous one. The
                        // increase below is measured against that returned value.
                        uint nOld = Game.GetInstance().mainShape.UpdateRes(nID, nNew);

                        //奖励弹出提示
                        if (nNew> nOld)
                        {
                            // Only increases produce a popup. For example, old 100 and new 120
                            // give cIncrease 20, while a drop to 80 skips straight to
                            // UpdateResPage.
                            int cIncrease = (int)(nNew - nOld);

                            tagGoods tGoods = new tagGoods();

                            // A clone of the goods template for this resource ID supplies the
                            // name, icon and quality used in the tips and chat text.
                            Goods goods = Singleton<GoodsReader>.GetInstance().FindGoods(nID).Clone();

                            tGoods.goods = goods;




                            // When H_Page is open, a plain tip with the uncolored name is shown.
                            // Otherwise the name gets a quality color, the tip respects
                            // isHideTips, and a chat line is always added.
                            GameObject page = CloverUtils.GetUIObjByName("H_Page");
                            if (page)
                            {
                                string strTips = StringUtil.GetInstance().GetString(11, 2U);

                                strTips = string.Format (strTips, goods.strName);

                                // The tip carries the item image and the increase as its count,
                                // with the same trailing flag and 0.8f value as the other resource
                                // tips here.
                                Game.GetInstance().ShowTips(strTips, goods.strImage, (int)cIncrease, true, 0.8f);
                            }
                            else
                            {
                                //物品颜色的设置
                                int nQuality = (int)tGoods.goods.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_QUALITY).lValue1;

                                // Quality comes from the GAP_QUALITY extra attribute and is mapped
                                // to a color string that is prefixed to the item name.
                                string strColor = Singleton<GoodsReader>.GetInstance().GetGoodsNameColor(nQuality);
								// isHideTips suppresses only the floating tip; the chat line below
								// is still written.
								if (!isHideTips)
								{
									string strTips = StringUtil.GetInstance().GetString (11, 11U);

									strTips = string.Format (strTips, strColor + tGoods.goods.strName);

									Game.GetInstance ().ShowTips (strTips, goods.strImage, (int)cIncrease, true, 0.8f);
								}

                                string strChat = StringUtil.GetInstance().GetString(14, 701U);
                                // The chat text is string 14/701, then the colored name, then " X"
                                // and the count. An increase of 20 ends with " X20".
                                strChat += strColor + tGoods.goods.strName + " X" + cIncrease;
                                Game.GetInstance().AddChatText(3, null, strChat);
                            }

                            // For this one resource ID on the PT_RK platform, the message carries
                            // one more uint giving the way the resource came in. It is read here
                            // and passed on with the increase. On other platforms or resources
                            // that field is never read.
                            if (nID == 50003 && Platform.GetInstance().pType == PlatformType.PT_RK)
                            {
                                BaseDef.ResInOutWay resInOutType = (BaseDef.ResInOutWay)(int)msg.ReadUInt(); //客户端处理充值返利活动
                                CloverUtils.GetDiamondInGame(resInOutType,cIncrease);
                            }
                            
                           
                        }

                        // This runs for every resource change, including decreases and unchanged
                        // amounts, so the money, diamond and token displays follow the stored
                        // value.
                        UpdateResPage(nID); //资源更新UI

                        break;
                    }
                case USocket.Cmd.Command.MSG_S2C_SHAPE_SERVER_TIME:
                    {
                        // Server time is always the first field and is applied through
                        // SetDtToServer before anything else.
                        uint dtServerNow = msg.ReadUInt();

                        Game.GetInstance().SetDtToServer(dtServerNow);

                        // Only on PT_RK does the payload also include a server id, which is stored
                        // as a decimal string in PayServerId. Other platforms read nothing
                        // further.
                        if(PlatformType.PT_RK == Platform.GetInstance().pType)
                        {
                            uint serverId = msg.ReadUInt();
                            Platform.GetInstance().PayServerId = serverId.ToString();
                            DebugUtil.GetInstance().Log("当前服务器id:" + Platform.GetInstance().PayServerId);
                        }

                        break;
                    }
                case USocket.Cmd.Command.MSG_S2C_SHAPE_CHANGE_SINEW:
                    {
                        ushort val = msg.ReaduShort();
                        // The tip is built from string 11/11 filled with string 11/14, followed by
                        // "X" and the value; a value of 5 ends with "X5". No stored state changes.
                        string strDesc = StringUtil.GetInstance().GetString(11, 11U);

                        strDesc = string.Format(strDesc, StringUtil.GetInstance().GetString(11, 14U));

                        strDesc = strDesc + "X" + val;

                        Game.GetInstance().ShowTips(strDesc);
                        break;
                    }
                case USocket.Cmd.Command.MSG_S2C_SHAPE_CHANGE_VIP:
                    {
                        Guid guidShape = msg.ReadGuid();
                        ushort nVip = msg.ReaduShort();

                        Shape shape = RgnManager.GetInstance().FindShape(guidShape);
                        // The VIP level from the message is stored on tagPPty before SetVipShow
                        // redraws the shape's VIP display.
                        if (shape != null && shape.obj != null)
                        {
                            shape.tagPPty.wVIP = nVip;
                            shape.SetVipShow();
                        }

                        break;
                    }
                case USocket.Cmd.Command.MSG_S2C_SHAPE_SHOW_VIP:
                    {
                        Guid guidShape = msg.ReadGuid();
                        // This message carries no setting. The shape's bShowVip flag is flipped
                        // locally, so two such messages restore the original display.
                        Shape shape = RgnManager.GetInstance().FindShape(guidShape);
                        if (shape != null && shape.obj != null)
                        {
                            shape.bShowVip = !shape.bShowVip;
                            shape.SetVipShow();
                        }
                        break;
                    }
                case USocket.Cmd.Command.MSG_S2C_SHAPE_CHANGE_MILITARYRANK:
                    {
                        Guid guidShape = msg.ReadGuid();
                        ushort wMilitaryRank = msg.ReaduShort();

                        // The new rank is stored on tagPPty. The shape, handled as a Player, then
                        // swaps its model using that rank and its stored sex.
                        Shape shape = RgnManager.GetInstance().FindShape(guidShape);
                        if (shape != null && shape.obj != null)
                        {
                            shape.tagPPty.wMilitaryRank = wMilitaryRank;


                            Player player = shape as Player;
                            player.ChangeModel(wMilitaryRank ,player.tagPPty.btSex);

                        }
                    }
                    break;
                case USocket.Cmd.Command.MSG_S2C_SHAPE_NEWDAY:
                    {
                        // Fields arrive as training count, activity, then union rob count.
                        // AddLottery takes activity first, so its argument order differs from the
                        // read order.
                        ushort traninNum = msg.ReaduShort(); //当日的可训练次数
                        ushort activeCount = msg.ReaduShort();//活跃度
                        Game.GetInstance().mainShape.AddLottery(activeCount, traninNum);                        
                        // The third ushort goes straight into UnionDataReader's robTime.
                        Singleton<UnionDataReader>.GetInstance().robTime = msg.ReaduShort(); //联盟当日的押镖次数
                        
                        // OnNextDay runs only after all per-day values above have been stored.
                        Game.GetInstance().OnNextDay();
                    }
                    break;
                case USocket.Cmd.Command.MSG_S2C_SHAPE_CHANGE_RGN://属性
                    {
                        break;
                    }
                default:
                    break;
            }
        }

        // 移动形状(主角)
        public void SendMoveTo(float x, float z)
        {
            // Only x and z are sent, as two floats in that order. Unlike the incoming move
            // message, no guid is included.
            UMessage msg = new UMessage((uint)(USocket.Cmd.Command.MSG_C2S_SHAPE_MOVE));
            msg.Add(x);
            msg.Add(z);
            socket.Send(msg);
        }

        public void SendActiveMilitary()
        {
            // The request carries only the command id.
            UMessage msg = new UMessage((uint)(USocket.Cmd.Command.MSG_C2S_SHAPE_CHANGEMILITARYRANK));
                socket.Send(msg);
        }

        public void ChangeVipShowState()
        {
            // Like SendActiveMilitary, this sends only the command id. The display flag changes
            // when MSG_S2C_SHAPE_SHOW_VIP is handled.
            UMessage msg = new UMessage((uint)(USocket.Cmd.Command.MSG_C2S_SHAPE_SHOWVIP));
            socket.Send(msg);
        }

        //更新资源面板
        private void UpdateResPage(uint nID)
        {
            // Called after every resource change. IDs other than RES_GOLD, RES_YUANBAO and
            // RES_TOKEN cause no refresh.
            BaseDef.eRESID nType = (BaseDef.eRESID)((int)nID);
            if (nType == BaseDef.eRESID.RES_GOLD)
            {
                // mainUI may be absent, so the money and diamond displays are refreshed only when
                // it exists.
                if(Game.GetInstance().mainUI)
                Game.GetInstance().mainUI.UpdateMoney();
            }
            else if (nType == BaseDef.eRESID.RES_YUANBAO)
            {
                if (Game.GetInstance().mainUI)
                    Game.GetInstance().mainUI.UpdateDiamond();
            }
            else if (nType == BaseDef.eRESID.RES_TOKEN)
            {
                // Token changes refresh NewHirePage through DelyUpdate when that page is open.
                GameObject newHirePage = CloverUtils.GetUIObjByName("NewHirePage");
                if (newHirePage)
                {
                    newHirePage.GetComponent<NewHirePage>().DelyUpdate();
                }
            }

        }

        //处理部队消息
        public void OnTroopMessage(UMessage msg)
        {
            // Most troop commands start with a troop guid, which is looked up among the main
            // shape's troops before anything is changed.
            Command cmd = (Command)msg.GetMsgType();
            switch (cmd)
            {
                case USocket.Cmd.Command.MSG_S2C_ARMY_FIGHT_STATE:
                    {
                        Guid troopID = msg.ReadGuid();
                        // Any byte other than 1 counts as leaving combat.
                        bool bFight = msg.ReadByte() == 1 ? true : false;

                        // The total is captured before any recalculation so the change can be
                        // shown afterwards.
                        uint oldTotalFight = Game.GetInstance().mainShape.GetTotalFight();

                        TroopSelf troop = Game.GetInstance().mainShape.GetTroop(troopID);
                        if (troop != null)
                        {
                            //重新计算加成
                            Singleton<ArmyDataReader>.GetInstance().CalcAllCombSkill4FightPro(false); //重新计算战斗力
                            // Combination-skill power is removed under the old fight flags and
                            // added back under the new ones. Changing the flag outside this pair
                            // would leave the running totals counting the wrong set of troops.
                            troop.SetFight(bFight);
                            Singleton<ArmyDataReader>.GetInstance().CalcAllCombSkill4FightPro(true);

                            //伙伴列表
                            List<TroopSelf> listTroopPartner = Game.GetInstance().mainShape.GetFilterTroopList(BaseDef.TROOP_BASEFILTER.FILTER_PARTNER, 
                                BaseDef.TROOP_TYPE.TYPE_ALL, 0); //过滤出出战部队
                            // Each troop from the partner filter has its total rebuilt after the
                            // combination skills change.
                            for (int i = 0; i < listTroopPartner.Count; i++)
                            {
                                listTroopPartner[i].CalcTotalFightPro(true, null);
                            }

                            if (bFight == false)
                            {
                                // A troop that leaves combat also has its own total rebuilt, since
                                // it may not be in the filtered list above.
                                troop.CalcTotalFightPro(true, null);
                            }

                            uint total = Game.GetInstance().mainShape.GetTotalFight(); //计算完成

                            // The uint difference is cast to int, so in C#'s default unchecked
                            // context a fall from 1000 to 900 wraps and comes back as -100. A rise
                            // gives a positive offset, and no change shows nothing.
                            int offset = (int)(total - oldTotalFight);

                            //战力提升
                            if (offset != 0)
                            {
                                // If FightEffectPage is not under the UI camera, it is created
                                // first. UpdateOffset is a static call in both cases.
                                if (CloverUtils.GetUIObjUnderCameraByName("FightEffectPage"))
                                {
                                    FightEffectPage.UpdateOffset(offset);
                                }
                                else
                                {
                                    UIFactory.Creator<FightEffectPage>("UI/", "FightEffectPage", true, true, false);
                                    FightEffectPage.UpdateOffset(offset);
                                }
                            }

                            // The formation slot byte comes after the fight flag and is read only
                            // when the troop was found.
                            troop.embattleID = msg.ReadByte(); //部队站位


                            // On entering combat, each buff of the activated formation is added to
                            // this troop's power. On leaving, UpdateArmyformState(false) clears
                            // the formation bonus instead.
                            if (bFight)	//出战
                            {
                                //激活战阵加成到出战部队
                                ArmyFormUp activedArmyform = Game.GetInstance().mainShape.GetActivatedArmyformup();
                                if (activedArmyform != null)
                                {
                                    for (int i = 0; i < activedArmyform.listBuff.Count; i++)
                                    {
                                        BuffData tagBuff = Singleton<BuffReader>.GetInstance().GetBuff(activedArmyform.listBuff[i]);
                                        if (tagBuff != null)
                                        {
                                            troop.CalcBuff4FightPro(true, tagBuff);
                                        }
                                    }
                                }

                                // These pages are looked up as children of the UI camera.
                                // CommanderPage receives the troop's icon, and PVPPage is told
                                // that the troop fights.
                                Transform pPageTransform = Game.GetInstance().GetUICamera().gameObject.transform.Find("CommanderPage");
                                if (null != pPageTransform)
                                {
                                    pPageTransform.gameObject.GetComponent<CommanderPage>().SetTroopData4UI(troopID, troop.armyData.strICon);
                                }
                                pPageTransform = Game.GetInstance().GetUICamera().gameObject.transform.Find("PVPPage");
                                if (null != pPageTransform)
                                {
                                    pPageTransform.gameObject.GetComponent<PVPPage>().Fight(troopID);
                                }

                                GameObject page = CloverUtils.GetUIObjByName("TroopShowPage");
                                if (page)
                                {
                                    TroopShowPage showPage = page.GetComponent<TroopShowPage>();
                                    // TroopShowPage is refreshed only if it is currently showing
                                    // this same troop.
                                    if (showPage.currentTroop.guid == troopID)
                                    {
                                        showPage.UpdateView(troop);
                                    }
                                }
                                //更新
                                if (Game.GetInstance().mainUI)
                                {
                                    Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.PLAYER_MARK);
                                }
                            }
                            else //取消
                            {
                                Singleton<ArmyDataReader>.GetInstance().UpdateArmyformState(false, troop); //清除战阵加成

                                // The leave path mirrors the join path: CommanderPage drops the
                                // troop, PVPPage gets UnFight, and the main UI notice is raised
                                // again.
                                Transform pPageTransform = Game.GetInstance().GetUICamera().gameObject.transform.Find("CommanderPage");
                                if (null != pPageTransform)
                                {
                                    pPageTransform.gameObject.GetComponent<CommanderPage>().ResetTroopData4UI(troopID);
                                }
                                pPageTransform = Game.GetInstance().GetUICamera().gameObject.transform.Find("PVPPage");
                                if (null != pPageTransform)
                                {
                                    pPageTransform.gameObject.GetComponent<PVPPage>().UnFight(troopID);
                                }

                                GameObject page = CloverUtils.GetUIObjByName("TroopShowPage");
                                if (page)
                                {
                                    TroopShowPage showPage = page.GetComponent<TroopShowPage>();
                                    if (showPage.currentTroop.guid == troopID)
                                    {
                                        showPage.UpdateView(troop);
                                    }
                                }

                                //更新
                                if (Game.GetInstance().mainUI)
                                {
                                    Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.PLAYER_MARK);
                                }
                            }
                        }

                        // TroopPackagePage receives notice 2 whether or not the troop was found.
                        GameObject wndPage = CloverUtils.GetUIObjUnderCameraByName("TroopPackagePage");
                        if (wndPage)
                        {
                            wndPage.GetComponent<TroopPackagePage>().ShowNotice(2);
                        }

                        break;
                    }

                case USocket.Cmd.Command.MSG_S2C_ARMY_EQUIP_UPDATE:
                    {
                        // The payload is an option byte, troop guid and goods guid, then a counted
                        // attribute list, the item level and its base ID.
                        byte byOption = msg.ReadByte();
                        Guid troopID = msg.ReadGuid();
                        Guid goodsID = msg.ReadGuid();

                        tagGoods tGoods = Game.GetInstance().mainShape.FindGoods(troopID, goodsID);
                        TroopSelf troop = Game.GetInstance().mainShape.GetTroop(troopID);

                        // Both the equipped item and its troop must exist. Otherwise the handler
                        // returns without reading the rest of the payload.
                        if (tGoods == null || troop == null) return;

                        // The count is a ushort. Each entry is an attribute index and two floats
                        // that overwrite the existing extra attribute at that index.
                        uint nCounter = msg.ReaduShort();
                        for (int i = 0; i < nCounter; i++)
                        {
                            ushort wIndex = msg.ReaduShort();
                            float lValue1 = msg.ReadSingle();
                            float lValue2 = msg.ReadSingle();
                            tGoods.goods.mapExtroAttr[wIndex].lValue1 = lValue1; //属性更新
                            tGoods.goods.mapExtroAttr[wIndex].lValue2 = lValue2;
                        }
                        tGoods.guid = goodsID;

                        ushort nLevel = msg.ReaduShort();
                        uint nBaseID = msg.ReadUInt();
                        // A fresh copy of the base item, set to the received level, is removed
                        // from the troop's equipment power. The updated item is then added and the
                        // troop total rebuilt.
                        Goods refGoods = Singleton<GoodsReader>.GetInstance().FindGoods(nBaseID).Clone();
                        if (refGoods != null)
                        {
                            refGoods.SetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_LEVEL, nLevel);
                            troop.CalcEquipFightPro(refGoods, false);
                        }
                        troop.CalcEquipFightPro(tGoods.goods, true);
                        troop.CalcTotalFightPro(true, null);

                        // When GoodsPackagePage is open, the break leaves the case right after its
                        // refresh, so TroopShowPage's DelyUpdate runs only while that page is
                        // closed.
                        GameObject page = CloverUtils.GetUIObjByName("GoodsPackagePage");
                        if (null != page)
                        {
                            page.GetComponent<GoodsPackagePage>().UpdateTroopGoodsList();
                            page.GetComponent<GoodsPackagePage>().UpdateGoodListView(goodsID);
                            AudioContorller.GetInstance().Play("Audio/Effect/GoodsStrengthen");
                            break;
                        }
                        else
                        {
                            page = CloverUtils.GetUIObjByName("GoodsSelectPage");
                            if (null != page)
                            {
                                page.GetComponent<GoodsSelectPage>().strengthen.UpdatePage(tGoods, true, troopID, true);
                                AudioContorller.GetInstance().Play("Audio/Effect/GoodsStrengthen");
                            }
                        }
                        page = CloverUtils.GetUIObjByName("TroopShowPage");
                        if (null != page)
                        {
                            page.GetComponent<TroopShowPage>().DelyUpdate();
                        }
                       
                        break;
                    }
                case USocket.Cmd.Command.MSG_S2C_ARMY_EQUIP_OPERATOR:
                    {
                        // The option byte picks the operation. Each branch returns early if the
                        // item it needs cannot be found.
                        byte byOption = msg.ReadByte();
                        Guid troopID = msg.ReadGuid();
                        Guid goodsID = msg.ReadGuid();

                        TroopSelf troop = Game.GetInstance().mainShape.GetTroop(troopID);
                        if (troop == null) return;

                        // Mount takes the item from the main shape's goods, plays the equip
                        // effect, mounts it on the troop and deletes it from those goods by guid.
                        if (byOption == (byte)BaseDef.ARMY_EQUIP_OPERATOR.AEO_MOUNT)
                        {
                            tagGoods goods = Game.GetInstance().mainShape.FindGoods(goodsID);
                            if (goods == null) return;

                            GameObject page = CloverUtils.GetUIObjByName("TroopShowPage");
                            if (page)
                            {
                                TroopShowPage showPage = page.GetComponent<TroopShowPage>();
                                showPage.PlayZiZhuangEffect(goodsID, true);
                            }
                            troop.MountEquip(goods);
                            Game.GetInstance().mainShape.DelGoods(goods.guid);
                        }
                        else if (byOption == (byte)BaseDef.ARMY_EQUIP_OPERATOR.AEO_UNMOUNT)
                        {
                            // UnMountEquip returns the removed item, or null, which ends handling
                            // before any effect plays.
                            tagGoods goods = troop.UnMountEquip(goodsID);
                            if (goods == null) return;

                            GameObject page = CloverUtils.GetUIObjByName("TroopShowPage");
                            if (page)
                            {
                                TroopShowPage showPage = page.GetComponent<TroopShowPage>();
                                showPage.PlayZiZhuangEffect(goodsID, false);
                            }

                        }
                        else if (byOption == (byte)BaseDef.ARMY_EQUIP_OPERATOR.AEO_RELACE)
                        {
                            // Replace carries a second guid. goodsID is the item in the GDT_NORMAL
                            // bag and replaceID the one on the troop, which is unmounted before
                            // the bag item is mounted.
                            Guid replaceID = msg.ReadGuid();

                            tagGoods bagGoods = Game.GetInstance().mainShape.FindGoods(goodsID, (byte)BaseDef.GDT_TYPE.GDT_NORMAL);
                            tagGoods bdyGoods = troop.FindGoods(replaceID);
                            if (bagGoods == null || bdyGoods == null) return;

							GameObject page = CloverUtils.GetUIObjByName("TroopShowPage");
							if (page)
							{
								TroopShowPage showPage = page.GetComponent<TroopShowPage>();
								showPage.PlayZiZhuangEffect(goodsID, true);
							}

                            troop.UnMountEquip(replaceID);		//卸载装备
							troop.MountEquip(bagGoods);			//装载装备
        
						
                        }
                        else if (byOption == (byte)BaseDef.ARMY_EQUIP_OPERATOR.AEO_REMOVE)
                        {
                            tagGoods goods = troop.FindGoods(goodsID);
                            if (goods == null) return;
                            // Remove only deletes the entry from the troop's equipment map;
                            // nothing is added back to the bag here.
                            troop.m_mapEquipt.Remove(goodsID);			//移除装备

                        }
                        else if (byOption == (byte)BaseDef.ARMY_EQUIP_OPERATOR.AEO_ADD ||
                            byOption == (byte)BaseDef.ARMY_EQUIP_OPERATOR.AEO_UNSTOCK)
                        {
                            // Add and unstock build the item from the message: base ID, count,
                            // then a counted list of extra attributes, each marked visible. The
                            // item is stored in the troop's map under its guid.
                            tagGoods good = new tagGoods();
                            good.guid = goodsID;
                            uint nBaseID = msg.ReadUInt();
                            good.nNum = msg.ReaduShort();
                            Goods refGoods = Singleton<GoodsReader>.GetInstance().FindGoods(nBaseID).Clone();
                            good.goods = refGoods;

                            ushort nCounter = msg.ReaduShort();
                            for (ushort i = 0; i < nCounter; i++)
                            {
                                Goods.tagGoodsAttriTExtro exAttri = new Goods.tagGoodsAttriTExtro();
                                exAttri.lIndex = msg.ReaduShort();
                                exAttri.lValue1 = msg.ReadSingle();
                                exAttri.lValue2 = msg.ReadSingle();
                                exAttri.bShow = true;

                                good.goods.AddExtroAttr(exAttri.lIndex, exAttri);
                            }

                            troop.m_mapEquipt.Add(good.guid, good);
                        }
                        break;
                    }
                case USocket.Cmd.Command.MSG_S2C_ARMY_DELETE:
                    {
                        Guid troopID = msg.ReadGuid();
                        // Only the troop guid arrives; DelTroop on the main shape does the
                        // removal.
                        Game.GetInstance().mainShape.DelTroop(troopID);
                        break;
                    }
                case USocket.Cmd.Command.MSG_S2C_ARMY_UPDATE_ALL:
                    {
                        Guid troopID = msg.ReadGuid();
                        TroopSelf troop = Game.GetInstance().mainShape.GetTroop(troopID);
                        // The troop's own decoder reads the rest of the payload in place.
                        troop.DecodeFormData4PJUp(msg);

                        GameObject page = CloverUtils.GetUIObjByName("PJUpPage");
                        if (page)
                        {
                            page.GetComponent<PJUpPage>().UpgradeSucess(troop);
                            page.GetComponent<PJUpPage>().UpdateLeftPage(troop);

                            AudioContorller.GetInstance().Play("Audio/Effect/TroopUp"); //播放突破语音


                            // While PJUpPage is open, this also calls QuestTroopPJUp through
                            // getInstance() for the same troop guid.
                            getInstance().QuestTroopPJUp(troop.guid);

                        }

                        GameObject pageInherit = CloverUtils.GetUIObjByName("TroopInheritPage");
                        if (pageInherit)
                        {
                            pageInherit.GetComponent<TroopInheritPage>().InheritSucess();
                            pageInherit.GetComponent<TroopInheritPage>().DelyUpdatePage(troop);
                        }

                        break;
                    }
                case USocket.Cmd.Command.MSG_S2C_ARMY_QUEST_PJUP:
                    {
                        GameObject page = CloverUtils.GetUIObjByName("PJUpPage");
                        if (page)
                        {
                            // PJUpPage decodes the payload itself, so the data is read only while
                            // that page is open.
                            page.GetComponent<PJUpPage>().DelyUpdateRightPage(msg);
                        }
                        break;
                    }
                case USocket.Cmd.Command.MSG_S2C_ARMY_QUEST_DECOMPOSE:
                    {
                        GameObject page = CloverUtils.GetUIObjByName("TroopDisintegratePage");
                        if (page)
                        {
                            // TroopDisintegratePage likewise reads the goods data from the message
                            // itself, and only when it is open.
                            page.GetComponent<TroopDisintegratePage>().DecodeGoodsData(msg);
                        }
                        break;
                    }
                case USocket.Cmd.Command.MSG_S2C_ARMY_QUEST_INHERIT:
                    {
                        // Six fields are read in order. The two guids are consumed, but only the
                        // base IDs, the float and the state reach TroopInheritPage.
                        uint troopBaseID = msg.ReadUInt();
                        uint benfitBaseID = msg.ReadUInt();
                        float lLen = msg.ReadSingle();
                        ushort wState = msg.ReaduShort();
                        Guid troopID = msg.ReadGuid();
                        Guid benefitID = msg.ReadGuid();

                        GameObject page = CloverUtils.GetUIObjByName("TroopInheritPage");
                        if (page)
                        {
                            page.GetComponent<TroopInheritPage>().UpdateOther(troopBaseID, benfitBaseID, lLen, wState);
                        }
                        break;
                    }
                case USocket.Cmd.Command.MSG_S2C_ARMY_DECOMPOSE_RESULT:
                    {
                        Guid troopID = msg.ReadGuid();

                        // ResetTroopPJ on the main shape applies the result. TroopPackagePage, if
                        // open, redraws its list and plays the troop-up sound.
                        Game.GetInstance().mainShape.ResetTroopPJ(troopID);
                        GameObject page = CloverUtils.GetUIObjByName("TroopPackagePage");
                        if (page)
                        {
                            page.GetComponent<TroopPackagePage>().UpdateTroopList();
                            AudioContorller.GetInstance().Play("Audio/Effect/TroopUp");
                        }
                        break;
                    }
                case USocket.Cmd.Command.MSG_S2C_ARMY_ADD:
                    {
                        // The troop starts with an empty guid and is filled from the message. It
                        // then gets tech power and atlas buffs before its total is computed, so
                        // the total is complete when AddTroop stores it.
                        TroopSelf troop = new TroopSelf(Guid.Empty);
                        troop.DecodeFormData(msg);
                        Singleton<TroopDataReader>.GetInstance().CalcTecFight4Troop(true, troop); //计算科技战力
                        Singleton<GameAtlasManeger>.GetInstance().AddAllBuffForTroop(troop);

                        troop.CalcTotalFightPro(true, null);

                        Game.GetInstance().mainShape.AddTroop(troop);

                        GameObject page = CloverUtils.GetUIObjByName("HirePage");
                        if (page)
                        {
                            page.GetComponent<HirePage>().HireSucessShow();
                        }
                        page = CloverUtils.GetUIObjByName("GoodsPackagePage");
                        if (page)
                        {
                            page.GetComponent<GoodsPackagePage>().ShowTroopGot(troop);
                        }

                        string strChat = StringUtil.GetInstance().GetString(14, 701U);

                        // The chat line is string 14/701, then the troop name, then string 14/702,
                        // sent on channel 3.
                        strChat += troop.armyData.strName + StringUtil.GetInstance().GetString(14, 702U);

                        Game.GetInstance().AddChatText(3, null, strChat);


                        if (Game.GetInstance().mainUI)
                        {
                            Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.PLAYER_MARK);
                        }

						// With isHideTips set, the result is added to NewHirePage only if it is
						// active. Otherwise a tip naming the troop is shown.
						if(isHideTips)
						{
							page = CloverUtils.GetUIObjByName("NewHirePage");
							if (page && page.activeSelf)
							{
								page.GetComponent<NewHirePage>().AddResult(troop.armyData.wArmyID,1,true);
							}
						}
						else
						{
							string strTips = string.Format(StringUtil.GetInstance().GetString(11,70U), troop.armyData.strName);
							Game.GetInstance().ShowTips(strTips,null,0,true,0.8f);
						}
						
                    }
                    break;
                case USocket.Cmd.Command.MSG_S2C_ARMY_PARTNER:
                    {
                        Guid troopID = msg.ReadGuid();
                        // The guid is followed by a partner flag byte (1 means partner) and a
                        // ushort slot position.
                        bool bPartner = msg.ReadByte() == 1 ? true : false;
                        ushort wPartnerPos = msg.ReaduShort();
                        TroopSelf troop = Game.GetInstance().mainShape.GetTroop(troopID);
                        if (troop == null) return;

                        //先去除战力，然后重新计算战力
                        Singleton<ArmyDataReader>.GetInstance().CalcAllCombSkill4FightPro(false); //重新计算战斗力
                        // Both fields change between removing and re-adding combination-skill
                        // power, the same pattern as the fight-state handler.
                        troop.bPartner = bPartner;
                        troop.wPartnerPos = wPartnerPos;
                        Singleton<ArmyDataReader>.GetInstance().CalcAllCombSkill4FightPro(true);
                        //伙伴列表
                        List<TroopSelf> listTroopPartner = Game.GetInstance().mainShape.GetFilterTroopList(BaseDef.TROOP_BASEFILTER.FILTER_PARTNER, 
                            BaseDef.TROOP_TYPE.TYPE_ALL, 0); //过滤出出战部队
                        for (int i = 0; i < listTroopPartner.Count; i++)
                        {
                            listTroopPartner[i].CalcTotalFightPro(true, null);
                        }

                        // PartnerPage gets the new flag and slot. TroopPackagePage rebuilds its
                        // list and state and shows notice 1.
                        GameObject pPage = CloverUtils.GetUIObjUnderCameraByName("PartnerPage");
                        if (pPage != null)
                        {
                            pPage.GetComponent<PartnerPage>().UpdateTroop(troopID, bPartner, wPartnerPos);
                        }

                        GameObject gameObj = CloverUtils.GetUIObjUnderCameraByName("TroopPackagePage");
                        if (gameObj != null)
                        {
                            TroopPackagePage page = gameObj.GetComponent<TroopPackagePage>();
                            page.UpdateTroopList();
                            page.UpdateTroopListState();
                            page.ShowNotice(1);
                        }
                        break;
                    }
                case USocket.Cmd.Command.MSG_S2C_ARMY_FORM_ACTIVATE:
                    {
                        ushort wFormID = msg.ReaduShort();

                        // Power for the newly activated formation is applied before
                        // wActivatedArmyformID is stored on the main shape.
                        Singleton<ArmyDataReader>.GetInstance().CalcFightPro4ActivateArmyform(wFormID);

                        Game.GetInstance().mainShape.wActivatedArmyformID = wFormID;

                        GameObject formatPage = CloverUtils.GetUIObjUnderCameraByName("FormatPage");
                        if (formatPage)
                        {
                            formatPage.GetComponent<FormatPage>().UpdateRight(wFormID);
                        }

                        GameObject gameObj = CloverUtils.GetUIObjUnderCameraByName("TroopPackagePage");
                        if (gameObj != null)
                        {
                            gameObj.GetComponent<TroopPackagePage>().ShowNotice(2);
                        }
                        break;
                    }
                case USocket.Cmd.Command.MSG_S2C_ARMY_FORM_LEVEL_UP:
                    {
                        ushort wFormID = msg.ReaduShort();
                        //首先减去当前等级战力加成，然后计算加成
                        ushort level = Game.GetInstance().mainShape.GetArmyformLevel(wFormID);
                        // Level-up moves the formation's power from the stored level to the next
                        // one, for example from 3 to 4, and then stores 4.
                        Singleton<ArmyDataReader>.GetInstance().CalcFightPro4ArmyformBaseLevel(wFormID, level, (ushort)(level + 1));
                        Game.GetInstance().mainShape.SetArmyfromLevel(wFormID, (ushort)(level + 1));

                        GameObject formatPage = CloverUtils.GetUIObjUnderCameraByName("FormatPage");
                        if (formatPage)
                        {
                            formatPage.GetComponent<FormatPage>().UpdateRight(wFormID);
                        }

                        break;
                    }
                case USocket.Cmd.Command.MSG_S2C_ARMY_FORM_RESET:
                    {
                        ushort wFormID = msg.ReaduShort();

                        //首先减去当前等级战力加成，然后计算加成，1级不计算
                        ushort level = Game.GetInstance().mainShape.GetArmyformLevel(wFormID);
                        // Reset moves the power from the current level down to level 1, for
                        // example from 5 to 1, and then stores 1.
                        Singleton<ArmyDataReader>.GetInstance().CalcFightPro4ArmyformBaseLevel(wFormID, level, 1);
                        Game.GetInstance().mainShape.SetArmyfromLevel(wFormID, 1);

                        GameObject formatPage = CloverUtils.GetUIObjUnderCameraByName("FormatPage");
                        if (formatPage)
                        {
                            formatPage.GetComponent<FormatPage>().UpdateRight(wFormID);
                        }
                        break;
                    }
                    
                default:
                    break;
            }
        }

        //出战发送
        public void SendTroopFightMsg(Guid guid, bool bFight, Guid replaceID = default(Guid))
        {
            // The payload is the troop guid, a byte of 1 or 0, and replaceID, which stays
            // default(Guid) when no replacement is passed.
            UMessage msg = new UMessage((uint)(USocket.Cmd.Command.MSG_C2S_ARMY_FIGHT_STATE));
            msg.Add(guid);
            byte fight = bFight ? (byte)1 : (byte)0;
            msg.Add(fight);
            msg.Add(replaceID);
            socket.Send(msg);
        }

        //装备请求全强化
        public void SendTroopEquiptUpdateAllMsg(Guid troopID, Guid goodsID)
        {
            // Uses the same troop-then-goods layout as SendTroopEquiptUpdateMsg, but under the
            // update-all command.
            UMessage msg = new UMessage((uint)(USocket.Cmd.Command.MSG_C2S_ARMY_EQUIP_UPDATEALL));
            msg.Add(troopID);
            msg.Add(goodsID);
            socket.Send(msg);
        }

        //装备强化
        public void SendTroopEquiptUpdateMsg(Guid troopID, Guid goodsID)
        {
            UMessage msg = new UMessage((uint)(USocket.Cmd.Command.MSG_C2S_ARMY_EQUIP_UPDATE));
            msg.Add(troopID);
            msg.Add(goodsID);
            socket.Send(msg);
        }

        //装备
        public void SendTroopMountMsg(Guid troopID, Guid goodsID, bool bMount)
        {
            // Only mount or unmount can be requested here. The option byte is written last, while
            // the server's operator message puts it first.
            byte byOption = 0;
            if (bMount)
            {
                byOption = (byte)BaseDef.ARMY_EQUIP_OPERATOR.AEO_MOUNT;
            }
            else
            {
                byOption = (byte)BaseDef.ARMY_EQUIP_OPERATOR.AEO_UNMOUNT;
            }

            UMessage msg = new UMessage((uint)(USocket.Cmd.Command.MSG_C2S_ARMY_EQUIP_OPERATOR));
            msg.Add(troopID);
            msg.Add(goodsID);
            msg.Add(byOption);
            socket.Send(msg);
        }

        // 从部队获取经验请求 
        public void QuestTroopInherit(Guid troopID, Guid benefitID)
        {
            // Sends the source troop guid and then the benefiting troop guid.
            UMessage msg = new UMessage((uint)(USocket.Cmd.Command.MSG_C2S_ARMY_QUEST_INHERIT));
            msg.Add(troopID);
            msg.Add(benefitID);
            socket.Send(msg);
        }

        //阵法激活
        public void SendArmyformActivate(ushort wFormID)
        {
            // Each of the three formation requests sends only the formation id as a ushort.
            UMessage msg = new UMessage((uint)USocket.Cmd.Command.MSG_C2S_ARMY_FORM_ACTIVATE);
            msg.Add(wFormID);
            socket.Send(msg);
        }

        //阵法提升
        public void SendArmyformLevelUp(ushort wFormID)
        {
            UMessage msg = new UMessage((uint)USocket.Cmd.Command.MSG_C2S_ARMY_FORM_LEVEL_UP);
            msg.Add(wFormID);
            socket.Send(msg);
        }

        //阵法重置
        public void SendArmyformReset(ushort wFormID)
        {
            UMessage msg = new UMessage((uint)USocket.Cmd.Command.MSG_C2S_ARMY_FORM_RESET);
            msg.Add(wFormID);
            socket.Send(msg);
        }
    }
}
