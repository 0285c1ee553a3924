//说明: 部队仓库界面
using System;
using UnityEngine;
namespace CalriVex
{
    public class TroopPackagePage : BaseTroopListView
    {
        /// <summary>
        /// Optional object shown again after Close destroys this page.
        /// </summary>
        public GameObject toBeStrongObj;
        /// <summary>
        /// page, pPage and fPage are created on first use and then reused, while tPage is created
        /// anew on each Technology click. DestroyPage destroys whichever of them exist.
        /// </summary>
        private TroopShowPage page;
        private TroopTechnologyPage tPage;
        private PartnerPage pPage;
        private FormatPage fPage;
        private GameObject team;
        private GameObject format;

		
        public override void InitPage()
        {
            base.InitPage();

            data.GetUIElem<UITexture>("Texture").MakeFullScreenPixel(1280);
            UIEventListener.Get(data.GetUIObject("Close")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Technology")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("DisMechine")).onClick = OnClick;
            team = data.GetUIObject("Team");
            UIEventListener.Get(team).onClick = OnClick;
            format = data.GetUIObject("Format");
            UIEventListener.Get(format).onClick = OnClick;

            // A value of 0 refreshes both the Team and Format notice markers.
            ShowNotice(0);
        }

        /// <summary>
        /// 销毁页面
        /// </summary>
        public override void DestroyPage()
        {
            UnityEngine.Object.Destroy(gameObject);

            if(page)
            {
                page.DestroyPage();
            }
            if (tPage != null)
            {
                tPage.DestroyPage();
            }
            if (pPage)
            {
                pPage.DestroyPage();
            }
            if(fPage)
            {
                fPage.DestroyPage();
            }

            // After the page is destroyed, the main UI is shown again and four of its notice marks
            // are refreshed.
            if (Game.GetInstance().mainUI)
            {
                Game.GetInstance().mainUI.gameObject.SetActive(true);
                Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.TROOP_MARK);
                Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.PLAYER_MARK);
                Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.ACHIEVEMENT_MARK);
                Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.PACKAGE_MARK);
            }
        }

        protected override void SetBaseFilter() 
        {
            baseFilter = BaseDef.TROOP_BASEFILTER.FILTER_ALL;
        }

        protected override void OnTroopClick(GameObject go) 
        {
            // The button's name is its index in troopList. The show page is created once and given
            // this object as troopPackage, which it turns back on when it closes; it is then
            // updated with the clicked troop.
            indexSelect = int.Parse(go.name);
            gameObject.SetActive(false);
            if (page != null)
            {
                page.gameObject.SetActive(true);
            }
            else
            {
                page = UIFactory.Creator<TroopShowPage>("UI/TroopPackage/", "TroopShowPage", true, true, false);
                page.troopPackage = gameObject;
                page.CreateSubPage();
            }
            
            page.UpdateView(troopList[indexSelect]);
        }

        #region 监听
        /// <summary>
        /// Runs the click handler for a named child as if it had been clicked; if no child has that
        /// name, only an error is logged.
        /// </summary>
        public void AutoClick(string objName)
        {
            GameObject go = data.GetUIObject(objName);
            if (go)
            {
                OnClick(go);
            }
            else
            {
                Debug.LogError(gameObject.name + "没有名称为" + objName + "的物体!");
            }
        }
        private void OnClick(GameObject go)
        {
            if ("Close" == go.name)//关闭界面
            {
                DestroyPage();
                if (null != toBeStrongObj)
                {
                    toBeStrongObj.SetActive(true);
                }
            }
            else if ("Technology" == go.name)//科技界面, 返回时回到本界面
            {
                gameObject.SetActive(false);
                tPage = UIFactory.Creator<TroopTechnologyPage>("UI/TroopPackage/", "TroopTechnologyPage", true, true, false);
                tPage.parent = gameObject;
            }
            else if ("DisMechine" == go.name)//去分解机界面
            {
                // DisMechine, Team and Format each do nothing when CloverUtils.IsOpen is false for
                // the button name. Otherwise both filter panels are hidden before the sub-page
                // opens.
                if (!CloverUtils.IsOpen(go.name))
                    return;
                filterType.SetActive(false);
                filterGrade.SetActive(false);
                // A new DisintegrateMechinePage is created on every click and not kept; its
                // nowType is set to 2.
                DisintegrateMechinePage page = UIFactory.Creator<DisintegrateMechinePage>("UI/GoodsPackage/", "DisintegrateMechinePage", true, true, false);
                page.nowType = 2;
            }
            else if ("Team" == go.name)//编队界面
            {
                if (!CloverUtils.IsOpen(go.name))
                    return;
                filterType.SetActive(false);
                filterGrade.SetActive(false);
                if (pPage == null)
                {
                    pPage = UIFactory.Creator<PartnerPage>("UI/TroopPackage/", "PartnerPage", true, true, false);
                }
                pPage.gameObject.SetActive(true);
                pPage.parent = gameObject;
            }
            else if ("Format" == go.name)//编队界面
            {
                if (!CloverUtils.IsOpen(go.name))
                    return;
                filterType.SetActive(false);
                filterGrade.SetActive(false);
                if (null == fPage)
                {
                    fPage = UIFactory.Creator<FormatPage>("UI/Format/", "FormatPage", true, true, false);
                }
                fPage.gameObject.SetActive(true);
                fPage.parent = gameObject;
            }
        }

        /// <summary>
        /// 1 refreshes only the Team marker, 2 only the Format marker and 0 both; any other value
        /// changes nothing.
        /// </summary>
        public void ShowNotice(byte value)
        {
            if (1 == value || 0 == value)
            {
                this.team.transform.Find("Notice").gameObject.SetActive(Singleton<TroopDataReader>.GetInstance().HasAnyPartnerFree());
            }
            if (2 == value || 0 == value)
            {
                this.format.transform.Find("Notice").gameObject.SetActive(Singleton<ArmyDataReader>.GetInstance().HasAnyFormActive());
            }
        }
        #endregion

    }
}
