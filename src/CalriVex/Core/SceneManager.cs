/*
 * Builds the region table from Data/Scene once, when the singleton is constructed, as SceneData
 * keyed by region number. Battle regions are also kept in a list so that one can be picked at
 * random.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CalriVex
{
    public class SceneData
    {
        public int nID;
        public BaseDef.RGNTYPE eType;
        public string strPrefab;
    }

    //区域表 Data/Scene，每行：区域号 区域类型(RGNTYPE) 场景预设
    public class SceneManager : Singleton<SceneManager>
    {
        private Dictionary<int, SceneData> dicScene = new Dictionary<int, SceneData>();
        private List<int> listBattleScene = new List<int>();

        public SceneManager()
        {
            TextAsset t = ResourcesManager.GetInstance().Load("Data/Scene") as TextAsset;
            string[] lines = t.text.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                // Columns may be split by any run of whitespace, and the earlier Trim prevents an
                // empty first field.
                string[] ss = System.Text.RegularExpressions.Regex.Split(line, "\\s+");
                SceneData sd = new SceneData();
                sd.nID = int.Parse(ss[0]);
                // Enum.Parse needs a valid RGNTYPE name and throws otherwise.
                sd.eType = (BaseDef.RGNTYPE)System.Enum.Parse(typeof(BaseDef.RGNTYPE), ss[1]);
                sd.strPrefab = ss.Length > 2 ? ss[2] : null;
                // A repeated region number makes Add throw.
                dicScene.Add(sd.nID, sd);
                if (sd.eType == BaseDef.RGNTYPE.RGN_BATTLE)
                {
                    listBattleScene.Add(sd.nID);
                }
            }
        }

        public SceneData GetScene(int nID)
        {
            // The indexer throws KeyNotFoundException for an unknown ID.
            return dicScene[nID];
        }

        //主城的区域号
        public int GetMainRgn()
        {
            // Returns whichever RGN_NORMAL entry the enumeration reaches first, or 0 if there is
            // none.
            foreach (SceneData sd in dicScene.Values)
            {
                if (sd.eType == BaseDef.RGNTYPE.RGN_NORMAL)
                {
                    return sd.nID;
                }
            }
            return 0;
        }

        public int GetRandomBattleScene()
        {
            // The integer Range excludes its maximum, so any index it returns is valid. An empty
            // list makes the indexing throw.
            return listBattleScene[Random.Range(0, listBattleScene.Count)];
        }
    }
}
