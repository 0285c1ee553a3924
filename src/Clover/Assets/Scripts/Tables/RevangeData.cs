/*
 * Records one player in the revenge list: GUID, name, military rank, sex, when the robbery
 * happened, level, fight and a goods list, which starts empty.
 */
using System;
using System.Collections.Generic;

namespace CalriVex
{
    public class RevangeData
    {
        public Guid guid;
        public string name;
        public UInt16 wMilitaryRank;        //官职阶级
        public byte cSex;                   //0男 1女
        public UInt32 dwRobTime;            //被掠夺的时间
        public UInt16 level;                //等级
        public UInt32 fight;                //战斗力
        public List<BaseDef.tagDropGoods> goodsList;

        public RevangeData()
        {
            goodsList = new List<BaseDef.tagDropGoods>();
        }
    }
}
