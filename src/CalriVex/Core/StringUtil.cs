/*
 * Reads all game text from Data/String once, when the singleton is constructed, into a table keyed
 * first by file number and then by ID. GetString looks up a pair and returns an empty string when
 * it is missing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CalriVex
{
    //文字表的文件号
    public enum StringFile
    {
        Buff = 70,
        Commander = 71,
        Dungeon = 72,
        TargetTips = 73,
    }

    //所有的文字都从 Data/String 读取，每行：文件号<Tab>编号<Tab>文字（#开头为注释，文字里的\n为换行）
    public class StringUtil : Singleton<StringUtil>
    {
        //按ID分类的文件号
        public static class TYPEDID
        {
            public const uint MAIN = 14;
            public const uint QUESTNAME = 50;
            public const uint QUESTDES = 51;
            public const uint QUESTTARGETDES = 52;
            public const uint OTHERQUESTNAME = 53;
            public const uint OTHERQUESTDES = 54;
        }

        public enum TextType
        {
            STRING_TYPE_ARENA = 60,
            STRING_TYYPE_BUFFTEXT = 61,
        }

        /// <summary>
        /// The outer key is the file number and the inner key is the text ID.
        /// </summary>
        private Dictionary<uint, Dictionary<uint, string>> dicString;

        public StringUtil()
        {
            dicString = new Dictionary<uint, Dictionary<uint, string>>();
            TextAsset t = ResourcesManager.GetInstance().Load("Data/String") as TextAsset;
            string[] lines = t.text.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].TrimEnd('\r');
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                // The limit of 3 lets the text contain tabs, and a line with no text column stores
                // an empty string.
                string[] ss = line.Split(new char[] { '\t' }, 3);
                uint nFile = uint.Parse(ss[0]);
                if (!dicString.ContainsKey(nFile))
                {
                    dicString.Add(nFile, new Dictionary<uint, string>());
                }
                // Assigning through the indexer means a repeated file and ID pair keeps the later
                // line's text.
                dicString[nFile][uint.Parse(ss[1])] = ss.Length > 2 ? ss[2].Replace("\\n", "\n") : "";
            }
        }

        //没有的文字返回空串
        public string GetString(uint nFile, uint nID)
        {
            Dictionary<uint, string> file;
            string str;
            if (dicString.TryGetValue(nFile, out file) && file.TryGetValue(nID, out str))
            {
                return str;
            }
            return "";
        }

        public string GetString(int nFile, int nID)
        {
            // A negative int wraps to a large uint, so -1 becomes 4294967295, which matches only
            // if that number was loaded.
            return GetString((uint)nFile, (uint)nID);
        }
    }
}
