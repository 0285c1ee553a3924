/*
 * Shows the mailbox held in mainShape.listMail as a grid of reusable rows and sends read and
 * delete requests for it. UpdateMail maps list index i onto grid child i, names that row after i
 * and fills it through FillMailData, and OnGet and OnSelect get the index back by parsing that
 * name, so row names and list order must stay in step. Claiming one mail plays a stamp animation
 * and schedules UpdateMail afterwards, and UpdateMail skips itself while that schedule is pending.
 * Claiming all works through one unread mail per SendReadMail call while bGetAll stays set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalriVex
{
	public class MailPage : UIPage
	{
		private UIDataManager textManager;
		private UIGrid grid;
		private bool bGetAll;
		public bool bSendReadMail;

        public MailPage(): base()
        {
            textManager = new UIDataManager();
        }

		public override void InitPage()
		{
			data.InitDM(gameObject);
			
			grid = data.GetUIElem<UIGrid>("Grid");
			UIEventListener.Get(data.GetUIObject("Back")).onClick		= this.OnClick;
			UIEventListener.Get(data.GetUIObject("Clean")).onClick 		= this.OnClick;
			UIEventListener.Get(data.GetUIObject("GetAll")).onClick 	= this.OnClick; 
			
			UpdateMail();
		}

        public override void DestroyPage()
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }


        /// <summary>
        /// Used by the base page's delayed update; here it rebuilds the mail rows.
        /// </summary>
        protected override void UpdateView4Dely()
        {
            UpdateMail();
        }


		void Update()
		{
			base.Update();
		}
        /// <summary>
        /// Refreshes the main UI notice marks after leaving the mailbox; the check on mainUI skips
        /// this when there is no main UI object.
        /// </summary>
        private  void ReFreshMainUIMark()
        {
            MainUIPage mainUI = Game.GetInstance().mainUI;
            if (mainUI)
            {
                mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.PACKAGE_MARK);
                mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.PLAYER_MARK);
                mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.REWARD_MARK);
                mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.TROOP_MARK);
            }
        }

		void OnClick(GameObject go)
		{
			if ("Back" == go.name)
			{
				DestroyPage();
				Game.GetInstance().mainUI.gameObject.SetActive(true);
                ReFreshMainUIMark();
			}
			else if ("Clean" == go.name)
			{
				// Sends one delete request per read mail; the local list is not changed here, so
				// the redraw shows whatever the list holds by then.
				System.Collections.Generic.List<BaseDef.tagMail> listMail = Game.GetInstance().mainShape.listMail;
				for (int i = 0; i < listMail.Count; i++)
				{
					if (listMail[i].bRead)
					{
						NetManager.getInstance().SendDelMailMsg(listMail[i].nID);
					}
				}
				DelyUpdate();
			}
			else if ("GetAll" == go.name)
			{
				bGetAll = true;
				SendReadMail();
			}
		}

		public void SendReadMail()
		{
			// Each call sends at most one read request, for the first unread mail, and leaves
			// bGetAll set so a later call sends the next; a call that finds no unread mail clears
			// bGetAll and ends the run.
			if (!bGetAll) return;
			bSendReadMail = true;
			System.Collections.Generic.List<BaseDef.tagMail> listMail = Game.GetInstance().mainShape.listMail;
			for (int i = 0; i < listMail.Count; i++)
			{
				if (!listMail[i].bRead)
				{
					NetManager.getInstance().SendReadMailMsg(listMail[i].nID);
					return;
				}
			}
			bGetAll = false;
			
		}

		public void UpdateMail()
		{
			// While the Invoke scheduled by PlayGotEffect is pending, direct calls are skipped so
			// the stamp animation is not cut short by a redraw.
			if (IsInvoking("UpdateMail")) return;
			System.Collections.Generic.List<BaseDef.tagMail> listMail =	Game.GetInstance().mainShape.listMail;

			int totalNum = listMail.Count;
			// The total is shown against a fixed 50.
			data.GetUIObject("CurNum").GetComponent<UILabel>().text = totalNum.ToString() + "/50";
			if (listMail.Count > 0)
			{
				// The new marker depends only on the first mail in the list.
				if (!listMail[0].bRead)
				{
					data.GetUIObject("SpriteNew").gameObject.SetActive(true);
				}
				else
				{
					data.GetUIObject("SpriteNew").gameObject.SetActive(false);
				}
        }
        else
        {
				data.GetUIObject("SpriteNew").gameObject.SetActive(false);
        }
        
			for (int i = 0; i < listMail.Count; i++)
			{
                GameObject line = null;
                // Existing children are reused and only missing rows are created, so the grid
                // never shrinks; the loop below hides the surplus rows instead.
                if (i < grid.transform.childCount) {
                    line = grid.transform.GetChild(i).gameObject;
                    line.SetActive(true);
                }
                else {
                    line = (ResourcesManager.GetInstance().Load("UI/Mail/Item") as GameObject);
                    textManager.InitText(line);
                    line = NGUITools.AddChild(grid.transform.gameObject, line);
                }

                // The row name is the list index; OnGet and OnSelect parse it back with int.Parse.
                line.name = i.ToString();
                FillMailData(line, listMail[i]);
                
					UIEventListener.Get(line).onClick = OnSelect;
				
			}
        for (int i = listMail.Count; i < grid.transform.childCount; i++)
        {
            grid.transform.GetChild(i).gameObject.SetActive(false);
        }
			grid.repositionNow = true;
		}

        private void FillMailData(GameObject line, BaseDef.tagMail stMail)
        {

            UILabel Info = line.transform.Find("Info").GetComponent<UILabel>();
            Info.text = stMail.strDes;

            UILabel Title = line.transform.Find("Title").GetComponent<UILabel>();
            Title.text = stMail.strName;

            System.DateTime dtime = CloverUtils.CPlusTime2CSharp(stMail.mailTime);
            UILabel Time = line.transform.Find("Time/Numb").GetComponent<UILabel>();
            Time.text = dtime.ToString("yyyy-MM-dd");

            Goods goods = null;
            string name;
            UISprite Icon;
            UILabel Num; 


            // A row has four reward slots named "1" to "4"; slots without goods are hidden, and
            // goods beyond the fourth are not shown.
            for (int i = 0; i < 4; i++)
            {
                line.transform.Find((i + 1).ToString()).gameObject.SetActive(i < stMail.listGoods.Count);
                if (i < stMail.listGoods.Count)
                {
                    goods = Singleton<GoodsReader>.GetInstance().FindGoods(stMail.listGoods[i].nGoodsID);
                    if (goods != null)
                    {
                        name = (i + 1).ToString() + "/" + "Icon";
                        Icon =  line.transform.Find(name).GetComponent<UISprite>();
                        Icon.spriteName = goods.strImage;

                        Num = line.transform.Find(name).GetChild(0).GetComponent<UILabel>();
                        Num.text = CloverUtils.FormatShow(stMail.listGoods[i].nCount);  
                        Num.gameObject.name = goods.dwIndex.ToString();
                        UIEventListener.Get(Icon.gameObject).onClick = CloverUtils.OnClick4Item;
     
                    }
                }
            }
            GameObject Get = line.transform.Find("Get").gameObject;
            GameObject Got = line.transform.Find("Got").gameObject;
            // Texture1 starts hidden on every fill and is shown only by PlayGotEffect.
            line.transform.Find("Texture1").gameObject.SetActive(false);
            

            // Read mails show the Got stamp; unread ones show the Get button wired to OnGet.
            if (stMail.bRead)
            {
                Get.SetActive(false);
                Got.SetActive(true);
            }
            else
            {
                Get.SetActive(true);
                Got.SetActive(false);
                UIEventListener.Get(Get).onClick = OnGet;
            }

        }

        private void OnGet(GameObject go)
        {
            List<BaseDef.tagMail> listMail = Game.GetInstance().mainShape.listMail;
            // go is the Get button, so its parent is the row whose name holds the list index; the
            // Count check skips indexes past the end of the list.
            int iIndex = int.Parse(go.transform.parent.name);
            if (listMail.Count > iIndex)
            {
                NetManager.getInstance().SendReadMailMsg(listMail[iIndex].nID);
                PlayGotEffect(go.transform.parent);

            }

        }

        private void PlayGotEffect(Transform father)
        {
            father.Find("Get").gameObject.SetActive(false);
            GameObject stamp = father.Find("Got").gameObject;
            stamp.SetActive(true);
            stamp.animation.Play();

            GameObject Texture1 = father.Find("Texture1").gameObject;
            Texture1.SetActive(true);
            Texture1.animation.Play();
            // The redraw waits for the Got stamp's "Anim_Get" clip plus half a second, so that
            // clip must exist on the stamp.
            Invoke("UpdateMail", stamp.animation.GetClip("Anim_Get").length + 0.5f);
        }
        /// <summary>
        /// Marks only the clicked row as selected, matching by its parsed name, and clears the mark
        /// on every other row.
        /// </summary>
        private void OnSelect(GameObject go)
        {
            for (int i = 0; i < grid.transform.childCount; i++)
            {
                if (int.Parse(go.transform.name) == i)
                {
                    grid.transform.GetChild(i).Find("Selected").transform.gameObject.SetActive(true);
                    grid.transform.GetChild(i).Find("Selected").GetComponent<UITexture>().UpdateVisibility(true);
                }
                else
                {
                    grid.transform.GetChild(i).Find("Selected").transform.gameObject.SetActive(false);
                }
            }
        }
	}
}
