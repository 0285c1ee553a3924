/*
 * Loads a whitespace-separated text table of atlas entries into three lists by type, and tracks
 * the atlas buff IDs the player holds so their effects can be applied to troops. Load turns each
 * line into a TagAtlas. Type 0 rows keep one value and go to the troop list, and type 2 rows keep
 * one value and go to the goods list. Type 1 rows keep a channel list and go to the equip list,
 * while any other type keeps a channel list and also goes to the goods list. DecordMsg replaces
 * the held buff IDs from a server message and AddAtlasBuff appends one; both push the buff onto
 * the troops in the main shape's troop map.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using USocket.Messages;

namespace CalriVex
{
    /// <summary>
    /// One parsed table row: Index is the first column, Type chooses the list it joins, Value1 is
    /// filled only for types 0 and 2, and ChannelList is filled for every other type.
    /// </summary>
    public class TagAtlas
    {
        public uint Index;
        public byte Type;
        public uint Value1;
        public uint Value2;
        public List<uint> ChannelList;
    }

    public class GameAtlasManeger : Singleton<GameAtlasManeger>
    {
        List<TagAtlas> GameAtlasEquipList = new List<TagAtlas>();
        List<TagAtlas> GameAtlasGoodsList = new List<TagAtlas>();
        List<TagAtlas> GameAtlasTroopList = new List<TagAtlas>();
        /// <summary>
        /// Buff IDs the player holds, in arrival order; neither DecordMsg nor AddAtlasBuff checks
        /// for duplicates, so an ID added twice is counted twice by the sum methods.
        /// </summary>
        List<uint> AtlasBuuffList = new List<uint>();

        public GameAtlasManeger()
        {
            
        }

        public void Load()
        {
            GameAtlasEquipList.Clear();
            GameAtlasGoodsList.Clear();

            TextAsset textAsset = ResourcesManager.GetInstance().Load("Data/GameAtlas") as TextAsset;
            // A CRLF line ends in '\r', which the whitespace split turns into a trailing empty
            // token; only the first 3 + count tokens are read, so that token is never parsed.
            string[] strline = textAsset.text.Split('\n');
            for (int i = 0; i < strline.Length; i++)
            {
                if (string.IsNullOrEmpty(strline[i]))
                {
                    continue;
                }
                // Example: "5 1 2 10 20" gives Index 5, Type 1, count 2 and ChannelList [10, 20],
                // and the row joins the equip list.
                string[] strnewline = Regex.Split(strline[i], "\\s+");
                TagAtlas  tagTmp = new TagAtlas();
                tagTmp.ChannelList = new List<uint>();
                tagTmp.Index = uint.Parse(strnewline[0]);
                tagTmp.Type = byte.Parse(strnewline[1]);
                // The count column is read on every row but only drives the loop for channel
                // types; single-value rows still need it present so Value1 stays in column 3.
                ushort nCount = ushort.Parse(strnewline[2]);
                if (tagTmp.Type == 0 || tagTmp.Type ==2)
                {
                    tagTmp.Value1 = uint.Parse(strnewline[3]);
                }
                else
                {
                    int newIndex = 3;
                    for (int j = 0; j < nCount; j++)
                    {
                        // A missing or malformed channel token is logged and skipped, and newIndex
                        // still advances, so the tokens after it keep their positions.
                        try
                        {
                            uint Channel = uint.Parse(strnewline[newIndex]);
                            tagTmp.ChannelList.Add(Channel);
                        }
                        catch
                        {
                            DebugUtil.GetInstance().Log("items Error!!!:" + newIndex.ToString() + "  " + nCount.ToString() + "  " + (newIndex < strnewline.Length ? strnewline[newIndex] : ""));
                        }
                        newIndex++;
                    }
                }
                if (tagTmp.Type==0)
                {
                    GameAtlasTroopList.Add(tagTmp);
                }
                else if (tagTmp.Type==1)
                {
                    GameAtlasEquipList.Add(tagTmp);
                }
                else
                {
                    GameAtlasGoodsList.Add(tagTmp);
                }
            }
        }

        /// <summary>
        /// Scans the whole list without stopping, so if indexes repeat the last match wins; with no
        /// match it returns a new TagAtlas with Index 0 and no channel list.
        /// </summary>
        public TagAtlas FindGoodsChannel(uint Index)
        {
            TagAtlas tagTmp = new TagAtlas();
            tagTmp.Index = 0;
            foreach (TagAtlas tagTmp2 in GameAtlasGoodsList)
            {
                if (tagTmp2.Index == Index)
                {
                    tagTmp = tagTmp2;
                }
            }
            return tagTmp;
        }

        public TagAtlas FindEquipChannel(uint Index)
        {
            TagAtlas tagTmp = new TagAtlas();
            tagTmp.Index = 0;
            foreach (TagAtlas tagTmp2 in GameAtlasEquipList)
            {
                if (tagTmp2.Index == Index)
                {
                    tagTmp = tagTmp2;
                }
            }
            return tagTmp;
        }
        /// <summary>
        /// The getters hand out the live lists, so a caller that changes one changes the manager's
        /// data.
        /// </summary>
        public List<TagAtlas> GetAtlasEquipList()
        {
            return GameAtlasEquipList; 
        }
        public List<TagAtlas> GetAtlasGoodsList()
        {
            return GameAtlasGoodsList;
        }
        public List<TagAtlas> GetAtlasTroopList()
        {
            return GameAtlasTroopList;
        }
        /// <summary>
        /// Returns Value1 of the first troop row with this index, or 0 when none matches.
        /// </summary>
        public uint GetTroopBuff(uint TroopId)
        {
            foreach (TagAtlas tagTmp in GameAtlasTroopList)
            {
                if (TroopId==tagTmp.Index)
                {
                    return tagTmp.Value1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Sums the values of held buffs whose effect type matches, skipping IDs the buff reader
        /// does not know; each value is cast to uint before it is added.
        /// </summary>
        public uint GetAdBuffValueByType(uint Type)
        {
            uint dwValue = 0;
            foreach (uint nBufId in AtlasBuuffList)
            {
                BuffData buff = Singleton<BuffReader>.GetInstance().GetBuff(nBufId);
                if (null == buff) continue;
                if (buff.effectType == Type)
                    dwValue += (uint)buff.value;
            }
            return dwValue;
        }
        /// <summary>
        /// Same sum kept as float with no cast; bFloat only selects this overload and is not read.
        /// </summary>
        public float GetAdBuffValueByType(uint Type,bool bFloat)
        {
            float dwValue = 0;
            foreach (uint nBufId in AtlasBuuffList)
            {
                BuffData buff = Singleton<BuffReader>.GetInstance().GetBuff(nBufId);
                if (null == buff) continue;
                if (buff.effectType == Type)
                    dwValue += buff.value;
            }
            return dwValue;
        }
        /// <summary>
        /// Message layout is a ushort count followed by that many uint buff IDs; the list is
        /// cleared first so the message replaces the held set, and bShowFight stays false while the
        /// buffs are applied.
        /// </summary>
        public void DecordMsg(UMessage msg)
        {
            AtlasBuuffList.Clear();
            ushort wNums = msg.ReaduShort();
            CloverUtils.bShowFight = false;
            for (ushort i = 0; i < wNums; i++)
            {
                uint idBuff = msg.ReadUInt();
                AtlasBuuffList.Add(idBuff);
                AddBuffForTroop(idBuff);
            }
            CloverUtils.bShowFight = true;
        }

        /// <summary>
        /// Appends one buff, applies it to the current troops and shows a tip.
        /// </summary>
        public void AddAtlasBuff(uint BuffId)
        {
            AtlasBuuffList.Add(BuffId);
            AddBuffForTroop(BuffId);
            Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 24));
        }

        public bool IsGetBuff(uint BuffId)
        {
            foreach (uint nBufId in AtlasBuuffList)
            {
                if (nBufId == BuffId) return true;
            }
            return false;
        }
        /// <summary>
        /// A troop with no atlas row maps to buff 0, so this is true for it only if buff 0 is held.
        /// </summary>
        public bool IsGetTroop(ushort TroopId)
        {
            uint nBuffId = GetTroopBuff(TroopId);
            return IsGetBuff(nBuffId);
        }

        /// <summary>
        /// Applies one buff to each troop in the main shape's map at call time; the buff is passed
        /// on even when the reader returns null.
        /// </summary>
        private void AddBuffForTroop(uint BuffId)
        {
            foreach (KeyValuePair<Guid, TroopSelf> kv in Game.GetInstance().mainShape.m_mapTroop)
            {
                BuffData buff = Singleton<BuffReader>.GetInstance().GetBuff(BuffId);
                (kv.Value).CalcBuff4FightPro(true, buff);
            }
        }
        /// <summary>
        /// Applies every held buff to one troop, for troops that were not in the map when DecordMsg
        /// or AddAtlasBuff ran.
        /// </summary>
        public void AddAllBuffForTroop(TroopSelf pTroop)
        {
            foreach (uint nBufId in AtlasBuuffList)
            {
                BuffData buff = Singleton<BuffReader>.GetInstance().GetBuff(nBufId);
                pTroop.CalcBuff4FightPro(true, buff);
            }
        }
    }
}
