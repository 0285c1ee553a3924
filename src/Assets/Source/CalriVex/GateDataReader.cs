/*
 * Loads the level table once into a dictionary keyed by level number, then answers icon and model
 * lookups for an explicit level or for wCurrentLevel. The first Load also triggers loading of the
 * GateRewardReader and GateReviveReader tables.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace CalriVex
{
public class GateDataReader : Singleton<GateDataReader>
{

    public class GateData
    {
        public string icon1;  //需要的绿色星星图标
        public string icon2;  //需要的星星图标
        public string icon3;  //需要的黄色星星图标
        public string modelID;
    }

    Dictionary<ushort, GateData> dic = null;
    /// <summary>
    /// Starts at 0, and the parameterless GetModel and GetICon overloads look up this level.
    /// </summary>
    public ushort wCurrentLevel = 0;    //用于在战役背景音乐选择时判断关卡,1~x

    public GateDataReader()
    {
        dic = new Dictionary<ushort, GateData>();
    }

    public void Load()
    {
        // Once any entry is loaded, the whole method is skipped, including the two dependent
        // reader loads at the end.
        if (dic.Count > 0)
        {
            return;
        }
        //加载资源表
        TextAsset xmlAsset = (TextAsset)ResourcesManager.GetInstance().Load("Data/GateData");
        string[] lines = xmlAsset.text.Split('\n');
        for(int i = 0; i < lines.Length; i++)
        {
            lines[i] = lines[i].Trim();
            // Only lines that begin with "#" are parsed, so field 0 is that marker token; for "#1
            // a b c m" as split by whitespace, field 1 is the level and fields 2 to 5 are the
            // icons and model.
            if(string.IsNullOrEmpty(lines[i])
               || !lines[i].StartsWith("#")) {
                continue;
            }

            string[] fileds = Regex.Split(lines[i], "\\s+");

            GateData kv = new GateData();

            kv.icon1= fileds[2];
            kv.icon2 = fileds[3];
            kv.icon3 = fileds[4];
            kv.modelID = "Model/" + fileds[5];
            
            // Add throws if a level number appears twice.
            dic.Add(ushort.Parse(fileds[1]), kv);
        }
        Singleton<GateRewardReader>.GetInstance().Load();
        Singleton<GateReviveReader>.GetInstance().Load();
    }

    /// <summary>
    /// Star values 1 to 3 pick an icon and any other value returns null; a level that is not loaded
    /// makes the dictionary indexer throw.
    /// </summary>
    public string GetICon(ushort wLevel, ushort wStar)
    {
        if(1 == wStar)
        {
            return dic[wLevel].icon1;
        }
        if(2 == wStar)
        {
            return dic[wLevel].icon2;
        }
        if (3 == wStar)
        {
            return dic[wLevel].icon3;
        }
        else
        {
            return null;
        }
    }

    public string GetModel(ushort wLevel)
    {
        GateData kv = null;
        dic.TryGetValue(wLevel,out kv);
        if(kv != null)
        {
            return kv.modelID;
        }
        // An empty string, not null, means the level has no entry.
        return "";
    }

    public string GetModel()
    {
        return GetModel(wCurrentLevel);
    }

    //玩家本关信息
    public string GetICon(ushort wStar)
    {
        return GetICon(wCurrentLevel, wStar);
    }
}
}
