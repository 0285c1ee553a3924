/*
 * Loads three whitespace-separated tables through the resource manager into keyed dictionaries and
 * answers eligibility checks against the main player. Load fills the recruit table and then calls
 * LoadAdjutant and LoadRobHgirl, so every lookup depends on Load having run first; the
 * dictionaries are never cleared, so a second Load throws on duplicate keys. CanGetAdjutant and
 * GetOpenCondition compare table thresholds with the player's level, military rank, VIP,
 * first-charge state, dungeon progress and borderland state. HasFreeTimes4Conscription reads the
 * conscription record, which is filled elsewhere and flagged with isQuestConscription.
 */
namespace CalriVex
{
  using System;
  using System.Text;
  using System.Text.RegularExpressions;
  using System.Collections.Generic;
  using UnityEngine;

  public class tagRecuitData
  {
    public ushort     uTroopID               = 0;
    public List<BaseDef.tagDropGoods> listGoods = new List<BaseDef.tagDropGoods>();
    public ushort     uPlayerLevel           = 0;
    public ushort     uMilitaryRank          = 0;
    public byte       cVip                   = 0;
    public int        nChapterID             = 0;
    public ushort     wMaxOwnCount           = 0;
  }

  public class ConscriptionData
  {
    public ConscriptionData()
    {
      isQuestConscription = false;
    }
    public bool isQuestConscription = false;
    public byte state4C;
    public short leftTime4B = 0;
    public DateTime nextFreeTime4B;
    public DateTime nextFreeTime4C;
    public ushort needTime4Surprise = 0;
  }

  public class tagRobHgirl
  {
    public ushort     posID;
    public ushort     uPlayerLevel           = 0;
    public ushort     uMilitaryRank          = 0;
    public byte       cVip                   = 0;
    public byte       landsID                = 0;
    public short      uBoxLvl                = 0;
    public ushort     addTime                = 0;
  }

  public class tagAdjutant
  {
    public uint       uID;
    public ushort     uPlayerLevel = 0;
    public ushort     uMilitaryRank = 0;
    public int        nChapterID = 0;
    public ushort     uVipLvl = 0;
    public short      uBoxLvl = 0;  // 宝箱,-1表示不显示
  }

  public class RecruitReader : Singleton<RecruitReader>
  {
    public Dictionary<ushort, tagRecuitData> dicRecuit  = new Dictionary<ushort, tagRecuitData>();
    public Dictionary<uint, tagAdjutant> dicAdjutant = new Dictionary<uint, tagAdjutant>();
    /// <summary>
    /// Keyed by slot position, which LoadRobHgirl parses as a byte, so keys stay within 0-255.
    /// </summary>
    public Dictionary<ushort, tagRobHgirl> dicRobOpenNeed = new Dictionary<ushort, tagRobHgirl>();
    public ConscriptionData conscription = new ConscriptionData();

    public void Load()
    {
      string filePath = "data/recruit_c";
      TextAsset txt = ResourcesManager.GetInstance().Load(filePath) as TextAsset;
      string[] lines = txt.text.Split('\n');
      for (int i = 0; i < lines.Length; i++)
      {
        // Trimming first stops a trailing '\r' or indentation from breaking the '#' test or the
        // last numeric field; only '#' lines are data, with parms[0] as the marker token.
        lines[i] = lines[i].Trim();
        if (string.IsNullOrEmpty(lines[i]) || !lines[i].StartsWith("#"))
        {
          continue;
        }
        string[] parms = Regex.Split(lines[i], "\\s+");

        tagRecuitData stRecuit = new tagRecuitData();
        stRecuit.uTroopID = ushort.Parse(parms[1]);
        stRecuit.uPlayerLevel = ushort.Parse(parms[2]);
        stRecuit.uMilitaryRank = ushort.Parse(parms[3]);
        stRecuit.cVip = byte.Parse(parms[4]);
        stRecuit.nChapterID = int.Parse(parms[5]);
        stRecuit.wMaxOwnCount = ushort.Parse(parms[6]);
        // Goods pairs follow the count from index 8. Example: "# 5 10 2 0 3 1 2 100 1 200 3" gives
        // troop 5, level 10, rank 2, VIP 0, chapter 3, max own 1, then goods (100,1) at indices
        // 8-9 and (200,3) at 10-11. A count larger than the pairs present throws
        // IndexOutOfRangeException.
        int count = int.Parse(parms[7]);
        for (int c = 0; c < count; ++c)
        {
          int pos = 8 + c * 2;
          BaseDef.tagDropGoods stGoods = new BaseDef.tagDropGoods();
          stGoods.nGoodsID = uint.Parse(parms[pos]);
          stGoods.nCount = uint.Parse(parms[pos + 1]);
          stRecuit.listGoods.Add(stGoods);
        }

        // A repeated troop ID makes Add throw ArgumentException, which stops the rest of the load.
        dicRecuit.Add(stRecuit.uTroopID, stRecuit);
      }

      LoadAdjutant();
      LoadRobHgirl();
    }

    /// <summary>
    /// Same layout as the recruit table: '#' lines with six fields from index 1 and no goods list.
    /// </summary>
    private void LoadAdjutant()
    {
      string filePath = "data/Adjutant";
      TextAsset text = ResourcesManager.GetInstance().Load(filePath) as TextAsset;
      string[] lines = text.text.Split('\n');
      for (int i = 0; i < lines.Length; i++)
      {
        lines[i] = lines[i].Trim();
        if (string.IsNullOrEmpty(lines[i]) || !lines[i].StartsWith("#"))
        {
          continue;
        }
        string[] parms = Regex.Split(lines[i], "\\s+");

        tagAdjutant stRecuit = new tagAdjutant();
        stRecuit.uID = uint.Parse(parms[1]);
        stRecuit.uPlayerLevel = ushort.Parse(parms[2]);
        stRecuit.uMilitaryRank = ushort.Parse(parms[3]);
        stRecuit.nChapterID = int.Parse(parms[4]);
        stRecuit.uVipLvl = ushort.Parse(parms[5]);
        stRecuit.uBoxLvl = short.Parse(parms[6]);

        dicAdjutant.Add(stRecuit.uID, stRecuit);
      }
    }

    public void LoadRobHgirl()
    {
      string filePath = "data/RobHgirl";
      TextAsset text = ResourcesManager.GetInstance().Load(filePath) as TextAsset;
      string[] lines = text.text.Split('\n');
      for (int i = 0; i < lines.Length; i++)
      {
        lines[i] = lines[i].Trim();
        // Unlike the other two tables, '#' lines are skipped here and data starts at parms[0].
        if (string.IsNullOrEmpty(lines[i]) || lines[i].StartsWith("#"))
        {
          continue;
        }
        string[] parms = Regex.Split(lines[i], "\\s+");

        tagRobHgirl stRobHgirl = new tagRobHgirl();
        // Parsed as a byte, so a position above 255 throws OverflowException.
        stRobHgirl.posID = byte.Parse(parms[0]);
        stRobHgirl.uPlayerLevel = ushort.Parse(parms[1]);
        stRobHgirl.uMilitaryRank = ushort.Parse(parms[2]);
        stRobHgirl.cVip = byte.Parse(parms[3]);
        stRobHgirl.uBoxLvl = short.Parse(parms[4]);
        stRobHgirl.landsID = byte.Parse(parms[5]);
        stRobHgirl.addTime = ushort.Parse(parms[6]);

        dicRobOpenNeed.Add(stRobHgirl.posID, stRobHgirl);
      } // End of for i

    }

    /// <summary>
    /// Returns null for an unknown ID instead of throwing.
    /// </summary>
    public tagRecuitData FindRecuit(ushort uID)
    {
      if (dicRecuit.ContainsKey(uID))
      {
        return dicRecuit[uID];
      }

      return null;
    }

    /// <summary>
    /// Checks run in order and the first failure returns false: already holding an equip matching
    /// uID, level, rank or VIP below the thresholds, an unfinished required chapter, then the box
    /// requirement.
    /// </summary>
    public bool CanGetAdjutant(tagAdjutant stAdj)
    {
      if (stAdj == null)
      {
        return false;
      }

      MainPlayer player = Game.GetInstance().mainShape;

      tagGoods pEquip = player.FilterEquip(stAdj.uID);
      if (pEquip != null)
      {
        return false;
      }

      if (player.tagPPty.wLevel < stAdj.uPlayerLevel || player.tagPPty.wMilitaryRank < stAdj.uMilitaryRank || player.tagPPty.wVIP < stAdj.uVipLvl)
      {
        return false;
      }

      if (stAdj.nChapterID > 0 && !Singleton<DungeonDataReader>.GetInstance().IsCompleteDungeon(stAdj.nChapterID))
      {
        return false;
      }

      // A positive box level needs the matching VIP entry with bBuy of at least 2; zero needs
      // firstChargeState of at least 2; a negative level such as -1 skips this check.
      if (stAdj.uBoxLvl > 0)
      {
        tagVIP vipInfo = Singleton<QuestManager>.GetInstance().FindVip((ushort)stAdj.uBoxLvl);
        if (vipInfo.bBuy < 2)
        {
          return false;
        }
      }
      else if (stAdj.uBoxLvl == 0 && player.firstChargeState < 2)
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// True as soon as any adjutant passes; false for an empty table.
    /// </summary>
    public bool CanGetAdjutant()
    {
      foreach (KeyValuePair<uint, tagAdjutant> pair in dicAdjutant)
      {
        if (CanGetAdjutant(pair.Value))
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// isOpen is only ever set to false, so the caller must set it to true beforehand; posTimes is
    /// written only when the slot exists. Each failed condition appends its text, so an empty
    /// result with isOpen unchanged means the slot is open.
    /// </summary>
    public string GetOpenCondition(byte posID, ref bool isOpen, ref ushort posTimes)
    {
      string rt = "";
      tagRobHgirl rob = null;
      if (dicRobOpenNeed.ContainsKey(posID))
      {
        dicRobOpenNeed.TryGetValue(posID, out rob);
      } else
      {
        // An unknown position closes the slot and returns a fixed message without touching
        // posTimes.
        Debug.Log("配置中没有位置为" + posID + "的栏位配置!");
        isOpen = false;
        return StringUtil.GetInstance().GetString(14, 853);
      }

      posTimes = rob.addTime;

      if (rob.uPlayerLevel > 0 && Game.GetInstance().mainShape.tagPPty.wLevel < rob.uPlayerLevel)
      {
        rt = rt + StringUtil.GetInstance().GetString(14, 854) + rob.uPlayerLevel;
        isOpen = false;
      }
      if (rob.uMilitaryRank > 0 && Game.GetInstance().mainShape.tagPPty.wMilitaryRank < rob.uMilitaryRank)
      {
        rt = rt + StringUtil.GetInstance().GetString(14, 855) + StringUtil.GetInstance().GetString(3, (uint)(rob.uMilitaryRank));
        isOpen = false;
      }
      if (rob.cVip > 0 && Game.GetInstance().mainShape.tagPPty.wVIP < rob.cVip)
      {
        rt = rt + StringUtil.GetInstance().GetString(14, 856) + rob.cVip;
        isOpen = false;
      }
      // -1 skips the box check; 0 requires firstChargeState of at least 2; any positive level
      // closes the slot and adds a message formatted with that level.
      if (rob.uBoxLvl > -1)
      {
        if (rob.uBoxLvl == 0)
        {//首充礼包
          if (Game.GetInstance().mainShape.firstChargeState < 2)
          {
            rt+= StringUtil.GetInstance().GetString(14, 857);
            isOpen = false;
          }
        } else
        {
          rt += string.Format(StringUtil.GetInstance().GetString(14, 858), rob.uBoxLvl);
          isOpen = false;
        }
      }
      // The borderland must have cState 1; otherwise its name is appended to the conditions.
      if (rob.landsID > 0)
      {
        BorderlandsData bord = Singleton<BorderlandsReader>.GetInstance().GetBorderData(rob.landsID);
        if (bord.cState != 1)
        {
          rt = rt + StringUtil.GetInstance().GetString(14, 859) + bord.strName;
          isOpen = false;
        }
      }

      return rt;
    }

    /// <summary>
    /// Returns false until the conscription record is flagged as requested. The 4C timer alone is
    /// enough once reached; the 4B timer counts only while leftTime4B is positive. Example:
    /// nextFreeTime4C 30 s ahead, leftTime4B 2 and nextFreeTime4B 10 s past gives true; with
    /// leftTime4B 0 it gives false.
    /// </summary>
    public bool HasFreeTimes4Conscription()
    {
      if (!conscription.isQuestConscription)
      {
        Debug.Log("还没有申请征兵数据，现在还不可以检测这个条件！");
        return false;
      }
      TimeSpan timespan = conscription.nextFreeTime4C - Game.GetInstance().GetServerTime();
      if (timespan.TotalSeconds <= 0)
      {
        return true;
      }
      if (conscription.leftTime4B > 0)
      {
        timespan = conscription.nextFreeTime4B - Game.GetInstance().GetServerTime();
        if (timespan <= new TimeSpan(0))
        {
          return true;
        }
      }
      return false;
    }
  } ///End of class
} ///End of namespace
