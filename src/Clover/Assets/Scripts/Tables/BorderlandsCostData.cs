/*
 * Holds, for one grid cell, a list of maps from uint keys to int values; the list starts empty.
 */
using System.Collections.Generic;

namespace CalriVex
{
	public class BorderlandsCostData
	{
        public byte cID;//格子编号
        public List<Dictionary<uint, int>> costList;
        public BorderlandsCostData()
        {
            costList = new List<Dictionary<uint, int>>();
        }
    }
}
