/*
 * Reads two whitespace-separated text tables through ResourcesManager into caches held by this
 * singleton. The first table gives per-rank-type display text keyed by a type string, and the
 * second gives reward rows grouped by rank type and then by reward type. Load fills both caches
 * and must run before the getters return data. AddRankReward can later replace one reward group
 * without reloading.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System;

namespace CalriVex
{
public class RankRewardDataReader : Singleton<RankRewardDataReader>
{
    private Dictionary<BaseDef.eRankType, Dictionary<byte, List<RankRewardData>>> dicTypeItem = null;
    private Dictionary<string, RankTypeData> dicRankTypeData = null;
    public RankRewardDataReader()
    {
        dicTypeItem = new Dictionary<BaseDef.eRankType, Dictionary<byte, List<RankRewardData>>>();
        dicRankTypeData = new Dictionary<string, RankTypeData>();
    }

    public void Load()
    {
        // Reloading starts from empty caches so rows are not appended twice and Add does not throw
        // on keys already present.
        if (dicTypeItem.Count > 0||dicRankTypeData.Count>0)
        {
            dicTypeItem.Clear();
            dicRankTypeData.Clear();
        }

        //加载资源表
        TextAsset xmlAsset = (TextAsset)ResourcesManager.GetInstance().Load("Data/RankTypeDetail");
        // Splitting on '\n' leaves any '\r' at line ends, and Trim removes it before blank and '#'
        // comment lines are skipped.
        string[] lines = xmlAsset.text.Split('\n');
        for (int i = 0; i < lines.Length; i++)
        {
            lines[i] = lines[i].Trim();
            if (string.IsNullOrEmpty(lines[i])
                || lines[i].StartsWith("#"))
            {
                continue;
            }
            // Fields are type, four row text ids, a reward-show flag and a refresh-time text id.
            // All ids are looked up in the arena string table.
            string[] fileds = Regex.Split(lines[i], "\\s+");
            RankTypeData typeData;
            typeData.type = fileds[0];
            typeData.row0Text = StringUtil.GetInstance().GetString((uint)StringUtil.TextType.STRING_TYPE_ARENA,uint.Parse(fileds[1]));
            typeData.row1Text = StringUtil.GetInstance().GetString((uint)StringUtil.TextType.STRING_TYPE_ARENA, uint.Parse(fileds[2]));
            typeData.row2Text = StringUtil.GetInstance().GetString((uint)StringUtil.TextType.STRING_TYPE_ARENA, uint.Parse(fileds[3]));
            typeData.row3Text = StringUtil.GetInstance().GetString((uint)StringUtil.TextType.STRING_TYPE_ARENA, uint.Parse(fileds[4]));
            // Only the value 1 turns the flag on. Any other integer leaves it off.
            typeData.isRewardShow = (int.Parse(fileds[5])==1?true:false);
            typeData.refreshTime = StringUtil.GetInstance().GetString((uint)StringUtil.TextType.STRING_TYPE_ARENA, uint.Parse(fileds[6]));
            // Each '@' in the four row texts becomes a space. refreshTime is left unchanged.
            typeData.row0Text = typeData.row0Text.Replace("@", " ");
            typeData.row1Text = typeData.row1Text.Replace("@", " ");
            typeData.row2Text = typeData.row2Text.Replace("@", " ");
            typeData.row3Text = typeData.row3Text.Replace("@", " ");
            // A type string that appears twice makes Add throw, which aborts the rest of Load.
            dicRankTypeData.Add(typeData.type, typeData);
        }

        //加载资源表
        xmlAsset = (TextAsset)ResourcesManager.GetInstance().Load("Data/rewardrank");
        lines = xmlAsset.text.Split('\n');
        for(int i = 0; i < lines.Length; i++)
        {
            lines[i] = lines[i].Trim();
            if (!string.IsNullOrEmpty(lines[i]) && !lines[i].StartsWith("#"))
            {
                string[] fileds = Regex.Split(lines[i], "\\s+");
                RankRewardData data = new RankRewardData();
                // Fields are rank type, reward type, a rank-area text id and a count, followed by
                // that many id/count pairs.
                data.rankType = (BaseDef.eRankType)int.Parse(fileds[0]);
                data.rewardType = byte.Parse(fileds[1]);
                data.rankArea = StringUtil.GetInstance().GetString((uint)StringUtil.TextType.STRING_TYYPE_BUFFTEXT, uint.Parse(fileds[2]));
                data.rewardCount = ushort.Parse(fileds[3]);
                
                // Pair j sits at fields 4+2j and 5+2j. For example, rewardCount 2 reads ids from
                // fields 4 and 6 and counts from fields 5 and 7, so the line needs at least 8
                // fields.
                for (int j = 0; j < data.rewardCount; j++) //仅包含物品，金币及钻石
                {
                    BaseDef.tagDropGoods dropGoods = new BaseDef.tagDropGoods();
                    dropGoods.nGoodsID = uint.Parse(fileds[4 + j * 2]);
                    dropGoods.nCount = uint.Parse(fileds[5 + j * 2]);
                    data.rewardList.Add(dropGoods); 
                }

                // The outer and inner dictionaries are created on first use, and rows keep file
                // order within each group.
                if (dicTypeItem.ContainsKey(data.rankType))
                {
                    if (dicTypeItem[data.rankType].ContainsKey(data.rewardType))
                    {
                        dicTypeItem[data.rankType][data.rewardType].Add(data);
                    }
                    else
                    {
                        List<RankRewardData> list = new List<RankRewardData>();
                        list.Add(data);
                        dicTypeItem[data.rankType].Add(data.rewardType, list);
                    }
                }
                else
                {
                    Dictionary<byte, List<RankRewardData>> dic = new Dictionary<byte, List<RankRewardData>>();
                    dicTypeItem.Add(data.rankType, dic);
                    List<RankRewardData> list = new List<RankRewardData>();
                    list.Add(data);
                    dicTypeItem[data.rankType].Add(data.rewardType, list);
                }
            }
        }
    }

    /// <summary>
    /// Returns null when either the rank type or the reward type is missing. Otherwise it returns
    /// the cached list itself, so changes the caller makes to it affect later lookups.
    /// </summary>
    public List<RankRewardData> GetRewardItemList(BaseDef.eRankType rankType, byte rewardType)
    {
        Dictionary<byte, List<RankRewardData>> dic = null;
        List<RankRewardData> list = null;
        dicTypeItem.TryGetValue(rankType, out dic);
        if (dic != null)
        {
            dic.TryGetValue(rewardType, out list);
        }
        return list;
    }

    public void AddRankReward(List<RankRewardData> list)
    {
        if (list == null || list.Count <= 0)
            return;

        // The group key comes only from the first element, and the other elements' types are not
        // checked.
        BaseDef.eRankType rankType = list[0].rankType;
        byte rewardType = list[0].rewardType;

        if (dicTypeItem.ContainsKey(rankType))
        {
            if (dicTypeItem[rankType].ContainsKey(rewardType))
            {
                // The existing group is replaced as a whole, not merged.
                dicTypeItem[rankType][rewardType] = list;
            }
            else
            {
                dicTypeItem[rankType].Add(rewardType, list);
            }
        }
        else
        {
            Dictionary<byte, List<RankRewardData>> dic = new Dictionary<byte, List<RankRewardData>>();
            dic.Add(rewardType, list);
            dicTypeItem.Add(rankType, dic);
        }
    }

    /// <summary>
    /// An unknown type yields a default-valued RankTypeData, because TryGetValue sets the out value
    /// to default on a miss.
    /// </summary>
    public RankTypeData GetTarRankTypeData(string type)
    {
        RankTypeData typeData;
        dicRankTypeData.TryGetValue(type, out typeData);
        return typeData;
    }
}
}
