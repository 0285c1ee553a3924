/*
 * Plays one skill for a troop as a timed sequence of stages. A Play overload records the targets
 * in skillInfo, loads the SkillData, resets timer and stage and sets isPlaying; the caller then
 * calls UpdateTime every frame. UpdateTime plays the cast animation, then after set delays spawns
 * cast, extra and flight effects through EffectManager, applies each target's gameplay effect when
 * its flight time has passed, and calls Clear once every target's hit effect has also run out. All
 * delays are measured on the one timer that Play resets, and a new non-commander Play is refused
 * while isPlaying is true.
 */
using System;
using System.Collections.Generic;
using BaseDef;
using UnityEngine;

namespace CalriVex
{
    public class SkillController
    {
        //技能阶段
        enum SkillStage
        {
            SHIA_ANIM,      //施法动作
            SHIFA_EFFECT,   //施法特效
            FLY_EFFECT,     //飞行特效
            SHOUJI_EFFECT,  //受击特效
            FINISH          //全部完成
        }
        Troop troop;
        Battlefield battle;

        /// <summary>
        /// True from a successful Play until Clear; UpdateTime does nothing while it is false.
        /// </summary>
        public bool isPlaying;
        bool isNormalAtt;
        bool isCommanderSkill;
        /// <summary>
        /// Set only by the position-only Play; it stops every gameplay effect on hit, so only
        /// visuals and audio run.
        /// </summary>
        bool isMiniSkill = false;
        /// <summary>
        /// Makes the commander removal in UpdateTime happen only once per commander skill.
        /// </summary>
        bool commanderSkillTrigger;
        /// <summary>
        /// Copy of the SkillData switch, cleared when the extra cast effect spawns so that the
        /// effect spawns once.
        /// </summary>
        bool additionShifaEffect;

        SkillData sd;
        /// <summary>
        /// Seconds since Play, added to at the end of each UpdateTime call; every delay in
        /// SkillData is compared against it.
        /// </summary>
        float timer;
        SkillStage stage;
        List<SubSkillInfo> skillInfo;
        int totalTargetCount;//技能目标总数量
        /// <summary>
        /// Turns true when any sub-skill's flight begins; Play and Clear reset it.
        /// </summary>
        public bool flag;

        public SkillController()
        {
            battle = Battlefield.GetInstance();
            stage = SkillStage.SHIA_ANIM;
            isPlaying = false;
            timer = 0.0f;
        }

        public SkillController(Troop troop)
        {
            this.troop = troop;
            battle = Battlefield.GetInstance();
            stage = SkillStage.SHIA_ANIM;
            isPlaying = false;
            timer = 0.0f;
        }

        /// <summary>
        /// Ends playback. For a commander skill it also calls PlayAllAnim and
        /// OnCommanderSkillComplete on the battlefield and clears the commander mark. It then drops
        /// skillInfo and clears isPlaying so the next Play is accepted.
        /// </summary>
        private void Clear()
        {
            flag = false;
            if (isMiniSkill || isNormalAtt || isCommanderSkill)
            {
                if (isCommanderSkill)
                {
                    battle.PlayAllAnim();
                    battle.OnCommanderSkillComplete();
                    isCommanderSkill = false;
                }
            }
            skillInfo = null;
            isPlaying = false;
        }



        /// <summary>
        /// Plays a skill for show only: one sub-skill with one target at the given position and no
        /// target id or value, so totalTargetCount is 1 and isMiniSkill turns off all gameplay
        /// effects. It is ignored while another skill is playing.
        /// </summary>
        public void Play(int nSkillID, Vector3 target)
        {
            if (isPlaying)
            {
                return;
            }

            totalTargetCount = 1;
            stage = SkillStage.SHIA_ANIM;
            timer = 0.0f;

            sd = SkillReader.GetInstance().GetSkillData(nSkillID);

            #region 生成子技能信息
            {
                skillInfo = null;

                int subSkillCount = 1;//子技能总数
                skillInfo = new List<SubSkillInfo>();
                for (int i = 0; i < subSkillCount; ++i)
                {
                    int tagetCount = 1;//目标数
                    SubSkillInfo tmpInfo = new SubSkillInfo(tagetCount);

                    for (int j = 0; j < tagetCount; ++j)
                    {
                        tmpInfo.subTarget[j] = target;
                    }
                    skillInfo.Add(tmpInfo);
                }
            }

            #endregion

            additionShifaEffect = false;
            flag = false;
            isMiniSkill = true;
            isPlaying = true;
        }

        /// <summary>
        /// Plays a skill result and returns whether it started. A non-commander skill returns false
        /// while a skill is playing, while the troop's formation is transforming, or while the
        /// battle is in any pause state other than BPT_UNKOWN. A commander skill skips all three
        /// checks and the order-list update.
        /// </summary>
        public bool Play(tagSkillResult skillResult,bool commanderSkill = false)
        {
            if (!commanderSkill)
            {
                if (isPlaying||troop.GetFormation().transforming||battle.ePauseType!=BattlePauseType.BPT_UNKOWN)
                {
                    return false;
                }
            }
            if (!commanderSkill)
            {
                battle.UpdateOrderList(troop.embattleID);
            }
            Battlefield.GetInstance().Add2Detail(skillResult);
            //播放技能
            #region 定义目标数据信息

            GenerateSkillInfo(skillResult);
            #endregion
            // Sums the targets over all sub-skills, e.g. sub-skills hitting 3 and 2 troops give 5;
            // UpdateTime ends the skill only when that many targets are finished in the same call.
            totalTargetCount = 0;
            for (int i = 0; i < skillInfo.Count; ++i)
            {
                totalTargetCount += skillInfo[i].subTarget.Length;
            }
            stage = SkillStage.SHIA_ANIM;
            timer = 0.0f;

            sd = SkillReader.GetInstance().GetSkillData(skillResult.skillID);
            // A commander request whose skill type is not 4 is only logged; isCommanderSkill comes
            // from the skill type, not from this argument.
            if (commanderSkill)
            {
                if (sd.type != 4)
                {
                    DebugUtil.GetInstance().Log("要播放指挥官技能,但技能类型不是4");
                }
            }
            // Types 1 and 2 put the shared battlefield into a pause state, which makes the guard
            // at the top refuse non-commander Play calls until the state is BPT_UNKOWN again. Type
            // 2 also shows the skill icon and the troop's army icon in the battle UI.
            if (sd.type == 1) //施放技能为普通攻击
            {
                isNormalAtt = true;
                battle.ePauseType = BattlePauseType.BPT_NORMAL;
            }
            else if (sd.type == 2)//施放技能为精神技能
            {
                isNormalAtt = false;
                battle.battleUI.AddSkillDesc(troop.embattleID, sd.icon, troop.armyData.strICon);
                battle.ePauseType = BattlePauseType.BPT_SKILL;
            }
            else if (sd.type == 4)//指挥官技能
            {
                isCommanderSkill = true;

                commanderSkillTrigger = false;
            }
            additionShifaEffect = sd.additionShifaEffect;

            flag = false;
            isPlaying = true;

            isMiniSkill = false;

            return true;
        }

        //更新计时
        public void UpdateTime()
        {
            // Comparisons with timer are strict and timer only grows after the stage work, so a
            // delay of 0 fires on the second call, not the first.
            if (isPlaying)
            {
                if (isCommanderSkill)
                {
                    if (!commanderSkillTrigger)
                    {
                        // The commander object is removed and the battle UI shown once the first
                        // sub-skill's fly delay has passed, so a commander skill needs at least
                        // one sub-skill.
                        if (timer > sd.subSkillList[0].flyDelay)
                        {
                            //播放角色消失动态，角色消失后按缩放比例播放UI
                            commanderSkillTrigger = true;
                            battle.DestroyCommander();
                            battle.battleUI.gameObject.SetActive(true);
                        }
                    }
                }

                //附加施法特效
                if (additionShifaEffect)
                {
                    // The extra cast effect does not depend on the stage; it fires once when timer
                    // passes its delay. For a commander skill it is placed at the commander
                    // object's position clamped to the terrain.
                    if (timer > sd.additionShifaEffectDelay)
                    {
                        additionShifaEffect = false;
                        if (!string.IsNullOrEmpty(sd.additionShifaEffectName))
                        {
                            if (!isCommanderSkill)
                            {
                                EffectPlayback te = new EffectPlayback(sd.additionShifaEffectName, troop.position, troop.forward, sd.additionShifaEffectLatTime, 0.0f);
                                EffectManager.GetInstance().AddEffect(te);
                            }
                            else
                            {
                                UnityEngine.Transform tagFormationCenter = battle.commanderTroop.obj.transform;
                                EffectPlayback te = new EffectPlayback(sd.additionShifaEffectName, CloverUtils.ClampToTerrain(tagFormationCenter.position), tagFormationCenter.forward, sd.additionShifaEffectLatTime, 0.0f);
                                EffectManager.GetInstance().AddEffect(te);
                            }
                        }
                    }
                }
                // The stage moves on during the first call even when there is no animation name.
                // For a troop, the name is parsed case-insensitively into AnimName, and Enum.Parse
                // throws if no member matches.
                if (stage == SkillStage.SHIA_ANIM)
                {
                    stage = SkillStage.SHIFA_EFFECT;
                    //施法动作
                    if (!string.IsNullOrEmpty(sd.shifaAnim))
                    {
                        if (isCommanderSkill)
                        {
                            battle.commanderTroop.PlayAnim(sd.shifaAnim);
                        }
                        else
                        {
                            troop.PlayAnim((AnimName)Enum.Parse(typeof(AnimName), sd.shifaAnim, true));
                            
                        }
                    }
                }
                else if (stage == SkillStage.SHIFA_EFFECT)
                {
                    // The cast effect and cast audio are issued once, in the same call that moves
                    // the stage to FLY_EFFECT.
                    if (timer > sd.shifaEffectDelay)
                    {
                        stage = SkillStage.FLY_EFFECT;

                        //施法特效·
                        if (!string.IsNullOrEmpty(sd.shifaEffectName))
                        {
                            if (isCommanderSkill)
                            {
                                // For a per-unit commander effect, each child of the commander
                                // object gets one effect at tagPoint in that child's local space.
                                if (sd.single)
                                {
                                    for (int i = 0; i < battle.commanderTroop.obj.transform.childCount; ++i)
                                    {
                                        UnityEngine.Transform unitTrans = battle.commanderTroop.obj.transform.GetChild(i);
                                        EffectPlayback te = new EffectPlayback(sd.shifaEffectName, unitTrans.TransformPoint(sd.tagPoint), unitTrans.forward, sd.shifaEffectLatTime, 0.0f);
                                        EffectManager.GetInstance().AddEffect(te);
                                    }
                                }
                                else
                                {
                                    EffectPlayback te = new EffectPlayback(sd.shifaEffectName, battle.commanderTroop.GetCenter(), battle.commanderTroop.obj.transform.forward, sd.shifaEffectLatTime, 0.0f);
                                    EffectManager.GetInstance().AddEffect(te);
                                }
                            }
                            else
                            {
                                if (sd.single)
                                {
                                    List<Unit> unitList = troop.GetLiveUnitList();
                                    //施法特效区分个体与整体
                                    int uLen = unitList.Count;
                                    for (int i = 0; i < uLen; ++i)
                                    {
                                        // With more than 9 live units, only indices 0, 3, 6 and so
                                        // on get an effect, e.g. 12 units give effects at 0, 3, 6
                                        // and 9; these are parented to the unit so they follow it.
                                        // With 9 or fewer, every unit gets an unparented effect.
                                        // Each effect starts after that unit's own fDely.
                                        if (uLen>9)
                                        {
                                            if (i % 3 == 0)
                                            {
                                                UnityEngine.Transform unitTrans = unitList[i].unitObj.transform;
                                                EffectPlayback te = new EffectPlayback(sd.shifaEffectName, unitTrans.TransformPoint(sd.tagPoint), unitTrans.forward, sd.shifaEffectLatTime, unitList[i].fDely);
                                                EffectManager.GetInstance().AddEffect(te);
                                                te.obj.transform.parent = unitTrans;
                                            }
                                        }
                                        else
                                        {
                                            UnityEngine.Transform unitTrans = unitList[i].unitObj.transform;
                                            EffectPlayback te = new EffectPlayback(sd.shifaEffectName, unitTrans.TransformPoint(sd.tagPoint), unitTrans.forward, sd.shifaEffectLatTime, unitList[i].fDely);
                                            EffectManager.GetInstance().AddEffect(te);
                                        }
                                    }
                                    
                                }
                                else
                                {
                                    // The whole-troop cast effect sits at the troop position with
                                    // no delay.
                                    EffectPlayback te = new EffectPlayback(sd.shifaEffectName, troop.position, troop.forward, sd.shifaEffectLatTime,0.0f);
                                    EffectManager.GetInstance().AddEffect(te);
                                }
                            }
                        }
                        if (!string.IsNullOrEmpty(sd.shifaAudio))
                        {
                            AudioContorller.GetInstance().Play(sd.shifaAudio);
                        }
                    }
                }
                else if (stage == SkillStage.FLY_EFFECT)
                {
                    //没有子技能,则直接完成了
                    if (sd == null || sd.subSkillList.Count == 0)
                    {
                        DebugUtil.GetInstance().Log("居然没有子技能,扯淡呢");
                        Clear();
                        return;
                    }
                    // by counts targets that are fully finished; it starts from 0 on every call.
                    // The index i reads both skillInfo and sd.subSkillList, so the result may not
                    // have more sub-skills than the skill data.
                    int by = 0;
                    for (int i = 0; i < skillInfo.Count; ++i)
                    {
                        if (!skillInfo[i].fly)
                        {
                            // Each sub-skill launches once, when timer passes its flyDelay; its
                            // hits are checked in the else branch, so they happen on a later call
                            // than the launch.
                            if (timer > sd.subSkillList[i].flyDelay)
                            {
                                skillInfo[i].fly = true;
                                flag = true;

                                // Commander skills spawn no flight effect here and leave
                                // flyLastTime as SubSkillInfo created it.
                                if (!isCommanderSkill)
                                {

                                    for (int j = 0; j < skillInfo[i].subTarget.Length; ++j)
                                    {
                                        //计算飞行时间
                                        if (sd.subSkillList[i].flySpeed == 0)
                                        {
                                            skillInfo[i].flyLastTime[j] = 0;
                                        }
                                        else
                                        {
                                            // Flight time is the distance from the troop position,
                                            // with its height set to 0, to the recorded target,
                                            // divided by flySpeed; distance 10 at speed 5 gives 2
                                            // s, and speed 0 means the hit comes right after
                                            // launch.
                                            Vector3 fCtPos = troop.position;
                                            fCtPos.y = 0;
                                            skillInfo[i].flyLastTime[j] = Vector3.Distance(skillInfo[i].subTarget[j], fCtPos) / sd.subSkillList[i].flySpeed;
                                        }
                                        //飞行特效
                                        if (!string.IsNullOrEmpty(sd.subSkillList[i].flyEffectName))
                                        {
                                            if (sd.single)
                                            {
                                                List<Unit> unitList = troop.GetLiveUnitList();
                                                //施法特效区分个体与整体
                                                int uLen = unitList.Count;
                                                // Per-unit projectiles use the same every-third rule
                                                // above 9 units, so 2 targets and 4 chosen units
                                                // give 8 projectiles. Each projectile's life is
                                                // measured from its own start point at tagPoint, but
                                                // hit timing still uses the troop-centre
                                                // flyLastTime.
                                                for (int m = 0; m < uLen; ++m)
                                                {
                                                    if (uLen>9)
                                                    {
                                                        if (m % 3 == 0)
                                                        {
                                                            UnityEngine.Transform unitTrans = unitList[m].unitObj.transform;
                                                            //子弹起始坐标
                                                            Vector3 startPos = unitTrans.TransformPoint(sd.tagPoint);
                                                            //子弹方向
                                                            Vector3 dir = skillInfo[i].subTarget[j] - startPos;
                                                            float fTestTime = 0;
                                                            if (sd.subSkillList[i].flySpeed!=0)
                                                            {
                                                                fTestTime = Vector3.Distance(startPos, skillInfo[i].subTarget[j]) / sd.subSkillList[i].flySpeed;
                                                            }
                                                            EffectPlayback te = new EffectPlayback(sd.subSkillList[i].flyEffectName, startPos, dir, fTestTime, sd.subSkillList[i].flySpeed, sd.subSkillList[i].fFlySpeed_y, unitList[m].fDely);
                                                            EffectManager.GetInstance().AddEffect(te);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        UnityEngine.Transform unitTrans = unitList[m].unitObj.transform;
                                                        //子弹起始坐标
                                                        Vector3 startPos = unitTrans.TransformPoint(sd.tagPoint);
                                                        //子弹方向
                                                        Vector3 dir = skillInfo[i].subTarget[j] - startPos;
                                                        float fTestTime = 0;
                                                        if (sd.subSkillList[i].flySpeed != 0)
                                                        {
                                                            fTestTime = Vector3.Distance(startPos, skillInfo[i].subTarget[j]) / sd.subSkillList[i].flySpeed;
                                                        }
                                                        EffectPlayback te = new EffectPlayback(sd.subSkillList[i].flyEffectName, startPos, dir, fTestTime, sd.subSkillList[i].flySpeed, sd.subSkillList[i].fFlySpeed_y, unitList[m].fDely);
                                                        EffectManager.GetInstance().AddEffect(te);
                                                    }
                                                }

                                            }
                                            else
                                            {
                                                // The whole-troop projectile starts at the troop
                                                // position and lives exactly flyLastTime.
                                                Vector3 dir = skillInfo[i].subTarget[j] - troop.position;
                                                EffectPlayback te = new EffectPlayback(sd.subSkillList[i].flyEffectName, troop.position, dir, skillInfo[i].flyLastTime[j], sd.subSkillList[i].flySpeed, sd.subSkillList[i].fFlySpeed_y,0.0f);
                                                EffectManager.GetInstance().AddEffect(te);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {//开始飞行过程

                            if (skillInfo[i].fly)
                            {
                                for (int j = 0; j < skillInfo[i].subTarget.Length; ++j)
                                {
                                    // A target is hit once, when timer passes flyDelay plus its
                                    // flight time; e.g. 0.5 + 2 hits after 2.5 s. flag[j] is set
                                    // first so the target is not hit again.
                                    if (!skillInfo[i].flag[j] && timer > sd.subSkillList[i].flyDelay + skillInfo[i].flyLastTime[j])
                                    {
                                        skillInfo[i].flag[j] = true;
                                        Troop tagTroop = null;
                                        // Mini skills skip this whole block, so tagTroop stays
                                        // null for them.
                                        if (!isMiniSkill)
                                        {
                                            //api说明
                                            //在子弹飞行结束后(此时目标已经受击)，要立即调用该api造成伤害，加血或者撤退角色
                                            if (BaseDef.SKILL_EFFECT_TYPE.ET_HURT == sd.subSkillList[i].effectType)
                                            {
                                                tagTroop = Battlefield.GetInstance().GetTroopByID(skillInfo[i].subTargetGUID[j]);

                                                tagTroop.behaviour.DecreaseHp(skillInfo[i].value[j], troop.tagTPty.wType, false);
                                            }
                                            else if (BaseDef.SKILL_EFFECT_TYPE.ET_ROLE_XP == sd.subSkillList[i].effectType)
                                            {
                                                tagTroop = Battlefield.GetInstance().GetTroopByID(skillInfo[i].subTargetGUID[j]);

                                                tagTroop.behaviour.DecreaseHp(skillInfo[i].value[j], 99, true);
                                            }
                                            else if (BaseDef.SKILL_EFFECT_TYPE.ET_RECOVER == sd.subSkillList[i].effectType)
                                            {
                                                tagTroop = Battlefield.GetInstance().GetTroopByID(skillInfo[i].subTargetGUID[j]);

                                                tagTroop.behaviour.IncreaseHp(skillInfo[i].value[j], false);
                                            }
                                            else if (BaseDef.SKILL_EFFECT_TYPE.ET_ROLE_RE == sd.subSkillList[i].effectType)
                                            {
                                                tagTroop = Battlefield.GetInstance().GetTroopByID(skillInfo[i].subTargetGUID[j]);

                                                tagTroop.behaviour.IncreaseHp(skillInfo[i].value[j], true);
                                            }
                                            else if (BaseDef.SKILL_EFFECT_TYPE.ET_BUFF == sd.subSkillList[i].effectType)
                                            {


                                                // If DisableBuff returns true for this target,
                                                // UpdateTime returns at once: the target stays
                                                // marked as hit, and the remaining targets and the
                                                // timer step wait for the next call.
                                                if (CloverUtils.DisableBuff(skillInfo[i].subTargetGUID[j]))
                                                {
                                                    return;
                                                }

                                                // The buff id is the result value cast to uint; a
                                                // missing buff is skipped, otherwise its round
                                                // counts are set from the sub-skill before it is
                                                // added.
                                                BuffData buffData = Singleton<BuffReader>.GetInstance().GetBuff((uint)skillInfo[i].value[j]);
                                                if (buffData != null)
                                                {
                                                    buffData.lastRound = sd.subSkillList[i].buffLastRound;
                                                    buffData.surplusRound = buffData.lastRound;

                                                    tagTroop = Battlefield.GetInstance().GetTroopByID(skillInfo[i].subTargetGUID[j]);

                                                    tagTroop.GetBuffController().AddBuff(buffData);
                                                }
                                            }
                                            else if (BaseDef.SKILL_EFFECT_TYPE.ET_HURT_ROUND == sd.subSkillList[i].effectType || BaseDef.SKILL_EFFECT_TYPE.ET_ROLE_HURT_ROUND == sd.subSkillList[i].effectType)
                                            {

                                                // Only the HURT_ROUND variant checks DisableBuff;
                                                // the ROLE variant uses attack type 99 in place of
                                                // the caster's type.
                                                if (BaseDef.SKILL_EFFECT_TYPE.ET_HURT_ROUND == sd.subSkillList[i].effectType)
                                                {
                                                    if (CloverUtils.DisableBuff(skillInfo[i].subTargetGUID[j]))
                                                    {
                                                        return;
                                                    }
                                                }
                                                LastingBuffData data = new LastingBuffData();

                                                if (BaseDef.SKILL_EFFECT_TYPE.ET_ROLE_HURT_ROUND == sd.subSkillList[i].effectType)
                                                {
                                                    data.wAtkType = 99;
                                                }
                                                else
                                                {
                                                    data.wAtkType = troop.tagTPty.wType;
                                                }
                                                data.value = skillInfo[i].value[j];
                                                data.lastRound = sd.subSkillList[i].buffLastRound;
                                                data.surplusRound = data.lastRound;
                                                tagTroop = Battlefield.GetInstance().GetTroopByID(skillInfo[i].subTargetGUID[j]);

                                                tagTroop.GetBuffController().AddLastingBuff(data);
                                                // The lasting effect is updated right after it is
                                                // added, in the same call.
                                                tagTroop.GetBuffController().UpdateLastingBuff();
                                            }
                                            else if (BaseDef.SKILL_EFFECT_TYPE.ET_TAUNT == sd.subSkillList[i].effectType)
                                            {
                                                // A taunt applies only while the caster is alive; it
                                                // fixes the target onto the caster with fValue1.
                                                if (!troop.IsDied())
                                                {
                                                    tagTroop = Battlefield.GetInstance().GetTroopByID(skillInfo[i].subTargetGUID[j]);

                                                    tagTroop.behaviour.FixTarget(troop, sd.subSkillList[i].fValue1);
                                                }
                                            }
                                        }

                                        //受击特效
                                        if (!string.IsNullOrEmpty(sd.subSkillList[i].shoujiEffectName))
                                        {
                                            // The hit effect appears where the target stood when
                                            // Play ran, facing world forward. For a normal skill
                                            // with a known target that has a collider, it is moved
                                            // onto the collider at local zero so it follows the
                                            // target; exceptions here are logged and not passed
                                            // on.
                                            EffectPlayback te = new EffectPlayback(sd.subSkillList[i].shoujiEffectName, skillInfo[i].subTarget[j], UnityEngine.Vector3.forward, sd.subSkillList[i].shoujiLastTime, 0.0f);
                                            EffectManager.GetInstance().AddEffect(te);

                                            try
                                            {
                                                if (tagTroop != null && !isMiniSkill&&!isCommanderSkill)
                                                {
                                                    if (tagTroop.collider!=null)
                                                    {
                                                        te.obj.transform.parent = tagTroop.collider.transform;
                                                        te.obj.transform.localPosition = Vector3.zero;
                                                    }
                                                    
                                                }
                                            }
                                            catch (System.Exception err)
                                            {
                                                DebugUtil.GetInstance().Log(err.ToString());
                                            }
                                        }
                                        //受击音效
                                        if (!string.IsNullOrEmpty(sd.subSkillList[i].shoujiAudio))
                                        {
                                            AudioContorller.GetInstance().Play(sd.subSkillList[i].shoujiAudio);
                                        }
                                    }
                                    // A target counts as finished once its hit effect time has
                                    // also passed, that is flyDelay + flight time +
                                    // shoujiLastTime.
                                    if (skillInfo[i].flag[j] && timer > sd.subSkillList[i].flyDelay + skillInfo[i].flyLastTime[j] + sd.subSkillList[i].shoujiLastTime)
                                    {
                                        by++;
                                        if (by == totalTargetCount)
                                        {
                                            Clear();
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Every check in this call used the timer value from before this frame's step.
                timer += Time.deltaTime;
            }
        }

        /// <summary>
        /// 生成子技能信息
        /// </summary>
        void GenerateSkillInfo(tagSkillResult skillResult)
        {
            #region 生成子技能信息
            {
                // Builds one SubSkillInfo per inner list of the result and records each target's
                // position, id and value. The positions are taken once, so flights and hit effects
                // aim where the targets stood at Play time. Each target id must resolve through
                // GetTroopByID.
                skillInfo = null;

                int subSkillCount = skillResult.subSkillInfoList.Count;//子技能总数
                skillInfo = new List<SubSkillInfo>();
                for (int i = 0; i < subSkillCount; ++i)
                {
                    int tagetCount = skillResult.subSkillInfoList[i].Count;//目标数
                    SubSkillInfo tmpInfo = new SubSkillInfo(tagetCount);

                    for (int j = 0; j < tagetCount; ++j)
                    {
                        tmpInfo.subTarget[j] = Battlefield.GetInstance().GetTroopByID(skillResult.subSkillInfoList[i][j].targetID).position;

                        tmpInfo.subTargetGUID[j] = skillResult.subSkillInfoList[i][j].targetID;

                        tmpInfo.value[j] = skillResult.subSkillInfoList[i][j].value;
                    }
                    skillInfo.Add(tmpInfo);
                }
            }

            #endregion
        }
    }

}
