/*
 * Lists the account's roles on a server and enters the game with the chosen one. Decode fills one
 * grid row per role and names each row by the role's Guid. Clicking a row's head parses that name
 * back into the selection, and Login sends servID with the selected Guid.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace CalriVex
{
	public class RoleSelectPage : UIPage
	{
		UIGrid grid;
		public int servID;
		Guid select;

		public override void InitPage ()
		{
			data.InitDM(gameObject);
			grid = data.GetUIElem<UIGrid>("Grid");
			UIEventListener.Get(data.GetUIObject("Login")).onClick = OnClick;
		}

		public override void DestroyPage ()
		{
			GameObject.Destroy(gameObject);
		}

		//GO是按钮本身
		public void OnClick(GameObject go)
		{
			if(go.name == "Login")
			{
				Login();
			}
		}

		public void OnRoleSelect(GameObject go)
		{
			// The head's parent is the row, whose name FillLine set to the Guid string.
			select = new Guid(go.transform.parent.name);
			Debug.Log(select);
		}

		public void Decode(Dictionary<Guid, string> roleDic)
		{
			int index = 0;
			Guid guid;
			string name;
			Transform line;
			foreach(KeyValuePair<Guid, string> kvp in roleDic)
			{
				guid = kvp.Key;
				name = kvp.Value;

				line = null;
				// Existing rows are reused in order; a RoleLine prefab is added only when the grid
				// runs out.
				if(index < grid.transform.childCount)
				{
					line = grid.transform.GetChild(index);
				}
				else
				{
					GameObject go =  ResourcesManager.GetInstance().Load("UI/RoleSelect/RoleLine") as GameObject;
					line = NGUITools.AddChild(grid.gameObject, go).transform;
				}
				// The first role in dictionary order is preselected.
				if(index == 0)
				{
					select = guid;
				}
				FillLine(line, guid, name);
				index++;
			}
			// Rows beyond the role count are destroyed. With an empty dictionary every row goes
			// and the previous selection stays.
			for(int i = roleDic.Count; i < grid.transform.childCount; i++)
			{
				GameObject.Destroy(grid.transform.GetChild(i).gameObject);
			}
			grid.repositionNow = true;
		}

		void FillLine(Transform line, Guid guid, string name)
		{
			line.name = guid.ToString();
			line.transform.Find("Name").GetComponent<UILabel>().text = name;
			UIEventListener.Get(line.transform.Find("Head").gameObject).onClick = OnRoleSelect;
		}

		public void Login()
		{
			NetManager.getInstance().QuestEnterGame(servID, select);
		}
	}
}
