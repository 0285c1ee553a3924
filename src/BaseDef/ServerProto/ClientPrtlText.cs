/*
 * Data carried for invites: each InviteReward holds an invited player's level and VIP reward
 * states plus a list of level-keyed rewards.
 */
namespace BaseDef
{
    using System;
    using System.Collections.Generic;

    public class InviteRewardData
    {
        public ushort nLevel;
        public tagDropGoods tdGoods;
    }

    public class InviteReward
    {
        public int inviteNo;

        public Guid playerGuid;
        public string name;
        public ushort curLevel;
        public uint rewardLvState;

        public ushort nVipLv;
        public uint rewardVipLvState;
        public List<InviteRewardData> rewardList;

        public InviteReward()
        {
            playerGuid = Guid.Empty;
            // Starts empty so callers can append without a null check.
            rewardList = new List<InviteRewardData>();
        }
    }
}
