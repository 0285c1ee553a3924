/*
 * Reads the update and channel settings from the Data/PatcherConfig text asset once, when the
 * singleton is constructed. Each line that is not blank or a # comment is split at its first tab
 * into a name and a value. Known names set the matching field and unknown names are ignored. A
 * repeated name overwrites the earlier value, except TextRes, whose values accumulate in file
 * order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CalriVex
{
    //更新和渠道的配置 Data/PatcherConfig，每行：名字<Tab>值；名字为 TextRes 的行依次是更新界面的文字
    public class PatcherConfig : Singleton<PatcherConfig>
    {
        public bool bCDN;
        public int PKPayType;
        public string strChannel;
        public string strSerlURL_Android;
        public string strSerlURL_IOS;
        public string strApk_URL;
        public string serverlist_Android;
        public string serverlist_ios;
        public List<string> listTextRes = new List<string>();

        public PatcherConfig()
        {
            TextAsset t = ResourcesManager.GetInstance().Load("Data/PatcherConfig") as TextAsset;
            string[] lines = t.text.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                // Drops a trailing \r so files with Windows line endings still match the names.
                string line = lines[i].TrimEnd('\r');
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                // The limit of 2 keeps later tabs inside the value, and a line with no tab gets an
                // empty value.
                string[] ss = line.Split(new char[] { '\t' }, 2);
                string value = ss.Length > 1 ? ss[1] : "";
                switch (ss[0])
                {
                    // Only the exact text "1" turns bCDN on.
                    case "bCDN": bCDN = value == "1"; break;
                    // int.Parse throws on an empty or non-numeric value, which stops the rest of
                    // the load.
                    case "PKPayType": PKPayType = int.Parse(value); break;
                    case "strChannel": strChannel = value; break;
                    case "strSerlURL_Android": strSerlURL_Android = value; break;
                    case "strSerlURL_IOS": strSerlURL_IOS = value; break;
                    case "strApk_URL": strApk_URL = value; break;
                    case "serverlist_Android": serverlist_Android = value; break;
                    case "serverlist_ios": serverlist_ios = value; break;
                    case "TextRes": listTextRes.Add(value); break;
                }
            }
        }
    }
}
