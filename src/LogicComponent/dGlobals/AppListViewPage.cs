/*
 * Lists the entries of UnionDataReader.dicProPlayer as rows in an NGUI grid and lets the local
 * player agree to or delete each one. Init must run first, because it caches the grid and wires
 * the Close button. UpdateListView then reuses existing rows, instantiates "UI/Union/UnionProItem"
 * for extra entries and destroys surplus rows. Each row is named after its dictionary key, so
 * OnClick4Item can turn the row name back into a Guid, look up the entry and send the matching
 * network request.
 */
using UnityEngine;

namespace CalriVex {
    public class AppListViewPage {

        private GameObject uiPage = null;
		private UIDataManager textManager;
        private UIGrid grid;
		/// <summary>
		/// Last row marked by ShowSelect; its "Selected" child is hidden when a different row is
		/// selected.
		/// </summary>
		private GameObject oldGo = null;
		
		public AppListViewPage() {
            textManager = new UIDataManager();
			oldGo = null;
		}

        public void Init(GameObject page) {
            uiPage = page;
            grid = uiPage.transform.Find("ListView/Grid").GetComponent<UIGrid>();
			UIEventListener.Get(uiPage.transform.Find("Close").gameObject).onClick = OnClick;
		}
		
        /// <summary>
        /// Object.Destroy is deferred to the end of the frame, so childCount stays constant while
        /// looping and GetChild(i) keeps pointing at the intended child.
        /// </summary>
        private void ClearGrid() {
            for (int i = 0; i < grid.transform.childCount; ++i) {
                Object.Destroy(grid.transform.GetChild(i).gameObject);
            }
        }

        #region 业务数据刷新

        public void UpdateListView() {
			var data = Singleton<UnionDataReader>.GetInstance().dicProPlayer;
            if (data.Count <= 0) {
                ClearGrid();
                return;
            }

            // Counts rows filled so far; rows with an index below the current child count are
            // reused instead of instantiated.
            int taensor = 0;
            foreach (var item in data) {
                GameObject obj = null;
                if (taensor < grid.transform.childCount) {
                    obj = grid.transform.GetChild(taensor).gameObject;
                }
                else {
                    obj = ResourcesManager.GetInstance().Load("UI/Union/UnionProItem") as GameObject;
                    obj = NGUITools.AddChild(grid.gameObject, obj);
                    textManager.InitText(obj);
                }
                // OnClick4Item parses this name with new Guid(...), so the key's string form must
                // be a valid Guid, otherwise that constructor throws FormatException.
                obj.name = item.Key.ToString();
                FillSingleLine(obj, item.Value);
                ++taensor;
            }
            {
                // Rows past data.Count are left over from a longer earlier list; with 5 rows and 3
                // entries, rows 3 and 4 are destroyed.
                int index = data.Count;
                int num = grid.transform.childCount;
                for (; index < num; ++index) {
                    Object.Destroy(grid.transform.GetChild(index).gameObject);
                }
				// Asks UIGrid to lay out its children again; the empty-data path returns before
				// reaching this.
				grid.repositionNow = true;
            }
        }

		private void FillSingleLine(GameObject line, ProPlayerData data) {
			UISprite headSp = line.transform.Find("Head").GetComponent<UISprite>();
			headSp.spriteName = Singleton<MilitaryrankReader>.GetInstance().GetPlayerHeadIconSquare(data.wMilitaryRank, data.cSex);
			line.transform.Find("Name").GetComponent<UILabel>().text = data.name;
			line.transform.Find("Level").GetComponent<UILabel>().text = data.nLevel.ToString();
			line.transform.Find("Fight").GetComponent<UILabel>().text = data.fight.ToString();
			line.transform.Find("Vip").GetComponent<UISprite>().spriteName = data.vipLv.ToString();
			// The VIP sprite is shown only while the global bVip flag is set.
			line.transform.Find("Vip").gameObject.SetActive(Singleton<GlobalConfig>.GetInstance().bVip);
			// Both buttons share one handler, which tells them apart by their GameObject name.
			UIEventListener.Get(line.transform.Find("Agree").gameObject).onClick = OnClick4Item;
            UIEventListener.Get(line.transform.Find("Delete").gameObject).onClick = OnClick4Item;
		}

        #endregion

		#region 业务初始化

		/// <summary>
		/// Keeps at most one row highlighted by hiding the previous row's "Selected" child before
		/// showing the new one and remembering it in oldGo.
		/// </summary>
		void ShowSelect(GameObject go) {
			if (oldGo != null) {
				oldGo.transform.Find("Selected").gameObject.SetActive(false);
			}
			go.transform.Find("Selected").gameObject.SetActive(true);
			go.transform.Find("Selected").GetComponent<UITexture>().UpdateVisibility(true);
			oldGo = go;
		}

        #endregion 

        #region 时间事件定义

        void OnClick4Item(GameObject go) {
            // go is the Agree or Delete button, so its parent is the row named by the dictionary
            // key in UpdateListView.
            System.Guid guid = new System.Guid(go.transform.parent.name);
            ProPlayerData selecD =  Singleton<UnionDataReader>.GetInstance().GetTagProPlayerData(guid);
            if (selecD == null) {
                Debug.LogError("dicProPlayer不包含guid为"+guid+"的目标玩家！");
                return;
            }
            UnionPlayerData data = Singleton<UnionDataReader>.GetInstance().GetSelfUnionPlayerData();
            // A position value above 2 only shows a tip, and no request is sent.
            if (data.position > 2)
            {
                Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 238));
                return;
            }
            if ("Agree" == go.name) {
                NetManager.getInstance().Agree4JoinApply(selecD.guid);
                return;
            }
            if ("Delete" == go.name) {
                NetManager.getInstance().Delete4JoinApply(selecD.guid);
                return;
            }
        }

        /// <summary>
        /// Only the Close button is handled; it hides the page without destroying it.
        /// </summary>
        void OnClick(GameObject go) {
            if ("Close" == go.name) {
                uiPage.SetActive(false);
            }
        }

        #endregion 


    }
}
