/*
 * Loads three whitespace-separated text tables (dungeon rows, reset costs and target tips) into
 * dictionaries and answers lookups over them. Load must run before any query: it clears and
 * refills dungeonDic, then calls LoadResetCost and LoadDungeonTarget. Each DungeonData is a
 * shared, mutable record. Load fills its static columns and leaves cState at 0.
 * ResetTagDungeonTimes and DecreaseTimes change its counters, and the chapter and progress queries
 * read those counters back.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace CalriVex
{
    /// <summary>
    /// One parsed dungeon row together with the player's progress on it. The chapter and normal
    /// flags are derived from ID rather than read from a column.
    /// </summary>
    public class DungeonData
    {
        public int ID;
        public int chapterID;
        public int nextID;
        public bool normal;

        //进度 大于0为已经完成
        public byte cState = 0;

        public string name;
        public string image;
        public string desc;
        public int sceneID;
        public byte tili;
        public uint money;
        public uint commanderExp;
        public uint troopExp;
        public short times;

        /// <summary>
        /// Starts equal to times on Load. DecreaseTimes subtracts one per call, and
        /// ResetTagDungeonTimes copies times back into it.
        /// </summary>
        public short currentTimes;

        //副本重置次数
        public ushort resetedTimes;

        //敌方兵种数
        public byte cEnemyCount;
        //除去Leader兵种ID
        public Dictionary<byte, ushort> enemyIDdic = new Dictionary<byte, ushort>();
        /// <summary>
        /// Item ID mapped to count, with at most three entries. They are taken from columns 26, 29
        /// and 32, each paired with the column that follows it.
        /// </summary>
        public Dictionary<uint, byte> items = new Dictionary<uint, byte>();

        public string icon;

        public void DecreaseTimes()
        {
            currentTimes--;
        }
    }

    public class DungeonDataReader : Singleton<DungeonDataReader>
    {

        /// <summary>
        /// Keyed by dungeon ID. Every query in this class scans or indexes this dictionary.
        /// </summary>
        private Dictionary<int, DungeonData> dungeonDic = new Dictionary<int, DungeonData>();
        /// <summary>
        /// Reset number mapped to its cost. GetResetCost reads it.
        /// </summary>
        private Dictionary<ushort, ushort> resetCostDic = new Dictionary<ushort, ushort>();
        /// <summary>
        /// Dungeon ID mapped to a string index in the TargetTips string file.
        /// </summary>
        private Dictionary<int, uint> dicDungeonTarget = new Dictionary<int, uint>();
       
        public string dungeonParent = "";
        public DungeonDataReader()
        {
        }

        public void Load()
        {
            dungeonDic.Clear();

            TextAsset textAssert = (TextAsset)ResourcesManager.GetInstance().Load("Data/DungeonData");
            // Each line is trimmed below, which also strips the '\r' left by CRLF line endings.
            string[] str = textAssert.text.Split('\n');

            for (int i = 0; i < str.Length; i++)
            {
                str[i] = str[i].Trim();
                if (!string.IsNullOrEmpty(str[i]))
                {
                    // Columns are read by fixed position. A short row throws
                    // IndexOutOfRangeException and a non-numeric field throws FormatException.
                    // Unlike the other two tables, lines starting with '#' are not skipped here.
                    string[] tempData = Regex.Split(str[i], "\\s+");

                    DungeonData tempZhangJieData = new DungeonData();
                    tempZhangJieData.ID = int.Parse(tempData[0]);
                    tempZhangJieData.nextID = int.Parse(tempData[1]);

                    // The thousands and above give the chapter, and the hundreds digit decides the
                    // mode. For example, 12105 gives chapter 12, remainder 105, and 105/100 = 1,
                    // so normal is true. 12205 gives 2, so normal is false.
                    tempZhangJieData.chapterID = tempZhangJieData.ID / 1000;
                    tempZhangJieData.normal = ((tempZhangJieData.ID - tempZhangJieData.chapterID * 1000) / 100 == 1 ? true : false);

                    tempZhangJieData.name = StringUtil.GetInstance().GetString((uint)StringFile.Dungeon, uint.Parse(tempData[2]));
                    tempZhangJieData.image = tempData[3];
                    tempZhangJieData.desc = StringUtil.GetInstance().GetString((uint)StringFile.Dungeon, uint.Parse(tempData[4]));
                    tempZhangJieData.sceneID = int.Parse(tempData[5]);
                    tempZhangJieData.tili = byte.Parse(tempData[6]);
                    tempZhangJieData.times = short.Parse(tempData[7]);
                    tempZhangJieData.currentTimes = tempZhangJieData.times;
                    // Columns 9 through 17 become enemy slots 1 through 9. A "0" leaves the slot
                    // out, so keys can have gaps.
                    for (int j = 9; j < 18; j++) 
                    {
                        if (tempData[j] != "0")
                        {
                            tempZhangJieData.enemyIDdic.Add((byte)(j - 8), ushort.Parse(tempData[j]));
                        }

                    }
                    tempZhangJieData.money = uint.Parse(tempData[20]);
                    tempZhangJieData.commanderExp = uint.Parse(tempData[21]);
                    tempZhangJieData.troopExp = uint.Parse(tempData[22]);
                    // Reads item/count pairs at columns 26/27, 29/30 and 32/33. An item ID of "0"
                    // skips its pair.
                    for(int j = 0; j < 3; j++)
                    {
                        if (tempData[26 + j * 3] != "0")
                        {
                            tempZhangJieData.items.Add(uint.Parse(tempData[26 + j * 3]), byte.Parse(tempData[26 + j * 3 + 1]));
                        }
                    }
                    // The icon is always the last column, whatever the row length.
                    tempZhangJieData.icon = tempData[tempData.Length - 1];
                    // A duplicate dungeon ID throws ArgumentException and stops the load.
                    dungeonDic.Add(tempZhangJieData.ID, tempZhangJieData);
                }
            }

            // These two tables are independent of dungeonDic, but they are refreshed only through
            // Load.
            LoadResetCost();

            LoadDungeonTarget();
        }

        private void LoadResetCost()
        {
            resetCostDic.Clear();

            TextAsset textAssert = (TextAsset)ResourcesManager.GetInstance().Load("Data/DungeonRestCost");
            string[] str = textAssert.text.Split('\n');

            for (int i = 0; i < str.Length; i++)
            {
                str[i] = str[i].Trim();
                // Blank lines and lines beginning with '#' are ignored. A repeated reset number
                // throws on Add.
                if((!string.IsNullOrEmpty(str[i])) && (!str[i].StartsWith("#")))
                {
                    string[] tempData = Regex.Split(str[i], "\\s+");

                    ushort time = ushort.Parse(tempData[0]);
                    ushort cost = ushort.Parse(tempData[1]);

                    resetCostDic.Add(time, cost);
                }
            }
        }

        private void LoadDungeonTarget()
        {
            dicDungeonTarget.Clear();

            TextAsset textAssert = (TextAsset)ResourcesManager.GetInstance().Load("Data/DungeonTarget");
            string[] str = textAssert.text.Split('\n');

            for (int i = 0; i < str.Length; i++)
            {
                str[i] = str[i].Trim();
                if ((!string.IsNullOrEmpty(str[i])) && (!str[i].StartsWith("#")))
                {
                    string[] tempData = Regex.Split(str[i], "\\s+");

                    int nID = int.Parse(tempData[0]);
                    uint nIndex = uint.Parse(tempData[1]);

                    dicDungeonTarget.Add(nID, nIndex);
                }
            }

        }

        /// <summary>
        /// Returns null when the ID was not loaded.
        /// </summary>
        public DungeonData GetDungeonData(int id)
        {
            DungeonData dungeonData = null;
            dungeonDic.TryGetValue(id, out dungeonData);
            return dungeonData;
        }

        /// <summary>
        /// Returns every dungeon whose chapterID and mode match. The result is a new list, possibly
        /// empty.
        /// </summary>
        public List<DungeonData> GetDungeonDataByChapterID(int id, bool normal)
        {
            List<DungeonData> lst = new List<DungeonData>();

            foreach (KeyValuePair<int, DungeonData> kvp in dungeonDic)
            {
                if ((id == kvp.Value.chapterID) && (kvp.Value.normal == normal))
                {
                    lst.Add(kvp.Value);
                }
            }
            return lst;
        }

        //获取某地图章节的获得的总星级
        public ushort GetTotalStar(int id, bool normal)
        {
            // Sums cState over the chapter's dungeons of the given mode. The total is a ushort, so
            // it wraps past 65535.
            ushort star = 0;

            List<DungeonData> lst = new List<DungeonData>();

            foreach (KeyValuePair<int, DungeonData> kvp in dungeonDic)
            {
                if ((id == kvp.Value.chapterID) && (kvp.Value.normal == normal))
                {
                    star += kvp.Value.cState;
                }
            }

            return star;
        }

        public int GetTotalDungeon(int id, bool normal)
        {
            int dungeonnum = 0;

            List<DungeonData> lst = new List<DungeonData>();

            foreach (KeyValuePair<int, DungeonData> kvp in dungeonDic)
            {
                if ((id == kvp.Value.chapterID) && (kvp.Value.normal == normal))
                {
                    dungeonnum++;
                }
            }
            // Returns five times the matching count. For example, 8 dungeons give 40.
            return dungeonnum * 5;
        }

        /// <summary>
        /// 第X次重置时候 返回的数值如果没有该次重置配置 则取最后一次重置配置
        /// </summary>
        public ushort GetResetCost(ushort time)
        {
            // An exact reset number returns its cost. Otherwise the cost of the last key in Keys
            // enumeration order is used. An empty table makes keys[-1] throw
            // ArgumentOutOfRangeException.
            if (resetCostDic.ContainsKey(time))
            {
                return resetCostDic[time];
            }

            List<ushort> keys = new List<ushort>(resetCostDic.Keys);
            return resetCostDic[keys[keys.Count - 1]];
        }

        public void ResetTagDungeonTimes(int dungeonID)
        {
            // Restores the attempt count to its configured value and counts one more reset.
            if (dungeonDic.ContainsKey(dungeonID))
            {
                dungeonDic[dungeonID].currentTimes = dungeonDic[dungeonID].times;
                dungeonDic[dungeonID].resetedTimes++;
            }
            else
            {
                Debug.LogError("服务器说我要重置ID为" + dungeonID + "的副本，但是客户端没有这个副本的配置！");
            }

            // Refreshes the open pages so they show the restored attempts.
            GameObject goDungeonPage = CloverUtils.GetUIObjByName("DungeonPage");
            if (goDungeonPage)
            {
                goDungeonPage.GetComponent<DungeonPage>().UpdateView();
            }

            GameObject go = CloverUtils.GetUIObjByName("RaidsPage");
            if (go)
            {
                // Indexes dungeonDic directly. If the ID is unknown and RaidsPage exists, this
                // throws KeyNotFoundException, even though the branch above only logged.
                go.GetComponent<SDPage>().dungeonData = dungeonDic[dungeonID];
                go.GetComponent<SDPage>().SetSDTimes();
            }
        }

        /// <summary>
        /// True only for a loaded dungeon with cState above 0. Unknown IDs give false.
        /// </summary>
        public bool IsCompleteDungeon(int id)
        {
            DungeonData dd = null;
            if (dungeonDic.TryGetValue(id, out dd))
            {
                if(dd.cState > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Overwrites a fixed local text file with one line per dungeon: its ID, a tab, then the
        /// sum of the army fight values of its enemy slots.
        /// </summary>
        public void CalcTotalFight()
        {
            System.IO.StreamWriter writer = new System.IO.StreamWriter("D:/GRDHM.txt",
                        false, System.Text.UnicodeEncoding.UTF8);
            
            foreach (KeyValuePair<int, DungeonData> kvp in dungeonDic)
            {
                uint fight = 0;
                foreach(ushort id in kvp.Value.enemyIDdic.Values)
                    fight += ArmyDataReader.GetInstance().GetArmyFight(id);
                writer.WriteLine(kvp.Key + "\t" + fight);
            }
            writer.Close();
        }

        public string SetOpenCondition(int dungeonID)
        {
            // The chapter comes from the same ID/1000 rule used in Load.
            ChapterData cd = ChapterDataReader.GetInstance().GetChapterData(dungeonID / 1000);
            DungeonData dd = GetDungeonData(dungeonID);

            if(cd == null || dd == null)
            {
                Debug.LogError("获取副本ID为" + dungeonID + "的副本信息失败！");
                return "";
            }

            // Fills string 90 of the Commander file, with the chapter name as {0} and the dungeon
            // name as {1}.
            string strContent = string.Format(StringUtil.GetInstance().GetString((uint)StringFile.Commander, 90), cd.name, dd.name);
           
            return strContent;
        }

        public string GetTagDungeonTarget(int dungeonID)
        {
            // Returns an empty string when the dungeon has no target entry.
            string strContent = "";
            if (dicDungeonTarget.ContainsKey(dungeonID))
            {
                uint nIndex = dicDungeonTarget[dungeonID];
                strContent = StringUtil.GetInstance().GetString((uint)StringFile.TargetTips, nIndex);
            }
            return strContent;
        }

        /// <summary>
        /// Returns the lowest ID among uncompleted dungeons (cState 0) of the requested mode. For
        /// example, if normal dungeons 1101 and 1102 have cState 3 and 0, the result is 1102. With
        /// none left uncompleted, it returns int.MaxValue.
        /// </summary>
        public int GetLastDungeonID(bool normal)
        {
            int mostRecentNormalDungeonID = int.MaxValue;
            int mostRecentHardDungeonID = int.MaxValue;
            foreach (DungeonData d in dungeonDic.Values)
            {
                if (d.cState <= 0)
                {
                    if (d.normal && d.ID < mostRecentNormalDungeonID)
                        mostRecentNormalDungeonID = d.ID;
                    if (!d.normal && d.ID < mostRecentHardDungeonID)
                        mostRecentHardDungeonID = d.ID;
                }
            }
            if (normal)
                return mostRecentNormalDungeonID;
            else
                return mostRecentHardDungeonID;
        }
    }
}
