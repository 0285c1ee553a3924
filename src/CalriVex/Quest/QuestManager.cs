/*
 * Holds the client's quest, reward, VIP, treasure-hunt, achievement and limited-activity data in
 * one singleton, filled from whitespace-separated text tables and from one server message.
 * LoadQuest reads the main quest table and then calls the other table loaders in turn.
 * DecodeAllReward later replaces the seven-day, daily and level rewards with data read from the
 * stream, and reads the lottery, shop, gamble, online-reward, march and cross-server VIP sections
 * in a fixed order. Lookup and "remark" methods combine these collections with the player state on
 * Game's mainShape to answer whether something can be claimed. The reset methods clear daily
 * progress and refresh whichever reward or activity page is open.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;
using UnityEngine;
using USocket.Messages;
using System.Runtime.InteropServices;
using System.Globalization;

namespace CalriVex
{
    /// <summary>
    /// Reached through Singleton&lt;QuestManager&gt;, so the loaders, the message decoders, the
    /// reset methods and any outside caller all share these same collection instances; all of the
    /// data fields and flags are public and are also written directly.
    /// </summary>
    class QuestManager: Singleton<QuestManager>
    {
        #region 成员变量
        // 任务数据字典
        public Dictionary<int, CQuest> m_mapQuest = new Dictionary<int, CQuest>();

        // 其它任务
        public Dictionary<int, CQuestEx> m_mapOtherQuest = new Dictionary<int, CQuestEx>();

        // 日常任务
        public Dictionary<int, CQuestEx> m_mapDailyQuest = new Dictionary<int, CQuestEx>();

        // F邀好友回归数据
        public Dictionary<byte, List<BaseDef.FinviteReturn>> m_mapFReturn = new Dictionary<byte, List<BaseDef.FinviteReturn>>();

        // 七日签到数据结构
        public Dictionary<uint, SevenLogin> m_mapSevenLogin = new Dictionary<uint, SevenLogin>();

        // 等级奖励
        public List<SevenLogin> m_listLevel = new List<SevenLogin>();

        // 每日登陆
        public List<DailyLogin> m_listDailyLogin = new List<DailyLogin>();

        // 开启宝箱
        public List<OpenBox> m_listOpenBox = new List<OpenBox>();

        // 活动
        public Dictionary<byte, tagActivity> m_dicActivity = new Dictionary<byte, tagActivity>();

        // 关卡
        public tagGateInfo stGate = new tagGateInfo();

        // boss关卡
        public tagBossInfo stBoss = new tagBossInfo();

        // 玩家当前宝物数据
        public tagTreasure stTreasure = new tagTreasure();

        // 寻宝次数列表
        public Dictionary<ushort, tagTreasure> dicTCost = new Dictionary<ushort, tagTreasure>();

        // Vip解锁次数
        public Dictionary<ushort, tagVIP> m_dicVip = new Dictionary<ushort, tagVIP>();

        // 横跨服拿到的vip
        public Dictionary<ushort, serverVipData> m_dicServerVip = new Dictionary<ushort, serverVipData>();

        //钻石购买抽奖的价格(根据已购买次数计算，默认为从1开始)
        public Dictionary<ushort, ushort> m_dicLottryPrice = new Dictionary<ushort, ushort>();

        //充值数据
        public Dictionary<byte, data4Vip> d_dicCharge = new Dictionary<byte, data4Vip>();

        //返利数据
        public Dictionary<byte, data4Vip> a_dicReturn = new Dictionary<byte, data4Vip>();

        // 成就
        public Dictionary<byte, AchieveData> a_dicAch = new Dictionary<byte, AchieveData>();

        public UMessage msg;
        #endregion

        #region 读取配置数据
        /// <summary>
        /// Returns the rows of a TextAsset loaded through ResourcesManager. Rows are split only on
        /// '\n', so a '\r' left at the end of a row counts as whitespace to the later Regex splits.
        /// The 'as' cast gives null when the resource is missing or is not text, and reading
        /// asset.text then throws.
        /// </summary>
        public string[] LoadFile(string filename)
        {
            TextAsset asset = ResourcesManager.GetInstance().Load(filename) as TextAsset;
            return asset.text.Split('\n');
        }

        // 读取任务数据
        public void LoadQuest()
        {
            // Loads data/quest_c into m_mapQuest, then runs the other table loaders one after
            // another, each reading its own file. The main-quest map is filled first and is not
            // read by those loaders.
            string[] row = LoadFile("data/quest_c");
            for (int i = 0; i < row.Length; i++)
            {
                // Only empty rows are skipped; '#' rows are not filtered in this table, so every
                // non-empty row must parse as a quest.
                if (!string.IsNullOrEmpty(row[i]))
                {
                    // Row layout: ID, next ID, chapter, gold, role exp, yuanbao, goods count n,
                    // then n (goods ID, count) pairs from column 7. For n = 2 the pairs sit in
                    // columns 7-8 and 9-10. A row that starts with whitespace would give an empty
                    // first column and fail to parse.
                    string[] col = Regex.Split(row[i], "\\s+");

                    // Every row in this table becomes a main-line quest; the type is set here
                    // rather than read from a column.
                    CQuest cquest = new CQuest();                    
                    cquest.etype = BaseDef.eQuestType.QT_MAIN;
                    cquest.nID = int.Parse(col[0]);
                    cquest.nNextID = int.Parse(col[1]);
                    cquest.nChapterID = int.Parse(col[2]);
                    cquest.nGoldCoin = int.Parse(col[3]);
                    cquest.nRoleExp = int.Parse(col[4]);
                    cquest.nYuanBao = int.Parse(col[5]);

                    int nCnt = int.Parse(col[6]);
                    for (int j = 0; j < nCnt; j++)
                    {
                        // nIndex = j * 2 moves past one (goods ID, count) pair for each goods
                        // entry.
                        int nIndex = j * 2;
                        BaseDef.tagDropGoods item = new BaseDef.tagDropGoods();
                        item.nGoodsID = uint.Parse(col[7 + nIndex]);
                        item.nCount = uint.Parse(col[8 + nIndex]);
                        cquest.listGoods.Add(item);
                    }

                    // The map is not cleared first, so calling LoadQuest a second time throws on
                    // the first ID that is already present, as does any ID repeated in the file.
                    m_mapQuest.Add(cquest.nID, cquest);
                }
            }


            //read others
            LoadOtherQuest();

            //read sevenDay
            LoadSevenLogin();

            //read activity
            LoadActivity();

            //read treasure
            LoadTreasureData();

            //read vip
            LoadVip();

            //read charge
            LoadMoneyThings();

            //read achievedata
            LoadAchieveData();

            //read finvite quest
            LoadFriendInviteReturnQuest();
        }

        /// <summary>
        /// Parses data/quest_other into other and daily quests according to the type in column 1.
        /// Rows of any other type are parsed and then dropped. Progress nCurScale starts at 0 and
        /// is later set by UpdateOtherQuest or cleared by ResetData.
        /// </summary>
        void LoadOtherQuest()
        {
            string[] other = LoadFile("data/quest_other");
            for (int i = 0; i < other.Length; i++)
            {
                if (!string.IsNullOrEmpty(other[i]) &&
                    !other[i].StartsWith("#"))
                {
                    // Both kinds share this layout: ID, type, icon, target scale, goods count n,
                    // then n goods pairs from column 5.
                    string[] col = Regex.Split(other[i], "\\s+");


                    CQuestEx quest = new CQuestEx();
                    quest.nID = int.Parse(col[0]);
                    quest.etype = (BaseDef.eQuestType)int.Parse(col[1]);
                    quest.strIcon = col[2];
                    quest.nCurScale = 0;
                    quest.nScale = int.Parse(col[3]);

                    int nCnt = int.Parse(col[4]);
                    for (int j = 0; j < nCnt; j++)
                    {
                        int nIndex = j * 2;
                        BaseDef.tagDropGoods item = new BaseDef.tagDropGoods();
                        item.nGoodsID = uint.Parse(col[5 + nIndex]);
                        item.nCount = uint.Parse(col[6 + nIndex]);
                        quest.listGoods.Add(item);
                    }
                   
                    // Only the two quest types handled here are stored; each goes into its own
                    // map, which FindOtherQuest and FindDailyQuest search separately.
                    if (quest.etype == BaseDef.eQuestType.QT_OTHER)
                    {
                        m_mapOtherQuest.Add(quest.nID, quest);
                    }
                    else if (quest.etype == BaseDef.eQuestType.QT_DAILY)
                    {
                        // index points at the last goods column (4 + 2n), so the daily-only fields
                        // follow it. With n = 2 the pairs fill columns 5-8, index is 8, and the UI
                        // name, player level, military rank, VIP and dungeon ID come from columns
                        // 9 to 13.
                        int index = 4 + nCnt * 2;
                        quest.tagUIName = col[1 + index];
                        quest.uPlayerLevel = ushort.Parse(col[2 + index]);
                        quest.uMilitaryRank = ushort.Parse(col[3 + index]);
                        quest.cVip = byte.Parse(col[4 + index]);
                        quest.nDungeonID = int.Parse(col[5 + index]);
                        m_mapDailyQuest.Add(quest.nID, quest);
                    }
                }
            }
        }
        // 七日签到
        public void LoadSevenLogin()
        {
            // Reads four reward tables in sequence: seven-day into m_mapSevenLogin, daily into
            // m_listDailyLogin, level into m_listLevel and boxes into m_listOpenBox. None of them
            // is cleared first. The seven-day map uses Add, so a repeated day number throws.
            // DecodeAllReward later clears and replaces the first three from the server message.
            string[] second = LoadFile("data/rewardseven");
            for (int i = 0; i < second.Length; i++)
            {
                if (!string.IsNullOrEmpty(second[i]))
                {
                    string[] col = Regex.Split(second[i], "\\s+");
                    SevenLogin login = new SevenLogin();
                    // Seven-day rows: day, goods count n, then n pairs from column 2. The day is
                    // the map key that RewardRemarkSeven compares with nSevenTotal.
                    login.nDay = uint.Parse(col[0]);
                    int nItemCnt = int.Parse(col[1]);
                    for (int n = 0; n < nItemCnt; n++)
                    {
                        int nIndex = n * 2;
                        BaseDef.tagDropGoods item = new BaseDef.tagDropGoods();
                        item.nGoodsID = uint.Parse(col[2 + nIndex]);
                        item.nCount = uint.Parse(col[3 + nIndex]);
                        login.listGoods.Add(item);
                    }
                    m_mapSevenLogin.Add(login.nDay, login);
                }
            }
            
            // Daily rows hold exactly one goods entry: day, goods ID, count.
            second = LoadFile("data/rewarddaily");
            for (int i = 0; i < second.Length; i++)
            {
                if (!string.IsNullOrEmpty(second[i]))
                {
                    string[] col = Regex.Split(second[i], "\\s+");
                    DailyLogin login = new DailyLogin();
                    login.nDay = uint.Parse(col[0]);
                    login.stGoods.nGoodsID = uint.Parse(col[1]);
                    login.stGoods.nCount = uint.Parse(col[2]);
                    m_listDailyLogin.Add(login);
                }
            }

            second = LoadFile("data/rewardlevel");
            for (int i = 0; i < second.Length; i++)
            {
                if (!string.IsNullOrEmpty(second[i]))
                {
                    string[] col = Regex.Split(second[i], "\\s+");
                    SevenLogin login = new SevenLogin();
                    // For level rewards nDay holds the level threshold that RewardRemarkLevel
                    // compares with the player's level. The claim bit comes from the row's
                    // position in the list, not from this value.
                    login.nDay = uint.Parse(col[0]);
                    int nItemCnt = int.Parse(col[1]);
                    for (int n = 0; n < nItemCnt; n++)
                    {
                        int nIndex = n * 2;
                        BaseDef.tagDropGoods item = new BaseDef.tagDropGoods();
                        item.nGoodsID = uint.Parse(col[2 + nIndex]);
                        item.nCount = uint.Parse(col[3 + nIndex]);
                        login.listGoods.Add(item);
                    }
                    m_listLevel.Add(login);
                }
            }

            second = LoadFile("data/rewardbox");
            for (int i = 0; i < second.Length; i++)
            {
                if (!string.IsNullOrEmpty(second[i]))
                {
                    string[] col = Regex.Split(second[i], "\\s+");
                    OpenBox box = new OpenBox();
                    box.nBoxID = uint.Parse(col[0]);
                    box.nKeyID = uint.Parse(col[1]);
                    box.strBoxIcon = col[2];
                    box.strKeyIcon = col[3];
                    // Every box starts with 10 remaining opens. This is the same value GetBoxTimes
                    // returns for an unknown box and the value ResetData restores.
                    box.nRemaidTimes = 10;
                    m_listOpenBox.Add(box);
                }
            }
        }

        // 活动
        private void LoadActivity()
        {
            // Only rows that begin with '#' are data here, the reverse of the tables that skip
            // '#'. Column 0 is the marker, and the fields start at column 1: type, title text ID,
            // time count n, n time text IDs, then a description text ID.
            string[] second = LoadFile("data/Activity");
            for (int i = 0; i < second.Length; i++)
            {
                if (!string.IsNullOrEmpty(second[i]) &&
                     second[i].StartsWith("#"))
                {
                    string[] col = Regex.Split(second[i], "\\s+");
                    tagActivity tAct = new tagActivity();
                    tAct.cType = byte.Parse(col[1]);
                    // Title, opening times and description are resolved through StringUtil table
                    // 30 here and stored as text, not as IDs.
                    tAct.strTitle = StringUtil.GetInstance().GetString(30, uint.Parse(col[2]));
                    int n = int.Parse(col[3]);
                    int pos = 0;
                    // pos is declared outside the loop, so after it ends pos equals n and col[4 +
                    // pos] is the column just after the time IDs. With n = 2 the times come from
                    // columns 4-5 and the description from column 6.
                    for (; pos < n; pos++)
                    {
                        string time = StringUtil.GetInstance().GetString(30, uint.Parse(col[4+pos]));
                        tAct.openTime.Add(time);
                    }
                    tAct.strDesc = StringUtil.GetInstance().GetString(30, uint.Parse(col[4+pos]));

                    // Activities are keyed by type for FindActivity and GetSinewNum; a repeated
                    // type in the file throws.
                    m_dicActivity.Add(tAct.cType, tAct);
                }
            }
        }

        /// <summary>
        /// Clears and refills dicTCost from the '#'-prefixed rows of data/Xunbao, keyed by the
        /// count in column 1. GetTreasureData indexes this table, and GetOnLightsNum and
        /// GetSameMultiTimes walk it in the dictionary's enumeration order.
        /// </summary>
        private void LoadTreasureData() 
        {
            if (dicTCost.Count > 0)
            {
                dicTCost.Clear();
            }

            string[] second = LoadFile("data/Xunbao");
            for (int i = 0; i < second.Length; i++)
            {
                if (!string.IsNullOrEmpty(second[i]) &&
                     second[i].StartsWith("#"))
                {
                    string[] col = Regex.Split(second[i], "\\s+");
                    tagTreasure tmp = new tagTreasure();

                    tmp.times = ushort.Parse(col[1]);
                    tmp.diaCost = ushort.Parse(col[2]);
                    tmp.baseOutGold = uint.Parse(col[3]);
                    // InvariantCulture fixes '.' as the decimal separator whatever the device
                    // locale, so a value such as 1.5 is not misread where the locale uses a comma.
                    tmp.multiNum = float.Parse(col[4], CultureInfo.InvariantCulture);

                    dicTCost.Add(tmp.times, tmp);
                }
            }   
        }

        // Vip
        private void LoadVip()
        {
            // VIP rows: level, exp to the next level, price, offer price, then the diamond,
            // box-buy, treasure-hunt, lottery, friend, bless and union-mend limits in columns 4 to
            // 10. A box count follows in column 11.
            string[] vip = LoadFile("data/vip");
            for (int i = 0; i < vip.Length; i++)
            {
                if (!string.IsNullOrEmpty(vip[i]) &&
                    !vip[i].StartsWith("#"))
                {
                    string[] col = Regex.Split(vip[i], "\\s+");

                    tagVIP stVip = new tagVIP();
                    stVip.nVip = ushort.Parse(col[0]);
                    stVip.nUpExp = uint.Parse(col[1]);
                    stVip.nPrice = uint.Parse(col[2]);
                    stVip.nOffPrice = uint.Parse(col[3]);
                    stVip.diaTimes = ushort.Parse(col[4]);
                    stVip.buyBoxTimes = ushort.Parse(col[5]);
                    stVip.xbTimes = ushort.Parse(col[6]);
                    stVip.lotteryTime = ushort.Parse(col[7]);
                    stVip.friendLimit = ushort.Parse(col[8]);
                    stVip.blessLimit = ushort.Parse(col[9]);
                    stVip.unionMendLimit = ushort.Parse(col[10]);
                    // The description comes from StringUtil table 18 keyed by VIP level. Literal
                    // backslash-n sequences in that text are turned into real line breaks.
                    stVip.strInfo = StringUtil.GetInstance().GetString(18, (uint)stVip.nVip);
                    stVip.strInfo = stVip.strInfo.Replace("\\n", "\n");
                    stVip.bBuy = 0;
                    ushort boxnum = ushort.Parse(col[11]);
                    // Each box entry takes three columns (place, goods ID, count) starting at
                    // column 12. With boxnum = 2 they fill columns 12-14 and 15-17.
                    for (ushort j = 0; j < boxnum; j++)
                    {
                         tagVIPBox stBox = new tagVIPBox();
                         stBox.place = ushort.Parse(col[12 + 3*j]);
                         stBox.goodsID = uint.Parse(col[13 + 3*j]);
                         stBox.count = uint.Parse(col[14 + 3*j]);
                         stVip.boxGoodsList.Add(stBox);
                    }
                    // Keyed by VIP level. FindVip returns null for a level with no row, and most
                    // of the VIP getters below turn that into a default value.
                    m_dicVip.Add(stVip.nVip, stVip);
                }
            }

        }

        // 充值
        void LoadMoneyThings() 
        {
            // Splits data/ViperMoneyToUs into charge tiers ('$' rows) and return tiers ('@' rows).
            // Rows with neither marker are ignored. Both dictionaries are cleared together, so a
            // reload replaces both.
            string[] second = LoadFile("data/ViperMoneyToUs");
            if (d_dicCharge.Count > 0 || a_dicReturn.Count > 0)
            {
                d_dicCharge.Clear();
                a_dicReturn.Clear();
            }
            for (int i = 0; i < second.Length; i++)
            {
                if (!string.IsNullOrEmpty(second[i]) &&
                    !second[i].StartsWith("#"))
                {
                    string[] col = Regex.Split(second[i], "\\s+");
                    if (second[i].StartsWith("$"))
                    {
                        // Column 0 is the marker. '$' rows list diamond before money, while '@'
                        // rows list money before diamond, so the two kinds do not share a column
                        // order.
                        data4Vip data = new data4Vip();
                        data.num = byte.Parse(col[1]);
                        data.diamond = uint.Parse(col[2]);
                        data.money = uint.Parse(col[3]);

                        d_dicCharge.Add(data.num, data);
                    }
                    else if (second[i].StartsWith("@"))
                    {
                        data4Vip data = new data4Vip();
                        data.num = byte.Parse(col[1]);
                        data.money = uint.Parse(col[2]);
                        data.diamond = uint.Parse(col[3]);

                        a_dicReturn.Add(data.num, data);
                    }
                }
            }
        }

        // achievedata
        void LoadAchieveData()
        {
            // Reloads a_dicAch from data/AchievementData: level, exp needed, designation text from
            // StringUtil table 22, and three advance values. GetAchieveData(ref) walks these
            // entries in enumeration order and adds up upExp, so the row order is the order in
            // which levels are crossed.
            string[] second = LoadFile("data/AchievementData");
            if (a_dicAch.Count > 0)
                a_dicAch.Clear();

            for (int i = 0, length = second.Length; i < length; i++)
            {
                if (!string.IsNullOrEmpty(second[i]) &&
                    !second[i].StartsWith("#"))
                {
                    string[] col = Regex.Split(second[i], "\\s+");
                    AchieveData aData = new AchieveData(); 
                    aData.aLevel = byte.Parse(col[0]);
                    aData.upExp = uint.Parse(col[1]);
                    aData.designation = StringUtil.GetInstance().GetString(22, uint.Parse(col[2]));
                    aData.advanceJS = ushort.Parse(col[3]);
                    aData.advanceXS = ushort.Parse(col[4]);
                    aData.advanceHQ = ushort.Parse(col[5]);

                    a_dicAch.Add(aData.aLevel, aData);
                }
            }
        }

        /// <summary>
        /// Groups the invite-return quests by the type in column 0. Progress and claim state start
        /// at 0, and each group's list is then sorted by tScale.
        /// </summary>
        void LoadFriendInviteReturnQuest()
        {
            if (m_mapFReturn.Count > 0)
                m_mapFReturn.Clear();

            string[] _ivi = LoadFile("Data/quest_IviCharge");
            for (int i = 0, length = _ivi.Length; i < length; i++)
            {
                if (!string.IsNullOrEmpty(_ivi[i]) &&
                    !_ivi[i].StartsWith("#"))
                {
                    string[] col = Regex.Split(_ivi[i], "\\s+");

                    BaseDef.FinviteReturn tagiR = new BaseDef.FinviteReturn();
                    tagiR.fiQuestType = byte.Parse(col[0]);
                    tagiR.icon = col[1];
                    tagiR.tScale = uint.Parse(col[2]);
                    tagiR.curScale = 0;
                    tagiR.gotState = 0;
                    tagiR.decTextID = uint.Parse(col[3]);
                    ushort _lenth = ushort.Parse(col[4]);
                    // Reward pairs start at column 5. With a count of 2 they are read from columns
                    // 5-6 and 7-8.
                    for (ushort j = 0; j < _lenth; j++)
                    {
                        BaseDef.tagDropGoods drop = new BaseDef.tagDropGoods();
                        drop.nGoodsID = uint.Parse(col[5 + 2 * j]);
                        drop.nCount = uint.Parse(col[6 + 2 * j]);

                        tagiR.rewardList.Add(drop);
                    }

                    // The first row of a type creates its list; later rows of that type are
                    // appended in file order until the sort below.
                    if (m_mapFReturn.ContainsKey(tagiR.fiQuestType))
                    {
                        m_mapFReturn[tagiR.fiQuestType].Add(tagiR);
                    }
                    else
                    {
                        List<BaseDef.FinviteReturn> list = new List<BaseDef.FinviteReturn>();
                        list.Add(tagiR);
                        m_mapFReturn.Add(tagiR.fiQuestType, list);
                    }
                }
            }
            // After this sort each list ascends by tScale. InitAllFriendInviteChargeQuest maps
            // claim bit i to position i of this sorted order, not to the file order.
            foreach (List<BaseDef.FinviteReturn> fReturn in m_mapFReturn.Values)
            {
                fReturn.Sort(SortFunc4M_mapfReturn);
            }
        }

        /// <summary>
        /// Rebuilds olRewardList from the stream: a count, then for each entry a wait time and its
        /// goods pairs. olrID is the 0-based position, and TagOnlineRewardSucess relies on this
        /// when it looks up olrID - 1. SetOnlineRewardState multiplies canGetTime by 60 and
        /// compares it with seconds, so the value is handled as minutes.
        /// </summary>
        private void DecodeOnlineRewardData(UMessage msg)
        {
            if (olRewardList.Count > 0)
            {
                olRewardList.Clear();
            }
            ushort _tLength = msg.ReaduShort();
            for (ushort i = 0; i < _tLength; i++)
            {
                tagOnlineReward _tagoReward = new tagOnlineReward();
                _tagoReward.olrID = i;

                _tagoReward.canGetTime = msg.ReaduShort();
                
                ushort lenth = msg.ReaduShort();
                for (ushort j = 0; j < lenth; j++)
                {
                    BaseDef.tagDropGoods stag = new BaseDef.tagDropGoods();
                    stag.nGoodsID = msg.ReadUInt();
                    stag.nCount = msg.ReadUInt();
                    _tagoReward.rwGoodsList.Add(stag);
                }
                _tagoReward.gotState = 0;
                olRewardList.Add(_tagoReward);
            }
        }

        /// <summary>
        /// Reads the reward block in a fixed order. Each section must be consumed in full,
        /// including the discarded daily-flag section, or every later read would start at the wrong
        /// offset. The seven-day, daily, level and lottery collections are cleared first, so the
        /// server data replaces what LoadSevenLogin read from files.
        /// </summary>
        public void DecodeAllReward(UMessage msg)
        {
            m_mapSevenLogin.Clear();

            int nSevenNum = msg.ReaduShort();
            // Seven-day entries carry no day field; days are numbered 1..n by their position in
            // the stream.
            for (uint i = 1; i <= nSevenNum; i++)
            {
                SevenLogin item = new SevenLogin();
                item.nDay = i;

                int nLen = msg.ReaduShort();
                for (int n = 0; n < nLen; n++)
                {
                    BaseDef.tagDropGoods goods = new BaseDef.tagDropGoods();
                    goods.nGoodsID = msg.ReadUInt();
                    goods.nCount = msg.ReadUInt();
                    item.listGoods.Add(goods);
                }

                m_mapSevenLogin.Add(item.nDay, item);
            }

            m_listDailyLogin.Clear();

            nSevenNum = msg.ReaduShort();
            // Daily entries are also numbered 1..n by position. This is the nDay that
            // ResetDailyReward matches against the weekday.
            for (uint i = 1; i <= nSevenNum; i++)
            {
                DailyLogin item = new DailyLogin();
                item.nDay = i;

                ushort len = msg.ReaduShort();
                // Each goods pair read overwrites stGoods, so an entry keeps only the last pair
                // sent for it.
                for (ushort num = 0; num < len; num++)
                {
                    item.stGoods.nGoodsID = msg.ReadUInt();
                    item.stGoods.nCount = msg.ReadUInt();
                }

                m_listDailyLogin.Add(item);
            }
            
            //操作nDayFlag，以确定是否领过每日签到(未启用)
            ushort _tLength = msg.ReaduShort();
            // The values in this section go only into locals, so it is read and discarded. Reading
            // it is what puts the stream in the right place for the level section.
            for (ushort i = 0; i < _tLength; i++)
            {
                msg.ReaduShort();
                ushort len = msg.ReaduShort();
                for (ushort j = 0; j < len; j++)
                {
                    BaseDef.tagDropGoods temp = new BaseDef.tagDropGoods();
                    temp.nGoodsID = msg.ReadUInt();
                    temp.nGoodsID = msg.ReadUInt();
                }
            }
            
            //操作nLevelFlag(未启用)
            m_listLevel.Clear();
            
            _tLength = msg.ReaduShort();

            for (ushort i = 0; i < _tLength; i++)
            {
                SevenLogin item = new SevenLogin();
                // Unlike seven-day entries, level entries send their threshold explicitly.
                item.nDay = msg.ReaduShort();

                int nLen = msg.ReaduShort();
                for (int n = 0; n < nLen; n++)
                {
                    BaseDef.tagDropGoods goods = new BaseDef.tagDropGoods();
                    goods.nGoodsID = msg.ReadUInt();
                    goods.nCount = msg.ReadUInt();
                    item.listGoods.Add(goods);
                }

                m_listLevel.Add(item);
            }

            m_dicLottryPrice.Clear();
            _tLength = msg.ReaduShort();
            for (ushort i = 0; i < _tLength; i++)
            {
                ushort temp = msg.ReaduShort();
                // The key is i + 1, so the first price read is stored under key 1.
                // GetNowLotteryPrice looks prices up by such a 1-based key.
                m_dicLottryPrice.Add((ushort)(i + 1), temp);
            }
            // The shop reader consumes its own part of the same message here, so that call has to
            // stay between the lottery prices and the gamble values.
            ShopDataReader.GetInstance().DecodeShopData(msg);

            gamebleBaseMulti = msg.ReadSingle();
            // Gamble costs are appended to gamebleCostList without clearing it first.
            ushort _tCount = msg.ReaduShort();
            for (int i = 0; i < _tCount; i++)
            {
                gamebleCostList.Add(msg.ReaduShort());
            }

            // The online-reward, march and cross-server VIP blocks follow in exactly this order,
            // and then the four uint ending times.
            DecodeOnlineRewardData(msg);
            DecodeFuryMarchData(msg);
            DecodeServerVipData(msg);

            // 限时活动的结束时间: 狂暴转盘, 迎财神, 讨饭, 欢乐礼包
            furyRoll_EndingTime = msg.ReadUInt();
            moneyGod_EndingTime = msg.ReadUInt();
            furyMarch_EndingTime = msg.ReadUInt();
            happyGift_EndingTime = msg.ReadUInt();
        }

        /// <summary>
        /// Reads three march sections. Goods pairs go into marchItemList, (key, value) pairs into
        /// marchMultiCost, and a plain list of costs into marchJoinCost keyed by position 0..n-1.
        /// That position key is what HasFreeMarchTimes and GetMarchJoinCost index with marchTimes.
        /// </summary>
        private void DecodeFuryMarchData(UMessage msg)
        {
            // 讨饭活动
            ushort _tLength = msg.ReaduShort();
            marchItemList.Clear();
            for (int i = 0; i < _tLength; i++)
            {
                BaseDef.tagDropGoods goods = new BaseDef.tagDropGoods();
                goods.nGoodsID = msg.ReadUInt();
                goods.nCount = msg.ReadUInt();
                marchItemList.Add(goods);
            }

            _tLength = msg.ReaduShort();
            marchMultiCost.Clear();
            for (int i = 0; i < _tLength; i++)
            {
                ushort key = msg.ReaduShort();
                ushort value = msg.ReaduShort();
                marchMultiCost.Add(key, value);
            }

            _tLength = msg.ReaduShort();
            marchJoinCost.Clear();
            for (int i = 0; i < _tLength; i++)
            {
                ushort value = msg.ReaduShort();
                marchJoinCost.Add((ushort)i, value);
            }
        }

        /// <summary>
        /// Each entry is a fixed block of Marshal.SizeOf(serverVipData) bytes that BytesToStruct
        /// turns into the struct, so the struct's marshalled layout has to match the bytes being
        /// sent. Entries are keyed by position, and GetMarchLimitTime looks them up with the
        /// player's VIP level.
        /// </summary>
        private void DecodeServerVipData(UMessage msg)
        {
            //解析横跨服的数据
            m_dicServerVip.Clear();
            ushort _len = msg.ReaduShort();
            for (ushort i = 0; i < _len; i++)
            {
                serverVipData stag = new serverVipData();
                int length = Marshal.SizeOf(stag);
                byte[] temp = msg.ReadBytes(length);
                stag = (serverVipData)ClientTool.getClientTool().BytesToStruct(temp, stag.GetType());
                m_dicServerVip.Add(i, stag);
            }
        }
        #endregion

        /// <summary>
        /// Uses the Activity_Type value as a bit mask over Game's uActivityConfig. The activity
        /// counts as open when any of the mask's bits is set.
        /// </summary>
        public bool IsTagActivityOpen(Activity_Type type)
        {
            if ((Game.GetInstance().uActivityConfig & (uint)type) != 0)
            {
                return true;
            }

            return false;
        }

        #region 讨饭

        public byte marchReward;
        /// <summary>
        /// marchTimes is the index into marchJoinCost; TweentyFourReset zeroes it together with
        /// marchReward.
        /// </summary>
        public ushort marchTimes;

        public List<BaseDef.tagDropGoods> marchItemList = new List<BaseDef.tagDropGoods>();
        public Dictionary<ushort, ushort> marchMultiCost = new Dictionary<ushort, ushort>();
        public Dictionary<ushort, ushort> marchJoinCost = new Dictionary<ushort, ushort>();

        /// <summary>
        /// True only when marchTimes has its own cost entry and that cost is 0; the &lt;= 0 test on
        /// an unsigned value means equal to 0. A count beyond the end of the table is never free.
        /// </summary>
        public bool HasFreeMarchTimes()
        {
            if (marchJoinCost.ContainsKey(marchTimes))
                if (marchJoinCost[marchTimes] <= 0)
                    return true;

            return false;
        }

        /// <summary>
        /// Returns the cost for marchTimes, or, for counts past the table, the cost at the key the
        /// dictionary lists last. With costs 0, 10, 20 decoded at keys 0-2, marchTimes 1 gives 10
        /// and marchTimes 5 gives 20. An empty table makes keys[keys.Count - 1] throw.
        /// </summary>
        public uint GetMarchJoinCost()
        {
            List<ushort> keys = new List<ushort>(marchJoinCost.Keys);
            if (marchJoinCost.ContainsKey(marchTimes))
                return marchJoinCost[marchTimes];

            return marchJoinCost[keys[keys.Count - 1]];
        }

        public bool IsDiaEnough4March()
        {
            // Compares the player's held quantity of goods 50003 with the current join cost from
            // GetMarchJoinCost; an equal amount is enough.
            uint dia = Game.GetInstance().mainShape.FindGoodsINResPkg(50003);
            uint cost = GetMarchJoinCost();
            if (dia < cost)
                return false;

            return true;
        }
        #endregion
        /// <summary>
        /// Like the two finders after it, this returns null for an unknown ID instead of throwing
        /// the way the dictionary indexer would.
        /// </summary>
        public CQuest FindQuest(int nID)
        {
            if (m_mapQuest.ContainsKey(nID))
            {
                return m_mapQuest[nID];
            }
            return null;
        }

        public CQuestEx FindDailyQuest(int nID)
        {
            if (m_mapDailyQuest.ContainsKey(nID))
            {
                return m_mapDailyQuest[nID];
            }
            return null;
        }

        public CQuestEx FindOtherQuest(int nID)
        {
            if (m_mapOtherQuest.ContainsKey(nID))
            {
                return m_mapOtherQuest[nID];
            }
            return null;
        }

        /// <summary>
        /// Other quests are checked before daily ones, so an ID present in both maps updates only
        /// the other quest. An ID in neither map is ignored.
        /// </summary>
        public void UpdateOtherQuest(int nID, int nCurScale)
        {
            CQuestEx qe = FindOtherQuest(nID);
            if(qe == null)
                qe = FindDailyQuest(nID);
            if (qe != null)
            {
                qe.nCurScale = nCurScale;
            }
        }

        #region 开启宝箱
        /// <summary>
        /// Linear search by the box's goods ID. The first match wins, and null means no box with
        /// that ID was loaded.
        /// </summary>
        public OpenBox FindBox(uint nGoodsID)
        {
            OpenBox box = null;
            for (int i = 0; i < m_listOpenBox.Count; i++)
            {
                if(m_listOpenBox[i].nBoxID == nGoodsID)
                {
                    box = m_listOpenBox[i];
                    break;
                }
            }

            return box;
        }

        /// <summary>
        /// An unknown box is ignored, and reads of it keep returning the default from GetBoxTimes.
        /// </summary>
        public void UpdateBox(uint nGoodsID, ushort nTimes)
        {
            OpenBox box  = FindBox(nGoodsID);
            if(box != null)
            {
                box.nRemaidTimes = nTimes;
            }
        }

        /// <summary>
        /// An unknown box reports 10, the starting count that LoadSevenLogin and ResetData assign.
        /// </summary>
        public ushort GetBoxTimes(uint nGoodsID)
        {
            OpenBox box = FindBox(nGoodsID);
            if(box != null)
            {
                return box.nRemaidTimes;
            }
            return 10;
        }
        #endregion

        /// <summary>
        /// Counts the distinct multiNum runs in enumeration order up to the first entry whose
        /// multiNum is at least the argument. With multipliers 1, 1, 2, 2, 3 and an argument of 2,
        /// the count rises from 1 to 2 at the first 2 and the loop stops there, giving 2; an
        /// argument of 3 gives 3. If no entry reaches the argument, the result is the total number
        /// of runs. An empty dicTCost throws at pre_list[0].
        /// </summary>
        public int GetOnLightsNum(float multiNum) 
        {
            int counter = 1;

            List<ushort> pre_list = new List<ushort>(dicTCost.Keys);
            float preMultiNum = dicTCost[pre_list[0]].multiNum;

            foreach (KeyValuePair<ushort, tagTreasure> cost in dicTCost)
            {
                if (preMultiNum != cost.Value.multiNum)
                {
                    counter++;
                }

                if (cost.Value.multiNum >= multiNum)
                {
                    break;
                }
                preMultiNum = cost.Value.multiNum;
            }

            return counter;
        }

        /// <summary>
        /// Returns how many entries share multiNum exactly, and sets index to the 1-based position,
        /// among those entries, of the one whose times equals number. With multipliers 1, 1, 2, 2,
        /// 2 for times 1-5, the arguments (2, 4) give 3 with index 2. index is left unchanged when
        /// no entry matches number.
        /// </summary>
        public ushort GetSameMultiTimes(float multiNum, ushort number, ref int index) 
        {
            ushort counter = 0;
            foreach (KeyValuePair<ushort, tagTreasure> cost in dicTCost)
            {
                if (cost.Value.multiNum == multiNum)
                {
                    counter ++;

                    if (cost.Value.times == number)
                    {
                        index = counter;
                    }
                }
            }
            return counter;
        }

        #region 关卡
        /// <summary>
        /// Merges by goods ID: a match ends the scan before anything is added, so only an ID not
        /// yet in stGate.listgoods is appended.
        /// </summary>
        public void AddGateGoods(BaseDef.tagDropGoods st)
        {
            for (int i = 0; i < stGate.listgoods.Count; i++)
            {
                BaseDef.tagDropGoods temp = stGate.listgoods[i];
                if (temp.nGoodsID == st.nGoodsID)
                {
                    temp.nCount += st.nCount;
                    return;
                }
            }
            stGate.listgoods.Add(st);
        }

        /// <summary>
        /// Returns the stars gained against the current gate's recorded stars and moves on to the
        /// next gate. From nCurStar 3, a call with 5 returns 2, adds 2 to GT4's wUseStar, stores 5
        /// as current, raises nMaxStar only if 5 is above it, and increments nGateID.
        /// </summary>
        public int UpdateGate(ushort nStar)
        {
            int star = nStar - stGate.nCurStar;

            stGate.nCurStar = nStar;
            if (nStar > stGate.nMaxStar)
                stGate.nMaxStar = nStar;

            stGate.nGateID++;

            Singleton<GT4>.GetInstance().wUseStar += (ushort)star;
            return star;
        }

        public tagActivity FindActivity(byte ctype)
        {
            tagActivity tact = null;
            if (m_dicActivity.ContainsKey(ctype))
            {
                tact = m_dicActivity[ctype];
            }

            return tact;
        }

        public tagVIP FindVip(ushort nLvl)
        {
            if (m_dicVip.ContainsKey(nLvl))
            {
                return m_dicVip[nLvl];
            }
            return null;
        }

        /// <summary>
        /// Uses the player's VIP level as the key into the cross-server VIP entries, which are
        /// keyed by decode position. A level beyond the decoded range gives 0.
        /// </summary>
        public ushort GetMarchLimitTime() 
        {
            ushort vip = Game.GetInstance().mainShape.tagPPty.wVIP;
            if (m_dicServerVip.ContainsKey(vip))
            {
                return  m_dicServerVip[vip].wMarchTimes;
            }
            return 0;
        }


        /// <summary>
        /// The parameterless overloads in this group pass the player's current VIP level. A level
        /// without a VIP row yields 0.
        /// </summary>
        public ushort GetBlessLimitTime()
        {
            return GetBlessLimitTime(Game.GetInstance().mainShape.tagPPty.wVIP);
        }
        public ushort GetBlessLimitTime(ushort nLvl)
        {
            tagVIP vip = FindVip(nLvl);
            if (vip != null)
            {
                return vip.blessLimit;
            }
            return 0;
        }

        public short GetVipBuyBoxTime()
        {
            return GetVipBuyBoxTime(Game.GetInstance().mainShape.tagPPty.wVIP);
        }
        /// <summary>
        /// buyBoxTimes is narrowed to short, so a value above 32767 would come back negative.
        /// </summary>
        public short GetVipBuyBoxTime(ushort nLvl)
        {
            tagVIP vip = FindVip(nLvl);
            if (vip != null)
            {
                return (short)vip.buyBoxTimes;
            }
            return 0;
        }
        /// <summary>
        /// Reads the current VIP level's union-mend limit, or 0 when that level has no VIP row.
        /// </summary>
        public ushort GetUnionMendLimitTime()
        {
            tagVIP vip = FindVip(Game.GetInstance().mainShape.tagPPty.wVIP);
            if (vip != null)
            {
                return vip.unionMendLimit;
            }
            return 0;
        }

        /// <summary>
        /// Finds the first unclaimed time slot of activity 5 that contains the current server time,
        /// and returns that slot's reward from ActivityRewardReader. FindActivity returns null when
        /// type 5 was not loaded, and tAct is used without a check.
        /// </summary>
        public uint GetSinewNum() 
        {
            tagActivity tAct = FindActivity(5);
            DateTime tNow = Game.GetInstance().GetServerTime();
            DateTime begin = new DateTime();
            DateTime end = new DateTime();
            for(int i =0; i < tAct.openTime.Count;++i)
            {
                // A slot is used only if its text is longer than 4 characters and its bit i in
                // sinewState is clear. The first 5 characters are the start and the last 5 the
                // end, so "12:00-14:00" gives 12:00 to 14:00 today, with the end excluded.
                if(tAct.openTime[i].Length > 4 && (Game.GetInstance().mainShape.sinewState & (1<<i)) == 0)
                {
                    string strBegin = tAct.openTime[i].Substring(0, 5);
                    string strEnd = tAct.openTime[i].Substring(tAct.openTime[i].Length - 5);

                    begin = GetFormatTime(strBegin);
                    end = GetFormatTime(strEnd);

                    if(tNow >= begin && tNow < end)
                    {
                        // The reward list for activity 5 is indexed by the same slot i, so it
                        // needs at least as many entries as openTime.
                        return ActivityRewardReader.GetInstance().GetActRewardList(5)[i];
                    }
                }
            }
            return 0;
        }

        // VIP相关，目前暂时放在这里
        public ushort GetNowLotteryPrice()
        {
            tagVIP vip = FindVip(Game.GetInstance().mainShape.tagPPty.wVIP);
            if (vip == null)
            {
                Debug.LogError("Vip数据出错！");
                return 0;
            }
            
            // The key is the limit minus dwVipLotTimes, plus 1. With lotteryTime 10 and
            // dwVipLotTimes 7 the lookup key is 4. A result below zero wraps when cast to ushort
            // and then finds no price, giving 0.
            int nAvailTimes = vip.lotteryTime - Game.GetInstance().mainShape.dwVipLotTimes;
            ushort n = (ushort)(nAvailTimes + 1);
            
            if (m_dicLottryPrice.ContainsKey(n))
            {
                return m_dicLottryPrice[n];
            }

            return 0;
        }
        public void UpdateVip(ushort nLvl, byte bBuy)
        {
            tagVIP vip = FindVip(nLvl);
            if(vip != null)
            {
                vip.bBuy = bBuy;
            }
        }

        /// <summary>
        /// Falls back to 5 when the player's VIP level has no row.
        /// </summary>
        public ushort GetMaxDiamondTimes()
        {
            tagVIP vip = FindVip(Game.GetInstance().mainShape.tagPPty.wVIP);
            if (vip != null)
            {
                return vip.diaTimes;
            }
            return 5;
        }

        /// <summary>
        /// True when treasure-hunt attempts remain, or when stTreasure.mapPatch has reached
        /// GlobalConfig's baseComNum; either condition on its own is enough.
        /// </summary>
        public bool CanDoXBOrComPatch()
        {
            if (GetAvilibleTreasureTimes() > 0)
            {
                return true;
            }

            if (stTreasure.mapPatch >= Singleton<GlobalConfig>.GetInstance().baseComNum)
            {
                return true;
            }

            return false;
        }

        public ushort GetXBTimes(ushort nlevel)
        {
            tagVIP vip = FindVip(nlevel);
            if (vip != null)
            {
                return vip.xbTimes;
            }

            return 0;
        }

        /// <summary>
        /// Remaining attempts are the VIP level's xbTimes minus the attempts already used, floored
        /// at 0. With xbTimes 5 and 7 used this gives 0, not -2.
        /// </summary>
        public int GetAvilibleTreasureTimes()
        {
            int nRemindTimes = (int)GetXBTimes(Game.GetInstance().mainShape.tagPPty.wVIP) - stTreasure.times;
            if (nRemindTimes >= 0)
            {
                return nRemindTimes;
            }
            return 0;
        }

        /// <summary>
        /// Clamps the requested count to Count - 1 before the lookup. With 10 entries, a request of
        /// 15 becomes 9. The result is null when the clamped value is not a key. With an empty
        /// table the clamp wraps to 65535, which then finds nothing.
        /// </summary>
        public tagTreasure GetTreasureData(ushort time) 
        {
            tagTreasure data = null;

            if (time >= dicTCost.Count)
            {
                time = (ushort)(dicTCost.Count - 1);
            }
            
            if (dicTCost.ContainsKey(time))
            {
                dicTCost.TryGetValue(time, out data); 
            }

            return data;
        }
        #endregion

        #region 奖励
        /// <summary>
        /// True when some seven-day entry with a day up to nSevenTotal still has its bit (day - 1)
        /// clear in nSevenFlag. With nSevenTotal 3 and a flag of 0b011, day 3 checks bit 2, finds
        /// it clear, and returns true.
        /// </summary>
        public bool RewardRemarkSeven()
        {
            foreach (KeyValuePair<uint, SevenLogin> data in m_mapSevenLogin)
            {
                if (data.Key <= nSevenTotal)
                {
                    int day = (int)data.Key;
                    if ((1 << (day - 1) & nSevenFlag) == 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        
        /// <summary>
        /// Linear search by nDay; null when no daily entry has that day.
        /// </summary>
        public DailyLogin FindDailyLogin(uint nDay)
        {
            for (int i = 0; i < m_listDailyLogin.Count; i++)
            {
                if (m_listDailyLogin[i].nDay == nDay)
                {
                    return m_listDailyLogin[i];
                }
            }
            return null;
        }

        /// <summary>
        /// A daily entry in cState 0 or 2 counts as needing attention. ResetData sets every entry
        /// to 3, and ResetDailyReward sets today's entry back to 0.
        /// </summary>
        public bool RewardRemarkDaily()
        {
            for (int i = 0; i < m_listDailyLogin.Count; i++)
            {
                if (m_listDailyLogin[i].cState == 0 || m_listDailyLogin[i].cState == 2)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// An entry qualifies once the player's level reaches its nDay threshold and bit i of
        /// nLevelFlag, for list position i, is still clear.
        /// </summary>
        public bool RewardRemarkLevel()
        {
            for (int i = 0; i < m_listLevel.Count; i++)
            {
                if (Game.GetInstance().mainShape.tagPPty.wLevel >= m_listLevel[i].nDay)
                {
                    int nDay = i + 1;
                    if ((1 << (nDay - 1) & nLevelFlag) == 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Counts the box types for which the player holds at least one box and at least one
        /// matching key. The result is a count, not a flag.
        /// </summary>
        public int RewardRemarkBox()
        {
            int nRemain = 0;
            for (int i = 0; i < m_listOpenBox.Count; i++)
            {
                uint boxNum = Game.GetInstance().mainShape.GetGoodsTotalNum(m_listOpenBox[i].nBoxID);
                uint keyNum = Game.GetInstance().mainShape.GetGoodsTotalNum(m_listOpenBox[i].nKeyID);
                if (boxNum > 0 && keyNum > 0)
                {
                    nRemain++;
                }
            }

            return nRemain;
        }

        /// <summary>
        /// Checks run in order and stop at the first true one. CanGetOnlineReward runs last and
        /// also rewrites the online-reward states through SetOnlineRewardState.
        /// </summary>
        public bool RewardCanRemark()
        {
            if (RewardRemarkSeven())
            {
                return true;
            }
            if (RewardRemarkDaily())
            {
                return true;
            }
            if (RewardRemarkLevel())
            {
                return true;
            }
            if (RewardRemarkBox() > 0)
            {
                return true;
            }
            //add online  reward
            if(CanGetOnlineReward())
            {
                return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// A quest counts only when its local progress has reached its target and the player holds
        /// a matching quest that is not complete. Quests the player does not hold are not counted.
        /// </summary>
        public bool QuestOtherRemark()
        {
            foreach (KeyValuePair<int, CQuestEx> quest in m_mapOtherQuest)
            {
                if (quest.Value.nCurScale >= quest.Value.nScale)
                {
                    BaseDef.tagQuest q = Game.GetInstance().mainShape.FindQuest(quest.Key);
                    if (q != null && !q.bComplete)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #region 成就
        /// <summary>
        /// Walks the levels, adding each upExp to usedPoint while the player's points still cover
        /// it. The caller's starting usedPoint is included in every comparison. With thresholds of
        /// 100, 200 and 300 at levels 1-3, 350 points and usedPoint 0, the walk stops at level 3,
        /// so the level-2 data is returned and usedPoint ends at 300.
        /// </summary>
        public AchieveData GetAchieveData(ref uint usedPoint)
        {
            AchieveData aData = null;
            uint haveAchievePoint = Game.GetInstance().mainShape.dwAchievePoint;
            byte aLevel = 0;

            foreach (var data in a_dicAch)
            {
                if (haveAchievePoint < data.Value.upExp + usedPoint)
                    break;
                else
                    ++aLevel;

                usedPoint += data.Value.upExp;
            }
            
            List<byte> pre_list = new List<byte>(a_dicAch.Keys);
            // aLevel counts the entries passed, so when every threshold is met it can exceed the
            // highest key; it is clamped to the key listed last. An empty table throws here, and a
            // level with no key, such as 0 when keys start at 1, returns null.
            aLevel = aLevel > pre_list[pre_list.Count - 1] ? pre_list[pre_list.Count - 1] : aLevel;

            a_dicAch.TryGetValue(aLevel, out aData); 

            return aData;
        }

        public AchieveData GetAchieveData(byte level)
        {
            AchieveData aData = null;

            a_dicAch.TryGetValue(level, out aData);

            return aData;
        }
        #endregion
        
        /// <summary>
        /// Below player level 10 this never reports pending daily quests. Above it, the same
        /// progress-and-incomplete test as QuestOtherRemark is used.
        /// </summary>
        public bool QuestDailyRemark()
        {
            if (Game.GetInstance().mainShape.tagPPty.wLevel < 10)
                return false;

            foreach (KeyValuePair<int, CQuestEx> quest in m_mapDailyQuest)
            {
                if (quest.Value.nCurScale >= quest.Value.nScale)
                {
                    BaseDef.tagQuest q = Game.GetInstance().mainShape.FindQuest(quest.Key);
                    if (q != null && !q.bComplete)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Each requirement applies only when it is above 0. The player needs the level, military
        /// rank and VIP level, and must have completed the dungeon; failing any one check closes
        /// the quest.
        /// </summary>
        public bool IsTagDailyQuestOpen(CQuestEx cQuest)
        {
            MainPlayer player = Game.GetInstance().mainShape;

            if (cQuest.uPlayerLevel > 0 &&
                player.tagPPty.wLevel < cQuest.uPlayerLevel)
            {
                return false;
            }

            if (cQuest.uMilitaryRank > 0 &&
                player.tagPPty.wMilitaryRank < cQuest.uMilitaryRank)
            {
                return false;
            }

            if (cQuest.cVip > 0 &&
                player.tagPPty.wVIP < cQuest.cVip)
            {
                return false;
            }

            if (cQuest.nDungeonID > 0 && 
                !DungeonDataReader.GetInstance().IsCompleteDungeon(cQuest.nDungeonID))
            {
                return false;
            }

            return true;
        }

        #region Tag预览界面参数
        /// <summary>
        /// Chooses the highlight index for the reward preview page in cRewardPagePre. Pages 1, 3
        /// and 6 have their own calculations, and any other page, including 2, gets 0.
        /// </summary>
        public int GetTagRewardTypeIndex()
        {
            byte PickPage = UIFactory.cRewardPagePre;
            int index = 0;
            switch (PickPage)
            {
                case 1:
                    index = GetNowSevenRewardIndex();
                    break;
                case 3:
                    index = GetNowLevelRewardIndex();
                    break;
                case 6:
                    index = GetNowOnlineRewardIndex();
                    break;
                case 2:
                    break;
            }
            return index;
        }

        /// <summary>
        /// Returns the first level entry whose claim bit is clear, or the entry count when all bits
        /// are set. With 5 entries and a flag of 0b0111 it returns 3; with all five bits set it
        /// returns 5; with no entries it returns 0.
        /// </summary>
        private int GetNowLevelRewardIndex()
        {
            int nIndex = 0;
            for (int i = 0, length = m_listLevel.Count; i < length; i++)
            {
                if ((1 << i & nLevelFlag) > 0)
                    nIndex = i + 1;
                if ((1 << i & nLevelFlag) <= 0)
                    return i;
            }
            return nIndex;
        }

        /// <summary>
        /// Same rule as the level index, applied to the nSevenFlag bits of the seven-day entries.
        /// </summary>
        private int GetNowSevenRewardIndex()
        {
            int nIndex = 0;
            for (int i = 0; i < m_mapSevenLogin.Count; i++)
            {
                if ((1 << i & nSevenFlag) > 0)
                    nIndex = i + 1;
                if ((1 << i & nSevenFlag) <= 0)
                    return i;
            }
            return nIndex;
        }

        /// <summary>
        /// Returns the first entry in CAN_GET, or one past the last HAVE_GOT entry seen before it
        /// when nothing can be claimed.
        /// </summary>
        private int GetNowOnlineRewardIndex()
        {
            //根据olRewardList 的 gotState确定
            int nIndex = 0;
            for (int i = 0, length = olRewardList.Count; i < length; i++)
            {
                if (olRewardList[i].gotState == (byte)OLR_GotState.HAVE_GOT)
                    nIndex = i + 1;
                if (olRewardList[i].gotState == (byte)OLR_GotState.CAN_GET)
                    return i;
            }
            return nIndex;
        }
        #endregion

        #region 在线奖励相关
        /// <summary>
        /// Replaces monthCardGoodsList with the count-prefixed goods pairs read from the message.
        /// </summary>
        public void DecodeMonthCardGoods(UMessage msg)
        {
            monthCardGoodsList.Clear();
            ushort nCount = msg.ReaduShort();
            for (int i = 0; i < nCount; i++)
            {
                BaseDef.tagDropGoods goods = new BaseDef.tagDropGoods();
                goods.nGoodsID = msg.ReadUInt();
                goods.nCount = msg.ReadUInt();
                monthCardGoodsList.Add(goods);
            }
        }

        public List<BaseDef.tagDropGoods> monthCardGoodsList = new List<BaseDef.tagDropGoods>();
        public List<tagOnlineReward> olRewardList = new List<tagOnlineReward>();
        public List<ushort> gamebleCostList = new List<ushort>();

        /// <summary>
        /// Recomputes the states first, so the answer follows the current server time rather than
        /// the last stored state.
        /// </summary>
        public bool CanGetOnlineReward()
        {
            SetOnlineRewardState();
            for(int i = 0, length = olRewardList.Count; i < length; i++)
            {
                if(olRewardList[i].gotState == (byte)OLR_GotState.CAN_GET)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Online time is onlineSeconds plus the server time elapsed since latestGetOlRTime.
        /// Entries whose bit is set in onlineRDState become HAVE_GOT. The first unclaimed entry
        /// then becomes CAN_GET or CANNT_GET and the loop stops, so later entries keep their
        /// earlier state.
        /// </summary>
        public void SetOnlineRewardState()
        {
            TimeSpan ts = Game.GetInstance().GetServerTime() - latestGetOlRTime;
            
            // The double total is cast to ushort, so it only holds elapsed times below 65536
            // seconds. With onlineSeconds 120 and 180 seconds elapsed it is 300, which meets a
            // 5-minute wait (300 seconds).
            ushort currentSeconds = (ushort)(onlineSeconds + ts.TotalSeconds);

            for (int i = 0, length = olRewardList.Count; i < length; i++)
            {
                if (((int)onlineRDState & (1 << i)) != 0)
                {//领取成功  
                    olRewardList[i].gotState = (byte)OLR_GotState.HAVE_GOT;
                    continue;
                }
                //在线时间够了
                if(currentSeconds >= (ushort)(olRewardList[i].canGetTime * 60))
                {
                    olRewardList[i].gotState = (byte)OLR_GotState.CAN_GET;
                    return;
                }
                //没领取并且时间没到的            
                olRewardList[i].gotState = (byte)OLR_GotState.CANNT_GET;
                // getTime is when the wait will be met. With latestGetOlRTime 12:00:00, a
                // 10-minute wait and 120 seconds already counted, it is 12:08:00.
                olRewardList[i].getTime = latestGetOlRTime.AddSeconds(olRewardList[i].canGetTime * 60 - onlineSeconds);

                return;//时间没有到  后续更不会到（停止循环）
            }
        }

        /// <summary>
        /// Searches by olrID, the 0-based decode position, and logs an error and returns null when
        /// no entry has it.
        /// </summary>
        public tagOnlineReward GetTagOnlineRewardData(ushort olrID)
        {
            for (int i = 0, length = olRewardList.Count; i < length; i++)
            {
                if (olRewardList[i].olrID == olrID)
                {
                    return olRewardList[i];
                }
            }
            Debug.LogError("没有这一行的在线奖励配置？olrID = " + olrID);
            return null;
        }

        /// <summary>
        /// olrID is 1-based: entry olrID - 1 is marked as claimed (gotState 2) and bit olrID - 1 is
        /// set in onlineRDState. The first lookup's result is used without a null check, so olrID
        /// must be at least 1 and match a decoded entry.
        /// </summary>
        public void TagOnlineRewardSucess(byte olrID)
        {
            // Online time restarts from zero at the claim time, so the next entry's wait is
            // measured from this moment.
            onlineSeconds = 0;//领取成功 重置在线时间为0
            latestGetOlRTime = Game.GetInstance().GetServerTime();//重置lastest时间

            tagOnlineReward refreshReward = GetTagOnlineRewardData((ushort)(olrID - 1));
            refreshReward.gotState = 2;
            
            // The following entry, if there is one, gets getTime at its full wait plus one second
            // after now, since onlineSeconds was just reset.
            refreshReward = GetTagOnlineRewardData(olrID);
            if (refreshReward != null)
                refreshReward.getTime = latestGetOlRTime.AddSeconds(refreshReward.canGetTime * 60 + 1);
            
            onlineRDState = (uint)(onlineRDState | (1 << (olrID - 1)));//改变领取标记
            //刷新界面Mark
            GameObject goPage = CloverUtils.GetUIObjByName("GameRewardPage");
            if (goPage)
            {
                goPage.GetComponent<RewardPage>().Refresh();
            }
        }

        /// <summary>
        /// Sets every entry to CANNT_GET and clears both the counted seconds and the claim bits.
        /// SetOnlineRewardState then re-derives the states from the new latestGetOlRTime.
        /// </summary>
        public void ResetOnlineRewardState()
        {
            //领取状态reset
            for (int i = 0, length = olRewardList.Count; i < length; i++)
            {
                olRewardList[i].gotState = (byte)OLR_GotState.CANNT_GET;
            }

            onlineSeconds = 0;
            onlineRDState = 0;
            latestGetOlRTime = Game.GetInstance().GetServerTime();//重置lastest时间

            GameObject goPage = CloverUtils.GetUIObjByName("GameRewardPage");
            if (goPage && (byte)UIFactory.cRewardPagePre == 6)
            {
                goPage.GetComponent<RewardPage>().Refresh();
            }
        }

        /// <summary>
        /// Zeroes the day's treasure-hunt claim state, attempt count and multiplier, and refreshes
        /// the activity page only when cActivityPage is 6.
        /// </summary>
        private void ResetTreasureData() 
        {
            stTreasure.mapGetState = 0;
            stTreasure.times = 0;
            stTreasure.multiNum = 0;
            //0点重置寻宝信息
            GameObject actPage = CloverUtils.GetUIObjByName("ActivityPage");
            if (actPage && (byte)UIFactory.cActivityPage == 6)
            {
                actPage.GetComponent<ActivityPage>().SpecialUpdate();
            }
        }

        /// <summary>
        /// Raising nSevenTotal makes one more seven-day entry eligible in RewardRemarkSeven.
        /// </summary>
        private void ResetSevenDay() 
        {    
            // 七日签到重置
            this.nSevenTotal++;
            GameObject rewardPage = CloverUtils.GetUIObjByName("GameRewardPage");
            if (rewardPage && (byte)UIFactory.cRewardPagePre == 1)
            {
                rewardPage.GetComponent<RewardPage>().Refresh();
            }
        }

        /// <summary>
        /// Reopens only the daily entry for today's weekday, counting Monday as 1 and Sunday as 7.
        /// </summary>
        private void ResetDailyReward() 
        {
             // 每日领取奖励重置
            int nTestDay;
            DateTime serverTime = Game.GetInstance().GetServerTime();
            // The weekday is taken one hour after server time, so a call at 23:30 on a Sunday
            // gives Monday (1), and at 10:00 on a Sunday gives 0, which becomes 7.
            nTestDay = (int)serverTime.AddHours(1).DayOfWeek;
            if (nTestDay == 0)
                nTestDay = 7;

            for (int i = 0, _tLength = m_listDailyLogin.Count; i < _tLength; i++)
            {
                if (m_listDailyLogin[i].nDay == (uint)nTestDay)
                {
                    m_listDailyLogin[i].cState = 0;
                }
            }

            GameObject rewardPage = CloverUtils.GetUIObjByName("GameRewardPage");
            if (rewardPage && (byte)UIFactory.cRewardPagePre == 2)
            {
                rewardPage.GetComponent<RewardPage>().Refresh();
            }
        }

        /// <summary>
        /// Runs the online, treasure, seven-day and daily resets in turn, then clears the march
        /// counters. After that it refreshes the reward page mark whatever page is showing, the
        /// treasure part of ActivityPage when cActivityPage is 6, and the march part of
        /// TimeLimitActPage when it is 12.
        /// </summary>
        public void TweentyFourReset()
        {
            ResetOnlineRewardState();
            ResetTreasureData();
            ResetSevenDay();
            ResetDailyReward();

            // 重置讨饭
            marchReward = 0;
            marchTimes = 0;

            GameObject rewardPage = CloverUtils.GetUIObjByName("GameRewardPage");
            if (rewardPage)
            {
                rewardPage.GetComponent<RewardPage>().RefreshMark();
            }

            if ((byte)UIFactory.cActivityPage == 6)
            {
                rewardPage = CloverUtils.GetUIObjByName("ActivityPage");
                if (rewardPage)
                {
                    rewardPage.GetComponent<ActivityPage>().treasure.Refresh();
                }
            }

            if (UIFactory.cActivityPage == 12)
            {
                rewardPage = CloverUtils.GetUIObjByName("TimeLimitActPage");
                if (rewardPage)
                {
                    rewardPage.GetComponent<TimeLimitActPage>().furyMarch.Refresh();
                }
            }
        }
        /// <summary>
        /// latestGetOlRTime and onlineSeconds together measure online time: the seconds counted up
        /// to that moment plus the server time elapsed since then.
        /// </summary>
        public DateTime latestGetOlRTime;
        public ushort onlineSeconds;
        /// <summary>
        /// One claim bit per online reward; bit i is list position i.
        /// </summary>
        public uint onlineRDState;
        /// <summary>
        /// The gamble multiplier and the four ending times are set by DecodeAllReward from the end
        /// of the reward message.
        /// </summary>
        public float gamebleBaseMulti;
        public uint furyMarch_EndingTime;
        public uint happyGift_EndingTime;
        public uint furyRoll_EndingTime;
        public uint moneyGod_EndingTime;
        #endregion  
        /// <summary>
        /// Clears quest progress and claim flags. Daily login entries go to cState 3, which
        /// RewardRemarkDaily does not count, box opens go back to 10 and VIP purchase marks are
        /// cleared. The online reward, treasure and march state is reset by TweentyFourReset
        /// instead.
        /// </summary>
        public void ResetData()
        {
            // 日常任务
            foreach (KeyValuePair<int, CQuestEx> quest in m_mapOtherQuest)
            {
                quest.Value.nCurScale = 0;
            }

            foreach (KeyValuePair<int, CQuestEx> quest in m_mapDailyQuest)
            {
                quest.Value.nCurScale = 0;
            }

            // 每日领取奖励
            for (int i = 0; i < m_listDailyLogin.Count; i++)
            {
                m_listDailyLogin[i].cState = 3;
            }

            // 开启宝箱
            for (int i = 0; i < m_listOpenBox.Count; i++)
            {
                m_listOpenBox[i].nRemaidTimes = 10;
            }

            // VIP
            foreach (KeyValuePair<ushort, tagVIP> data in m_dicVip)
            {
                data.Value.bBuy = 0;
            }

            nSevenTotal = 0;
            nSevenFlag = 0;

            nDayFlag = 0;
            nLevelFlag = 0;

            stGate.bSend = false;
            stBoss.bSend = false;

            bSendVip = false;
        }
        /// <summary>
        /// Claim bit sets: bit d - 1 of nSevenFlag for seven-day day d, and bit i of nLevelFlag for
        /// level entry i.
        /// </summary>
        public uint nSevenFlag = 0;
        public ushort nDayFlag = 0;
        public uint nLevelFlag = 0;

        /// <summary>
        /// Returns the gate run to gate 1 with no current stars, no gathered goods and no buffs,
        /// and zeroes GT4's wUseStar. nMaxStar is kept.
        /// </summary>
        public void ResetGate()
        {
            stGate.nGateID = 1;
            stGate.nCurStar = 0;
            stGate.bSend = false;
            Singleton<GT4>.GetInstance().wUseStar = 0;

            stGate.listgoods.Clear();

            ArmyDataReader.GetInstance().buffList4Gate.Clear();
            stGate.dicBuff.Clear();
        }
        /// <summary>
        /// Cleared by ResetData, together with the gate and boss send flags.
        /// </summary>
        public bool bSendVip = false;

        /// <summary>
        /// Builds today's server-date DateTime from "HH:MM" text, taking the hour from the first
        /// two characters and the minutes from the last two. "09:30" gives 09:30 today; a one-digit
        /// hour such as "9:30" would not parse.
        /// </summary>
        public DateTime GetFormatTime(string strTime)
        {
            DateTime tNow = Game.GetInstance().GetServerTime();

            int nHour = int.Parse(strTime.Substring(0, 2));
            int nMin = int.Parse(strTime.Substring(strTime.Length - 2));

            DateTime tFormat = new DateTime(tNow.Year, tNow.Month, tNow.Day, nHour, nMin, 0);
            return tFormat;
        }
        /// <summary>
        /// The number of seven-day days reached. RewardRemarkSeven treats days up to this value as
        /// available, and ResetSevenDay raises it by one.
        /// </summary>
        public ushort nSevenTotal = 0;
        /// <summary>
        /// Returns -1 when the second argument's tScale is larger, so List.Sort puts the smaller
        /// tScale first (ascending order). Equal scales return 0 and may end up in either order.
        /// </summary>
        private int SortFunc4M_mapfReturn(BaseDef.FinviteReturn data1, BaseDef.FinviteReturn data0)
        {
            if (data0.tScale > data1.tScale)
            {
                return -1;
            }
            else if (data0.tScale < data1.tScale)
            {
                return 1;
            }
            return 0;
        }
        /// <summary>
        /// Applies server state to the type-1 invite list: every entry gets the same total
        /// progress, and bit i of fChargeGetState marks sorted entry i as claimed (1) or not (0).
        /// Nothing changes when there is no type-1 list.
        /// </summary>
        public void InitAllFriendInviteChargeQuest(uint fChargeGetState, int curTotalScale)
        {
            List<BaseDef.FinviteReturn> listfrs = null;
            m_mapFReturn.TryGetValue(1, out listfrs);
            if (listfrs != null)
            {
                for (int i = 0, lenth = listfrs.Count; i < lenth; i++)
                {
                    listfrs[i].curScale = (uint)curTotalScale;
                    if (((1 << i) & fChargeGetState) != 0)
                    {
                        listfrs[i].gotState = 1;
                    }
                    else
                    {
                        listfrs[i].gotState = 0;
                    }
                }
            }
        }

        /// <summary>
        /// True when some type-1 entry is unclaimed and its progress has reached its target, or
        /// when some invite in mainShape's mapInvite has reward i with its bit clear in
        /// rewardLvState and a curLevel at or above that reward's level.
        /// </summary>
        public bool HasAnyFriendInviteReward()
        {
            List<BaseDef.FinviteReturn> listfrs = null;
            m_mapFReturn.TryGetValue(1, out listfrs);
            if (listfrs != null)
            {
                for (int i = 0, lenth = listfrs.Count; i < lenth; i++)
                {
                    if (listfrs[i].gotState == 0 && listfrs[i].curScale >= listfrs[i].tScale)
                    {
                        return true;
                    }
                }
            }


            foreach (BaseDef.InviteReward IR in Game.GetInstance().mainShape.mapInvite.Values)
            {
                for (int i = 0, lenth = IR.rewardList.Count; i < lenth; i++)
                {
                    if (((1 << i) & IR.rewardLvState) == 0 && IR.curLevel >= IR.rewardList[i].nLevel)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Shows the "Notice" child of the named scene NPC only in the NORMAL game state and when
        /// an invite reward is claimable, and hides it otherwise. Nothing happens when the NPC or
        /// its child is not found.
        /// </summary>
        public void CheckFriendIviNotice()
        {
            GameObject npc = GameObject.Find("Scene00/Npc/C_NPC_meinvpinmin_01");
            Transform notice = null != npc ? npc.transform.Find("Notice") : null;
            if (null != notice)
            {
                if (GameState.NORMAL == Game.GetInstance().GetGameState() && HasAnyFriendInviteReward())
                {
                    notice.gameObject.SetActive(true);
                } else
                {
                    notice.gameObject.SetActive(false);
                }
            }
        }
    }
}
