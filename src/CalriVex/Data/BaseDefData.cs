/*
 * Defines plain records for drop items, mail, invite-charge tasks and quests. It also defines
 * enums and byte constants whose values mirror other enums or server fields, so values can be cast
 * across unchanged.
 */
using System;
using System.Collections.Generic;

namespace BaseDef
{
    // 掉落/奖励物品: 物品ID与数量
    public class tagDropGoods
    {
        public uint nGoodsID;
        public uint nCount;
    }

    // 邮件
    public class tagMail
    {
        public uint nID;
        public string strName;
        public string strDes;
        public uint mailTime;                   // 服务器(C++)时间
        public bool bRead;
        /// <summary>
        /// Starts empty, never null, on a new mail; MainPlayer.DecodeData4Mail appends one entry
        /// per attachment.
        /// </summary>
        public List<tagDropGoods> listGoods = new List<tagDropGoods>();
    }

    // 好友邀请充值返利任务(quest_IviCharge)
    public class FinviteReturn
    {
        public byte fiQuestType;
        public string icon;
        public uint tScale;                     // 目标值
        public uint curScale;                   // 当前值
        public byte gotState;                   // 0 未领取 1 已领取
        public uint decTextID;
        public List<tagDropGoods> rewardList = new List<tagDropGoods>();
    }

    // 玩家身上的任务
    public class tagQuest
    {
        public int nQuestID;
        public bool bComplete;
    }

    // 部队装备操作, 与 OPERATE_GOODS 同值
    public enum ARMY_EQUIP_OPERATOR
    {
        AEO_ADD = OPERATE_GOODS.OG_ADD,
        AEO_REMOVE = OPERATE_GOODS.OG_REMOVE,
        AEO_MOUNT = OPERATE_GOODS.OG_MOUNT,
        AEO_UNMOUNT = OPERATE_GOODS.OG_UNMOUNT,
        AEO_RELACE = OPERATE_GOODS.OG_REPLACE,
        /// <summary>
        /// Takes the next integer after OG_REPLACE, since an implicit enum value follows the
        /// previous member.
        /// </summary>
        AEO_UNSTOCK,
    }

    // 聊天频道, 与 eChatType 同值
    public enum CHAT_DATA
    {
        CHAT_DATA_ORDINARY = eChatType.CHAT_NONE,
        CHAT_DATA_PM = eChatType.CHAT_PRIVATE,
        CHAT_DATA_WORLD = eChatType.CHAT_WOLRD,
        CHAT_DATA_SYSTEM = eChatType.CHAT_SYSTEM,
    }

    // 每日签到状态
    public enum DOUBLE_SIGN_STATE
    {
        DSS_NOT_SIGN,
    }

    // 战斗中途退出, 回主城
    public enum ENUM_PUBLIC_TIP
    {
        PUBLIC_TIP_BATTLEFAILD,
    }

    // 物品所在的背包: 1 普通背包 2 装备栏(MSG_S2C_GOODS_OPERATE 的 bType)
    public enum GDT_TYPE
    {
        GDT_NORMAL = 1,
        /// <summary>
        /// Implicitly 2; MainPlayer.FindGoods(Guid, byte) sends 1 to the package and any other
        /// value to the equipment slot.
        /// </summary>
        GDT_EQUIP,
    }

    // 物品品质(从1起, 白色最低)
    public enum GOOD_QUALITY
    {
        /// <summary>
        /// Starting at 1 means a default of 0 names no quality.
        /// </summary>
        QUALITY_WHITE = 1,
    }

    // 装备适用的兵种: 0 全部, 其余同 TROOP_TYPE
    public enum PERSON_TYPE
    {
        /// <summary>
        /// MainPlayer.CanEquip treats 0 as fitting every troop type, which also covers items with
        /// no occupation attribute.
        /// </summary>
        PT_ALL,
    }

    // 奖励界面的分页(UIFactory.cRewardPagePre)
    public static class REWARD_TYPE
    {
        /// <summary>
        /// These are bytes so they compare directly with the byte page fields in UIFactory; 5 has
        /// no constant here.
        /// </summary>
        public const byte TYPE_SEVEN = 1;
        public const byte TYPE_DAY = 2;
        public const byte TYPE_LEVEL = 3;
        public const byte TYPE_BOX = 4;
        public const byte TYPE_ONLINE = 6;
    }

    // 区域号(Data/Scene): 军团区域
    public enum RGN_KIND
    {
        RGN_UNION = 3,
    }

    // 字符串表的分类(取字符串调用未占用的分类号)
    public enum StringType
    {
        STRING_UNION = 4,
    }

    // 部队战斗属性的计算层(stTFPtyEx 的下标)
    public enum TROOP_BASE_FIGHTPRO
    {
        TBF_TOTAL = 1,
    }
}
