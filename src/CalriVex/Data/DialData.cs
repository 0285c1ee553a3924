/*
 * Holds one dial entry: an integer id plus a list of items, each with an icon name, description
 * text and an optional effect.
 */
using System.Collections.Generic;

namespace CalriVex
{
    public class DialData
    {
        public class ItemData
        {
            public string icon;
            public string desc;
            public string effect;
        }

        public int id;                             // ID

        public List<ItemData> itemList;

        public DialData()
        {
            itemList = new List<ItemData>();
        }
    }
}
