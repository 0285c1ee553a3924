/*
 * Holds, for one grid cell, a list of output maps from uint keys to int values; it starts empty.
 */
using System.Collections.Generic;

namespace CalriVex
{
	public class BorderlandsOutputData
	{
        public byte cID;//格子编号
        public List<Dictionary<uint, int>> outputList;

        public BorderlandsOutputData()
        {
            outputList = new List<Dictionary<uint, int>>();
        }
    }
}
