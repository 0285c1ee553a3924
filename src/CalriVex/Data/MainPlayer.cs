/*
 * Holds the local player's state: resources, package and equipment-slot items, troops, formations,
 * technologies, quests, dungeons, mail, friends, invites and lottery counts. The Decode methods
 * fill it by reading UMessage fields strictly in order, and add, remove and update calls change it
 * afterwards. Its keyed lookups give null or zero for a missing key instead of throwing. Many
 * mutators finish by refreshing a page found by name through CloverUtils.GetUIObjByName, and do
 * nothing when that page is not open. KeyListener and AutoMoveTo drive main-city taps, with
 * UpdateMove firing a one-shot arrival callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using USocket.Messages;
using BaseDef;

namespace CalriVex
{
    // 主角: 登录时由 NetManager 的各解码消息填充, 各界面读取
    public class MainPlayer : Player
    {
        /// <summary>
        /// Returned by Pennies as the drop duration; it is not read from the fall animation, so the
        /// two must be kept in step.
        /// </summary>
        private const float fPenniesFallTime = 3.0f;        // 空投医疗箱的下落时间

        // 物品
        private Dictionary<uint, uint> dicRes = new Dictionary<uint, uint>();                       // 资源(金币, 钻石...)
        /// <summary>
        /// Maps item GUID to stack. DelGoods and ChangeGoods touch only this map, and
        /// GetGoodsTotalNum counts it together with dicRes.
        /// </summary>
        public Dictionary<Guid, tagGoods> m_mapPackage = new Dictionary<Guid, tagGoods>();          // 背包
        /// <summary>
        /// MountEquip and UnMountEquip move an entry between this map and m_mapPackage, removing it
        /// from one before adding it to the other.
        /// </summary>
        private Dictionary<Guid, tagGoods> m_mapEquip = new Dictionary<Guid, tagGoods>();           // 装备栏(副官)

        // 部队
        public Dictionary<Guid, TroopSelf> m_mapTroop = new Dictionary<Guid, TroopSelf>();
        /// <summary>
        /// A formation missing here reads as level 0 through GetArmyformLevel.
        /// </summary>
        public Dictionary<ushort, ushort> dicArmyform = new Dictionary<ushort, ushort>();           // 阵型ID -> 等级
        public ushort wActivatedArmyformID;
        /// <summary>
        /// Reset to 0 by DecodeDungeonData and raised by each dungeon's cState in AddDungeon.
        /// </summary>
        public ushort wStar;                                                                        // 可用于阵型的星数
        public List<TechnologyData> tecList = new List<TechnologyData>();

        // 任务与副本
        public tagQuest stMainQuest = new tagQuest();
        /// <summary>
        /// Holds the quests that AddQuest does not make the main quest.
        /// </summary>
        public Dictionary<int, tagQuest> mapQuest = new Dictionary<int, tagQuest>();
        public Dictionary<int, DungeonData> dungeonDic = new Dictionary<int, DungeonData>();
        public List<int> lcdList = new List<int>();     // [0] 上次征战的章节, [章节] 该章节上次征战的副本

        // 邮件与好友
        public List<tagMail> listMail = new List<tagMail>();
        public Dictionary<string, tagFriend> mapFriend = new Dictionary<string, tagFriend>();
        public Dictionary<string, tagPlayerInfo> mapStrenger = new Dictionary<string, tagPlayerInfo>();
        /// <summary>
        /// Keyed by invite slot number; DecodeInviteReward rebuilds it, and DecodeFriendInvite
        /// fills in or adds slots.
        /// </summary>
        public Dictionary<int, InviteReward> mapInvite = new Dictionary<int, InviteReward>();
        public string invitCode;
        public ushort invitCodeState;
        public ushort invitedState;
        /// <summary>
        /// Kept so Pennies reuses one instance; OpenPennies destroys it and clears the field.
        /// </summary>
        public GameObject penniesObj;

        // 活动
        private Dictionary<ushort, ushort> dicLottery = new Dictionary<ushort, ushort>();            // 转盘ID -> 剩余次数
        public short dwVipLotTimes;
        public string lotResult = "";
        public ushort furyTimes;
        public ushort gamebleTimes;
        public ushort sinewState;
        public ushort dwChargeTime;
        public byte firstChargeState;                   // 0 未充值 1 已首充 2 已领首充奖励
        public ushort nPvPTimes;
        public List<PVPInfoData> pvpInfoList = new List<PVPInfoData>();

        /// <summary>
        /// Gate for KeyListener. It is cleared when a tap is handled, and this class sets it back
        /// only in the walk branch there, so after an NPC page opens, taps stay ignored until other
        /// code sets it again.
        /// </summary>
        public bool bKeyListen;
        public bool isMainUINeedNotice;
        /// <summary>
        /// One-shot callback stored by AutoMoveTo and fired by UpdateMove.
        /// </summary>
        private Action onArrive;

        public MainPlayer()
        {
            isMainShape = true;
            beyonetta.owner = this;
        }

        #region 登录数据

        // MSG_S2C_LOGIN_PLAYERDATA 中 ID, 名字, 地图与坐标之后的部分
        public void DecodeFormBaseData(UMessage msg)
        {
            // UMessage reads are sequential, so these reads must keep this exact order and count;
            // adding or dropping one shifts every later field.
            tagPPty.btSex = msg.ReadByte();
            tagPPty.wLevel = msg.ReaduShort();
            tagPPty.dwExp = msg.ReadUInt();
            nUpExp = msg.ReadUInt();
            tagPPty.wVIP = msg.ReaduShort();
            tagPPty.dwVipExp = msg.ReadUInt();
            tagPPty.wMilitaryRank = msg.ReaduShort();
            tagPPty.dwReputation = msg.ReadUInt();
            tagPPty.dwStrength = msg.ReadUInt();
            tagPFPty.dwMilitary = msg.ReadUInt();
            tagPFPty.dwLogistics = msg.ReadUInt();
            tagPFPty.dwKnowledge = msg.ReadUInt();
            dwAchievePoint = msg.ReadUInt();
            nMaxBringTroop = msg.ReaduShort();
            SetDisplayID(GetDisplayData().strModelID);
        }

        // 资源, 背包, 装备栏
        public void DecodeGoodsData(UMessage msg)
        {
            // Resources are replaced wholesale; a repeated ID in the message keeps its last
            // amount.
            dicRes.Clear();
            ushort num = msg.ReaduShort();
            for (ushort i = 0; i < num; i++)
            {
                uint dwID = msg.ReadUInt();
                dicRes[dwID] = msg.ReadUInt();
            }
            // The package block must be read before the equipment block, matching their order in
            // the message.
            Game.GetInstance().DecodeGoodsData(msg, m_mapPackage);
            Game.GetInstance().DecodeGoodsData(msg, m_mapEquip);
        }

        public void DecodeTroopData(UMessage msg)
        {
            m_mapTroop.Clear();
            ushort num = msg.ReaduShort();
            for (ushort i = 0; i < num; i++)
            {
                // The troop is keyed only after decoding, so its key is whatever guid it holds
                // once DecodeFormData has run; a repeated guid replaces the earlier troop.
                TroopSelf troop = new TroopSelf(Guid.Empty);
                troop.DecodeFormData(msg);
                AddTroop(troop);
            }
        }

        // 已开启的副本: ID, 星数, 今日剩余次数, 已重置次数
        public void DecodeDungeonData(UMessage msg)
        {
            dungeonDic.Clear();
            wStar = 0;
            lcdList.Clear();
            // Builds chapterCount + 1 zeros so that indexes 1 to chapterCount map to chapters.
            // With 5 chapters the list becomes [1,0,0,0,0,0] once index 0 is set to chapter 1 as
            // the default last chapter.
            for (int i = 0; i <= Singleton<ChapterDataReader>.GetInstance().chapterCount; i++)
            {
                lcdList.Add(0);
            }
            lcdList[0] = 1;

            ushort num = msg.ReaduShort();
            for (ushort i = 0; i < num; i++)
            {
                int nID = msg.ReadInt();
                byte cState = msg.ReadByte();
                short currentTimes = msg.ReadShort();
                ushort resetedTimes = msg.ReaduShort();
                AddDungeon(nID, cState);
                DungeonData data = null;
                // AddDungeon skips IDs missing from the dungeon table, so the times are set only
                // for dungeons it actually added.
                if (dungeonDic.TryGetValue(nID, out data))
                {
                    data.currentTimes = currentTimes;
                    data.resetedTimes = resetedTimes;
                }
            }
        }

        // 首充状态, VIP转盘次数, 各转盘次数
        public void DecodeOtherData(UMessage msg)
        {
            firstChargeState = msg.ReadByte();
            dwVipLotTimes = msg.ReadShort();
            // Lottery counts are replaced wholesale.
            dicLottery.Clear();
            ushort num = msg.ReaduShort();
            for (ushort i = 0; i < num; i++)
            {
                ushort wID = msg.ReaduShort();
                dicLottery[wID] = msg.ReaduShort();
            }
        }

        // 限时活动次数
        public void DecodeActivityPre(UMessage msg)
        {
            furyTimes = msg.ReaduShort();
            gamebleTimes = msg.ReaduShort();
        }

        public void CreateNewPlayer(string strName, byte cSex)
        {
            // Only sends the request; no local state changes here.
            NetManager.getInstance().CreatePlayer(strName, cSex);
        }

        #endregion

        #region 资源与物品

        public uint FindGoodsINResPkg(uint dwID)
        {
            uint num = 0;
            dicRes.TryGetValue(dwID, out num);
            return num;
        }

        // 返回原数量
        public uint UpdateRes(uint dwID, uint dwNew)
        {
            // Returning the old amount lets callers compute the change: old 100 and new 150
            // returns 100, for a gain of 50. An unknown ID returns 0.
            uint old = FindGoodsINResPkg(dwID);
            dicRes[dwID] = dwNew;
            return old;
        }

        // 资源与背包中该物品的总数
        public uint GetGoodsTotalNum(uint dwIndex)
        {
            // Adds every package stack with this item ID to the resource amount and ignores the
            // equipment slot: a resource of 5 and stacks of 3 and 4 give 12.
            uint num = FindGoodsINResPkg(dwIndex);
            foreach (tagGoods goods in m_mapPackage.Values)
            {
                if (goods.goods.dwIndex == dwIndex)
                {
                    num += (uint)goods.nNum;
                }
            }
            return num;
        }

        // 背包或装备栏中的物品
        public tagGoods FindGoods(Guid guid)
        {
            // The package is searched before the equipment slot.
            tagGoods goods = FindGoods(guid, (byte)GDT_TYPE.GDT_NORMAL);
            if (goods == null)
            {
                goods = FindGoods(guid, (byte)GDT_TYPE.GDT_EQUIP);
            }
            return goods;
        }

        public tagGoods FindGoods(Guid guid, byte cType)
        {
            // Any cType other than GDT_NORMAL selects the equipment slot.
            tagGoods goods = null;
            (cType == (byte)GDT_TYPE.GDT_NORMAL ? m_mapPackage : m_mapEquip).TryGetValue(guid, out goods);
            return goods;
        }

        // 部队身上的装备
        public tagGoods FindGoods(Guid troopID, Guid goodsID)
        {
            TroopSelf troop = GetTroop(troopID);
            return troop == null ? null : troop.FindGoods(goodsID);
        }

        // 背包中该类型的物品
        public Dictionary<Guid, tagGoods> FindGoods(GOODS_TYPE type)
        {
            // Builds a new dictionary holding the same entry objects: removing from it leaves the
            // package alone, but editing an entry edits the package item.
            Dictionary<Guid, tagGoods> dic = new Dictionary<Guid, tagGoods>();
            foreach (tagGoods goods in m_mapPackage.Values)
            {
                if (goods.goods.bType == (byte)type)
                {
                    dic.Add(goods.guid, goods);
                }
            }
            return dic;
        }

        public void AddGood(tagGoods goods)
        {
            // An entry with the same guid is replaced, not merged.
            m_mapPackage[goods.guid] = goods;
        }

        // nNum 为 0 时整个删除
        public void DelGoods(Guid guid, int nNum = 0)
        {
            tagGoods goods = FindGoods(guid, (byte)GDT_TYPE.GDT_NORMAL);
            if (goods == null)
            {
                return;
            }
            // An nNum of 0, or at least the stack size, removes the entry: a stack of 5 minus 3
            // leaves 2, while minus 7 removes it.
            if (nNum == 0 || goods.nNum <= nNum)
            {
                m_mapPackage.Remove(guid);
            }
            else
            {
                goods.nNum -= nNum;
            }
        }

        public void ChangeGoods(Guid guid, short nNum)
        {
            tagGoods goods = FindGoods(guid, (byte)GDT_TYPE.GDT_NORMAL);
            if (goods != null)
            {
                // Sets an absolute count; a count of 0 leaves the entry in the package.
                goods.nNum = nNum;
            }
        }

        public void AddEquip(tagGoods goods)
        {
            m_mapEquip[goods.guid] = goods;
        }

        public void DelEquip(Guid guid)
        {
            m_mapEquip.Remove(guid);
        }

        // 背包中的物品放入装备栏, 替换下的 target 放回背包
        public void MountEquip(Guid guid, Guid target)
        {
            // If guid is not in the package, nothing happens, and target is not unmounted either.
            tagGoods goods = FindGoods(guid, (byte)GDT_TYPE.GDT_NORMAL);
            if (goods == null)
            {
                return;
            }
            m_mapPackage.Remove(guid);
            AddEquip(goods);
            // target goes back to the package only after the new item is in the slot; Guid.Empty
            // means nothing is replaced.
            if (target != Guid.Empty)
            {
                UnMountEquip(target);
            }
        }

        public void UnMountEquip(Guid guid)
        {
            tagGoods goods = FindGoods(guid, (byte)GDT_TYPE.GDT_EQUIP);
            if (goods != null)
            {
                m_mapEquip.Remove(guid);
                AddGood(goods);
            }
        }

        // 装备栏中该物品ID的物品(副官)
        public tagGoods FilterEquip(uint dwIndex)
        {
            // With several matches, which one is returned depends on dictionary enumeration order.
            foreach (tagGoods goods in m_mapEquip.Values)
            {
                if (goods.goods.dwIndex == dwIndex)
                {
                    return goods;
                }
            }
            return null;
        }

        // 跟随主角的副官
        public Goods Death4Beyonetta()
        {
            foreach (tagGoods goods in m_mapEquip.Values)
            {
                // A missing follow attribute reads as 0, so only items whose value truncates to 1
                // are chosen.
                if (goods.goods.bType == (byte)GOODS_TYPE.GT_ADJUTANT
                    && (int)goods.goods.GetAttrEx(GOODS_ADDON_PROPERTIES.GAP_FOLLOW).lValue1 == 1)
                {
                    return goods.goods;
                }
            }
            return null;
        }

        // a 比 b 好: 品质高, 同品质强化等级高
        private static bool IsBetterEquip(Goods a, Goods b)
        {
            float qa = a.GetAttrEx(GOODS_ADDON_PROPERTIES.GAP_QUALITY).lValue1;
            float qb = b.GetAttrEx(GOODS_ADDON_PROPERTIES.GAP_QUALITY).lValue1;
            // Quality decides first and strictly, and level only breaks a quality tie: quality 3
            // beats 2 at any level, and equal quality and level is not better.
            if (qa != qb)
            {
                return qa > qb;
            }
            return a.GetAttrEx(GOODS_ADDON_PROPERTIES.GAP_LEVEL).lValue1 > b.GetAttrEx(GOODS_ADDON_PROPERTIES.GAP_LEVEL).lValue1;
        }

        // 背包中可装备到 nOccu 兵种的 et 部位装备
        private static bool CanEquip(Goods goods, int et, int nOccu)
        {
            // A missing occupation attribute reads as 0, which is PT_ALL, so such an item fits
            // every troop type.
            int cOccu = (int)goods.GetAttrEx(GOODS_ADDON_PROPERTIES.GAP_OCCUPATION).lValue1;
            return goods.IsEquipt() && (int)goods.GetAttrEx(GOODS_ADDON_PROPERTIES.GAP_EQUIPTYPE).lValue1 == et
                && (cOccu == (int)PERSON_TYPE.PT_ALL || cOccu == nOccu);
        }

        // 背包中有比这件(已穿)装备更好的同部位装备
        public bool HasBetterEquip(Goods equip)
        {
            // Slot and occupation come from the worn item, so a worn item with occupation 0 is
            // compared only against package items that also have 0.
            int et = (int)equip.GetAttrEx(GOODS_ADDON_PROPERTIES.GAP_EQUIPTYPE).lValue1;
            int nOccu = (int)equip.GetAttrEx(GOODS_ADDON_PROPERTIES.GAP_OCCUPATION).lValue1;
            foreach (tagGoods goods in m_mapPackage.Values)
            {
                if (CanEquip(goods.goods, et, nOccu) && IsBetterEquip(goods.goods, equip))
                {
                    return true;
                }
            }
            return false;
        }

        public bool AnyTroopHasBetterEquip()
        {
            foreach (TroopSelf troop in m_mapTroop.Values)
            {
                // Stops at the first troop that has a better item available.
                if (Singleton<TroopDataReader>.GetInstance().HasBetterEquip(troop))
                {
                    return true;
                }
            }
            return false;
        }

        // 该兵种各部位在背包中最好的装备, 键为 (float)EQUIP_TYPE, 没有时为 null
        public Dictionary<float, tagGoods> GetTagTroopTypeDicBeq(TROOP_TYPE type)
        {
            Dictionary<float, tagGoods> dic = new Dictionary<float, tagGoods>();
            // Every slot from ET_WEAPON up to, but excluding, MAX gets a key even when nothing
            // fits, so callers can index without checking.
            for (EQUIP_TYPE et = EQUIP_TYPE.ET_WEAPON; et < EQUIP_TYPE.MAX; ++et)
            {
                tagGoods best = null;
                foreach (tagGoods goods in m_mapPackage.Values)
                {
                    // The strict comparison keeps the first of equally good items in enumeration
                    // order.
                    if (CanEquip(goods.goods, (int)et, (int)type) && (best == null || IsBetterEquip(goods.goods, best.goods)))
                    {
                        best = goods;
                    }
                }
                dic.Add((float)et, best);
            }
            return dic;
        }

        #endregion

        #region 部队

        public TroopSelf GetTroop(Guid guid)
        {
            TroopSelf troop = null;
            m_mapTroop.TryGetValue(guid, out troop);
            return troop;
        }

        public void AddTroop(TroopSelf troop)
        {
            // A troop with the same guid is replaced.
            m_mapTroop[troop.guid] = troop;
        }

        public void DelTroop(Guid guid)
        {
            m_mapTroop.Remove(guid);
        }

        // 该兵种ID的部队数
        public uint GetTroopCount(uint dwArmyID)
        {
            uint num = 0;
            foreach (TroopSelf troop in m_mapTroop.Values)
            {
                if (troop.tagTPty.wArmyID == dwArmyID)
                {
                    num++;
                }
            }
            return num;
        }

        // XD 为 0 时不限星级
        public List<TroopSelf> GetFilterTroopList(TROOP_BASEFILTER filter, TROOP_TYPE type = TROOP_TYPE.TYPE_ALL, byte XD = 0)
        {
            List<TroopSelf> list = new List<TroopSelf>();
            foreach (TroopSelf troop in m_mapTroop.Values)
            {
                bool bIn = true;
                // A filter not listed here leaves bIn true, so every troop goes on to the type and
                // XD checks.
                switch (filter)
                {
                    case TROOP_BASEFILTER.FILTER_FIGHT:
                        bIn = troop.IsFight();
                        break;
                    case TROOP_BASEFILTER.FILTER_UNFIGHT:
                        bIn = !troop.IsFight();
                        break;
                    case TROOP_BASEFILTER.FILTER_TRAINING:
                        bIn = Singleton<BorderlandsReader>.GetInstance().IsTraining(troop.guid);
                        break;
                    case TROOP_BASEFILTER.FILTER_PARTNER:
                        bIn = troop.bPartner;
                        break;
                    case TROOP_BASEFILTER.FILTER_ALL_BUTP:
                        bIn = !troop.bPartner;
                        break;
                }
                // TYPE_ALL skips the type check, and a last argument of 0 skips the XD match.
                if (bIn && (type == TROOP_TYPE.TYPE_ALL || troop.tagTPty.wType == (ushort)type)
                    && (XD == 0 || troop.tagTPty.XD == XD))
                {
                    list.Add(troop);
                }
            }
            return list;
        }

        // 出战部队的战力之和
        public uint GetTotalFight()
        {
            uint total = 0;
            foreach (TroopSelf troop in m_mapTroop.Values)
            {
                if (troop.IsFight())
                {
                    total += troop.forceLevel;
                }
            }
            return total;
        }

        // 还可以再上阵部队
        public bool HasTroopCanOn()
        {
            int nFight = GetFilterTroopList(TROOP_BASEFILTER.FILTER_FIGHT).Count;
            // Both limits apply: with a carry limit of 5, 5 troops owned and 3 fighting, it
            // returns true; with 3 owned and all fighting, it returns false.
            return nFight < nMaxBringTroop && nFight < m_mapTroop.Count;
        }

        // 部队分解后回到1破
        public void ResetTroopPJ(Guid guid)
        {
            TroopSelf troop = GetTroop(guid);
            if (troop == null)
            {
                return;
            }
            // The attribute calls run against the old army ID and level before the ID is replaced;
            // InitArmyData and CalcTotalFightPro then rebuild from the new ID.
            troop.CalcBuff4FightPro(false);
            Singleton<ArmyDataReader>.GetInstance().ZeroBaseAttri(troop, troop.tagTPty.wArmyID, troop.tagTPty.wLevel);
            // Keeps the tens and sets the last digit to 1: 1234 becomes 1231, and 1230 also
            // becomes 1231.
            troop.tagTPty.wArmyID = (ushort)(troop.tagTPty.wArmyID / 10 * 10 + 1);
            troop.InitArmyData(troop.tagTPty.wArmyID, troop.tagTPty.wLevel, true);
            troop.CalcTotalFightPro(true);
        }

        public ushort GetArmyformLevel(ushort wID)
        {
            ushort wLevel = 0;
            dicArmyform.TryGetValue(wID, out wLevel);
            return wLevel;
        }

        public void SetArmyfromLevel(ushort wID, ushort wLevel)
        {
            dicArmyform[wID] = wLevel;
        }

        // 已激活阵型当前等级的加成
        public ArmyFormUp GetActivatedArmyformup()
        {
            ArmyFormData data = Singleton<ArmyDataReader>.GetInstance().GetArmyformData(wActivatedArmyformID);
            // Returns null when the formation is not in the table; a formation missing from
            // dicArmyform uses level 0.
            return data == null ? null : data.GetArmyFormUp(GetArmyformLevel(wActivatedArmyformID));
        }

        public TechnologyData GetTecData(uint dwBuffID)
        {
            // Linear scan that returns the first entry with this buff ID.
            for (int i = 0; i < tecList.Count; i++)
            {
                if (tecList[i].dwBuffID == dwBuffID)
                {
                    return tecList[i];
                }
            }
            return null;
        }

        // 科技升级: 替换原来的科技
        public void SetTecData(uint dwBuffID, TechnologyData data)
        {
            // Only an existing entry is replaced; an unknown buff ID leaves the list unchanged,
            // and nothing is appended.
            for (int i = 0; i < tecList.Count; i++)
            {
                if (tecList[i].dwBuffID == dwBuffID)
                {
                    tecList[i] = data;
                    return;
                }
            }
        }

        #endregion

        #region 任务与副本

        public void AddQuest(int nQuestID, bool bRemind)
        {
            tagQuest quest = new tagQuest();
            quest.nQuestID = nQuestID;
            // A quest that QuestManager.FindQuest knows becomes the main quest, replacing the
            // previous one; any other quest goes to mapQuest.
            if (Singleton<QuestManager>.GetInstance().FindQuest(nQuestID) != null)
            {
                stMainQuest = quest;
            }
            else
            {
                mapQuest[nQuestID] = quest;
            }
            if (bRemind)
            {
                RefreshQuestPage(nQuestID);
            }
        }

        public void CompleteQuest(int nQuestID, bool bRemind)
        {
            // Unknown quest IDs are ignored. The instance returned is the stored one, so the later
            // reference check against stMainQuest identifies the main quest.
            tagQuest quest = FindQuest(nQuestID);
            if (quest == null)
            {
                return;
            }
            quest.bComplete = true;
            if (bRemind)
            {
                RefreshQuestPage(nQuestID);
                if (Game.GetInstance().mainUI)
                {
                    Game.GetInstance().mainUI.UpdateQuest();
                }
                // 主线任务完成: 打开奖励 (战斗中则等战斗结束)
                if (quest == stMainQuest)
                {
                    if (Game.GetInstance().GetGameState() == GameState.BATTLE)
                    {
                        // During battle the reward is only flagged, to be opened later by whatever
                        // reads wait4OpenQuestReward.
                        Game.GetInstance().wait4OpenQuestReward = true;
                    }
                    else
                    {
                        Game.GetInstance().OpenQuestReward01();
                    }
                }
            }
        }

        public void DelQuest(int nQuestID)
        {
            if (stMainQuest.nQuestID == nQuestID)
            {
                // The main quest is reset to an empty quest, not null, so FindQuest and DelQuest
                // can read its ID without checking; FindQuest(0) then returns this placeholder.
                stMainQuest = new tagQuest();
            }
            mapQuest.Remove(nQuestID);
        }

        public tagQuest FindQuest(int nQuestID)
        {
            // The main quest is checked first, so it wins over a mapQuest entry with the same ID.
            if (stMainQuest.nQuestID == nQuestID)
            {
                return stMainQuest;
            }
            tagQuest quest = null;
            mapQuest.TryGetValue(nQuestID, out quest);
            return quest;
        }

        public void RefreshQuestPage(int nQuestID)
        {
            GameObject page = CloverUtils.GetUIObjByName("QuestPage");
            // Unity's bool conversion is false for a missing or destroyed object, so closed pages
            // are skipped.
            if (page)
            {
                page.GetComponent<QuestPage>().Refresh();
            }
            page = CloverUtils.GetUIObjByName("AchievementsPage");
            if (page)
            {
                page.GetComponent<AchievementsPage>().Refresh();
            }
        }

        public void AddDungeon(int nID, byte cState)
        {
            DungeonData data = Singleton<DungeonDataReader>.GetInstance().GetDungeonData(nID);
            if (data == null)
            {
                // Unknown dungeons are logged and skipped, adding no stars.
                DebugUtil.GetInstance().Log("副本表中没有副本:" + nID);
                return;
            }
            data.cState = cState;
            dungeonDic[nID] = data;
            // Stars accumulate per call: states 3, 2 and 0 give 5. Adding the same ID twice counts
            // it twice until DecodeDungeonData resets wStar.
            wStar += cState;
        }

        // 该章节已开启的副本数
        public int GetDungeonCountByChapterID(int nChapterID, bool normal)
        {
            int num = 0;
            foreach (DungeonData data in dungeonDic.Values)
            {
                // normal chooses which of the two dungeon modes is counted.
                if (data.chapterID == nChapterID && data.normal == normal)
                {
                    num++;
                }
            }
            return num;
        }

        public bool HasChapter(int nChapterID)
        {
            // Only normal-mode dungeons show that a chapter is open.
            return GetDungeonCountByChapterID(nChapterID, true) > 0;
        }

        // 已开启但还没有通关任何副本的章节
        public bool HasNewChapter(int nChapterID)
        {
            foreach (DungeonData data in dungeonDic.Values)
            {
                // Any dungeon of the chapter with a cState above 0, in either mode, makes the
                // chapter no longer new.
                if (data.chapterID == nChapterID && data.cState > 0)
                {
                    return false;
                }
            }
            return HasChapter(nChapterID);
        }

        #endregion

        #region 邮件

        public void ClearMail()
        {
            // Clears the list without refreshing the mail page.
            listMail.Clear();
        }

        public void DecodeData4Mail(UMessage msg)
        {
            tagMail mail = new tagMail();
            mail.nID = msg.ReadUInt();
            mail.strName = msg.ReadString();
            mail.strDes = msg.ReadString();
            mail.mailTime = msg.ReadUInt();
            // Only a byte of exactly 1 marks the mail read.
            mail.bRead = msg.ReadByte() == 1;
            ushort num = msg.ReaduShort();
            for (ushort i = 0; i < num; i++)
            {
                tagDropGoods goods = new tagDropGoods();
                goods.nGoodsID = msg.ReadUInt();
                goods.nCount = msg.ReadUInt();
                mail.listGoods.Add(goods);
            }
            // Appended without checking for an existing ID, and the page refreshes once per
            // decoded mail.
            listMail.Add(mail);
            RefreshMail();
        }

        public void DelMail(uint nID)
        {
            // Removes every mail with this ID.
            listMail.RemoveAll(mail => mail.nID == nID);
            RefreshMail();
        }

        // 已读(附件已领取)
        public void RemarkMail(uint nID)
        {
            foreach (tagMail mail in listMail)
            {
                if (mail.nID == nID)
                {
                    mail.bRead = true;
                }
            }
            // The read mark and refresh happen before MailPage.SendReadMail asks for the next
            // mail.
            RefreshMail();
            // 一键领取: 领下一封
            GameObject page = CloverUtils.GetUIObjByName("Mail");
            if (page)
            {
                page.GetComponent<MailPage>().SendReadMail();
            }
        }

        public int GetUnReadMail()
        {
            return listMail.FindAll(mail => !mail.bRead).Count;
        }

        private void RefreshMail()
        {
            GameObject page = CloverUtils.GetUIObjByName("Mail");
            if (page)
            {
                page.GetComponent<MailPage>().UpdateMail();
            }
            if (Game.GetInstance().mainUI)
            {
                // The main UI notice is updated even when the mail page is closed.
                Game.GetInstance().mainUI.ShowNotice(MAIN_UI_REMARK.MAIL_MARK);
            }
        }

        #endregion

        #region 好友

        public void ClearFriend()
        {
            mapFriend.Clear();
        }

        public void AddFriend(tagFriend friend)
        {
            // Keyed by name, so a friend with the same name replaces the old entry.
            mapFriend[friend.strName] = friend;
        }

        public void DelFriend(string strName)
        {
            mapFriend.Remove(strName);
        }

        public tagFriend FindFriend(string strName)
        {
            tagFriend friend = null;
            mapFriend.TryGetValue(strName, out friend);
            return friend;
        }

        // 上线, 下线
        public void UpdateFriend(string strName, bool bOnline)
        {
            tagFriend friend = FindFriend(strName);
            if (friend == null)
            {
                return;
            }
            friend.bOnline = bOnline;
            if (!bOnline)
            {
                // Going offline stamps the current server time as the last login.
                friend.lastLoginTime = Game.GetInstance().GetServerTime();
            }
            UpdateFriendPage();
        }

        public void SetFriendWishState(string strName, byte cWishState)
        {
            tagFriend friend = FindFriend(strName);
            if (friend != null)
            {
                // No page refresh follows this change.
                friend.cWishState = cWishState;
            }
        }

        // 好友数已达 VIP 上限
        public bool IsFriendLimit()
        {
            // Using >= means the limit counts as reached when equal: a limit of 20 with 20 friends
            // returns true.
            return mapFriend.Count >= Singleton<QuestManager>.GetInstance().FindVip(tagPPty.wVIP).friendLimit;
        }

        public void UpdateFriendPage()
        {
            GameObject page = CloverUtils.GetUIObjByName("FriendPage");
            if (page)
            {
                page.GetComponent<FriendPage>().UpdateFriend();
            }
        }

        public string GetLastLoginTime(DateTime lastLoginTime)
        {
            // Shows the date and 24-hour time to the minute, without seconds.
            return lastLoginTime.ToString("yyyy-MM-dd HH:mm");
        }

        // 好友问安: 空投医疗箱带着降落伞落到主角身旁, 返回下落时间(落地后由 NetManager.Penniesland 收起降落伞)
        public float Pennies(string strName, byte bType)
        {
            if (penniesObj == null)
            {
                // Created once and reused; OpenPennies destroys it, so the next call builds a new
                // one.
                penniesObj = GameObject.Instantiate(ResourcesManager.GetInstance().Load("Model/C_jiangluoyiliaoxiang")) as GameObject;
            }
            // Places it one unit behind the player, since forward is a unit vector.
            penniesObj.transform.position = obj.transform.position - obj.transform.forward;
            Transform box = penniesObj.transform.Find("C_jiangluoyiliaoxiang");
            box.Find("C_jiangluyiliaoxiang").gameObject.SetActive(true);
            box.animation.Play("fall");
            // The collider is disabled here, and nothing in this method enables it again.
            penniesObj.GetComponent<BoxCollider>().enabled = false;
            return fPenniesFallTime;
        }

        // 打开医疗箱后移除
        public void OpenPennies()
        {
            // Unity destroys the object at the end of the frame; clearing the field lets Pennies
            // create a fresh one.
            UnityEngine.Object.Destroy(penniesObj);
            penniesObj = null;
        }

        // MSG_S2C_LOGIN_FRIENDLINK: 各邀请位的等级奖励
        public void DecodeInviteReward(UMessage msg)
        {
            mapInvite.Clear();
            ushort num = msg.ReaduShort();
            for (ushort i = 0; i < num; i++)
            {
                InviteReward reward = new InviteReward();
                // Slot numbers are the loop index, 0 to num − 1, not values read from the message.
                reward.inviteNo = i;
                ushort count = msg.ReaduShort();
                for (ushort j = 0; j < count; j++)
                {
                    InviteRewardData data = new InviteRewardData();
                    data.nLevel = msg.ReaduShort();
                    data.tdGoods = new tagDropGoods();
                    data.tdGoods.nGoodsID = msg.ReadUInt();
                    data.tdGoods.nCount = msg.ReadUInt();
                    reward.rewardList.Add(data);
                }
                // Add cannot collide here, because the map was cleared and each index is new.
                mapInvite.Add(i, reward);
            }
        }

        // MSG_S2C_FRIEND_LINK_LOAD: 邀请码与邀请到的玩家
        public void DecodeFriendInvite(UMessage msg)
        {
            // mapInvite is not cleared: known slots are updated, and unknown slot numbers get a
            // new entry without rewards.
            invitCodeState = msg.ReaduShort();
            invitCode = msg.ReadString();
            invitedState = msg.ReaduShort();
            ushort num = msg.ReaduShort();
            for (ushort i = 0; i < num; i++)
            {
                int inviteNo = msg.ReaduShort();
                InviteReward reward = null;
                if (!mapInvite.TryGetValue(inviteNo, out reward))
                {
                    reward = new InviteReward();
                    reward.inviteNo = inviteNo;
                    mapInvite.Add(inviteNo, reward);
                }
                reward.playerGuid = msg.ReadGuid();
                reward.name = msg.ReadString();
                reward.curLevel = msg.ReaduShort();
                reward.rewardLvState = msg.ReadUInt();
                reward.nVipLv = msg.ReaduShort();
                reward.rewardVipLvState = msg.ReadUInt();
            }
            // The two fields after the player list go to QuestManager for the invite-charge
            // quests.
            uint fChargeGetState = msg.ReadUInt();
            int curTotalScale = msg.ReadInt();
            Singleton<QuestManager>.GetInstance().InitAllFriendInviteChargeQuest(fChargeGetState, curTotalScale);

            GameObject page = CloverUtils.GetUIObjByName("FriendInvitePage");
            if (page)
            {
                page.GetComponent<FriendInvitPage>().MsgCallRefresh();
            }
        }

        public InviteReward GetInvitePlayerByGuid(Guid guid)
        {
            // Linear search that returns the first slot whose player GUID matches.
            foreach (InviteReward reward in mapInvite.Values)
            {
                if (reward.playerGuid == guid)
                {
                    return reward;
                }
            }
            return null;
        }

        #endregion

        #region 转盘与活动

        public void AddLottery(ushort wID, ushort wTimes = 1)
        {
            // The sum is cast to ushort, so it wraps above 65535; an unknown ID starts at 0, so
            // one call with the default gives 1.
            dicLottery[wID] = (ushort)(GetLotteryIDTimes(wID) + wTimes);
        }

        public void DecreaseLottery(ushort wID)
        {
            // At 0, or for an unknown ID, nothing changes and no entry is created.
            if (GetLotteryIDTimes(wID) > 0)
            {
                dicLottery[wID]--;
            }
        }

        public void DecreaseVipLotTimes()
        {
            // Stops at 0 instead of going negative.
            if (dwVipLotTimes > 0)
            {
                dwVipLotTimes--;
            }
        }

        // 各转盘剩余次数之和
        public uint GetLottery()
        {
            uint num = 0;
            foreach (ushort wTimes in dicLottery.Values)
            {
                // Summed in a uint, so many ushort counts add up without wrapping at 65535.
                num += wTimes;
            }
            return num;
        }

        public ushort GetLotteryIDTimes(ushort wID)
        {
            ushort wTimes = 0;
            dicLottery.TryGetValue(wID, out wTimes);
            return wTimes;
        }

        public void RefreshRewardPage()
        {
            GameObject page = CloverUtils.GetUIObjByName("GameRewardPage");
            if (page)
            {
                page.GetComponent<RewardPage>().Refresh();
            }
            if (Game.GetInstance().mainUI)
            {
                Game.GetInstance().mainUI.ShowNotice(MAIN_UI_REMARK.REWARD_MARK);
            }
        }

        public void ShowWorshipEffect()
        {
            EffectManager.GetInstance().AddEffect(new EffectPlayback("Effect/Worship", obj.transform.position, obj.transform.forward, 2.0f, 0.0f));
        }

        // 走到膜拜雕像前后确认膜拜, 确定后请求膜拜
        public void OpenWorshipConfirmUI()
        {
            // The message combines a string-table entry with the statue's name; DoWorship is
            // passed as the confirm callback.
            BaseDef.TagWorshipInfo info = Singleton<Worship>.GetInstance().GetTagTypeWorshipInfo(Singleton<Worship>.GetInstance().cPos);
            CloverUtils.OpenMessageBox(string.Format(StringUtil.GetInstance().GetString(11, 422), info.name), BaseDef.MSGBOX_TYPE.NORMAL, DoWorship);
        }

        void DoWorship()
        {
            // cPos is read again at confirm time, so the request uses the position current then.
            NetManager.getInstance().DoWorship(Singleton<Worship>.GetInstance().cPos);
        }

        #endregion

        // 主城里(主界面显示时)的点击: 点NPC打开它的界面(界面关掉后再听), 点别处走过去
        public void KeyListener()
        {
            RaycastHit hit;
            // Must run every frame, since GetMouseButtonDown is true only in the frame of the
            // press. The checks short-circuit, so the raycast runs only when listening, with the
            // main UI active and a press made; mainUI must exist whenever bKeyListen is true.
            if (!bKeyListen || !Game.GetInstance().mainUI.gameObject.activeSelf || !Input.GetMouseButtonDown(0)
                || !Physics.Raycast(Game.GetInstance().sceneCamera.ScreenPointToRay(Input.mousePosition), out hit))
            {
                return;
            }
            bKeyListen = false;
            // The branch is chosen by the name of the object hit; the named NPC cases leave
            // bKeyListen false.
            switch (hit.transform.name)
            {
                case "C_NPC_meinvpinmin_01":
                    // This page alone hides the main UI before opening.
                    Game.GetInstance().mainUI.gameObject.SetActive(false);
                    UIFactory.Creator<FriendInvitPage>("UI/Friend/", "FriendInvitePage");
                    break;
                case "C_NPC_jiaoguan_01":
                    UIFactory.Creator<ToBeStrengethPage>("UI/", "ToBeStrengethPage");
                    break;
                case "C_NPC_chuanlingbing_01":
                    UIFactory.Creator<GameNoticePage>("UI/", "GameNoticePage");
                    break;
                default:
                    bKeyListen = true;
                    AutoMoveTo(hit.point, null);
                    // Moves locally and sends only x and z to the server, dropping the height.
                    NetManager.getInstance().SendMoveTo(hit.point.x, hit.point.z);
                    break;
            }
        }

        // 走到 vec 后执行 arrive
        public void AutoMoveTo(Vector3 vec, Action arrive)
        {
            // Replaces any pending callback; null means arrival does nothing extra.
            onArrive = arrive;
            MoveTo(vec);
        }

        /// <summary>
        /// Declared with new, so calls through a Player reference reach base.UpdateMove and never
        /// fire onArrive.
        /// </summary>
        public new bool UpdateMove(float offset = 0.5f)
        {
            bool bArrived = base.UpdateMove(offset);
            if (bArrived && onArrive != null)
            {
                Action arrive = onArrive;
                // Cleared before the call, so arrive can start another AutoMoveTo without its new
                // callback being wiped.
                onArrive = null;
                arrive();
            }
            return bArrived;
        }
    }
}
