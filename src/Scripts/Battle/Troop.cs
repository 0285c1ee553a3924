/*
 * Models one battle troop: it turns an army ID and level into fight properties, keeps them current
 * as levels, skills, combos and buffs change, and builds the troop's scene objects for battle.
 * Changes to stats go through ChangeFightPro into a two-slot extra-property array and a percentage
 * block. CalcTotalFightPro then folds those, optionally with a player's base attributes, into
 * tagTFPty and recomputes forceLevel. Setup runs DecodeFormData or InitArmyData first, then Init.
 * Init refreshes army data, spawns the root object, collider, effects and units, and only at its
 * end creates the animation, formation, buff and behaviour objects that the later battle calls
 * delegate to.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalriVex
{
    public class Troop
    {
        /// <summary>
        /// Root scene object created by Init; units and the collider are parented under it.
        /// </summary>
        public GameObject   troopObj;
        /// <summary>
        /// Added to troopObj in Init and used only by PlayMoveAudio, so that method needs Init to
        /// have reached the audio step.
        /// </summary>
        AudioSource         troopAudio;
        /// <summary>
        /// Either an instantiated collider prefab or an empty GameObject, depending on whether the
        /// army has units; parents the effects.
        /// </summary>
        public GameObject   collider;
        /// <summary>
        /// Instantiated effect kept inactive under the collider after Init.
        /// </summary>
        public GameObject   effect;
        public bool isLastingEffect;
        public Vector3      position;
        /// <summary>
        /// Facing direction set in Init: +Z for friends, -Z for enemies. GetRotation builds its
        /// rotation from it.
        /// </summary>
        public Vector3      forward;
        public Guid         guid;
        /// <summary>
        /// Used as the name of troopObj when Init creates it.
        /// </summary>
        public byte         embattleID;
        /// <summary>
        /// Selects friend or enemy rules in HP setup, combo skills, facing, effect rotation and the
        /// material suffix.
        /// </summary>
        public bool         friend;
        /// <summary>
        /// Result of CalcForceLevel; CalcTotalFightPro compares it with its previous value to size
        /// the fight popup offset.
        /// </summary>
        public uint forceLevel;
        public TroopOtherData       troopOtherData;
        public ArmyData             armyData;
        public ArmyBehaviour        behaviour;
        public tagTroopProperty     tagTPty;
        /// <summary>
        /// Folded totals produced by CalcTotalFightPro from the extra slots and percentages below.
        /// </summary>
        public tagTroopFightProperty tagTFPty;
        /// <summary>
        /// Two extra-property slots whose fields are summed in CalcTotalFightPro. Every
        /// ChangeFightPro call in this class writes slot 1.
        /// </summary>
        public tagTroopFightProperty[] stTFPtyEx;
        /// <summary>
        /// Percentage bonuses; a value of 0.5 scales its stat by 1.5 in CalcTotalFightPro.
        /// </summary>
        public tagTroopFightPercent stTFPer;
        /// <summary>
        /// Filled in Init with armyData.cMaxUnitCount units; cleared first, so a repeated Init does
        /// not keep old entries.
        /// </summary>
        protected List<Unit>        unitList;
        protected TroopAnimController tac;
        Formation   				fmt;        
        BuffController				bc;
        /// <summary>
        /// Starts false; CalcTotalFightPro only shows the fight popup while it is true.
        /// </summary>
        protected bool m_bFight; 
        public int commanderViewPos;
        public int order; 
        public Troop(Guid guid)
        {
            // The guid later identifies this troop in the partner list, the temporary HP lookup
            // and the level-up notice.
            this.guid       = guid;
            tagTPty         = new tagTroopProperty();
            tagTFPty        = new tagTroopFightProperty();
            // Allocates exactly two slots; CalcTotalFightPro reads indices 0 and 1
            // unconditionally.
            stTFPtyEx       = new tagTroopFightProperty[2];
            stTFPer         = new tagTroopFightPercent();
            unitList        = new List<Unit>();
            m_bFight        = false;
        }

        /**
         * @brief   解析包数据
         * @param   msg         数据包
         * @param   friend      是否为友方
         */
        public void DecodeFormData(USocket.Messages.UMessage msg, bool friend)
        {
            this.friend = friend;
            // Runs before the packet is read, so it receives the previously stored army ID and
            // level. UPDATE_LEVEL in SetAttribute uses the same pairing: old values go to
            // ZeroBaseAttri, new values to CalcBaseAttri.
            Singleton<ArmyDataReader>.GetInstance().ZeroBaseAttri(this, tagTPty.wArmyID, tagTPty.wLevel);
            // The army ID and then the level are read as two unsigned shorts in this order;
            // swapping the reads would misparse the packet.
            tagTPty.wArmyID         = msg.ReaduShort();
            tagTPty.wLevel          = msg.ReaduShort();
            // The army ID is already stored at this point, which the friend branch of InitArmyData
            // relies on because it does not store it itself.
            InitArmyData(tagTPty.wArmyID, tagTPty.wLevel, friend);
        }

        public void InitArmyData(ushort wArmyID, ushort wLevel, bool isFriend)
        {
            // wLevel is unsigned, so only 0 matches; a zero level is treated as level 1 for the
            // base attribute lookup. tagTPty.wLevel itself is not changed here.
            if (wLevel <= 0)
            {
				wLevel = 1;
			}
            armyData = Singleton<ArmyDataReader>.GetInstance().GetArmyData(wArmyID);
            // With an unknown army ID the method logs and returns before any stats, type or speed
            // are set, leaving them at their previous values.
            if (armyData == null)
            {
                DebugUtil.GetInstance().Log("无兵种ID:" + wArmyID);
                return;
            }
            Singleton<ArmyDataReader>.GetInstance().CalcBaseAttri(this, armyData.wArmyID, wLevel);
            // Adds the army's own passive skills into extra slot 1 before the enemy total is
            // computed below.
            CalcBuff4FightPro(true);
            tagTPty.wType = armyData.wType;
            tagTPty.XD = armyData.XD;
            // Only enemies store the ID and compute totals here. Friendly totals are left to a
            // later CalcTotalFightPro call, which needs the main player's attributes.
            if (!isFriend)
            {
                tagTPty.wArmyID = wArmyID;
                // With friend false and no async player, the total uses only the extra slots and
                // percentages.
                CalcTotalFightPro(false);
                // Replaces the move speed just computed from the slots with the army's raw move
                // speed.
                tagTFPty.fMoveSpeed = armyData.fMoveSpeed;
            }
        }
		
		/// <summary>
		/// Called first in Init. It reloads armyData from the stored army ID, sets the turn and
		/// circling values by troop type and sets the starting HP. The lookup is not null-checked,
		/// so tagTPty.wArmyID must name a known army.
		/// </summary>
		private void UpdateArmyData()
		{
            armyData = Singleton<ArmyDataReader>.GetInstance().GetArmyData(tagTPty.wArmyID);
            armyData.eArmyState = TroopState.FREE;
            tagTFPty.wMinRange = tagTFPty.wMinRange;
            // Types other than infantry, machinery and tank keep 0 for both values.
            float fVeerSpeed      = 0.0f;
            float fCircling       = 0.0f;
            BaseDef.TROOP_TYPE type = (BaseDef.TROOP_TYPE)tagTPty.wType;
            if (BaseDef.TROOP_TYPE.TYPE_INFANTRY == type)
            {
                fVeerSpeed = 17.0f;
                fCircling = 5.0f;
            }
            else if (BaseDef.TROOP_TYPE.TYPE_MACHINERY == type)
            {
                fVeerSpeed = 16.0f;
                fCircling = 4.0f;
            }
            else if (BaseDef.TROOP_TYPE.TYPE_TANK == type)
            {
                fVeerSpeed = 17.0f;
                fCircling = 2.0f;
            }
            armyData.fVeerSpeed = fVeerSpeed;
            armyData.fCircling = fCircling;
            // A friend starts at full max HP, except in PK_LIMIT where the HP kept under this guid
            // is restored.
            if (friend)
            {
                if (Battlefield.GetInstance().pktype != Battlefield.PK_TYPE.PK_LIMIT)
                {
                    tagTPty.dwHp = tagTFPty.dwMaxHp;
                }
                else
                {
                    tagTPty.dwHp = Singleton<ArmyDataReader>.GetInstance().GetTempHp(this.guid);
                }
            }
            else
            {
                // For an enemy in PK_BOSS, dwHp is not touched and keeps whatever value it already
                // had. Other modes follow the same rule as friends.
                if (Battlefield.GetInstance().pktype != Battlefield.PK_TYPE.PK_BOSS)
                {
                    if (Battlefield.GetInstance().pktype != Battlefield.PK_TYPE.PK_LIMIT)
                    {
                        tagTPty.dwHp = tagTFPty.dwMaxHp;
                    }
                    else
                    {
                        tagTPty.dwHp = Singleton<ArmyDataReader>.GetInstance().GetTempHp(this.guid);
                    }
                }
            }
            // Move speed always ends as the army's raw value, overriding any total from
            // CalcTotalFightPro.
            tagTFPty.fMoveSpeed = armyData.fMoveSpeed;
		}

        public void UpdateAttribute(USocket.Messages.UMessage msg)
        {
            // The packet holds a count followed by that many entries. Each entry is a type byte, a
            // data-type byte and a value whose encoding the data-type selects; all three reads
            // must stay in this order.
            ushort wAttrNum = msg.ReaduShort();
            for (ushort wIndex = 0; wIndex < wAttrNum; ++wIndex)
            {
                BaseDef.UPDATE_ATTR_TYPE            eType       = (BaseDef.UPDATE_ATTR_TYPE)msg.ReadByte();
                BaseDef.ATTRIBUTE_DATA_TYPE         eDataType   = (BaseDef.ATTRIBUTE_DATA_TYPE)msg.ReadByte();
                // The value arrives as a string and SetAttribute parses it according to the
                // attribute type.
                SetAttribute(eType, CloverUtils.GetDataByATTRIBUTE_DATA_TYPE(msg, eDataType));
            }
        }

        /// <summary>
        /// Applies one decoded attribute. Level changes rebuild base attributes and totals,
        /// experience fields are stored directly, and unknown types are only logged.
        /// </summary>
        private void SetAttribute(BaseDef.UPDATE_ATTR_TYPE eType, string strValue)
        {
            switch (eType)
            {
                case BaseDef.UPDATE_ATTR_TYPE.UPDATE_LEVEL:
                    // Must run before wLevel is overwritten so it receives the old level, then
                    // CalcBaseAttri below receives the new one.
                    Singleton<ArmyDataReader>.GetInstance().ZeroBaseAttri(this, tagTPty.wArmyID, tagTPty.wLevel);
                    // The parse sits outside the try block, so a malformed value throws out of
                    // SetAttribute before stats are recalculated.
                    tagTPty.wLevel = ushort.Parse(strValue);
                    Singleton<ArmyDataReader>.GetInstance().CalcBaseAttri(this, tagTPty.wArmyID, tagTPty.wLevel);
                    // Recomputed on the friendly path, with the main UI refreshed.
                    CalcTotalFightPro(true,null,true);
                    // The try covers only the result-page notification, so a failure there is
                    // logged instead of aborting the rest of the attribute loop.
                    try 
                    {
                        if (Game.GetInstance().GetGameState() == GameState.BATTLE)
                        {
                            var page = CloverUtils.GetUIObjUnderCameraByName("BattleResultPage");
                            // The notice is sent only in the battle state and only when the result
                            // page object exists.
                            if (page)
                            {
                                page.GetComponent<BattleResultPage>().TroopLevelup(guid);
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        DebugUtil.GetInstance().Log(ex.ToString());
                    }
                    break;
                case BaseDef.UPDATE_ATTR_TYPE.UPDATE_EXP:
                    tagTPty.dwExp = uint.Parse(strValue);
                    break;
                case BaseDef.UPDATE_ATTR_TYPE.UPDATE_UPEXP:
                    tagTPty.dwUpExp = uint.Parse(strValue);
                    break;
                default:
                    DebugUtil.GetInstance().Log(eType + " 没有定义该属性的更新操作");
                    break;
            }
        }

        /**
        * @brief    计算玩家总战斗属性值
        * @remark   考虑到援军不在主角列表，将根据主角保存的军团战斗属性，重新计算援军
        */
        public void CalcTotalFightPro(bool friend,Player asyncPlayer = null,bool bUpdateMainUI = true)
        {
            // The main player is required on every path, including the enemy path that never reads
            // it; without it nothing is recalculated.
            MainPlayer player = Game.GetInstance().mainShape;
            if (player == null)
            {
                UnityEngine.Debug.LogError("MainPlayer is null");
                return;
            }
            // Friends add the main player's attributes, other troops use asyncPlayer when one is
            // given, and otherwise only the two extra slots count. Example for a friend: logistics
            // 10, slot max HP 200 and 50, fPerMaxHp 0.5 gives (80 + 250) × 1.5 = 495.
            if(friend)
            {
                tagTFPty.dwMaxHp = (uint)((player.tagPFPty.dwLogistics * 8 + stTFPtyEx[0].dwMaxHp + stTFPtyEx[1].dwMaxHp) * (1 + stTFPer.fPerMaxHp));
                tagTFPty.dwAtk = (uint)((player.tagPFPty.dwMilitary + stTFPtyEx[0].dwAtk + stTFPtyEx[1].dwAtk) * (1 + stTFPer.fPerAtk));
                tagTFPty.dwDef = (uint)((player.tagPFPty.dwKnowledge + stTFPtyEx[0].dwDef + stTFPtyEx[1].dwDef) * (1 + stTFPer.fPerDef));                
            }
            else if(asyncPlayer != null)
            {
                tagTFPty.dwMaxHp = (uint)((asyncPlayer.tagPFPty.dwLogistics * 8 + stTFPtyEx[0].dwMaxHp + stTFPtyEx[1].dwMaxHp) * (1 + stTFPer.fPerMaxHp));
                tagTFPty.dwAtk = (uint)((asyncPlayer.tagPFPty.dwMilitary + stTFPtyEx[0].dwAtk + stTFPtyEx[1].dwAtk) * (1 + stTFPer.fPerAtk));
                tagTFPty.dwDef = (uint)((asyncPlayer.tagPFPty.dwKnowledge + stTFPtyEx[0].dwDef + stTFPtyEx[1].dwDef) * (1 + stTFPer.fPerDef));                
            }
            else
            {
                tagTFPty.dwMaxHp = (uint)((stTFPtyEx[0].dwMaxHp + stTFPtyEx[1].dwMaxHp) * (1 + stTFPer.fPerMaxHp));
                tagTFPty.dwAtk = (uint)((stTFPtyEx[0].dwAtk + stTFPtyEx[1].dwAtk) * (1 + stTFPer.fPerAtk));
                tagTFPty.dwDef = (uint)((stTFPtyEx[0].dwDef + stTFPtyEx[1].dwDef) * (1 + stTFPer.fPerDef));
            }
            // Cure and move speed are scaled by their percentages. The remaining fields are plain
            // sums of the two slots with no percentage.
            tagTFPty.dwCure = (uint)((stTFPtyEx[0].dwCure + stTFPtyEx[1].dwCure) * (1 + stTFPer.fPerCure));
            tagTFPty.wMaxRange = (ushort)(stTFPtyEx[0].wMaxRange + stTFPtyEx[1].wMaxRange);
            tagTFPty.wMinRange = tagTFPty.wMinRange;
            tagTFPty.fAtkSpeed = stTFPtyEx[0].fAtkSpeed + stTFPtyEx[1].fAtkSpeed;
            tagTFPty.fMoveSpeed = (stTFPtyEx[0].fMoveSpeed + stTFPtyEx[1].fMoveSpeed) * (1 + stTFPer.fPerMoveSpeed);
            tagTFPty.fHarm4Infantry = stTFPtyEx[0].fHarm4Infantry + stTFPtyEx[1].fHarm4Infantry;
            tagTFPty.fHarm4Machine = stTFPtyEx[0].fHarm4Machine + stTFPtyEx[1].fHarm4Machine;
            tagTFPty.fHarm4Tank = stTFPtyEx[0].fHarm4Tank + stTFPtyEx[1].fHarm4Tank;
            tagTFPty.fHarm4InfantryD = stTFPtyEx[0].fHarm4InfantryD + stTFPtyEx[1].fHarm4InfantryD;
            tagTFPty.fHarm4MachineD = stTFPtyEx[0].fHarm4MachineD + stTFPtyEx[1].fHarm4MachineD;
            tagTFPty.fHarm4TankD = stTFPtyEx[0].fHarm4TankD + stTFPtyEx[1].fHarm4TankD;
            tagTFPty.fPowerRatio = stTFPtyEx[0].fPowerRatio + stTFPtyEx[1].fPowerRatio;
            tagTFPty.fHitRatio = stTFPtyEx[0].fHitRatio + stTFPtyEx[1].fHitRatio;
            tagTFPty.fDodgeRatio = stTFPtyEx[0].fDodgeRatio + stTFPtyEx[1].fDodgeRatio;
            tagTFPty.dwDamageRlt = stTFPtyEx[0].dwDamageRlt + stTFPtyEx[1].dwDamageRlt;
            tagTFPty.dwDamageSub = stTFPtyEx[0].dwDamageSub + stTFPtyEx[1].dwDamageSub;
            // The old force level is kept so the popup can show the change.
            uint old = forceLevel;
            CalcForceLevel();
            if (CloverUtils.bShowFight)
            {
                // The uint difference is cast to int, so in the default unchecked context a drop
                // from 600 to 548 yields -52.
                int offset = (int)(forceLevel - old);
                if (m_bFight)
                {
                    // The popup is skipped for a first calculation (old is 0) and when the value
                    // did not change.
                    if (friend && old != 0 && offset != 0)
                    {
                        // The page is created first if it is not open, then given the offset in
                        // either case.
                        if (CloverUtils.GetUIObjUnderCameraByName("FightEffectPage"))
                        {
                            FightEffectPage.UpdateOffset(offset);
                        }
                        else
                        {
                            UIFactory.Creator<FightEffectPage>("UI/", "FightEffectPage", true, true, false);
                            FightEffectPage.UpdateOffset(offset);
                        }
                    }
                }
            }
            // Callers such as UPDATE_LEVEL pass true; with the default true the main UI force
            // display is refreshed whenever one exists.
            if(bUpdateMainUI)
            {
                if (Game.GetInstance().mainUI)
                {
                    Game.GetInstance().mainUI.UpdateForceLevel();
                }
            }
        }

        /**
         * @brief   计算兵团战斗力
         */
        void CalcForceLevel()
        {
            // Weighted sum of the folded stats, truncated to uint. Example with attack 100,
            // defence 50, max HP 1000, cure 0 and every ratio and range 0 except hit 1: 200 + 85 +
            // 260 + 3.5 = 548.5, stored as 548. The hit term adds only when fHitRatio differs from
            // 1, and the move speed term is multiplied by 0.
            forceLevel = (uint)(
                tagTFPty.dwAtk * 2
                + tagTFPty.dwDef * 1.7
                + tagTFPty.dwMaxHp * 0.26
                + tagTFPty.fPowerRatio * tagTFPty.dwAtk * 2.5
                + (tagTFPty.fHitRatio - 1) * tagTFPty.dwAtk * 1.2
                + tagTFPty.fDodgeRatio * (( tagTFPty.dwDef * 1.7) * 0.6 + (tagTFPty.dwMaxHp * 0.26 )* 0.55)
                + tagTFPty.dwCure * 2
                + tagTFPty.dwDamageRlt
                + 3.5
                + tagTFPty.dwDamageSub * 3.5
                + (tagTFPty.fHarm4Infantry + tagTFPty.fHarm4Machine + tagTFPty.fHarm4Tank) * tagTFPty.dwAtk * 1.6
                + tagTFPty.fMoveSpeed * tagTFPty.dwAtk * 0
                + tagTFPty.wMaxRange * tagTFPty.dwAtk * 0.005
                );
        }

        /**
         * @brief   计算兵种组合技能被动属性
         * @param   mount   是否携带
         */
        public void CalcCombSkill4FightPro(bool mount)
        {
            // Applies or removes the combination skills whose partner requirements are met. It
            // changes only the extra slot and percentages and does not call CalcTotalFightPro, so
            // the caller must recompute totals.
            ArmyData         oArmyData;
            TroopCombData    oTroopCombData;
            SkillData        oSkillData;

            oArmyData = Singleton<ArmyDataReader>.GetInstance().GetArmyData(tagTPty.wArmyID);
            if (oArmyData == null)
            {
                return;
            }
            // Enemies never get combination skills here.
            if (friend)
            {
                oTroopCombData = Singleton<TroopDataReader>.GetInstance().GetTroopCombData(oArmyData.cCombType);
                if (oTroopCombData == null)
                {
                    return;
                }
                // Partner troops of the main player. This troop is removed from the list below by
                // guid, first match only, so it cannot satisfy its own combination.
                List<TroopSelf> listTroop = Game.GetInstance().mainShape.GetFilterTroopList(BaseDef.TROOP_BASEFILTER.FILTER_PARTNER, BaseDef.TROOP_TYPE.TYPE_ALL, 0);
                for (int i = 0; i < listTroop.Count; i++)
                {
                    if (listTroop[i].guid == guid)
                    {
                        listTroop.RemoveAt(i);
                        break;
                    }
                }
                for (int i = 0; i < oTroopCombData.listCombGroup.Count; i++)
                {
                    oSkillData = SkillReader.GetInstance().GetSkillData(oTroopCombData.listCombGroup[i].dwEffectID);
                    // A missing skill ends the whole method, so groups after it are not processed.
                    if (oSkillData == null)
                    {
                        return;
                    }
                    // A group is active only if every required combination type appears among the
                    // other partners; a group with no requirements is always active.
                    bool bHasTroop = true;
                    for (int j = 0; j < oTroopCombData.listCombGroup[i].listOther.Count; j++)
                    {
                        if (!HaveTroopBaseCombType(oTroopCombData.listCombGroup[i].listOther[j], listTroop))
                        {
                            bHasTroop = false;
                            break;
                        }
                    }
                    if (bHasTroop)
                    {
                        if (mount)
                        {
                            // When mounting, the tip is shown unless tips are hidden or this skill
                            // ID was earlier recorded by an unmount.
                            if (!NetManager.getInstance().isHideTips)
                            {
                                if (!Singleton<TroopDataReader>.GetInstance().listUnMountCombSkills.Contains(oSkillData.id))
                                {
                                    Game.GetInstance().ShowTips(string.Format(StringUtil.GetInstance().GetString(11, 92), oSkillData.name), null, 0, true, 0.8f);
                                }
                            }
                        }
                        else
                        {
                            // Unmounting records the skill ID, which suppresses its tip on later
                            // mounts.
                            Singleton<TroopDataReader>.GetInstance().listUnMountCombSkills.Add(oSkillData.id);
                        }
                        for (int j = 0; j < oSkillData.subSkillList.Count; j++)
                        {
                            // Each sub-skill stores the attribute type in fValue1 and the amount
                            // in fValue2. Mounting adds the amount and unmounting subtracts it, so
                            // calls must be paired to restore the stats.
                            BaseDef.TROOP_FIGHTATTR_TYPE eType = (BaseDef.TROOP_FIGHTATTR_TYPE)oSkillData.subSkillList[j].fValue1;
                            if (mount)
                            {
                                ChangeFightPro(1, eType, oSkillData.subSkillList[j].fValue2);
                            }
                            else
                            {
                                ChangeFightPro(1, eType, -oSkillData.subSkillList[j].fValue2);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds or removes the army's own listed skills in extra slot 1, skipping skill IDs that
        /// are not found. It does nothing when armyData is null and does not recompute totals.
        /// </summary>
        public void CalcBuff4FightPro(bool mount)
        {
    
            if (armyData != null)
            {
                for (int i = 0; i < armyData.listSkill.Count; i++)
                {
                    SkillData skillData = SkillReader.GetInstance().GetSkillData(armyData.listSkill[i]);
                    if (skillData != null)
                    {
                        for (int j = 0; j < skillData.subSkillList.Count; j++)
                        {
                            BaseDef.TROOP_FIGHTATTR_TYPE eType = (BaseDef.TROOP_FIGHTATTR_TYPE)skillData.subSkillList[j].fValue1;
                            if (mount)
                            {
                                ChangeFightPro(1, eType, skillData.subSkillList[j].fValue2);
                            }
                            else
                            {
                                ChangeFightPro(1, eType, -skillData.subSkillList[j].fValue2);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies or removes one buff's effect and then recomputes totals with this troop's friend
        /// flag. A null buff does nothing, and totals are not recomputed in that case.
        /// </summary>
        public void CalcBuff4FightPro(bool mount, BuffData buff)
        {
            if (buff != null)
            {
                BaseDef.TROOP_FIGHTATTR_TYPE type = (BaseDef.TROOP_FIGHTATTR_TYPE)buff.effectType;
                if (mount)
                {
                    ChangeFightPro(1, type, buff.value);
                }
                else
                {
                    ChangeFightPro(1, type, -buff.value);
                }
                // No async player is passed, so an enemy total here uses only its extra slots and
                // percentages.
                CalcTotalFightPro(friend);
            }
        }

        /**
         * @brief   是否兵种组包含某兵种
         * @param   cType       兵种组类型
         * @param   listTroop   兵种组
         */
        bool HaveTroopBaseCombType(byte cType, List<TroopSelf> listTroop)
        {
            // Linear scan that stops at the first partner with the wanted combination type; an
            // empty list returns false.
            for (int i = 0; i < listTroop.Count; i++)
            {
                if (listTroop[i].armyData.cCombType == cType)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds fValue to one stat. Integer stats go through an int so that negative amounts
        /// subtract, and the float amount is truncated toward zero. For example, attack 100 with
        /// +25.7 becomes 125, and -25.7 brings it back to 100. Percent stats go to stTFPer whatever
        /// nIndex is.
        /// </summary>
        public void ChangeFightPro(int nIndex, BaseDef.TROOP_FIGHTATTR_TYPE eType, float fValue)
        {
            switch(eType)
            {
                case BaseDef.TROOP_FIGHTATTR_TYPE.FAT_MAXHP:
                    int nMaxHp = (int)stTFPtyEx[nIndex].dwMaxHp;
                    nMaxHp += (int)fValue;
                    stTFPtyEx[nIndex].dwMaxHp = (uint)nMaxHp;
                    break;
                case BaseDef.TROOP_FIGHTATTR_TYPE.FAT_ATK:
                    int nAtk = (int)stTFPtyEx[nIndex].dwAtk;
                    nAtk += (int)fValue;
                    stTFPtyEx[nIndex].dwAtk = (uint)nAtk;
                    break;
                case BaseDef.TROOP_FIGHTATTR_TYPE.FAT_DEF:
                    int nDef = (int)stTFPtyEx[nIndex].dwDef;
                    nDef += (int)fValue;
                    stTFPtyEx[nIndex].dwDef = (uint)nDef;
                    break;
                case BaseDef.TROOP_FIGHTATTR_TYPE.FAT_CURE:
                    int nCure = (int)stTFPtyEx[nIndex].dwCure;
                    nCure += (int)fValue;
                    stTFPtyEx[nIndex].dwCure = (uint)nCure;
                    break;
                case BaseDef.TROOP_FIGHTATTR_TYPE.FAT_ATKSPEED:
                    // Float stats are accumulated and then passed through BeautyFloat after each
                    // change.
                    stTFPtyEx[nIndex].fAtkSpeed += fValue;
                    stTFPtyEx[nIndex].fAtkSpeed = CloverUtils.BeautyFloat(stTFPtyEx[nIndex].fAtkSpeed);
                    break;
                case BaseDef.TROOP_FIGHTATTR_TYPE.FAT_MAXDISTANCE:
                    // Range uses a 16-bit intermediate because the field is a ushort.
                    short nMaxDistance = (short)stTFPtyEx[nIndex].wMaxRange;
                    nMaxDistance += (short)fValue;
                    stTFPtyEx[nIndex].wMaxRange = (ushort)nMaxDistance;
                    break;
                case BaseDef.TROOP_FIGHTATTR_TYPE.FAT_MOVESPEED:
                    stTFPtyEx[nIndex].fMoveSpeed += fValue;
                    stTFPtyEx[nIndex].fMoveSpeed = CloverUtils.BeautyFloat(stTFPtyEx[nIndex].fMoveSpeed);
                    break;
                case BaseDef.TROOP_FIGHTATTR_TYPE.FAT_HARM4INFANTRY:
                    
                    stTFPtyEx[nIndex].fHarm4Infantry += fValue;
                    stTFPtyEx[nIndex].fHarm4Infantry = CloverUtils.BeautyFloat(stTFPtyEx[nIndex].fHarm4Infantry);
                    break;
                case BaseDef.TROOP_FIGHTATTR_TYPE.FAT_HARM4MACHINE:
                    stTFPtyEx[nIndex].fHarm4Machine += fValue;
                    stTFPtyEx[nIndex].fHarm4Machine = CloverUtils.BeautyFloat(stTFPtyEx[nIndex].fHarm4Machine);
                    break;
                case BaseDef.TROOP_FIGHTATTR_TYPE.FAT_HARM4TANK:
                    stTFPtyEx[nIndex].fHarm4Tank += fValue;
                    stTFPtyEx[nIndex].fHarm4Tank = CloverUtils.BeautyFloat(stTFPtyEx[nIndex].fHarm4Tank); 
                    break;
                case BaseDef.TROOP_FIGHTATTR_TYPE.FAT_HARM4INFANTRYD:
                    
                    stTFPtyEx[nIndex].fHarm4InfantryD += fValue;
                    stTFPtyEx[nIndex].fHarm4InfantryD = CloverUtils.BeautyFloat(stTFPtyEx[nIndex].fHarm4InfantryD);
                    break;
                case BaseDef.TROOP_FIGHTATTR_TYPE.FAT_HARM4MACHINED:
                    stTFPtyEx[nIndex].fHarm4MachineD += fValue;
                    stTFPtyEx[nIndex].fHarm4MachineD = CloverUtils.BeautyFloat(stTFPtyEx[nIndex].fHarm4MachineD);
                    break;
                case BaseDef.TROOP_FIGHTATTR_TYPE.FAT_HARM4TANKD:
                    stTFPtyEx[nIndex].fHarm4TankD += fValue;
                    stTFPtyEx[nIndex].fHarm4TankD = CloverUtils.BeautyFloat(stTFPtyEx[nIndex].fHarm4TankD); 
                    break;
                case BaseDef.TROOP_FIGHTATTR_TYPE.FAT_POWERRATIO:
                    stTFPtyEx[nIndex].fPowerRatio += fValue;
                    stTFPtyEx[nIndex].fPowerRatio = CloverUtils.BeautyFloat(stTFPtyEx[nIndex].fPowerRatio); 
                    break;
                case BaseDef.TROOP_FIGHTATTR_TYPE.FAT_HITRATIO:
                    stTFPtyEx[nIndex].fHitRatio += fValue;
                    stTFPtyEx[nIndex].fHitRatio = CloverUtils.BeautyFloat(stTFPtyEx[nIndex].fHitRatio); 
                    break;
                case BaseDef.TROOP_FIGHTATTR_TYPE.FAT_DODGERATIO:
                    stTFPtyEx[nIndex].fDodgeRatio += fValue;
                    stTFPtyEx[nIndex].fDodgeRatio = CloverUtils.BeautyFloat(stTFPtyEx[nIndex].fDodgeRatio); 
                    break;
                case BaseDef.TROOP_FIGHTATTR_TYPE.FAT_DAMAGERLT:
                    int nDamageRlt = (int)stTFPtyEx[nIndex].dwDamageRlt;
                    nDamageRlt += (int)fValue;
                    stTFPtyEx[nIndex].dwDamageRlt = (uint)nDamageRlt;
                    break;
                case BaseDef.TROOP_FIGHTATTR_TYPE.FAT_DAMAGESUB:
                    int nDamageSub = (int)stTFPtyEx[nIndex].dwDamageSub;
                    nDamageSub += (int)fValue;
                    stTFPtyEx[nIndex].dwDamageSub = (uint)nDamageSub;
                    break;
                case BaseDef.TROOP_FIGHTATTR_TYPE.FAT_ATK_RATIO:
                    stTFPer.fPerAtk += fValue; 
                    stTFPer.fPerAtk = CloverUtils.BeautyFloat(stTFPer.fPerAtk);
                    break;
                case BaseDef.TROOP_FIGHTATTR_TYPE.FAT_DEF_RATIO:
                    stTFPer.fPerDef += fValue; 
                    stTFPer.fPerDef = CloverUtils.BeautyFloat(stTFPer.fPerDef);
                    break;
                case BaseDef.TROOP_FIGHTATTR_TYPE.FAT_MAXHP_RATIO:
                    stTFPer.fPerMaxHp += fValue; 
                    stTFPer.fPerMaxHp = CloverUtils.BeautyFloat(stTFPer.fPerMaxHp);
                    break;
                case BaseDef.TROOP_FIGHTATTR_TYPE.FAT_CURE_RATIO:
                    stTFPer.fPerCure += fValue; 
                    stTFPer.fPerCure = CloverUtils.BeautyFloat(stTFPer.fPerCure);
                    break;
                case BaseDef.TROOP_FIGHTATTR_TYPE.FAT_MOVESPEED_RATIO:
                    stTFPer.fPerMoveSpeed += fValue;
                    stTFPer.fPerMoveSpeed = CloverUtils.BeautyFloat(stTFPer.fPerMoveSpeed);
                    break;
                // XP goes to the behaviour object, which exists only after Init, is clamped at 0
                // and is ignored before then.
                case BaseDef.TROOP_FIGHTATTR_TYPE.FAT_XP:
                    if (behaviour != null)
                    {
                        behaviour.nXp += (int)fValue;
                        if (behaviour.nXp < 0)
                        {
                            behaviour.nXp = 0;
                        }
                    }
                    break;
                default :
                    // Attribute types with no case are only logged.
                    UnityEngine.Debug.Log(eType);
                    break;
            }
         }

        /******************************战斗接口********************************/
        /**
         * @brief   部队初始化
         */
        public void Init()
        {
            // Needs the army ID and troop type already set by DecodeFormData or InitArmyData.
            UpdateArmyData();
            Vector3 vecForward = Vector3.forward;
            // Enemies face -Z; friends keep +Z.
            if (!friend)
            {
                vecForward = new Vector3(0.0f, 0.0f, -1.0f);
            }
            
            string path = armyData.strModelID;
            DeifyAnimation.GetInstance().Convert(path, 0.03f);

            troopObj = new GameObject(embattleID.ToString());
            troopObj.transform.position = new Vector3(0, 1, 0);
            troopObj.transform.forward  = vecForward;
            forward = vecForward;
            
            troopOtherData = Singleton<TroopDataReader>.GetInstance().GetTroopOtherData(armyData.strModelID);
            // Without this data Init returns here, before the audio, collider, units and
            // controller objects exist, so the members that delegate to them need Init to have
            // completed.
            if (troopOtherData == null)
            {
                UnityEngine.Debug.LogError(armyData.strModelID + "部队ID的TroopOtherData为空");
                return;
            }

            /**
             * 部队音样
             */
            troopAudio = troopObj.AddComponent<AudioSource>();
            // Clip loaded but not played; PlayMoveAudio starts it.
            troopAudio.playOnAwake = false;
            troopAudio.clip = ResourcesManager.GetInstance().Load(troopOtherData.strMoveAduio) as AudioClip;

            /**
             * 部队碰撞
             */
            if (armyData.cMaxUnitCount > 0)
            {
                collider = ResourcesManager.GetInstance().Load("TroopCollider") as GameObject;

                collider = GameObject.Instantiate(collider) as GameObject;

                if (troopOtherData != null)
                {
                    if (!String.IsNullOrEmpty(troopOtherData.strEffect))
                    {
                        effect = ResourcesManager.GetInstance().Load(troopOtherData.strEffect) as GameObject;
                        effect = GameObject.Instantiate(effect) as GameObject;
                        // Effects are parented to the collider, so they move with it and can be
                        // toggled as a group.
                        effect.transform.parent = collider.transform;
                        effect.transform.localPosition = troopOtherData.effectPos;
                        // Enemy effects are turned 180 degrees about Y to match the reversed
                        // facing.
                        if (!friend)
                        {
                            effect.transform.localEulerAngles += new Vector3(0.0f, 180f, 0.0f);
                        }
                        // Created inactive, so it does not show until something activates it.
                        effect.SetActive(false);
                    }

                    /**
                     * create lasting effect , 长时间特效
                     */
                    if (!String.IsNullOrEmpty(troopOtherData.strLastingEffect))
                    {
                        GameObject lastingEffect = ResourcesManager.GetInstance().Load(troopOtherData.strLastingEffect) as GameObject;
                        lastingEffect = GameObject.Instantiate(lastingEffect) as GameObject;
                        lastingEffect.transform.parent = collider.transform;
                        lastingEffect.transform.localPosition = troopOtherData.lastingEffectPos;
                        if (!friend)
                        {
                            lastingEffect.transform.localEulerAngles += new Vector3(0.0f, 180f, 0.0f);
                        }
                    }
                }
            }
            else
            {
                collider = new GameObject();
            }
            // The collider sits at the troop root's origin.
            collider.transform.parent = troopObj.transform;
            collider.transform.localPosition = Vector3.zero;
                
            // The material path is derived from the model path with a side suffix. For example, a
            // model path "Unit/Tank01" would give "Unit/Materials/Tank01_D_1" for a friend and
            // "Unit/Materials/Tank01_D_2" for an enemy.
            string matPath = path.Replace("Unit/","Unit/Materials/") + "_D_" + (friend ? "1" : "2");
            Material mat = ResourcesManager.GetInstance().Load(matPath, typeof(Material)) as Material;

            unitList.Clear();
            for (int i = 0; i < armyData.cMaxUnitCount; i++)
            {
                Unit unit = new Unit(path, mat, this);
                unit.unitObj.transform.parent = troopObj.transform;
                // Integer division and modulo lay units out in rows of five offset slots from
                // (-4,0,-4). For example, i = 0 gives (-4,0,-4), i = 3 gives (-3,0,-3) and i = 4
                // gives (-3,0,-1).
                unit.unitObj.transform.localPosition = new Vector3(2 * i / 5, 0.0f, 2 * i % 5) + new Vector3(-4.0f, 0.0f, -4.0f);
                unit.unitObj.transform.localRotation = Quaternion.identity;

                /**
                 * 部队假影
                 */
                GameObject objShadow = ResourcesManager.GetInstance().Load("FX_Prefab/shadow_" + troopOtherData.cShadowType) as GameObject;

                BaseDef.TROOP_TYPE troopType = (BaseDef.TROOP_TYPE)tagTPty.wType;
                if (BaseDef.TROOP_TYPE.TYPE_INFANTRY == troopType)
                {
                    objShadow = GameObject.Instantiate(objShadow) as GameObject;
                    objShadow.transform.parent = unit.unitObj.transform;
                    objShadow.transform.localPosition = new Vector3(0.0f , 0.04f , 0.0f);
                }
                else if (BaseDef.TROOP_TYPE.TYPE_MACHINERY == troopType)
                {
                    objShadow = GameObject.Instantiate(objShadow) as GameObject;
                    objShadow.transform.parent = unit.unitObj.transform;
                    objShadow.transform.localPosition = new Vector3(0.0f , 0.04f , 0.0f);
                }
                else if (BaseDef.TROOP_TYPE.TYPE_TANK == troopType)
                {
                    objShadow = GameObject.Instantiate(objShadow) as GameObject;
                    objShadow.transform.parent = unit.unitObj.transform;
                    objShadow.transform.localPosition = new Vector3(0.0f , 0.04f , 0.0f);
                }

                unitList.Add(unit);
            }

            // These are created last, after the unit list is filled, and each receives this troop.
            tac = new TroopAnimController(this);
            fmt = new Formation(this);
            bc = new BuffController(this);
            behaviour = new ArmyBehaviour(this);
        }
        
        /// <summary>
        /// The animation, AI and formation members below delegate to objects created at the end of
        /// Init and can only be used after it.
        /// </summary>
        public void PlayAnim(AnimName aName)
        {
            tac.Play(aName); 
        }

        public void PauseAnim()
        {
            tac.Pause();  
        }

        public void PlayAnim()
        {
            tac.Play();  
        }

        public AnimName GetPlayingAnim()
        {
            return tac.GetPlayingAnim();
        }

        public void SetPlayingAnim(AnimName aName)
        {
            tac.SetPlayingAnim(aName);
        }

        public void RunAI()
        {
            behaviour.RunAI();
        }
        
        /// <summary>
        /// Stops movement by zeroing the move speed and switches to the special idle animation.
        /// </summary>
        public void Finish()
        {
            tagTFPty.fMoveSpeed = 0;
            tac.Play(AnimName.SpecialIdle);
        }
        
        /// <summary>
        /// A troop counts as dead only when its HP is exactly zero.
        /// </summary>
        public bool IsDied()
        {
            return (tagTPty.dwHp == 0 );    
        }
        
        public List<Unit> GetUnitList()
        {
            // Returns the internal list itself, so changes made by callers affect this troop.
            return unitList;
        }
        
        public List<Unit> GetLiveUnitList()
        {
            // Builds a new list on each call; the order follows unitList.
            List<Unit> listUnit = new List<Unit>();
            for(int i = 0; i < unitList.Count; i++)
            {
                if (!unitList[i].IsDied())
                {
                    listUnit.Add(unitList[i]);
                }
            }
            
            return listUnit;
        }
        
        public List<Unit> GetDiedUnitList()
        {
            List<Unit> listUnit = new List<Unit>();
            for(int i = 0; i < unitList.Count; i++)
            {
                if (unitList[i].IsDied())
                {
                    listUnit.Add(unitList[i]);
                }
            }
            return listUnit;
        }
        
        public void UnitDie(Unit unit)
        {
            tac.Die(unit);  
        }

        public Formation GetFormation()
        {
            return fmt;
        }
        
        public BuffController GetBuffController()
        {
            return bc;
        }
        
        public Quaternion GetRotation()
        {
            // Builds the rotation from the facing stored in Init, not from troopObj's current
            // transform.
            return Quaternion.LookRotation(forward);
        }
        /**
        * @brief            发声控制
        */
        public void PlayMoveAudio(bool value)
        {

            // Starting is skipped while the clip is already playing or when sound is disabled in
            // saved settings; stopping always applies.
            if (value)
            {
                if (!troopAudio.isPlaying && Singleton<SaveData>.GetInstance().IsPlaySound())
                {
                    troopAudio.Play();
                }
            }
            else
            {
                troopAudio.Stop();
            }
        }
    }
}
