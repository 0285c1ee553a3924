/*
 * Plain data holders for PVP rewards, rank-up display rows and a player's troops and fight value;
 * the only logic is in the constructors, which start every collection empty and the claimed flag
 * false.
 */
using System.Collections.Generic;

namespace CalriVex
{
    public class PVPReward
    {
        public ushort level = 0;

        /// <summary>
        /// Created empty by the constructor, so callers can add or look up entries without a null
        /// check; the win and lose tables are filled separately.
        /// </summary>
        public Dictionary<uint, ushort> dicGoods_Win;
        public Dictionary<uint, ushort> dicGoods_Lose;

        public PVPReward()
        {
            dicGoods_Win = new Dictionary<uint, ushort>();
            dicGoods_Lose = new Dictionary<uint, ushort>();
        }
    }

    public class rankUpData
    {
        public string fight;
        public string vip;
        public string name;
        public string head;
        public string rank;
    }

    public class PlayerInfo
    {
        public List<Troop> troopList;
        public System.Guid cmdGuid;
        public tagPlayerInfo cmdInfo;
        public string headSprite;
        public uint fight;
        public uint hGirlID;
    }

    public class PVPRewardInfo
    {
        public ushort winTime;
        public bool hasGot;
        public List<BaseDef.tagDropGoods> goodsList;

        public PVPRewardInfo()
        {
            hasGot = false;
            goodsList = new List<BaseDef.tagDropGoods>();
        }
    }
}
