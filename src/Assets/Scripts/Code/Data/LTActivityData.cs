/*
 * Keeps the client-side state of a recharge-reward activity and a recharge ranking, decoded from
 * server messages. DecodeChargeGiftConfig must arrive before DecodeChargeGiftRewardMsg and
 * ChangeReChargeRewardState, because those only update days already in dicChargeReward. The query
 * methods read the day states and the section bitmask to decide what can be claimed. The
 * state-changing methods refresh the activity page when it is showing.
 */
using System;
using System.Collections.Generic;

using USocket.Messages;
using CalriVex;
using UnityEngine;

namespace CalriVex
{
    public class ChargeDayReward
    {
        public static class DayRewardState { public const ushort BEFORE = 0, NEXT = 1, NOT = 2, GOT = 3, MISS = 4; }
        public ushort day;
        public List<BaseDef.tagDropGoods> rewardList;
        public ushort state; //0 不可领取 1 已领取 2 可领取
        public ChargeDayReward()
        {
            rewardList = new List<BaseDef.tagDropGoods>();
        }
    }

    public class ChargeSectionReward
    {
        public ushort section_Day;
        public List<BaseDef.tagDropGoods> sectionRewardList;

        public ChargeSectionReward()
        {
            sectionRewardList = new List<BaseDef.tagDropGoods>();
        }
    }

    public class LTActivityData : Singleton<LTActivityData>
    {
        /// <summary>
        /// Bit i set means section i of chargeSectionRewardList has been granted.
        /// GetNowNeedChargeSectionReward and HadChargeReward2Get both read it.
        /// </summary>
        public ushort ChargeRewardSection_State; // bit 1 累计已经发放 0 未发放
        /// <summary>
        /// Recomputed as a side effect of HadChargeReward2Get.
        /// </summary>
        public ushort chargedDay; //累计充值的天数
        public DateTime ChargeReward_EndingTime;
        public Dictionary<ushort, ChargeDayReward> dicChargeReward; // 本期累计奖励
        public List<ChargeSectionReward> chargeSectionRewardList; // 本期累计奖励区段

        public List<RankRewardData> rankRewardList; // 充值排行榜的排名奖励

        public DateTime ChargeRank_EndingTime; // 充值排行榜的结束时间

        public LTActivityData()
        {
            dicChargeReward = new Dictionary<ushort, ChargeDayReward>();
            chargeSectionRewardList = new List<ChargeSectionReward>();
            rankRewardList = new List<RankRewardData>();
        }

        // 解码充值有礼领奖结果 1009
        public void DecodeChargeGiftRewardMsg(UMessage msg)
        {
            ushort dayCount = msg.ReaduShort();
            for (int i = 1; i < dayCount; i++)
            {
                if (dicChargeReward.ContainsKey((ushort) i))
                {
                    dicChargeReward[(ushort) i].state = msg.ReaduShort();
                }
                else
                {
                    // A state for a day missing from the config is still read and dropped, so the
                    // fields that follow stay aligned in the message.
                    msg.ReaduShort();
                }
            }

            // The section bitmask and the ending time follow only when the day count is nonzero.
            if (dayCount != 0)
            {
                ChargeRewardSection_State = msg.ReaduShort();
                ChargeReward_EndingTime = CloverUtils.CPlusTime2CSharp(msg.ReadUInt());
            }

            RefreshReChargeRewardPage();
        }


        // 解码充值有礼配置 1010
        public void DecodeChargeGiftConfig(UMessage msg)
        {
            // Both tables are cleared and rebuilt, so a new config fully replaces the old one.
            dicChargeReward.Clear();
            ushort dayCount = msg.ReaduShort();
            for (int i = 0; i < dayCount; i++)
            {
                ChargeDayReward dayReward = new ChargeDayReward();
                // Days are numbered from 1 in message order. Later messages use this number as the
                // key.
                dayReward.day = (ushort) (i + 1);
                ushort count = msg.ReaduShort();
                // Each reward is a pair of uints, the goods ID and then the count.
                for (int j = 0; j < count; j++)
                {
                    BaseDef.tagDropGoods rewardItem = new BaseDef.tagDropGoods();
                    rewardItem.nGoodsID = msg.ReadUInt();
                    rewardItem.nCount = msg.ReadUInt();
                    dayReward.rewardList.Add(rewardItem);
                }

                dicChargeReward.Add(dayReward.day, dayReward);
            }

            chargeSectionRewardList.Clear();
            dayCount = msg.ReaduShort();
            for (int i = 0; i < dayCount; i++)
            {
                ChargeSectionReward sectionReward = new ChargeSectionReward();
                // A section carries its own day threshold, read from the message rather than taken
                // from its position.
                sectionReward.section_Day = msg.ReaduShort();
                ushort count = msg.ReaduShort();
                for (int j = 0; j < count; j++)
                {
                    BaseDef.tagDropGoods rewardItem = new BaseDef.tagDropGoods();
                    rewardItem.nGoodsID = msg.ReadUInt();
                    rewardItem.nCount = msg.ReadUInt();
                    sectionReward.sectionRewardList.Add(rewardItem);
                }

                chargeSectionRewardList.Add(sectionReward);
            }
        }

        // 解码充值排行榜排名奖励 4404
        public void DecodeChargeRankRewardConfig(UMessage msg)
        {
            // Filled in a local list and assigned at the end, so rankRewardList changes only once
            // the whole message has been read.
            List<RankRewardData> lRankRewardList = new List<RankRewardData>();
            ushort rankCount = msg.ReaduShort();
            for (int i = 0; i < rankCount; i++)
            {
                RankRewardData rankTypd = new RankRewardData();
                rankTypd.rankType = BaseDef.eRankType.RT_CHARGE;
                rankTypd.rewardType = 0;
                ushort minRank = msg.ReaduShort();
                ushort maxRank = msg.ReaduShort();
                rankTypd.rankArea = StringUtil.GetInstance().GetString(14, 1306);

                // The localized template receives either one rank or a range. minRank 4 and
                // maxRank 10 give "4-10", while equal values give the single number.
                if (minRank == maxRank)
                {
                    rankTypd.rankArea = string.Format(rankTypd.rankArea, maxRank);
                }
                else
                {
                    rankTypd.rankArea = string.Format(rankTypd.rankArea, minRank + "-" + maxRank);
                }
    
                // rewardCount drives the loop and also stays on the record.
                rankTypd.rewardCount = msg.ReaduShort();
                for (int j = 0; j < rankTypd.rewardCount; j++)
                {
                    BaseDef.tagDropGoods goodsItem = new BaseDef.tagDropGoods();
                    goodsItem.nGoodsID = msg.ReadUInt();
                    goodsItem.nCount = msg.ReadUInt();
                    rankTypd.rewardList.Add(goodsItem);
                }

                lRankRewardList.Add(rankTypd);
            }

            ChargeRank_EndingTime = CloverUtils.CPlusTime2CSharp(msg.ReadUInt());

			// The new list is handed to RankRewardDataReader before it replaces the local copy.
			Singleton<RankRewardDataReader>.GetInstance().AddRankReward(lRankRewardList);

            rankRewardList = lRankRewardList;
        }

        // 改变充值回馈奖励状态
        public void ChangeReChargeRewardState(ushort dayKey, ushort state)
        {
            // An unknown day is logged as a server error, but the page is refreshed either way.
            if (dicChargeReward.ContainsKey(dayKey))
            {
                dicChargeReward[dayKey].state = state;
            }
            else
            {
                Debug.LogError("服务器发过来的天数错误！");
            }

            RefreshReChargeRewardPage();
        }

        // 获得第一名的奖励
        public List<BaseDef.tagDropGoods> GetChargeRankFirstRewards()
        {
            // The first entry is the first rank range in the config message; an empty or missing
            // list gives null.
            if (rankRewardList != null && rankRewardList.Count > 0)
            {
                return rankRewardList[0].rewardList;
            }

            return null;
        }

        // 从GUID获得排行榜数据
        public BaseDef.tagRankInfo GetTagPlayerInfoByGuid(Guid tagGuid)
        {
            // Linear search over the charge ranking. Returns null when no player has the GUID.
            Dictionary<ushort, BaseDef.tagRankInfo> baseTopList = GetChargeRankDic();
            foreach (BaseDef.tagRankInfo player in baseTopList.Values)
            {
                if (player.guid == tagGuid)
                {
                    return player;
                }
            }

            return null;
        }

        public ChargeSectionReward GetNowNeedChargeSectionReward()
        {
            if (chargeSectionRewardList == null || chargeSectionRewardList.Count <= 0)
            {
                return null;
            }

            // Returns the first section whose bit is clear. With three sections and a bitmask of 3
            // (bits 0 and 1 set) it returns the third. When every bit is set it returns the last
            // section rather than null.
            for (int i = 0; i < chargeSectionRewardList.Count; i++)
            {
                int Index = 1 << i;
                if ((Index & ChargeRewardSection_State) == 0)
                {
                    return chargeSectionRewardList[i];
                }
            }

            return chargeSectionRewardList[chargeSectionRewardList.Count - 1];
        }

        //判断是否当天充值
        public bool HasChargedToday()
        {
            // True as soon as any day has state 1. An empty table gives false.
            foreach (ChargeDayReward cdr in dicChargeReward.Values)
            {
                if (1 == cdr.state)
                {
                    return true;
                }
            }
            return false;
        }


        // 刷新充值回馈的界面
        public void RefreshReChargeRewardPage()
        {
            GameObject UIObj = CloverUtils.GetUIObjByName("TimeLimitActPage");
            // Refreshes only when the page exists and its charge-return panel is active.
            if (UIObj && UIObj.GetComponent<TimeLimitActPage>().chargeReturn.ActiveSelf())
            {
                UIObj.GetComponent<TimeLimitActPage>().chargeReturn.Refresh();
            }
        }

        public Dictionary<ushort, BaseDef.tagRankInfo> GetChargeRankDic()
        {

            // Reads the RT_CHARGE ranking held by DBACostReader; nothing is cached here.
            return Singleton<DBACostReader>.GetInstance().FindRankData(BaseDef.eRankType.RT_CHARGE);
        }


        // 有没有奖励可以领取
        public bool HadChargeReward2Get()
        {
            // States 3 and 2 both count as charged days, and state 2 alone also means a day reward
            // is waiting. For example, states 3, 2 and 0 give chargedDay 2 and already make the
            // result true.
            bool haveReward = false;
            chargedDay = 0;
            foreach (ChargeDayReward cdr in dicChargeReward.Values)
            {
                if (3 == cdr.state)
                {
                    chargedDay++;
                }
                if (2 == cdr.state)
                {
                    chargedDay++;
                    haveReward = true;
                }
            }

            for (int i = 0, iMax = chargeSectionRewardList.Count; i < iMax; i++)
            {
                // Shift binds tighter than &, so this tests bit i. A section not yet granted whose
                // section_Day has been reached makes a reward claimable.
                if ((1 << i & ChargeRewardSection_State) == 0)
                {
                    if (chargedDay >= chargeSectionRewardList[i].section_Day)
                    {
                        haveReward = true;
                        break;
                    }
                }
            }

            return haveReward;
        }

        public bool IsChargeReturnActOpen()
        {
            // The activity is open while any day is below state 3. An empty table counts as
            // closed.
            foreach (ChargeDayReward cdr in dicChargeReward.Values)
            {
                if (cdr.state < 3)
                {
                    return true;
                }
            }
            return false;
        }

        public void TweentyFourReset()
        {
            // Only sends the daily-state request; no local state changes here.
            NetManager.getInstance().QuestReChargeDailyState();
        }
    }
}
