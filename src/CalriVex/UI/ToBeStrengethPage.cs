/*
 * Menu of shortcuts to five feature pages plus a close button, with every click going through one
 * handler. Each feature branch returns early when CloverUtils.IsOpen is false. Otherwise it hides
 * this page, usually hides the main UI, and creates the target page, passing this gameObject as
 * toBeStrongObj. Closing destroys the page and turns key listening back on.
 */
using System;
using UnityEngine;

namespace CalriVex
{
    public class ToBeStrengethPage : UIPage
    {
        public override void InitPage()
        {
            data.InitDM(gameObject);
            // Offsets the page 80 units down.
            gameObject.transform.localPosition = new Vector3(0, -80, 0);

            // All six buttons share OnClick, which picks the action by the clicked object's name.
            UIEventListener.Get(data.GetUIObject("Close")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Lady")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Military")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("PjUp")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Hire")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Strength")).onClick = OnClick;
        }

        public override void DestroyPage()
        {
            UnityEngine.Object.Destroy(gameObject);
	        // Object.Destroy takes effect at the end of the frame, so this line still runs
	        // normally.
	        Game.GetInstance().mainShape.bKeyListen = true;
        }
        private void OnClick(GameObject go)
	    {
            if ("Close" == go.name)
            {
                DestroyPage();
            }

		    if ("Lady" == go.name)
		    {
			    // A feature that is not open leaves this page shown and does nothing more.
			    if (!CloverUtils.IsOpen("MeiNvFuGuan", true))
			    { return; }
			    // The page is hidden rather than destroyed, so the reference handed to the new
			    // page still points at a live object.
			    gameObject.SetActive(false);
			    // mainUI is null-checked before it is hidden.
			    if (Game.GetInstance().mainUI)
			    {
				    Game.GetInstance().mainUI.gameObject.SetActive(false);
			    }
			    H_Page hp = UIFactory.Creator<H_Page>("UI/HGame/", "H_Page", true, true, false);
			    hp.toBeStrongObj = gameObject;
                // Each branch returns, so one click opens at most one page.
                return;
		    }

		    if ("Military" == go.name)
		    {
			    if (!CloverUtils.IsOpen("ZhiHuiGuang", true))
			    { return; }
			    gameObject.SetActive(false);
			    if (Game.GetInstance().mainUI)
			    {
				    Game.GetInstance().mainUI.gameObject.SetActive(false);
			    }
			    CommanderPage page = UIFactory.Creator<CommanderPage>("UI/Commander/", "CommanderPage", true, true, false);
			    page.toBeStrongObj = gameObject;
		        return;
		    }

		    if ("PjUp" == go.name)
		    {
			    if (!CloverUtils.IsOpen("BingZhong", true))
			    { return; }
			    gameObject.SetActive(false);
			    if (Game.GetInstance().mainUI)
			    {
				    Game.GetInstance().mainUI.gameObject.SetActive(false);
			    }
			    TroopPackagePage page = UIFactory.Creator<TroopPackagePage>("UI/TroopPackage/", "TroopPackagePage", true, true, false);
			    page.toBeStrongObj = gameObject;
		        return;
		    }

		    if ("Hire" == go.name)
		    {
			    if (!CloverUtils.IsOpen("GuYong", true))
			    { return; }
			    gameObject.SetActive(false);
                // Unlike the other branches, the main UI is not hidden here, and Go2Hire runs
                // before NewHirePage is created; while that page is active, PMDBuffer holds back
                // its marquee.
                Game.GetInstance().Go2Hire();
                NewHirePage page = UIFactory.Creator<NewHirePage>("UI/Hire/", "NewHirePage", true, true, false);
			    page.toBeStrongObj = gameObject;
		        return;
		    }

		    if ("Strength" == go.name)
		    {
			    if (!CloverUtils.IsOpen("ZhuangBei", true))
			    { return; }
			    gameObject.SetActive(false);
			    if (Game.GetInstance().mainUI)
			    {
				    Game.GetInstance().mainUI.gameObject.SetActive(false);
			    }
			    // Equipment goes to GoodsPackagePage, which gets the same back-reference as the
			    // other pages.
			    GoodsPackagePage page = UIFactory.Creator<GoodsPackagePage>("UI/GoodsPackage/", "GoodsPackagePage", true, true, false);
			    page.toBeStrongObj = gameObject;
		        return;
         	}
	    }
    }
}
