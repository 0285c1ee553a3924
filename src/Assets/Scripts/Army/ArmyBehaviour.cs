/*
 * Runs the per-frame combat AI for one troop. RunAI moves it toward the nearest enemy, stops and
 * fires normal attacks once in range, and fires its XP skill when enough XP has built up. Each
 * attack is turned into a tagSkillResult of per-target values, and a SkillController then plays
 * it. The SkillController stays in listSkill until it stops playing. Incoming damage and healing
 * go through DecreaseHp and IncreaseHp, which update HP, the HP bar, the visible unit count and
 * XP. The class shares the Battlefield singleton with other troops and reads both sides' troop
 * lists from it.
 */
using UnityEngine;
using System.Collections.Generic;
using CalriVex;
using BYTE = System.Byte;
using DWORD = System.UInt32;

namespace CalriVex
{
	public class ArmyBehaviour 
	{

		/// <summary>
		/// The troop this behaviour drives; all positions, stats, units and UI calls are keyed off
		/// it.
		/// </summary>
		private Troop 							troop;				// 士兵
		/// <summary>
		/// Controllers for skills started by this troop; UpdateSkill ticks them and drops each one
		/// as soon as its isPlaying turns false.
		/// </summary>
		private List<SkillController>			listSkill;			// 正在释放的技能
		private List<LastingBuffData>          lastingBuffList;     //持续性buff
		private Troop							target;				// 攻击目标

		private Battlefield						battle;				// 战场

		/// <summary>
		/// Stays false until the troop has moved more than fMoveToDeathDist from posInit; until
		/// then Swerve does nothing, so units keep their spawn facing.
		/// </summary>
		private	bool							isMoveToDeath;		// 可视直接转身移动
		/// <summary>
		/// Compared squared against the squared distance from posInit, so 17 means a straight-line
		/// move of 17 world units.
		/// </summary>
		private float							fMoveToDeathDist;	// 移动100米以后直接向目标方向移动

		private Vector3							posInit;			// 部队的初始位置	
		private float							fSpeed;				// 部队速度
		/// <summary>
		/// Normal-attack cooldown; starts at fAtkSpeed so the first in-range frame can attack at
		/// once, and is reset to 0 after each skill that plays.
		/// </summary>
		private float							fTimer;				// 普通攻击计时器
		public bool                             isTrigger;
		private SkillData                       xpSkillData;        //小必杀
		/// <summary>
		/// XP gained from elapsed time, attacking and being hit; when it reaches xpSkillData.xp the
		/// XP skill is cast and that cost is subtracted.
		/// </summary>
		public int                              nXp;
		/// <summary>
		/// Accumulates scaled frame time; each full second it grants nArmyXPV3 XP and ticks the
		/// buff controller.
		/// </summary>
		private float                           fTime4Xp;            //1秒加几点xp
		/// <summary>
		/// Set by FixTarget and cleared by UpdateBehaviour once fFixTargetTimer passes
		/// fFixTargetLastTime.
		/// </summary>
		private bool                            bFixTarget;         //吸收
		private float                           fFixTargetTimer;
		private float                           fFixTargetLastTime; //吸收后持续时间


		/// <summary>
		/// Caches the move speed so UpdateMove can restore it after zeroing tagTFPty.fMoveSpeed in
		/// range, and loads the XP skill's data once by nXpSkillID.
		/// </summary>
		public ArmyBehaviour( Troop troop )
		{
			this.troop = troop;

			listSkill = new List<SkillController> ();
            lastingBuffList = new List<LastingBuffData>();
            isMoveToDeath = false;
			fMoveToDeathDist = 17f;

			battle = Battlefield.GetInstance ();

			fSpeed = troop.tagTFPty.fMoveSpeed;	
			fTimer = troop.tagTFPty.fAtkSpeed;

			xpSkillData = SkillReader.GetInstance().GetSkillData(troop.armyData.nXpSkillID);
			nXp = 0;
            bFixTarget = false;
            fFixTargetTimer = 0f;
            fFixTargetLastTime = 0f;
		}

		/// <summary>
		/// Skills keep being updated after the troop dies, so attacks already in flight still
		/// finish.
		/// </summary>
		public void RunAI()
		{
			if( troop.IsDied() == false )
			{
				UpdateBehaviour( );
				troop.GetFormation().UpdateFormation();		// 保持队形
			}
			
			UpdateSkill();
		}

		/// <summary>
		/// Called every frame through RunAI.
		/// </summary>
		public void UpdateSkill()
		{
			for( int i = 0; i < listSkill.Count; i ++ )
			{
				if( listSkill[i].isPlaying == false )
				{
					// Removing at i shifts the next controller into slot i, so i is decremented to
					// avoid skipping it.
					listSkill.RemoveAt( i );
					i --;
					continue;
				}

				listSkill[i].UpdateTime();
			}
		}

        /// <summary>
        /// Replaces the current target outright; UpdateMove only picks a new one when this target
        /// is null or dead.
        /// </summary>
        public void FixTarget(Troop fixTarget,float fTime)
        {
            bFixTarget = true;
            fFixTargetTimer = 0;
            target = fixTarget;
            fFixTargetLastTime = fTime;
            Debug.LogError(troop.embattleID + " --> " + target.embattleID);
        }
		/// <summary>
		/// Chooses a target, then either holds position in attack formation when in range or keeps
		/// advancing; UpdateBehaviour calls it before anything else each frame.
		/// </summary>
		private void UpdateMove()
		{
			// While the formation is changing shape only the units move; targeting and range
			// checks wait until it finishes.
			if( troop.GetFormation().transforming == true )	// 部队变阵中
			{
				UpdateCenter();
				return;
			}

			// 目标是否死亡
			if( target == null || target.IsDied() == true )
			{
				// 寻找新目标
				List<Troop> targets;
				// STT_ENEMY_NEAR returns at most one living enemy, the closest one.
				targets = FindTarget( BaseDef.TARGET_TYPE.STT_ENEMY_NEAR, 0, 0 );
				if( targets.Count > 0 )
					target = targets[0];
			    else    return;
				if( target == null || target.IsDied() == true )	return;	// 没有找到目标

			}
			// The range test below compares squared lengths to avoid a square root; with wMaxRange
			// 10 the troop stops once sqrMagnitude is 100 or less.
			Vector3 dir = target.position - troop.position;
            


            //最大攻击距离
            if (dir.sqrMagnitude <= troop.tagTFPty.wMaxRange * troop.tagTFPty.wMaxRange)
            {
                // Reaching range switches the formation to FMT_ATT once; UpdateMove returns early
                // while that change runs.
                if (troop.GetFormation().m_eType != FmtType.FMT_ATT)
                {
                    troop.GetFormation().Transform(FmtType.FMT_ATT);
                }

                // Zeroing the speed stops UpdateCenter from translating units; the state switch to
                // ATT is what allows normal attacks in UpdateBehaviour.
                troop.tagTFPty.fMoveSpeed = 0.0f;
					if (troop.armyData.eArmyState != TroopState.ATT){
						troop.PlayAnim (AnimName.Idle);
						troop.armyData.eArmyState = TroopState.ATT;
					}
				troop.PlayMoveAudio(false);
                return;
            }
            // 移动到目标
            troop.tagTFPty.fMoveSpeed = fSpeed;
				// Out of range, the cached speed is restored and the state drops back to FREE, so
				// normal attacks pause until range is reached again.
				troop.armyData.eArmyState = TroopState.FREE;
				troop.PlayMoveAudio(true);

            fTimer += Time.deltaTime;
            if (troop.tagTFPty.fMoveSpeed != 0 && !IsSkilling())
            {
					if (troop.GetPlayingAnim () != AnimName.Run)troop.PlayAnim (AnimName.Run);
					if (!IsSkilling())	
						UpdateCenter();

					if( isMoveToDeath == false )
					{
						// Once set, isMoveToDeath never goes back to false, so from then on Swerve
						// turns the troop toward each new target.
						if( (troop.position - posInit).sqrMagnitude > fMoveToDeathDist * fMoveToDeathDist )
						{
							isMoveToDeath = true;
						}
					}
					// After DecreaseHp destroys the effect, Unity's null check treats it as null,
					// so it is not re-enabled here.
					if (troop.effect != null )
					{
						if (!troop.effect.activeSelf)
						{
							troop.effect.SetActive (true);
						}
					}
			}
		}

		/// <summary>
		/// Advances the units and then recomputes the troop's own position from them; the collider
		/// is moved to match.
		/// </summary>
		private void UpdateCenter()
		{
			List<Unit> units = troop.GetUnitList ();
			Vector3 min = troop.position, max = troop.position;
			bool hasFirst = true;
			for( int i = 0; i < units.Count; i ++ )
			{
				Unit unit = units [i];
				if( unit.IsDied() )	continue;

				// Each living unit steps along its own forward by speed × frame time, then is
				// snapped onto the terrain, 0.05 above it.
				unit.unitObj.transform.Translate( unit.unitObj.transform.forward * Time.deltaTime * troop.tagTFPty.fMoveSpeed, Space.World );
					unit.unitObj.transform.position = CloverUtils.ClampToTerrain (unit.unitObj.transform.position)+Vector3.up*0.05f;
				if( hasFirst )
				{
					hasFirst = false;
					min = unit.unitObj.transform.position;
					max = min;
				}

				Vector3 pos = unit.unitObj.transform.position;
				if( pos.x < min.x ) 		min.x = pos.x;
				else if( pos.x > max.x ) 	max.x = pos.x;
					
				if( pos.z > min.z ) 		min.z = pos.z;
				else if( pos.z < max.z ) 	max.z = pos.z;
			}
			
			// 使部队中心同方块中心
			Vector3 v = max - min;
			// The troop position becomes the midpoint of the two corners tracked in the loop; with
			// no living units both stay at the old position, so it is unchanged.
			troop.position = min + v / 2.0f;

			// 碰撞区跟着动
			if( troop.collider )
			{
				troop.collider.transform.position = troop.position;
			}
		}

		/// <summary>
		/// isQuick sets each unit's rotation at once; otherwise each unit's own Swerve handles the
		/// turn.
		/// </summary>
		private void Swerve( bool isQuick = false )
		{
			if( target != null && isMoveToDeath )
			{
				Vector3 direction 		= target.position - troop.position;
				// The height difference is dropped so units only turn about the vertical axis.
				direction.y = 0.0f;
				direction.Normalize();

				Quaternion rotation 	= Quaternion.identity;
				// When the target sits directly above or below, the flattened direction is zero,
				// and the facing is left unchanged.
				if (direction != Vector3.zero)
				{
					troop.forward = direction;

					rotation 				= Quaternion.LookRotation(direction);

					List<Unit> units 		= troop.GetUnitList();
					for( int i = 0; i < units.Count; i ++ )
					{
						if( units[i].IsDied() == false )
						{
							if( isQuick == false )
								units[i].Swerve( rotation );
							else
								units[i].unitObj.transform.rotation = rotation;
						}
					}
				}
			}
		}

		/// <summary>
		/// Runs each frame in this order: movement, turning, the fixed-target timer, time-based XP,
		/// then either the XP skill or a normal attack.
		/// </summary>
		private void UpdateBehaviour()
		{
			// AI部分
			UpdateMove();

			Swerve(false);			// 战斗状态下转身

			// 自动释放技能部分
			float deltaTime = Time.deltaTime;
			// Frame times of 2 seconds or more count as 1 second, so a long stall cannot add a
			// burst of XP or timers.
			if( deltaTime >= 2.0f )
				deltaTime = 1.0f;

			// Any pause type other than BPT_UNKOWN freezes the timers below by using a zero delta.
			if( battle.ePauseType != BattlePauseType.BPT_UNKOWN )
				deltaTime = 0.0f;

            if (bFixTarget)
            {
                fFixTargetTimer += deltaTime;
                if (fFixTargetTimer > fFixTargetLastTime)
                {
                    bFixTarget = false;
                    fFixTargetTimer = 0;
                    Debug.LogError(troop.embattleID + " effct is over");
                }
            }

			// fTime4Xp is reset to 0 rather than reduced by 1, so the leftover part of each second
			// is dropped.
			fTime4Xp += deltaTime;
			if (fTime4Xp >= 1.0f)
			{
				fTime4Xp = 0;
				nXp += GlobalConfig.GetInstance().nArmyXPV3;
				battle.battleUI.SetTroopXp(troop.embattleID, (nXp+ 0.0f) /xpSkillData.xp);
				troop.GetBuffController().UpdateTime( false );
                troop.GetBuffController().UpdateLastingBuff();
            }


			if (xpSkillData.xp == 0) {
				DebugUtil.GetInstance().Log ("xpSkillData.xp = 0");
			}
			// The XP skill takes priority: this branch always returns, so no normal attack happens
			// in the same frame.
			if (nXp >= xpSkillData.xp)
			{
				// 播放XP技能
				tagSkillResult    stSkillResult = new tagSkillResult();

				stSkillResult.atkID = troop.embattleID;
				stSkillResult.skillID = troop.armyData.nXpSkillID;
				stSkillResult.type = xpSkillData.type;

				for( int i = 0; i < xpSkillData.subSkillList.Count; i ++ )
				{
					SkillData.subSkillData stSubData = xpSkillData.subSkillList[i];

					List<Troop> targets = FindTarget( stSubData.target, stSubData.targetExtro, stSubData.targetExtro1 );
					// If any sub-skill finds no targets the whole cast is abandoned for this frame
					// and nXp stays full, so it is retried next frame.
					if( targets == null || targets.Count == 0 )	return;

					// 得到伤害结果
					List<tagSkillTarget> result = new List<tagSkillTarget>() ;

					for( int nTarget = 0; nTarget < targets.Count; nTarget++ )
					{
						tagSkillTarget stTarget ;
						stTarget.targetID = targets[nTarget].embattleID;
						stTarget.value = 0;

						// The value depends on the effect: rolled damage for ET_HURT, healing for
						// ET_RECOVER, a fixed fValue2 for ET_BUFF, and unrolled damage for
						// ET_HURT_ROUND.
						if (BaseDef.SKILL_EFFECT_TYPE.ET_HURT == stSubData.effectType)
						{
							// 计算伤害
							stTarget.value  = CalcSkillDamage(stSubData, battle.GetTroopByID(stTarget.targetID));
						}
						else if (BaseDef.SKILL_EFFECT_TYPE.ET_RECOVER == stSubData.effectType )
						{
							// 计算恢复
							stTarget.value  = CalcSkillRecover(stSubData, battle.GetTroopByID(stTarget.targetID));
						}
						else if (BaseDef.SKILL_EFFECT_TYPE.ET_BUFF == stSubData.effectType )
						{
							// buff的value取固定值： fValue2
							stTarget.value  = (int)stSubData.fValue2;
						}
						else if (BaseDef.SKILL_EFFECT_TYPE.ET_HURT_ROUND == stSubData.effectType)
						{
							stTarget.value = CalcSkillDamage4Buff(stSubData, battle.GetTroopByID(stTarget.targetID));
						}


						result.Add( stTarget );
					}

					stSkillResult.subSkillInfoList.Add( result );
				}

				SkillController skillController = new SkillController( troop );
				if( skillController.Play( stSkillResult ))
				{
					listSkill.Add( skillController );

					fTimer = 0.0f;
					// Only the skill's cost is subtracted, so surplus XP carries over; the clamp
					// keeps it from going below zero.
					nXp -= xpSkillData.xp;
					if( nXp < 0 )	nXp = 0;
					battle.battleUI.SetTroopXp(troop.embattleID, (nXp + 0.0f) /xpSkillData.xp);
					return;
				}
				skillController = null;
				return;
			}

			// 查看是否可以释放普通攻击
			if( troop.armyData.eArmyState == TroopState.ATT )
			{
				fTimer += deltaTime;
				// Cooldown example: with fAtkSpeed 1.5 the attack fires on the first frame where
				// the accumulated time exceeds 1.5.
				if( fTimer > troop.tagTFPty.fAtkSpeed )
				{
					SkillData stSkillData = SkillReader.GetInstance().GetSkillData(troop.armyData.nSkillID);
					tagSkillResult    stSkillResult = new tagSkillResult();

					stSkillResult.atkID = troop.embattleID;
					stSkillResult.skillID = troop.armyData.nSkillID;
					stSkillResult.type = stSkillData.type;

					for( int i = 0; i < stSkillData.subSkillList.Count; i ++ )
					{
						SkillData.subSkillData stSubData = stSkillData.subSkillList[i];

						List<Troop> targets = FindTarget( stSubData.target, stSubData.targetExtro, stSubData.targetExtro1 );
						// As with the XP skill, one empty sub-skill target list cancels the entire
						// attack for this frame.
						if( targets == null || targets.Count == 0 )	return;

						// 得到伤害结果
						List<tagSkillTarget> result = new List<tagSkillTarget>() ;
						for( int nTarget = 0; nTarget < targets.Count; nTarget++ )
						{
							tagSkillTarget stTarget ;
							stTarget.targetID = targets[nTarget].embattleID;
							stTarget.value = 0;

							if (BaseDef.SKILL_EFFECT_TYPE.ET_HURT == stSubData.effectType)
							{
								stTarget.targetID = target.embattleID;
								// 计算伤害
								stTarget.value  = CalcSkillDamage(stSubData, target);
							}
							else if (BaseDef.SKILL_EFFECT_TYPE.ET_RECOVER == stSubData.effectType )
							{
								// 治疗
								stTarget.value  = CalcSkillRecover(stSubData, battle.GetTroopByID( stTarget.targetID ));
							}
							else if (BaseDef.SKILL_EFFECT_TYPE.ET_BUFF == stSubData.effectType )
							{
								// buff的value取固定值： fValue2
								stTarget.value  = (int)stSubData.fValue2;
							}
							else if (BaseDef.SKILL_EFFECT_TYPE.ET_HURT_ROUND== stSubData.effectType )
							{
								stTarget.value = CalcSkillDamage4Buff(stSubData,battle.GetTroopByID(stTarget.targetID));
							}
							// 嘲讽
							else if (BaseDef.SKILL_EFFECT_TYPE.ET_TAUNT == stSubData.effectType)
							{
								stTarget.value = (int)stSubData.fValue1;
							}
							result.Add( stTarget );
						}

						stSkillResult.subSkillInfoList.Add( result );
					}

					SkillController skillController = new SkillController( troop );
					if( skillController.Play( stSkillResult ))
					{
						listSkill.Add( skillController );

						fTimer = 0.0f;
						// A successful attack gives this troop nArmyXPV1 XP and passes nArmyXPV1 ×
						// dwXPV2 to the battle's XP for this troop's side.
						nXp += GlobalConfig.GetInstance().nArmyXPV1;
						battle.battleUI.SetTroopXp(troop.embattleID, (nXp+0.0f)/xpSkillData.xp);
                        battle.ChangeXP(GlobalConfig.GetInstance().nArmyXPV1 * GlobalConfig.GetInstance().dwXPV2, troop.friend);

					}
					else
						skillController = null;
				}
			}
		}

		// 寻找目标
		private List<Troop> FindTarget(BaseDef.TARGET_TYPE type, int targetExtro = 0, int targetExtro1 = 0 )		// 0 己方 1 敌方
		{
			// Builds a fresh result list. The side's lists are copied so that sorting here never
			// reorders the battlefield's own lists. targetExtro and targetExtro1 mean different
			// things for each target type.
			List<Troop> result;
			result = new List<Troop>();
			List<Troop> enemys  		= null;
			List<Troop> friends 		= null;
			if( troop.friend )
			{
				enemys = new List<Troop>( battle.enemyTroops );
				friends = new List<Troop>( battle.friendTroops );
			}
			else
			{
				enemys = new List<Troop>( battle.friendTroops );
				friends = new List<Troop>( battle.enemyTroops );
			}
			BaseDef.TARGET_TYPE stType = type;

			switch( stType )
			{
			// Takes up to targetExtro living allies, then adds the troop itself if there is still
			// room; a targetExtro of 0 returns an empty list.
			case BaseDef.TARGET_TYPE.STT_SELF_ANYONE:	// 8100304 自身和自身所有随机目标，targetExtro: 选择数量
				{
					for( int i = 0; i < friends.Count; i ++ )
					{
						if( friends[i].IsDied() == false && friends[i].embattleID != troop.embattleID && result.Count < targetExtro )
						{
							result.Add( friends[i] );
						}
					}
					if( troop.IsDied() == false && result.Count < targetExtro )	result.Add( troop );
					return result;
				}
			// First takes up to targetExtro1 living allies of type targetExtro. Any remaining
			// slots are filled from the distance-sorted list with allies of other types, and then
			// with the troop itself if its type differs.
			case BaseDef.TARGET_TYPE.STT_SELF_TYPE:	// 8100304 自身和列表外对应类型士兵中选max(targetExtro+1, targetExtro1)个
				{
					for( int i = 0; i < friends.Count; i ++ )
					{
						if( friends[i].tagTPty.wType == targetExtro && friends[i].IsDied() == false && result.Count < targetExtro1 )
						{
							result.Add( friends[i] );
						}
					}

					if( result.Count < targetExtro1 )
					{
						friends.Sort( CompareByDist );			// 列表外按距离排序

						for( int i = 1; i < friends.Count; i ++ )
						{
							if( result.Count >= targetExtro1 )	break;

							if( friends[i].IsDied() == false && friends[i].tagTPty.wType != targetExtro)
							{
								result.Add( friends[i] );
							}
						}

						if( result.Count < targetExtro1 )
						{
							if( troop.IsDied() == false && troop.tagTPty.wType != targetExtro )	result.Add( troop );
						}
					}
					return result;
				}
			case BaseDef.TARGET_TYPE.STT_SELF_WEAK:		// 8100304 自身和顺序中目标，返回自身队伍中HP百分比最低的士兵
				{
					// CompareByHp puts the lowest HP ratio first and dead troops last, so index 0
					// is the weakest living ally if any ally is alive.
					friends.Sort( CompareByHp );

					if( friends[0].IsDied() == false )
						result.Add( friends[0] );
	
					return result;
				}
			case BaseDef.TARGET_TYPE.STT_SELF_ALL:	// 8100304 自身和对应类型
				{
					for( int i = 0; i < friends.Count; i ++ )
					{
						if( friends[i].IsDied() == false )
						{
							result.Add( friends[i] );
						}
					}
					return result;
				}
			case BaseDef.TARGET_TYPE.STT_SELF_NEAR:	// 8100304 自身和离己方最近的单位
				{

					// This troop is at distance zero, so while it is in the list it sorts first;
					// index 1 is then the nearest other ally, with index 0 used only as a
					// fallback.
					friends.Sort( CompareByDist );

					if( friends.Count > 1 )
					{
						if( friends[1].IsDied() == false )
							result.Add( friends[1] );
						else if( friends[0].IsDied() == false )
							result.Add( friends[0] );
					}
					else if( friends.Count > 0 && friends[0].IsDied() == false )
						result.Add( friends[0] );

					return result;
				}
			// Takes the first targetExtro living enemies in list order.
			case BaseDef.TARGET_TYPE.STT_ENEMY_ANYONE:	// 8100305 有顺序的目标类型，targetExtro选择数量
				{
					for( int i = 0; i < enemys.Count; i ++ )
					{
						if( enemys[i].IsDied() == false && result.Count < targetExtro )
						{
							result.Add( enemys[i] );
						}
					}
					return result;
				}
			case BaseDef.TARGET_TYPE.STT_ENEMY_TYPE:	// 8100305 有顺序的目标类型，targetExtro1个选择类型
				{
					for( int i = 0; i < enemys.Count; i ++ )
					{
						if( enemys[i].tagTPty.wType == targetExtro && enemys[i].IsDied() == false && result.Count < targetExtro1 )
						{
							result.Add( enemys[i] );
						}
					}

					if( result.Count < targetExtro1 )
					{
						// Enemies of other types are added in order of distance until targetExtro1
						// targets are reached.
						enemys.Sort( CompareByDist );			// 列表外按距离排序

						for( int i = 0; i < enemys.Count; i ++ )
						{
							if( result.Count >= targetExtro1 )	break;

							if( enemys[i].tagTPty.wType != targetExtro && enemys[i].IsDied() == false )
							{
								result.Add( enemys[i] );
							}
						}
					}
					return result;
				}
			case BaseDef.TARGET_TYPE.STT_ENEMY_WEAK:	// 8100305 有顺序的目标类型，返回敌方队伍中HP百分比最低的士兵
				{
					enemys.Sort( CompareByHp );			// 敌方排序

					if( enemys[0].IsDied() == false )
						result.Add( enemys[0] );
						
					return result;
				}
			case BaseDef.TARGET_TYPE.STT_ENEMY_ALL:	// 8100307 攻击该战斗中剩余的所有士兵
				{
					for( int i = 0; i < enemys.Count; i ++ )
					{
						if( enemys[i].IsDied() == false )
							result.Add( enemys[i] );
					}
					return result;
				}
			case BaseDef.TARGET_TYPE.STT_ENEMY_NEAR:	// 8100307 寻找学院的近战单位，没有则找已方距离最近的单位
				{
					// Dead enemies sort last, so index 0 is the closest living enemy whenever one
					// exists.
					enemys.Sort( CompareByDist );

					if( enemys[0].IsDied() == false )
						result.Add( enemys[0] );

					return result;
				}
			case BaseDef.TARGET_TYPE.STT_SELF:	// 选择自身
				{
					if( troop.IsDied() == false )	result.Add( troop );
					return result;
				}
			}

			return result;
		}

		private int CompareByDist(Troop var0, Troop var1)
		{
			// A dead troop is given a distance of 999999 so it sorts after living ones; the
			// squared-distance difference is truncated to an int for the result.
			float dis0	= var0.IsDied() == true ? 999999f : ( troop.position - var0.position ).sqrMagnitude;
			float dis1	= var1.IsDied() == true ? 999999f : ( troop.position - var1.position ).sqrMagnitude;
			return (int)(dis0 - dis1);
		}

		private int CompareByHp(Troop var0, Troop var1)
		{
			// A dead troop is given a ratio of 999999, far above the 0 to 1 range of living
			// troops, so it sorts last.
			float hp0 = var0.IsDied() == true ? 999999f : ( (float)var0.tagTPty.dwHp + 0.0f ) / (float)var0.tagTFPty.dwMaxHp;
			float hp1 = var1.IsDied() == true ? 999999f : ( (float)var1.tagTPty.dwHp + 0.0f ) / (float)var1.tagTFPty.dwMaxHp;

			int result = 0;
			if( hp0 < hp1 )	result = -1;
			else if( hp0 > hp1 ) result = 1;
			return result;
		}

		/// <summary>
		/// Linear search by embattleID; returns true on the first match.
		/// </summary>
		private bool HasTroopINList( BYTE embattleID, List<Troop> list )
		{
			for( int i = 0; i < list.Count; i ++ )
			{
				if( list[i].embattleID == embattleID )	return true;
			}
			return false;
		}

		// 受到多少 伤害，tagSkillResult.tagSkillTarget.value 有符号，负数为GM处理类型
		public void DecreaseHp( int offset, ushort atkType, bool scale = false )
		{
			// Shows the hit text with the signed offset and then applies its absolute value. A
			// critical hit arrives negated from CalcSkillDamage, so the sign affects only the
			// displayed text.
			if( troop.IsDied() == true )	return;

			if( scale == true )
				battle.battleUI.ShowAtkText( troop.embattleID, offset, 2, true );
			else
				battle.battleUI.ShowAtkText( troop.embattleID, offset,(byte)CloverUtils.GetAtkType(atkType,troop.tagTPty.wType), true);
		
			offset = Mathf.Abs( offset );
			int newHp 	= (int)troop.tagTPty.dwHp - offset;
			// Lethal damage normally sets the state to DEATH, shows the death icon, plays the
			// death sound and removes all buffs.
			if( newHp <= 0 )	// 死亡
			{
					//首领战中
					if (troop.friend==false && Battlefield.GetInstance().pktype==Battlefield.PK_TYPE.PK_BOSS && Singleton<QuestManager>.GetInstance().stBoss.isCanBeKill==false)
					{
						// An enemy in a PK_BOSS fight stays at 1 HP while the quest boss cannot be
						// killed.
						newHp = 1;
					}
					else
					{

						newHp = 0;
						troop.armyData.eArmyState = TroopState.DEATH;
						battle.battleUI.Die2(troop.embattleID,troop.armyData.strICon);
						AudioContorller.GetInstance().Play(troop.troopOtherData.strDieAudio);
						troop.GetBuffController().DelAllBuff();
					}
				// Called whenever damage would reach zero HP, including the boss case kept at 1
				// HP.
				battle.UpdateCNMDDelyTime();
			}

			troop.tagTPty.dwHp = (DWORD)newHp;
			float hpPercent = ( (float)troop.tagTPty.dwHp + 0.0f ) / (float)troop.tagTFPty.dwMaxHp;
			battle.battleUI.SetHpPercent( troop.embattleID, hpPercent );

			// 根据剩余的血，判断该不该减去对应列的人
			List<Unit> units = troop.GetLiveUnitList();

			hpPercent *= troop.armyData.cMaxUnitCount;
			// The unit count is rounded up: at 45% HP and 10 maximum units, 4.5 becomes 5. If more
			// than 5 units are alive, UnitDie is called on the first 10 − 5 = 5 entries of the
			// full unit list.
			int tempNum = (hpPercent > (int)hpPercent) ? (int)hpPercent + 1 : (int)hpPercent;
			if( tempNum < units.Count )
			{
				for( int i = 0; i < troop.armyData.cMaxUnitCount - tempNum; i ++ )
					troop.UnitDie( troop.GetUnitList()[i] );
			}

			// Any hit removes the troop's effect object for good.
			if( troop.effect != null )
				GameObject.Destroy( troop.effect );
			
			// Being hit also builds XP: nArmyXPV2 for this troop, and nArmyXPV2 × dwXPV2 to the
			// battle's XP for its side.
			nXp += GlobalConfig.GetInstance ().nArmyXPV2;
			battle.battleUI.SetTroopXp(troop.embattleID, (nXp+0.0f)/xpSkillData.xp);
			battle.ChangeXP(GlobalConfig.GetInstance().nArmyXPV2 * GlobalConfig.GetInstance().dwXPV2, troop.friend);

		}

		// 补血量，tagSkillResult.tagSkillTarget.value 为负，量为治疗量
		public void IncreaseHp( int offset, bool scale = false )
		{
			// Healing is applied as an absolute amount, capped at max HP, and shown as text with
			// style 2 when scale is set or 99 otherwise. Dead troops are not healed.
			if( troop.IsDied() == true )	return;

			offset			= System.Math.Abs( offset );
			troop.tagTPty.dwHp	+= (uint) offset;

			if( troop.tagTPty.dwHp > troop.tagTFPty.dwMaxHp )	
			{
				Debug.LogError( troop.embattleID + " Hp超过最大值" );
				troop.tagTPty.dwHp	= troop.tagTFPty.dwMaxHp;
			}

			battle.battleUI.ShowAtkText( troop.embattleID, offset, scale == true ? (byte) 2 : (byte) 99, false);	// 显示掉血数字

			float hpPercent = ( (float)troop.tagTPty.dwHp + 0.0f ) / (float)troop.tagTFPty.dwMaxHp;
			if( hpPercent > 1.0f )	hpPercent = 1.0f;

			Battlefield.GetInstance().battleUI.SetHpPercent( troop.embattleID, hpPercent );

			}

		// 计算技能伤害
		private int CalcSkillDamage4Buff(SkillData.subSkillData subSD, Troop target)
		{
			// Damage-over-time variant: there is no hit or crit roll, fValue2 scales attack and
			// fValue3 adds a flat amount, and the result is never below 1.
			if (target == null)
				return 0;

			// 兵种针对度
			float harmPercent = 0.0f;
			// The type bonus comes from the attacker's stats for the target's type; the defence
			// term comes from the target's stats for the attacker's type. Both are added to the
			// multiplier.
			switch( (BaseDef.TROOP_TYPE) (target.tagTPty.wType) )
			{
			case BaseDef.TROOP_TYPE.TYPE_INFANTRY:		harmPercent = troop.tagTFPty.fHarm4Infantry;	break;
			case BaseDef.TROOP_TYPE.TYPE_MACHINERY:		harmPercent = troop.tagTFPty.fHarm4Machine;	break;
			case BaseDef.TROOP_TYPE.TYPE_TANK:			harmPercent = troop.tagTFPty.fHarm4Tank;	break;
			}

			// 兵种防御度
			float defPercent = 0f;
			switch( (BaseDef.TROOP_TYPE) (troop.tagTPty.wType) )
			{
			case BaseDef.TROOP_TYPE.TYPE_INFANTRY:		defPercent = target.tagTFPty.fHarm4InfantryD;	break;
			case BaseDef.TROOP_TYPE.TYPE_MACHINERY:		defPercent = target.tagTFPty.fHarm4MachineD;	break;
			case BaseDef.TROOP_TYPE.TYPE_TANK:			defPercent = target.tagTFPty.fHarm4TankD;		break;
			}

			float  nFinalHarm = Mathf.Max(troop.tagTFPty.dwAtk*(1+harmPercent+defPercent)*subSD.fValue2 + subSD.fValue3 - target.tagTFPty.dwDef * GlobalConfig.GetInstance().fAtkExtroV1, 1) +troop.tagTFPty.dwAtk*GlobalConfig.GetInstance().fAtkExtroV2;
				nFinalHarm = nFinalHarm + troop.tagTFPty.dwDamageRlt - target.tagTFPty.dwDamageSub;
			nFinalHarm = Mathf.Max(nFinalHarm, 1);

			return (int)nFinalHarm;
		}

		// 计算技能伤害
		private int CalcSkillDamage(SkillData.subSkillData subSD, Troop target)
		{
			// A null target gives 0, and so does a missed hit roll.
			if (target == null)
				return 0;

			//命中判断
			float hitRatial = Mathf.Max(Mathf.Min(troop.tagTFPty.fHitRatio- target.tagTFPty.fDodgeRatio, 1.0f), 0.1f);
			if (Random.Range(0f, 1f) > hitRatial) return 0;

			// 兵种针对度
			float harmPercent = 0f;
			switch( (BaseDef.TROOP_TYPE) (target.tagTPty.wType) )
			{
				case BaseDef.TROOP_TYPE.TYPE_INFANTRY:		harmPercent = troop.tagTFPty.fHarm4Infantry;	break;
				case BaseDef.TROOP_TYPE.TYPE_MACHINERY:		harmPercent = troop.tagTFPty.fHarm4Machine;	break;
				case BaseDef.TROOP_TYPE.TYPE_TANK:			harmPercent = troop.tagTFPty.fHarm4Tank;	break;
			}

			// 兵种防御度
			float defPercent = 0f;
			switch( (BaseDef.TROOP_TYPE) (troop.tagTPty.wType) )
			{
				case BaseDef.TROOP_TYPE.TYPE_INFANTRY:		defPercent = target.tagTFPty.fHarm4InfantryD;	break;
				case BaseDef.TROOP_TYPE.TYPE_MACHINERY:		defPercent = target.tagTFPty.fHarm4MachineD;	break;
				case BaseDef.TROOP_TYPE.TYPE_TANK:			defPercent = target.tagTFPty.fHarm4TankD;		break;
			}

			// Crit chance is fPowerRatio capped at 1; a crit multiplies the damage by 1.5.
			float powerPercent = Mathf.Min(troop.tagTFPty.fPowerRatio,1.0f);
			bool bIsCrit = false;
			if (Random.Range(0f, 1f) <= powerPercent)
			{
				powerPercent = 1.5f;
				bIsCrit = true;
			}
			else
			{
				powerPercent = 1f;
				bIsCrit = false;
			}	

			// Example with atk 100, bonuses 0.2 and 0.1, fValue1 1, fValue2 10, target def 50,
			// fAtkExtroV1 0.5 and fAtkExtroV2 0: 100×1.3+10−25 = 115. Without a crit, 115 +
			// dwDamageRlt − dwDamageSub, never below 1.
			float  nFinalHarm = Mathf.Max(troop.tagTFPty.dwAtk*(1f+harmPercent+defPercent)*subSD.fValue1 + subSD.fValue2 - target.tagTFPty.dwDef * GlobalConfig.GetInstance().fAtkExtroV1, 1f) + troop.tagTFPty.dwAtk*GlobalConfig.GetInstance().fAtkExtroV2;
			nFinalHarm= nFinalHarm * powerPercent + (float) troop.tagTFPty.dwDamageRlt - (float)target.tagTFPty.dwDamageSub;
			nFinalHarm = Mathf.Max(nFinalHarm, 1f);

			// A critical hit is returned as a negative number; DecreaseHp takes the absolute
			// value.
			return (int)(bIsCrit == true ? -nFinalHarm : nFinalHarm);
		}

		// 计算恢复量
		private int CalcSkillRecover(SkillData.subSkillData subSD, Troop target)
		{
			if (target == null)
				return 0;

			// Healing is (atk × fCureExtroV1 + cure × fCureExtroV2) × fValue1 + fValue2, truncated
			// toward zero, with no hit roll and no cap.
			float val = ( (float)troop.tagTFPty.dwAtk * GlobalConfig.GetInstance().fCureExtroV1 + (float)troop.tagTFPty.dwCure * GlobalConfig.GetInstance().fCureExtroV2 ) * subSD.fValue1 + subSD.fValue2;
			return (int) val;
		}

		/// <summary>
		/// Sets the origin that UpdateMove measures the isMoveToDeath distance from.
		/// </summary>
		public void SetInitPosition( Vector3 pos )		{ posInit = pos; }

		/// <summary>
		/// True while any controller in listSkill is still playing; UpdateMove does not advance
		/// units during that time.
		/// </summary>
		private bool IsSkilling()
		{
			for( int i = 0; i < listSkill.Count; i ++ )
			{
				if( listSkill[i].isPlaying == true )
					return true;
			}

			return false;
		}


		public float GetXpPercent()
		{
			// The XP ratio toward the skill's cost, multiplied by 1.08.
			return (nXp + 0.0f) / xpSkillData.xp * 1.08f;
		}
	}
}
