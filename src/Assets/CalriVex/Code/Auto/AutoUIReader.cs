/*
 * Loads a text table that maps a UI name to an ordered list of page and object name pairs, then
 * answers lookups by that name. Load must run before GetTagUIAutoWay, which reads the dictionary
 * that Load fills. Calling Load again drops the old entries and parses the resource afresh.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace CalriVex
{
    public class AutoUIData
    {
        public string pageName;
        public string objName;
    }

    public class AutoUIReader : Singleton<AutoUIReader>
    {
        /// <summary>
        /// Keyed by the first token of each line. Each value keeps its pairs in the order they
        /// appear on the line.
        /// </summary>
        Dictionary<string, List<AutoUIData>> dicAutoUI = null;

        public AutoUIReader()
        {
            dicAutoUI = new Dictionary<string, List<AutoUIData>>();
        }

        public void Load()
        {
            if (dicAutoUI.Count > 0)
            {
                dicAutoUI.Clear();
            }

            TextAsset t = ResourcesManager.GetInstance().Load("Data/AutoUI") as TextAsset;
            string[] str = t.text.Split('\n');
            for (int i = 0; i < str.Length; i++)
            {
                str[i] = str[i].Trim();
                if (string.IsNullOrEmpty(str[i])) continue;
                if (str[i].StartsWith("#"))
                {
                    continue;
                }
                // Splits on runs of whitespace. For "Shop 2 A x B y" the count 2 yields the pairs
                // (A,x) and (B,y). A count larger than the pairs present throws
                // IndexOutOfRangeException.
                string[] ss = Regex.Split(str[i], "\\s+");
                // UI_NAME NUM PAGE_NAME OBJ_NAME 
                ushort count = ushort.Parse(ss[1]);
                List<AutoUIData> l = new List<AutoUIData>();
                for (int s = 0; s < count; s++)
                {
                    AutoUIData aud = new AutoUIData();
                    aud.pageName = ss[2 + 2 * s];
                    aud.objName = ss[3 + 2 * s];
                    l.Add(aud);
                }
                // Add throws on a repeated UI name, so each name may appear on one line only.
                dicAutoUI.Add(ss[0], l);
            }
        }

        public List<AutoUIData> GetTagUIAutoWay(string pageName)
        {
            // Returns the stored list itself, so a caller that changes it changes the table. An
            // unknown name is logged and gives null.
            if (dicAutoUI.ContainsKey(pageName))
            {
                return dicAutoUI[pageName];
            }

            Debug.Log("此UI还没有配置对应的自动到达路径！UiName = " + pageName);

            return null;
        }

    }
}
