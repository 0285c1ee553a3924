/*
 * Edits the music, sound and VIP-display flags kept in SaveData, then closes back to the main UI.
 * Each toggle's checked state is the inverse of its saved flag, so a checked toggle means the
 * option is off. The VIP toggle is hidden, and its clicks ignored, unless GlobalConfig.bVip is
 * set.
 */
using UnityEngine;

namespace CalriVex
{
	public class SettingsPage : UIPage 
	{
		private UIToggle Music;
		private UIToggle Sound;
		private UIToggle ShowVip;
		public SettingsPage()
		{

		}

		public override void InitPage ()
		{
			data.InitDM(gameObject);
			Music = data.GetUIElem<UIToggle>("Music");
			Sound = data.GetUIElem<UIToggle>("Sound");

			ShowVip = data.GetUIElem<UIToggle>("Vip");
			ShowVip.gameObject.SetActive(Singleton<GlobalConfig>.GetInstance().bVip);

			// Checked means disabled: a saved music flag of true starts the toggle unchecked.
			Music.startsActive = Singleton<SaveData>.GetInstance().IsPlayMusic() ? false : true;
			Sound.startsActive = Singleton<SaveData>.GetInstance().IsPlaySound() ? false : true;
			ShowVip.startsActive = Singleton<SaveData>.GetInstance().IsShowVip() ? false : true;

			UIEventListener.Get(data.GetUIObject("Close")).onClick = OnClick;
			UIEventListener.Get(Music.gameObject).onClick = OnClick;
			UIEventListener.Get(Sound.gameObject).onClick = OnClick;
			UIEventListener.Get(ShowVip.gameObject).onClick = OnClick;
			UIEventListener.Get(data.GetUIObject("Confirm")).onClick = OnClick;
		}

		public override void DestroyPage ()
		{
			GameObject.Destroy(gameObject);
		}

		//GO是按钮本身
		private void OnClick(GameObject go)
		{
			if("Close" == go.name || "Confirm" == go.name)
			{
				DestroyPage();
				Game.GetInstance().mainUI.gameObject.SetActive(true);
			}
			else if("Music" == go.name)
			{
				// Stores the negation of isChecked, keeping the same inverse mapping used in
				// InitPage.
				Singleton<SaveData>.GetInstance().SetPlayMusic(!Music.isChecked);
			}
			else if("Sound" == go.name)
			{
				Singleton<SaveData>.GetInstance().SetPlaySound(!Sound.isChecked);
			}
			else if("Vip" == go.name)
			{
				if(Singleton<GlobalConfig>.GetInstance().bVip)
					Singleton<SaveData>.GetInstance().SetShowVip(!ShowVip.isChecked);
			}
		}
	}
}
