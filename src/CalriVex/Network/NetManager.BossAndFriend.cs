//依次定义命名空间
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

using USocket.Messages;
using USocket.Net;
using USocket.Cmd;


namespace CalriVex
{
public partial class NetManager : MonoBehaviour
{
    /// <summary>
    /// BOSS页面信息
    /// </summary>
    /// <param name="msg"></param>
    public void OnBossMessage(UMessage msg)
    {
        // Every handler in this switch consumes fields from msg in a fixed order, so the read
        // order inside each case must match the order the server writes them; reading one field
        // too many or too few shifts every later value.
        Command type = (Command)msg.GetMsgType();
        switch (type)
        {
            #region boss数据
            case Command.MSG_S2C_BOSS_DATA:
                {
                    // The boss info comes from the QuestManager singleton, and all the boss cases
                    // below write into it, so BossPage sees the latest server state whenever it
                    // reads stBoss.
                    tagBossInfo cBossInfo = Singleton<QuestManager>.GetInstance().stBoss;

                    // The first byte is the alive flag: only the value 1 marks the boss alive, and
                    // 0 or any other value marks it dead.
                    int preState = msg.ReadByte();
                    // The shared boss buff list and the per-boss buff dictionary are emptied
                    // before any buff ids are read, so a full data packet replaces the buff set
                    // instead of adding to the old one.
                    Singleton<ArmyDataReader>.GetInstance().buffList4Boss.Clear();
                    cBossInfo.dicBuff.Clear();
                    cBossInfo.bSend = true;
                    if (preState == 1)
                    {
                        cBossInfo.isAlive = true;
                    }
                    else
                    {
                        cBossInfo.isAlive = false;
                    }
                    cBossInfo.nBossID = msg.ReaduShort();
                    cBossInfo.nMaxHp = msg.ReadUInt();
                    cBossInfo.nCurHp = msg.ReadUInt();
                    cBossInfo.nRank = msg.ReaduShort();

                    cBossInfo.listHurt.Clear();
                    // A ushort count comes before the damage entries; a count of 0 leaves listHurt
                    // empty, and each entry is read as a uint.
                    ushort hurtCount = msg.ReaduShort();
                    for (ushort i = 0; i < hurtCount; i++)
                    {
                        uint hurt = msg.ReadUInt();
                        cBossInfo.listHurt.Add(hurt);
                    }
                    Singleton<ArmyDataReader>.GetInstance().buffList4Boss.Clear();
                    cBossInfo.dicBuff.Clear();
                    // Buff ids are added one by one through AddBuff after both containers were
                    // cleared, so the result holds exactly the ids in this packet.
                    ushort buffCount = msg.ReaduShort();
                    for (ushort i = 0; i < buffCount; i++)
                    {
                        uint id = msg.ReadUInt();
                        cBossInfo.AddBuff(id);
                    }

                    cBossInfo.nNextBuyID = msg.ReadUInt();
                    cBossInfo.dwNextCost = msg.ReadUInt();
                    // The revive cooldown arrives in seconds. A nonzero value gets one extra
                    // second before it becomes an absolute revive time; for example 30 becomes 31,
                    // so relifeTime is server time plus 31 s, while 0 stays 0 and makes relifeTime
                    // equal to the current server time.
                    ushort cdTime = msg.ReaduShort();
                    if (cdTime > 0)
                        cdTime += 1;		//延迟秒数

                    cBossInfo.relifeTime = Game.GetInstance().GetServerTime().AddSeconds(cdTime);
                    cBossInfo.dwReviveCost = msg.ReaduShort();
                    cBossInfo.nHurtGot = msg.ReaduShort();
                    cBossInfo.nTimesGot = msg.ReaduShort();

                    // SetNextTime runs only after every field has been filled, so it sees the
                    // alive flag and the timing values from this packet.
                    cBossInfo.SetNextTime();

                    // The UI is touched only if a BossPage object exists, so boss data can arrive
                    // and be stored while the page is closed.
                    GameObject page = CloverUtils.GetUIObjByName("BossPage");
                    if (page != null)
                    {
                        BossPage bossPage = page.GetComponent<BossPage>();
                        bossPage.Refresh();
                        bossPage.CountRelife();
                        // When the page has no boss model yet, DelyUpdate is called in addition to
                        // Refresh and CountRelife.
                        if (bossPage.model == null)
                        {
                            bossPage.DelyUpdate();
                        }
                    }
                    break;
                }
            #endregion

            #region boss战斗结束
            case Command.MSG_S2C_BOSS_BATTLE_END:
                {
                    // The end-of-battle message is stored whole and unread in QuestManager, and
                    // flagBattleFail is set to "Boss"; any fields in it are left for whatever
                    // later reads QuestManager.msg.
                    Singleton<QuestManager>.GetInstance().msg = msg;
                    Game.GetInstance().flagBattleFail = "Boss";
                    break;
                }
            #endregion

            #region boss购买BUFF回包 
            case Command.MSG_S2C_BOSS_SHOPPING_BUFF:
                {
                    // The reply holds three uints: the bought buff id, then the id and the cost of
                    // the next purchase. They are read before the boss info is touched so the read
                    // order matches the packet.
                    uint id = msg.ReadUInt();
                    uint nNextBuyID = msg.ReadUInt();
                    uint dwNextCost = msg.ReadUInt();

                    tagBossInfo bossInfo = Singleton<QuestManager>.GetInstance().stBoss;
                    // Unlike the full data packet, this adds a single buff to the existing set
                    // without clearing it first.
                    bossInfo.AddBuff(id);
                    bossInfo.nNextBuyID = nNextBuyID;
                    bossInfo.dwNextCost = dwNextCost;

                    // RefreshBossPage redraws the boss page and, if its reward panel is open, that
                    // panel as well.
                    RefreshBossPage();
                    break;
                }
            #endregion

            #region 领取伤害奖励
            case Command.MSG_S2C_BOSS_HURT_REWARD:
                {
                    ushort state = msg.ReaduShort();
                    /*奖励领取状态
                        0成功
                        1失败
                    */

                    Singleton<QuestManager>.GetInstance().stBoss.nHurtGot = state;
                    RefreshBossPage();
                    break;
                }
            #endregion

            #region 领取次数奖励
            case Command.MSG_S2C_BOSS_TIMES_REWARD:
                {
                    // The reward state for times is written into nTimesGot the same way the damage
                    // reward state is written into nHurtGot.
                    Singleton<QuestManager>.GetInstance().stBoss.nTimesGot = msg.ReaduShort();
                    RefreshBossPage();
                    break;
                }
            #endregion

            #region 清除CD成功
            case Command.MSG_S2C_BOSS_CD:
                {
                    // Setting the revive time to the current server time ends the cooldown at
                    // once, and CountRelife then picks up the new time.
                    Singleton<QuestManager>.GetInstance().stBoss.relifeTime = Game.GetInstance().GetServerTime();
                    GameObject page = CloverUtils.GetUIObjByName("BossPage");
                    if (page)
                    {
                        BossPage bossPage = page.GetComponent<BossPage>();
                        bossPage.CountRelife();

                        // The ready request is sent only when the boss page is open.
                        // ReadyForBossBattle returns without sending if an earlier ready request
                        // is still flagged as pending.
                        getInstance().ReadyForBossBattle();
                    }
                    break;
                }
            #endregion

            #region  BOSS开启
            case Command.MSG_S2C_BOSS_OPEN:
                {
                    // Same alive flag rule as in the full data packet: only 1 means alive. No
                    // other boss field is updated here.
                    int preState = msg.ReadByte();
                    tagBossInfo cBossInfo = Singleton<QuestManager>.GetInstance().stBoss;
                    if (preState == 1)
                    {
                        cBossInfo.isAlive = true;
                    }
                    else
                    {
                        cBossInfo.isAlive = false;
                    }
                    break;
                }
            #endregion

            #region BOSS战 伤害信息，用于兼容不同机型低延迟的科学、动态处理
            case Command.MSG_S2C_BOSS_BATTLE_INFO:
                {
                    // This reply answers the battle begin request, so the pending-begin flag that
                    // BeginBattle set is cleared before anything else.
                    isSendBattleBeigenFlag = false;
                    // The packet is acted on only while the battlefield is in boss mode. Otherwise
                    // its two uints are left unread and nothing changes.
                    if (Battlefield.GetInstance().pktype == Battlefield.PK_TYPE.PK_BOSS)
                    {
                        // The first uint replaces the hp of the first enemy troop. The second is
                        // compared with it: isCanBeKill is true when that value is greater than or
                        // equal to the stored hp. For example, 1000 and 1000 gives true, and 1000
                        // and 400 gives false.
                        Battlefield.GetInstance().enemyTroops[0].tagTPty.dwHp = msg.ReadUInt();
                        uint curHP = msg.ReadUInt();
                        Singleton<QuestManager>.GetInstance().stBoss.isCanBeKill = curHP < Battlefield.GetInstance().enemyTroops[0].tagTPty.dwHp ? false : true;
                        // The region change to the battlefield scene happens only after the boss
                        // hp has been set, so the battle starts with the server's values.
                        Game.GetInstance().ChangeRgn(Battlefield.GetInstance().GetSceneID());
                    }
                    break;
                }
            #endregion

            #region boss死亡
            case Command.MSG_S2C_BOSS_DIE:
                {
                    // Marking the boss dead comes before SetNextTime, so the next-time calculation
                    // sees the dead state.
                    Singleton<QuestManager>.GetInstance().stBoss.isAlive = false;
                    Singleton<QuestManager>.GetInstance().stBoss.SetNextTime();
                    // In boss mode, both pending flags are cleared, the ready flag and the begin
                    // flag. This lets a later ReadyForBossBattle send again instead of returning
                    // early.
                    if (Battlefield.GetInstance().pktype == Battlefield.PK_TYPE.PK_BOSS)
                    {
                        if (isSendBattleReadyFlag)
                        {
                            isSendBattleReadyFlag = false;
                        }
                        if (isSendBattleBeigenFlag)
                        {
                            isSendBattleBeigenFlag = false;
                        }
                    }

                    // This case looks the page up with GetUIObjUnderCameraByName, while the other
                    // cases use GetUIObjByName. If the page is found, it is switched out of its
                    // activity state.
                    GameObject bossPage = CloverUtils.GetUIObjUnderCameraByName("BossPage");
                    if (bossPage)
                    {
                        BossPage comp = bossPage.GetComponent<BossPage>();
                        comp.SetActivityState(false);
                    }
                    break;
                }
            #endregion

            default:
                break;
        }
    }

    /// <summary>
    /// Shared by the buff and reward replies. It does nothing if the boss page is closed.
    /// </summary>
    private void RefreshBossPage()
    {
        GameObject page = CloverUtils.GetUIObjByName("BossPage");
        if (page)
        {
            BossPage comp = page.GetComponent<BossPage>();
            comp.Refresh();

            // The page is expected to have a child named RewardPage. The reward view is updated
            // only while that child is active, so a hidden reward panel is not redrawn.
            GameObject rewards = page.transform.Find("RewardPage").gameObject;
            if (rewards.activeSelf)
            {
                comp.bossRewardPage.UpdateView();
            }
        }
    }

    /// <summary>
    /// 清除副本抓捕次数
    /// </summary>
    public void ResetTagDungeonTimes(int dungeonID)
    {
        UMessage msg = new UMessage((uint)Command.MSG_C2S_BATTLE_CHAPTER_RESET);
        msg.Add(dungeonID);
        this.socket.Send(msg);
    }

    /// <summary>
    /// 战斗准备
    /// </summary>
    public void ReadyForBattle(int id)
    {
        // The dungeon id is written as an int right after the command id.
        UMessage msg = new UMessage((uint)Command.MSG_C2S_BATTLE_READY);
        msg.Add(id);
        this.socket.Send(msg);

        // Setting this flag also blocks ReadyForBossBattle until a boss death clears the flag.
        isSendBattleReadyFlag = true;
    }

    //询问是否可以挑战BOSS
    public void AskCanChallengeBoss()
    {
        UMessage msg = new UMessage((uint)Command.MSG_C2S_BOSS_OPEN);
        this.socket.Send(msg);
    }

    /// <summary>
    /// 发送BOSS 数据请求
    /// </summary>
    public void SendForBossData()
    {
        UMessage msg = new UMessage((uint)Command.MSG_C2S_BOSS_DATA);
        this.socket.Send(msg);
    }

    //BOSS战的战斗准备工作
    public void ReadyForBossBattle()
    {
        // This guard stops a second boss ready request while one is pending. The flag is cleared
        // only in the boss death handler, and only in boss mode.
        if (isSendBattleReadyFlag)
        {
            return;
        }

        // The battlefield is set up locally before the request is sent: a random battle scene,
        // dungeon id -1, and boss mode. Later replies such as the battle info packet check that
        // mode.
        Battlefield.GetInstance().SetSceneID(Singleton<SceneManager>.GetInstance().GetRandomBattleScene());
        Battlefield.GetInstance().SetDungeonID(-1);
        Battlefield.GetInstance().pktype = Battlefield.PK_TYPE.PK_BOSS;

        UMessage msg = new UMessage((uint)Command.MSG_C2S_BOSS_READY);
        this.socket.Send(msg);

        isSendBattleReadyFlag = true;
    }

    /// <summary>
    /// 购买BUFF
    /// </summary>
    public void BuyBuff4Boss()
    {
        UMessage msg = new UMessage((uint)Command.MSG_C2S_BOSS_BUFF_SHOPPING);
        this.socket.Send(msg);
    }

    /// <summary>
    /// 发送清除Boss CD请求
    /// </summary>
    public void ClearCD4Boss()
    {
        UMessage msg = new UMessage((uint)Command.MSG_C2S_BOSS_CD);
        this.socket.Send(msg);
    }

    /// <summary>
    /// 领取伤害奖励
    /// </summary>
    /// <param name="damage">达标的伤害值</param>
    public void GetBossHurtReward(uint damage)
    {
        UMessage msg = new UMessage((uint)Command.MSG_C2S_BOSS_HURT_REWARD);
        msg.Add(damage);
        this.socket.Send(msg);
    }

    /// <summary>
    /// 领取次数奖励
    /// </summary>
    /// <param name="times">达标的次数</param>
    public void GetBossTimesReward(ushort times)
    {
        UMessage msg = new UMessage((uint)Command.MSG_C2S_BOSS_TIMES_REWARD);
        msg.Add(times);
        this.socket.Send(msg);
    }
    //援军抓捕点击发送到服务器
    public void SendLotteryID(byte type, ushort uID)
    {
        UMessage msg = new UMessage((uint)Command.MSG_C2S_BATTLE_DOLOTTERY);
        // The packet length depends on type. The ushort id is appended only for type 1, so type 0
        // carries a single byte.
        msg.Add(type);//type=0抓捕类型，type=1援军类型
        if (type == 1)
        {
            msg.Add(uID);
        }
        this.socket.Send(msg);
    }
    //询问抓捕援军剩余次数
    public void AskVipLotteryLeftTimes()
    {
        UMessage msg = new UMessage((uint)Command.MSG_C2S_BATTLE_DOLOTTERY_PRE);
        this.socket.Send(msg);
    }

    /// <summary>
    /// 开始疯狂抓捕
    /// </summary>
    /// <param name="wCount">索要抓捕的次数</param>
    public void RollsForBattle(int id, ushort wCount)
    {
        UMessage msg = new UMessage((uint)Command.MSG_C2S_BATTLE_ROLLS);
        // The body is an int id followed by a ushort count of the rolls requested.
        msg.Add(id);
        msg.Add(wCount);
        this.socket.Send(msg);
    }

    /// <summary>
    /// 消除战斗CD
    /// </summary>
    public void ApplyForEraseCD()
    {
        UMessage msg = new UMessage((uint)Command.MSG_C2S_BATTLE_ROLL_CD_ERASE);
        this.socket.Send(msg);
    }


    /// <summary>
    /// 请求获取战斗CD
    /// </summary>
    public void RequestForCDTime()
    {
        UMessage msg = new UMessage((uint)Command.MSG_C2S_BATTLE_ROLL_PRE);
        this.socket.Send(msg);
    }

    /// <summary>
    /// 开始战斗
    /// </summary>
    public void BeginBattle(Dictionary<Guid,byte> embattleIDDic, Battlefield.PK_TYPE pktype)
    {
        // The begin flag is raised before the type check. The local branch below lowers it again,
        // so it stays raised only when a begin packet is actually sent.
        isSendBattleBeigenFlag = true;

        UInt32 iType = 0;
        // Only boss and union-rob battles send a begin packet to the server, and union rob also
        // clears the War3 singleton first.
        if (pktype == Battlefield.PK_TYPE.PK_BOSS)
        {
            iType = (uint)Command.MSG_C2S_BOSS_BATTLE_BEGIN;
        }
        else if (pktype == Battlefield.PK_TYPE.PK_UNION_ROB)
        {
            iType = (uint)Command.MSG_C2S_UNION_ROB_BEGIN;
            Singleton<War3>.GetInstance().Clear();
        }
        else
        {
            // For every other battle type nothing is sent. The formation is copied into
            // PVPDataReader.embattleDic, which IHateBattle, SendBattleResult and IHateNormalBattle
            // later serialize, and the scene is switched locally.
            Singleton<PVPDataReader>.GetInstance().embattleDic.Clear();
            foreach (var data in embattleIDDic)
            {
                Singleton<PVPDataReader>.GetInstance().embattleDic.Add(data.Key, data.Value);
            }

            Game.GetInstance().ChangeRgn(Battlefield.GetInstance().GetSceneID());
            isSendBattleBeigenFlag = false;
            return;
        }

        UMessage msg = new UMessage(iType);
        // Wire layout: a ushort entry count, then each Guid key followed by its byte value, in the
        // dictionary's enumeration order.
        ushort sendLength = (ushort)embattleIDDic.Count;
        msg.Add(sendLength);
        foreach (var data in embattleIDDic)
        {
            msg.Add(data.Key);
            msg.Add(data.Value);
        }

        this.socket.Send(msg);
    }

    /// <summary>
    /// 回合结束消息
    /// </summary>
    public void QuestNextRound()
    {
        UMessage msg = new UMessage((uint)Command.MSG_C2S_BATTLE_XP);
        // The round-end message and the commander skill message share one command; this leading
        // byte, 0 here and 1 in CommanderSkill, tells them apart.
        msg.Add((byte)0);
        this.socket.Send(msg);
    }
    /// <summary>
    /// 指挥技能
    /// </summary>
    public void CommanderSkill(int skillID)
    {
        UMessage msg = new UMessage((uint)Command.MSG_C2S_BATTLE_XP);
        msg.Add((byte)1);
        // The skill id follows the 1 byte as an int.
        msg.Add((int)skillID);
        this.socket.Send(msg);
    }
    /// <summary>
    /// 战斗结束消息
    /// </summary>
    public void BattleEnd(Battlefield.PK_TYPE pktype)
    {
        UInt32 iType = 0;
        // Only boss and union-rob battles send an end message. For any other type the method
        // returns without sending.
        if (pktype == Battlefield.PK_TYPE.PK_BOSS)
        {
            iType = (uint)Command.MSG_C2S_BOSS_BATTLE_END;
        }
        else if (pktype == Battlefield.PK_TYPE.PK_UNION_ROB)
        {
            iType = (uint)Command.MSG_C2S_UNION_ROB_END;
        }
        else
        {
            return;
        }

        UMessage msg = new UMessage(iType);
        this.socket.Send(msg);
    }

    public void SendChapterReward(ushort nID, ushort nStar)
    {
        // Two ushorts are sent: the chapter id and then the star value.
        UMessage msg = new UMessage((uint)Command.MSG_C2S_BATTLE_CHAPTER_STAR);
        msg.Add(nID);
        msg.Add(nStar);
        this.socket.Send(msg);
    }

    public void IHateBattle()
    {
        UMessage msg = new UMessage((uint)Command.MSG_C2S_BATTLE_QUICK);
        // The quick battle packet serializes the formation saved in PVPDataReader by BeginBattle's
        // local branch, using the same count-then-pairs layout.
        ushort sendLength = (ushort)Singleton<PVPDataReader>.GetInstance().embattleDic.Count;
        msg.Add(sendLength);
        foreach (var data in Singleton<PVPDataReader>.GetInstance().embattleDic)
        {
            msg.Add(data.Key);
            msg.Add(data.Value);
        }
        this.socket.Send(msg);
    }

    public void SendBattleResult(byte cStar)
    {
        UMessage msg = new UMessage((uint)Command.MSG_C2S_BATTLE_TEST);
        // The result packet starts with the same formation block used by IHateBattle.
        ushort sendLength = (ushort)Singleton<PVPDataReader>.GetInstance().embattleDic.Count;
        msg.Add(sendLength);
        foreach (var data in Singleton<PVPDataReader>.GetInstance().embattleDic)
        {
            msg.Add(data.Key);
            msg.Add(data.Value);
        }
        // The star value sits in the low three bits and the detail count is shifted above them.
        // For example, cStar 3 with 5 details gives 3 + (5 << 3) = 43.
        int sendInt = cStar + (Battlefield.GetInstance().detailList.Count << 3);
        msg.Add(sendInt);        //状态(2^0)通关(2^1)胜利
        // The per-action details are written only when cStar is nonzero. With cStar 0 the packet
        // ends after the packed int, even though the count in its upper bits may be nonzero.
        if (cStar != 0)
        {
            for (int i = 0; i < Battlefield.GetInstance().detailList.Count; i++)
            {
                // Each action is written as atkID and skillID, then a ushort count of sub-skill
                // lists. Each sub list is a ushort count followed by targetID and value pairs, so
                // the reader must nest the loops in the same order.
                var unit = Battlefield.GetInstance().detailList[i];
                msg.Add(unit.atkID);
                msg.Add(unit.skillID);
                ushort skillLength = (ushort)unit.subSkillInfoList.Count;
                msg.Add(skillLength);
                for (int j = 0; j < skillLength; j++)
                {
                    var sub = unit.subSkillInfoList[j];
                    msg.Add((ushort)sub.Count);
                    for (int k = 0; k < sub.Count; k++)
                    {
                        msg.Add(sub[k].targetID);
                        msg.Add(sub[k].value);
                    }
                }
            }
        }
        this.socket.Send(msg);
    }

    public void IHateNormalBattle()
    {
        // Same formation layout as IHateBattle, sent under the chapter quick-battle command.
        UMessage msg = new UMessage((uint)Command.MSG_C2S_BATTLE_CHARPTER_QUICK);
        ushort sendLength = (ushort)Singleton<PVPDataReader>.GetInstance().embattleDic.Count;
        msg.Add(sendLength);
        foreach (var data in Singleton<PVPDataReader>.GetInstance().embattleDic)
        {
            msg.Add(data.Key);
            msg.Add(data.Value);
        }
        this.socket.Send(msg);
    }

    #region 可爱的好友信息
    /// <summary>
    /// 好友信息
    /// </summary>
    /// <param name="msg"></param>
    public void OnFriendMessage(UMessage msg)
    {
        Command type = (Command)msg.GetMsgType();
        switch (type)
        {
            case Command.MSG_S2C_FRIEND_INIT:
                {
                    // The local friend list is cleared first, so the init packet fully replaces it
                    // rather than merging.
                    Game.GetInstance().mainShape.ClearFriend();

                    //读取服务器传来的好友列表
                    ushort num = msg.ReaduShort();
                    for (ushort i = 0; i < num; i++)
                    {
                        var stFriend = new tagFriend();
                        stFriend.strName = msg.ReadString();
                        stFriend.nLevel = msg.ReaduShort();
                        stFriend.cSex = msg.ReadByte();
                        // The online byte follows the same rule as the boss alive flag: only 1
                        // means online.
                        if (msg.ReadByte() == 1)
                        {
                            stFriend.bOnline = true;
                        }
                        else
                        {
                            stFriend.bOnline = false;
                        }
                        stFriend.nMilitaryRank = msg.ReaduShort();
                        stFriend.nVIP = msg.ReaduShort();
                        stFriend.nFight = msg.ReadUInt();
                        stFriend.cWishState = msg.ReadByte();
                        // The last login time arrives as a uint and is converted with
                        // CloverUtils.CPlusTime2CSharp before being stored.
                        stFriend.lastLoginTime = CloverUtils.CPlusTime2CSharp(msg.ReadUInt());

                        Game.GetInstance().mainShape.AddFriend(stFriend);
                    }

                    // The friend page is redrawn only when at least one friend was received.
                    if (num > 0)
                    {
                        Game.GetInstance().mainShape.UpdateFriendPage();
                    }
                    break;
                }
            case Command.MSG_S2C_FRIEND_ADD:
                {
                    // The leading byte gates the whole body. When it is not 1 nothing more is read
                    // and no friend is added.
                    bool bOp = msg.ReadByte() == 1 ? true : false;

                    if (bOp)
                    {
                        //读取服务器传来的好友信息
                        var stFriend = new tagFriend();
                        stFriend.strName = msg.ReadString();
                        stFriend.nLevel = msg.ReaduShort();
                        stFriend.cSex = msg.ReadByte();
                        if (msg.ReadByte() == 1)
                        {
                            stFriend.bOnline = true;
                        }
                        else
                        {
                            stFriend.bOnline = false;
                        }
                        stFriend.nMilitaryRank = msg.ReaduShort();
                        stFriend.nVIP = msg.ReaduShort();
                        stFriend.nFight = msg.ReadUInt();
                        // This packet carries no wish state or login time, so the wish state is
                        // set to 0 for a newly added friend.
                        stFriend.cWishState = 0;

                        Game.GetInstance().mainShape.AddFriend(stFriend);
                        Game.GetInstance().mainShape.UpdateFriendPage();
                        
                        if (Game.GetInstance().mainUI)
                        {
                            Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.ACHIEVEMENT_MARK);
                        }
                    }
                    break;
                }
            case Command.MSG_S2C_FRIEND_DEL:
                {
                    string strName = msg.ReadString();
                    Game.GetInstance().mainShape.DelFriend(strName);
                    Game.GetInstance().mainShape.UpdateFriendPage();

                    break;
                }
            case Command.MSG_S2C_FRIEND_LOGIN:
                {
                    //有好友上线，刷新状态
                    string strFriendName = msg.ReadString();
                    Game.GetInstance().mainShape.UpdateFriend(strFriendName, true);

                    break;
                }
            case Command.MSG_S2C_FRIEND_LOGOUT:
                {
                    //有好友下线，刷新状态
                    string strFriendName = msg.ReadString();
                    Game.GetInstance().mainShape.UpdateFriend(strFriendName, false);
                    break;
                }
            case Command.MSG_S2C_FRIEND_INFO_CHANGE:
                {
                    string strName = msg.ReadString();
                    // The fields are read in the order name, type byte, ushort value.
                    byte preType = msg.ReadByte();
                    ushort value = msg.ReaduShort();
                    break;
                }
            case Command.MSG_S2C_FRIEND_NOTIFY:
                {
                    // The notify type is read as a char and compared with 0. Only type 0 triggers
                    // an automatic add-friend request for that name, and only while the friend
                    // list is below its limit.
                    char preType = msg.ReadChar();
                    string strName = msg.ReadString();

                    if (preType == 0)
                    {
                        if (!Game.GetInstance().mainShape.IsFriendLimit())
                        {
                            getInstance().SendAddFriendMsg(strName);
                        }
                    }
                    break;
                }
            case Command.MSG_S2C_FRIEND_WISH_RE:
                {
                    string strFriendName = msg.ReadString();

                    // The named friend's wish state is set to 1, and the Borderlands page, if
                    // open, refreshes its friend state from it.
                    Game.GetInstance().mainShape.SetFriendWishState(strFriendName, 1);

                    GameObject page = CloverUtils.GetUIObjByName("BorderlandsPage");
                    if (page)
                    {
                        BorderlandsPage borderlands = page.GetComponent<BorderlandsPage>();
                        borderlands.UpdateFriendState();
                    }

                    break;
                }
            case Command.MSG_S2C_FRIEND_PUSH:
                {
                    byte bType = msg.ReadByte();
                    // Push subtypes: 1 asks whether to accept a friend request; 3 clears
                    // Game.bSendQueryFriend; 2 and 4 both play the greeting effect. Any other
                    // value reads nothing further.
                    if (bType == 1)                 //添加好友请求
                    {
                        string strName = msg.ReadString();

                        // When the friend list is full the request is dropped silently, and no
                        // dialog is shown.
                        if (Game.GetInstance().mainShape.IsFriendLimit())
                        {
                            break;
                        }

                        // Accepting in the dialog calls OnAddAndGet with the requester's name,
                        // which sends the add request back to the server.
                        CloverUtils.OpenMsgBox(string.Format(StringUtil.GetInstance().GetString(11, 167), strName), strName,
                            OnAddAndGet);
                    }
                    else if (bType == 3)
                    {
                        Game.GetInstance().bSendQueryFriend = false;
                    }
                    else if (bType == 4)            //回复问安
                    {
                        string strName = msg.ReadString();
                        // Pennies returns a duration, and Penniesland is scheduled by name through
                        // MonoBehaviour.Invoke after 1.1 times that long. For example, 2 seconds
                        // becomes 2.2 seconds. Renaming Penniesland would silently break this
                        // call.
                        float time = Game.GetInstance().mainShape.Pennies(strName, bType);
                        Invoke("Penniesland", time * 1.1f);
                        break;
                    }
                    else if (bType == 2)
                    {
                        string strName = msg.ReadString();
                        float time = Game.GetInstance().mainShape.Pennies(strName, bType);
                        Invoke("Penniesland", time * 1.1f);
                    }
                    break;
                }

                #region  商会功能
                //初始化回复消息
            case Command.MSG_S2C_FRIEND_LINK_LOAD:
                {
                    // The whole invite-load payload is handed to mainShape.DecodeFriendInvite,
                    // which does the reading.
                    Game.GetInstance().mainShape.DecodeFriendInvite(msg);
                    break;
                }
                //请求生成邀请码回复
            case Command.MSG_S2C_FRIEND_LINK_GENERATE_CODE:
                {
                    // Status 0 means generation failed and no code string follows. Any other
                    // status carries the code; status 2 is also logged as unexpected. The status
                    // is stored in every case, including 0.
                    ushort preType = msg.ReaduShort();

                    if (preType == 0)
                    {
                        Debug.LogError("服务器生成邀请码失败！服务器检查为什么失败了！");
                    }
                    else
                    {
                        Game.GetInstance().mainShape.invitCode = msg.ReadString();

                        if (2 == preType)       //已生成
                        {
                            Debug.LogError("服务器说已经生成过邀请码，但是为什么MSG_S2C_FRIEND_LINK_LOAD却没收到这个邀请码呢？");
                        }
                    }
                    Game.GetInstance().mainShape.invitCodeState = preType;

                    GameObject frientInvitePage = CloverUtils.GetUIObjByName("FriendInvitePage");
                    if (frientInvitePage)
                    {
                        frientInvitePage.GetComponent<FriendInvitPage>().MsgCallRefresh();
                    }
                    break;
                }
                //随机填写邀请码回复
            case Command.MSG_S2C_FRIEND_LINK_ACCEPT_CODE:
                {
                    // Status 0, 2 and 4 each show a tip, and status 2 also stores the status as
                    // invitedState. Status 1 carries the inviter's name and asks the player to
                    // confirm. Any other status does nothing.
                    ushort preType = msg.ReaduShort();

                    if (preType == 0)
                    {
                        Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 402));
                    }
                    else if (1 == preType)
                    {
                        string name = msg.ReadString();

                        //玩家确认是否接受其他玩家的邀请
                        string contentBoundTips = string.Format(StringUtil.GetInstance().GetString(14, 1200), name);
                        // The confirm box wires its two buttons to Sure2AcceptInvite and
                        // ConcelBoundThisCode, which send the accept or the cancel message.
                        CloverUtils.OpenMessageBox(contentBoundTips, BaseDef.MSGBOX_TYPE.NORMAL, Sure2AcceptInvite, ConcelBoundThisCode);
                    }
                    else if (2 == preType)
                    {
                        Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 400));
                        Game.GetInstance().mainShape.invitedState = preType;
                    }
                    else if (4 == preType)
                    {
                        Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 405));
                    }
                    break;
                }
                //最终确认绑定回复  不需要传数据  只作响应确认
                //从这之后会做绑定玩家与玩家之间的好友关系  所以服务器会再主动发送2条好友的追加消息  直接同步到客户端
            case Command.MSG_S2C_FRIEND_LINK_ACCEPT_AFFIRM:
                {
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 404));
                    break;
                }

            case Command.MSG_S2C_FRIEND_LINK_LEVEL_REWARD:
                {
                    Guid friendPlayerGuid = msg.ReadGuid();
                    ushort index = msg.ReaduShort();

                    BaseDef.InviteReward friend = Game.GetInstance().mainShape.GetInvitePlayerByGuid(friendPlayerGuid);
                    if (friend != null)
                    {
                        // The reward index is stored as a bit flag. For example, index 3 ORs in
                        // the value 8 and leaves the other claimed bits in place.
                        friend.rewardLvState |= (uint)(1 << index);
                    }
                    else
                    {
                        Debug.LogError("没有找到Guid为" + friendPlayerGuid + "的邀请到的玩家信息！");
                    }

                    GameObject frientInvitePage = CloverUtils.GetUIObjByName("FriendInvitePage");
                    if (frientInvitePage)
                    {
                        frientInvitePage.GetComponent<FriendInvitPage>().MsgCallRefresh();
                    }
                    break;
                }
            case Command.MSG_S2C_FRIEND_LINK_RECHARGE_REWARD:
                {
                    ushort index = msg.ReaduShort();

                    List<BaseDef.FinviteReturn> tagFirendReturn = null;

                    // The recharge rewards are kept under key 1 in m_mapFReturn. If that key is
                    // missing the state is not changed, but the invite page still refreshes.
                    Singleton<QuestManager>.GetInstance().m_mapFReturn.TryGetValue((byte)1, out tagFirendReturn);

                    if (tagFirendReturn != null)
                    {
                        // The index from the server is used directly as the list position and
                        // marks that entry as claimed.
                        tagFirendReturn[index].gotState = 1;
                    }

                    GameObject frientInvitePage = CloverUtils.GetUIObjByName("FriendInvitePage");
                    if (frientInvitePage)
                    {
                        frientInvitePage.GetComponent<FriendInvitPage>().MsgCallRefresh();
                    }
                    break;
                }
                #endregion

            case Command.MSG_S2C_FRIEND_VIEW:
            case Command.MSG_S2C_FRIEND_LINK_VIP_REWARD:
            default:
                break;
        }
    }
    #endregion


    public void Penniesland()
    {
        // The greeting object may not exist yet. When it does, the inner effect child is hidden,
        // the outer child plays its stand animation, and the box collider is re-enabled so the
        // object can be clicked again.
        if (Game.GetInstance().mainShape.penniesObj)
        {
            Game.GetInstance().mainShape.penniesObj.transform.Find("C_jiangluoyiliaoxiang/C_jiangluyiliaoxiang").gameObject.SetActive(false);
            Game.GetInstance().mainShape.penniesObj.transform.Find("C_jiangluoyiliaoxiang").animation.Play("stand");
            Game.GetInstance().mainShape.penniesObj.GetComponent<BoxCollider>().enabled = true;
        }
    }
    public static void OnAddFriend(string str)
    {
        // Unlike OnAddAndGet, this also requests the greeting reward for the name and opens the
        // greeting effect.
        getInstance().SendAddFriendMsg(str);
        getInstance().SendQueryFriendReward(str);
        Game.GetInstance().mainShape.OpenPennies();
    }
    public static void OnAddAndGet(string str)
    {
        getInstance().SendAddFriendMsg(str);
    }
    /// <summary>
    /// 发送添加好友请求
    /// </summary>
    public void SendAddFriendMsg(string strName)
    {
        // Every add-friend request goes through this limit check. When the list is full, a tip is
        // shown and nothing is sent.
        if (Game.GetInstance().mainShape.IsFriendLimit())
        {
            Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 172));
            return;
        }

        UMessage msg = new UMessage((uint)Command.MSG_C2S_FRIEND_ADD);
        msg.Add(strName);
        this.socket.Send(msg);
    }

    /// <summary>
    /// 发送删除好友请求
    /// </summary>
    public void SendDelFriendMsg(string strName)
    {
        UMessage msg = new UMessage((uint)Command.MSG_C2S_FRIEND_DEL);
        msg.Add(strName);
        this.socket.Send(msg);
    }

    /// <summary>
    /// 给好友许愿
    /// </summary>
    public void SendWishFriend(string strFriendName)
    {
        UMessage msg = new UMessage((uint)Command.MSG_C2S_FRIEND_WISH);
        msg.Add(strFriendName);
        this.socket.Send(msg);
    }


    /// <summary>
    /// 向服务器发起查询好友列表的请求
    /// </summary>
    public void SendQueryFriend()
    {
        UMessage msg = new UMessage((uint)Command.MSG_C2S_FRIEND_REQUEST_PUSH);
        this.socket.Send(msg);
    }

    /// <summary>
    /// 向服务器发起查询好友问安奖励的请求
    /// </summary>
    public void SendQueryFriendReward(string strName)
    {
        // The friend's name is the only field sent.
        UMessage msg = new UMessage((uint)Command.MSG_C2C_FRIEND_ASSITANT_REWARD);
        msg.Add(strName);
        this.socket.Send(msg);
    }


    #region 商会协议
    /// <summary>
    /// 请求生成邀请码
    /// </summary>
    public void MakeMyInviteCode()
    {
        UMessage msg = new UMessage((uint)Command.MSG_C2S_FRIEND_GENERATECODE);
        this.socket.Send(msg);
    }

    /// <summary>
    /// 填写邀请码，查询此玩家是谁
    /// </summary>
    /// <param name="code"></param>
    public void QuestCodePlayerInfo(string code)
    {
        // The typed code is sent as a string, and the reply comes back as
        // MSG_S2C_FRIEND_LINK_ACCEPT_CODE.
        UMessage msg = new UMessage((uint)Command.MSG_C2S_FRIEND_ACCEPTCODE);
        msg.Add(code);
        this.socket.Send(msg);
    }

    /// <summary>
    /// 确定接受推荐人的绑定邀请  这里不需要传自己的码  服务器会有一次查自己码的数据库操作
    /// </summary>
    public void Sure2AcceptInvite()
    {
        UMessage msg = new UMessage((uint)Command.MSG_C2S_FRIEND_ACCEPTCODE_AFFIRM);
        this.socket.Send(msg);
        // After the accept message is sent, the FriendCommanderPage is destroyed if it is open.
        GameObject picturePart = CloverUtils.GetUIObjByName("FriendCommanderPage");

        if (picturePart)
        {
            picturePart.GetComponent<FriendCommanderPage>().DestroyPage();
        }
    }

    /// <summary>
    /// 拒绝推荐人的绑定邀请
    /// </summary>
    public void ConcelBoundThisCode()
    {
        UMessage msg = new UMessage((uint)Command.MSG_C2S_FRIEND_LINK_CANCEL_ACCEP);
        this.socket.Send(msg);
    }


#endregion

    #region 请求 领取 “首次充值的伙伴” 奖励

    public void GiveMeReChargeReward(ushort indexID)
    {
        // The index sent here is the list position that the recharge reward reply marks as
        // claimed.
        UMessage msg = new UMessage((uint)Command.MSG_C2S_FRIEND_LINK_RECHARGE_REWARD);
        msg.Add(indexID);
        this.socket.Send(msg);
    }

    /// <summary>
    /// 领取“希望的延续”阶梯奖励
    /// </summary>
    /// <param name="index">领取奖励的编号</param>
    /// <param name="tagGuid">被领奖的玩家</param>
    public void GiveMeFriendLvReward(Guid tagGuid, ushort index)
    {
        UMessage msg = new UMessage((uint)Command.MSG_C2S_FRIEND_LINK_LEVEL_REWARD);
        // The Guid identifies the invited player and comes before the reward index, matching the
        // order the level reward reply reads them.
        msg.Add(tagGuid);
        msg.Add(index);
        this.socket.Send(msg);
    }

    public void GiveMeFriendVipLvReward(Guid tagGuid, ushort index)
    {
        // Same layout as GiveMeFriendLvReward, sent under the VIP reward command. Its reply
        // reaches the no-op branch of the friend switch.
        UMessage msg = new UMessage((uint)Command.MSG_C2S_FRIEND_LINK_VIP_REWARD);
        msg.Add(tagGuid);
        msg.Add(index);
        this.socket.Send(msg);
    }
    #endregion
}
}
