/*
 * Shared enums and small data structs for the game, covering account, login, billing and platform
 * modes, rankings, chat, skills and targeting, resources, goods, troop and player stats, purchase
 * and resource-flow reasons, scene regions and game states. Most enums number their members
 * implicitly, so each value depends on its position, and several enums add an alias member that
 * reuses another member's value. Activity_Type uses powers of two so its values can be combined as
 * bit flags. The structs marked with a sequential layout and 4-byte packing keep their declared
 * field order, so their field order and field types fix how they are marshaled.
 */
using CalriVex;
using System;
using System.Runtime.InteropServices;
public enum Gender { UNKNOW = 0, MALE, FEMALE };
public enum AccountType
{
	/// <summary>
	/// Values 6 through 10 are not assigned, and TYPE1 to TYPE10 occupy 11 to 20.
	/// </summary>
	ANONYMOUS=0,  REGISTERED=1,  SINA_WEIBO = 2,  QQ = 3,  QQ_WEIBO = 4,  ND91 = 5,
    TYPE1 = 11, TYPE2 = 12, TYPE3 = 13, TYPE4 = 14, TYPE5 = 15, TYPE6 = 16, TYPE7 = 17, TYPE8 = 18, TYPE9 = 19, TYPE10 = 20,
}
namespace BaseDef
{
	public enum eRankType
	{
		RT_NULL,
		RT_SHOOT,			
		RT_GATE,			
		RT_FIGHT,			
		RT_LEVEL,			
		RT_ADJUTANT,		
		RT_ASYNPK,			
		RT_BOSS,		
		RT_BOARDLAND,	
		RT_ACHIVEMENT,
		/// <summary>
		/// Explicit 11 leaves 10 unused, since RT_ACHIVEMENT is 9, so RT_CHARGE is 12 and RT_TOTAL
		/// is 13 rather than a count of the members above it.
		/// </summary>
		RT_UNION = 11,
		RT_CHARGE,
		RT_TOTAL,
	};
    /// <summary>
    /// Numbered implicitly from 0 to 13, so inserting a member shifts every later value.
    /// </summary>
    public enum hWorkerMsgType
    {
        HW_NULL = 0,
        HW_ROB,
        HW_BACK,
        HW_RESCUE,
        HW_JOB,
        HW_SERVE,
        HW_MANAGE,
        HW_ROBED,
        HW_ESCAPE,
        HW_RESCUED,
        HW_JOBED,
        HW_SERVED,
        HW_MANAGED,
        HW_CANRESCUE,
    };
    public struct tagChat
    {
        public string  strText;
        public string  strSendName;
        public DateTime infoTime;
    };
    public enum eChatType
    {
        CHAT_NONE = 0,
        CHAT_PRIVATE,
        CHAT_WOLRD,
        CHAT_SYSTEM,
        CHAT_UNION,
    };
    public enum UIEFFECT_TYPE
    {
        UIET_GP_STR=0,
        UIET_GP_STR_ALL,
    };
	public enum MSGBOX_TYPE
	{
		NORMAL=0,
		MSG_OK,
	};
    public struct tagUnionNews
    {
        public UInt32 time;
        public string text;

    };
	public enum BOSSREWARD_TYPE
	{
		BR_NONE = 0,
		BR_HURT,
		BR_TIMES,
	}
	
	/// <summary>
	/// Numbered 0 to 5 before the alias.
	/// </summary>
	public enum eBillMode
	{
        BM_UNKNOWN=0,
		BM_GOOGLE,	
		BM_IOS,
        BM_MYCARD,
        BM_RK,
        BM_RK_AN,
        /// <summary>
        /// BM_NULL shares 0 with BM_UNKNOWN, so a switch over eBillMode cannot have case labels for
        /// both, and ToString on 0 may give either name.
        /// </summary>
        BM_NULL = BM_UNKNOWN,
	}
	public enum SKILL_EFFECT_TYPE
	{
		ET_HURT=1,			
		ET_RECOVER=2,			
		ET_BUFF=3,			
		ET_PASSIVITY=4,	
		ET_ROLE_XP=5,		
		ET_ROLE_RE=6,		
		ET_HURT_ROUND=7,	
		ET_TAUNT=8,		
		ET_ROLE_HURT_ROUND=9,	
	}
	public enum SKILL_TYPE
	{
		ST_NORMAL=1,		
		ST_XP=2,			
		ST_PASSIVITY=3,		
		ST_ACTIVE=4,		
	}
	public enum TARGET_TYPE
	{
		STT_SELF_ANYONE=1,	
		STT_SELF_TYPE=2,	
		STT_SELF_WEAK=3,	
		STT_SELF_ALL=4,		
		STT_SELF_NEAR=5,	
		STT_ENEMY_ANYONE=6,	
		STT_ENEMY_TYPE=7,	
		STT_ENEMY_WEAK=8,	
		STT_ENEMY_ALL=9,	
		STT_ENEMY_NEAR=10,	
		STT_SELF=11,		
	}
	public enum eRESID
	{
		/// <summary>
		/// The explicit values restart the numbering: RES_IDA is 50001, RES_ROSE is 50004,
		/// RES_PVPPOINT is 50005, and RES_DNTPOINT follows RES_CRYSTAL as 50009. Nothing is
		/// assigned to 50006, 50007 or 50010.
		/// </summary>
		RES_FIREPOINT = 27079,
		RES_GOLD = 50000,
		RES_IDA,
		RES_IDB,
        RES_YUANBAO,
		RES_ROSE,
        RES_PVPPOINT,
        RES_CRYSTAL = 50008,
        RES_DNTPOINT,
        RES_TOKEN = 50011,
	}

	public enum SCRIPT_EVENT_TYPE	
	{
		SET_ALL=0,			//处理事件列表
		SET_WAIT_TIME=1,	//等待时间事件 
		SET_GUIDE=2,		//新手指导事件
		SET_ADDTROOP=3,		//增加部队事件
		SET_CMDSKILL=4,		//释放主将技能事件
		SET_HEHE=5,
	}
	public enum SHAPE_TYPE	
	{
		TYPE_REGION=0,		//区域
		TYPE_PLAYER=1,		//玩家同类
		TYPE_NPC=2,			//NPC, BOSS
        TYPE_SELF = 3,      //自己
        TYPE_ENEMY = 4,     //敌人
	}
	public enum TROOP_BASEFILTER
	{
		FILTER_ALL=0,		
		FILTER_FIGHT=1,		
		FILTER_UNFIGHT=2,	
		FILTER_TRAINING=3,
		FILTER_PARTNER=4,	
		FILTER_ALL_BUTP=5,			
	}

	public enum TROOPLIST_PAGE
	{
		SHAPE_TROOP=0,	
		ALL_TROOP,		
		/// <summary>
		/// MY_TROOPLIST is an alias for 0, the same page as SHAPE_TROOP.
		/// </summary>
		MY_TROOPLIST = SHAPE_TROOP,
	}
	public enum TROOP_TYPE
	{
		/// <summary>
		/// Starting at 1 makes TYPE_MACHINERY 2, TYPE_TANK 3 and TYPE_ALL 4, and no member has the
		/// value 0.
		/// </summary>
		TYPE_INFANTRY=1,	
		TYPE_MACHINERY,		
		TYPE_TANK,			
		TYPE_ALL,			
	}
	public enum TROOP_FIGHTATTR_TYPE
	{
		FAT_UNKNOWN=0,
		FAT_MAXHP,		
		FAT_MAXHP_RATIO,
		FAT_ATK,		
		FAT_ATK_RATIO,	
		FAT_DEF,		
		FAT_DEF_RATIO,	
		FAT_CURE,		
		FAT_CURE_RATIO,	
		FAT_MAXDISTANCE,
		FAT_ATKSPEED,	
		FAT_MOVESPEED,	
		FAT_MOVESPEED_RATIO,
		FAT_HARM4INFANTRY,
		FAT_HARM4MACHINE,		
		FAT_HARM4TANK,		
		FAT_POWERRATIO,		
		FAT_HITRATIO,		
		FAT_DODGERATIO,		
		FAT_DAMAGERLT,			
		FAT_DAMAGESUB,
		FAT_XP,	
        /// <summary>
        /// Appended after FAT_XP (21) as 22 to 24, so none of the earlier values move. Inserting
        /// members anywhere above would renumber everything after them.
        /// </summary>
        FAT_HARM4INFANTRYD,
        FAT_HARM4MACHINED,
        FAT_HARM4TANKD,
		/// <summary>
		/// TFT_NULL is another name for 0, the same value as FAT_UNKNOWN.
		/// </summary>
		TFT_NULL = FAT_UNKNOWN,
	}
	public enum EQUIP_TYPE
	{
		ET_UNKNOWN=0,
		ET_WEAPON,			
		ET_HELMET,		
		ET_SHIELD,		
		ET_ATTACK,		
		ET_DEFEND,		
		/// <summary>
		/// ET_SUM is 6, one past ET_DEFEND, and MAX reuses that value.
		/// </summary>
		ET_SUM,
		MAX = ET_SUM,
	}
	/// <summary>
	/// Byte-backed, so each value takes one byte wherever the enum type is stored.
	/// </summary>
	public enum ATTRIBUTE_DATA_TYPE : byte
	{
		ATTR_DATA_BOOL,
		ATTR_DATA_WORD,
		ATTR_DATA_DWORD,
		ATTR_DATA_FLOAT,
	}
	public enum GUIDE_TYPE
	{
		GT_NORMAL=1,	
		GT_COMMANDER,	
		GT_RELIEF,		
		GT_SPECIAL,		
		/// <summary>
		/// GUIDE_CAMPAIGN aliases GT_NORMAL, which is 1.
		/// </summary>
		GUIDE_CAMPAIGN = GT_NORMAL,
	}
	public enum GOODS_TYPE
	{
		GT_UNKNOWN=0,
		GT_INFANTRY,			
		GT_MACHINERY,		
		GT_TANK,			
		GT_TEASURE,		
		GT_FRAGMENT,		
		GT_NORMAL,		
		GT_ADJUTANT,		
		GT_RESOUE,		
		GT_ARMY,			
		GT_ATTR,
        /// <summary>
        /// GT_SUM is 11, and GT_PLANE after it is 12, so GT_PLANE lies above the GT_SUM value.
        /// </summary>
        GT_SUM,
		GT_PLANE,
		/// <summary>
		/// GT_TROOP is another name for GT_ARMY, which is 9.
		/// </summary>
		GT_TROOP = GT_ARMY,
	}
	public enum FRAG_TYPE
	{
		FT_UNKNOWN,	
		FT_EQUIP,
		FT_TROOP,
        FT_ALL,
	}
	public enum GOODS_ADDON_PROPERTIES
	{
		GAP_UNKNOWN,
		GAP_QUALITY,	
		GAP_LEVEL,			
		GAP_SCRIPT_ID,		
		GAP_MAXMUM,			
		GAP_EQUIPTYPE,		
		GAP_OCCUPATION,		
		GAP_ADDHP,			
		GAP_ADDATK,			
		GAP_ADDDEF,			
		GAP_ADDHEAL,		
		GAP_ADDASPEED,		
		GAP_ADDMINRANGE,		
		GAP_ADDMAXRANGE,		
		GAP_ADDMSPEED,	
		GAP_ADDHARM4INFANTRY,	
		GAP_ADDHARM4MACHINE,	
		GAP_ADDHARM4TANK,	
		GAP_ADDPOWER,	
		GAP_ADDHIT,	
		GAP_ADDDODGE,	
		GAP_ADDDAMAGE,
		GAP_ADDDAMAGE_SUB,	
		GAP_ADDMILITARY,
		GAP_ADDKNOWLEDGE,
		GAP_ADDLOGISTICS,	
		GAP_REUSE,			
		GAP_EXCHANGE,	
        GAP_SKILLID,
        GAP_FOLLOW,
        GAP_INTIMATE,
        GAP_ATK_PER,
        GAP_DEF_PER,
        GAP_HP_PER,
        GAP_CURE_PER,
        GAP_CURRENCY,	
	}	
	public enum MAIN_UI_REMARK
	{
		FRIEND_MARK=0,		
		QUEST_MARK,			
		PVP_MARK,			
		PLAYER_MARK,		
		ADJUTANT_MARK,		
		PACKAGE_MARK,		
		TROOP_MARK,			
		HIRE_MARK,			
		MAIL_MARK,			
		REWARD_MARK,		
		FUBEN_MARK,			
		ACTIVITY_MARK,		
		BORDERLANDS_MARK,	
		ACHIEVEMENT_MARK,	
        UNION_MARK,
        TLACTIVITY_MARK,
		/// <summary>
		/// REMARK_ALL is 16, one past TLACTIVITY_MARK, and MAX_MARK reuses it.
		/// </summary>
		REMARK_ALL,
		MAX_MARK = REMARK_ALL,
	}
	public enum OPERATE_GOODS
	{
		OG_UNKNOWN=0,
		OG_ADD,
		OG_REMOVE,
		OG_CHANGE,
		OG_DELETE,
		OG_MOUNT,
		OG_UNMOUNT,
		OG_REPLACE,
		OG_EXCHANGE,
	}
	public enum PriDefineType
	{
		PDT_UNKOWN=0,
		PDT_Button,
		PDT_ALL,
	}
	/// <summary>
	/// The member names repeat in ResInOutWay but the values do not. Here BuyGoods is 4, while
	/// ResInOutWay.BuyGoods is 9, so the two enums cannot be cast into each other.
	/// </summary>
	public enum PurchaseWay
	{		
		UnKnown=0,
		Expert_GoodsDis,			
		Expert_TroopDis,			
		Ajustant_SendDia,			
		BuyGoods,					
		DBACost,					
		AsynBuyTime,						
		AsynRefreshShop,					
		WorldBoss_EraseCD	,			
		WorldBoss_BuyBuff ,				
		Border_RefreshTarget ,			
		Border_BuyRobTime ,				
		Border_RefreshSlave,				
		Union_Create,						
		Union_Donate ,					
		Union_Mend,				
		Union_Feed,				
		Union_BuyBuff ,			
		Gate_Join ,				
		Gate_Relife,			
		Dungeon_EraseCD,		
		Dungeon_Reset,			
		Lottery_vip,
        Conscription_B,			
        Conscription_C,			
        Conscription_D,			
		FuryMarch,				
        HuanHuanle_Refresh,		
        HuanHuanle_Exchange,
		/// <summary>
		/// Purchase_All is implicitly one past HuanHuanle_Exchange.
		/// </summary>
		Purchase_All,			
	}
	public enum ResInOutWay
	{
		WayUnkown=0,		
		SevenLogin,			
		Sign,				
		GoodsCompose,		
		GoodsDistingrate,	
		HireTroop,				
		UpgradeTroop,			
		DistingrateTroop,		
		AjustantRaise,			
		BuyGoods,				
		Mail,					
		DBA,				
		AsynPVP,					
		WorldBoss,				
		Borderlands,				
		Union,					
		Hslave,					
		Gate,						
		TreasurBox,				
		GoodsUse,				
		EquipUpgrade,			
		Dungeon	,				
		Lottery,			
		InheritTroop,		
		Friend,					
		Quest,					
		Level,					
		SystemGift,				
		Worship,				
		Charge,				
		OnlineReward,			
        Conscription,
        Technology,             
        MyCard,                 
		Exchange,				
		FuryRoll,				
		MoneyGods,				
	    Subscribe,	
		FuryMarch,				
        HuanHuanLe ,			
		/// <summary>
		/// AllWays is implicitly one past HuanHuanLe.
		/// </summary>
		AllWays,				
	}
	public enum RGNTYPE
	{
		RGN_NULL=0,
		RGN_LOGIN,
		RGN_LOADING,
		RGN_NORMAL,
		RGN_BATTLE,
		RGN_DBA,
		RGN_CREATE,
        /// <summary>
        /// RGN_WAR3 is 7.
        /// </summary>
        RGN_WAR3,
		/// <summary>
		/// 0xff is 255, set apart from the sequential values 0 to 7.
		/// </summary>
		RGN_ALL=0xff,
	}
	public enum eQuestType
	{
		QT_NULL=0,
		QT_MAIN,
		QT_DAILY,
		QT_OTHER,
	}
	/// <summary>
	/// Internal and byte-backed, so it is visible only inside this assembly and fits in one byte.
	/// </summary>
	internal enum UPDATE_ATTR_TYPE : byte
	{
		UPDATE_UNKNOW,
		UPDATE_LEVEL,
		UPDATE_EXP,
		UPDATE_UPEXP,
		UPDATE_MILITATYRANK,
		UPDATE_REPUTATION,
		UPDATE_STRENGTH,
		UPDATE_GOLD,
		UPDATE_YUANBAO,
		UPDATE_MILITARY,
		UPDATE_LOGISTIC,
		UPDATE_KNOWLEDGE,
		UPDATE_HP,
		UPDATE_DEF,
		UPDATE_ATK,
		UPDATE_CURE,
		UPDATE_MAXRANGE,
		UPDATE_MINRANGE,
		UPDATE_ATKSPEED,
		UPDATE_MOVESPEED,
		UPDATE_HARM4INFANTRY,
		UPDATE_HARM4MACHINE,
		UPDATE_HARM4TANK,
		UPDATE_POWER,
		UPDATE_HIT,
		UPDATE_DODGE,
		UPDATE_DAGAME,
		UPDATE_DAMAGESUB,
		UPDATE_HP_PER,
		UPDATE_ATK_PER,
		UPDATE_DEF_PER,
		UPDATE_CURE_PER,
		UPDATE_TOTAL_FIGHT, 
		UPDATE_VIP,  
		UPDATE_VIP_EXP,
        UPDATE_MAX_BRING,
        UPDATE_ACHIVE,
	}
	public enum eLoginMode
	{
        LM_UNKNOWN=0,
		LM_OURS,
		LM_DEFAULT,			
		LM_FACEBOOK,
        LM_GOOGLE,		
        LM_RK,
	}
	public struct tagShortInfo
	{
		public DateTime infoTime;
		public string strText;
        public byte type;
        public string icon;
        public byte autoState;
        public string autoWay;//0 main,1 pukao,2 war1,3 war2,4 war3
	};
}
namespace CalriVex
{
    public enum PlatformType
    {
        /// <summary>
        /// -1 sits below the 0-based platform values.
        /// </summary>
        PT_OURS = -1,
        PT_TW = 0,
        PT_RK = 1,
        PT_RK_HW = 2,
        /// <summary>
        /// PT_ROX is an alias with the same value as PT_TW, which is 0.
        /// </summary>
        PT_ROX = PT_TW,
    }
    /// <summary>
    /// No layout attribute is applied, so the runtime chooses how this struct is laid out.
    /// </summary>
    public struct serverVipData
    {
        public UInt16 wVip1Goods;		  		
        public UInt16 wBoxTimes;				
        public UInt16 wSinewTimes;			
        public UInt16 wUpRatio;			
        public UInt16 wAsynTimes;			
        public UInt16 wAdjutantTimes_Diamond;  
        public UInt16 wAdjutantTimes_Rose;
        public UInt16 wLotteryTimes;
        public UInt16 wMaxFriends;	
        public UInt16 wManorAtkTimes;
        public UInt16 wGoldExchangeTimes;
        public UInt16 wUnionDefend;
        public UInt16 wMarchTimes;
        public float fArmyInheritRaito;	
    };
    public enum Activity_Type
    {
        /// <summary>
        /// 0 means that no flag is set.
        /// </summary>
        Activity_NULL = 0,
        Activity_LuckyRoll = 1,	
        Activity_yingcaishen = 2,
        Activity_Gate = 4,			
        Activity_Boss = 8,			
        Activity_Lottery = 16,		
		Activity_DBA=32,			
		Activity_Worship=64,
		Activity_GetGold=128,	
		Activity_Vodka=256,		
		Activity_Subscribe=512,	
		Activity_Code=1024,		
		Activity_March=2048,	
		Activity_Huanhuanle=4096,	
        Activity_HappyGift = 8192,
        Activity_Paihangbang = 16384,
        Activity_ChargeReturn = 32768,
        /// <summary>
        /// 32769 is one more than the highest flag. As a bit mask it has only bits 0 and 15 set,
        /// which are the Activity_LuckyRoll and Activity_ChargeReturn bits, while the union of
        /// every flag above would be 65535.
        /// </summary>
        Activity_ALL = 32769,	
    };
    public struct WaitShowData
    {
        public ushort id;		
        public byte state;	    
        public bool isShow;	
    };
    public enum GameState
    {
        /// <summary>
        /// Implicit values run from LOGIN at 0 to WIN at 11.
        /// </summary>
        LOGIN,
        LOADING,
        NORMAL,
        BATTLE,
        DBA,
        GT4,
        BORDER,
        CREATE,
        WAR3,
        HIRE,
        NONE,
        WIN,
    }
    /// <summary>
    /// Fields keep their declared order, with alignment capped at 4 bytes. Reordering fields or
    /// changing their types changes the marshaled layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct tagPlayerProperty
    {
        /// <summary>
        /// Marshaled as a fixed inline buffer of 64 characters. Longer strings are truncated to fit
        /// with a terminator.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string strAccount;
        public byte btSex;
        public ushort wLevel;
        public ushort wVIP;
        public UInt32 dwVipExp;
        public UInt32 dwExp;
        public ushort wMilitaryRank;
        public UInt32 dwReputation;
        public UInt32 dwStrength;
    }
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct tagPlayerFightProperty
    {
        public UInt32 dwMilitary;
        public UInt32 dwLogistics;
        public UInt32 dwKnowledge;
    }
    public enum FmtType : byte
    {
        FMT_NULL,					
        FMT_NORMAL,				
        FMT_ATT,					
        FMT_LONGATT,				
    }
    public enum TroopState		
    {
        FREE,
        TRANSFORM,
        /// <summary>
        /// TRANSFORM is 1, ATT is set to 4, and DEATH follows as 5, so 2 and 3 are unused.
        /// </summary>
        ATT = 4,
        DEATH,
    }
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct tagTroopProperty
    {
        public UInt16 wArmyID;		
        public UInt16 wType;	
        public UInt16 XD;				
        public UInt16 wLevel;			
        public UInt32 dwHp;			
        public UInt32 dwExp;			
        public UInt32 dwUpExp;		
        public UInt32 dwXP;		
    };

    /// <summary>
    /// No layout attribute, unlike the troop property structs around it.
    /// </summary>
    public struct tagSkillTarget
    {
        public byte targetID;     
        public Int32 value;       
    };
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct tagTroopFightProperty
    {
        public UInt32	dwMaxHp;			
        public UInt32	dwAtk;			
        public UInt32	dwDef;			
        public UInt32	dwCure;			
        public UInt16	wMaxRange;		
        public UInt16	wMinRange;		
        public float	fAtkSpeed;		
        public float	fMoveSpeed;		
        public float	fHarm4Infantry;
        public float	fHarm4Machine;
        public float	fHarm4Tank;
        public float	fHarm4InfantryD;
        public float	fHarm4MachineD;
        public float	fHarm4TankD;
        public float	fPowerRatio;		
        public float	fHitRatio;		
        public float	fDodgeRatio;		

        public UInt32   dwDamageRlt;		
        public UInt32   dwDamageSub;		
    };

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct tagTroopFightPercent
    {
        public float fPerMaxHp;	
        public float fPerAtk;	
        public float fPerDef;	
        public float fPerCure;	
        public float fPerMoveSpeed;
    };
    public enum AnimName
    {
        Run,
        Attack,
        Idle,
        SpecialIdle,
        Skill,
        Die,
        NULL
    };
    public enum BattlePauseType
    {
        BPT_UNKOWN = 0,
        BPT_NORMAL,					//正常暂停
        BPT_SKILL					//技能点选暂停
    };
    public struct RankTypeData
    {
        public string type;
        public string row0Text;
        public string row1Text;
        public string row2Text;
        public string row3Text;
        public bool isRewardShow;
        public string refreshTime;
    }
    public enum EM_TEXT_EVENT
    {
        EM_EVENT_NULL=0,
        EM_EVENT_DUNGEON,	
        EM_EVENT_PAGE,	
    }
    public enum EVENT_TYPE
    {
        registration = 0,
        level,
    }
    /// <summary>
    /// A callback that takes no arguments and returns nothing.
    /// </summary>
    public delegate void OnGuideFinish();
}
