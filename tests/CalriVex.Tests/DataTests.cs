/*
 * Hand-built UMessages go to NetManager's login and goods handlers, and the tests then check what
 * MainPlayer holds; two further tests read the goods table and the name filter through their
 * singletons. Each test first calls TestWorld.Start, which returns the Game and makes the table
 * readers usable. The message builders add their fields in the order the handlers read them, so a
 * change to a message layout has to be repeated in these builders.
 */
using System;
using BaseDef;
using CalriVex;
using USocket.Cmd;
using USocket.Messages;
using Xunit;

public class DataTests
{
    [Fact]
    public void LoginPlayerDataAndGoodsAreDecodedIntoMainPlayer()
    {
        // No MainPlayer is assigned here, so the player read back below is whatever the two login
        // handlers leave in game.mainShape.
        Game game = TestWorld.Start();
        NetManager net = NetManager.getInstance();
        Guid id = Guid.NewGuid();
        // The casts choose the Add overload for each field, so every value goes out with the type
        // the handler reads for it, e.g. the level as a ushort and the experience as a uint.
        UMessage msg = new UMessage((uint)Command.MSG_S2C_LOGIN_PLAYERDATA);
        msg.Add(id); msg.Add("Hero"); msg.Add(2); msg.Add(10f); msg.Add(20f);                  // ID, name, map, x, y
        msg.Add((byte)1); msg.Add((ushort)12); msg.Add(300u); msg.Add(1000u);                   // sex, level, exp, exp to next level
        msg.Add((ushort)3); msg.Add(50u); msg.Add((ushort)2); msg.Add(70u); msg.Add(80u);       // VIP, VIP exp, rank, reputation, strength
        msg.Add(1u); msg.Add(2u); msg.Add(3u); msg.Add(9u); msg.Add((ushort)5);                 // military, logistics, knowledge, achievement, troops
        net.OnLoginMessage(msg);

        msg = new UMessage((uint)Command.MSG_S2C_LOGIN_PLAYER_GOODS);
        // The resource block is a ushort count followed by (id, amount) pairs: here 50000 with
        // 1500 and 50003 with 60. FindGoodsINResPkg reads these back below.
        msg.Add((ushort)2); msg.Add(50000u); msg.Add(1500u); msg.Add(50003u); msg.Add(60u);     // money, diamonds
        // One package entry for goods 20001 with quantity 4, laid out like the entry that Gain
        // builds: guid, index, count, then a ushort attribute count of 0.
        msg.Add((ushort)1); msg.Add(Guid.NewGuid()); msg.Add(20001u); msg.Add((ushort)4); msg.Add((ushort)0);   // package
        msg.Add((ushort)0);                                                                     // equipment
        net.OnLoginMessage(msg);

        MainPlayer player = game.mainShape;
        Assert.Equal(id, player.ID);
        Assert.Equal("Hero", player.name);
        Assert.Equal(12, player.tagPPty.wLevel);
        Assert.Equal(300u, player.tagPPty.dwExp);
        Assert.Equal(3, player.tagPPty.wVIP);
        Assert.Equal(9u, player.dwAchievePoint);
        // Resource amounts come only from the resource pairs, not from package entries.
        Assert.Equal(1500u, player.FindGoodsINResPkg(50000));
        Assert.Equal(60u, player.FindGoodsINResPkg(50003));
        Assert.Equal(4u, player.GetGoodsTotalNum(20001));
    }

    [Fact]
    public void GoodsReaderReadsARowAsWritten()
    {
        TestWorld.Start();
        GoodsReader reader = Singleton<GoodsReader>.GetInstance();
        Goods rifle = reader.FindGoods(10101);
        Assert.Equal((byte)1, rifle.bType);
        Assert.Equal("步枪", rifle.strName);
        Assert.Equal("10101", rifle.strImage);
        Assert.Equal("步兵的武器", rifle.strDec);
        // Attribute values are floats read through lValue1. FindAttrExtro maps the same attribute
        // id to its display text.
        Assert.Equal(20f, rifle.GetAttrEx(GOODS_ADDON_PROPERTIES.GAP_ADDATK).lValue1);
        Assert.Equal("攻击", reader.FindAttrExtro((uint)GOODS_ADDON_PROPERTIES.GAP_ADDATK));
    }

    // Gained goods are copies of their row; stacks add up; a missing attribute or resource reads 0
    [Fact]
    public void GainedGoodsAreCopiesOfTheirRowAndCountOverStacks()
    {
        Game game = TestWorld.Start();
        game.mainShape = new MainPlayer();
        Guid first = Guid.NewGuid();
        // Two separate entries of goods 10101, each under its own guid: 2 pieces at level 5, then
        // 3 pieces at level 0.
        NetManager.getInstance().OnGoodsMessage(Gain(first, 10101, 2, 5f));
        NetManager.getInstance().OnGoodsMessage(Gain(Guid.NewGuid(), 10101, 3, 0f));

        MainPlayer player = game.mainShape;
        // GetGoodsTotalNum adds up the entries with the same index, 2 + 3 = 5. The resource lookup
        // reports 0 because these gains went to the package.
        Assert.Equal(5u, player.GetGoodsTotalNum(10101));
        Assert.Equal(0u, player.FindGoodsINResPkg(10101));
        // The first entry keeps the level of 5 that came with its message, while the table row
        // below still reads 0, so a gained goods is a copy of its row and does not write into it.
        Assert.Equal(5f, player.FindGoods(first).goods.GetAttrEx(GOODS_ADDON_PROPERTIES.GAP_LEVEL).lValue1);
        Goods row = Singleton<GoodsReader>.GetInstance().FindGoods(10101);
        Assert.Equal(0f, row.GetAttrEx(GOODS_ADDON_PROPERTIES.GAP_LEVEL).lValue1);
        // The row has no GAP_ADDHP attribute, and the lookup gives 0 instead of failing.
        Assert.Equal(0f, row.GetAttrEx(GOODS_ADDON_PROPERTIES.GAP_ADDHP).lValue1);
    }

    // MSG_S2C_GOODS_OPERATE, option 1 (gained) into the package (1), with the level attribute
    private static UMessage Gain(Guid guid, uint dwIndex, ushort wNum, float fLevel)
    {
        UMessage msg = new UMessage((uint)Command.MSG_S2C_GOODS_OPERATE);
        msg.Add((byte)1); msg.Add((byte)1); msg.Add(guid); msg.Add(dwIndex); msg.Add(wNum);
        // The attribute block is a ushort count followed by id, value1 and value2 for each entry;
        // here there is one entry, with value2 at 0.
        msg.Add((ushort)1); msg.Add((ushort)GOODS_ADDON_PROPERTIES.GAP_LEVEL); msg.Add(fLevel); msg.Add(0f);
        return msg;
    }

    [Fact]
    public void NameFilterFindsAndMasksItsWords()
    {
        TestWorld.Start();
        QNMLGB filter = Singleton<QNMLGB>.GetInstance();
        // A listed word inside a longer text is enough for a match.
        Assert.True(filter.IsQNMLGB("大傻瓜"));
        Assert.False(filter.IsQNMLGB("指挥官"));
        // Each character of a matched word becomes one asterisk, so a two-character word gives two
        // and a four-letter word gives four. The text around the words, punctuation included,
        // stays as it was.
        Assert.Equal("你这个**, ****!", filter.QNMLGB2HEHE("你这个傻瓜, fuck!"));
    }
}
