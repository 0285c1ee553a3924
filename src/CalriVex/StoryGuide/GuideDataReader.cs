/*
 * Parses the Guide table into GuideData objects keyed by guide ID and answers lookups by guide ID,
 * by target and guide type, and whether a dungeon needs its campaign guide. The table is
 * line-based: a "#" row opens a guide and each following "@" row appends one step to it, so step
 * rows depend on row order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text.RegularExpressions;
using System.Globalization;

namespace CalriVex
{
    public class GuideDataReader : Singleton<GuideDataReader>
    {
        private Dictionary<int, GuideData> dicGuide;
        // 构造中初始化
        public GuideDataReader()
        {
            dicGuide = new Dictionary<int, GuideData>();
        }
        public void Load()
        {
            if (dicGuide.Count > 0)
                return;

            dicGuide.Clear();

            //把数据读入内存
            TextAsset asset = ResourcesManager.GetInstance().Load("Data/Guide") as TextAsset;

            string[] rows = asset.text.Split('\n');

            //循环方式读取
            GuideData guide = null;

            // guide carries the most recent "#" row across iterations; an "@" row before any "#"
            // row dereferences null and throws.
            for (int i = 0; i < rows.Length; ++i)
            {
                rows[i] = rows[i].Trim();
                if (string.IsNullOrEmpty(rows[i]))
                    continue;

                string[] values = Regex.Split(rows[i], "\\s+");

                if (rows[i].StartsWith("#")) //#表示是guide对象
                {
                    guide = new GuideData();
                    guide.nGuideID = int.Parse(values[1]);
                    guide.cGuideType = byte.Parse(values[2]);
                    guide.nTargetID = int.Parse(values[3]);

                    // A repeated guide ID throws from Dictionary.Add.
                    dicGuide.Add(guide.nGuideID, guide);
                }
                else if (rows[i].StartsWith("@"))//@表示GuideItem
                {
                    GuideData.GuideDataItem item = new GuideData.GuideDataItem();

                    item.strUIPage = values[1];
                    item.strBtnPath = values[2];

                    // strBtn keeps only the last path segment: for "Panel/Grid/BtnOk" the index is
                    // 10, then 11, giving "BtnOk". A path with no slash maps -1 to 0 and keeps the
                    // whole string.
                    int index = item.strBtnPath.LastIndexOf("/");
                    index = index == -1 ? 0 : index + 1;

                    item.strBtn = item.strBtnPath.Substring(index);

                    item.arrowPos = CloverUtils.String2Vector3(values[3]);
                    item.arrowEuler = CloverUtils.String2Vector3(values[4]);

                    item.textPos = CloverUtils.String2Vector3(values[5]);
                    item.strText = StringUtil.GetInstance().GetString(36u, uint.Parse(values[6]));

                    item.girlPos = CloverUtils.String2Vector3(values[7]);

                    // The camera path depends on the page: two pages use their own cameras and
                    // every other page uses the UIRoot camera.
                    if (item.strUIPage == "BattleCardUI")
                    {
                        item.strCamera = "BattleCardUI/3DUI/3DUICamera";
                    }
                    else if (item.strUIPage == "Hire3DPage")
                    {
                        item.strCamera = "Hire3DPage/Camera";
                    }
                    else
                    {
                        item.strCamera = "UIRoot/Camera";
                    }

                    // The delay column is optional, so a row of eight or fewer tokens gets 0;
                    // InvariantCulture reads "0.5" the same under any locale.
                    if (values.Length <= 8)
                    {
                        item.fDely = 0;
                    }
                    else
                    {
                        item.fDely = float.Parse(values[8], CultureInfo.InvariantCulture);
                    }

                    guide.listGuidData.Add(item);
                }
            }
        }

        // 外部用于获取GUIDEID
        public GuideData GetGuideData(int nID, BaseDef.GUIDE_TYPE type)
        {
            // Linear scan that returns the first guide, in enumeration order, whose target and
            // type both match, or null if none does.
            foreach (var v in dicGuide)
            {
                if (nID == v.Value.nTargetID && (byte)type == v.Value.cGuideType)
                {
                    return v.Value;
                }
            }

            return null;
        }


        // 外部用于获取GUIDEID
        public GuideData GetGuideDataByGuideID(int nGuideID, BaseDef.GUIDE_TYPE type)
        {
            // Direct key lookup, but a guide of a different type still yields null.
            if (dicGuide.ContainsKey(nGuideID) && dicGuide[nGuideID].cGuideType == (byte)type)
            {
                return dicGuide[nGuideID];
            }
            return null;
        }

        public bool CommanderSkillGuide(int nID)
        {
            // Checks only that a guide with this ID exists, not its type.
            return dicGuide.ContainsKey(nID);
        }

        public bool ReliefSkillGuide(int nID)
        {
            return dicGuide.ContainsKey(nID);
        }

        public bool IsTagDungeonNeedGuide(DungeonData dd)
        {
            // True only when the next dungeon exists, its cState is 0 or below, and a campaign
            // guide targets this dungeon.
            DungeonData nextDD = DungeonDataReader.GetInstance().GetDungeonData(dd.nextID);
            if (nextDD == null)
                return false;

            foreach(var v in dicGuide.Values)
            {
                if(v.nTargetID == dd.ID && v.cGuideType == (byte)BaseDef.GUIDE_TYPE.GUIDE_CAMPAIGN && nextDD.cState <= 0)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
