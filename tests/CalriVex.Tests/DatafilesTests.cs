/*
 * Checks, test by test, that the tables under Resources/Data come out of their readers with the
 * values and links the game expects. Every test first calls TestWorld.Start and then reads reader
 * singletons through Singleton<T>.GetInstance, asserting rows by id. Those readers are therefore
 * shared by all tests and must be left as loaded. Other tests go further: one scans the src folder
 * beside the Resources folder for GetString calls with literal numbers, one reloads the rank
 * tables from a temporary edited copy and then restores Resources.root, and the last ones build UI
 * pages or step the frame loop to see tables used in play.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using BaseDef;
using CalriVex;
using UnityEngine;
using Xunit;

// Each table under Resources/Data read through its reader at the start (Game loads them all), a row found as written
public class DatafilesTests
{
    /// <summary>
    /// The config must hold exactly one server, on the loopback address at port 7100, and looking
    /// up ID 1 must give that same entry. The other checks are single settings from the config,
    /// platform, patcher, PVP and goods-use tables.
    /// </summary>
    [Fact]
    public void SettingsPointTheClientAtThisMachine()
    {
        TestWorld.Start();
        GlobalConfig gc = Singleton<GlobalConfig>.GetInstance();
        // Assert.Single fails on zero or several servers and returns the one entry for the checks
        // that follow.
        ServerData server = Assert.Single(gc.listServer);
        Assert.Equal("127.0.0.1", server.strIP);
        Assert.Equal(7100, server.nPort);
        Assert.Equal(server, gc.GetServerDataByID(1));
        Assert.Equal(100u, gc.maxStrength4Commander);
        Assert.Equal(6.0, gc.timeOfEachRevert);
        Assert.Equal(1102, gc.ID4LingDiOpen);
        Assert.Equal(PlatformType.PT_OURS, Platform.GetInstance().pType);
        Assert.Equal(3, Singleton<War3>.GetInstance().baUpper);
        Assert.Equal(10, Singleton<PVPDataReader>.GetInstance().Price4EraseCD);
        Assert.False(Singleton<PatcherConfig>.GetInstance().bCDN);
        Assert.Equal("0", Singleton<PatcherConfig>.GetInstance().strChannel);
        // Only asks that index 17 exists and holds a non-empty value, not what that value is.
        Assert.NotEmpty(Singleton<PatcherConfig>.GetInstance().listTextRes[17]);
        Assert.Equal(10u, gc.dwXPV1);
        // dwXPInit is compared as the float 50f, while dwXPV1 above is the unsigned 10u.
        Assert.Equal(50f, gc.dwXPInit);
        GoodsUse use = Assert.Single(Singleton<DataReader>.GetInstance().listGoodsUse);
        Assert.Equal(30001u, use.dwMin);
        Assert.Equal("GameRewardPage", use.strUIId);
    }

    [Fact]
    public void ScenesAndStrings()
    {
        TestWorld.Start();
        SceneManager scenes = Singleton<SceneManager>.GetInstance();
        Assert.Equal(2, scenes.GetMainRgn());
        Assert.Equal(RGNTYPE.RGN_BATTLE, scenes.GetScene(101).eType);
        Assert.Equal("Scene/Battle01", scenes.GetScene(101).strPrefab);
        Assert.Equal(101, scenes.GetRandomBattleScene());
        Assert.Equal("第一章", StringUtil.GetInstance().GetString(28, 1));
        // An id that file 28 lacks gives an empty string, not null or an exception;
        // EveryStringTheCodeNamesHasAText counts on "" meaning a missing text.
        Assert.Equal("", StringUtil.GetInstance().GetString(28, 5));
    }

    // Every (file, id) that a GetString call in src names as numbers (decimal or hex, over lines) has a text
    [Fact]
    public void EveryStringTheCodeNamesHasAText()
    {
        TestWorld.Start();
        // Trimming the trailing slash makes GetDirectoryName give the parent of the Resources
        // folder: "/repo/Resources/" becomes "/repo/Resources", then "/repo", so src is
        // "/repo/src". Without the trim, GetDirectoryName of "/repo/Resources/" gives
        // "/repo/Resources", and src would be looked for inside it.
        string src = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(Resources.root).TrimEnd('/', '\\')), "src");
        // Both arguments must be number literals, decimal or 0x hex, with an optional u suffix.
        // Because \s also matches line breaks, a call split over lines is still found. Calls with
        // a variable or expression argument do not match and are not checked. For example,
        // GetString(0x1C, 5u) gives the groups "0x1C" and "5".
        Regex call = new Regex(@"GetString\s*\(\s*(0x[0-9a-fA-F]+|\d+)[uU]?\s*,\s*(0x[0-9a-fA-F]+|\d+)[uU]?\s*\)");
        // "0x1C" becomes 28 and "5" becomes 5; the regex admits only a lowercase 0x prefix, which
        // is the one tested here.
        Func<string, uint> number = s => s.StartsWith("0x") ? Convert.ToUInt32(s.Substring(2), 16) : uint.Parse(s);
        List<string> missing = new List<string>();
        int nCalls = 0;
        foreach (string file in Directory.GetFiles(src, "*.cs", SearchOption.AllDirectories))
        {
            foreach (Match m in call.Matches(File.ReadAllText(file)))
            {
                uint nFile = number(m.Groups[1].Value);
                uint nID = number(m.Groups[2].Value);
                // Counts every matched call, whether or not its text is found.
                nCalls++;
                if (StringUtil.GetInstance().GetString(nFile, nID) == "")
                {
                    // Each entry reads as file/id and then the source file name, such as 28/5
                    // followed by the name. All entries are collected, so one run reports every
                    // missing text at once.
                    missing.Add(nFile + "/" + nID + " " + Path.GetFileName(file));
                }
            }
        }
        // Guards against a wrong src path or a regex that matches nothing, which would leave
        // missing empty and let the last assert pass with nothing checked.
        Assert.True(nCalls > 500);
        Assert.Empty(missing);
    }

    /// <summary>
    /// Covers army 1012's fields and skills, its description id resolved in string file 13, and
    /// formation 1's star cost, upgrade buff and reset goods.
    /// </summary>
    [Fact]
    public void ArmiesAndFormations()
    {
        TestWorld.Start();
        ArmyDataReader reader = Singleton<ArmyDataReader>.GetInstance();
        ArmyData army = reader.GetArmyData(1012);
        Assert.Equal("精锐步兵", army.strName);
        Assert.Equal("Unit/inf01", army.strModelID);
        Assert.Equal(2, army.PJ);
        Assert.Equal(1200u, army.dwBaseHp);
        Assert.Equal(1002, army.nXpSkillID);
        Assert.Equal(new List<int> { 1003, 1004 }, army.listSkill);
        // strDesc holds a string id as text; uint.Parse throws if the cell is not a plain number.
        Assert.Equal("上手难度：简单", StringUtil.GetInstance().GetString(13, uint.Parse(army.strDesc)));
        // Assert.Empty also fails on null, so army 10011 must have an empty skill list rather than
        // none.
        Assert.Empty(reader.GetArmyData(10011).listSkill);
        ArmyFormData form = reader.GetArmyformData(1);
        Assert.Equal("锋矢阵", form.strName);
        Assert.Equal(3, form.cInfantryNum);
        Assert.Equal(9, form.GetCostStar(2));
        Assert.Equal(11u, form.GetArmyFormUp(2).listBuff[0]);
        Assert.Equal(50003u, form.GetArmyFormReset(1).listExtroGoods[0].Key);
    }

    [Fact]
    public void TroopUpgradesCombinationsAndTechnology()
    {
        TestWorld.Start();
        TroopDataReader reader = Singleton<TroopDataReader>.GetInstance();
        TroopUpgrade upgrade = reader.FindUpgradeData(1011);
        Assert.Equal(1012u, upgrade.nNextID);
        Assert.Equal(1000u, upgrade.listNeedGoods[0].nCount);
        TroopCombData comb = reader.GetTroopCombData(1);
        Assert.Equal(1004, comb.listCombGroup[0].dwEffectID);
        Assert.Equal(new List<byte> { 1 }, comb.listCombGroup[0].listOther);
        TroopOtherData other = reader.GetTroopOtherData("Unit/inf01");
        // The row for Unit/inf01 must give null, not an empty string, for its effect.
        Assert.Null(other.strEffect);
        Assert.Equal(1, other.cShadowType);
        Assert.Equal(20, reader.dicPartnerPos[2]);
        // Checks only that the partner-position entries come in a count divisible by four, such as
        // 8 or 12.
        Assert.Equal(0, reader.dicPartnerPos.Count % 4);
        Assert.Equal(new List<int> { 1003, 1004 }, reader.GetMaxPJSkillList(1012));
        Assert.Equal(200u, reader.GetTecData(2).dwExp);
        Assert.Equal(1u, reader.GetSegByID(2).dwBegin);
        Assert.Equal(1, reader.GetSegIndexByID(3));
        Assert.Equal(1, reader.GetTecExtro(3).dicPreBuff[0]);
        Assert.Equal(10f, Singleton<GoodsReader>.GetInstance().FindGoods(40201).GetAttrEx(GOODS_ADDON_PROPERTIES.GAP_SKILLID).lValue1);
        // A bare TroopSelf with an empty Guid and only armyData set is enough for
        // GetTagTroopDecomCost here; army 1012 costs 10.
        TroopSelf troop = new TroopSelf(Guid.Empty);
        troop.armyData = Singleton<ArmyDataReader>.GetInstance().GetArmyData(1012);
        Assert.Equal(10, reader.GetTagTroopDecomCost(troop));
    }

    [Fact]
    public void BuffsSkillsAndAtlas()
    {
        TestWorld.Start();
        BuffData buff = Singleton<BuffReader>.GetInstance().GetBuff(2);
        // effectType is stored as a uint, so the enum is cast for the comparison.
        Assert.Equal((uint)TROOP_FIGHTATTR_TYPE.FAT_ATK, buff.effectType);
        Assert.Equal(20f, buff.value);
        Assert.Equal("攻击+20", buff.buffDesc);
        SkillData skill = Singleton<SkillReader>.GetInstance().GetSkillData(1002);
        Assert.Equal("冲锋", skill.name);
        Assert.Equal(2, skill.type);
        Assert.Equal(SKILL_EFFECT_TYPE.ET_HURT, skill.subSkillList[0].effectType);
        Assert.Equal(50f, skill.subSkillList[0].fValue2);
        Goods adjutant = Singleton<GoodsReader>.GetInstance().FindGoods(60001);
        // A cross-table check: the number in adjutant 60001's GAP_SKILLID attribute must be a
        // skill id, and that skill must be of the active type.
        int nCommanderSkill = (int)adjutant.GetAttrEx(GOODS_ADDON_PROPERTIES.GAP_SKILLID).lValue1;
        Assert.Equal((int)SKILL_TYPE.ST_ACTIVE, Singleton<SkillReader>.GetInstance().GetSkillData(nCommanderSkill).type);
        // For troop card 91011 the same GAP_SKILLID attribute holds an army id instead. It is cast
        // to ushort for the army lookup, which must give the army named 步兵.
        Goods troopCard = Singleton<GoodsReader>.GetInstance().FindGoods(91011);
        Assert.Equal("步兵", Singleton<ArmyDataReader>.GetInstance().GetArmyData((ushort)troopCard.GetAttrEx(GOODS_ADDON_PROPERTIES.GAP_SKILLID).lValue1).strName);
        GameAtlasManeger atlas = Singleton<GameAtlasManeger>.GetInstance();
        Assert.Equal(21u, atlas.GetTroopBuff(1011));
        Assert.Equal(new List<uint> { 1102 }, atlas.FindEquipChannel(10101).ChannelList);
        Assert.Equal(1u, atlas.FindGoodsChannel(20001).Value1);
    }

    [Fact]
    public void GoodsDebrisStrengthenAndLevelup()
    {
        TestWorld.Start();
        DebrisData debris = Singleton<DebrisDataReader>.GetInstance().GetDebrisData(40101);
        Assert.Equal(10101u, debris.outputGoodsID);
        Assert.Equal(10u, debris.count);
        GoodsStrengthenDataReader strengthen = Singleton<GoodsStrengthenDataReader>.GetInstance();
        Assert.Equal(300u, strengthen.GetAllCostMoney(1, EQUIP_TYPE.ET_WEAPON, 2));
        Assert.Equal(20, strengthen.GetTagEquipExpertDecomPrice(1, 1));
        LevelupData levelup = Singleton<LevelupDataReader>.GetInstance().GetLevelupData(1);
        Assert.Equal(5u, levelup.dwMilitary);
        Assert.Equal(4, levelup.cSpartan1);
        // Level 29, one under the cap of 30 asserted here, must have a levelup row.
        Assert.Equal(30, Singleton<GlobalConfig>.GetInstance().maxLevel4Commander);
        Assert.NotNull(Singleton<LevelupDataReader>.GetInstance().GetLevelupData(29));
        // GetRandomName picks at random, so any of the four names that the two surnames and two
        // given names make is accepted.
        Assert.Contains(Singleton<RandomName>.GetInstance().GetRandomName(2), new[] { "王丽", "王娜", "李丽", "李娜" });
    }

    [Fact]
    public void ChaptersAndDungeons()
    {
        TestWorld.Start();
        // The reward key is written as 1 * 10 + 2, that is 12, folding two numbers into one; its
        // first reward must be goods 50003.
        Assert.Equal(50003u, Singleton<ChapterDataReader>.GetInstance().GetReward(1 * 10 + 2)[0].stGoods.nGoodsID);
        DungeonDataReader reader = Singleton<DungeonDataReader>.GetInstance();
        DungeonData dungeon = reader.GetDungeonData(1102);
        Assert.Equal("1-2突破", dungeon.name);
        Assert.Equal(1, dungeon.chapterID);
        Assert.True(dungeon.normal);
        // Dungeon 1201 is not normal, so both values of normal are covered.
        Assert.False(reader.GetDungeonData(1201).normal);
        Assert.Equal(101, dungeon.sceneID);
        Assert.Equal(10011, dungeon.enemyIDdic[2]);
        Assert.Equal(120u, dungeon.money);
        Assert.Equal(1, dungeon.items[10101]);
        Assert.Equal("icon1102", dungeon.icon);
        // Chapter 1 with true as the second argument must give exactly two dungeons.
        Assert.Equal(2, reader.GetDungeonDataByChapterID(1, true).Count);
        Assert.Equal(20, reader.GetResetCost(2));
        Assert.Equal(40, reader.GetResetCost(9));
        Assert.Equal("全歼敌军", reader.GetTagDungeonTarget(1101));
        // Despite its name, SetOpenCondition returns text, and that text contains the dungeon name
        // 1-2突破 asserted above.
        Assert.Equal("通关第一章的1-2突破后开放", reader.SetOpenCondition(1102));
    }

    // Each id that a table names is a row of the table it points to: a dungeon's chapter, next dungeon, enemies and
    // drops; a borderland's dungeon and name; the armies that hire, the atlas and the union boss name; the goods
    // that shops, rewards and VIP boxes give or cost; a military rank's name
    [Fact]
    public void TablesNameIdsTheOtherTablesHold()
    {
        TestWorld.Start();
        DungeonDataReader dungeons = Singleton<DungeonDataReader>.GetInstance();
        ArmyDataReader armies = Singleton<ArmyDataReader>.GetInstance();
        List<string> missing = new List<string>();
        // check collects each failure instead of asserting, so one run lists every broken link and
        // the single Assert.Empty at the end shows all of them.
        Action<string, bool> check = (what, found) => { if (!found) missing.Add(what); };
        // goods reports a goods id that GoodsReader cannot find, labelled with where the id came
        // from.
        Action<string, uint> goods = (what, id) => check(what + " goods " + id, Singleton<GoodsReader>.GetInstance().FindGoods(id) != null);
        // Dungeons are walked from the raw rows of the file, with column 0 as the id, so each row
        // written there is looked up through the reader.
        foreach (string[] row in GoodsReader.ReadRows("Data/DungeonData"))
        {
            DungeonData dungeon = dungeons.GetDungeonData(int.Parse(row[0]));
            check("dungeon " + row[0] + " chapter", Singleton<ChapterDataReader>.GetInstance().GetChapterData(dungeon.chapterID) != null);
            // A next id of 0 is accepted as no next dungeon.
            check("dungeon " + row[0] + " next", dungeon.nextID == 0 || dungeons.GetDungeonData(dungeon.nextID) != null);
            foreach (ushort army in dungeon.enemyIDdic.Values)
                check("dungeon " + row[0] + " army " + army, armies.GetArmyData(army) != null);
            foreach (uint id in dungeon.items.Keys)
                goods("dungeon " + row[0], id);
        }
        foreach (BorderlandsData land in Singleton<BorderlandsReader>.GetInstance().GetBorderDataDic().Values)
            check("borderland " + land.wID, dungeons.GetDungeonData(land.nDungeonID) != null && land.strName != "");
        foreach (tagRecuitData hire in Singleton<RecruitReader>.GetInstance().dicRecuit.Values)
        {
            check("hire army " + hire.uTroopID, armies.GetArmyData(hire.uTroopID) != null);
            hire.listGoods.ForEach(g => goods("hire", g.nGoodsID));
        }
        GameAtlasManeger atlas = Singleton<GameAtlasManeger>.GetInstance();
        foreach (TagAtlas troop in atlas.GetAtlasTroopList())
            check("atlas army " + troop.Index, armies.GetArmyData((ushort)troop.Index) != null && Singleton<BuffReader>.GetInstance().GetBuff(troop.Value1) != null);
        foreach (TagAtlas equip in atlas.GetAtlasEquipList())
        {
            goods("atlas", equip.Index);
            // Each channel of an atlas equipment entry is a dungeon id.
            equip.ChannelList.ForEach(d => check("atlas dungeon " + d, dungeons.GetDungeonData((int)d) != null));
        }
        atlas.GetAtlasGoodsList().ForEach(a => goods("atlas", a.Index));
        foreach (KeyValuePair<ushort, List<tagDropGoods>> boss in Singleton<UnionDataReader>.GetInstance().dicBossAward)
        {
            check("union boss " + boss.Key, armies.GetArmyData(boss.Key) != null);
            boss.Value.ForEach(g => goods("union boss", g.nGoodsID));
        }
        Singleton<GateRewardReader>.GetInstance().gateShopList.ForEach(r => { goods("gate shop", r.goodsID); goods("gate shop", r.cost.nGoodsID); });
        // Gate rewards and both boss reward kinds, by hurt and by times, are pooled into one list
        // of lists, so one pass checks every goods id.
        List<List<RewardData>> rewards = new List<List<RewardData>>(Singleton<GateRewardReader>.GetInstance().GetRewardData().Values);
        rewards.AddRange(Singleton<BossRewardReader>.GetInstance().GetTargetRewardData(BOSSREWARD_TYPE.BR_HURT).Values);
        rewards.AddRange(Singleton<BossRewardReader>.GetInstance().GetTargetRewardData(BOSSREWARD_TYPE.BR_TIMES).Values);
        rewards.ForEach(list => list.ForEach(r => goods("reward", r.goodsID)));
        // A VIP row keeps its goods count in column 11 and each goods id three columns apart,
        // starting at 13. With a count of 3, the ids are read from columns 13, 16 and 19.
        foreach (string[] vip in GoodsReader.ReadRows("Data/vip"))
            for (int i = 0; i < int.Parse(vip[11]); i++)
                goods("VIP " + vip[0], uint.Parse(vip[13 + 3 * i]));
        // Ranks are walked from 1 while the row returned for a rank has that rank as its wLevel.
        // Checking therefore stops at the first rank whose row does not match, and each rank
        // visited needs a name in string file 3.
        for (ushort rank = 1; Singleton<MilitaryrankReader>.GetInstance().GetMilitaryrank(rank).wLevel == rank; rank++)
            check("rank " + rank, StringUtil.GetInstance().GetString(3, rank) != "");
        Assert.Empty(missing);
    }

    [Fact]
    public void FirstChargeReward()
    {
        TestWorld.Start();
        // There must be exactly one first-charge reward: 100 of goods 50003.
        RewardData reward = Assert.Single(Singleton<FCReader>.GetInstance().GetFirstChargeRewardList());
        Assert.Equal(50003u, reward.goodsID);
        Assert.Equal(100u, reward.count);
    }

    [Fact]
    public void RecruitAdjutantsAndRobPositions()
    {
        TestWorld.Start();
        RecruitReader reader = Singleton<RecruitReader>.GetInstance();
        Assert.Equal(50011u, reader.FindRecuit(1011).listGoods[0].nGoodsID);
        // uBoxLvl is signed, and adjutant 60001 holds -1.
        Assert.Equal(-1, reader.dicAdjutant[60001].uBoxLvl);
        Assert.Equal(10, reader.dicRobOpenNeed[2].uPlayerLevel);
        Assert.Equal(1, reader.dicRobOpenNeed[2].landsID);
    }

    [Fact]
    public void UnionTables()
    {
        TestWorld.Start();
        UnionDataReader reader = Singleton<UnionDataReader>.GetInstance();
        Assert.Equal(2000u, reader.GetTagUnionLvlData(2).defence);
        Assert.Equal(100, reader.GetTagShopItemData(1).cost);
        Assert.Equal(50003u, reader.GetTagUnionDonateData(2).goodsID);
        Assert.Equal("20:00", reader.GetTagTypeBossData(1)[3].start);
        // The level is set to 1 before the welfare lookup, so the result is checked against a
        // known level.
        reader.myUnion.level = 1;
        Assert.Equal(50009u, reader.GetMyUnionTdWelfare()[0].nGoodsID);
        Assert.Equal(50u, reader.GetTagWBossRankReward(1)[0].rewardList[0].nCount);
        Assert.Equal(20, reader.GetTagBuffData(31).cost);
        Assert.Equal("平静", reader.GetTagHatredText(10));
        Assert.Equal("愤怒", reader.GetTagHatredText(60));
        Assert.Equal(100u, reader.GetTagBossIDAward(10011)[0].nCount);
        Assert.Equal(200u, reader.dicDefMend[2].cost);
    }

    [Fact]
    public void BorderlandsTables()
    {
        TestWorld.Start();
        BorderlandsReader reader = Singleton<BorderlandsReader>.GetInstance();
        // GetOutput and GetCost return maps keyed by goods id, and 50000 is read from both.
        Assert.Equal(200, reader.GetOutput(1, 2)[50000]);
        Assert.Equal(1000, reader.GetCost(1, 1)[50000]);
        Assert.Equal(10, reader.GetTrainingList(1)[1].nNum);
        Assert.Equal(2, reader.GetTrainingList(3).Count);
        Assert.Equal(1, reader.GetTrainingList(1)[0].nTime);   // hours, as SetTraining adds them
        Assert.Equal("前哨基地", reader.GetBorderData(1).strName);
        Assert.Equal(1102, reader.GetBorderData(1).nDungeonID);
        Assert.Equal(5, reader.nMaxRobTimes);
        // Goods 50000 can be robbed and 50003 cannot.
        Assert.True(reader.CanRob(50000));
        Assert.False(reader.CanRob(50003));
        Assert.Equal(0.1f, reader.GetWishReturn(4));
        Assert.Equal(0.1f, reader.GetWishAdd(5));
        Assert.Equal(500u, reader.GetTagRowBorderShopData(1).cost.nCount);
        Assert.Equal(27079u, reader.GetTagRowBorderShopData(101).cost.nGoodsID);
        Assert.Equal(600u, reader.GetTagRowPotion(1).timeDecrease);
        HRobDataReader hrob = Singleton<HRobDataReader>.GetInstance();
        Assert.Equal(10, hrob.GetTagTimeCost().tcValue);
        Assert.Equal(3600u, hrob.GetTagTimeEscape(5).cdTime);
    }

    [Fact]
    public void ArenaGateAndRankTables()
    {
        TestWorld.Start();
        PVPReward reward = Singleton<PVPDataReader>.GetInstance().GetPVPReward(1);
        Assert.Equal(10, reward.dicGoods_Win[50005]);
        Assert.Equal(5, reward.dicGoods_Lose[50005]);
        Assert.Equal(100u, Singleton<PVPExchangeDataReader>.GetInstance().GetPVPExchangeData()[1].pointCost);
        Assert.Equal("star3", Singleton<GateDataReader>.GetInstance().GetICon(3, 3));
        Assert.Equal("Model/gate01", Singleton<GateDataReader>.GetInstance().GetModel(1));
        Assert.Equal(10u, Singleton<GateRewardReader>.GetInstance().GetRewardData()[3][0].count);
        GateReviveReader revive = Singleton<GateReviveReader>.GetInstance();
        Assert.Equal(50003u, revive.GetReviveData(4)[0].nGoodsID);
        // Right after TestWorld.Start, two gate joins are left.
        Assert.Equal(2, revive.GetLeftTimes4JoinGate());
        RankRewardDataReader rank = Singleton<RankRewardDataReader>.GetInstance();
        Assert.Equal("排名", rank.GetTarRankTypeData("RT_GATE").row0Text);
        Assert.True(rank.GetTarRankTypeData("RT_GATE").isRewardShow);
        // For each of these ten rank types, looked up by the enum's name, the row's type must read
        // the same name. This means the enum names and the table's type strings must agree.
        foreach (eRankType type in new[] { eRankType.RT_SHOOT, eRankType.RT_FIGHT, eRankType.RT_LEVEL, eRankType.RT_ADJUTANT,
            eRankType.RT_ASYNPK, eRankType.RT_BOSS, eRankType.RT_BOARDLAND, eRankType.RT_ACHIVEMENT, eRankType.RT_UNION, eRankType.RT_CHARGE })
        {
            Assert.Equal(type.ToString(), rank.GetTarRankTypeData(type.ToString()).type);
        }
        // Index 0 of RT_GATE's reward list is the first place.
        Assert.Equal("第1名", rank.GetRewardItemList(eRankType.RT_GATE, 0)[0].rankArea);
        Assert.Equal(1000u, Singleton<BossRewardReader>.GetInstance().GetTargetRewardData(BOSSREWARD_TYPE.BR_HURT)[1][0].count);
        Assert.Equal(20u, Singleton<DBACostReader>.GetInstance().GetCostAt_B(5));
        Assert.Equal(10, Singleton<DBACostReader>.GetInstance().m_DicReward[2].goodsDic[50002]);
        // The first exchange takes in goods 50001 and the second gives it out.
        List<ExchangeCostData> exchanges = Singleton<ExchangeCostReader>.GetInstance().GetExchangCostList();
        Assert.Equal(50001u, exchanges[0].inResID);
        Assert.Equal(50001u, exchanges[1].outResID);
    }

    // The rank tables as an editor on Windows saves them: CRLF line ends, a blank line, an indented comment
    [Fact]
    public void RankTablesWithWindowsLineEndsAndABlankLineLoadTheSame()
    {
        TestWorld.Start();
        string root = Resources.root;
        // A fresh temp folder with a Data folder, into which only the two rank tables are copied.
        string dir = Directory.CreateTempSubdirectory("CalriVex").FullName;
        Directory.CreateDirectory(Path.Combine(dir, "Data"));
        foreach (string name in new[] { "RankTypeDetail.txt", "rewardrank.txt" })
        {
            // Each LF line end becomes CR LF, so "a\nb" turns into "a\r\nb".
            string text = File.ReadAllText(Path.Combine(root, "Data", name)).Replace("\n", "\r\n");
            // The insert goes right after the first line's LF: "head\r\nrow" becomes "head\r\n\r\n
            // # note\r\nrow". This adds a blank line and an indented comment line before the first
            // data row.
            File.WriteAllText(Path.Combine(dir, "Data", name), text.Insert(text.IndexOf('\n') + 1, "\r\n  # note\r\n"));
        }
        RankRewardDataReader rank = Singleton<RankRewardDataReader>.GetInstance();
        try
        {
            // Pointing Resources.root at the temp folder makes Load read the two edited files. The
            // asserts repeat values that ArenaGateAndRankTables reads from the plain files.
            Resources.root = dir;
            rank.Load();
            Assert.Equal("排名", rank.GetTarRankTypeData("RT_GATE").row0Text);
            Assert.Equal("第1名", rank.GetRewardItemList(eRankType.RT_GATE, 0)[0].rankArea);
        }
        finally
        {
            // This sits in finally, so even a failed assert puts the root back and reloads the
            // shared reader from the real files.
            Resources.root = root;
            rank.Load();
        }
    }

    [Fact]
    public void PagesTables()
    {
        TestWorld.Start();
        Assert.Equal("rank2", Singleton<MilitaryrankReader>.GetInstance().GetMilitaryrank(2).strRankIcon);
        // The square head icon comes back as the string "8", not as a number.
        Assert.Equal("8", Singleton<MilitaryrankReader>.GetInstance().GetPlayerHeadIconSquare(1, 2));
        DialData dial = Singleton<DialDataReader>.GetInstance().GetDialData(1);
        Assert.Equal(10, dial.itemList.Count);
        Assert.Equal("再转一次", dial.itemList[9].desc);
        // The last of the ten dial items has a description and a null effect.
        Assert.Null(dial.itemList[9].effect);
        GuideData guide = Singleton<GuideDataReader>.GetInstance().GetGuideData(1101, GUIDE_TYPE.GT_NORMAL);
        Assert.Equal("FuBen", guide.listGuidData[0].strBtn);
        Assert.Equal("点击这里进入副本", guide.listGuidData[0].strText);
        // The last guide step is reached through Count - 1, whatever the number of steps.
        Assert.Equal("button_On", guide.listGuidData[guide.listGuidData.Count - 1].strBtn);
        HeHeData hehe = Singleton<HeHeReader>.GetInstance().GetHeHeData(1101);
        Assert.True(hehe.bStart);
        Assert.Equal(2u, hehe.listContent_e[0].dwStrID);
        ScriptData script = Singleton<ScriptDataReader>.GetInstance().GetScriptData(1);
        Assert.Equal(SCRIPT_EVENT_TYPE.SET_WAIT_TIME, script.listData[0].eType);
        Assert.Equal(1011, script.listSelfTroop[0].wID);
        Assert.Equal(10011, script.listEnemyTroop[0].wID);
        Assert.Equal("FuBen", Singleton<AutoUIReader>.GetInstance().GetTagUIAutoWay("DungeonPage")[0].objName);
        Assert.Equal("道具", Singleton<ShopDataReader>.GetInstance().dicClumn[1]);
        Assert.Equal(new List<uint> { 50, 50 }, Singleton<ActivityRewardReader>.GetInstance().GetActRewardList(5));
    }

    // quest_other, AchievementData and Activity as their pages read them: a daily quest above the player's level
    // shows with no way to it, a player with no points is at achievement level 0, the gate tab has its title
    [Fact]
    public void QuestsActivitiesAndAchievements()
    {
        Game game = TestWorld.Start();
        // A new MainPlayer is given quest 2002, so the page has a known quest to show.
        game.mainShape = new MainPlayer();
        game.mainShape.AddQuest(2002, false);
        QuestPage quests = UIFactory.Creator<QuestPage>("UI/Quest/", "QuestPage", true, true, false);
        // The Daily tab is clicked through SendMessage("OnClick"), as a press would, before the
        // quest line is looked for.
        quests.transform.Find("Daily").gameObject.SendMessage("OnClick");
        // The quest's line is the child named by its id.
        Transform line = CloverUtils.FindChild(quests.transform, "2002");
        Assert.Equal("精英副本", line.Find("Name").GetComponent<UILabel>().text);
        Assert.False(line.Find("GO").gameObject.activeSelf);

        AchievementsPage achievements = UIFactory.Creator<AchievementsPage>("UI/Achievements", "AchievementsPage", true, true, false);
        Assert.Equal("无", achievements.transform.Find("Appe/AppLabel").GetComponent<UILabel>().text);

        // This is set before the page is created, which then opens on the tab whose name label is
        // checked below.
        UIFactory.cActivityPage = 1;
        ActivityPage activities = UIFactory.Creator<ActivityPage>("UI/Activity/", "ActivityPage", true, true, false);
        Assert.Equal("关卡挑战", CloverUtils.FindChild(activities.transform, "Name").GetComponent<UILabel>().text);
    }

    [Fact]
    public void ShortInfoTakesItsTextAndIconFromItsType()
    {
        Game game = TestWorld.Start();
        // Type 4 chooses both the text, which gets the name put in front of it, and the icon.
        game.AddNewShortInfo(4, DateTime.Now, "Bob");
        // The new entry is appended, so it is read from the end of the list.
        BaseDef.tagShortInfo info = game.shortInfoList[game.shortInfoList.Count - 1];
        Assert.Equal("Bob掠夺了你的领地", info.strText);
        Assert.Equal("info4", info.icon);
    }

    // The effect's children come up at their times; a star's sound only where the page enabled it
    [Fact]
    public void UIEffectShowsEachPartAtItsTime()
    {
        TestWorld.Start();
        GameObject effect = new GameObject("Effect");
        GameObject fx1 = new GameObject("fx1");
        fx1.transform.parent = effect.transform;
        GameObject fx2 = new GameObject("fx2");
        fx2.transform.parent = effect.transform;
        List<GameObject> stars = new List<GameObject>();
        Dictionary<string, bool> play = new Dictionary<string, bool>();
        // Five inactive stars, fx201 to fx205, go under fx2. play keys them by their path from the
        // effect root (fx2/fx201 and so on) and is true only for the first two, so only stars 1
        // and 2 may play a sound.
        for (int i = 1; i <= 5; i++)
        {
            GameObject star = new GameObject("fx20" + i);
            star.transform.parent = fx2.transform;
            star.SetActive(false);
            stars.Add(star);
            play.Add("fx2/fx20" + i, i <= 2);
        }
        // fx1 starts inactive, so its activeSelf below shows that the controller turned it on.
        fx1.SetActive(false);

        // The controller is driven by hand: each Frames.Step advances Time by 0.1 s, and
        // UpdateTime is called after it.
        UIEffectController uiec = new UIEffectController();
        uiec.Play("UIEffect/BattleResultPage", effect.transform, play);
        // Three steps put 0.3 s after Play; by then fx1 must be on and the first star still off.
        for (int i = 0; i < 3; i++)
        {
            Frames.Step(0.1f);
            uiec.UpdateTime();
        }
        Assert.True(fx1.activeSelf);
        Assert.False(stars[0].activeSelf);
        // Twenty more steps reach 2.3 s after Play, by which time all five stars must be on.
        for (int i = 0; i < 20; i++)
        {
            Frames.Step(0.1f);
            uiec.UpdateTime();
        }
        Assert.True(stars.TrueForAll(s => s.activeSelf));
    }
}
