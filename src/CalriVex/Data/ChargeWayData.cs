/*
 * Exposes the daily charge-reward states under another namespace as ushort constants aliased from
 * ChargeDayReward.DayRewardState, plus two numbered enums of union battle and welfare types.
 */
namespace Sgp
{
    public class ChargeWayData
    {
        // 充值回馈每日奖励的状态, 同 ChargeDayReward.DayRewardState
        public static class ChargeRewardState
        {
            public const ushort Charged = CalriVex.ChargeDayReward.DayRewardState.NOT;
            public const ushort Geted = CalriVex.ChargeDayReward.DayRewardState.GOT;
        }
    }
}

namespace CustomerData
{
    // 军团跨服战斗类型
    public enum tagUnionCrossType
    {
        eUnionCrossTypeWorldBossBoss = 2,
        eUnionCrossTypeUnionBoss = 3,
    }

    // 军团福利类型: 1 每日福利
    public enum tagUnionWelfareType
    {
        eUnionWelfareTypeOccupyBossAward = 2,
    }
}
