/*
 * Holds per-dungeon dialogue data: start and end flags, a force-show flag, and separate item lists
 * for dialogue before and after the dungeon, each item giving a position byte, string ID and image
 * path.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CalriVex
{
    public class HeHeData
    {
        public int nDungeonID;
        public bool bStart;
        public bool bEnd;
        public List<HeHeItem> listContent_s;
        public List<HeHeItem> listContent_e;
        public bool bFoceShow;

        public HeHeData()
        {
            listContent_s = new List<HeHeItem>();
            listContent_e = new List<HeHeItem>();
            bFoceShow = false;
        }
    }

    public class HeHeItem
    {
        public byte cPos;
        public uint dwStrID;
        public string strImageID;
        public HeHeItem()
        {

        }
    }
}
