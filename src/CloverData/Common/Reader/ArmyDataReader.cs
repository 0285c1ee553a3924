/*
 * Turns whitespace-separated text assets into army unit data and formation data held in
 * dictionaries, then uses that data to set troop base attributes and to add or remove formation
 * buffs on fighting troops. Load fills the unit tables. LoadArmyFormData builds each formation
 * from the base table, then attaches upgrade and reset rows from two further tables, dropping rows
 * whose formation ID is not in the base table. Formation buff changes go through
 * CalcArmyforyupBuffs, where mount false removes a level's buffs and mount true applies them, so
 * callers remove the old level's buffs before applying the new one. A separate per-Guid map keeps
 * temporary HP values.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System;
using BaseDef;
using System.Globalization;

namespace CalriVex
{
    /// <summary>
    /// One formation: the minimum fighting-troop counts it needs, plus its upgrade and reset rows
    /// in the order they were read from the tables.
    /// </summary>
    public class ArmyFormData
    {
        public ArmyFormData()
        {
            listArmyFormUp = new List<ArmyFormUp>();
            listArmyFormReset = new List<ArmyFormReset>();
        }

        /// <summary>
        /// Level is 1-based and maps to list position, not to the row's wLevel field. With 3 rows,
        /// wLevel 3 reads index 2, while wLevel 0 or 4 returns null.
        /// </summary>
        public ArmyFormUp GetArmyFormUp(ushort wLevel)
        {
            if (wLevel <= listArmyFormUp.Count && wLevel >= 1)
            {
                return listArmyFormUp[wLevel-1];
            }

            return null;
        }

        /// <summary>
        /// Same 1-based position lookup as GetArmyFormUp, over the reset rows.
        /// </summary>
        public ArmyFormReset GetArmyFormReset(ushort wLevel)
        {
            if (wLevel <= listArmyFormReset.Count && wLevel >= 1)
            {
                return listArmyFormReset[wLevel - 1];
            }

            return null;
        }

        /// <summary>
        /// Sums wStarNum over the first level rows, i.e. levels 1 through level. With star numbers
        /// 2, 3 and 5, level 2 gives 2 + 3 = 5, and level 0 gives 0.
        /// </summary>
        public ushort GetCostStar(ushort level)
        {
            ushort costStar = 0;
            for (int i = 0; i < level; ++i)
            {
                 costStar += listArmyFormUp[i].wStarNum;
            }

            return costStar;
        }

        public ushort wID;
        public string strName;
        public string strDesc;
        /// <summary>
        /// The four counts are minimums compared against the current fighting troops in
        /// UpdateArmyformState and HasAnyFormActive. The three typed counts match troop wType 1, 2
        /// and 3.
        /// </summary>
        public byte cTotalNum;
        public byte cInfantryNum;
        public byte cMachineryNum;
        public byte cTankNum; 
        public List<ArmyFormUp> listArmyFormUp;
        public List<ArmyFormReset> listArmyFormReset;
    }

    /// <summary>
    /// One upgrade level: its star count, extra goods as (uint ID, ushort amount) pairs, and buff
    /// IDs applied to fighting troops while this level is active.
    /// </summary>
    public class ArmyFormUp
    {
        public ArmyFormUp()
        {
            listExtroGoods = new List<KeyValuePair<UInt32, ushort>>();
            listBuff = new List<UInt32>();
        }
        public ushort wLevel;
        public ushort wStarNum;
        public List<KeyValuePair<UInt32, ushort>> listExtroGoods;
        public List<UInt32> listBuff;
    }

    /// <summary>
    /// One reset level, holding only its extra goods pairs in the same (uint, ushort) layout as
    /// ArmyFormUp.
    /// </summary>
    public class ArmyFormReset
    {
        public ArmyFormReset()
        {
            listExtroGoods = new List<KeyValuePair<UInt32,ushort>>();
        }
        public ushort wLevel;
        public List<KeyValuePair<UInt32, ushort>> listExtroGoods;
    }

    public class ArmyDataReader : Singleton<ArmyDataReader>
    {
        /// <summary>
        /// Load compares each army ID against this value: ID 9999 goes into both dictionaries,
        /// while ID 10000 goes only into dicArmyData.
        /// </summary>
        private const int First_EnemyID = 10000; //敵方部隊的起始容器屬性ID

        private Dictionary<ushort, ArmyData> dicArmyData;   //基礎部隊數據
        private Dictionary<ushort, ArmyData> dicSelfArmy;   //基礎自方部隊數據，出招戰鬥用

        //部隊各層的光環加成
        public List<BuffData> buffList4Gate;    //作用到除Boss的所有其他部隊
        public List<BuffData> buffList4Boss;    //作用到Boss部隊

        //部隊之陣數據
        public Dictionary<ushort, ArmyFormData> dicArmyForm;

        const bool bTestModel = true;
        /// <summary>
        /// Temporary HP per troop Guid. While an entry exists, GetTempHp returns it instead of the
        /// troop's max HP.
        /// </summary>
        private Dictionary<Guid, UInt32> dicTempHp;

#region 基礎类接口
        public ArmyDataReader()
        {
            dicArmyData = new Dictionary<ushort, ArmyData>();
            dicSelfArmy = new Dictionary<ushort, ArmyData>();

            buffList4Gate = new List<BuffData>();
            buffList4Boss = new List<BuffData>();

            dicArmyForm = new Dictionary<ushort, ArmyFormData>();

            dicTempHp = new Dictionary<Guid, uint>();
        }

        /// <summary>
        /// Runs only while dicArmyData is empty, so repeated calls parse the table once. Columns 0
        /// to 37 are fixed. Column 38 holds a skill count n, and the skill IDs follow in columns 39
        /// to 38+n. A count of 3 reads columns 39, 40 and 41.
        /// </summary>
        public void Load()
        {
            if (dicArmyData.Count > 0)
            {
                return;
            }
            
            //unit
            TextAsset asset = ResourcesManager.GetInstance().Load("Data/Armylist") as TextAsset;
            string[] lines = asset.text.Split('\n');
            
            for (int index = 0; index < lines.Length; ++index)
            {
                if (!string.IsNullOrEmpty(lines[index]))
                {
                    string[] fields = Regex.Split(lines[index], "\\s+");
                    ArmyData data = new ArmyData();

                    data.wArmyID = ushort.Parse(fields[0]);
                    // Name and detail text come from StringUtil tables 20 and 19, keyed by the
                    // numbers in columns 1 and 37. strDesc keeps the raw column text.
                    data.strName = StringUtil.GetInstance().GetString(20, uint.Parse(fields[1]));
                    data.strDesc = fields[2];
                    data.cMaxUnitCount = byte.Parse(fields[3]);
                    data.strICon = fields[4];
                    data.strModelID = "Unit/" + fields[5];
                    data.PJ = byte.Parse(fields[6]);
                    data.XD = ushort.Parse(fields[7]);
                    data.wLevel = ushort.Parse(fields[8]);
                    data.wType = ushort.Parse(fields[9]);
                    data.cExtraType = byte.Parse(fields[10]);
                    data.dwBaseHp = UInt32.Parse(fields[11]);
                    data.dwHpUp = UInt32.Parse(fields[12]);
                    data.dwBaseAtk = UInt32.Parse(fields[13]);
                    data.dwAtkUp = UInt32.Parse(fields[14]);
                    data.dwBaseDef = UInt32.Parse(fields[15]);
                    data.dwDefUp = UInt32.Parse(fields[16]);
                    data.dwBaseCure = UInt32.Parse(fields[17]);
                    data.dwCureUp = UInt32.Parse(fields[18]);
                    data.wMaxRange = ushort.Parse(fields[19]);
                    data.wMinRange = ushort.Parse(fields[20]);
                    // Invariant culture makes '.' the decimal separator whatever the device locale
                    // is.
                    data.fAtkSpeed = float.Parse(fields[21], CultureInfo.InvariantCulture);
                    data.fMoveSpeed = float.Parse(fields[22], CultureInfo.InvariantCulture);
                    data.fHarm4Infantry = float.Parse(fields[23], CultureInfo.InvariantCulture);
                    data.fHarm4Machine = float.Parse(fields[24], CultureInfo.InvariantCulture);
                    data.fHarm4Tank = float.Parse(fields[25], CultureInfo.InvariantCulture);
                    data.fHarm4InfantryD = float.Parse(fields[26], CultureInfo.InvariantCulture);
                    data.fHarm4MachineD = float.Parse(fields[27], CultureInfo.InvariantCulture);
                    data.fHarm4TankD = float.Parse(fields[28], CultureInfo.InvariantCulture);
                    data.fPowerRatio = float.Parse(fields[29], CultureInfo.InvariantCulture);
                    data.fHitRatio = float.Parse(fields[30], CultureInfo.InvariantCulture);
                    data.fDodgeRatio = float.Parse(fields[31], CultureInfo.InvariantCulture);
                    data.dwDamageRlt = UInt32.Parse(fields[32]);
                    data.dwDamageSub = UInt32.Parse(fields[33]);
                    data.nSkillID = int.Parse(fields[34]);
                    data.nXpSkillID = int.Parse(fields[35]);
                    
                    data.cCombType = byte.Parse(fields[36]);
                    data.strDetail = StringUtil.GetInstance().GetString(19, uint.Parse(fields[37]));
                    int num = int.Parse(fields[38]);
                    for(int i = 0; i < num; ++i)
                    {
                        data.listSkill.Add(int.Parse(fields[39+i]));
                    }

                    // Dictionary.Add throws on a repeated army ID, which ends the load partway
                    // through the file.
                    dicArmyData.Add(data.wArmyID, data);
                    if (data.wArmyID < First_EnemyID)
                    {
                        dicSelfArmy.Add(data.wArmyID, data);
                    }
                }
            }
        }
        #endregion

#region 基礎屬性計算
        //根據傳入部隊的血量/攻击/防御，所给予部隊基礎屬性
        //作用：如果為simulate使用，这不可以修改部隊最大血量
        public void CalcBaseAttri(Troop troop, ushort wArmyID, ushort wLevel)
        {
            if (dicArmyData.ContainsKey(wArmyID))
            {
                ArmyData data = dicArmyData[wArmyID];
                // Attribute types are cast straight from the loop counter, so every enum value
                // from 1 to 24 is written except 21, which keeps its current value. An unknown
                // army ID writes nothing and only logs.
                for (int i = 1; i <= 24; ++i)
                {
                    if (i == 21)
                    {
                        continue;
                    }
                    TROOP_FIGHTATTR_TYPE e = (TROOP_FIGHTATTR_TYPE)i;
                    troop.ChangeFightPro(0, e, data.GetBaseAttri(e, wLevel));
                }
            }
            else
            {
                DebugUtil.GetInstance().Log("无效的部队ID" + wArmyID);
            }
        }

        /// <summary>
        /// Replaces stTFPtyEx[0] with a fresh tagTroopFightProperty. The army ID and level
        /// arguments are not read.
        /// </summary>
        public void ZeroBaseAttri(Troop troop, ushort wArmyID, ushort wLevel)
        {
            troop.stTFPtyEx[0] = new tagTroopFightProperty();
        }

        //计算部隊光環對全局戰鬥屬性的影響:只是战斗信息数值，暂不影响云计算
        public void CalcAllCombSkill4FightPro(bool mount)
        {
            // When unmounting, TroopDataReader's unmount combination-skill list is cleared first.
            // Then every partner troop recomputes its combination skills with the same mount flag.
            if (false == mount)
            {
                Singleton<TroopDataReader>.GetInstance().listUnMountCombSkills.Clear();
            }
            //忽略宿营部隊
            List<TroopSelf> listFight = Game.GetInstance().mainShape.GetFilterTroopList(TROOP_BASEFILTER.FILTER_PARTNER, TROOP_TYPE.TYPE_ALL);
            for (int i = 0; i < listFight.Count; ++i)
            {
                listFight[i].CalcCombSkill4FightPro(mount);
            }
        }

        /// <summary>
        /// Maps each goods add-on property to the matching troop fight attribute. Any property not
        /// listed yields FAT_UNKNOWN, which callers can test for.
        /// </summary>
        public TROOP_FIGHTATTR_TYPE GetFightTypeByGoodsAttr(GOODS_ADDON_PROPERTIES attr)
        {
            switch (attr)
            {
                case GOODS_ADDON_PROPERTIES.GAP_ADDHP:
                    return TROOP_FIGHTATTR_TYPE.FAT_MAXHP;
                case GOODS_ADDON_PROPERTIES.GAP_HP_PER:
                    return TROOP_FIGHTATTR_TYPE.FAT_MAXHP_RATIO;
                case GOODS_ADDON_PROPERTIES.GAP_ADDATK:
                    return TROOP_FIGHTATTR_TYPE.FAT_ATK;
                case GOODS_ADDON_PROPERTIES.GAP_ATK_PER:
                    return TROOP_FIGHTATTR_TYPE.FAT_ATK_RATIO;
                case GOODS_ADDON_PROPERTIES.GAP_ADDDEF:
                    return TROOP_FIGHTATTR_TYPE.FAT_DEF;
                case GOODS_ADDON_PROPERTIES.GAP_DEF_PER:
                    return TROOP_FIGHTATTR_TYPE.FAT_DEF_RATIO;
                case GOODS_ADDON_PROPERTIES.GAP_ADDHEAL:
                    return TROOP_FIGHTATTR_TYPE.FAT_CURE;
                case GOODS_ADDON_PROPERTIES.GAP_CURE_PER:
                    return TROOP_FIGHTATTR_TYPE.FAT_CURE_RATIO;
                case GOODS_ADDON_PROPERTIES.GAP_ADDMAXRANGE:
                    return TROOP_FIGHTATTR_TYPE.FAT_MAXDISTANCE;
                case GOODS_ADDON_PROPERTIES.GAP_ADDASPEED:
                    return TROOP_FIGHTATTR_TYPE.FAT_ATKSPEED;
                case GOODS_ADDON_PROPERTIES.GAP_ADDMSPEED:
                    return TROOP_FIGHTATTR_TYPE.FAT_MOVESPEED;
                case GOODS_ADDON_PROPERTIES.GAP_ADDHARM4INFANTRY:
                    return TROOP_FIGHTATTR_TYPE.FAT_HARM4INFANTRY;
                case GOODS_ADDON_PROPERTIES.GAP_ADDHARM4MACHINE:
                    return TROOP_FIGHTATTR_TYPE.FAT_HARM4MACHINE;
                case GOODS_ADDON_PROPERTIES.GAP_ADDHARM4TANK:
                    return TROOP_FIGHTATTR_TYPE.FAT_HARM4TANK;
                case GOODS_ADDON_PROPERTIES.GAP_ADDPOWER:
                    return TROOP_FIGHTATTR_TYPE.FAT_POWERRATIO;
                case GOODS_ADDON_PROPERTIES.GAP_ADDHIT:
                    return TROOP_FIGHTATTR_TYPE.FAT_HITRATIO;
                case GOODS_ADDON_PROPERTIES.GAP_ADDDODGE:
                    return TROOP_FIGHTATTR_TYPE.FAT_DODGERATIO;
                case GOODS_ADDON_PROPERTIES.GAP_ADDDAMAGE:
                    return TROOP_FIGHTATTR_TYPE.FAT_DAMAGERLT;
                case GOODS_ADDON_PROPERTIES.GAP_ADDDAMAGE_SUB:
                    return TROOP_FIGHTATTR_TYPE.FAT_DAMAGESUB;
            }

            return TROOP_FIGHTATTR_TYPE.FAT_UNKNOWN;
        }
#endregion

        public void ClearBuffList()
        {
            buffList4Gate.Clear();
            buffList4Boss.Clear();
        }

        /// <summary>
        /// Returns null for an ID that Load did not read.
        /// </summary>
        public ArmyData GetArmyData(ushort wID)
        {
            ArmyData data = null;
            dicArmyData.TryGetValue(wID, out data);
            return data;
        }

        /// <summary>
        /// Picks a key uniformly from the own-side armies. Random.Range with int bounds excludes
        /// the upper bound, so with 5 entries the index falls in 0 to 4.
        /// </summary>
        public ArmyData GetRndSlefArmyData()
        {
            List<ushort> keyArr = new List<ushort>(dicSelfArmy.Keys);
            int index = (UInt16)UnityEngine.Random.Range(0, keyArr.Count);
            return dicSelfArmy[keyArr[index]];
        }

        /// <summary>
        /// Builds a throwaway non-friend troop with an empty Guid at level 1 and reads its
        /// forceLevel. bShowFight is turned off during initialisation and turned back on before
        /// returning.
        /// </summary>
        public UInt32 GetArmyFight(ushort wID)
        {
            CloverUtils.bShowFight = false;
            Troop troop = new Troop(Guid.Empty);
            troop.friend = false;
            ArmyDataReader.GetInstance().ZeroBaseAttri(troop, wID, 1);
            troop.InitArmyData(wID, 1, false);
            CloverUtils.bShowFight = true;

            return troop.forceLevel;
        }

#region 陣型
        /// <summary>
        /// Only the base-table block is guarded by the empty check. The upgrade and reset blocks
        /// below read their tables and append rows whenever this runs.
        /// </summary>
        public void LoadArmyFormData()
        {
            //陣型基礎表
            if (dicArmyForm.Count == 0)
            {
                TextAsset asset = ResourcesManager.GetInstance().Load("Data/Armyform_base") as TextAsset;
                string[] lines = asset.text.Split('\n');

                for (int index = 0; index < lines.Length; ++index)
                {
                    lines[index] = lines[index].Trim();
                    // Only trimmed lines starting with '#' are data rows. fields[0] holds that
                    // leading token, so values start at fields[1].
                    if (!string.IsNullOrEmpty(lines[index]) && lines[index].StartsWith("#"))
                    {
                        string[] fields = Regex.Split(lines[index], "\\s+");
                        ArmyFormData data = new ArmyFormData();

                        data.wID = ushort.Parse(fields[1]);
                        data.cTotalNum = byte.Parse(fields[2]);
                        data.cInfantryNum = byte.Parse(fields[3]);
                        data.cMachineryNum = byte.Parse(fields[4]);
                        data.cTankNum = byte.Parse(fields[5]);
                        
                        // Both texts come from string table 39: the name is keyed by the ID and
                        // the description by ID + 10000, so ID 3 uses keys 3 and 10003.
                        data.strName = StringUtil.GetInstance().GetString(39, (uint)(data.wID));
                        data.strDesc = StringUtil.GetInstance().GetString(39, (uint)(data.wID + 10000));

                        dicArmyForm.Add(data.wID, data);
                    }
                }
            }

            //陣型提升表
            {
                TextAsset asset = ResourcesManager.GetInstance().Load("Data/Armyform_up") as TextAsset;
                string[] lines = asset.text.Split('\n');

                for (int index = 0; index < lines.Length; ++index)
                {
                    lines[index] = lines[index].Trim();
                    if (!string.IsNullOrEmpty(lines[index]) && lines[index].StartsWith("#"))
                    {
                        string[] fields = Regex.Split(lines[index], "\\s+");
                        ushort id = ushort.Parse(fields[1]);
                        // Upgrade rows for a formation missing from the base table are skipped.
                        if (dicArmyForm.ContainsKey(id))
                        {
                            ArmyFormData data = dicArmyForm[id];
                            ArmyFormUp level = new ArmyFormUp();

                            level.wLevel = ushort.Parse(fields[2]);
                            level.wStarNum = ushort.Parse(fields[3]);
                            // Column 4 gives the goods count g, and the pairs fill columns 5 to
                            // 4+2g. The buff count then sits at 5+2g, with the buff IDs after it.
                            // With g = 2, the pairs are 5–6 and 7–8, the buff count is column 9,
                            // and three buffs sit at 10, 11 and 12.
                            int goodsNum = int.Parse(fields[4]);
                            for(int i = 0; i < goodsNum; ++i)
                            {
                                level.listExtroGoods.Add(new KeyValuePair<uint,ushort>(uint.Parse(fields[5+i*2]), ushort.Parse(fields[6+i*2])));
                            }

                            int buffNum = ushort.Parse(fields[5 + goodsNum * 2]);
                            for(int i = 0; i < buffNum; ++i)
                            {
                                level.listBuff.Add(uint.Parse(fields[6+goodsNum*2+i]));
                            }

                            // Rows are appended in file order, and GetArmyFormUp indexes by
                            // position. That means the tables must list levels 1, 2, 3… in order
                            // for lookups to match wLevel.
                            data.listArmyFormUp.Add(level);
                        }
                    }
                }
            }

            //陣型重置表
            {
                TextAsset asset = ResourcesManager.GetInstance().Load("Data/Armyform_reset") as TextAsset;
                string[] lines = asset.text.Split('\n');

                for (int index = 0; index < lines.Length; ++index)
                {
                    lines[index] = lines[index].Trim();
                    if (!string.IsNullOrEmpty(lines[index]) && lines[index].StartsWith("#"))
                    {
                        string[] fields = Regex.Split(lines[index], "\\s+");
                        ushort id = ushort.Parse(fields[1]);
                        if (dicArmyForm.ContainsKey(id))
                        {
                            ArmyFormData data = dicArmyForm[id];
                            ArmyFormReset level = new ArmyFormReset();

                            level.wLevel = ushort.Parse(fields[2]);
                            // The reset layout puts the goods count in column 3, with pairs from
                            // column 4 onward. With 2 goods, the pairs are columns 4–5 and 6–7.
                            int goodsNum = int.Parse(fields[3]);
                            for(int i = 0; i < goodsNum; ++i)
                            {
                                level.listExtroGoods.Add(new KeyValuePair<uint,ushort>(uint.Parse(fields[4+i*2]), ushort.Parse(fields[5+i*2])));
                            }

                            data.listArmyFormReset.Add(level);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for an unknown formation ID.
        /// </summary>
        public ArmyFormData GetArmyformData(ushort id)
        {
            ArmyFormData data = null;
            dicArmyForm.TryGetValue(id, out data);
            return data;
        }

        /// <summary>
        /// Acts only when the activated formation ID is a loaded formation. Fighting troops are
        /// counted by wType, and troops of any other type count only toward total. If any minimum
        /// is unmet, the active level's buffs are removed and the activated ID is set to 0.
        /// Otherwise bInit applies them with fight display turned off.
        /// </summary>
        public void UpdateArmyformState(bool bInit = false, TroopSelf uNfight = null)
        {
            if (dicArmyForm.ContainsKey(Game.GetInstance().mainShape.wActivatedArmyformID))
            {
                ArmyFormData data = dicArmyForm[Game.GetInstance().mainShape.wActivatedArmyformID];

                List<TroopSelf> listFight = Game.GetInstance().mainShape.GetFilterTroopList(TROOP_BASEFILTER.FILTER_FIGHT, TROOP_TYPE.TYPE_ALL);

                int total = 0;
                int infantry = 0;
                int machinery  = 0;
                int tank = 0;

                total = listFight.Count;
                for (int i = 0; i < listFight.Count; ++i)
                {
                    if (1 == listFight[i].tagTPty.wType)
                    {
                        infantry++;
                    }
                    else if (2 == listFight[i].tagTPty.wType)
                    {
                        machinery++;
                    }
                    else if (3 == listFight[i].tagTPty.wType)
                    {
                        tank++;
                    }
                }

                //nub条件不满足
                ArmyFormUp afu = Game.GetInstance().mainShape.GetActivatedArmyformup();
                if (total < (int)data.cTotalNum || infantry < (int)data.cInfantryNum || machinery < (int)data.cMachineryNum || tank < (int)data.cTankNum)
                {
                    CalcArmyforyupBuffs(afu, listFight, false);
                    Game.GetInstance().mainShape.wActivatedArmyformID = 0;
                }
                else if (bInit)
                {
                    CloverUtils.bShowFight = false;
                    CalcArmyforyupBuffs(afu, listFight, true);
                    CloverUtils.bShowFight = true;
                }

                //更新单个部队战力到总战力部队
                if (null != uNfight )
                {
                    // Reuses listFight, after the earlier calls are done, to run a mount-false
                    // pass on the single given troop.
                    listFight.Clear();
                    listFight.Add(uNfight);
                    CalcArmyforyupBuffs(afu, listFight, false);
                }
            }
        }

        /// <summary>
        /// Does nothing when the level is null or no troops are passed. Loops buff-first: each buff
        /// ID is resolved through BuffReader, unknown IDs are skipped, and each found buff is
        /// passed with the mount flag to every troop.
        /// </summary>
        private void CalcArmyforyupBuffs(ArmyFormUp afu, List<TroopSelf> listFight, bool mount)
        {
            if (null != afu && listFight.Count > 0)
            {
                for (int i = 0; i < afu.listBuff.Count; ++i)
                {
                    BuffData data = Singleton<BuffReader>.GetInstance().GetBuff(afu.listBuff[i]);
                    if (null != data)
                    {
                        for (int j = 0; j < listFight.Count; ++j)
                        {
                            listFight[j].CalcBuff4FightPro(mount, data);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the buffs of the currently active level, then applies the level the player holds
        /// for the given formation. wActivatedArmyformID is not changed here.
        /// </summary>
        public void CalcFightPro4ActivateArmyform(ushort id)
        {
            List<TroopSelf> listFight = Game.GetInstance().mainShape.GetFilterTroopList(TROOP_BASEFILTER.FILTER_FIGHT, TROOP_TYPE.TYPE_ALL);
            //先取消原陣型
            ArmyFormUp pre = Game.GetInstance().mainShape.GetActivatedArmyformup();
            CalcArmyforyupBuffs(pre, listFight, false);
            //激活新陣型
            ArmyFormData data = GetArmyformData(id);
            ArmyFormUp now = data.GetArmyFormUp(Game.GetInstance().mainShape.GetArmyformLevel(id));
            CalcArmyforyupBuffs(now, listFight, true);
        }

        /// <summary>
        /// Acts only when the given formation is the active one. For example, preLv 2 and toLv 3
        /// removes the buffs of row index 1 and applies row index 2. A toLv beyond the loaded rows
        /// gives null, so only the removal happens.
        /// </summary>
        public void CalcFightPro4ArmyformBaseLevel(ushort id, ushort preLv, ushort toLv)
        {
            if (id == Game.GetInstance().mainShape.wActivatedArmyformID)
            {
                //重算
                ArmyFormData data = GetArmyformData(id);
                List<TroopSelf> listFight = Game.GetInstance().mainShape.GetFilterTroopList(TROOP_BASEFILTER.FILTER_FIGHT, TROOP_TYPE.TYPE_ALL);

                //先取消原陣型
                ArmyFormUp pre = data.GetArmyFormUp(preLv);
                CalcArmyforyupBuffs(pre, listFight, false);
                //激活新陣型
                ArmyFormUp now = data.GetArmyFormUp(toLv);
                CalcArmyforyupBuffs(now, listFight, true);
            }
        }

        /// <summary>
        /// Returns false when the activated ID is a loaded formation or the "Format" feature is not
        /// open. Otherwise it returns true if any formation the player holds has its minimums met
        /// by the current fighting troops.
        /// </summary>
        public bool HasAnyFormActive()
        {
            if (dicArmyForm.ContainsKey(Game.GetInstance().mainShape.wActivatedArmyformID)
                || (CloverUtils.IsOpen("Format", false) == false) )
            {
                return false;
            }
            List<TroopSelf> listFight = Game.GetInstance().mainShape.GetFilterTroopList(TROOP_BASEFILTER.FILTER_FIGHT, TROOP_TYPE.TYPE_ALL);
            
            int total = 0;
            int infantry = 0;
            int machinery  = 0;
            int tank = 0;

            total = listFight.Count;
            for (int i = 0; i < listFight.Count; ++i)
            {
                if(1 == listFight[i].tagTPty.wType)
                {
                    infantry++;
                }
                else if(2 == listFight[i].tagTPty.wType)
                {
                    machinery++;
                }
                else if(3 == listFight[i].tagTPty.wType)
                {
                    tank++;
                }
            }

            // Iterates the keys of the player's formation map. Keys with no loaded formation give
            // null and are skipped. A formation needing 5 troops, 2 infantry, 0 machinery and 1
            // tank passes with 5 fighters, of which 2 are wType 1 and 1 is wType 3.
            foreach(KeyValuePair<ushort, ushort> pair in Game.GetInstance().mainShape.dicArmyform)
            {
                ArmyFormData data = GetArmyformData(pair.Key);
                if (null != data 
                    && total >= data.cTotalNum 
                    && infantry >= data.cInfantryNum 
                    && machinery >= data.cMachineryNum
                    && tank >= data.cTankNum)
                {
                    return true;
                }
            }

            return false;
        }
#endregion

#region 宠物屠杀临时血量
        //3.6.0 宠物屠杀临时血量
        public void SetTempHp(Guid guid, UInt32 dwHp)
        {
            // Inserts a new entry or overwrites an existing one for the same Guid.
            if (dicTempHp.ContainsKey(guid))
            {
                dicTempHp[guid] = dwHp;
            }
            else
            {
                dicTempHp.Add(guid, dwHp);
            }
        }
        
        public UInt32 GetTempHp(Guid guid)
        {
            // A stored value wins, even 0. Without one, the troop's max HP is returned, or 0 if
            // mainShape has no troop with that Guid.
            if (dicTempHp.ContainsKey(guid))
            {
                return dicTempHp[guid];
            }
            else
            {
              Troop troop = Game.GetInstance().mainShape.GetTroop(guid);
              if (null != troop)
              {
                  return troop.tagTFPty.dwMaxHp;
              }
            }
            return 0;
        }

        //删除该临时血量
        public void RemoveTempHp(Guid guid)
        {
           // Removing a Guid with no stored value does nothing.
           if (dicTempHp.ContainsKey(guid))
            {
                dicTempHp.Remove(guid);
            }
        }
#endregion
    }
}
