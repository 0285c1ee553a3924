/*
 * Loads the union's static tables from text assets, caches union, member and boss state received
 * at runtime, and answers lookups over both. Load parses the level table and then calls nine
 * loaders. Each loader splits its asset into lines, skips blank and '#' lines, and parses
 * whitespace-separated columns into a dictionary or list. The setter methods change the cached
 * records (myUnion, unionDataList, the member collections, the boss state bytes). When the
 * matching UI page object exists, they then ask it to refresh. Members are split across
 * unionLeader, asUnionLeaderList and dicUnionPlayer by position, and member lookups search those
 * three in that order. Table lookups return null until Load has filled the tables.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace CalriVex
{
public class UnionDataReader: Singleton<UnionDataReader>
{
    /// <summary>
    /// The player's own union. Its level selects rows from the level and welfare tables, and
    /// IsNotice treats a Guid.Empty unionGuid as having no union.
    /// </summary>
    public UnionData                                    myUnion = new UnionData();
    /// <summary>
    /// Guids of unions with pending applications. IsTagUnionApplying scans it linearly.
    /// </summary>
    public List<System.Guid>                                appIngList = new List<Guid>();
    /// <summary>
    /// Known unions. Every lookup by guid or occupy flag, the name filter and the delete all walk
    /// this list in order and act on the first match.
    /// </summary>
    public List<UnionData>                              unionDataList = new List<UnionData>();
    /// <summary>
    /// Pending join requests keyed by player guid. A nonzero count lets IsNotice raise the notice
    /// for members whose position is below 3.
    /// </summary>
    public Dictionary<System.Guid, ProPlayerData>       dicProPlayer = new Dictionary<Guid, ProPlayerData>();
    /// <summary>
    /// Members with position 3. Together with unionLeader and asUnionLeaderList it forms the member
    /// set that GetTagUnionPlayerData searches.
    /// </summary>
    public Dictionary<System.Guid, UnionPlayerData>     dicUnionPlayer = new Dictionary<Guid, UnionPlayerData>();
    /// <summary>
    /// Members with position 2, kept apart from the leader and the position-3 members.
    /// </summary>
    public List<UnionPlayerData>                        asUnionLeaderList = new List<UnionPlayerData>();
    /// <summary>
    /// The position-1 member. While it is null, GetTagUnionPlayerData returns null for every guid.
    /// </summary>
    public UnionPlayerData                              unionLeader = null;
    public bool                                         flag4UnionRankData = false;
    public bool                                         flag4PrivateRankData = false;
    public bool                                         flag4SelfBossRData = false;
    public List<RankData> unionRankList = new List<RankData>();
    public List<PersonRankData> personWorldBRList = new List<PersonRankData>();
    public List<PersonRankData> personSelfBRList = new List<PersonRankData>();
    /// <summary>
    /// Total value of each bought boss buff, keyed by buff id. AddBossBuff adds the buff's value on
    /// every purchase.
    /// </summary>
    public Dictionary<uint, float> dicBoughtBuff = new Dictionary<uint, float>();

    /// <summary>
    /// Union news, with new entries inserted at index 0.
    /// </summary>
    public List<BaseDef.tagUnionNews> newsList = new List<BaseDef.tagUnionNews>();
    public bool isSend4UnionNews = false;

    /// <summary>
    /// Level table keyed by level. A non-empty table is what makes Load skip a second run.
    /// </summary>
    private Dictionary<ushort, UnionLvData>                 dicUnLvData = new Dictionary<ushort, UnionLvData>();
    /// <summary>
    /// Donation types keyed by type byte. Each entry's timeUsed counts donations against its
    /// timeLimit.
    /// </summary>
    public Dictionary<byte, UnionDonateData>                dicDonate = new Dictionary<byte, UnionDonateData>();
    /// <summary>
    /// Boss schedules and drops keyed by boss type. GetTagTypeEndTime reads type 0 against
    /// sBossState and every other type against wBossState.
    /// </summary>
    private Dictionary<byte, UnionBossData>                 dicBoss = new Dictionary<byte, UnionBossData>();
    /// <summary>
    /// Welfare drops keyed by union level cast to byte.
    /// </summary>
    private Dictionary<byte, List<BaseDef.tagDropGoods>>    dicWelFare = new Dictionary<byte, List<BaseDef.tagDropGoods>>();
    public List<UnionShopData>                              shopList = new List<UnionShopData>();
    /// <summary>
    /// Rank rewards: key 0 holds the rows whose first column was 0, and key 1 the rows whose first
    /// column was 1.
    /// </summary>
    private Dictionary<byte, List<uwBossReward>>            dicReward = new Dictionary<byte, List<uwBossReward>>();
    /// <summary>
    /// Buff purchase rules keyed by buff id. bTimes counts purchases made and is compared against
    /// lTimes.
    /// </summary>
    public Dictionary<uint, BossBuffData>                 dicBossBuff = new Dictionary<uint , BossBuffData >();
    public List<UnionHatredTextData>                        hatredTextList = new List<UnionHatredTextData>();
    /// <summary>
    /// Defence mend rows keyed by mend count. GetNextMendTimeData looks them up with mendTime + 1.
    /// </summary>
    public Dictionary<byte, UnionDefMendData>               dicDefMend = new Dictionary<byte, UnionDefMendData>();
    /// <summary>
    /// Boss award drops keyed by boss id.
    /// </summary>
    public Dictionary<ushort, List<BaseDef.tagDropGoods>>   dicBossAward = new Dictionary<ushort, List<BaseDef.tagDropGoods>>();
    public bool                                             flag4DefendData = false;
    public bool                                             isSend4UnionData = false;
    public bool                                             isSend4ProData = false;
    public bool                                             isSend4MemberData = false;

    
    public bool                                             canJoinUnion = true;
    /// <summary>
    /// Raw exit time as received. SetLatestExitUnionTime derives canJoinUnion from it.
    /// </summary>
    public uint                                             latestExitUnionTime;
    public float                                            tdIncomeMulti = 1;

    /// <summary>
    /// Guid of the union currently targeted. AddCDTime4CurRobUnion uses it to start that union's
    /// cooldown.
    /// </summary>
    public System.Guid                                      tagRobGuid;
    public UnionRobReward                                   robResult = new UnionRobReward();
    public USocket.Messages.UMessage                        msg;

    /// <summary>
    /// Mend count, read by GetNextMendTimeData and reset to 0 by ResetAllState.
    /// </summary>
    public ushort                                           mendTime = 0;
    public ushort                                           robTime = 0;

    /// <summary>
    /// Read by IsNotice: 0 always raises the notice, and 1 raises it only when this union is the
    /// occupying one. ResetAllState sets it back to 0.
    /// </summary>
    public byte                                             welfareState = 0;

    public BossResultInfo                                   bossResult = new BossResultInfo();
    public ushort                                           feedCost;
    /// <summary>
    /// ChangeSelfBossState toggles it between 0 and 1. A value of 1 blocks dismissal and raises the
    /// notice, and any nonzero value blocks feeding.
    /// </summary>
    public byte                                             sBossState = 0;
    public uint                                             sBossHp;
    /// <summary>
    /// Length of today's type-0 boss window, set by SetTotalTimeSpan.
    /// </summary>
    public System.TimeSpan                                  totalTimeSpan;
    public ushort                                           selfBossID;
    public System.DateTime                                  bossRelifeTime = new System.DateTime();

    /// <summary>
    /// Toggled between 0 and 1 like sBossState, for every boss type other than 0.
    /// SetTagUnionOccupyState resets it to 0.
    /// </summary>
    public byte                                             wBossState = 0;
    public uint                                             wBossHp;
    public ushort                                           worldBossID;

    /// <summary>
    /// 加载军团数据
    /// </summary>
    public void Load()
    {
        // The level table doubles as the loaded flag: once it holds rows, Load returns without
        // re-reading any file, so the other loaders run only on the first call.
        if (dicUnLvData.Count>0)
        {
            return;
        }

        TextAsset text = ResourcesManager.GetInstance().Load("Data/UnionData") as TextAsset;
        // Splits on '\n' only. The Trim below strips a trailing '\r', so files with either line
        // ending parse the same way.
        string[] strs = text.text.Split('\n');

        for (int i = 0; i < strs.Length; i++)
        {
            strs[i] = strs[i].Trim();
            // Blank lines and lines starting with '#' are skipped, so the files can carry header
            // and comment lines.
            if (!string.IsNullOrEmpty(strs[i]) && !strs[i].StartsWith("#"))
            {
                // Columns split on any run of whitespace, so tabs and repeated spaces both work.
                // Each Parse below throws on a non-numeric or out-of-range value, which stops the
                // rest of the load.
                string[] values = Regex.Split(strs[i], "\\s+");
                UnionLvData data = new UnionLvData();

                data.level = ushort.Parse(values[0]);
                data.memberLimit = ushort.Parse(values[1]);
                data.upgradeCost = uint.Parse(values[2]);
                data.defence = uint.Parse(values[3]);

                // Dictionary.Add throws on a repeated key, so each level may appear on only one
                // row.
                dicUnLvData.Add(data.level, data);
            }
        }

        // These tables load, in this order, only on the first Load. ResetAllState calls
        // LoadUnionShopData again on its own.
        LoadUnionShopData();    
        LoadUnionDonate();
        LoadUnionBossData();
        LoadUnionWelfareData();
        LoadUnionWBossReward();
        LoadUnionBossBuffData();
        LoadUnionHatredText();
        LoadUnionDefMend();
        LoadBossAward();
    }

    /// <summary>
    /// 商店购买类型
    /// </summary>
    private void LoadUnionShopData()
    {
        // Clearing before reading makes a reload replace the rows instead of appending. That is
        // how ResetAllState restores the remaining counts that purchases decrement.
        if (shopList.Count > 0)
        {
            shopList.Clear();
        }

        TextAsset text = ResourcesManager.GetInstance().Load("Data/UnionShopData") as TextAsset;
        string[] strs = text.text.Split('\n');

        for (int i = 0; i < strs.Length; i++)
        {
            strs[i] = strs[i].Trim();
            if (!string.IsNullOrEmpty(strs[i]) && !strs[i].StartsWith("#"))
            {
                string[] values = Regex.Split(strs[i], "\\s+");

                UnionShopData data = new UnionShopData();

                // Columns: row number, goods id, count, required union level, refresh flag,
                // remaining times, cost.
                data.rowNum = byte.Parse(values[0]);
                data.goodsID = uint.Parse(values[1]);
                data.count = uint.Parse(values[2]);
                data.UnionLvLimit = ushort.Parse(values[3]);
                data.isRefresh = byte.Parse(values[4]);
                // times is decremented in place by purchases, so after any buy it holds the
                // remaining count rather than the configured one.
                data.times = ushort.Parse(values[5]);
                data.cost = ushort.Parse(values[6]);

                shopList.Add(data);
            }
        }    
    }
    /// <summary>
    /// 军团捐赠
    /// </summary>
    private void LoadUnionDonate()
    {
        // Cleared first, so a reload neither duplicates rows nor throws on repeated type keys.
        if (dicDonate.Count > 0)
        {
            dicDonate.Clear();
        }
        TextAsset text = ResourcesManager.GetInstance().Load("Data/UnionDonateData") as TextAsset;
        string[] strs = text.text.Split('\n');

        for (int i = 0; i < strs.Length; i++)
        {
            strs[i] = strs[i].Trim();
            if (!string.IsNullOrEmpty(strs[i]) && !strs[i].StartsWith("#"))
            {
                string[] values = Regex.Split(strs[i], "\\s+");

                UnionDonateData data = new UnionDonateData();

                // Columns: type, goods id, count, personal points, union points, and the limit
                // that CanDonateOrNot compares with timeUsed.
                data.type = byte.Parse(values[0]);
                data.goodsID = uint.Parse(values[1]);
                data.count = uint.Parse(values[2]);
                data.selfPoint = ushort.Parse(values[3]);
                data.unionPoint = ushort.Parse(values[4]);
                data.timeLimit = ushort.Parse(values[5]);
                dicDonate.Add(data.type , data);
            }
        }    
    }
    /// <summary>
    /// 读取军团Boss配置
    /// </summary>
    private void LoadUnionBossData()
    {
        if (dicBoss.Count > 0)
        {
            dicBoss.Clear();
        }
        TextAsset text = ResourcesManager.GetInstance().Load("Data/UnionBoosData") as TextAsset;
        string[] strs = text.text.Split('\n');

        for (int i = 0; i < strs.Length; i++)
        {
            strs[i] = strs[i].Trim();
            if (!string.IsNullOrEmpty(strs[i]) && !strs[i].StartsWith("#"))
            {
                // Row layout: boss type, open-day count n, n triples of day, start and end, then a
                // drop count m and m pairs of goods id and count.
                string[] values = Regex.Split(strs[i], "\\s+");

                byte index = byte.Parse(values[0]);
                UnionBossData data = new UnionBossData();
                ushort num = ushort.Parse(values[1]);

                // j is declared outside the loop because its final value locates the drop-count
                // column after the loop.
                int j = 0;
                for (;j<num;j++)
                {
                    // The day key is compared later with (byte)DayOfWeek, so 0 means Sunday. Add
                    // throws if one row lists the same day twice.
                    byte day = byte.Parse(values[2 + j * 3]);
                    TimeSection timeInfo = new TimeSection();
                    timeInfo.start = values[3 + j * 3];
                    timeInfo.end = values[4 + j * 3];
                    data.dicOpenTime.Add(day, timeInfo);
                }
                // After the loop j equals n. Stepping it back and computing 5 + j*3 gives 2 + 3n,
                // the column just after the last triple. For n = 2 the triples fill columns 2 to 7
                // and factor is 8; for n = 0, j becomes -1 and factor is 2.
                j--;
                int factor = 5 + j * 3;
                num = ushort.Parse(values[factor]);
                for (int m=0;m<num;m++)
                {
                    BaseDef.tagDropGoods drop = new BaseDef.tagDropGoods();
                    // Drop pairs start one column after the count, so with factor 8 the first pair
                    // sits in columns 9 and 10.
                    drop.nGoodsID = uint.Parse(values[factor + 1 + m * 2]);
                    drop.nCount = uint.Parse(values[factor + 2 + m * 2]);
                    data.dropList.Add(drop);
                }
                dicBoss.Add(index, data);
            }
        }    
    }

    private void LoadUnionWelfareData()
    {
        if (dicWelFare.Count > 0)
        {
            dicWelFare.Clear();
        }
        TextAsset text = ResourcesManager.GetInstance().Load("Data/UnionWelfareData") as TextAsset;
        string[] strs = text.text.Split('\n');

        for (int i = 0; i < strs.Length; i++)
        {
            strs[i] = strs[i].Trim();
            if (!string.IsNullOrEmpty(strs[i]) && !strs[i].StartsWith("#"))
            {
                List<BaseDef.tagDropGoods> list = new List<BaseDef.tagDropGoods>();
                string[] values = Regex.Split(strs[i], "\\s+");

                // Row layout: union level, drop count, then that many goods id and count pairs
                // starting at column 2.
                byte index = byte.Parse(values[0]);

                int dropNum = ushort.Parse(values[1]);


                for (int j=0;j<dropNum;j++)
                {
                    BaseDef.tagDropGoods drop = new BaseDef.tagDropGoods();
                    drop.nGoodsID = uint.Parse(values[2 + 2*j]);
                    drop.nCount = uint.Parse(values[3 + 2 * j]);
                    list.Add(drop);
                }
                // Keyed by the level byte, which GetMyUnionTdWelfare matches against myUnion.level
                // cast to byte.
                dicWelFare.Add(index, list);
            }
        }    
    }

    private void LoadUnionWBossReward()
    {
        if (dicReward.Count > 0)
        {
            dicReward.Clear();
        }

        TextAsset text = ResourcesManager.GetInstance().Load("Data/UnionWBossRankReward") as TextAsset;
        string[] strs = text.text.Split('\n');

        // Rows are sorted into two lists by their first column, and both lists are stored after
        // the loop. Keys 0 and 1 therefore exist even when the file has no rows for one of them.
        List<uwBossReward> okList = new List<uwBossReward>();
        List<uwBossReward> failList = new List<uwBossReward>();
        for (int i = 0; i < strs.Length; i++)
        {
            strs[i] = strs[i].Trim();
            if (!string.IsNullOrEmpty(strs[i]) && !strs[i].StartsWith("#"))
            {
                string[] values = Regex.Split(strs[i], "\\s+");

                byte index = byte.Parse(values[0]);
                uwBossReward data = new uwBossReward();
                // rankArea keeps the raw text of column 1 unparsed.
                data.rankArea = values[1];

                // Layout: type, rank area, reward count, then that many id and count pairs
                // starting at column 3.
                int num = ushort.Parse(values[2]);

                for (int j=0;j<num;j++)
                {
                    BaseDef.tagDropGoods drop = new BaseDef.tagDropGoods();
                    drop.nGoodsID = uint.Parse(values[3 + 2*j]);
                    drop.nCount = uint.Parse(values[4 + 2 * j]);
                    data.rewardList.Add(drop);
                }
                if (index == 0)
                {
                    okList.Add(data);
                }
                else if (index == 1)
                {
                    failList.Add(data);
                }
                else
                {
                    // Rows whose first column is neither 0 nor 1 are logged and dropped.
                    Debug.LogError("type赋值错误！没有能找到相对应的奖励类型！type = " + index);
                }
            }
        }
        dicReward.Add(0, okList);
        dicReward.Add(1, failList);    
    }
    private void LoadUnionBossBuffData()
    {
        if (dicBossBuff.Count > 0)
        {
            dicBossBuff.Clear();
        }

        TextAsset text = ResourcesManager.GetInstance().Load("Data/UnionBossBuffData") as TextAsset;
        string[] strs = text.text.Split('\n');

        for (int i = 0; i < strs.Length; i++)
        {
            strs[i] = strs[i].Trim();
            if (!string.IsNullOrEmpty(strs[i]) && !strs[i].StartsWith("#"))
            {
                string[] values = Regex.Split(strs[i], "\\s+");
                
                BossBuffData data = new BossBuffData();

                // Columns: buff id, purchase limit, cost, the flag CanBuyTagBuff tests against the
                // player's position, and the required VIP level.
                data.buffID = uint.Parse(values[0]);
                data.lTimes = ushort.Parse(values[1]);
                // The purchase counter restarts at zero whenever the table is read.
                // AddTagBuffBuyTimes increments it, and CanBuyTagBuff compares it with lTimes.
                data.bTimes = 0;
                data.cost = ushort.Parse(values[2]);

                data.isNeed_CM = byte.Parse(values[3]);

                data.needVipLv = byte.Parse(values[4]);

                dicBossBuff.Add(data.buffID, data);
            }
        }    
    }
    private void LoadUnionHatredText()
    {
        if (hatredTextList.Count > 0)
        {
            hatredTextList.Clear();
        }

        TextAsset text = ResourcesManager.GetInstance().Load("Data/UnionHatredText") as TextAsset;
        string[] strs = text.text.Split('\n');

        for (int i = 0; i < strs.Length; i++)
        {
            strs[i] = strs[i].Trim();
            if (!string.IsNullOrEmpty(strs[i]) && !strs[i].StartsWith("#"))
            {
                string[] values = Regex.Split(strs[i], "\\s+");
                
                UnionHatredTextData data = new UnionHatredTextData();

                // Rows stay in file order, which GetTagHatredText relies on when it takes the last
                // row whose threshold is reached.
                data.changeValue = ushort.Parse(values[0]);
                data.textIndex = uint.Parse(values[1]);

                hatredTextList.Add(data);
            }
        }    
    }
    private void LoadBossAward()
    {
        // Unlike the shop and donation loaders, this loader keeps existing data and returns, so it
        // reads its file at most once.
        if (dicBossAward.Count > 0)
        {
            return;
        }

        TextAsset text = ResourcesManager.GetInstance().Load("Data/UnionBossAward") as TextAsset;
        string[] strs = text.text.Split('\n');

        for (int i = 0; i < strs.Length; i++)
        {
            strs[i] = strs[i].Trim();
            if (!string.IsNullOrEmpty(strs[i]) && !strs[i].StartsWith("#"))
            {
                List<BaseDef.tagDropGoods> list = new List<BaseDef.tagDropGoods>();
                string[] values = Regex.Split(strs[i], "\\s+");

                // Row layout: boss id, drop count, then id and count pairs from column 2.
                ushort bossID = ushort.Parse(values[0]);

                ushort dropNum = ushort.Parse(values[1]);


                for (int j = 0; j < dropNum; j++)
                {
                    BaseDef.tagDropGoods drop = new BaseDef.tagDropGoods();
                    drop.nGoodsID = uint.Parse(values[2 + 2 * j]);
                    drop.nCount = uint.Parse(values[3 + 2 * j]);
                    list.Add(drop);
                }
                dicBossAward.Add(bossID, list);
            }
        }    
    }
    private void LoadUnionDefMend()
    {
        // Same early return: a second call keeps the rows from the first load.
        if (dicDefMend.Count > 0)
        {
            return;
        }

        TextAsset text = ResourcesManager.GetInstance().Load("Data/UnionMend") as TextAsset;

        string[] strs = text.text.Split('\n');

        for (int i = 0; i < strs.Length; i++)
        {
            strs[i] = strs[i].Trim();
            if (!string.IsNullOrEmpty(strs[i]) && !strs[i].StartsWith("#"))
            {
                string[] values = Regex.Split(strs[i], "\\s+");

                UnionDefMendData data = new UnionDefMendData();

                // Columns: mend count, cost, defence added, donation points gained. The count is
                // the key that GetNextMendTimeData looks up.
                data.times = byte.Parse(values[0]);
                data.cost = uint.Parse(values[1]);
                data.defUpValue = uint.Parse(values[2]);
                data.getDonatePoint = uint.Parse(values[3]);

                dicDefMend.Add(data.times, data);
            }
        }
    }

        /// <summary>
    /// 获取当前军团信息
    /// </summary>
    /// <returns></returns>
    public UnionLvData GetSelfUnionLvlData()
    {
        // Returns null when myUnion.level has no row in the level table.
        return GetTagUnionLvlData(myUnion.level);
    }

    /// <summary>
    /// Returns null for an unknown level or before Load. CanMyUnionUpGrade, MyUnionLvUp and
    /// SetMemberCountColor read the result without a null check, so they need the level to be
    /// present.
    /// </summary>
    public UnionLvData GetTagUnionLvlData(ushort level)
    {
        if (dicUnLvData.ContainsKey(level))
        {
            return dicUnLvData[level];
        }
        return null;
    }

    public UnionDonateData GetTagUnionDonateData(byte type)
    {
        if (dicDonate.ContainsKey(type))
        {
            return dicDonate[type];
        }
        return null;
    }

    /// <summary>
    /// Walks every row and keeps the text index of the last row whose changeValue is at or below
    /// hatred. With rows in ascending order, the highest reached threshold wins. For thresholds 0,
    /// 50 and 100 and a hatred of 70, the 50 row is chosen. When no row matches, the fixed initial
    /// index is used.
    /// </summary>
    public string GetTagHatredText(ushort hatred)
    {
        uint textID = 921;
        for (int i = 0, imax = hatredTextList.Count; i < imax; i++)
        {
            if (hatred >= hatredTextList[i].changeValue)
            {
                textID = hatredTextList[i].textIndex;
            }
        }
        return StringUtil.GetInstance().GetString(14, textID);
    }

    public UnionDefMendData GetNextMendTimeData()
    {
        // The next mend is one past the mends already done, so with mendTime 2 the row for count 3
        // is returned.
        byte nextTime = (byte)(mendTime + 1);
        if (dicDefMend.ContainsKey(nextTime))
        {
            return dicDefMend[nextTime];
        }
        else
        {
            // When the next count has no row, this returns the row of the last key in the
            // dictionary's key enumeration. An empty table throws here.
            List<byte> allTimeData = new List<byte>(dicDefMend.Keys);
            return dicDefMend[allTimeData[allTimeData.Count - 1]];
        }
    }

    /// <summary>
    /// 获取指定行位置的商店信息
    /// </summary>
    /// <param name="rowNum"></param>
    /// <returns></returns>
    public UnionShopData GetTagShopItemData(byte rowNum)
    {
        // Linear search by row number. It returns the first match, or null when none matches.
        for (int i = 0, imax = shopList.Count; i < imax; i++)
        {
            if (shopList[i].rowNum == rowNum)
            {
                return shopList[i];
            }
        }
        return null;
    }

    public void SetTagShopItemTimes(ushort rowNum, ushort usedTime)
    {
        UnionShopData info = GetTagShopItemData((byte)rowNum);
        if (info == null)
        {
            Debug.LogError("没有找到行号为" + rowNum + "的商店数据配置！");
            return;
        }

        // Subtracts usedTime from the remaining count without going below zero. With 5 remaining
        // and usedTime 7, the count becomes 0.
        if (info.times >= usedTime)
        {
            info.times -= usedTime;
        }
        else
        {
            info.times = 0;
        }
    }

    public void UnionShopSuccess(byte rowNum)
    {
        UnionShopData info = GetTagShopItemData(rowNum);
        if (info == null)
        {
            Debug.LogError("没有找到行号为" + rowNum + "的商店数据配置！");
            return;
        }

        // One purchase consumes one remaining time. A count already at zero stays at zero.
        if (info.times>0)
        {
            info.times--;
        }
        else
        {
            info.times = 0;
        }

        // The page's shop item is updated only while the page is active and its cUnionSelect is 3.
        GameObject obj = CloverUtils.GetUIObjByName("UnionManagePage");
        if (obj && obj.activeSelf)
        {
            UnionManagePage UMPage = obj.GetComponent<UnionManagePage>();

            if (UMPage.cUnionSelect == 3)
            {
                // Passes rowNum - 1 as the item index, so row 1 updates item 0.
                UMPage.UpdateShopItem((byte)(rowNum - 1),info.times);
            }
        }
    }

    /// <summary>
    /// 获取当前军团福利信息
    /// </summary>
    public List<BaseDef.tagDropGoods> GetMyUnionTdWelfare()
    {
        // The level is truncated to byte to match the welfare keys. Returns null when the level
        // has no welfare row.
        if (dicWelFare.ContainsKey((byte)myUnion.level))
        {
            return dicWelFare[(byte)myUnion.level];
        }
        return null;
    }

    public List<uwBossReward> GetTagWBossRankReward(byte type)
    {
        if (dicReward.ContainsKey(type))
        {
            return dicReward[type];
        }
        return null;
    }

    /// <summary>
    /// Logs before returning null, so a missing award row shows up in the log.
    /// </summary>
    public List<BaseDef.tagDropGoods> GetTagBossIDAward(ushort bossID)
    {
        if (dicBossAward.ContainsKey(bossID))
        {
            return dicBossAward[bossID];
        }
        Debug.LogError("没有找到BossID为" + bossID + "的本地奖励配置啊~");
        return null;
    }

    public BossBuffData GetTagBuffData(uint buffID)
    {
        if(dicBossBuff.ContainsKey(buffID))
        {
            return dicBossBuff[buffID];
        }
        return null;
    }

    /// <summary>
    /// Linear search of unionDataList. Returns null when no union has that guid.
    /// </summary>
    public UnionData GetTagUnionData(System.Guid tagGuid)
    {
        UnionData data = null;
        for (int i = 0 , imax = unionDataList.Count; i < imax ; i++)
        {
            if (unionDataList[i].unionGuid == tagGuid)
            {
                data = unionDataList[i];
                break;
            }
        }
        return data;
    }

    public void SetTagUnionOccupyState(System.Guid tagGuid)
    {
        // wBossState is cleared first, even when the union is not found below.
        wBossState = 0;
        UnionData data = GetTagUnionData(tagGuid);
        if (data == null)
        {
            Debug.LogError("服务器发送过来说GUID为" + tagGuid + "的军团占领了中间领地，但是客户端没有找到这个军团的信息！");
            return;
        }

        // Only the found union is marked; the occupyState of the others is left as it was.
        // GetOccupyWBUnionData returns the first marked entry in list order.
        data.occupyState = 1;

        GameObject obj = CloverUtils.GetUIObjByName("UnionPage");
        // The page is refreshed whenever its object exists, whether active or not.
        if (obj)
        {
            UnionPage UPage = obj.GetComponent<UnionPage>();
            UPage.Refresh();
            UPage.SetWorldBossHead();
            UPage.DelyUpdate();
        }
    }

    public UnionData GetOccupyWBUnionData()
    {
        UnionData data = null;
        for (int i = 0, imax = unionDataList.Count; i < imax; i++)
        {
            if (unionDataList[i].occupyState == 1)
            {
                data = unionDataList[i];
                break;
            }
        }
        return data;
    }
    public void SetTagUnionHatred(System.Guid tagGuid , ushort hatred)
    {
        UnionData data = GetTagUnionData(tagGuid);
        if (data != null)
        {
            data.hatred = hatred;
        }
        else
        {
            Debug.LogError("服务器发送过来的仇恨度没有找到对应的军团！tagGuid = "+tagGuid);
        }

        // The grid is redrawn while UnionRobPage is active, even when the guid was not found. The
        // defence and attack-time setters below follow the same pattern.
        GameObject obj = CloverUtils.GetUIObjByName("UnionRobPage");
        if (obj && obj.activeSelf)
        {
            obj.GetComponent<UnionRobPage>().RefreshGrid();
        }
    }

    public void SetTagUnionDefend(System.Guid tagGuid , uint defend)
    {
        UnionData data = GetTagUnionData(tagGuid);
        if (data != null)
        {
            data.unionDefence = defend;
        }
        else
        {
            Debug.LogError("服务器发送过来的防务值没有找到对应的军团！tagGuid = " + tagGuid);
        }

        GameObject obj = CloverUtils.GetUIObjByName("UnionRobPage");
        if (obj && obj.activeSelf)
        {
            obj.GetComponent<UnionRobPage>().RefreshGrid();
        }
    }

    public void SetTagUnionAttackTime(System.Guid tagGuid, DateTime attackTime)
    {
        UnionData data = GetTagUnionData(tagGuid);
        if (data != null)
        {
            data.attackTime = attackTime;
        }
        else
        {
            Debug.LogError("服务器发送过来的互动时间没有找到对应的军团！tagGuid = " + tagGuid);
        }

        GameObject obj = CloverUtils.GetUIObjByName("UnionRobPage");
        if (obj && obj.activeSelf)
        {
            obj.GetComponent<UnionRobPage>().RefreshGrid();
        }
    }

    /// <summary>
    /// Interaction is refused while the union's attackTime is later than the current server time.
    /// AddCDTime4CurRobUnion sets that time.
    /// </summary>
    public bool CanInteractWithTagUnion(System.Guid tagGuid)
    {
        UnionData data = GetTagUnionData(tagGuid);
        if (data == null)
        {
            Debug.LogError("互动检查的时候没有找到对应的军团！tagGuid = " + tagGuid);
            return false;
        }

        if (data.attackTime > Game.GetInstance().GetServerTime())
        {
            return false;
        }
        return true;
    }

    public void AddCDTime4CurRobUnion()
    {
        UnionData data = GetTagUnionData(tagRobGuid);
        if (data == null)
        {
            Debug.LogError("互动检查的时候没有找到对应的军团！tagGuid = " + tagRobGuid);
            return;
        }

        // Moves the target's attackTime cd4AttackSameUnion seconds past now, so
        // CanInteractWithTagUnion returns false until then.
        data.attackTime = Game.GetInstance().GetServerTime().AddSeconds(Singleton<GlobalConfig>.GetInstance().cd4AttackSameUnion);
    }

    /// <summary>
    /// Matches names with string.Contains, which is ordinal and case-sensitive. An empty keyword
    /// matches every union.
    /// </summary>
    public List<UnionData> FilterUnionByString(string keyWord)
    {
        List<UnionData> list = new List<UnionData>();
        for (int i = 0, imax = unionDataList.Count; i < imax; i++)
        {
            if (unionDataList[i].unionName.Contains(keyWord))
            {
                // Each match is returned as a new UnionData holding only the fields copied below,
                // so edits to the results do not reach unionDataList.
                UnionData data = new UnionData();

                data.unionGuid = unionDataList[i].unionGuid;
                data.unionIcon = unionDataList[i].unionIcon;
                data.unionName = unionDataList[i].unionName;
                data.unionWealth = unionDataList[i].unionWealth;
                data.unionDefence = unionDataList[i].unionDefence;
                data.proState = unionDataList[i].proState;
                data.occupyState = unionDataList[i].occupyState;
                data.m_Count = unionDataList[i].m_Count;
                data.level = unionDataList[i].level;
                data.leaderName = unionDataList[i].leaderName;
                data.hatred = unionDataList[i].hatred;
                data.attackTime = unionDataList[i].attackTime;
                list.Add(data);
            }
        }
        return list;
    }

    public void DeleteTagUnionData(System.Guid tagGuid)
    {
        // Removes only the first union with that guid and returns at once, so the index shift from
        // RemoveAt never disturbs the loop.
        for (int i = 0, imax = unionDataList.Count; i < imax; i++)
        {
            if (unionDataList[i].unionGuid == tagGuid)
            {
                unionDataList.RemoveAt(i);
                return;
            }    
        }
        // A missing guid is only logged, and the list stays unchanged.
        Debug.Log("没找到GUID为" + tagGuid + "的军团数据，删除失败了。不过没关系可以接着玩");
    }

    /// <summary>
    /// 获取我自己的军团成员数据
    /// </summary>
    /// <returns></returns>
    public UnionPlayerData GetSelfUnionPlayerData()
    {
        // Looks up the player's own guid, taken from mainShape.ID, through the leader, the
        // position-2 list and the position-3 members. Logs when it is absent.
        UnionPlayerData data = GetTagUnionPlayerData(Game.GetInstance().mainShape.ID);
        if (data == null)
        {
            Debug.LogError("搞啥子，自己的信息都不在帮会成员字典里面？");
        }
        return data; 
    }

    /// <summary>
    /// 根据guid获取对应军团成员数据
    /// </summary>
    /// <param name="tagGuid"></param>
    /// <returns></returns>
    public UnionPlayerData GetTagUnionPlayerData(System.Guid tagGuid)
    {
        // Without a leader, the lookup fails for every guid, including members present in
        // dicUnionPlayer.
        if (unionLeader == null)
        {
            Debug.LogError("出现了无领导者的军团，出错了！");
            return null;
        }

        if (unionLeader.guid == tagGuid)
        {
            return unionLeader;
        }

        // Position-2 members are searched before the dictionary, so a guid held in both resolves
        // to the list entry.
        foreach (UnionPlayerData data in asUnionLeaderList)
        {
            if (data.guid == tagGuid)
            {
                return data;
            }
        }

        if (dicUnionPlayer.ContainsKey(tagGuid))
        {
            return dicUnionPlayer[tagGuid];
        }
        return null;
    }

    /// <summary>
    /// 根据guid获取入团申请信息
    /// </summary>
    /// <param name="tagGuid"></param>
    /// <returns></returns>
    public ProPlayerData GetTagProPlayerData(Guid tagGuid)
    {
        if (dicProPlayer.ContainsKey(tagGuid))
        {
            return dicProPlayer[tagGuid];
        }
        return null;
    }

    public void AddNewProPlayerData(ProPlayerData data,bool isRefresh)
    {
        // A repeated guid keeps the first request and drops the new one.
        if (!dicProPlayer.ContainsKey(data.guid))
        {
            dicProPlayer.Add(data.guid, data);
        }
        else
        {
            Debug.Log("GUID为" + data.guid + "的玩家的入团申请信息已经收到了，不再重复添加！");
        }

        // With isRefresh false, the applicant list on UnionManagePage is not redrawn.
        if (isRefresh)
        {
            GameObject obj = CloverUtils.GetUIObjByName("UnionManagePage");
            if (obj)
            {
                obj.GetComponent<UnionManagePage>().UpdateAppListView();
            }
        }
    }

    public void DeleteTagPlayerData(System.Guid tagGuid)
    {
        if (dicProPlayer.ContainsKey(tagGuid))
        {
            dicProPlayer.Remove(tagGuid);
        }
        else
        {
            Debug.LogError("dicProPlayer不包含guid为" + tagGuid + "的目标玩家！");
        }        
        // The applicant list is redrawn even when the guid was not found.
        GameObject obj = CloverUtils.GetUIObjByName("UnionManagePage");
        if (obj)
        {
            obj.GetComponent<UnionManagePage>().UpdateAppListView();
        }
    }

    public void AddUnionMember(UnionPlayerData data)
    {
        // A duplicate guid is logged and returns before any UI refresh.
        if (!dicUnionPlayer.ContainsKey(data.guid))
        {
            dicUnionPlayer.Add(data.guid, data);
        }
        else
        {
            Debug.LogError("GUID为" + data.guid + "的玩家已经存在与军团成员的字典中了！");
            return;
        }

        GameObject obj = CloverUtils.GetUIObjByName("UnionManagePage");
        if (obj)
        {
            UnionManagePage UMPage = obj.GetComponent<UnionManagePage>();
            if (UMPage.cUnionSelect == 1)
            {
                UMPage.RefreshHead();
                UMPage.Refresh();
            }                
        }
    }

    public void DeletTagUnionPlayerData(System.Guid tagGuid)
    {
        // Position-3 members are checked first, then the position-2 list. This method never
        // removes the leader.
        if (dicUnionPlayer.ContainsKey(tagGuid))
        {
            dicUnionPlayer.Remove(tagGuid);
        }
        else
        {
            bool find = false;

            foreach (UnionPlayerData data in asUnionLeaderList)
            {
                if (data.guid == tagGuid)
                {
                    // The removal inside foreach is followed at once by break, so the enumerator
                    // is never advanced after the list changes.
                    asUnionLeaderList.Remove(data);
                    find = true;
                    break;
                }
            }

            if (!find)
            {
                Debug.LogError("dicUnionPlayer中没有guid为" + tagGuid + "的玩家，删除失败！");
            }            
        }

        GameObject obj = CloverUtils.GetUIObjByName("UnionManagePage");
        if (obj)
        {
            UnionManagePage UMPage = obj.GetComponent<UnionManagePage>();
            if (UMPage.cUnionSelect == 1)
            {
                UMPage.RefreshHead();
                UMPage.Refresh();
            }
        }

        // UnionPage is refreshed after every removal attempt, whether it succeeded or not.
        obj = CloverUtils.GetUIObjByName("UnionPage");
        if (obj)
        {
            obj.GetComponent<UnionPage>().Refresh();
        }
    }

    public void SetPlayerBOnline(System.Guid tagGuid, bool bOnline)
    {
        GetTagUnionPlayerData(tagGuid);
    }

    #region "军团升级"
    public bool CanMyUnionUpGrade()
    {
        UnionLvData info = GetSelfUnionLvlData();
        // True when the union's wealth covers the upgrade cost listed on its current level's row.
        if (info.upgradeCost <= myUnion.unionWealth)
        {
            return true;
        }
        return false;
    }
    public void MyUnionLvUp()
    {
        // The cost is read from the current level's row before the increment. At level 3 with a
        // cost of 5000 and wealth of 8000, the union becomes level 4 with 3000 wealth.
        UnionLvData info = GetTagUnionLvlData(myUnion.level);
        myUnion.level++;
        myUnion.unionWealth -= info.upgradeCost;

        GameObject obj = CloverUtils.GetUIObjByName("UnionManagePage");
        if(obj)
        {
            UnionManagePage UMPage = obj.GetComponent<UnionManagePage>();
            UMPage.RefreshHead();
            UMPage.RefreshRes();
            UMPage.Refresh();
        }
    }
    #endregion

    /// <summary>
    /// 设置指定军团成员的职位
    /// </summary>
    /// <param name="tagGuid"></param>
    public void SetTagUnionPlayerPosition(System.Guid tagGuid ,byte pos)
    {
        UnionPlayerData data = GetTagUnionPlayerData(tagGuid);
        if (data != null)
        {
            data.position = pos;
            // Position 1 becomes unionLeader and leaves the position-2 list. This method does not
            // move the previous leader object.
            if (pos == 1)
            {
                for (int i = 0, imax = asUnionLeaderList.Count; i < imax; i++)
                {
                    if (asUnionLeaderList[i].guid == data.guid)
                    {
                        asUnionLeaderList.RemoveAt(i);
                        break;
                    }
                }
                unionLeader = data;
            }

            // Position 2 is appended to asUnionLeaderList and removed from the position-3 members.
            if (pos == 2)
            {
                asUnionLeaderList.Add(data);
                if (dicUnionPlayer.ContainsKey(tagGuid))
                {
                    dicUnionPlayer.Remove(tagGuid);
                }
            }

            // Position 3 goes back into dicUnionPlayer and leaves asUnionLeaderList. Add throws if
            // the guid is already in the dictionary.
            if (pos == 3)
            {
                dicUnionPlayer.Add(data.guid, data);

                for (int i = 0, imax = asUnionLeaderList.Count; i < imax; i++)
                {
                    if (asUnionLeaderList[i].guid == data.guid)
                    {
                        asUnionLeaderList.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        // The member view is refreshed only when the page is active on tab 1, even if the guid was
        // not found.
        GameObject gm = CloverUtils.GetUIObjByName("UnionManagePage");
        if (gm && gm.activeSelf)
        {
            UnionManagePage UMPage = gm.GetComponent<UnionManagePage>();
            if (UMPage.cUnionSelect == 1)
            {
                UMPage.Refresh();
            }
        }
    }

    public void SetTagUnionPlayerDonatePoint(System.Guid tagGuid, uint newValue)
    {
        UnionPlayerData data = GetTagUnionPlayerData(tagGuid);
        if (data == null)
        {
            Debug.LogError("没有找到GUID为" + tagGuid + "的军团成员数据！");
            return;
        }
        // The server's value replaces devotePoint; it is not added to it.
        data.devotePoint = newValue;

        GameObject obj = CloverUtils.GetUIObjByName("UnionManagePage");
        if (obj && obj.activeSelf)
        {
            UnionManagePage UMPage = obj.GetComponent<UnionManagePage>();
            if (UMPage.cUnionSelect == 1)
            {
                UMPage.Refresh();
            }
            // RefreshRes runs on any tab while the page is active, but Refresh only on tab 1.
            UMPage.RefreshRes();
        }
    }

    /// <summary>
    /// 军团Boss购买Buff
    /// </summary>
    /// <param name="buffID"></param>
    public void AddBossBuff(uint buffID)
    {
        // The buff's value comes from BuffReader. Repeated purchases of one id add up, so buying a
        // buff of value 0.1 three times stores about 0.3.
        BuffData targetBuff = Singleton<BuffReader>.GetInstance().GetBuff(buffID);
        if (dicBoughtBuff.ContainsKey(buffID))
        {
            dicBoughtBuff[buffID] = dicBoughtBuff[buffID] + targetBuff.value;
            return;
        }
        dicBoughtBuff.Add(buffID, targetBuff.value);
    }

    public void AddTagBuffBuyTimes(uint buffID)
    {
        if (dicBossBuff.ContainsKey(buffID))
        {
            // Counts one purchase against the configured limit. Unknown ids are only logged.
            dicBossBuff[buffID].bTimes++;
        }
        else
        {
            Debug.LogError("买了一个ID为" + buffID + "的Buff，但是客户端没有配置这玩意儿啊~！");
        }
    }

    /// <summary>
    /// Three checks run in order: purchases left, VIP level, then position for the flagged buffs.
    /// The first failing check returns false.
    /// </summary>
    public bool CanBuyTagBuff(BossBuffData data)
    {
        //剩余次数判断
        if (data.bTimes >= data.lTimes)
        {
            return false;
        }

        //vip等级判断
        if (data.needVipLv > 0)
        {
            if (Game.GetInstance().mainShape.tagPPty.wVIP < data.needVipLv)
            {
                return false;
            }
        }

        //是否需要指挥官权限判断
        if (data.isNeed_CM>0)
        {
            // Flagged buffs are refused when the player's position number is above 1, so only
            // positions 0 and 1 pass.
            UnionPlayerData pData = GetSelfUnionPlayerData();
            if (pData.position > 1)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// 重置所有捐赠状态
    /// </summary>
    private void ResetAllDonateState()
    {
        // Zeroes every donation type's use count. ResetAllState calls it.
        foreach (KeyValuePair<byte , UnionDonateData > pair in dicDonate)
        {
            pair.Value.timeUsed = 0;
        }
    }

    public bool CanDonateOrNot()
    {
        // Returns false as soon as any one type has reached its limit, so every type must have
        // uses left. An empty table returns true.
        foreach (KeyValuePair<byte, UnionDonateData> pair in dicDonate)
        {
            if (pair.Value.timeLimit<=pair.Value.timeUsed)
            {
                return false;
            }
        }
        return true;
    }

    public void DonateSucess(byte type)
    {
        if (dicDonate.ContainsKey(type))
        {
            // Counts one use of the type the server confirmed. Unknown types are logged, but the
            // page still refreshes.
            dicDonate[type].timeUsed++;
        }
        else
        {
            Debug.LogError("没有找到服务器返回的Type为"+type+"的捐赠类型！");
        }

        GameObject obj = CloverUtils.GetUIObjByName("UnionManagePage");
        if (obj)
        {
            UnionManagePage UMPage = obj.GetComponent<UnionManagePage>();
            UMPage.RefreshRes();
            UMPage.RefreshHead();
            if (UMPage.cUnionSelect == 2)
	        {
                UMPage.Refresh();
            }
        }
    }

    /// <summary>
    /// 判断当前是否还能喂食自己的帮会Boss
    /// </summary>
    /// <returns></returns>
    public bool CanFeedSelfBoss()
    {
        // Any nonzero sBossState refuses feeding.
        if (sBossState >0)
        {
            return false;
        }

        // factor is 10 raised to the digit count of maxFeed4UnionSBoss, so the modulo below keeps
        // that many low digits of selfBossID. With a maximum of 5 the factor is 10: selfBossID
        // 1003 gives 3 and allows feeding, while 1005 gives 5 and refuses it.
        ushort factor = (ushort)(Mathf.Pow(10f, Singleton<GlobalConfig>.GetInstance().maxFeed4UnionSBoss.ToString().Length));
        if (selfBossID % factor >= Singleton<GlobalConfig>.GetInstance().maxFeed4UnionSBoss)
        {
            return false;
        }
        return true;
    }


    /// <summary>
    /// Returns a boss type's open times keyed by weekday, or null for an unknown type.
    /// </summary>
    public Dictionary<byte , TimeSection> GetTagTypeBossData(byte type)
    {
        if (dicBoss.ContainsKey(type))
        {
            return dicBoss[type].dicOpenTime;
        }
        return null;
    }
    public List<BaseDef.tagDropGoods> GetTagTypeBossRewardList(byte type)
    {
        if (dicBoss.ContainsKey(type))
        {
            return dicBoss[type].dropList;
        }
        Debug.LogError("没有找到Type为"+type+"的本地奖励配置，检查下这个类型的Boss奖励配置！");
        return null;
    }

    /// <summary>
    /// 根据指定的Boss类型获取下一次该Boss结束的部分
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public DateTime GetTagTypeEndTime(byte type)
    {
        UnionBossData data = null;
        if (dicBoss.ContainsKey(type))
        {
            dicBoss.TryGetValue(type, out data);
        }
        else
        {
            Debug.LogError("不包含目标类型Boss时间信息！传入Type错误！type = " + type);
        }

        Dictionary<byte, TimeSection> dicOpenTime = data.dicOpenTime;
        // Type 0 is judged by sBossState and every other type by wBossState.
        byte state = wBossState;

        if (type == 0)
        {
            state = sBossState;
        }
        DateTime nearDay = new DateTime();
        if (dicOpenTime!=null)
        {
            DateTime sTime = Game.GetInstance().GetServerTime();

            byte week = (byte)sTime.DayOfWeek;
            string factor = "";
            //未开始，找下次开始的时间
            if (state == 0)
            {
                // While the state is 0, days are tried from today forward. The result is the first
                // day that has an entry and whose start plus one minute is after the current
                // server time. At 21:00 on a day starting at 20:00, that day is skipped and the
                // next listed day is used.
                while (true)
                {
                    week = (byte)sTime.DayOfWeek;

                    if (dicOpenTime.ContainsKey(week))
                    {
                        factor = dicOpenTime[week].start;
                        // The hour comes from the first two characters and the minute from the
                        // last two, so "20:30" and "2030" both give 20 and 30.
                        int hour = int.Parse(factor.Substring(0, 2));
                        int min = int.Parse(factor.Substring(factor.Length - 2));

                        nearDay = new DateTime(sTime.Year, sTime.Month, sTime.Day, hour, min, 0);
                        // The added minute means a 20:00 start still counts as upcoming until
                        // 20:01.
                        nearDay = nearDay.AddMinutes(1f);

                        if (nearDay > Game.GetInstance().GetServerTime())
                        {
                            break;
                        }    
                    }
                    // Moves to the next day. sTime keeps its time of day, but only its date is
                    // used.
                    sTime = sTime.AddDays(1f);
                }           
            }
            else
            {
                // While the state is nonzero, only today's end time plus one minute is used. A day
                // with no entry is logged and returns DateTime's default value.
                if (dicOpenTime.ContainsKey(week))
                {
                    factor = dicOpenTime[week].end;
                    int hour = int.Parse(factor.Substring(0, 2));
                    int min = int.Parse(factor.Substring(factor.Length - 2));

                    nearDay = new DateTime(sTime.Year, sTime.Month, sTime.Day, hour, min, 0); 
                    nearDay = nearDay.AddMinutes(1f);
                }
                else
                {
                    Debug.LogError("出错了！服务器说的可以打Boss，但是这个时间本地配置根本不会开Boss呀~");
                    return nearDay;
                }
            }
        }
        return nearDay;
    }

   public TimeSection GetTimeSection()
    {
        // Today's window for boss type 0, or null when today has no entry.
        Dictionary<byte, TimeSection> dicTime = GetTagTypeBossData(0);
        DateTime sTime = Game.GetInstance().GetServerTime();

        byte week = (byte)sTime.DayOfWeek;

        if (dicTime.ContainsKey(week))
        {
            return dicTime[week];
        }
        return null;
    }

   private DateTime String2CSharpTime(string timeStr)
   {
       // Builds today's server date at the hour and minute in timeStr, reading them the same way
       // as GetTagTypeEndTime.
       DateTime sTime = Game.GetInstance().GetServerTime();

       int hour = int.Parse(timeStr.Substring(0, 2));
       int min = int.Parse(timeStr.Substring(timeStr.Length - 2));

       DateTime time = new DateTime(sTime.Year, sTime.Month, sTime.Day, hour, min, 0);
       return time;
   }
    /// <summary>
    /// 设置倒计时总时间，方便按比例显示进度条
    /// return ：返回start时间
    /// </summary>
    /// <returns></returns>
   public DateTime SetTotalTimeSpan()
   {
       // The window length is end minus start on today's date, so 20:00 to 21:30 gives 90 minutes.
       // It is stored in totalTimeSpan, and start is returned. When today has no window, the
       // current server time is returned and totalTimeSpan keeps its old value.
       DateTime endTime = Game.GetInstance().GetServerTime();
       TimeSection section = GetTimeSection();

       if (section == null)
       {
           Debug.LogError("活动时间内没有找到本地配置的时间区域！");
           return endTime;
       }      
       DateTime start = String2CSharpTime(section.start);
       DateTime end = String2CSharpTime(section.end);

       totalTimeSpan = (end - start);
       return start;
    }

    /// <summary>
    /// Picks the colour tag for a member count. The first tag is the default, the second applies
    /// from 80% of the level's member limit (truncated), and the third at or above the limit. With
    /// a limit of 30, the second applies from 24 and the third from 30.
    /// </summary>
    public string SetMemberCountColor(ushort count, ushort level)
   {
       UnionLvData lvData = GetTagUnionLvlData(level);

       string strColor = "[54ff00]";
       if (count >= (ushort)(lvData.memberLimit*0.8f))
       {
           strColor = "[fff000]";
       }

       if (count >= lvData.memberLimit)
       {
           strColor = "[ff0000]";
       }

       return strColor;
   }

   

    public bool IsTagUnionApplying(Guid tagGuid)
   {
       // Linear scan. Returns true on the first matching guid.
       for (int i = 0, imax = appIngList.Count; i < imax; i++)
       {
           if (appIngList[i] == tagGuid)
           {
               return true;
           }
       }
       return false;
    }

    public void AddUnionNews(BaseDef.tagUnionNews data , bool isRefresh)
    {
        // When the list holds more than 100 entries, the item at index 99 is removed before the
        // new entry goes to the front.
        if (newsList.Count > 100)
        {
            newsList.RemoveAt(99);
        }
        newsList.Insert(0, data);

        // Without isRefresh, the entry is only inserted at the front, with no sort and no redraw.
        if (isRefresh)
        {
            // The comparison takes its arguments as (info1, info0) and returns -1 when info0 is
            // older. Later times therefore sort first, leaving the newest news at index 0.
            newsList.Sort(delegate(BaseDef.tagUnionNews info1, BaseDef.tagUnionNews info0)
            {
                if (info0.time == info1.time)
                {
                    return 0;
                }
                if (info0.time < info1.time)
                {
                    return -1;
                }
                else
                {
                    return 1;
                }
            });

            GameObject obj = CloverUtils.GetUIObjByName("UnionManagePage");
            if (obj)
            {
                UnionManagePage UMPage = obj.GetComponent<UnionManagePage>();
                if (UMPage.cUnionSelect == 4)
                {
                    UMPage.Refresh();
                }
            }
        }
    }

    public void SetLatestExitUnionTime(uint time)
    {
        latestExitUnionTime = time;

        // canJoinUnion becomes true only when the exit is at or before the midnight that starts
        // the current server day. An exit late yesterday allows joining; an exit earlier today
        // does not.
        DateTime testTime = CloverUtils.CPlusTime2CSharp(time);

        DateTime time0 = Game.GetInstance().GetServerTime();
        DateTime time1 = new DateTime(time0.Year , time0.Month , time0.Day , 0 , 0 , 0);

        if (time1 >= testTime)
        {
            canJoinUnion = true;
        }
        else
        {
            canJoinUnion = false;
        }
    }

    public void ResetAllState()
    {
        // Reloads the shop table to restore remaining purchase counts and zeroes donation uses. It
        // also resets the join, mend and welfare state; boss states and buff counters are left as
        // they are.
        LoadUnionShopData();
        ResetAllDonateState();
        canJoinUnion = true;
        mendTime = 0;
        welfareState = 0;
    }

    public void ChangeSelfBossState()
    {
        // Toggles between 0 and 1. Any other value is left unchanged.
        if (sBossState ==0)
        {
            sBossState = 1;
        }
        else if (sBossState == 1)
        {
            sBossState = 0;
        }
    }
    public void ChangeWorldBossState()
    {
        if (wBossState == 0)
        {
            wBossState = 1;
        }
        else if (wBossState == 1)
        {
            wBossState = 0;
        }
    }
    public bool CanDismissUnion()
    {
        // Dismissal is refused while either boss state is 1.
        if (wBossState == 1 || sBossState == 1)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 是否显示军团状态提示
    /// </summary>
    /// <returns></returns>
    public bool IsNotice()
    {
        bool result = false;
        // No notice is raised unless the "Union" feature is open.
        if (CloverUtils.IsOpen("Union",false))
        {
            // Without a union, the notice follows canJoinUnion alone.
            if (myUnion.unionGuid == Guid.Empty)
            {
                result = canJoinUnion;
                return result;
            }
               
            // The checks below only ever set result to true, so any one of them raises the notice.
            if (sBossState ==1 || wBossState==1)
            {
                result = true;
            }

            if (welfareState == 0)
            {
                result = true;
            }
            else
            {
                // With a welfare state of 1, the notice shows only when this union is the
                // occupying one. A state of 2 or more never raises it here.
                UnionData uData = GetOccupyWBUnionData();
                if (uData != null)
                {
                    if (uData.unionGuid == myUnion.unionGuid)
                    {
                        if (welfareState < 2)
                        {
                            result = true;
                        }
                    }
                }
            }

            UnionPlayerData uSelfData = GetSelfUnionPlayerData();
            if (uSelfData != null)
            {
                // Positions below 3 also see the notice when the union can level up or has pending
                // applications.
                if (uSelfData.position <3)
                {
                    if (CanMyUnionUpGrade() || dicProPlayer.Count >0)
                    {
                        result = true;
                    }
                }
            }
            
            // CanDonateOrNot is true only while every donation type still has uses left.
            if (CanDonateOrNot())
            {
                result = true;
            }
        }

        return result;
    }
}
}
