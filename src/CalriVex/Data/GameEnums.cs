namespace CalriVex
{
    // 征兵类型: A/B/C 单抽, 10 十连抽
    public enum CONSCRIPTION_TYPE
    {
        CONSCRIPTION_NULL,
        CONSCRIPTION_A,
        CONSCRIPTION_B,
        CONSCRIPTION_C,
        CONSCRIPTION_10,
    }

    // 字符串表的分类(取字符串调用未占用的分类号)
    public enum STRING_INDEX
    {
        SI_NATURE = 2,
    }

    // SI_NATURE 分类下的字符串
    public enum NATURE
    {
        NATURE_GOT_ITEM,        // 获得物品:{0}
        NATURE_OBTAIN,          // 获得{0}
    }

    // 军团Boss状态(UnionDataReader.sBossState)
    public enum BOSS_STATE
    {
        BOSS_DEAD,
        BOSS_LIVE,
    }

    // 军团骚扰结果: 小于 CHARASS_COUNTER 的为骚扰成功的结果
    public enum CHARASS_RESULT_TYPE
    {
        CHARASS_COUNTER = 1,
    }

    // 聊天频道, 与 eChatType 同值
    public enum CHAT_ACT_TYPE
    {
        CHAT_ACT_FAMILY = BaseDef.eChatType.CHAT_UNION,
    }

    // 区域: 离开军团返回主城(同 ChangeRgn(2))
    public enum eRgnType
    {
        eRgn_Cross = 2,
    }

    // 在线奖励领取状态(tagOnlineReward.gotState)
    public enum OLR_GotState
    {
        CANNT_GET,
        CAN_GET,
        HAVE_GOT,
    }

    // Buff 效果: 其余效果值同 TROOP_FIGHTATTR_TYPE, 0 为伤血(不改属性)
    public enum eEffectType
    {
        eET_reduceHp,
    }
}
