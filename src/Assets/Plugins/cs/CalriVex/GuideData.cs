/*
 * Holds one tutorial's data: its ID, type byte, target ID and ordered steps. Each step names the
 * page, button path and click name to match, plus arrow, text and head positions, a camera path
 * and a delay.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CalriVex
{
    public class GuideData
    {
        public class GuideDataItem
        {
            public string strUIPage;
            public string strBtnPath;
            public string strBtn;
            public Vector3 arrowPos;
            public Vector3 arrowEuler;
            public Vector3 textPos;
            public string strText;
            public Vector3 girlPos;
            public string strCamera;
            public float fDely;
            public GuideDataItem()
            { }
        }

        public int nGuideID;
        public byte cGuideType;
        public int nTargetID;
        public List<GuideDataItem> listGuidData;

        public GuideData() 
        {
            listGuidData = new List<GuideDataItem>();
        }
    }
}
