/*
 * Defines a shared base, with a commander name and GUID, a goods ID and a second GUID, and three
 * records built on it. hWorkerData adds a worker's state, target place, order number, escape bonus
 * and cooldown. HworkerInfoData adds a send time and message type. hRobData adds a robbable
 * target's state, rank, sex, level and fight.
 */
using System;

namespace CalriVex
{
    public class hWorkerShape
    {
        public string cmdName;              //偷取指挥官的名字
        public Guid cmdGuid;
        public UInt32 goodsID;             //成果的Goods ID
        public Guid hGuid = new Guid();
    }

    public class hWorkerData : hWorkerShape
    {
        public byte manState;
        public UInt16 posID;                //目标地点
        public UInt16 ordNum;               //组织序号
        public UInt32 escapeOffset;         //逃跑几率加成
        public DateTime workCDTime;         
    }

    public class HworkerInfoData : hWorkerShape
    {
        public UInt32 time;                 //发送的时间
        public BaseDef.hWorkerMsgType msgType;
    }

    public class hRobData : hWorkerShape
    {
        public byte manState;
        public bool canRob;
        public UInt32 time;

        public UInt16 wMilitaryRank;        //官职阶级
        public byte cSex;                   //0男 1女
        public UInt16 wLevel;               //等级
        public UInt32 fight;                //战斗力

        /// <summary>
        /// Every new hRobData starts with canRob set to true.
        /// </summary>
        public hRobData()
        {
            canRob = true;
        }
    }
}
