/*
 * Handles every union-related message from the server and turns it into client state and UI
 * updates. OnUnionMessage switches on the command type and reads that command's fields from the
 * message in a fixed order, so each case's reads must match the server's layout exactly. Most
 * cases write into the shared UnionDataReader singleton, such as the player's own union, member
 * and applicant collections, rank lists, boss state and loaded flags. Each case then finds the
 * relevant UI page by name and refreshes it only if it exists and, where checked, is active. Some
 * cases also call this class's Quest4… methods, or schedule delayed methods by name with Invoke.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using USocket.Messages;
using USocket.Cmd;

namespace CalriVex
{
    public partial class NetManager : MonoBehaviour
    {
        /// <summary>
        /// Entry point for union messages. The type from GetMsgType is cast to Command and matched
        /// against the cases below. A type with no matching case does nothing and reads nothing
        /// from msg.
        /// </summary>
        public void OnUnionMessage(UMessage msg)
        {
            switch ((Command)msg.GetMsgType())
            {
                // Sent when the player's own create request succeeds. The payload is one union
                // record followed by the creator's member record, and both must be read in this
                // order.
                case Command.MSG_S2C_UNION_CREATE:  // 创建军团成功
                    {
                        // Union record layout, which the create-all and all-info cases read in the
                        // same order: guid, name, level, wealth, defence, icon, occupy state,
                        // member count, leader name.
                        UnionData ud = new UnionData();
                        ud.unionGuid = msg.ReadGuid();
                        ud.unionName = msg.ReadString();
                        ud.level = msg.ReaduShort();
                        ud.unionWealth = msg.ReadUInt();
                        ud.unionDefence = msg.ReadUInt();
                        ud.unionIcon = msg.ReaduShort();
                        ud.occupyState = msg.ReadByte();
                        ud.m_Count = msg.ReaduShort();
                        ud.leaderName = msg.ReadString();
                        // Marking the new union as own lets list views tell it apart from unions
                        // the player has only applied to.
                        ud.proState = (byte)UnionProState.own;
                        // Replaces the stored own union outright. Later cases compare incoming
                        // names and guids against this instance.
                        Singleton<UnionDataReader>.GetInstance().myUnion = ud;
                        // The localized success text is used as a format string, and the union
                        // name fills its {0} slot.
                        Game.GetInstance().ShowTips(string.Format(StringUtil.GetInstance().GetString((int)BaseDef.StringType.STRING_UNION, (int)UnionStr.UNION_CREATE_SUCESS), ud.unionName), null);

                        UnionPlayerData upd = new UnionPlayerData();
                        // This ushort is read only to move past it, because the creator's member
                        // record starts right after it.
                        uint length = (uint)msg.ReaduShort();
                        upd.guid = msg.ReadGuid();
                        upd.name = msg.ReadString();
                        upd.nLevel = msg.ReaduShort();
                        upd.cSex = msg.ReadByte();
                        upd.wMilitaryRank = msg.ReaduShort();
                        upd.fight = msg.ReadUInt();
                        upd.vipLv = msg.ReaduShort();
                        // Position 1 means leader throughout this file; the member-data case sorts
                        // position 1 into unionLeader and position 2 into asUnionLeaderList. A
                        // mismatch here is only logged, and parsing goes on.
                        upd.position = msg.ReadByte();
                        if (upd.position != 1)
                        {
                            Debug.LogError("刚创建的军团自己不是团长，是不是消息读错了？");
                        }
                        upd.devotePoint = msg.ReadUInt();
                        // The creator is stored as the leader, not added to dicUnionPlayer, which
                        // matches how the member-data case files position 1.
                        Singleton<UnionDataReader>.GetInstance().unionLeader = upd;

                        string msgstr = StringUtil.GetInstance().GetString((int)BaseDef.StringType.STRING_UNION, (int)UnionStr.UNION_CREATE_SUCESS_MSG);
                        msgstr = string.Format(msgstr, ud.unionName);
                        Game.GetInstance().AddChatText((byte)CHAT_ACT_TYPE.CHAT_ACT_FAMILY, null, msgstr);
                        // Guids of unions the player had applied to are dropped once the player
                        // owns a union. Entering a union clears the list the same way.
                        Singleton<UnionDataReader>.GetInstance().appIngList.Clear();
                        // GetUIObjByName can give back nothing when the page isn't open. Unity's
                        // bool conversion of a GameObject is false for null or destroyed objects,
                        // so the page switch is skipped in that case.
                        GameObject go = CloverUtils.GetUIObjByName("UnionPage");
                        if (go)
                        {
                            go.GetComponent<UnionPage>().Go2UnionManagePage();
                        }
                    }
                    break;

                // Broadcast when any player creates a union. The record is appended to the
                // known-union list so that an open list view can show it.
                case Command.MSG_S2C_UNION_CREATE_ALL: // 其他人创建军团
                    {
                        UnionData ud = new UnionData();
                        ud.unionGuid = msg.ReadGuid();
                        ud.unionName = msg.ReadString();
                        ud.level = msg.ReaduShort();
                        ud.unionWealth = msg.ReadUInt();
                        ud.unionDefence = msg.ReadUInt();
                        ud.unionIcon = msg.ReaduShort();
                        ud.occupyState = msg.ReadByte();
                        ud.m_Count = msg.ReaduShort();
                        ud.leaderName = msg.ReadString();
                        // 自己已经加入的军团也会走此流程，但UnionDataList并非空，所以这里需要额外的逻辑判断
                        if (ud.unionName == Singleton<UnionDataReader>.GetInstance().myUnion.unionName)
                        {
                            ud.proState = (byte)UnionProState.own;
                        }
                        // Appended without checking for an existing entry, so the same union
                        // arriving twice gives two list entries.
                        Singleton<UnionDataReader>.GetInstance().unionDataList.Add(ud);
                        GameObject ugui = CloverUtils.GetUIObjByName("UnionPage");
                        if (ugui)
                        {
                            UnionPage page = ugui.GetComponent<UnionPage>();
                            // The list view is refreshed only while its subpage is visible;
                            // otherwise the new data shows the next time the list is built.
                            if (page.unionListPage.activeSelf)
                            {
                                page.ulPage.RefreshUnionListView();
                            }
                        }
                    }
                    break;
                // A server-wide union deletion. If the deleted union is the player's own, all
                // own-union state is reset first; the union is then removed from the known list
                // either way.
                case Command.MSG_S2C_UNION_DEL: // 全服删除军团
                    {
                        Guid guid = msg.ReadGuid();
                        // Checks whether the deleted union is the player's own, by comparing
                        // against the stored own union's guid.
                        if (guid == Singleton<UnionDataReader>.GetInstance().myUnion.unionGuid)
                        {
                            // 删除军团如果是自己在删本军团，那么就把必应数据都清空吧
                            if (Singleton<UnionDataReader>.GetInstance().GetSelfUnionPlayerData().position == 1)
                            {
                                // 如果是团长发的删除军团消息
                                Singleton<UnionDataReader>.GetInstance().canJoinUnion = false;
                            }
                            // A fresh UnionData replaces the own union instead of null, so name
                            // and guid comparisons in other cases keep working.
                            UnionData ud = new UnionData();
                            Singleton<UnionDataReader>.GetInstance().myUnion = ud;
                            Singleton<UnionDataReader>.GetInstance().selfBossID = 0;
                            // Member and applicant collections are emptied and their loaded flags
                            // cleared, so the next visit to the union pages requests them again.
                            // unionLeader is left as it was here, while the exit case sets it to
                            // null.
                            Singleton<UnionDataReader>.GetInstance().dicUnionPlayer.Clear();
                            Singleton<UnionDataReader>.GetInstance().dicProPlayer.Clear();
                            Singleton<UnionDataReader>.GetInstance().asUnionLeaderList.Clear();
                            Singleton<UnionDataReader>.GetInstance().isSend4MemberData = false;
                            Singleton<UnionDataReader>.GetInstance().isSend4ProData = false;
                        }
                        // 其他人删除或删除该军团之后
                        Singleton<UnionDataReader>.GetInstance().DeleteTagUnionData(guid);
                        // The manage page is only deactivated here, whereas the exit case destroys
                        // it.
                        GameObject ugui = CloverUtils.GetUIObjByName("UnionManagePage");
                        if (ugui)
                        {
                            if (ugui.activeSelf)
                            {
                                ugui.SetActive(false);
                            }
                        }
                        ugui = CloverUtils.GetUIObjByName("UnionPage");
                        if (ugui)
                        {
                            UnionPage page = ugui.GetComponent<UnionPage>();
                            // canOprate is set before Refresh so that the refresh draws the page
                            // with this value.
                            page.canOprate = true;
                            page.Refresh();
                            if (page.unionListPage.activeSelf)
                            {
                                page.ulPage.RefreshUnionListView();
                            }
                        }
                    }
                    break;

                // The server's reply to the player's own apply request. The target union is marked
                // as applying, and its guid is recorded once.
                case Command.MSG_S2C_UNION_APPLY_RE: //（申请加入/清除申请军团）回复（自己操作）
                    {
                        Guid unionGuid = msg.ReadGuid();
                        // The union must already be in the known-union list, because ud is
                        // dereferenced below without a null check.
                        UnionData ud = Singleton<UnionDataReader>.GetInstance().GetTagUnionData(unionGuid);
                        // Guards against adding the same guid twice when the server repeats the
                        // reply.
                        if (!Singleton<UnionDataReader>.GetInstance().IsTagUnionApplying(unionGuid))
                        {
                            // 如果不在申请军团ID列表中，添加进去
                            Singleton<UnionDataReader>.GetInstance().appIngList.Add(unionGuid);
                        } 
                        ud.proState = (byte)UnionProState.applying;
                        GameObject ugui = CloverUtils.GetUIObjByName("UnionListPage");
                        if (ugui)
                        {
                            UnionListPage ulp = ugui.GetComponent<UnionListPage>();
                            // Only the one changed entry is updated in the list page, not the
                            // whole view.
                            ulp.UpdateTagUnionState(ud);
                        }
                    }
                    break;

                // Another player applied to the player's union. The applicant is stored, a short
                // notice is added with server time, and a sound plays.
                case Command.MSG_S2C_UNION_ADD_APPLY: // 别人申请加入军团
                    {
                        // Applicant record layout: guid, name, level, sex, military rank, fight,
                        // VIP level. Unlike a member record, it has no position or contribution
                        // fields.
                        ProPlayerData ud = new ProPlayerData();
                        ud.guid = msg.ReadGuid();
                        ud.name = msg.ReadString();
                        ud.nLevel = msg.ReaduShort();
                        ud.cSex = msg.ReadByte();
                        ud.wMilitaryRank = msg.ReaduShort();
                        ud.fight = msg.ReadUInt();
                        ud.vipLv = msg.ReaduShort();

                        // The second argument is true here because this is a single applicant. The
                        // batch applicant case passes true only for the last item of its list.
                        Singleton<UnionDataReader>.GetInstance().AddNewProPlayerData(ud, true);
                        DateTime servertime = Game.GetInstance().GetServerTime();
                        Game.GetInstance().AddNewShortInfo((byte)ShortInfoType.Union_Apply, servertime, ud.name);
                        AudioContorller.GetInstance().Play("Audio/xiaoxi");
                    }
                    break;

                // Removes one applicant by guid after the server drops their application.
                case Command.MSG_S2C_UNION_DEL_APPLY: // 删除申请军团的玩家
                    {
                        Guid guid = msg.ReadGuid();
                        Singleton<UnionDataReader>.GetInstance().DeleteTagPlayerData(guid);
                    }
                    break;

                // Member record layout, the same as the creator record in the create case:
                // applicant fields plus position and contribution.
                case Command.MSG_S2C_UNION_ADD_MEMBER: // 添加军团成员
                    {
                        UnionPlayerData ud = new UnionPlayerData();
                        ud.guid = msg.ReadGuid();
                        ud.name = msg.ReadString();
                        ud.nLevel = msg.ReaduShort();
                        ud.cSex = msg.ReadByte();
                        ud.wMilitaryRank = msg.ReaduShort();
                        ud.fight = msg.ReadUInt();
                        ud.vipLv = msg.ReaduShort();
                        ud.position = msg.ReadByte();
                        ud.devotePoint = msg.ReadUInt();

                        // Filing by position is left to AddUnionMember, unlike the batch member
                        // case, which sorts by position inline.
                        Singleton<UnionDataReader>.GetInstance().AddUnionMember(ud);
                    }
                    break;

                // Removes one member by guid.
                case Command.MSG_S2C_UNION_DEL_MEMBER: // 删除军团成员
                    {
                        Guid guid = msg.ReadGuid();
                        Singleton<UnionDataReader>.GetInstance().DeletTagUnionPlayerData(guid);
                    }
                    break;

                // The player left their union. All own-union state is reset and the manage page is
                // destroyed, so it is rebuilt from scratch when next opened.
                case Command.MSG_S2C_UNION_EXIT: // 自己离开军团
                    {
                        UnionData ud = new UnionData();
                        UnionPlayerData upd = new UnionPlayerData();
                        // As in the delete case, myUnion gets a fresh instance rather than null,
                        // but unionLeader is explicitly cleared here.
                        Singleton<UnionDataReader>.GetInstance().myUnion = ud;
                        Singleton<UnionDataReader>.GetInstance().unionLeader = null;
                        Singleton<UnionDataReader>.GetInstance().dicUnionPlayer.Clear();
                        Singleton<UnionDataReader>.GetInstance().dicProPlayer.Clear();
                        Singleton<UnionDataReader>.GetInstance().asUnionLeaderList.Clear();
                        Singleton<UnionDataReader>.GetInstance().isSend4MemberData = false;
                        Singleton<UnionDataReader>.GetInstance().isSend4ProData = false;
                        GameObject ugui = CloverUtils.GetUIObjByName("UnionManagePage");
                        if (ugui)
                        {
                            // Destroying the page removes it outright, so GetUIObjByName no longer
                            // returns it until it is created again.
                            GameObject.Destroy(ugui);
                        }
                        ugui = CloverUtils.GetUIObjByName("UnionPage");
                        if (ugui)
                        {
                            ugui.GetComponent<UnionPage>().Refresh();
                        }
                    }
                    break;

                // No payload is read; the level change is applied locally by MyUnionLvUp.
                case Command.MSG_S2C_UNION_LEVEL_UP: // 成功提升军团等级
                    {
                        Singleton<UnionDataReader>.GetInstance().MyUnionLvUp();
                    }
                    break;

                // Full union listing, made of four sections that each start with a ushort count
                // and must be read in order: applied-union guids, union records, hatred cooldowns,
                // attack times.
                case Command.MSG_S2C_UNION_ALL_INFO:   // 发送军团信息
                    {
                        // The loaded flag is set before parsing, and only unionDataList is rebuilt
                        // from scratch.
                        Singleton<UnionDataReader>.GetInstance().isSend4UnionData = true;
                        Singleton<UnionDataReader>.GetInstance().unionDataList.Clear();
                        // 发送请求列表，表中ID为发出请求的那些军团ID
                        ushort ids = msg.ReaduShort();
                        for (ushort i = 0; i < ids; i++)
                        {
                            // appIngList is appended to without being cleared first, unlike
                            // unionDataList, so guids already in it stay and repeats add further
                            // entries.
                            Singleton<UnionDataReader>.GetInstance().appIngList.Add(msg.ReadGuid());
                        }

                        // 发送公会列表信息
                        ushort length = msg.ReaduShort();
                        for (ushort i = 0; i < length; i++)
                        {
                            UnionData ud = new UnionData();
                            ud.unionGuid = msg.ReadGuid();
                            ud.unionName = msg.ReadString();
                            ud.level = msg.ReaduShort();
                            ud.unionWealth = msg.ReadUInt();
                            ud.unionDefence = msg.ReadUInt();
                            ud.unionIcon = msg.ReaduShort();
                            ud.occupyState = msg.ReadByte();
                            ud.m_Count = msg.ReaduShort();
                            ud.leaderName = msg.ReadString();
                            // 自己已经加入的军团也会走此流程，但UnionDataList并非空，所以这里需要额外的逻辑判断
                            if (ud.unionName == Singleton<UnionDataReader>.GetInstance().myUnion.unionName)
                            {
                                ud.proState = (byte)UnionProState.own;
                            }
                            // 该军团不是自己加入的，判断自己是否已经申请加入过
                            if (Singleton<UnionDataReader>.GetInstance().IsTagUnionApplying(ud.unionGuid))
                            {
                                ud.proState = (byte)UnionProState.applying;
                            }
                            Singleton<UnionDataReader>.GetInstance().unionDataList.Add(ud);
                        }
                        ushort num = msg.ReaduShort();
                        for (ushort i = 0; i < num; i++)
                        {
                            Guid guid = msg.ReadGuid();
                            ushort cdTime = msg.ReaduShort();
                            // Each hatred entry is a guid followed by a ushort cooldown, and
                            // SetTagUnionHatred looks up the union by that guid.
                            Singleton<UnionDataReader>.GetInstance().SetTagUnionHatred(guid, cdTime);
                        }
                        ushort num2 = msg.ReaduShort();
                        for (ushort i = 0; i < num2; i++)
                        {
                            Guid guid = msg.ReadGuid();
                            uint attackTime = msg.ReadUInt();
                            // The raw uint time is converted with CloverUtils.CPlusTime2CSharp
                            // before it is stored as the union's attack time.
                            DateTime dt = CloverUtils.CPlusTime2CSharp(attackTime);
                            Singleton<UnionDataReader>.GetInstance().SetTagUnionAttackTime(guid, dt);
                        }

                        // The rob page grid is refreshed only while that page is open and active.
                        GameObject ugui = CloverUtils.GetUIObjByName("UnionRobPage");
                        if (ugui && ugui.activeSelf)
                        {
                            ugui.GetComponent<UnionRobPage>().RefreshGrid();
                        }
                        ugui = CloverUtils.GetUIObjByName("UnionPage");
                        if (ugui)
                        {
                            UnionPage unionPage = ugui.GetComponent<UnionPage>();
                            unionPage.Refresh();
                            if (unionPage.unionListPage.activeSelf)
                            {
                                unionPage.ulPage.RefreshUnionListView();
                            }
                        }
                    }
                    break;

                // Full member list of the player's union. It rebuilds the leader, the position-2
                // list and the dictionary of all other members from scratch.
                case Command.MSG_S2C_UNION_MEMBER_DATA: // 发送成员信息
                    {
                        Singleton<UnionDataReader>.GetInstance().isSend4MemberData = true;
                        // Clearing all three holders first means members missing from this message
                        // don't linger. If no record has position 1, unionLeader stays null.
                        Singleton<UnionDataReader>.GetInstance().unionLeader = null;
                        Singleton<UnionDataReader>.GetInstance().asUnionLeaderList.Clear();
                        Singleton<UnionDataReader>.GetInstance().dicUnionPlayer.Clear();
                        ushort length = msg.ReaduShort();
                        for (ushort i = 0; i < length; i++)
                        {
                            UnionPlayerData ud = new UnionPlayerData();
                            ud.guid = msg.ReadGuid();
                            ud.name = msg.ReadString();
                            ud.nLevel = msg.ReaduShort();
                            ud.cSex = msg.ReadByte();
                            ud.wMilitaryRank = msg.ReaduShort();
                            ud.fight = msg.ReadUInt();
                            ud.vipLv = msg.ReaduShort();
                            ud.position = msg.ReadByte();
                            ud.devotePoint = msg.ReadUInt();

                            // Records are sorted by position: 1 becomes the single leader, and a
                            // later position-1 record overwrites an earlier one; 2 goes to the
                            // list; everything else goes to the dictionary.
                            if (ud.position == 1)
                            {
                                Singleton<UnionDataReader>.GetInstance().unionLeader = ud;
                            }
                            else if (ud.position == 2)
                            {
                                Singleton<UnionDataReader>.GetInstance().asUnionLeaderList.Add(ud);
                            }
                            else
                            {
                                // Dictionary.Add throws ArgumentException on a duplicate key, so
                                // each guid must appear only once among non-leader, non-position-2
                                // records.
                                Singleton<UnionDataReader>.GetInstance().dicUnionPlayer.Add(ud.guid, ud);
                            }
                        }
                        GameObject go = CloverUtils.GetUIObjByName("UnionManagePage");
                        if (go)
                        {
                            UnionManagePage ump = go.GetComponent<UnionManagePage>();
                            ump.RefreshHead();
                            // The header is always refreshed, but the full page only when its
                            // selection is 1. The boss case checks for 2 instead.
                            if (ump.cUnionSelect == 1)
                            {
                                ump.Refresh();
                            }
                        }
                    }
                    break;

                case Command.MSG_S2C_UNION_CHANGE_MEM_CON: // 更新军团成员贡献
                    {
                        Guid guid = msg.ReadGuid();
                        uint contribute = msg.ReadUInt();
                        // Updates one member's contribution, looked up by guid.
                        Singleton<UnionDataReader>.GetInstance().SetTagUnionPlayerDonatePoint(guid, contribute);
                    }
                    break;

                case Command.MSG_S2C_UNION_CONTRIBUTE: // 捐赠回复
                    {
                        // Quest4UnionResDefData is called before the donation type byte is read,
                        // and that byte is then passed to DonateSucess.
                        Quest4UnionResDefData();
                        byte dtype = msg.ReadByte();
                        Singleton<UnionDataReader>.GetInstance().DonateSucess(dtype);
                    }
                    break;

                // Records which welfare reward has been claimed. welfareState holds the single
                // claimed type, 0 for none, or 3 once a second, different type is claimed.
                case Command.MSG_S2C_UNION_INCOME: //成功领取福利（军团收益 或者 抢夺收益） 服务器端记录领取时间 信息
                    {
                        byte welfareType = msg.ReadByte();
                        byte state = Singleton<UnionDataReader>.GetInstance().welfareState;
                        // Example: state 0 and type 1 gives state 1. A later type 2 finds state 1,
                        // which is nonzero and different, so state becomes 3. Once the state is 3,
                        // any type except 3 keeps it at 3.
                        if (welfareType != state)
                        {
                            if (state != 0)
                                Singleton<UnionDataReader>.GetInstance().welfareState = 3;
                            else
                                Singleton<UnionDataReader>.GetInstance().welfareState = welfareType;
                        }
                        else
                        {
                            // Claiming the type already stored is only logged, and welfareState
                            // stays unchanged.
                            Debug.LogError("出错了！领过的奖励又领了第二次~");
                        }
                        GameObject ugui = CloverUtils.GetUIObjByName("UnionPage");
                        if (ugui)
                        {
                            UnionPage page = ugui.GetComponent<UnionPage>();
                            page.Refresh();
                            // The inner manage page is refreshed only while it is active, after
                            // the outer page's refresh.
                            if (page.unionManagePage.activeSelf)
                            {
                                page.umPage.Refresh();
                            }
                        }
                    }
                    break;

                // Full applicant list. The dictionary is cleared first, and the flag tells other
                // code that applicant data is loaded.
                case Command.MSG_S2C_UNION_APPLY_DATA: //发送申请者信息
                    {
                        Singleton<UnionDataReader>.GetInstance().isSend4ProData = true;
                        Singleton<UnionDataReader>.GetInstance().dicProPlayer.Clear();
                        ushort length = msg.ReaduShort();
                        for (ushort i = 0; i < length; i++)
                        {
                            ProPlayerData ud = new ProPlayerData();
                            ud.guid = msg.ReadGuid();
                            ud.name = msg.ReadString();
                            ud.nLevel = msg.ReaduShort();
                            ud.cSex = msg.ReadByte();
                            ud.wMilitaryRank = msg.ReaduShort();
                            ud.fight = msg.ReadUInt();
                            ud.vipLv = msg.ReaduShort();
                            bool showApply = false;
                            // length - 1 is computed as an int because ushort operands are
                            // promoted, so an empty list never underflows. With length 3, only i
                            // == 2 passes true.
                            if (i == length - 1)
                            {
                                showApply = true;
                            }
                            Singleton<UnionDataReader>.GetInstance().AddNewProPlayerData(ud, showApply);
                        }
                    }
                    break;

                // Full news list. It follows the same pattern as the applicant list, with the flag
                // set and the list cleared first, and only the last item passes true.
                case Command.MSG_S2C_UNION_POST_INFO: // 成功发送军团新闻信息
                    {
                        Singleton<UnionDataReader>.GetInstance().isSend4UnionNews = true;
                        Singleton<UnionDataReader>.GetInstance().newsList.Clear();
                        ushort length = msg.ReaduShort();
                        for (ushort i = 0; i < length; i++)
                        {
                            BaseDef.tagUnionNews un = new BaseDef.tagUnionNews();
                            // Each news entry is a uint time followed by its text.
                            un.time = msg.ReadUInt();
                            un.text = msg.ReadString();
                            bool showReportFlag = false;
                            if (i == length - 1)
                            {
                                showReportFlag = true;
                            }
                            Singleton<UnionDataReader>.GetInstance().AddUnionNews(un, showReportFlag);
                        }
                    }
                    break;

                // The player's union state and cooldowns. tempUd is the same object as myUnion, so
                // it is changed in place rather than replaced.
                case Command.MSG_S2C_UNION_PLAYER: // 成功发送玩家军团消息及抢夺状态信息
                    {
                        UnionData tempUd = Singleton<UnionDataReader>.GetInstance().myUnion;
                        // 维护时间
                        Singleton<UnionDataReader>.GetInstance().mendTime = msg.ReaduShort();
                        // Reads one ushort for every entry in dicDonate, in that dictionary's
                        // enumeration order. The client's donate table must therefore hold exactly
                        // as many entries as the server writes, or every later read shifts.
                        foreach (KeyValuePair<byte, UnionDonateData> kvp in Singleton<UnionDataReader>.GetInstance().dicDonate)
                        {
                            // 记录CD时间
                            kvp.Value.timeUsed = msg.ReaduShort();
                        }
                        // 抢夺时间
                        Singleton<UnionDataReader>.GetInstance().robTime = msg.ReaduShort();
                        Singleton<UnionDataReader>.GetInstance().welfareState = msg.ReadByte();
                        // The raw uint is handed to SetLatestExitUnionTime without conversion in
                        // this method.
                        Singleton<UnionDataReader>.GetInstance().SetLatestExitUnionTime(msg.ReadUInt());

                        ushort shopItemLength = msg.ReaduShort();
                        for (ushort i = 0; i < shopItemLength; ++i)
                        {
                            ushort wItemIndex = msg.ReaduShort();
                            ushort nItemTimes = msg.ReaduShort();
                            // Each shop entry is an item index followed by its usage count, stored
                            // by SetTagShopItemTimes.
                            Singleton<UnionDataReader>.GetInstance().SetTagShopItemTimes(wItemIndex, nItemTimes);
                        }
                        // 军团信息
                        Guid uniGuid = msg.ReadGuid();
                        // The guid is stored even when it is empty. In that case no further union
                        // fields are read, and the rest of myUnion keeps its earlier values.
                        tempUd.unionGuid = uniGuid;
                        if (uniGuid != Guid.Empty)
                        {
                            tempUd.unionName = msg.ReadString();
                            tempUd.level = msg.ReaduShort();
                            tempUd.unionWealth = msg.ReadUInt();
                            tempUd.unionDefence = msg.ReadUInt();
                            tempUd.unionIcon = msg.ReaduShort();
                            tempUd.occupyState = msg.ReadByte();
                            tempUd.m_Count = msg.ReaduShort();
                            tempUd.leaderName = msg.ReadString();
                            // The income multiplier is present only when the player belongs to a
                            // union, so it is read inside this branch.
                            Singleton<UnionDataReader>.GetInstance().tdIncomeMulti = msg.ReadSingle();
                        }
                    }
                    break;

                // The player was accepted into a union. The known-union entry becomes myUnion,
                // pending applications are cleared, and the player is notified in tips, chat and
                // short info.
                case Command.MSG_S2C_UNION_ENTER_UNION: // 成功进入军团
                    {
                        Guid uniGuid = msg.ReadGuid();
                        // The union must already be known from a list message. If the lookup
                        // returns null, break leaves the switch at once and the remaining steps
                        // are skipped.
                        UnionData ud = Singleton<UnionDataReader>.GetInstance().GetTagUnionData(uniGuid);
                        // 极端情况，没有获得军团信息，不过按照游戏流程不会出现。。。
                        if (ud == null)
                        {
                            Debug.LogError("没有找到guid为" + uniGuid + "的军团信息，加入军团失败！");
                            break;
                        }
                        ud.proState = (byte)UnionProState.own;
                        // myUnion now refers to the same object as the list entry, so later
                        // in-place changes to myUnion also show in the list.
                        Singleton<UnionDataReader>.GetInstance().myUnion = ud;
                        Singleton<UnionDataReader>.GetInstance().appIngList.Clear();
                        // Member data is requested only if the member list hasn't been loaded yet.
                        if (!Singleton<UnionDataReader>.GetInstance().isSend4MemberData)
                            Quest4UnionPlayerData();

                        GameObject myObj = CloverUtils.GetUIObjByName("UnionListPage");
                        if (myObj && myObj.activeSelf)
                        {
                            UnionListPage ulp = myObj.GetComponent<UnionListPage>();
                            // Hides the name input on the list page when it is open and that input
                            // is showing.
                            if (ulp.inputUnionName.activeSelf)
                            {
                                ulp.inputUnionName.SetActive(false);
                            }
                        }
                        myObj = CloverUtils.GetUIObjByName("UnionPage");
                        if (myObj)
                        {
                            myObj.GetComponent<UnionPage>().Refresh();
                        }
                        string msgstr = StringUtil.GetInstance().GetString((int)BaseDef.StringType.STRING_UNION, (int)UnionStr.UNION_JOIN_SUCESS);
                        msgstr = string.Format(msgstr, ud.unionName);
                        Game.GetInstance().ShowTips(msgstr);
                        Game.GetInstance().AddChatText((byte)CHAT_ACT_TYPE.CHAT_ACT_FAMILY, null, msgstr);
                        DateTime servertime = Game.GetInstance().GetServerTime();
                        Game.GetInstance().AddNewShortInfo((byte)ShortInfoType.Union_Enter, servertime, ud.unionName);
                    }
                    break;

                // A single news item is appended, always with the flag set to true, unlike the
                // batch where only the last item sets it.
                case Command.MSG_S2C_UNION_ADD_POST: // 增加军团新闻
                    {
                        BaseDef.tagUnionNews un = new BaseDef.tagUnionNews();
                        un.time = msg.ReadUInt();
                        un.text = msg.ReadString();
                        Singleton<UnionDataReader>.GetInstance().AddUnionNews(un, true);
                    }
                    break;

                // Wealth and defence of the player's union are updated in place. flag4DefendData
                // stays set until ResetFlag4DeffendData runs 180 seconds later.
                case Command.MSG_S2C_UNION_DEFEND: // 外部贡献信息
                    {
                        Singleton<UnionDataReader>.GetInstance().flag4DefendData = true;
                        Singleton<UnionDataReader>.GetInstance().myUnion.unionWealth = msg.ReadUInt();
                        Singleton<UnionDataReader>.GetInstance().myUnion.unionDefence = msg.ReadUInt();
                        // Unity's Invoke calls a method of this component by name after the delay
                        // in seconds. Each message schedules its own calls, so several messages in
                        // a row queue several resets and refreshes.
                        Invoke("ResetFlag4DeffendData", 180f); // 每3分钟更新一次，不过只有进入某个军团时才会发送请求
                        Invoke("RefreshUnionManagePage", 0.5f);
                    }
                    break;

                case Command.MSG_S2C_UNION_CHANGE_JOB: // 成功调整职位
                    {
                        Guid guid = msg.ReadGuid();
                        byte position = msg.ReadByte();
                        // Applies a new position to one member, looked up by guid.
                        Singleton<UnionDataReader>.GetInstance().SetTagUnionPlayerPosition(guid, position);
                    }
                    break;

                case Command.MSG_S2C_UNION_SHOPPING: // 成功购买碎片，钥匙
                    {
                        byte itemount = msg.ReadByte();
                        // The byte read here is passed unchanged to UnionShopSuccess.
                        Singleton<UnionDataReader>.GetInstance().UnionShopSuccess(itemount);
                    }
                    break;

                // The player's own union boss. The layout depends on state: a dead boss sends one
                // uint, while any other state sends HP plus a revive delay.
                case Command.MSG_S2C_UNION_BOSS_INFO:   // 更新军团boss信息
                    {
                        byte bossState = msg.ReadByte();
                        Singleton<UnionDataReader>.GetInstance().sBossState = bossState;
                        Singleton<UnionDataReader>.GetInstance().selfBossID = msg.ReaduShort();
                        uint bossValue = msg.ReadUInt();
                        if (bossState == (byte)BOSS_STATE.BOSS_DEAD)
                        {
                            // For a dead boss, the uint is stored as feedCost, cast to ushort,
                            // which keeps only the low 16 bits. For example, 70000 becomes 4464.
                            Singleton<UnionDataReader>.GetInstance().feedCost = (ushort)bossValue;
                        }
                        else
                        {
                            Singleton<UnionDataReader>.GetInstance().sBossHp = bossValue;
                            // Because bossValue is unsigned, this check is true only for exactly
                            // 0, which turns the stored state to dead even though the server sent
                            // another state.
                            if (bossValue <= 0)
                            {
                                Singleton<UnionDataReader>.GetInstance().sBossState = (byte)BOSS_STATE.BOSS_DEAD;
                            }
                            // The revive delay is in thousandths of a second, and integer division
                            // drops the remainder, so 2999 gives 2 seconds. bossRelifeTime is
                            // shared with the world-boss case, so the later of the two messages
                            // wins.
                            uint relifeSeconds = msg.ReadUInt() / 1000;
                            Singleton<UnionDataReader>.GetInstance().bossRelifeTime = Game.GetInstance().GetServerTime().AddSeconds(relifeSeconds);
                        }
                        GameObject ugui = CloverUtils.GetUIObjByName("UnionManagePage");
                        if (ugui && ugui.activeSelf)
                        {
                            UnionManagePage ump = ugui.GetComponent<UnionManagePage>();
                            // The boss display is updated only while the manage page's selection
                            // is 2.
                            if (ump.cUnionSelect == 2)
                            {
                                ump.UpdateBoss();
                            }
                        }
                        ugui = CloverUtils.GetUIObjByName("UnionPage");
                        if (ugui)
                        {
                            UnionPage page = ugui.GetComponent<UnionPage>();
                            page.UpdateSelfBossModel();
                        }
                    }
                    break;

                // End of the own-union boss fight. Fresh boss info is requested, the shared
                // bossResult is refilled with rewards and damage, and the reward display is shown.
                case Command.MSG_S2C_UNION_BOSS_BATTLE_END: // 【军团BOSS】战斗结束
                    {
                        Quest4UnionSelfBossInfo();
                        BossResultInfo bi = Singleton<UnionDataReader>.GetInstance().bossResult;
                        // bossResult is shared with the world-boss end case, so its reward list is
                        // cleared before new drops are added.
                        bi.rewardList.Clear();
                        ushort rewardCount = msg.ReaduShort();
                        for (ushort i = 0; i < rewardCount; i++)
                        {
                            BaseDef.tagDropGoods tdg = new BaseDef.tagDropGoods();
                            tdg.nGoodsID = msg.ReadUInt();
                            tdg.nCount = msg.ReadUInt();
                            bi.rewardList.Add(tdg);
                        }
                        bi.hurtValue = msg.ReadUInt();
                        ShowBossReward();
                    }
                    break;

                // Boss damage ranking of the union's members. Listed players get ranks 1..n from
                // their order, and the player's own rank and damage are inserted at index 0.
                case Command.MSG_S2C_UNION_BOSS_RANK: //发送军团BOSS排名信息
                    {
                        Singleton<UnionDataReader>.GetInstance().flag4SelfBossRData = true;
                        Singleton<UnionDataReader>.GetInstance().personSelfBRList.Clear();
                        ushort length = msg.ReaduShort();
                        for (ushort i = 0; i < length; i++)
                        {
                            PersonRankData prd = new PersonRankData();
                            prd.name = msg.ReadString();
                            prd.wMinlitaryRank = msg.ReaduShort();
                            prd.cSex = msg.ReadByte();
                            // In this message VIP level is sent as a uint and cut down to ushort,
                            // and its field order differs from the world-boss personal rank
                            // message.
                            prd.vipLv = (ushort)msg.ReadUInt();
                            prd.hurt = msg.ReadUInt();
                            prd.rank = (ushort)(i + 1);
                            Singleton<UnionDataReader>.GetInstance().personSelfBRList.Add(prd);
                        }
                        PersonRankData prd1 = new PersonRankData();
                        prd1.rank = msg.ReaduShort();
                        prd1.hurt = msg.ReadUInt();
                        // After the insert, index 0 holds the player's own entry, with only rank
                        // and hurt set, and index k holds rank k. For example, with 3 listed
                        // players the list has 4 entries.
                        Singleton<UnionDataReader>.GetInstance().personSelfBRList.Insert(0, prd1);
                        // flag4SelfBossRData stays set for 120 seconds, after which
                        // ResetFlag4SelfBossRank runs through Invoke.
                        Invoke("ResetFlag4SelfBossRank", 120f);
                        GameObject ugui = CloverUtils.GetUIObjByName("UnionManagePage");
                        if (ugui && ugui.activeSelf)
                        {
                            ugui.GetComponent<UnionManagePage>().UpdateRankShow();
                        }

                    }
                    break;

                // World boss state. Only a living boss sends HP, the revive delay and two buff
                // lists; any other state stops after the boss id.
                case Command.MSG_S2C_UNION_MANOR_INFO:  // 更新世界BOSS信息
                    {
                        byte bossState = msg.ReadByte();
                        Singleton<UnionDataReader>.GetInstance().wBossState = bossState;
                        Singleton<UnionDataReader>.GetInstance().worldBossID = msg.ReaduShort();
                        if (bossState == (byte)BOSS_STATE.BOSS_LIVE)
                        {
                            // HP and the revive time are updated only while the boss is alive.
                            // bossRelifeTime is the same field the own-boss case writes.
                            Singleton<UnionDataReader>.GetInstance().wBossHp = msg.ReadUInt();
                            uint relifeSeconds = msg.ReadUInt() / 1000;
                            Singleton<UnionDataReader>.GetInstance().bossRelifeTime = Game.GetInstance().GetServerTime().AddSeconds(relifeSeconds);
                            ushort buffCount = msg.ReaduShort();
                            for (ushort i = 0; i < buffCount; i++)
                            {
                                uint buffID = msg.ReadUInt();
                                // Each purchased buff id increases bTimes on the configured entry,
                                // adding to any earlier value. Unknown ids are only logged, and
                                // their uint has already been read, so the stream stays aligned.
                                if (Singleton<UnionDataReader>.GetInstance().dicBossBuff.ContainsKey(buffID))
                                {
                                    Singleton<UnionDataReader>.GetInstance().dicBossBuff[buffID].bTimes++;
                                }
                                else
                                {
                                    Debug.LogError("服务器发过来的数据说我买了buffID为" + buffID + "的BUFF,但是客户端根本没配置这个BUFF！");
                                }
                            }

                            buffCount = msg.ReaduShort();
                            for (ushort i = 0; i < buffCount; i++)
                            {
                                uint activeBuffID = msg.ReadUInt();
                                // The second list holds buffs that are active, each added through
                                // AddBossBuff.
                                Singleton<UnionDataReader>.GetInstance().AddBossBuff(activeBuffID);
                            }
                        }
                        GameObject ugui = CloverUtils.GetUIObjByName("UnionPage");
                        if (ugui)
                        {
                            UnionPage up = ugui.GetComponent<UnionPage>();
                            up.SetWorldBossHead();
                            // The buff panel is redrawn only while it is visible, but the world
                            // boss head is always updated.
                            if (up.bossBuffPage.activeSelf)
                            {
                                up.bbfPage.UpdateAllBuff();
                            }
                        }
                    }
                    break;

                // End of the world boss final fight. It uses the same layout and the same shared
                // bossResult as the own-boss battle end, but requests world boss info instead.
                case Command.MSG_S2C_UNION_MANOR_END:   // 通知世界boss最终战结束
                    {
                        Quest4UnionWorldBossInfo();
                        BossResultInfo bi = Singleton<UnionDataReader>.GetInstance().bossResult;
                        bi.rewardList.Clear();
                        ushort rewardCount = msg.ReaduShort();
                        for (ushort i = 0; i < rewardCount; i++)
                        {
                            BaseDef.tagDropGoods tdg = new BaseDef.tagDropGoods();
                            tdg.nGoodsID = msg.ReadUInt();
                            tdg.nCount = msg.ReadUInt();
                            bi.rewardList.Add(tdg);
                        }
                        bi.hurtValue = msg.ReadUInt();
                        ShowBossReward();
                    }
                    break;

                case Command.MSG_S2C_UNION_SHOP_BUFF: // 成功购买军团BUFF
                    {
                        // A successful buff purchase both adds the buff and raises its buy count,
                        // and the buff panel is redrawn if it is showing.
                        uint buffID = msg.ReadUInt();
                        Singleton<UnionDataReader>.GetInstance().AddBossBuff(buffID);
                        Singleton<UnionDataReader>.GetInstance().AddTagBuffBuyTimes(buffID);
                        GameObject ugui = CloverUtils.GetUIObjByName("UnionPage");
                        if (ugui)
                        {
                            UnionPage up = ugui.GetComponent<UnionPage>();
                            if (up.bossBuffPage.activeSelf)
                            {
                                up.bbfPage.UpdateAllBuff();
                            }
                        }
                    }
                    break;

                // Carries no payload, and only triggers the buff effect on the union page if that
                // page exists.
                case Command.MSG_S2C_UNION_SHOP_BUFF_INFO:
                    {
                        GameObject ugui = CloverUtils.GetUIObjByName("UnionPage");
                        if (ugui)
                        {
                            UnionPage up = ugui.GetComponent<UnionPage>();
                            up.ShowWorldBossBuffEffect();
                        }
                    }
                    break;

                // Union damage ranking. Ranks 1..n come from list order, and a row for the
                // player's union is inserted at index 0, using the server's rank and hurt with the
                // name and icon taken from myUnion.
                case Command.MSG_S2C_UNION_RANK:  // 发送军团排名信息
                    {
                        Singleton<UnionDataReader>.GetInstance().flag4UnionRankData = true;
                        // flag4UnionRankData is cleared 120 seconds later by
                        // ResetFlag4UnionRankData.
                        Invoke("ResetFlag4UnionRankData", 120f);
                        Singleton<UnionDataReader>.GetInstance().unionRankList.Clear();
                        ushort rankCount = msg.ReaduShort();
                        for (ushort i = 0; i < rankCount; i++)
                        {
                            RankData bi = new RankData();
                            bi.rank = (ushort)(i + 1);
                            // Each ranked union is read as name, then hurt, then icon.
                            bi.unionName = msg.ReadString();
                            bi.hurt = msg.ReadUInt();
                            bi.icon = msg.ReaduShort();
                            Singleton<UnionDataReader>.GetInstance().unionRankList.Add(bi);
                        }
                        RankData bi2 = new RankData();
                        bi2.rank = msg.ReaduShort();
                        bi2.hurt = msg.ReadUInt();
                        bi2.unionName = Singleton<UnionDataReader>.GetInstance().myUnion.unionName;
                        bi2.icon = Singleton<UnionDataReader>.GetInstance().myUnion.unionIcon;
                        Singleton<UnionDataReader>.GetInstance().unionRankList.Insert(0, bi2);
                        GameObject ugui = CloverUtils.GetUIObjByName("UnionPage");
                        if (ugui != null)
                        {
                            ugui.GetComponent<UnionPage>().UpdateRankGrid();
                        }
                    }
                    break;

                // World boss personal ranking. It follows the same pattern as the union ranking,
                // with the player's own entry inserted at index 0.
                case Command.MSG_S2C_UNION_PLAYER_RANK:  // 发送个人排名信息（世界BOSS）
                    {
                        Singleton<UnionDataReader>.GetInstance().flag4PrivateRankData = true;
                        Invoke("ResetFlag4UnionWBossPRankData", 120f);
                        Singleton<UnionDataReader>.GetInstance().personWorldBRList.Clear();
                        ushort rankCount = msg.ReaduShort();
                        for (ushort i = 0; i < rankCount; i++)
                        {
                            PersonRankData prd = new PersonRankData();
                            prd.rank = (ushort)(i + 1);
                            // Field order in this message: player name, union name, VIP level as a
                            // ushort, sex, military rank, hurt.
                            prd.name = msg.ReadString();
                            prd.unionName = msg.ReadString();
                            prd.vipLv = msg.ReaduShort();
                            prd.cSex = msg.ReadByte();
                            prd.wMinlitaryRank = msg.ReaduShort();
                            prd.hurt = msg.ReadUInt();
                            Singleton<UnionDataReader>.GetInstance().personWorldBRList.Add(prd);
                        }
                        PersonRankData prd1 = new PersonRankData();
                        prd1.rank = msg.ReaduShort();
                        prd1.hurt = msg.ReadUInt();
                        Singleton<UnionDataReader>.GetInstance().personWorldBRList.Insert(0, prd1);
                        GameObject ugui = CloverUtils.GetUIObjByName("UnionPage");
                        if (ugui != null)
                        {
                            ugui.GetComponent<UnionPage>().UpdateRankGrid();
                        }
                    }
                    break;

                // Start of a union rob battle. The cooldown for the current target is added, the
                // begin flag is cleared and effects are enabled.
                case Command.MSG_S2C_UNION_ROB_BATTLE_INFO:
                    {
                        Singleton<UnionDataReader>.GetInstance().AddCDTime4CurRobUnion();
                        this.isSendBattleBeigenFlag = false;
                        EffectManager.GetInstance().isEnable = true;
                        // Extra data is read and the scene changes only when the battlefield's
                        // current PK type is union rob; any other type reads nothing further.
                        if (Battlefield.GetInstance().pktype == Battlefield.PK_TYPE.PK_UNION_ROB)
                        {
                            // 受到箭矢进攻的战场信息
                            uint hurtScore = msg.ReadUInt();
                            Game.GetInstance().ChangeRgn(Battlefield.GetInstance().GetSceneID());
                        }
                    }
                    break;

                // Rob battle result. Hurt and defence replace the stored values, while the reward
                // entry is appended to rewardList rather than replacing what is there.
                case Command.MSG_S2C_UNION_ROB_END:
                    {
                        uint hurtValue = msg.ReadUInt();
                        uint bonusRedden = msg.ReadUInt();
                        uint defendValue = msg.ReadUInt();
                        BaseDef.tagDropGoods tdg = new BaseDef.tagDropGoods();
                        tdg.nGoodsID = 50009;
                        tdg.nCount = bonusRedden;
                        Singleton<UnionDataReader>.GetInstance().robResult.rewardList.Add(tdg);
                        Singleton<UnionDataReader>.GetInstance().robResult.hurt = hurtValue;
                        Singleton<UnionDataReader>.GetInstance().robResult.defend = defendValue;
                    }
                    break;

                // Harass outcome. Any result type below CHARASS_COUNTER ends the raid with
                // rewards, and the counter type or higher asks the player whether to fight.
                case Command.MSG_S2C_UNION_HARASS_TYPE:
                    {
                        byte raideResultType = msg.ReadByte();
                        if (raideResultType < (byte)(CHARASS_RESULT_TYPE.CHARASS_COUNTER))
                        {
                            Singleton<UnionDataReader>.GetInstance().AddCDTime4CurRobUnion();
                            // The tip string id is offset by the result type. For example, type 2
                            // selects the string at UNION_INFO_RAIDE_START + 2.
                            Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString((int)BaseDef.StringType.STRING_UNION, (int)(UnionStr.UNION_INFO_RAIDE_START + raideResultType)));
                            Battlefield.GetInstance().pktype = Battlefield.PK_TYPE.PK_NULL;
                            uint bonusRedden = msg.ReadUInt();
                            uint defendValue = msg.ReadUInt();
                            BaseDef.tagDropGoods tdg = new BaseDef.tagDropGoods();
                            tdg.nGoodsID = 50009;
                            tdg.nCount = bonusRedden;
                            Singleton<UnionDataReader>.GetInstance().robResult.rewardList.Add(tdg);
                            Singleton<UnionDataReader>.GetInstance().robResult.hurt = 0;
                            // Hurt is set to 0 for this outcome, unlike the rob-end case, which
                            // stores the hurt the server sent.
                            Singleton<UnionDataReader>.GetInstance().robResult.defend = defendValue;
                            ShowRobReward();
                        }
                        else
                        {
                            this.isSendBattleReadyFlag = true;
                            string str = StringUtil.GetInstance().GetString((int)BaseDef.StringType.STRING_UNION, (int)(UnionStr.UNION_INFO_COUNTER));
                            // Nothing more is read from msg in this branch. Sure2Fight or
                            // IDontWantFight runs depending on the player's answer, and
                            // isSendBattleReadyFlag is set before the box opens.
                            CloverUtils.OpenMessageBox(str, BaseDef.MSGBOX_TYPE.NORMAL, Sure2Fight, IDontWantFight);
                        }                        
                    }
                    break;

                // Harass end. It appends the reward and sets hurt to 0, the same way the
                // non-counter harass branch does, but without showing the reward here.
                case Command.MSG_S2C_UNION_HARASS_END:
                    {
                        uint bonusRedden = msg.ReadUInt();
                        uint defendValue = msg.ReadUInt();
                        BaseDef.tagDropGoods tdg = new BaseDef.tagDropGoods();
                        tdg.nGoodsID = 50009;
                        tdg.nCount = bonusRedden;
                        Singleton<UnionDataReader>.GetInstance().robResult.rewardList.Add(tdg);
                        Singleton<UnionDataReader>.GetInstance().robResult.hurt = 0;
                        Singleton<UnionDataReader>.GetInstance().robResult.defend = defendValue;
                    }
                    break;

                // Troop lists for several players. Each player gives a guid and a unit count, then
                // for each unit a count followed by an id, and the data is handed to War3.
                case Command.MSG_S2C_UNION_PUSH_ARMY:
                    {
                        ushort playerCount = msg.ReaduShort();
                        for (ushort i = 0; i < playerCount; ++i)
                        {
                            PlayerTroopData td = new PlayerTroopData();
                            td.guid = msg.ReadGuid();
                            ushort unitCount = msg.ReaduShort();
                            for (ushort j = 0; j < unitCount; ++j)
                            {
                                ushort armyNum = msg.ReaduShort();
                                ushort armyID = msg.ReaduShort();
                                // The army id is the key and the count is the value, even though
                                // the count is read first.
                                td.armyDic.Add(armyID, armyNum);
                            }
                            Singleton<War3>.GetInstance().AddNewPlayerTroopData(td);
                        }
                    }
                    break;

                // The union icon changed. Both myUnion and its entry in the known-union list are
                // updated, since the two can be separate objects.
                case Command.MSG_S2C_UNION_CHANGE_ICON:
                    {
                        UnionData updata = Singleton<UnionDataReader>.GetInstance().myUnion;
                        updata.unionIcon = msg.ReaduShort();
                        // 防御方可能会走该协议，所以这里加一个更新军团信息列表的代码
                        UnionData uiUD = Singleton<UnionDataReader>.GetInstance().GetTagUnionData(updata.unionGuid);
                        uiUD.unionIcon = updata.unionIcon;
                        GameObject ugui = CloverUtils.GetUIObjByName("UnionPage");
                        if (ugui)
                        {
                            UnionPage up = ugui.GetComponent<UnionPage>();
                            up.Refresh();
                            if (up.unionManagePage.activeSelf)
                            {
                                up.umPage.RefreshHead();
                            }
                            if (up.unionListPage.activeSelf)
                            {
                                up.ulPage.RefreshUnionListView();
                            }
                        }
                    }
                    break;

                case Command.MSG_S2C_UNION_FORBID_ROB:
                    {
                        // The tip is shown before the payload is read, and the union guid and its
                        // new defence value follow.
                        Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString((int)BaseDef.StringType.STRING_UNION, (int)(UnionStr.UNION_INFO_DEFENSE)));
                        Guid tempGuid = msg.ReadGuid();
                        uint defend = msg.ReadUInt();
                        Singleton<UnionDataReader>.GetInstance().SetTagUnionDefend(tempGuid, defend);
                    }
                    break;

                // A union won the world boss fight. Its occupy state is set, and a scrolling
                // notice shows only if that union is in the known list.
                case Command.MSG_S2C_UNION_MANORBOSS_END:
                    {
                        Guid tempGuid = msg.ReadGuid();
                        Singleton<UnionDataReader>.GetInstance().SetTagUnionOccupyState(tempGuid);
                        UnionData ud = Singleton<UnionDataReader>.GetInstance().GetTagUnionData(tempGuid);
                        if (ud != null)
                        {
                            string msgString = StringUtil.GetInstance().GetString((int)BaseDef.StringType.STRING_UNION, (int)(UnionStr.UNION_INFO_WORLD_BOSS_WIN));
                            msgString = string.Format(msgString, ud.unionName);
                            Game.GetInstance().ShowPmdTips(msgString, null, 0, 8.1f);
                        }
                    }
                    break;

                // These three boss cases read nothing and take no action.
                case Command.MSG_S2C_UNION_BOSS_READY:
                    break;

                case Command.MSG_S2C_UNION_BOSS_HURT:
                    break;

                case Command.MSG_S2C_UNION_MANOR_BOSS_HURT:
                    break;
            }
        }
    }
}
