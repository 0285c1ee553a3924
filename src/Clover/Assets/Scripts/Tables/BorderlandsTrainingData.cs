/*
 * Describes training at one cell: the borderland and VIP needs, its training entries, a GUID and a
 * finish time, with the entry list empty at first.
 */
using System;
using System.Collections.Generic;

namespace CalriVex
{
	public class BorderlandsTrainingData
	{
        public byte cPos;//格子编号
        public byte cNeedBorderlands;
        public UInt16 wNeedVip;

        /// <summary>
        /// One training entry, giving a goods ID, a count, a time and an experience value.
        /// </summary>
        public class InOutData
        {
            public UInt32 dwGoodsID;
            public int nNum;
            public int nTime;
            public UInt32 dwExp;
        }
        
        public List<InOutData> trainingList;//训练的出产
        public Guid guid;
        public DateTime trainingFinishTime;

        public BorderlandsTrainingData() { 
            trainingList = new List<InOutData>();
        }

    }
}
