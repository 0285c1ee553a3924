/*
 * Plain data holders for the legion feature: summaries, applicants and members, table rows for
 * levels, donations, shop, defence repair, boss times and hatred text, and results and rankings.
 * None of these classes has behaviour. UnionPlayerData adds position and contribution to
 * ProPlayerData, and PersonRankData adds the player's own name, sex, VIP and rank to RankData.
 * Every list and dictionary field is created empty at construction, so entries can be added
 * without a null check.
 */
using System;
using System.Collections.Generic;
using BaseDef;

namespace CalriVex
{
    // 军团的申请状态(UnionData.proState)
    public enum UnionProState
    {
        applying = 1,
        own = 2,
    }

    // 军团
    public class UnionData
    {
        public Guid unionGuid;
        public string unionName;
        public string leaderName;
        public ushort unionIcon;
        public ushort level;
        public ushort m_Count;                  // 成员数
        public uint unionDefence;               // 防务
        public uint unionWealth;                // 财富
        /// <summary>
        /// Compare against cast enum values, for example (byte)UnionProState.own, which is 2.
        /// </summary>
        public byte proState;                   // UnionProState
        public byte occupyState;                // 世界Boss占领状态
        public ushort hatred;                   // 仇恨值
        public DateTime attackTime;             // 下次可互动的时间
    }

    // 申请加入军团的玩家
    public class ProPlayerData
    {
        public Guid guid;
        public string name;
        public byte cSex;
        public ushort nLevel;
        public ushort vipLv;
        public ushort wMilitaryRank;
        public uint fight;
    }

    // 军团成员
    public class UnionPlayerData : ProPlayerData
    {
        public byte position;                   // 职位
        public uint devotePoint;                // 贡献
    }

    // 军团等级(Data/UnionData)
    public class UnionLvData
    {
        public ushort level;
        public ushort memberLimit;
        public uint upgradeCost;
        public uint defence;
    }

    // 军团捐赠(Data/UnionDonateData)
    public class UnionDonateData
    {
        public byte type;
        public uint goodsID;
        public uint count;
        public ushort selfPoint;
        public ushort unionPoint;
        public ushort timeLimit;
        public ushort timeUsed;
    }

    // 军团商店(Data/UnionShopData)
    public class UnionShopData
    {
        public byte rowNum;
        public uint goodsID;
        public uint count;
        public ushort UnionLvLimit;
        public byte isRefresh;
        public ushort times;
        public ushort cost;
    }

    // 军团防务修补(Data/UnionMend)
    public class UnionDefMendData
    {
        public byte times;
        public uint cost;
        public uint defUpValue;
        public uint getDonatePoint;
    }

    // 开放时段
    public class TimeSection
    {
        /// <summary>
        /// Both ends are kept as raw strings and are not parsed here.
        /// </summary>
        public string start;
        public string end;
    }

    // 军团Boss(Data/UnionBoosData)
    public class UnionBossData
    {
        /// <summary>
        /// Keyed by a byte per open-time entry. Assigning through the indexer replaces an existing
        /// key, while Add throws on a duplicate.
        /// </summary>
        public Dictionary<byte, TimeSection> dicOpenTime = new Dictionary<byte, TimeSection>();
        public List<tagDropGoods> dropList = new List<tagDropGoods>();
    }

    // 仇恨值提示(Data/UnionHatredText)
    public class UnionHatredTextData
    {
        public ushort changeValue;
        public uint textIndex;
    }

    // 世界Boss排名奖励(Data/UnionWBossRankReward)
    public class uwBossReward
    {
        /// <summary>
        /// The rank range stays a single raw string; it is not split into bounds.
        /// </summary>
        public string rankArea;
        public List<tagDropGoods> rewardList = new List<tagDropGoods>();
    }

    // 骚扰结果
    public class UnionRobReward
    {
        public uint hurt;
        public uint defend;
        public List<tagDropGoods> rewardList = new List<tagDropGoods>();
    }

    // 军团Boss战斗结果
    public class BossResultInfo
    {
        public uint hurtValue;
        public List<tagDropGoods> rewardList = new List<tagDropGoods>();
    }

    // 军团排名
    public class RankData
    {
        public ushort rank;
        public string unionName;
        public ushort icon;
        public uint hurt;
    }

    // 个人排名
    public class PersonRankData : RankData
    {
        /// <summary>
        /// Together with the inherited fields, a personal row also carries rank, union name, icon
        /// and hurt.
        /// </summary>
        public string name;
        public byte cSex;
        public ushort vipLv;
        public ushort wMinlitaryRank;
    }

    // 军团战中其他玩家的部队: 兵种ID -> 数量
    public class PlayerTroopData
    {
        public Guid guid;
        /// <summary>
        /// Holds one count per unit type ID. Assigning through the indexer replaces an existing
        /// count, while Add throws on a repeated ID.
        /// </summary>
        public Dictionary<ushort, ushort> armyDic = new Dictionary<ushort, ushort>();
    }
}
