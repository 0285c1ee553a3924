/*
 * Shows the player's PVP records from shared game state in a grid, one row per entry, built when
 * the page initializes. Refresh reuses existing row objects by index and creates prefab rows only
 * when entries outnumber rows. It hides any surplus rows. FillLine builds each row's sentence from
 * string-table entries chosen by the record's type and state.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CalriVex
{
    public class PVPInfoData
    {
        public string name;
        public byte pvpType;
        public byte state;
        public ushort rank;
        public bool bRead;
    }

    public class PVPInfoPage : UIPage
    {
        public GameObject parent;

        private UIGrid grid;
        public override void InitPage()
        {
            this.data.InitDM(this.gameObject);
            grid = data.GetUIElem<UIGrid>("Grid");
            UIEventListener.Get(this.data.GetUIObject("Back")).onClick = OnClick;
            Refresh();
        }

        public override void DestroyPage()
        {
            Destroy(this.gameObject);
        }

		private void ClearGrid()
		{
			for(int i=0,count=grid.transform.childCount;i<count;i++)
			{
				grid.transform.GetChild(i).gameObject.SetActive(false);
			}
		}

        public void Refresh()
        {
            List<PVPInfoData> infos = Game.GetInstance().mainShape.pvpInfoList;

            if (infos.Count <= 0)
            {
				ClearGrid();
                return;
            }

            GameObject line = null;

			// count2 is taken before any rows are added. With 5 entries and 3 rows, rows 0–2 are
			// reused and two new rows come from the prefab.
			for(int i=0,count1=infos.Count,count2 = grid.transform.childCount;i<count1;i++)
			{
				if(i<count2)
				{
					line = grid.transform.GetChild(i).gameObject;
					line.SetActive(true);
				}
				else
				{
					line = ResourcesManager.GetInstance().Load("UI/PVP/InfoItem") as GameObject;
					line = NGUITools.AddChild(grid.gameObject, line);
				}
				FillLine(line,infos[i]);
			}
			// Surplus rows are hidden rather than destroyed, so a later Refresh with more entries
			// reuses them.
			for(int i=infos.Count,count=grid.transform.childCount;i<count;i++)
			{
				grid.transform.GetChild(i).gameObject.SetActive(false);
			}
            grid.repositionNow = true;
        }

        private void FillLine(GameObject line, PVPInfoData info)
        {
            UILabel text = line.transform.Find("Msg").GetComponent<UILabel>();

            string strUser = "";
            string strState = "";
			// Default rank text, kept unless one of the type/state pairs below matches.
			string strRank = StringUtil.GetInstance().GetString(14, 507) + "。";


			// Only type 0 or 1 maps to an entry (509 or 510). Any other type leaves the user part
			// empty, and the same holds for state with 511/512.
			if (info.pvpType < 2)
            {
                strUser = string.Format(StringUtil.GetInstance().GetString(14, (uint)(509 + info.pvpType)), info.name);
            }

			if (info.state < 2)
            {
				strState = StringUtil.GetInstance().GetString(14, (uint)(511 + info.state));
            }
            // Type 1 with state 1 uses entry 513, and type 0 with state 0 uses 514, both formatted
            // with the rank. Other combinations keep the default.
            if (info.pvpType == 1 && info.state == 1)
            {
                strRank = string.Format(StringUtil.GetInstance().GetString(14, 513), info.rank);
            }
			else if(info.pvpType == 0 && info.state == 0)
				strRank = string.Format(StringUtil.GetInstance().GetString(14,514), info.rank);

            text.text = strUser + strState + strRank;
        }

        private void OnClick(GameObject go)
        {
            if ("Back" == go.name)
            {
                DestroyPage();
            }
        }
    }
}
