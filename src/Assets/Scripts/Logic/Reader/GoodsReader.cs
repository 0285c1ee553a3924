/*
 * Reads client configuration from text assets. DataReader loads the goods-use table, GlobalConfig
 * loads named global settings and the server list, and ServerData, GoodsUse and LevelupData are
 * the plain records these carry. GlobalConfig.Load matches the first word of each line against a
 * fixed set of keys and stores the second word. For some keys it writes into the War3,
 * PVPDataReader and Platform singletons instead, so those values are set only after Load has run.
 * Server rows come from either a passed-in string or the Data/ServerList asset, whichever loads
 * first, and are then looked up by IP, ID or name.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Globalization;
using System;

using UnityEngine;

using CalriVex;

namespace CalriVex
{
    /// <summary>
    /// One goods-use row holds dwMin and dwMax, then a path, a UI id string and a page index, all
    /// taken as they appear in the table.
    /// </summary>
    public class GoodsUse
    {
        public uint dwMin;
        public uint dwMax;
        public string strPath;
        public string strUIId;
        public int nPageIndex;
    }

    // 道具表读取
    public class DataReader : Singleton<DataReader>
    {
        public List<GoodsUse> listGoodsUse;

        public DataReader()
        {
            listGoodsUse = new List<GoodsUse>();
        }

        public void Load()
        {
            // 避免重复加载
            if(listGoodsUse.Count > 0)
            {
                return;
            }


            TextAsset text = ResourcesManager.GetInstance().Load("Data/GoodsUse") as TextAsset;
            string[] line = text.text.Split('\n');
            for (int i = 0; i < line.Length; i++)
            {
                line[i] = line[i].Trim();

                if (string.IsNullOrEmpty(line[i]))
                {
                    continue;
                }

                if (line[i].StartsWith("#") == false)
                {
                    continue;
                }

                // Row layout is marker, min, max, path, UI id and page index. Path and UI id
                // cannot contain spaces because the row is split on whitespace.
                string[] data = Regex.Split(line[i], @"\s+");
                GoodsUse gData = new GoodsUse();
                gData.dwMin = uint.Parse(data[1]);
                gData.dwMax = uint.Parse(data[2]);
                gData.strPath = data[3];
                gData.strUIId = data[4];
                gData.nPageIndex = int.Parse(data[5]);

                listGoodsUse.Add(gData);
            }
        }
    }

    #region 服务器选择

    /// <summary>
    /// One selectable server: nID, display name, IP and port, plus a state byte from the last token
    /// of a server row. cState is 0 until a row sets it.
    /// </summary>
    public class ServerData
    {
        public int nID;
        public string strName;
        public string strIP;
        public int nPort;
        public byte cState;
        public ServerData()
        {
            cState = 0;
        }
    }

    #endregion

    /// <summary>
    /// Global settings filled from the Data/globesetup asset. A field whose key is absent from the
    /// file keeps its default, and bVip starts as true from the constructor.
    /// </summary>
    public class GlobalConfig : Singleton<GlobalConfig>
    {
        public string chanel;
        /// <summary>
        /// The file keys differ from these field names: fAtkExtroV1/V2 are read from
        /// fHurtSkillV1/V2, and fCureExtroV1/V2 from fRecoverSkillV1/V2.
        /// </summary>
        public float fAtkExtroV1;
        public float fAtkExtroV2;
        public float fCureExtroV1;
        public float fCureExtroV2;

        /// <summary>
        /// nArmyXPV1, nArmyXPV2 and nArmyXPV3 are read from dwArmyRecoverXP, dwArmyReXPByHurt and
        /// dwArmyReXPPer.
        /// </summary>
        public int nArmyXPV1;
        public int nArmyXPV2;
        public int nArmyXPV3;
        /// <summary>
        /// dwXPV1 is read from dwRoleRecoverXP and dwXPV2 from fRoleRecoverRatio; dwXPInit comes
        /// from its own key.
        /// </summary>
        public uint dwXPV1;
        public float dwXPV2;
        public float dwXPInit;

        public float fPowerHitRatio;
        public float fHitRatio;
        public float fEquipDisReturn_Money;
        public float fEquipDisReturn_Goods;

        public ushort maxLevel4Commander;       // 扮演者等级上限
        public uint maxStrength4Commander;      // 体力上限
        public double timeOfEachRevert;         // 回复体力消耗时间（分）
        public ushort valueOfEachRevert;        // 单次恢复体力
        public ushort treasureMaxLevel;         // 装备强化等级上限
        public ushort FreeTimes4Lottery;        // 每日轮盘免费次数
        public ushort price4VipLottery;         // 轮盘价格
        public ushort price4CreateUnion;        // 创建军团的价格
        public ushort baseComNum;               // 背包碎片寻宝合成至少的数量下限
        public ushort cd4AttackSameUnion;       // 对同一军团进行互动的cd
        public uint unionProtectDefence;        // 军团防务进入保护状态的临界值
        public ushort maxFeed4UnionSBoss;       // 军团内部Boss最大培养次数

        public int ID4BingZhongOpen;            // 部队功能开放关卡ID
        public int ID4ZhuangBeiOpen;            // 背包功能开放关卡ID
        public int ID4FuGuangOpen;              // 副官功能开放关卡ID
        public int ID4ZhiHuiGuangOpen;          // 指挥官功能开放关卡ID
        public int ID4GuYongOpen;               // 雇佣功能开放关卡ID
        public int ID4ResourceOpen;             // 打靶场开放关卡ID
        public int ID4JingJiOpen;               // 竞技场开放关卡ID
        public int ID4HaoYouOpen;               // 好友开放关卡ID
        public int Lv4GateOpen;                 // 爬塔开放玩家等级ID
        public int ID4LingDiOpen;               // 领地开放关卡ID
        public int Lv4WorshipOpen;              // 膜拜开放玩家等级ID
        public int ID4UnionOpen;                // 军团功能开放关卡ID
        public int ID4DailyOpen;                // 日常功能开放关卡ID
        public int ID4TroopTecOpen;             // 科技功能开放关卡ID
        public int ID4Cons1TypeOpen;            // 征兵令功能开放关卡ID
        public int nTeamOpen;                   // 协作关卡ID开放
        public int nFormatOpen;                 // 阵法关卡ID开放

        public int Lv4Strengthen1Open;           // 一键强化开放等级
        public int Lv4DisintegradeOpen;          // 一键分解开放等级

        // 部队征召价格
        public ushort Price4ConscriptionB;  // B类型征召价格
        public ushort Price4ConscriptionC;  // C类型征召价格
        public ushort Price4ConscriptionCTen;// C类型十连征价格

        public List<ServerData> listServer; // 区服列表

        public string UpdateInfoUrl;    // 公告链接路径
        public string strUpdateInfo;    // 公告内容(客户端暂时用不到,暂时不去处理)

        public ushort acceptCodeLimit;  // 接受邀请码要求的等级
        public ushort creatCodeLimit;   // 生成邀请码要求的等级
        public bool bVip;               // 从服务器下载悬赏令VIP权限(目前免费开放，后期可能收费)
        public string adsURL;           // 广告链接
        public GlobalConfig()
        {
            listServer = new List<ServerData>();
            bVip = true;
        }
        /// <summary>
        /// Each non-empty line is split on whitespace. The first word picks the setting and the
        /// second is its value, so a value cannot contain spaces and any later words are ignored.
        /// Lines whose first word matches no case are skipped, including "#" lines. Fields are not
        /// reset first, so running Load again overwrites only the keys present in the file.
        /// </summary>
        public void Load()
        {
            TextAsset text = ResourcesManager.GetInstance().Load("Data/globesetup") as TextAsset;
            string[] line = text.text.Split('\n');
            for(int i = 0; i < line.Length; i ++)
            {
                line[i] = line[i].Trim();
                if(line[i].Length > 0)
                {
                    string[] data = System.Text.RegularExpressions.Regex.Split(line[i], @"\s+");
                    // A matched key must be followed by a value on the same line, or reading
                    // data[1] throws IndexOutOfRangeException.
                    switch (data[0])
                    {
                        case "渠道":
                            chanel = data[1];
                            break;
                        case "dwRoleRecoverXP":
                            dwXPV1 = uint.Parse(data[1]);
                            break;
                        case "fRoleRecoverRatio":
                            // Float and double values are parsed with the invariant culture, so
                            // the file uses '.' as the decimal separator whatever the device
                            // locale.
                            dwXPV2 = float.Parse(data[1], CultureInfo.InvariantCulture);
                            break;
                        case "dwArmyRecoverXP":
                            nArmyXPV1 = int.Parse(data[1]);
                            break;
                        case "dwArmyReXPByHurt":
                            nArmyXPV2 = int.Parse(data[1]);
                            break;
                        case "dwArmyReXPPer":
                            nArmyXPV3 = int.Parse(data[1]);
                            break;
                        case "fRecoverSkillV1":
                            fCureExtroV1 = float.Parse(data[1], CultureInfo.InvariantCulture);
                            break;
                        case "fRecoverSkillV2":
                            fCureExtroV2 = float.Parse(data[1], CultureInfo.InvariantCulture);
                            break;
                        case "fHurtSkillV1":
                            fAtkExtroV1 = float.Parse(data[1], CultureInfo.InvariantCulture);
                            break;
                        case "fHurtSkillV2":
                            fAtkExtroV2 = float.Parse(data[1], CultureInfo.InvariantCulture);
                            break;
                        case "fPowerHitRatio":
                            fPowerHitRatio = float.Parse(data[1], CultureInfo.InvariantCulture);
                            break;
                        case "fHitRatio":
                            fHitRatio = float.Parse(data[1], CultureInfo.InvariantCulture);
                            break;
                        case "初始XP值":
                            dwXPInit = float.Parse(data[1], CultureInfo.InvariantCulture);
                            break;                        
                        case "系统恢复体力上限":
                            maxStrength4Commander = uint.Parse(data[1]);
                            break;
                        case "体力恢复间隔时间(分)":
                            timeOfEachRevert = double.Parse(data[1], CultureInfo.InvariantCulture);
                            break;
                        case "单次体力恢复值":
                            valueOfEachRevert = ushort.Parse(data[1]);
                            break;
                        case "军团防务进入保护状态的保底值":
                            unionProtectDefence = uint.Parse(data[1]);
                            break;
                        case "装备强化上限":
                            treasureMaxLevel = ushort.Parse(data[1]);
                            break;
                        case "轮盘价格":
                            price4VipLottery = ushort.Parse(data[1]);
                            break;
                        case "寻宝碎片合成的所需碎片数量":
                            baseComNum = ushort.Parse(data[1]);
                            break;
                        case "对同一个军团进行互动的cd时间":
                            cd4AttackSameUnion = ushort.Parse(data[1]);
                            break;
                        case "军团内部Boss最大培养次数":
                            maxFeed4UnionSBoss = ushort.Parse(data[1]);
                            break;
                        case "部队按钮开放关卡ID":
                            ID4BingZhongOpen = int.Parse(data[1]);
                            break;
                        case "背包按钮开放关卡ID":
                            ID4ZhuangBeiOpen = int.Parse(data[1]);
                            break;
                        case "副官按钮开放关卡ID":
                            ID4FuGuangOpen = int.Parse(data[1]);
                            break;
                        case "指挥官按钮开放关卡ID":
                            ID4ZhiHuiGuangOpen = int.Parse(data[1]);
                            break;
                        case "雇佣按钮开放关卡ID":
                            ID4GuYongOpen = int.Parse(data[1]);
                            break;
                        case "打靶场按钮开放关卡ID":
                            ID4ResourceOpen = int.Parse(data[1]);
                            break;
                        case "竞技按钮开放关卡ID":
                            ID4JingJiOpen = int.Parse(data[1]);
                            break;
                        case "好友按钮开放关卡ID":
                            ID4HaoYouOpen = int.Parse(data[1]);
                            break;
                        case "爬塔开放等级":
                            Lv4GateOpen = int.Parse(data[1]);
                            break;
                        case "领地按钮开放关卡ID":
                            ID4LingDiOpen = int.Parse(data[1]);
                            break;
                        case "膜拜开放等级":
                            Lv4WorshipOpen = int.Parse(data[1]);
                            break;
                        case "军团按钮开放关卡ID":
                            ID4UnionOpen = int.Parse(data[1]);
                            break;
                        case "日常按钮开放关卡ID":
                            ID4DailyOpen = int.Parse(data[1]);
                            break;
                        case "B类型付费征兵价格":
                            Price4ConscriptionB = ushort.Parse(data[1]);
                            break;
                        case "C类型付费征兵价格":
                            Price4ConscriptionC = ushort.Parse(data[1]);
                            break;
                        case "C类型十连征价格":
                            Price4ConscriptionCTen = ushort.Parse(data[1]);
                            break;
                        case "每日轮盘免费次数":
                            FreeTimes4Lottery = ushort.Parse(data[1]);
                            break;
                        case "科技功能开放关卡ID":
                            ID4TroopTecOpen = int.Parse(data[1]);
                            break;
                        case "军团Boss攻击次数下限":
                            // The army boss and harassment bounds go into the War3 singleton
                            // rather than into this class.
                            Singleton<War3>.GetInstance().baLower = int.Parse(data[1]);
                            break;
                        case "军团Boss攻击次数上限":
                            Singleton<War3>.GetInstance().baUpper = int.Parse(data[1]);
                            break;
                        case "军团Boss出手时间下限":
                            Singleton<War3>.GetInstance().bgLower = float.Parse(data[1], CultureInfo.InvariantCulture);
                            break;
                        case "军团Boss出手时间上限":
                            Singleton<War3>.GetInstance().bgUpper = float.Parse(data[1], CultureInfo.InvariantCulture);
                            break;
                        case "军团骚扰攻击次数下限":
                            Singleton<War3>.GetInstance().spaLower = int.Parse(data[1]);
                            break;
                        case "军团骚扰攻击次数上限":
                            Singleton<War3>.GetInstance().spaUpper = int.Parse(data[1]);
                            break;
                        case "军团骚扰出手间隔下限":
                            Singleton<War3>.GetInstance().spgLower = float.Parse(data[1], CultureInfo.InvariantCulture);
                            break;
                        case "军团骚扰出手间隔上限":
                            Singleton<War3>.GetInstance().spgUpper = float.Parse(data[1], CultureInfo.InvariantCulture);
                            break;
                        case "征兵令功能开放关卡ID":
                            ID4Cons1TypeOpen = int.Parse(data[1]);
                            break;
                        case "物品分解返还金币的比例":
                            fEquipDisReturn_Money = float.Parse(data[1], CultureInfo.InvariantCulture);
                            break;
                        case "物品分解返还道具的比例":
                            fEquipDisReturn_Goods = float.Parse(data[1], CultureInfo.InvariantCulture);
                            break;
                        case "竞技场付费清CD的最小时间(分钟)":
                            // The arena CD settings are stored on PVPDataReader, not here.
                            Singleton<PVPDataReader>.GetInstance().maxFreePVPCD = int.Parse(data[1]);
                            break;
                        case "竞技场清CD价格":
                            Singleton<PVPDataReader>.GetInstance().Price4EraseCD = ushort.Parse(data[1]);
                            break;
                        case "当前登录平台":
                            // Enum.Parse needs the exact, case-sensitive PlatformType member name
                            // and throws ArgumentException for any other text.
                            Platform.GetInstance().pType = (PlatformType)Enum.Parse(typeof(PlatformType), data[1]);
                            break;
                        case "一键强化等级限制":
                            Lv4Strengthen1Open = int.Parse(data[1]);
                            break;
                        case "一键分解等级限制":
                            Lv4DisintegradeOpen = int.Parse(data[1]);
                            break;
                        case "创建军团的价格":
                            price4CreateUnion = ushort.Parse(data[1]);
                            break;
                        case "公告链接":
                            UpdateInfoUrl = data[1];
                            break;
                        case "协作开放关卡ID":
                            nTeamOpen = int.Parse(data[1]);
                            break;
                        case "阵法开放管卡ID":
                            nFormatOpen = int.Parse(data[1]);
                            break;
                        case "生成邀请码等级限制":
                            creatCodeLimit = ushort.Parse(data[1]);
                            break;
                        case "绑定邀请码等级限制":
                            acceptCodeLimit = ushort.Parse(data[1]);
                            break;
                        case "bVip":
                            // bool.Parse accepts "true" or "false" in any letter case and throws
                            // FormatException otherwise.
                            bVip = bool.Parse(data[1]);
                            break;
                        case "登录界面广告打开的URL":
                            adsURL = data[1];
                            break;
                    }
                }
            }
        }
        #region 服务器选择
        /// <summary>
        /// Parses server rows from text already in memory. If the list already holds servers the
        /// call does nothing, so only the first of the two LoadServerList overloads to run fills
        /// it.
        /// </summary>
        public void LoadServerList(string text)
        {
            if (listServer.Count > 0)
                return;

            string[] line = text.Split('\n');
            for (int i = 0; i < line.Length; i++)
            {
                line[i] = line[i].Trim();

                if (string.IsNullOrEmpty(line[i]))
                    continue;

                if (line[i].StartsWith("#") == false)
                    continue;

                // Row layout is marker, ID, name, IP, port, state. A row whose tokens after the
                // marker are 1, S1, an IP, 9000 and 2 gives server 1 named S1 on port 9000 with
                // state 2.
                string[] data = System.Text.RegularExpressions.Regex.Split(line[i], @"\s+");
                ServerData sData = new ServerData();
                sData.nID = int.Parse(data[1]);
                sData.strName = data[2];
                sData.strIP = data[3];
                sData.nPort = int.Parse(data[4]);
                sData.cState = byte.Parse(data[5]);

                listServer.Add(sData);
            }
        }

        // 服务器列表
        public void LoadServerList()
        {
            // Same row format as the string overload, read from the Data/ServerList asset instead.
            if (listServer.Count > 0)
                return;
            TextAsset text = ResourcesManager.GetInstance().Load("Data/ServerList") as TextAsset;
            string[] line = text.text.Split('\n');
            for (int i = 0; i < line.Length; i++)
            {
                line[i] = line[i].Trim();

                if (string.IsNullOrEmpty(line[i]))
                    continue;

                if (line[i].StartsWith("#") == false)
                    continue;

                string[] data = System.Text.RegularExpressions.Regex.Split(line[i], @"\s+");
                ServerData sData = new ServerData();
                sData.nID = int.Parse(data[1]);
                sData.strName = data[2];
                sData.strIP = data[3];
                sData.nPort = int.Parse(data[4]);
                sData.cState = byte.Parse(data[5]);
                
                listServer.Add(sData);
            }
        }
        /// <summary>
        /// Linear search that returns the first server whose IP matches exactly, or null.
        /// </summary>
        public ServerData GetServerData(string strIP)
        {
            for (int i = 0; i < listServer.Count; i++)
            {
                if (listServer[i].strIP == strIP)
                    return listServer[i];
            }
            return null;
        }
        /// <summary>
        /// IDs are not checked for uniqueness when loading, so a repeated ID hides later rows from
        /// this lookup.
        /// </summary>
        public ServerData GetServerDataByID(int id)
        {
            for (int i = 0; i < listServer.Count; i++)
            {
                if (listServer[i].nID == id)
                    return listServer[i];
            }
            return null;
        }
        /// <summary>
        /// Returns only the IP of the first server with that name, or null when no name matches.
        /// </summary>
        public string GetServerIpByName(string serverName)
        {
            for (int i = 0; i < listServer.Count; i++)
            {
                if (listServer[i].strName == serverName)
                    return listServer[i].strIP;
            }
            return null;
        }
        /// <summary>
        /// Uses the same ID test as GetServerDataByID without returning the record.
        /// </summary>
        public bool HasServerID(int id)
        {
            for (int i = 0; i < listServer.Count; i++)
            {
                if (listServer[i].nID == id)
                    return true;
            }
            return false;
        }
        #endregion
    }

    /// <summary>
    /// Plain record for level-up values. listUnlock is created empty in the constructor, so it is
    /// never null after construction.
    /// </summary>
    public class LevelupData
    {
        public uint dwMilitary;
        public uint dwKnowledge;
        public uint dwLogistics;
        public byte cSpartan0;
        public byte cSpartan1;
        public List<string> listUnlock;
        public LevelupData() 
        {
            listUnlock = new List<string>();
        }
    }
}
