/*
 * Level-up popup that shows the player's stats before and after the next level. UpateView fills
 * the labels from the level-up table, adding each increment to the current values. The popup
 * appears at once unless a battle result page is present or the game is loading. While loading it
 * is made active at zero scale, so that Update can reveal it once the state becomes NORMAL.
 * isExsit records that it has been revealed, and a guide in progress or a click on the collider
 * destroys it.
 */
using System;
using UnityEngine;

namespace CalriVex
{
	public class LevelUpPage : UIPage
	{
		private UILabel level;
		private UILabel attri00;
		private UILabel attri01;
		private UILabel attri10;
		private UILabel attri11;
		private UILabel attri20;
		private UILabel attri21;
		private UILabel spartan;
		private UILabel unLock;
		private MainPlayer player;
		private bool isExsit;
		/// <summary>
		/// Captured in InitPage so SetActive can restore the scale after the page was hidden at
		/// zero scale.
		/// </summary>
		private Vector3 shownScale;
		/// <summary>
		/// When set, closing the popup outside the NORMAL state calls ChangeRgn(2).
		/// </summary>
		public bool bNeedReturn;
		
		public override void InitPage ()
		{
			this.data.InitDM (base.gameObject);
			base.gameObject.SetActive (false);
			base.gameObject.transform.localPosition = new Vector3 (0f, 0f, -7f);
			this.shownScale = base.gameObject.transform.localScale;
			this.level = this.data.GetUIElem<UILabel> ("Level");
			this.attri00 = this.data.GetUIElem<UILabel> ("Attri00");
			this.attri01 = this.data.GetUIElem<UILabel> ("Attri01");
			this.attri10 = this.data.GetUIElem<UILabel> ("Attri10");
			this.attri11 = this.data.GetUIElem<UILabel> ("Attri11");
			this.attri20 = this.data.GetUIElem<UILabel> ("Attri20");
			this.attri21 = this.data.GetUIElem<UILabel> ("Attri21");
			this.spartan = this.data.GetUIElem<UILabel> ("TroopNumber");
			this.unLock = this.data.GetUIElem<UILabel> ("UnLock");
			UIEventListener.Get (this.data.GetUIObject ("Collider")).onClick = new UIEventListener.VoidDelegate (this.OnClick);
			this.player = Game.GetInstance().mainShape;
		}
		
		public override void DestroyPage ()
		{
			this.isExsit = false;
			UnityEngine.Object.Destroy (base.gameObject);
		}
		
		public void UpateView (ushort wCurrentLevel)
		{
			LevelupData levelupData = Singleton<LevelupDataReader>.GetInstance ().GetLevelupData (wCurrentLevel);
			// With no level-up data for this level, the popup is destroyed instead of shown.
			if (levelupData == null) {
				this.DestroyPage ();
			} else {
				// The run of spaces splits one label into an old column and a new column; level 9
				// shows "9", the spaces, then a colour tag and "10".
				this.level.text = wCurrentLevel + "                                                  [4bff64]" + (wCurrentLevel + 1);
				this.attri00.text = this.player.tagPFPty.dwMilitary.ToString ();
				this.attri01.text = (this.player.tagPFPty.dwMilitary + levelupData.dwMilitary).ToString ();
				this.attri10.text = this.player.tagPFPty.dwKnowledge.ToString ();
				this.attri11.text = (this.player.tagPFPty.dwKnowledge + levelupData.dwKnowledge).ToString ();
				this.attri20.text = this.player.tagPFPty.dwLogistics.ToString ();
				this.attri21.text = (this.player.tagPFPty.dwLogistics + levelupData.dwLogistics).ToString ();
				this.spartan.text = levelupData.cSpartan0 + "                               [4bff64]" + levelupData.cSpartan1;
				this.unLock.text = "";
				int i = 0;
				while (i < levelupData.listUnlock.Count) {
					this.unLock.text += levelupData.listUnlock [i] + "\n";
					i++;
				}
				GameObject uIObjUnderCameraByName = CloverUtils.GetUIObjUnderCameraByName ("BattleResultPage");
				// With no battle result page and no loading, the popup shows now. While loading,
				// it waits active but invisible at zero scale. When a battle result page exists,
				// it stays as it was.
				if (!(null != uIObjUnderCameraByName) && GameState.LOADING != Game.GetInstance().GetGameState()) {
					this.SetActive ();
				} else if (!this.isExsit && null == uIObjUnderCameraByName) {
					base.gameObject.transform.localScale = Vector3.zero;
					base.gameObject.SetActive (true);
				}
			}
		}
		
		private void SetActive ()
		{
			this.isExsit = true;
			base.gameObject.transform.localScale = this.shownScale;
			base.gameObject.SetActive (true);
			AudioContorller.GetInstance ().Play ("Audio/FunctionAudio/lvUp");
		}
		
		private void OnClick (GameObject go)
		{
			if (go.name == "Collider") {
				this.DestroyPage ();
				if (this.bNeedReturn && GameState.NORMAL != Game.GetInstance().GetGameState()) {
					Game.GetInstance().ChangeRgn(2);
				}
			}
		}
		
		/// <summary>
		/// Runs only while the object is active, which includes the zero-scale wait set up in
		/// UpateView.
		/// </summary>
		private void Update ()
		{
			bool isGuide = Guide.isGuide;
			if (isGuide) {
				this.DestroyPage ();
			}
			if (GameState.NORMAL == Game.GetInstance().GetGameState() && !this.isExsit) {
				this.SetActive ();
			}
		}
	}
}
