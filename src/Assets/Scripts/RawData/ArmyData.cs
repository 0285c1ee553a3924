/*
 * Holds one troop type's static definition: its identity, base and per-level stats, combat ratios,
 * skill IDs and a mutable state field. GetBaseAttri turns these fields into a single attribute
 * value for a given level. ArmyBehaviour reads several fields directly, including cMaxUnitCount,
 * nSkillID, nXpSkillID, eArmyState and strICon.
 */
using System.Collections.Generic;
using CalriVex;
using BYTE = System.Byte;
using WORD = System.UInt16;
using DWORD = System.UInt32;

namespace CalriVex
{
	public class ArmyData
	{
		public WORD				wArmyID;					// 兵种id
		public string 			strName;					// 兵种名称
		public string 			strDesc;					// 兵种描述
		/// <summary>
		/// DecreaseHp scales remaining HP by this value to decide how many units stay alive.
		/// </summary>
		public BYTE				cMaxUnitCount;				// 最大人数
		public string 			strICon;					// 小头像
		public string 			strModelID;					// 模型ID
		public byte PJ;
		public ushort XD;
		public WORD				wLevel;						// 等级
		public WORD				wType;						// 兵种类型
		public BYTE				cExtraType;					// 额外类型
		public DWORD			dwBaseHp;					// 基础HP
		public DWORD			dwHpUp;						// HP增加
		public DWORD			dwBaseAtk;					// 基础攻击
		public DWORD			dwAtkUp;					// 攻击增加
		public DWORD			dwBaseDef;					// 基础防御
		public DWORD			dwDefUp;					// 防御增加
		public DWORD			dwBaseCure;					// 基础治疗
		public DWORD			dwCureUp;					// 治疗增加
		public WORD				wMaxRange;					// 攻击最大距离
		public WORD				wMinRange;					// 攻击最小距离
		public float			fAtkSpeed;					// 攻击速度
		public float			fMoveSpeed;					// 移动速度
		public float			fHarm4Infantry;				// 对步兵伤害
		public float			fHarm4Machine;				// 对炮兵伤害
		public float			fHarm4Tank;					// 对骑兵伤害
		public float			fHarm4InfantryD;			// 对步兵防护
		public float			fHarm4MachineD;				// 对炮兵防护
		public float			fHarm4TankD;					// 对骑兵防护
		public float			fPowerRatio;					// 暴击率
		public float			fHitRatio;					// 命中率
		public float			fDodgeRatio;					// 闪避率
		public DWORD			dwDamageRlt;				// 造成伤害加成
		public DWORD			dwDamageSub;				// 受到伤害减免

		/// <summary>
		/// ArmyBehaviour looks this up for normal attacks and nXpSkillID for the XP skill.
		/// </summary>
		public int				nSkillID;					// 技能ID
		public int				nXpSkillID;					// 小必杀技能ID
		public BYTE				cCombType;					// 兵种技能类型
		public string			strDetail;

		public List<int>		listSkill;					// 装备的技能列表

		/// <summary>
		/// ArmyBehaviour changes this during battle: ATT enables normal attacks, FREE means moving,
		/// and DEATH is set on death.
		/// </summary>
		public TroopState eArmyState;                   // 士兵状态TroopState(FREE,ATT,DEATH)

		public float				fViewDist;				// 视野距离

		public float				fVeerSpeed;				// 转向速度
		public float				fCircling;				// 盘旋速度

		/// <summary>
		/// Starts with an empty skill list and in the FREE state.
		/// </summary>
		public ArmyData()
		{
			listSkill = new List<int>();
			eArmyState = TroopState.FREE;
		}

		/// <summary>
		/// Growing stats rise linearly by level: base + (level − 1) × increment, so base 100,
		/// increment 20 and level 5 give 180. Fixed stats ignore the level.
		/// </summary>
		public float GetBaseAttri( BaseDef.TROOP_FIGHTATTR_TYPE eType, ushort wLevel )
		{
			// Level 0 is treated as level 1 so the level term never drops below zero.
			if( wLevel < 1 ) wLevel = 1;
			BaseDef.TROOP_FIGHTATTR_TYPE stType = eType;
			switch( stType )
			{
				case BaseDef.TROOP_FIGHTATTR_TYPE.FAT_MAXHP:		return dwBaseHp + ( wLevel - 1 ) * dwHpUp;
				case BaseDef.TROOP_FIGHTATTR_TYPE.FAT_ATK:			return dwBaseAtk + ( wLevel - 1 ) * dwAtkUp;
				case BaseDef.TROOP_FIGHTATTR_TYPE.FAT_DEF:			return dwBaseDef + ( wLevel - 1 ) * dwDefUp;
				case BaseDef.TROOP_FIGHTATTR_TYPE.FAT_CURE:				return dwBaseCure + ( wLevel - 1 ) * dwCureUp;
				case BaseDef.TROOP_FIGHTATTR_TYPE.FAT_ATKSPEED:				return fAtkSpeed;
				case BaseDef.TROOP_FIGHTATTR_TYPE.FAT_MAXDISTANCE:				return wMaxRange;
				case BaseDef.TROOP_FIGHTATTR_TYPE.FAT_MOVESPEED:				return fMoveSpeed;
				case BaseDef.TROOP_FIGHTATTR_TYPE.FAT_HARM4INFANTRY:				return fHarm4Infantry;
				case BaseDef.TROOP_FIGHTATTR_TYPE.FAT_HARM4MACHINE:				return fHarm4Machine;
				case BaseDef.TROOP_FIGHTATTR_TYPE.FAT_HARM4TANK:				return fHarm4Tank;
				case BaseDef.TROOP_FIGHTATTR_TYPE.FAT_HARM4INFANTRYD:				return fHarm4InfantryD;
				case BaseDef.TROOP_FIGHTATTR_TYPE.FAT_HARM4MACHINED:				return fHarm4MachineD;
				case BaseDef.TROOP_FIGHTATTR_TYPE.FAT_HARM4TANKD:				return fHarm4TankD;
				case BaseDef.TROOP_FIGHTATTR_TYPE.FAT_POWERRATIO:				return fPowerRatio;
				case BaseDef.TROOP_FIGHTATTR_TYPE.FAT_HITRATIO:				return fHitRatio;
				case BaseDef.TROOP_FIGHTATTR_TYPE.FAT_DODGERATIO:				return fDodgeRatio;
				case BaseDef.TROOP_FIGHTATTR_TYPE.FAT_DAMAGERLT:				return dwDamageRlt;
				case BaseDef.TROOP_FIGHTATTR_TYPE.FAT_DAMAGESUB:				return dwDamageSub;
			}

			// Attribute types not listed above return 0.
			return 0.0f;
		}
	}
}
