/*
 * Troop picker for border training: it lists all troops with notices off and marks the clicked
 * slot as selected. On Confirm it passes the chosen troop's guid to the parent BorderlandsPage,
 * unless that troop is already training. Back just returns to the parent.
 */
using UnityEngine;

namespace CalriVex
{
	public class BorderTroopSelectPage : BaseTroopListView
	{
		public GameObject parent;

		public BorderTroopSelectPage()
		{
		}

		public override void InitPage()
		{
			// Must come before base.InitPage so the first fill already hides notices.
			SetNotice(false);

			base.InitPage();

			data.GetUIElem<UITexture>("Texture").MakeFullScreenPixel(1280);

			UIEventListener.Get(data.GetUIObject("Confirm")).onClick = OnClick;
			UIEventListener.Get(data.GetUIObject("Back")).onClick = OnClick;
		}

		public override void DestroyPage()
		{
			Destroy(this.gameObject);
		}

		protected override void SetBaseFilter()
		{
			baseFilter = BaseDef.TROOP_BASEFILTER.FILTER_ALL;
		}

		protected override void OnTroopClick(GameObject go)
		{
			// The slot name is the troop index FillLine wrote.
			indexSelect = int.Parse(go.name);
			for (int i = 0; i < troopBtnList.Count; ++i) {
				troopBtnList[i].transform.Find ("Selected").gameObject.SetActive(false);
			}
			go.transform.Find("Selected").gameObject.SetActive(true);
		}

		public void UpdateView()
		{
			UpdateTroopList();
		}

		private void OnClick(GameObject go)
		{
			// Confirm does nothing until a troop has been picked.
			if ("Confirm" == go.name && -1 != indexSelect) {
				var troop = troopList[indexSelect];
				if (Singleton<BorderlandsReader>.GetInstance().IsTraining(troop.guid)) {
					Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11u, 208u));
				} else {
					this.gameObject.SetActive(false);
					parent.SetActive(true);
					parent.GetComponent<BorderlandsPage>().UpdateTrainingPage(troop.guid);
				}
			} else if ("Back" == go.name) {
				this.gameObject.SetActive(false);
				parent.SetActive(true);
			}
		}
	}
}
