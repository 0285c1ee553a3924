// TEMPORARY declaration skeleton: replaced by the real data model.
namespace Sgp { public class ChargeWayData {} }
namespace CustomerData { public enum tagUnionCrossType {} public enum tagUnionWelfareType {} }
namespace BaseDef { public class tagDropGoods {} public class tagMail {} public class FinviteReturn {} public class tagQuest{} public enum ARMY_EQUIP_OPERATOR{} public enum BattlePauseType{} public enum CHAT_DATA{} public enum DOUBLE_SIGN_STATE{} public enum ENUM_PUBLIC_TIP{} public enum GDT_TYPE{} public enum GOOD_QUALITY{} public enum PERSON_TYPE{} public enum REWARD_TYPE{} public enum RGN_KIND{} public enum StringType{} public enum TROOP_BASE_FIGHTPRO{} }
namespace CalriVex {
public class Goods { public class tagGoodsAttriTExtro {} } public class GoodsReader {} public class GoodsCostData {} public class GoodsStrengthenDataReader {} public class LevelupDataReader {} public class DebrisData {} public class DebrisDataReader {} public class SkillReader {} public class RandomName {} public class QNMLGB {}
public class MainPlayer {} public class Player {} public class PlayerTroopData {} public class BuffData {} public class tagVIPInfo {}
public class UnionData {} public class UnionPlayerData {} public class ProPlayerData {} public class UnionLvData {} public class UnionDonateData {} public class UnionShopData {} public class UnionDefMendData {} public class UnionBossData {} public class UnionHatredTextData {} public class UnionRobReward {} public class uwBossReward {} public class RankData {} public class PersonRankData {} public class BossResultInfo {} public class TimeSection {} public class UnionProState {}
public class CONSCRIPTION_TYPE {} public class NATURE {} public class STRING_INDEX {} public class BOSS_STATE {} public class CHARASS_RESULT_TYPE {} public class CHAT_ACT_TYPE {} public class eRgnType {} public class OLR_GotState {} public class eEffectType {}
}
