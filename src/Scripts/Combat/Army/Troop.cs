/*
 * Groups a troop's per-unit animation control with plain data records for troops, their
 * combinations, extra assets, technologies and upgrades. TroopAnimController holds one Troop and
 * passes animation commands to each unit in that troop's unit list whose IsDied reports false. It
 * also remembers the last animation name requested so callers can query it. Die is the one method
 * that changes a unit's state: it starts the death animation, detaches the body and calls
 * SetDeath(true). TroopData and TechnologyData can be copied through Clone; the remaining classes
 * only hold fields and create empty lists in their constructors.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace CalriVex
{
    /// <summary>
    /// 部队动画控制器
    /// </summary>
    public class TroopAnimController
    {
        /// <summary>
        /// The troop whose unit list every command walks; only the constructor assigns it, so it is
        /// fixed for the controller's lifetime.
        /// </summary>
        private Troop   controlTroop;
        /// <summary>
        /// Last name handed to Play(AnimName) or SetPlayingAnim. It starts as AnimName.NULL, and
        /// Pause and the parameterless Play leave it unchanged.
        /// </summary>
        private AnimName playingAnim;

        public TroopAnimController(Troop controlTroop)
        {
            this.controlTroop = controlTroop;
            playingAnim = AnimName.NULL;
        }

        /// <summary>
        /// 播放某个部队的动画
        /// </summary>
        /// <param name="aName">动画名称</param>
        public void Play(AnimName aName)
        {
            // Recorded before the loop, so the name is stored even when the list is empty or every
            // unit is dead.
            playingAnim = aName;

            // Dead units stay in this list, so each entry is checked rather than assuming the list
            // holds only living soldiers.
            List<Unit> uList    = controlTroop.GetUnitList();
            int        count    = uList.Count;
            for (int i = 0; i < count; ++i)
            {
                if (!uList[i].IsDied())
                {
                    uList[i].PlayAnim(aName);
                }
            }
        }

        /// <summary>
        /// 部队停止播放动画
        /// </summary>
        public void Pause()
        {
            List<Unit>  uList   = controlTroop.GetUnitList();
            int         count   = uList.Count;

            // Only living units are paused, so a dead unit's current animation is left untouched.
            for (int i = 0; i < count; ++i)
            {
                if (false == uList[i].IsDied())
                {
                    uList[i].PauseAnim();
                }
            }
        }

        /// <summary>
        /// 部队接着上次的动画进度，继续播放
        /// </summary>
        public void Play()
        {
            List<Unit>  uList   = controlTroop.GetUnitList();
            int         count   = uList.Count;

            for (int i = 0; i < count; ++i)
            {
                if (false == uList[i].IsDied())
                {
                    // The parameterless PlayAnim lets each unit resume whatever it was last
                    // playing instead of starting a named clip.
                    uList[i].PlayAnim();
                }
            }
        }

        /// <summary>
        /// 士兵死亡
        /// </summary>
        /// <param name="unit">士兵</param>
        public void Die(Unit unit)
        {
            // This guard makes a repeat call for an already dead unit do nothing, so its death
            // animation is not restarted.
            if (!unit.IsDied())
            {
                // Only troops whose cMaxUnitCount exceeds 7 get a random body heading.
                // Random.Range with int arguments excludes the upper bound, so the yaw is a whole
                // number from 0 to 179 degrees, while the x and z angles read from the world
                // rotation are kept.
                if (controlTroop.armyData.cMaxUnitCount > 7)
                {
                    Vector3 euler = unit.unitObj.transform.eulerAngles;
                    euler.y = UnityEngine.Random.Range(0, 180);
                    unit.unitObj.transform.localEulerAngles = euler;
                }
                // Unparenting keeps the body at its world position, so it stays where it fell
                // instead of following its former parent.
                unit.unitObj.transform.parent = null;
                unit.PlayAnim(AnimName.Die);
                // Marked dead after the animation call; from here on the loops above skip this
                // unit.
                unit.SetDeath(true);
            }
        }

        /// <summary>
        /// 获取当前播放的动画
        /// </summary>
        /// <returns></returns>
        public AnimName GetPlayingAnim()
        {
            return this.playingAnim;
        }

        /// <summary>
        /// 设置要播放的动画
        /// </summary>
        /// <param name="aName"></param>
        public void SetPlayingAnim(AnimName aName)
        {
            this.playingAnim = aName;
        }
    }

    /// <summary>
    /// Holds static and runtime values for one troop. The *Init fields hold starting values beside
    /// the live ones (atkDelta, speed, Hp), and the constructor starts troopState at FREE.
    /// </summary>
    public class TroopData : ICloneable
    {
        public int id;                  //Id
        public string name;             //名字
        public string desc;             //描述
        public string icon;             //图标
        public string modeID;           //模型id

        public byte PJ;                 //品级

        public ushort XD;

        public ushort wLevel;
        
        public ushort wType;
        
        public byte extraType;          //附加类型
        
        //basic base
        public uint dwBaseMaxHp;
        public uint dwMaxHpUp;
        public uint dwBaseAtk;  
        public uint dwAtkUp;
        public uint dwBaseDef;
        public uint dwDefUp;
        public uint dwBaseCure;
        public uint dwCureUp;
        public ushort wMaxRange;            //最大攻击范围
        public ushort wMinRange;            //最小攻击范围

        public float atkDeltaInit;      //初始攻击间隔
        public float atkDelta;          //攻击间隔
        
        public float speedInit;         //初始移动速度
        public float speed;             //移动速度
        
        public float attMaxDist;        //最大攻击距离
        public float attMinDist;        //最小攻击距离
        
        public float HpInit;            //初始血量
        public float Hp;                //血量
        
        public float viewDist;          //搜索距离
        
        public float veerSpeed;         //转向速度
        
        public int xpSkill;             //英雄技
        public byte cCombType;          //0:正常 1:将 2:配 3:副 
        
        public List<int> skillList;     //技能列表
        
        public TroopState    troopState;//部队的状态，开门为初始状态
        public int unitCountInit;       //初始化士兵数量

        public TroopData()
        {
            // Every new instance gets an empty skill list, so skillList is non-null unless a
            // caller reassigns it.
            skillList           = new List<int>();
            this.troopState     = TroopState.FREE;
        }

        #region ICloneable memebers

        /// <summary>
        /// Copies the object member by member. Value fields are independent in the clone, but
        /// skillList is the same List instance, so adding or removing skills on either object shows
        /// on both.
        /// </summary>
        public object Clone()
        {
            return new TroopData()
            {
                //Id
                id          = this.id,
                name        = this.name,
                desc        = this.desc,
                icon        = this.icon,
                modeID      = this.modeID,

                PJ          = this.PJ,
                XD          = this.XD,
                wLevel      = this.wLevel,
                wType       = this.wType,
                extraType   = this.extraType,

                dwBaseMaxHp = this.dwBaseMaxHp,
                dwMaxHpUp   = this.dwMaxHpUp,
                dwBaseAtk   = this.dwBaseAtk,
                dwAtkUp     = this.dwAtkUp,
                dwBaseDef   = this.dwBaseDef,
                dwDefUp     = this.dwDefUp,
                dwBaseCure  = this.dwBaseCure,
                dwCureUp    = this.dwCureUp,
                wMaxRange   = this.wMaxRange,
                wMinRange   = this.wMinRange,

                atkDeltaInit = this.atkDeltaInit,
                atkDelta    = this.atkDelta,

                speedInit   = this.speedInit,
                speed       = this.speed,

                attMaxDist  = this.attMaxDist,
                attMinDist  = this.attMinDist,

                HpInit      = this.HpInit,
                Hp          = this.Hp,

                viewDist    = this.viewDist,

                veerSpeed   = this.veerSpeed,

                xpSkill     = this.xpSkill,
                cCombType   = this.cCombType,

                skillList   = this.skillList,
                troopState  = this.troopState,
                unitCountInit = this.unitCountInit,
            };
        }

        #endregion
    }

    /// <summary>
    /// A plain record of attack, defence and HP values alongside id, wXD, wLevel and wType. All
    /// fields stay at zero until they are assigned.
    /// </summary>
    public class TroopExtroData
    {
        public int      id;
        public ushort   wXD;
        public ushort   wLevel;
        public ushort   wType;

        public uint     dwAtk;
        public uint     dwDef;
        public uint     dwHp;

        public TroopExtroData()
        {

        }
    }

    /// <summary>
    /// 部队组合标志
    /// </summary>
    public class TroopCombData
    {

        /// <summary>
        /// One combination entry: the byte values in listOther paired with dwEffectID. The list
        /// starts empty, never null.
        /// </summary>
        public class CombItem
        {
            public List<byte> listOther;
            public int dwEffectID;

            public CombItem()
            {
                this.listOther = new List<byte>();
            }
        }

        public byte cType;

        /// <summary>
        /// Starts empty. Each CombItem added here shares the cType of its owning TroopCombData.
        /// </summary>
        public List<CombItem> listCombGroup;

        public TroopCombData()
        {
            this.listCombGroup = new List<CombItem>();
        }
    }

    /// <summary>
    /// Asset names and positions attached to a troop. The strings stay null and the vectors stay
    /// zero until they are assigned.
    /// </summary>
    public class TroopOtherData
    {
        public string strModelID;
        public string strEffect;
        public Vector3 effectPos;
        public string strLastingEffect;
        public Vector3 lastingEffectPos;
        public byte cShadowType;
        public string strDieAudio;
        public string strMoveAduio;
        public string strFightAudio;

        public TroopOtherData()
        {

        }
    }

    /// <summary>
    /// Clone copies the numeric fields, but the clone's listEffectType is the same List instance as
    /// the source's.
    /// </summary>
    public class TechnologyData : ICloneable
    {
        public uint dwBuffID;
        public uint dwNextBuffID; 
        public ushort wLevel;
        public uint dwExp;
        public uint dwCurExp;
        public List<BaseDef.TROOP_TYPE> listEffectType;
        public TechnologyData()
        {
            this.listEffectType = new List<BaseDef.TROOP_TYPE>();
        }
        #region ICloneable memebers

        public object Clone()
        {
            return new TechnologyData()
            {
                dwBuffID        = this.dwBuffID,
                dwNextBuffID    = this.dwNextBuffID,
                wLevel          = this.wLevel,
                dwExp           = this.dwExp,
                dwCurExp        = this.dwCurExp,
                listEffectType  = this.listEffectType, 
            };
        }

        #endregion
    }

    /// <summary>
    /// A pair of bounds. Nothing here checks that dwBegin is not greater than dwEnd.
    /// </summary>
    public class TechnologySeg
    {
        public uint dwBegin;
        public uint dwEnd;

        public TechnologySeg()
        {

        }
    }

    public class TechnologyExtro
    {
        public uint dwBuffIndex;
        /// <summary>
        /// Starts empty. As a Dictionary, it throws on a second Add with the same uint key.
        /// </summary>
        public Dictionary<uint, ushort> dicPreBuff;

        public TechnologyExtro()
        {
            this.dicPreBuff = new Dictionary<uint, ushort>();
        }
    }

    /// <summary>
    /// Holds the next id, the required level and the goods list; listNeedGoods starts empty.
    /// </summary>
    public class TroopUpgrade
    {
        public uint nNextID;
        public ushort nNeedLevel;
        public List<BaseDef.tagDropGoods> listNeedGoods;

        public TroopUpgrade()
        {
            this.listNeedGoods = new List<BaseDef.tagDropGoods>();
        }
    }
}
