/*
 * Parses a whitespace-separated script table into ScriptData records keyed by ID. Each record
 * holds an ordered list of script events, a linked dungeon ID and two troop lists.
 * ScriptDataReader.Load fills its dictionary once, and later calls return at once while it has
 * entries. A ScriptData walks its events with an internal cursor: GetScriptEventData returns the
 * event at the cursor and Update2Next moves it forward. Each event's isTrigger flag keeps its own
 * fired state until ResetScriptData clears it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;

namespace CalriVex
{
    public class ScriptData
    {
        /// <summary>
        /// One troop entry parsed from an "id,pos" token. The ushort and byte parsing throw
        /// OverflowException for an ID above 65535 or a position above 255.
        /// </summary>
        public class ArmyPack
        {
            public ushort wID;
            public byte cPos;
        }

        public int nID;
        public List<ScriptEventData> listData;
        /// <summary>
        /// Cursor into listData. It starts at 0 and moves only forward, through Update2Next.
        /// </summary>
        private int index;
        public int nDungeonID;                             //关联的副本ID
        public List<ArmyPack> listSelfTroop;                     //自己使用的部队
        public List<ArmyPack> listEnemyTroop;                          //地方的部队

        public ScriptData()
        {
            listData = new List<ScriptEventData>();
            listSelfTroop = new List<ArmyPack>();
            listEnemyTroop = new List<ArmyPack>();
        }

        /// <summary>
        /// Clears only the isTrigger flags. The cursor keeps its position.
        /// </summary>
        public void ResetScriptData()
        {
            for (int i = 0; i < listData.Count; i++)
            {
                listData[i].isTrigger = false;
            }
        }

        public ScriptEventData GetScriptEventData()
        {
            // Once the cursor passes the last event this returns null instead of throwing.
            if (index < listData.Count)
            {
                return listData[index];
            }

            return null;
        }

        /// <summary>
        /// Linear scan that returns the first event of the given type in file order, or null when
        /// there is none.
        /// </summary>
        public ScriptEventData GetScriptEventData(BaseDef.SCRIPT_EVENT_TYPE type)
        {
            for (int i = 0; i < listData.Count; i++)
            {
                if (listData[i].eType == type)
                {
                    return listData[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Advances before reading. With three events, successive calls return the second event,
        /// then the third, then null, and keep returning null after that.
        /// </summary>
        public ScriptEventData Update2Next()
        {
            index++;
            return GetScriptEventData();
        }
    }

    public class ScriptEventData
    {
        public BaseDef.SCRIPT_EVENT_TYPE eType;
        public string strValue1;
        public string strValue2;
        public string strValue3;
        public string strValue4;

        public bool isTrigger;
    }

    public class ScriptDataReader : Singleton<ScriptDataReader>
    {
        Dictionary<int, ScriptData> dic;

        public ScriptDataReader()
        {
            dic = new Dictionary<int, ScriptData>();
        }

        public void Load()
        {
            if (dic.Count > 0)
            {
                return;
            }
            TextAsset t = ResourcesManager.GetInstance().Load("Data/Script") as TextAsset;
            string[] str = t.text.Split('\n');
            for (int i = 0; i < str.Length; i++)
            {
                str[i] = str[i].Trim();
                if (!string.IsNullOrEmpty(str[i]))
                {
                    if (!str[i].StartsWith("#"))
                    {
                        continue;
                    }

                    // Token layout read below: the script ID comes from the second token and the
                    // event count from the third. Then come the events, the dungeon ID, the self
                    // troop count and its entries, then the enemy count and its entries.
                    string[] ss = Regex.Split(str[i], "\\s+");
                    // CONFLICT_ID EVENT_COUNT EVENT1 EVENT2 ... DungeonID ListSelf_Num SelfTroopID SelfTroop_Pos1... ListEnemy_Num EnemyTroop1 EnemyT2...

                    ScriptData sd = new ScriptData();

                    sd.nID = int.Parse(ss[1]);

                    int count = int.Parse(ss[2]);
                    // strIndex tracks the next unread token. With two events the events sit at
                    // tokens 3 and 4, so after "strIndex += x" the dungeon ID is read from token 5
                    // and the self troop count from token 6.
                    int strIndex = 3;

                    int x = 0;

                    ScriptEventData sed = null;
                    while (x < count)
                    {
                        sed = new ScriptEventData();
                        // Each event token is comma-separated. Its first field is the numeric
                        // event type and the rest are that event's values.
                        string[] eventStr = ss[3 + x].Split(',');
                        sed.eType = (BaseDef.SCRIPT_EVENT_TYPE)int.Parse(eventStr[0]);
                        // SET_ADDTROOP keeps three values and the other listed types keep one. Any
                        // other type is stored with all its strValue fields left null.
                        switch (sed.eType)
                        {
                            case BaseDef.SCRIPT_EVENT_TYPE.SET_WAIT_TIME:
                                sed.strValue1 = eventStr[1];
                                break;
                            case BaseDef.SCRIPT_EVENT_TYPE.SET_GUIDE:
                                sed.strValue1 = eventStr[1];
                                break;
                            case BaseDef.SCRIPT_EVENT_TYPE.SET_ADDTROOP:
                                sed.strValue1 = eventStr[1];
                                sed.strValue2 = eventStr[2];
                                sed.strValue3 = eventStr[3];
                                break;
                            case BaseDef.SCRIPT_EVENT_TYPE.SET_CMDSKILL:
                                sed.strValue1 = eventStr[1];
                                break;
                            case BaseDef.SCRIPT_EVENT_TYPE.SET_HEHE:
                                sed.strValue1 = eventStr[1];
                                break;
                        }

                        sd.listData.Add(sed);
                        x++;
                    }

                    strIndex += x;

                    // The post-increment moves strIndex past each number as it is read, so a
                    // list's entries start right after its count.
                    sd.nDungeonID = int.Parse(ss[strIndex++]);
                    count = int.Parse(ss[strIndex++]);

                    x = 0;
                    while (x < count)
                    {
                        string[] selfStr1 = ss[strIndex + x].Split(',');
                        ScriptData.ArmyPack selfStr111 = new ScriptData.ArmyPack();
                        // busid,pos 
                        selfStr111.wID = ushort.Parse(selfStr1[0]);
                        selfStr111.cPos = byte.Parse(selfStr1[1]);
                        sd.listSelfTroop.Add(selfStr111);
                        x++;
                    }

                    strIndex += x;

                    count = int.Parse(ss[strIndex++]);
                    x = 0;
                    while (x < count)
                    {
                        string[] enemyStr1 = ss[strIndex + x].Split(',');
                        ScriptData.ArmyPack sInfo2 = new ScriptData.ArmyPack();

                        // busid,pos 
                        sInfo2.wID = ushort.Parse(enemyStr1[0]);
                        sInfo2.cPos = byte.Parse(enemyStr1[1]);

                        sd.listEnemyTroop.Add(sInfo2);
                        x++;
                    }

                    strIndex += x;

                    // Add throws on a repeated script ID.
                    dic.Add(sd.nID, sd);
                }
            }
        }

        public ScriptData GetScriptData(int nID)
        {
            ScriptData sd = null;
            dic.TryGetValue(nID, out sd);
            return sd;
        }

        /// <summary>
        /// Returns the key of the first script, in dictionary enumeration order, whose dungeon ID
        /// matches, and only while dd.cState is 0. A null dungeon, a nonzero state or no match all
        /// give -1.
        /// </summary>
        public int GetScriptByDungen(DungeonData dd)
        {
            if (dd == null)
            {
                return -1;
            }

            foreach (KeyValuePair<int, ScriptData> kvp in dic)
            {
                if (dd.ID == kvp.Value.nDungeonID && dd.cState == 0)
                {
                    return kvp.Key;
                }
            }

            return -1;
        }

    }
}
