/*
 * Sends client-to-server requests for troop and formation actions. Each method builds a UMessage
 * tagged with one command ID, appends its arguments in a fixed order and sends it on the class's
 * socket. None of them waits for or reads a reply. The append order is the layout the server
 * decodes, so reordering or retyping an argument changes the message.
 */
using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;

using UnityEngine;
using USocket.Net;
using USocket.Messages;
using USocket.Cmd;

namespace CalriVex
{
	public partial class NetManager : MonoBehaviour {

        /**  玩家请求继承部队天赋 */
        public void SendTroopInheritMsg(Guid troopID, Guid benefitID)
        {
            // The troop ID goes first, then the benefit ID, both as Guids.
            UMessage msg = new UMessage((uint)Command.MSG_C2S_ARMY_INHERIT);
            msg.Add(troopID);
            msg.Add(benefitID);
            socket.Send(msg);
        }

        /**   请求部队出场加上PJ分数 */
        public void QuestTroopPJUp(Guid troopID)
        {
            UMessage msg = new UMessage((uint)Command.MSG_C2S_ARMY_QUEST_PJUP);
            msg.Add(troopID);

            socket.Send(msg);

        }
        /** 玩家请求部队升级 */
        public void SendTroopUpMsg(Guid troopID)
        {
            UMessage msg = new UMessage((uint)Command.MSG_C2S_ARMY_PJUP);
            msg.Add(troopID);
            socket.Send(msg);
        }

        /** 请求部队分解 */
        public void QuestTroopDecompose(Guid troopID, byte type)
        {
            UMessage msg = new UMessage((uint)Command.MSG_C2S_ARMY_QUEST_DECOMPOSE);
            msg.Add(troopID);
            // The byte type is appended after the troop ID. The decompose request below uses the
            // same layout and differs only in its command ID.
            msg.Add(type);
            socket.Send(msg);
        }

        /**   玩家进行部队分解 */
        public void SendTroopDecomposeMsg(Guid troopID, byte type)
        {
            UMessage msg = new UMessage((uint)Command.MSG_C2S_ARMY_DECOMPOSE);
            msg.Add(troopID);
            msg.Add(type);
            socket.Send(msg);
        }
        //请求皇家部队上阵
        public void SendPartnerFightMsg(System.Guid guid, bool bFight, ushort wPos)
        {
            UMessage msg = new UMessage((uint)Command.MSG_C2S_ARMY_PARTNER);
            msg.Add(guid);
            // The bool goes out as one byte, 1 to field the troop and 0 to withdraw it, followed
            // by the ushort position.
            msg.Add((byte)(bFight ? 1 : 0));
            msg.Add(wPos);
            socket.Send(msg);
        }

        /**  请求激活阵型*/
        public void ActivateArmyform(ushort id)
        {
            // Activating, levelling up and resetting a formation all send only the ushort
            // formation ID; only the command ID tells them apart.
            UMessage msg = new UMessage((uint)Command.MSG_C2S_ARMY_FORM_ACTIVATE);
            msg.Add(id);
            socket.Send(msg);
        }

        /**  请求进阶阵型*/
        public void UpArmyfrom(ushort id)
        {
            UMessage msg = new UMessage((uint)Command.MSG_C2S_ARMY_FORM_LEVEL_UP);
            msg.Add(id);
            socket.Send(msg);
        }

        /**  初始化当前阵型*/
        public void ResetArmyfrom(ushort id)
        {
            UMessage msg = new UMessage((uint)Command.MSG_C2S_ARMY_FORM_RESET);
            msg.Add(id);
            socket.Send(msg);
        }

    }
}
