/*
 * Shows the player's goods in a paged list with category tabs (children of L named after
 * GOODS_TYPE members), three sub-tab bars (T, T_45, T_0) and three grids, each with its own row
 * layout. InitPage wires every click handler, takes a snapshot of the goods worn by troops, and
 * opens on the infantry category. Each tab click updates the shared selection state (Ltype, Ttype,
 * Ftype) and calls UpdateGoodsList. That method restyles the tabs, rebuilds goodsList from the
 * worn snapshot and the package, sorts it, and fills one grid, whose row names are indexes into
 * goodsList. Row buttons open info pages or send strengthen, disintegrate, compose or use
 * requests, and later refreshes come through UpdateGoodListView or the timer that Update drives.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace CalriVex {
    public class GoodsPackagePage : UIPage {

        public GameObject toBeStrongObj;
        /// <summary>
        /// Seconds that Update waits before running a deferred refresh. Update compares with a
        /// strict greater-than, so the refresh fires on the first frame after the shared timer
        /// passes 0.1.
        /// </summary>
        private const float delyTime = 0.1f;

        /// <summary>
        /// When true, UpdateGoodsList schedules ResetScroll so the list jumps back to its start.
        /// UpdateGoodListView clears it so that a refresh after an operation keeps the scroll
        /// position, and ResetScroll sets it back to true.
        /// </summary>
        public bool isFreshList = true;

        /// <summary>
        /// Full set of sub-types for the infantry, machinery and tank categories. Because its
        /// length is not 1, UpdateGoodsList highlights no sub-tab and lists items of all three
        /// types.
        /// </summary>
        private BaseDef.EQUIP_TYPE[] ET = new BaseDef.EQUIP_TYPE[]{ BaseDef.EQUIP_TYPE.ET_WEAPON, BaseDef.EQUIP_TYPE.ET_HELMET, BaseDef.EQUIP_TYPE.ET_SHIELD };
		/// <summary>
		/// Sub-types for the GT_TEASURE category. With two entries it also takes the no-highlight
		/// path in UpdateGoodsList.
		/// </summary>
		private BaseDef.EQUIP_TYPE[] ET_45 = new BaseDef.EQUIP_TYPE[]{ BaseDef.EQUIP_TYPE.ET_ATTACK, BaseDef.EQUIP_TYPE.ET_DEFEND };
        /// <summary>
        /// A one-element array holding the enum's zero value, used for the fragment and normal
        /// categories. It goes through UpdateGoodsList's single-type highlight branch. For
        /// GT_NORMAL package items it is also the equip-type value an item must carry to be listed.
        /// </summary>
        private BaseDef.EQUIP_TYPE[] ET_0 = new BaseDef.EQUIP_TYPE[1];

        /// <summary>
        /// One list row. equip is true and ownerGuid names the wearing troop only for entries built
        /// by UpdateTroopGoodsList. Package items get false and Guid.Empty.
        /// </summary>
        private class GoodsData4UI {
            public bool equip;
            public Guid ownerGuid;
            public tagGoods goods;
            public GoodsData4UI( bool e,Guid og, tagGoods g ) {
                equip = e;
                ownerGuid = og;
                goods = g;
            }
        }

        private UIScrollBar scroll;
        /// <summary>
        /// grid holds equipment and treasure rows (ItemLine), grid5 holds fragment rows
        /// (ItemLine_5) and grid6 holds normal item rows (ItemLine_6). UpdateItem, UpdateItem_5 and
        /// UpdateItem_6 each leave exactly one of them active.
        /// </summary>
        public UIGrid grid;
        public UIGrid grid5;
        public UIGrid grid6;
        /// <summary>
        /// Sub-tab bars. T serves the equipment categories, T_45 serves treasure, and T_0 serves
        /// fragments and normal items. Their ET_ children are routed through OnClick.
        /// </summary>
        public GameObject T;
		public GameObject T_45;
        public GameObject T_0;

        public GameObject strengthenPage;
        public GameObject disintegratePage;

        /// <summary>
        /// Category tab container. Every child is restyled by UpdateGoodsList, and children whose
        /// names start with GT_ are parsed with Enum.Parse, so those names must match GOODS_TYPE
        /// members exactly.
        /// </summary>
        private Transform L;
        /// <summary>
        /// Current category. Ttype holds the single selected equip sub-type, with ET_UNKNOWN
        /// meaning all types, and Ftype holds the fragment filter. All three are read back by
        /// UpdateGoodListView to repeat the last view.
        /// </summary>
        private BaseDef.GOODS_TYPE Ltype;
        private BaseDef.EQUIP_TYPE Ttype;
        private BaseDef.FRAG_TYPE Ftype;

        /// <summary>
        /// Goods worn by troops, rebuilt only by UpdateTroopGoodsList and merged into every list
        /// build.
        /// </summary>
        private List<GoodsData4UI> troopGoodsList;
        /// <summary>
        /// Rows currently on screen, in display order. The row at grid child i has name i and shows
        /// goodsList[i].
        /// </summary>
        private List<GoodsData4UI> goodsList;
        /// <summary>
        /// Troops returned by the fight filter at page start. Each gets a commanderViewPos equal to
        /// its position plus one.
        /// </summary>
        private List<TroopSelf> fightTroopList;

        private UIDataManager textManager;

        /// <summary>
        /// Row whose "Selected" child is currently shown, or null. It is cleared whenever a grid is
        /// rebuilt or a tab is clicked.
        /// </summary>
        private GameObject oldGo;

        private GoodsStrengthen strengthen;
        private GoodsDisintegrate disintegrate;
        private OprateSucessShowPage troopGotShowPage;

        /// <summary>
        /// Allocates the lists and helper objects that InitPage and the handlers rely on. The UI
        /// references themselves are only filled in by InitPage.
        /// </summary>
        public GoodsPackagePage() {
            troopGoodsList = new List<GoodsData4UI>();
            goodsList = new List<GoodsData4UI>();
            strengthen = new GoodsStrengthen();
            disintegrate = new GoodsDisintegrate();
            textManager = new UIDataManager();
            oldGo = null;
            delyUpdate = false;
        }

        /// <summary>
        /// Order matters here. strengthenPage must be found before UpdateMoney reads its
        /// activeSelf, and the fight list and worn-goods snapshot must exist before the first
        /// UpdateGoodsList fills rows.
        /// </summary>
        public override void InitPage() {
            data.InitDM(gameObject);
			
			data.GetUIElem<UITexture>("Texture").MakeFullScreenPixel(1280);
            scroll = data.GetUIElem<UIScrollBar>("ScrollBar");
            grid = data.GetUIElem<UIGrid>("Grid");
            grid5 = data.GetUIElem<UIGrid>("Grid5");
            grid6 = data.GetUIElem<UIGrid>("Grid6");

            L = data.GetUIObject ("L").transform;
            // Hooks each category tab to OnClick and lets UpdateNotice show the fragment badge
            // when composable goods exist. The index passed is the child index within L.
            for (int i = 0; i < L.childCount; ++i) {
                if (L.GetChild (i).name.StartsWith ("GT_")) {
                    UIEventListener.Get (L.GetChild (i).gameObject).onClick = OnClick;
                    UpdateNotice(i);
                }
            }

            T = data.GetUIObject("T");
            for(int i=0;i<T.transform.childCount;++i) {
                if(T.transform.GetChild(i).name.StartsWith("ET_")) {
                    UIEventListener.Get(T.transform.GetChild(i).gameObject).onClick = OnClick;
                }
            }

			T_45 = data.GetUIObject("T_45");
			for(int i=0;i<T_45.transform.childCount;++i) {
				if(T_45.transform.GetChild(i).name.StartsWith("ET_")) {
					UIEventListener.Get(T_45.transform.GetChild(i).gameObject).onClick = OnClick;
				}
			}
			// Only T starts visible, which matches the infantry category the page opens on.
			T_45.SetActive (false);
            
			T_0 = data.GetUIObject("T_0");
            for(int i=0;i<T_0.transform.childCount;++i) {
                if(T_0.transform.GetChild(i).name.StartsWith("ET_")) {
                    UIEventListener.Get(T_0.transform.GetChild(i).gameObject).onClick = OnClick;
                }
            }
            T_0.SetActive( false );

            strengthenPage = data.GetUIObject("StrengthenPage");
            strengthen.Init (strengthenPage);
            strengthenPage.SetActive(false);

            disintegratePage = data.GetUIObject("DisintegratePage");
            disintegrate.Init(disintegratePage );
            disintegratePage.SetActive(false);

            UIEventListener.Get(data.GetUIObject("Close")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("DisMechine")).onClick = OnClick;

            // FillSingleItem reads commanderViewPos through GetTagGoodsSpriteName, so the
            // positions are assigned before any row is filled.
            InitFightTroopList();
            UpdateMoney();
            UpdateTroopGoodsList();

            // The first view lists infantry goods of all three equipment sub-types.
            Ltype = BaseDef.GOODS_TYPE.GT_INFANTRY;
            UpdateGoodsList( Ltype, ET );
        }

        public override void DestroyPage() {
            // Removes the whole page object. Unity destroys it at the end of the frame, so code
            // after a DestroyPage call in the same handler still runs.
            GameObject.Destroy(gameObject);
        }

        private void UpdateMoney() {
            // Reads the amount FindGoodsINResPkg returns for the fixed id 50000 and writes it,
            // formatted, into Texture_Top/Money/Number. The strengthen panel's money colour is
            // refreshed only while that panel is open.
            uint nowMoney = Game.GetInstance().mainShape.FindGoodsINResPkg(50000);
            data.GetUIObject("Texture_Top").transform.Find("Money/Number").GetComponent<UILabel>().text = CloverUtils.FormatShow(nowMoney);
            if( strengthenPage.activeSelf ) {
                strengthen.UpdateMoneyColor();
            }
        }

        /// <summary>
        /// Parses the tab's name into a GOODS_TYPE, which throws if the name is not a member. For
        /// the fragment tab, a positive HasComposeGoods count shows the Notice badge with that
        /// number. This method only ever shows the badge and never hides it.
        /// </summary>
        private void UpdateNotice( int i ) {
            BaseDef.GOODS_TYPE goodsType = (BaseDef.GOODS_TYPE)Enum.Parse( typeof( BaseDef.GOODS_TYPE ), L.GetChild (i).name );
            if( goodsType == BaseDef.GOODS_TYPE.GT_FRAGMENT ) {
                int num = Singleton<GoodsReader>.GetInstance().HasComposeGoods();
                if( num > 0 ) {
                    L.GetChild(i).gameObject.transform.Find("Notice").gameObject.SetActive( true );
                    L.GetChild(i).gameObject.transform.Find("Notice/Number").GetComponent<UILabel>().text = num.ToString();
                }
            }
        }

        /// <summary>
        /// Shared handler for category tabs, sub-tabs, Close and DisMechine, chosen by the clicked
        /// object's name. Any row selection is dropped first, because every branch either rebuilds
        /// the list or leaves the page.
        /// </summary>
        private void OnClick( GameObject go ) {
            string name = go.name;

            if( oldGo != null ) {
                oldGo.transform.Find("Selected").gameObject.SetActive( false );
            }
            oldGo = null;


            if( name.StartsWith( "GT_" ) ) {
                // A category click resets Ttype and Ftype to unknown, so the new category always
                // opens with all of its sub-types or fragments listed.
                isFreshList = true;

                T_0.SetActive( false );
                BaseDef.GOODS_TYPE goodsType = (BaseDef.GOODS_TYPE)Enum.Parse( typeof( BaseDef.GOODS_TYPE ), name );

                // After DelGoodsSet is called for this type, the tab's badge is hidden only if
                // HasGoodsSet then reports false.
                Singleton<GoodsReader>.GetInstance().DelGoodsSet( goodsType );
                if( !Singleton<GoodsReader>.GetInstance().HasGoodsSet( goodsType )) {
                    go.transform.Find("Notice").gameObject.SetActive( false );
                }

                Ltype = goodsType;
                Ttype = BaseDef.EQUIP_TYPE.ET_UNKNOWN;
                Ftype = BaseDef.FRAG_TYPE.FT_UNKNOWN;

                // Equipment categories show bar T and list all of ET. Treasure swaps to bar T_45
                // with ET_45.
                if( goodsType == BaseDef.GOODS_TYPE.GT_INFANTRY ||
                    goodsType == BaseDef.GOODS_TYPE.GT_MACHINERY ||
                    goodsType == BaseDef.GOODS_TYPE.GT_TANK ) {
                    T.SetActive(true);
					T_45.SetActive(false);
                    UpdateGoodsList( goodsType, ET );
                }
				else if( goodsType == BaseDef.GOODS_TYPE.GT_TEASURE ) {
					T.SetActive(false);
					T_45.SetActive(true);
					UpdateGoodsList( goodsType, ET_45 );
                }
                else if( goodsType == BaseDef.GOODS_TYPE.GT_FRAGMENT ||
                    goodsType == BaseDef.GOODS_TYPE.GT_NORMAL ) {  
					T.SetActive(false);
					T_45.SetActive(false);
                    T_0.SetActive(true);
                    UpdateGoodsList(goodsType, ET_0, Ftype );
                    if( goodsType == BaseDef.GOODS_TYPE.GT_FRAGMENT ) {
                        SetT_0View();
                    }
                    else if( goodsType == BaseDef.GOODS_TYPE.GT_NORMAL ) {
                        // Normal items have a single sub-tab. ET_0 is shown with text 14/308,
                        // drawn selected with sprite "07" at its local origin, and ET_1 is hidden.
                        T_0.transform.Find("ET_0").gameObject.SetActive( true );
                        T_0.transform.Find("ET_1").gameObject.SetActive( false );

                        UILabel label_0 = T_0.transform.Find("ET_0/Label").GetComponent<UILabel>();
                        UISprite bg_0 = T_0.transform.Find("ET_0/Background").GetComponent<UISprite>();
                        label_0.text = StringUtil.GetInstance().GetString( 14, 308 );
                        label_0.color = CloverUtils.Selected;
                        bg_0.spriteName = "07";
                        bg_0.type = UIBasicSprite.Type.Sliced;
                        bg_0.MakePixelPerfect();
                        bg_0.transform.localPosition = Vector3.zero;

                    }
                }
            }
            else if( name.StartsWith( "ET_" ) ) {
                // Sub-tab click. In the fragment category, ET_0 selects troop fragments and ET_1
                // selects equipment fragments, and any other name keeps the current Ftype before
                // the view is redrawn.
                isFreshList = true;

                if( BaseDef.GOODS_TYPE.GT_FRAGMENT == Ltype ) {
                    if( "ET_0" == name )
                        Ftype = BaseDef.FRAG_TYPE.FT_TROOP;
                    else if( "ET_1" == name )
                        Ftype = BaseDef.FRAG_TYPE.FT_EQUIP;

                    SetT_0View();
                    UpdateGoodsList( Ltype, ET_0, Ftype );
                }
                else if( BaseDef.GOODS_TYPE.GT_NORMAL != Ltype ) {
                    BaseDef.EQUIP_TYPE equipType = (BaseDef.EQUIP_TYPE)Enum.Parse( typeof( BaseDef.EQUIP_TYPE ), name );
                    if( equipType != Ttype ) {
                        Ttype = equipType;
                        BaseDef.EQUIP_TYPE[] c = new BaseDef.EQUIP_TYPE[]{ equipType };
                        UpdateGoodsList( Ltype, c );
                    }
                }
            }
            else if( "Close" == name ) {
                // Closing destroys the page and, when mainUI exists, shows it again and refreshes
                // its package, reward, achievement and adjutant notices. toBeStrongObj is re-shown
                // only if it was assigned.
                DestroyPage();

                if( Game.GetInstance().mainUI ) {
                    Game.GetInstance().mainUI.gameObject.SetActive(true);
                    Game.GetInstance().mainUI.ShowNotice( BaseDef.MAIN_UI_REMARK.PACKAGE_MARK );
					Game.GetInstance().mainUI.ShowNotice( BaseDef.MAIN_UI_REMARK.REWARD_MARK );
					Game.GetInstance().mainUI.ShowNotice( BaseDef.MAIN_UI_REMARK.ACHIEVEMENT_MARK );
					Game.GetInstance().mainUI.ShowNotice( BaseDef.MAIN_UI_REMARK.ADJUTANT_MARK );
                }

                if (null != toBeStrongObj)
                {                    
                    toBeStrongObj.SetActive(true);
                }
            }
            else if( "DisMechine" == go.name) {              
                // CloverUtils.IsOpen can block the disintegrate machine. Otherwise it opens with
                // nowType set to 1.
                if( !CloverUtils.IsOpen( go.name, true ) ) {
                    return;
                }
                DisintegrateMechinePage disintegrateMachine = UIFactory.Creator<DisintegrateMechinePage>("UI/GoodsPackage/", "DisintegrateMechinePage",
                                                                                                              true, true, false);
                disintegrateMachine.nowType = 1;    
            }
        }

        /// <summary>
        /// The icon's parent is the row, whose name is its goodsList index. Fragments open
        /// GoodsInfo for the goods their debris data produces, and normal items open ItemInfoPage
        /// parented to this page at z -2. Every other category opens GoodsInfo for the item itself.
        /// </summary>
        private void OnClick4Goods( GameObject go ) {
            int index = int.Parse( go.transform.parent.name );
            GoodsData4UI data = goodsList[index];

            if( Ltype == BaseDef.GOODS_TYPE.GT_FRAGMENT ) {
                GoodsInfo info = UIFactory.Creator<GoodsInfo>("UI/GoodsPackage/", "GoodsInfoPage",
                                                                true, true, false);
                Goods goods = Singleton<GoodsReader>.GetInstance().FindGoods(
                              Singleton<DebrisDataReader>.GetInstance().GetDebrisData( data.goods.goods.dwIndex ).outputGoodsID );

                info.UpdatePage( goods );
            }
            else if( Ltype != BaseDef.GOODS_TYPE.GT_NORMAL ) {
                GoodsInfo info = UIFactory.Creator<GoodsInfo>("UI/GoodsPackage/", "GoodsInfoPage",
                                                                true, true, false);
                info.UpdatePage( data.goods.goods );
            }
            else {
                ItemInfoPage info = UIFactory.Creator<ItemInfoPage>("UI/", "ItemInfoPage",
                                                            true, true, false);
                info.transform.parent = this.gameObject.transform;
                info.transform.localPosition = new Vector3( 0, 0, -2 );
                info.SetGoods( data.goods.goods );
            }
        }

        /// <summary>
        /// Operation buttons sit directly under the row, so the parent's name gives the goodsList
        /// index, as in OnClick4Goods.
        /// </summary>
        private void OnOperate4Goods( GameObject go ) {
            int index = int.Parse( go.transform.parent.name );
            GoodsData4UI data = goodsList[index];

            if( "Strengthen" == go.name ) {
                strengthenPage.SetActive( true );
                // The strengthen panel receives the owner data so it knows whether the item is
                // worn. UpdateGoodListView later reopens it with fresh data if it still shows the
                // same goods.
                strengthen.UpdatePage( data.goods, data.equip, data.ownerGuid );
            }
            else if( "Disintegrate" == go.name ) {
                // Worn goods cannot be disintegrated. Tip text 11/44 is shown instead of the
                // panel.
                if( data.equip ) {
                    Game.GetInstance().ShowTips( StringUtil.GetInstance().GetString( 11, 44 ), null, 0, true, 0.8f );
                }
                else {
                    disintegratePage.SetActive( true );
                    disintegrate.InitExpertBoli();
					disintegrate.UpdatePage( data.goods );
                }
            }
            else if( "Combining" == go.name ) {
                // Checks run first, and IsAbleToCompose shows its own tip on failure. On the PT_RK
                // platform the compose is also reported to TDGAItem.OnUse with the debris count
                // consumed.
                if( IsAbleToCompose( data ) ) {
                    NetManager.getInstance().SendComposeGoodsMsg( data.goods.goods.dwIndex );

					if (PlatformType.PT_RK == Platform.GetInstance().pType) {
						DebrisData debrisData = Singleton<DebrisDataReader>.GetInstance().GetDebrisData( data.goods.goods.dwIndex );
						if( debrisData != null )
							TDGAItem.OnUse( data.goods.goods.strName, ( int )debrisData.count );
					}
                }
            }
            else if( "Use" == go.name ) {
                // listGoodsUse maps inclusive index ranges [dwMin, dwMax] to a UI. The first range
                // containing the item's index closes this page and opens that UI, setting
                // cRewardPagePre to 4 first when the target is GameRewardPage. Only when no range
                // matches is a use request sent for this goods guid.
                foreach( GoodsUse i in Singleton<DataReader>.GetInstance().listGoodsUse ) {
                    if( data.goods.goods.dwIndex >= i.dwMin && data.goods.goods.dwIndex <= i.dwMax ) {
                        DestroyPage();
                        if ( i.strUIId == "GameRewardPage" ) {
                            UIFactory.cRewardPagePre = 4;
                        }
                        UIFactory.Creator<RewardPage>( i.strPath, i.strUIId, true, true, false );
                        return;
                    }
                }
                NetManager.getInstance().SendUseGoodsMsg( data.goods.guid );

				if (PlatformType.PT_RK == Platform.GetInstance().pType)
					TDGAItem.OnUse( data.goods.goods.strName, 1 );
            }
        }

        /// <summary>
        /// Keeps at most one row marked. The previous row's Selected child is hidden before the
        /// clicked row's is shown and forced visible.
        /// </summary>
        private void ShowSelect( GameObject go ) {
            if( oldGo != null )
                oldGo.transform.Find("Selected").gameObject.SetActive( false );

            go.transform.Find("Selected").gameObject.SetActive( true );
            go.transform.Find("Selected").GetComponent<UITexture>().UpdateVisibility( true );
            oldGo = go;
        }

        // 设置T_0的显示
        private void SetT_0View() {
            T_0.transform.Find("ET_0").gameObject.SetActive( true );
            T_0.transform.Find("ET_1").gameObject.SetActive( true );

            UILabel label_0 = T_0.transform.Find("ET_0/Label").GetComponent<UILabel>();
            UILabel label_1 = T_0.transform.Find("ET_1/Label").GetComponent<UILabel>();
            UISprite bg_0 = T_0.transform.Find("ET_0/Background").GetComponent<UISprite>();
            UISprite bg_1 = T_0.transform.Find("ET_1/Background").GetComponent<UISprite>();

            label_0.text = StringUtil.GetInstance().GetString( 14, 309 );
            label_1.text = StringUtil.GetInstance().GetString( 14, 310 );

            if( BaseDef.FRAG_TYPE.FT_EQUIP == Ftype ) {
                label_0.color = Color.white;
                label_1.color = CloverUtils.Selected;

                bg_0.spriteName = "06";
                bg_0.type = UIBasicSprite.Type.Sliced;
                bg_0.MakePixelPerfect();
                bg_0.transform.localPosition = new Vector3( 0, 9.98f, 0 );

                bg_1.spriteName = "07";
                bg_1.type = UIBasicSprite.Type.Sliced;
                bg_1.MakePixelPerfect();
                bg_1.transform.localPosition = Vector3.zero;
            }
            else if( BaseDef.FRAG_TYPE.FT_TROOP == Ftype ) {
                label_0.color = CloverUtils.Selected;
                label_1.color = Color.white;

                bg_0.spriteName = "07";
                bg_0.type = UIBasicSprite.Type.Sliced;
                bg_0.MakePixelPerfect();
                bg_0.transform.localPosition = Vector3.zero;

                bg_1.spriteName = "06";
                bg_1.type = UIBasicSprite.Type.Sliced;
                bg_1.MakePixelPerfect();
                bg_1.transform.localPosition = new Vector3( 0, 9.98f, 0 );
            }
            else {
                label_0.color = Color.white;
                label_1.color = Color.white;

                bg_0.spriteName = "06";
                bg_0.type = UIBasicSprite.Type.Sliced;
                bg_0.MakePixelPerfect();
                bg_0.transform.localPosition = new Vector3( 0, 9.98f, 0 );

                bg_1.spriteName = "06";
                bg_1.type = UIBasicSprite.Type.Sliced;
                bg_1.MakePixelPerfect();
                bg_1.transform.localPosition = new Vector3( 0, 9.98f, 0 );
            }
        }

        /// <summary>
        /// Composing needs at least the debris count in stock. For example, 30 held against a count
        /// of 30 passes, but 29 shows tip 11/47. When the output is a troop, the player must also
        /// own fewer than 100 troops, or tip 11/71 is shown.
        /// </summary>
        private bool IsAbleToCompose( GoodsData4UI data ) {
            DebrisData debrisData = Singleton<DebrisDataReader>.GetInstance().GetDebrisData( data.goods.goods.dwIndex );
            Goods outputGoods = Singleton<GoodsReader>.GetInstance().FindGoods( debrisData.outputGoodsID );
            if( debrisData != null ) {
                if( data.goods.nNum >= debrisData.count ) {
                    if( outputGoods.bType == ( byte )BaseDef.GOODS_TYPE.GT_TROOP ) {
                        if( Game.GetInstance().mainShape.m_mapTroop.Count < 100 ) {
                            return true;
                        }
                        else {
                            Game.GetInstance().ShowTips( StringUtil.GetInstance().GetString( 11, 71 ), null, 0, true, 0.8f );
                            return false;
                        }
                    }

                    return true;
                }
            }

			Game.GetInstance().ShowTips( StringUtil.GetInstance().GetString( 11, 47 ), null, 0, true, 0.8f );
            return false;
        }

        /// <summary>
        /// Central rebuild, called by every tab change and refresh. It styles the category tabs,
        /// then the sub-tabs, filters goods into goodsList, sorts them, and fills the grid for the
        /// category.
        /// </summary>
        private void UpdateGoodsList( BaseDef.GOODS_TYPE goodsType, BaseDef.EQUIP_TYPE[] equipType,
                                    BaseDef.FRAG_TYPE fragType = BaseDef.FRAG_TYPE.FT_UNKNOWN ) {
            int i;
            for( i = 0; i < L.childCount; i++ ) {
                // The selected category tab gets sprite "02" and x 6.5 with the Selected colour.
                // Every other tab gets "01" at x -1.5 in white.
                if( L.GetChild(i).name == goodsType.ToString() ) {
                    L.GetChild(i).Find("Background").GetComponent<UISprite>().spriteName = "02";
                    L.GetChild(i).Find("Background").GetComponent<UISprite>().MakePixelPerfect();
                    Vector3 position = L.GetChild(i).transform.localPosition;
                    L.GetChild(i).transform.localPosition = new Vector3( 6.5f, position.y, position.z );
                    L.GetChild(i).Find("Label").GetComponent<UILabel>().color = CloverUtils.Selected;
                }
                else {
                    L.GetChild(i).Find("Background").GetComponent<UISprite>().spriteName = "01";
                    L.GetChild(i).Find("Background").GetComponent<UISprite>().MakePixelPerfect();
                    Vector3 position = L.GetChild(i).transform.localPosition;
                    L.GetChild(i).transform.localPosition = new Vector3( -1.5f, position.y, position.z );
                    L.GetChild(i).Find("Label").GetComponent<UILabel>().color = Color.white;
                }
            }

            // With a single sub-type, the matching child in both T and T_45 is drawn selected:
            // sprite "07", 184x73, y -127.7. Every other child is drawn unselected: "06", 187x62,
            // y -117.7. With several sub-types, all children take the unselected style.
            if( equipType.Length==1 ) {
                for( i = 0; i < T.transform.childCount; i++ ) {
                    UISprite bg_i = T.transform.GetChild(i).Find("Background").GetComponent<UISprite>();
                    if( T.transform.GetChild(i).name == equipType[0].ToString() ) {
                        bg_i.spriteName = "07";
                        bg_i.width = 184;
                        bg_i.height = 73;
                        Vector3 position = T.transform.GetChild(i).transform.localPosition;
                        T.transform.GetChild(i).transform.localPosition = new Vector3( position.x, -127.7f,position.z );
                        T.transform.GetChild(i).Find("Label").GetComponent<UILabel>().color = CloverUtils.Selected;
                    }
                    else {
                        bg_i.spriteName = "06";
                        bg_i.width = 187;
                        bg_i.height = 62;
                        Vector3 position = T.transform.GetChild(i).transform.localPosition;
                        T.transform.GetChild(i).transform.localPosition = new Vector3( position.x, -117.7f,position.z );
                        T.transform.GetChild(i).Find("Label").GetComponent<UILabel>().color = Color.white;
                    }
                }

                for( i = 0; i < T_45.transform.childCount; i++ ) {
                    UISprite bg_i = T_45.transform.GetChild(i).Find("Background").GetComponent<UISprite>();
                    if( T_45.transform.GetChild(i).name == equipType[0].ToString() ) {
                        bg_i.spriteName = "07";
                        bg_i.width = 184;
                        bg_i.height = 73;
                        Vector3 position = T_45.transform.GetChild(i).transform.localPosition;
                        T_45.transform.GetChild(i).transform.localPosition = new Vector3( position.x, -127.7f,position.z );
                        T_45.transform.GetChild(i).Find("Label").GetComponent<UILabel>().color = CloverUtils.Selected;
                    }
                    else {
                        bg_i.spriteName = "06";
                        bg_i.width = 187;
                        bg_i.height = 62;
                        Vector3 position = T_45.transform.GetChild(i).transform.localPosition;
                        T_45.transform.GetChild(i).transform.localPosition = new Vector3( position.x, -117.7f,position.z );
                        T_45.transform.GetChild(i).Find("Label").GetComponent<UILabel>().color = Color.white;
                    }
                }
            }
            else {
                for( i = 0; i < T.transform.childCount; i++ ) {
                    UISprite bg_i = T.transform.GetChild(i).Find("Background").GetComponent<UISprite>();
                    bg_i.spriteName = "06";
                    bg_i.width = 187;
                    bg_i.height = 62;
                    Vector3 position = T.transform.GetChild(i).transform.localPosition;
                    T.transform.GetChild(i).transform.localPosition = new Vector3( position.x, -117.7f,position.z );
                    T.transform.GetChild(i).Find("Label").GetComponent<UILabel>().color = Color.white;
                }

                for( i = 0; i < T_45.transform.childCount; i++ ) {
                    UISprite bg_i = T_45.transform.GetChild(i).Find("Background").GetComponent<UISprite>();
                    bg_i.spriteName = "06";
                    bg_i.width = 187;
                    bg_i.height = 62;
                    Vector3 position = T_45.transform.GetChild(i).transform.localPosition;
                    T_45.transform.GetChild(i).transform.localPosition = new Vector3( position.x, -117.7f,position.z );
                    T_45.transform.GetChild(i).Find("Label").GetComponent<UILabel>().color = Color.white;
                }
            }

            // Worn goods are added before package goods. A worn item is kept when its category
            // matches and its GAP_EQUIPTYPE value equals one of equipType's entries.
            goodsList.Clear();
            // 刷新装备可选择列表
            for( i = 0; i < troopGoodsList.Count; i++ ) {
                tagGoods goods = troopGoodsList[i].goods;
                if( ( byte )goodsType == goods.goods.bType ) {
                    bool find = false;
                    int type = ( int )goods.goods.GetAttrEx( BaseDef.GOODS_ADDON_PROPERTIES.GAP_EQUIPTYPE ).lValue1;
                    for( int j = 0; j < equipType.Length; j++ ) {
                        if( ( int )equipType[j] == type ) {
                            find = true;
                            break;
                        }
                    }
					if( find ) {
                        goodsList.Add( troopGoodsList[i] );
                    }
                }
            }
            // 刷新装备可选择列表
            foreach( tagGoods goods in Game.GetInstance().mainShape.m_mapPackage.Values ) {
                if( ( byte )goodsType == goods.goods.bType ) {
                    bool find = false;

                    // Fragments without debris data are skipped. FT_UNKNOWN keeps every remaining
                    // fragment, FT_TROOP keeps those whose output is a troop, and FT_EQUIP keeps
                    // those whose output is infantry, machinery, plane or tank. A fragment whose
                    // output goods cannot be found is dropped whenever a filter is set.
                    if( goodsType == BaseDef.GOODS_TYPE.GT_FRAGMENT ) {
                        DebrisData debrisData = Singleton<DebrisDataReader>.GetInstance().GetDebrisData( goods.goods.dwIndex );
                        if( debrisData == null )
                            continue;

                        if( fragType != BaseDef.FRAG_TYPE.FT_UNKNOWN ) {
                            Goods outputGoods = Singleton<GoodsReader>.GetInstance().FindGoods( debrisData.outputGoodsID );
                            if( outputGoods != null ) {
                                if( outputGoods.bType == ( byte )BaseDef.GOODS_TYPE.GT_TROOP
                                    && BaseDef.FRAG_TYPE.FT_TROOP == fragType )
                                    find = true;
                                if( ( outputGoods.bType == ( byte )BaseDef.GOODS_TYPE.GT_INFANTRY
                                      || outputGoods.bType == ( byte )BaseDef.GOODS_TYPE.GT_MACHINERY
                                      || outputGoods.bType == ( byte )BaseDef.GOODS_TYPE.GT_PLANE
                                      || outputGoods.bType == ( byte )BaseDef.GOODS_TYPE.GT_TANK )
                                    && BaseDef.FRAG_TYPE.FT_EQUIP == fragType )
                                    find = true;
                            }

                        }
                        else {
                            find = true;
                        }

                    }
                    else {
                        // Other package goods are matched on the equip-type attribute. For
                        // example, a helmet is listed under ET's three types or under a
                        // helmet-only array, but not under a weapon-only array.
                        int type = ( int )goods.goods.GetAttrEx( BaseDef.GOODS_ADDON_PROPERTIES.GAP_EQUIPTYPE ).lValue1;
                        for( int j = 0; j < equipType.Length; j++ ) {
                            if( ( int )equipType[j] == type ) {
                                find = true;
                                break;
                            }
                        }
                    }

                    if( find ) {
                        goodsList.Add( new GoodsData4UI( false, Guid.Empty, goods ) );
                    }
                }
            }

            // Equipment and treasure rows are sorted by CompareGoodsByQuality into grid. Fragments
            // are sorted by CompareDebris into grid5. Normal items go unsorted into grid6 in
            // dictionary enumeration order. Any other category refills no grid.
            if( goodsType == BaseDef.GOODS_TYPE.GT_INFANTRY ||
                goodsType == BaseDef.GOODS_TYPE.GT_MACHINERY ||
                goodsType == BaseDef.GOODS_TYPE.GT_TANK ||
                goodsType == BaseDef.GOODS_TYPE.GT_TEASURE ) {
                goodsList.Sort( CompareGoodsByQuality );
                UpdateItem();
            }
            else if( goodsType == BaseDef.GOODS_TYPE.GT_FRAGMENT ) {
                goodsList.Sort( CompareDebris );
                UpdateItem_5();
				// Hack解决碎片显示红点了，看了碎片但是没有合成
				int num = Singleton<GoodsReader>.GetInstance().HasComposeGoods();
				if( num > 0 ) {
					L.Find("GT_FRAGMENT/Notice").gameObject.SetActive( true );
					L.Find("GT_FRAGMENT/Notice/Number").GetComponent<UILabel>().text = num.ToString();
				} else {
					L.Find("GT_FRAGMENT/Notice").gameObject.SetActive( false );
				}
            }
            else if( goodsType == BaseDef.GOODS_TYPE.GT_NORMAL ) {
                UpdateItem_6();

            }
            if( isFreshList ) {
                // The scroll reset is called by name after 0.2 seconds, which gives the grid time
                // to lay out the new rows.
                Invoke( "ResetScroll", 0.2f );
            }
        }

        /// <summary>
        /// Snapshot of every troop's equipped goods, each tagged with its wearer's guid. Within
        /// this class it runs only from InitPage, so later list builds reuse this snapshot until it
        /// is called again.
        /// </summary>
        public void UpdateTroopGoodsList() {
            troopGoodsList.Clear();
            foreach( TroopSelf troop in Game.GetInstance().mainShape.m_mapTroop.Values ) {
                foreach( tagGoods goods in troop.m_mapEquipt.Values ) {
                    troopGoodsList.Add( new GoodsData4UI( true, troop.guid, goods ));
                }
            }
        }

        private void InitFightTroopList() {
            // Numbers the fighting troops 1, 2, 3 and so on in the order the filter returns them,
            // by writing commanderViewPos on the troop objects themselves.
            fightTroopList = Game.GetInstance().mainShape.GetFilterTroopList( BaseDef.TROOP_BASEFILTER.FILTER_FIGHT, BaseDef.TROOP_TYPE.TYPE_ALL, 0 );
            for( int i = 0,f=fightTroopList.Count; i < f; ++i ) {
                fightTroopList[i].commanderViewPos = i + 1;
            }
        }

        /// <summary>
        /// Returns the commanderViewPos of the fighting troop wearing the given goods, or 0 when
        /// none does. FillSingleItem uses the number as a sprite name.
        /// </summary>
        private int GetTagGoodsSpriteName( Guid goodsGuid ) {
            for( int i = 0,f=fightTroopList.Count; i < f; ++i ) {
                foreach( tagGoods goods in fightTroopList[i].m_mapEquipt.Values ) {
                    if( goods.guid == goodsGuid )
                        return fightTroopList[i].commanderViewPos;
                }
            }
            return 0;
        }

        /// <summary>
        /// Refresh after an operation on one item, keeping the scroll position. If the strengthen
        /// panel is open on that same goods, it is re-filled with the rebuilt row's data. The money
        /// update is then deferred through Update. Resetting the shared timer here also restarts a
        /// pending DelyUpdate countdown.
        /// </summary>
        public void UpdateGoodListView( Guid goodsGuid ) {
            isFreshList = false;

            UpdateGoodListView();

			for( int i = 0; i < goodsList.Count; ++i ) {
                if( goodsGuid == goodsList[i].goods.guid ) {
                    if( strengthenPage.activeSelf && strengthen.goodsGuid == goodsGuid ) {
                        strengthen.UpdatePage( goodsList[i].goods, goodsList[i].equip, goodsList[i].ownerGuid, true );
                    }
                    break;
                }
            }

            timer = 0;
			delyUpdateMoney = true;
		}

        /// <summary>
        /// Requests a list rebuild about 0.1 seconds later, through Update, instead of rebuilding
        /// immediately.
        /// </summary>
        public void DelyUpdate() {
            timer = 0;
            delyUpdate = true;
        }

        /// <summary>
        /// Repeats the last view from the stored state. A stored sub-type wins, otherwise the
        /// category's default array is used. Money is always refreshed, even when no branch
        /// matches.
        /// </summary>
        private void UpdateGoodListView() {
            isFreshList = false;

            BaseDef.EQUIP_TYPE[] c = new BaseDef.EQUIP_TYPE[]{ Ttype };
            if( Ttype != BaseDef.EQUIP_TYPE.ET_UNKNOWN ) {
                UpdateGoodsList( Ltype, c );
            }
			else if( Ltype == BaseDef.GOODS_TYPE.GT_INFANTRY || Ltype == BaseDef.GOODS_TYPE.GT_MACHINERY || Ltype == BaseDef.GOODS_TYPE.GT_TANK ) {
                UpdateGoodsList( Ltype, ET );
            }
            else if( Ltype == BaseDef.GOODS_TYPE.GT_TEASURE ) {
                UpdateGoodsList( Ltype, ET_45 );
            }
            else if( Ltype == BaseDef.GOODS_TYPE.GT_FRAGMENT || Ltype == BaseDef.GOODS_TYPE.GT_NORMAL ) {
                UpdateGoodsList( Ltype, ET_0, Ftype );
            }

            UpdateMoney();
        }

        private void FillSingleItem (GameObject line, GoodsData4UI data) {
            #region 装备修装及打勾
            // The Equip1 tag appears only on worn goods. Its Numb sprite, named after the wearer's
            // fight position, appears only while that troop is fighting.
            bool equip = data.equip;
            GameObject equipTag = line.transform.Find( "Equip1" ).gameObject;
            TroopSelf troop = Game.GetInstance().mainShape.GetTroop( data.ownerGuid );
            bool fight = false;
            if( troop != null ) {
                fight = troop.IsFight();
            }

            if( equip ) {
                equipTag.SetActive( true );
                if( fight ) {
                    equipTag.transform.Find("Numb").gameObject.SetActive( true );
                    equipTag.transform.Find("Numb").GetComponent<UISprite>().spriteName = ( GetTagGoodsSpriteName( data.goods.guid ) ).ToString();
                }
                else {
                    equipTag.transform.Find("Numb").gameObject.SetActive( false );
                }
            }
            else {
                equipTag.SetActive( false );
            }
            #endregion

            #region 添加物品图标，设置品质（底图）
            GameObject icon = line.transform.Find("Icon" ).gameObject;
            UIEventListener.Get( icon ).onClick = OnClick4Goods;

            UISprite iconBg = icon.transform.Find("Background").GetComponent<UISprite>();
            string iconName = data.goods.goods.strImage;
            iconBg.spriteName = iconName;

            // The quality value drives both the name colour and the stars. Stars G0 to G4 are
            // shown for indexes below the quality, so quality 3 shows G0 to G2, and any quality
            // above 5 shows all five.
            int type = ( int )data.goods.goods.GetAttrEx( BaseDef.GOODS_ADDON_PROPERTIES.GAP_QUALITY ).lValue1;

            // 设置物品名称
            line.transform.Find( "Name" ).GetComponent<UILabel>().text = Singleton<GoodsReader>.GetInstance().GetGoodsNameColor( type ) + data.goods.goods.strName;

            // 设置品质总星数
            // 先把等级显示全了，再隐藏多余的品质数
            Transform gradeTransform = line.transform.Find( "Grade" );
            for( int i = 0; i < 5; i++ ) {
                if( i < type ) {
                    gradeTransform.Find("G"+i).gameObject.SetActive( true );
                }
                else {
                    gradeTransform.Find("G"+i).gameObject.SetActive( false );
                }
            }

            // 设置强化等
            int level = ( int )data.goods.goods.GetAttrEx( BaseDef.GOODS_ADDON_PROPERTIES.GAP_LEVEL ).lValue1;
            // A strengthen level of 3 shows "+3". Level 0 clears the label, so reused rows do not
            // keep old text.
            if( level != 0 ) {
                line.transform.Find( "Level" ).GetComponent<UILabel>().text = "+" + level;
            }
            else {
                line.transform.Find( "Level" ).GetComponent<UILabel>().text = "";
            }

            // 设置物品属性，兵团属性用UI显示
            int num = 0;
            Transform attrTransform = line.transform.Find("Attri");
            foreach( KeyValuePair<uint, Goods.tagGoodsAttriTExtro> item in data.goods.goods.mapExtroAttr ) {
                if( IsNeedShowAttri( item ) ) {
                    string attriStr = Singleton<GoodsReader>.GetInstance().FindAttrExtro( item.Key );

                    float value = item.Value.lValue1 + level * item.Value.lValue2;
                    if( ( int )value != value ) {
                        attrTransform.Find("A" + num).GetComponent<UILabel>().text = attriStr + " [54ff00]+" + ( value * 100 ).ToString( "F1" ) + "%";
                    }
                    else {
                        attrTransform.Find("A" + num).GetComponent<UILabel>().text = attriStr + " [54ff00]+" + value;
                    }

                    num++;
                    // Filling stops once four labels are used.
                    if( num >= 4 ) {
                        Debug.LogError("说好的4个呢");
                        break;
                    }
                }
            }
            // Labels beyond the last attribute are cleared, so rows reused from a previous fill
            // show no stale values.
            for( ; num < 4; num++ ) {
                attrTransform.Find("A" + num).GetComponent<UILabel>().text = "";
            }
            #endregion

            #region 添加按钮事件
            // Both operation buttons are re-bound on every fill, since rows are reused across
            // categories and refreshes.
            GameObject strengthen = line.transform.Find("Strengthen").gameObject;
            UIEventListener.Get(strengthen).onClick = OnOperate4Goods;

            GameObject disintegrate = line.transform.Find("Disintegrate").gameObject;
            UIEventListener.Get(disintegrate).onClick = OnOperate4Goods;
            #endregion
        }

        /// <summary>
        /// Reuses existing rows by child index and instantiates ItemLine only for rows beyond
        /// those. Extra rows are hidden rather than destroyed, so a later, longer list can reuse
        /// them.
        /// </summary>
        private void UpdateItem() {
            grid.gameObject.SetActive( true );
            grid5.gameObject.SetActive( false );
            grid6.gameObject.SetActive( false );

            oldGo = null;
            // 新生成行
            int childCount = grid.transform.childCount;
            for( int i=0,f=goodsList.Count; i < f; ++i ) {
                
                GameObject line = null;
                if( i < childCount ) {
                    line = grid.transform.GetChild(i).gameObject;
                    line.SetActive( true );
                }
                else {
                    line = ResourcesManager.GetInstance().Load( "UI/GoodsPackage/ItemLine" ) as GameObject;
                    textManager.InitText( line );
                    line = NGUITools.AddChild( grid.transform.gameObject, line );
                }
                // The row name is its goodsList index, which OnClick4Goods, OnOperate4Goods and
                // ShowSelect depend on.
                line.name = i.ToString();
                UIEventListener.Get(line ).onClick = ShowSelect;

				GoodsData4UI data = goodsList[i];

                FillSingleItem( line, data );
            }
            // 隐藏其余行
            for( int i=goodsList.Count; i < childCount; ++i ) {
                grid.transform.GetChild(i).gameObject.SetActive( false );
            }
            // Tells NGUI's UIGrid to lay out its children again, so rows that were shown or hidden
            // are repositioned.
            grid.repositionNow = true;
        }

        /// <summary>
        /// Fragment rows show the output goods' image and a "held/needed" count such as "12/30".
        /// The combining effect is switched on only when enough pieces are held. Rows whose debris
        /// data is missing are activated but not refilled.
        /// </summary>
        private void UpdateItem_5() {
            grid.gameObject.SetActive( false );
            grid5.gameObject.SetActive( true );
            grid6.gameObject.SetActive( false );

            oldGo = null;
            // 新生成行

			int childCount = grid5.transform.childCount;
			for( int i = 0,f=goodsList.Count; i < f; ++i ) {
                GameObject line = null;
                if( i < childCount ) {
					line = grid5.transform.GetChild(i).gameObject;
                    line.SetActive( true );
                }
                else {
                    line = ResourcesManager.GetInstance().Load( "UI/GoodsPackage/ItemLine_5" ) as GameObject;
                    textManager.InitText( line );
					line = NGUITools.AddChild( grid5.transform.gameObject, line );
                }
                line.name = i.ToString();
                UIEventListener.Get(line ).onClick = ShowSelect;

                GoodsData4UI data = goodsList[i];
                DebrisData debrisData = Singleton<DebrisDataReader>.GetInstance().GetDebrisData( data.goods.goods.dwIndex );
                if( debrisData != null ) {
                    GameObject icon = line.transform.Find("Icon" ).gameObject;
                    UIEventListener.Get( icon ).onClick = OnClick4Goods;

                    UISprite iconBg = icon.transform.Find("Background").GetComponent<UISprite>();
                    string iconName = Singleton<GoodsReader>.GetInstance().FindGoods( debrisData.outputGoodsID ).strImage;
                    iconBg.spriteName = iconName;

					// The effect is switched off before the count check, so a reused row does not
					// keep the effect from an earlier fill.
					line.transform.Find("Combining/Effect/fx_Combining").gameObject.SetActive( false );

                    int type = ( int )data.goods.goods.GetAttrEx( BaseDef.GOODS_ADDON_PROPERTIES.GAP_QUALITY ).lValue1;

                    // 设置物品名称
                    line.transform.Find( "Name" ).GetComponent<UILabel>().text = Singleton<GoodsReader>.GetInstance().GetGoodsNameColor( type ) + data.goods.goods.strName;

                    line.transform.Find( "Count" ).GetComponent<UILabel>().text = data.goods.nNum.ToString() + "/" + debrisData.count;
                    line.transform.Find( "Desc" ).GetComponent<UILabel>().text = data.goods.goods.strDec;

                    if( data.goods.nNum >= debrisData.count ) {
						line.transform.Find("Combining/Effect/fx_Combining").gameObject.SetActive( true );
                    }
                    UIEventListener.Get(line.transform.Find("Combining").gameObject ).onClick = OnOperate4Goods;
                }
            }
            // 隐藏其余行
			for( int i = goodsList.Count; i < childCount; ++i ) {
				grid5.transform.GetChild(i).gameObject.SetActive( false );
            }
			grid5.repositionNow = true;

            // The fragment tab badge is hidden once HasGoodsSet reports no set for fragments.
            if( !Singleton<GoodsReader>.GetInstance().HasGoodsSet( BaseDef.GOODS_TYPE.GT_FRAGMENT )) {
                L.gameObject.transform.Find("GT_FRAGMENT/Notice").gameObject.SetActive( false );
            }

        }

        /// <summary>
        /// Normal item rows show the stack count and description. The Use button appears and is
        /// bound only when the item's GAP_SCRIPT_ID value is nonzero.
        /// </summary>
        private void UpdateItem_6() {
            grid.gameObject.SetActive( false );
            grid5.gameObject.SetActive( false );
            grid6.gameObject.SetActive( true );

            oldGo = null;
            // 新生成行
            int childCount = grid6.transform.childCount;
            for( int i = 0,f=goodsList.Count; i < f; ++i ) {
                GameObject line = null;
                if( i < childCount ) {
                    line = grid6.transform.GetChild(i).gameObject;
                    line.SetActive( true );
                }
                else {
                    line = ResourcesManager.GetInstance().Load( "UI/GoodsPackage/ItemLine_6" ) as GameObject;
                    textManager.InitText( line );
                    line = NGUITools.AddChild( grid6.transform.gameObject, line );
                }
                line.name = i.ToString();
                UIEventListener.Get(line ).onClick = ShowSelect;

                GoodsData4UI data = goodsList[i];
                GameObject icon = line.transform.Find("Icon" ).gameObject;
                UIEventListener.Get( icon ).onClick = OnClick4Goods;

                UISprite iconBg = icon.transform.Find("Background").GetComponent<UISprite>();
                string iconName = data.goods.goods.strImage;
                iconBg.spriteName = iconName;

                int type = ( int )data.goods.goods.GetAttrEx( BaseDef.GOODS_ADDON_PROPERTIES.GAP_QUALITY ).lValue1;
                // 设置物品名称
                line.transform.Find( "Name" ).GetComponent<UILabel>().text = Singleton<GoodsReader>.GetInstance().GetGoodsNameColor( type ) + data.goods.goods.strName;
                line.transform.Find( "Count" ).GetComponent<UILabel>().text = data.goods.nNum.ToString();
                line.transform.Find( "Desc" ).GetComponent<UILabel>().text = data.goods.goods.strDec;

                int useType = ( int )data.goods.goods.GetAttrEx( BaseDef.GOODS_ADDON_PROPERTIES.GAP_SCRIPT_ID ).lValue1;
                if( useType != 0 ) {
                    line.transform.Find("Use").gameObject.SetActive( true );
                    UIEventListener.Get(line.transform.Find("Use").gameObject ).onClick = OnOperate4Goods;
                }
                else {
                    line.transform.Find("Use").gameObject.SetActive( false );
                }
            }
            // 隐藏其余行
            for( int i = goodsList.Count; i < childCount; ++i ) {
                grid6.transform.GetChild(i).gameObject.SetActive( false );
            }
            grid6.repositionNow = true;
        }

        /// <summary>
        /// Negative means first comes earlier. Worn goods come before unworn goods. Among worn
        /// goods, those on fighting troops come first, then the lower commanderViewPos. Remaining
        /// ties go to higher quality, then higher level; for example, two unworn items of quality 4
        /// and 3 give 3 - 4 = -1, so the quality-4 item leads.
        /// </summary>
        private int CompareGoodsByQuality( GoodsData4UI first, GoodsData4UI second ) {
            int compareValue = 0;
            int equipInt1 = first.equip?1:0;
            int equipInt0 = second.equip?1:0;
            if( equipInt1 == 1 && equipInt0 == 1 ) {
                TroopSelf troop1 = Game.GetInstance().mainShape.GetTroop( first.ownerGuid );
                TroopSelf troop0 = Game.GetInstance().mainShape.GetTroop( second.ownerGuid );
                int fight1 = troop1.IsFight()? 1 :0 ;
                int fight0 = troop0.IsFight()? 1 :0 ;
                compareValue = fight0 - fight1;
                if( compareValue == 0 ) {
                    compareValue = troop1.commanderViewPos - troop0.commanderViewPos;
                }
            }
            else {
                compareValue = equipInt0 - equipInt1;
            }

            if( compareValue == 0 ) {
                compareValue = ( int )second.goods.goods.GetAttrEx( BaseDef.GOODS_ADDON_PROPERTIES.GAP_QUALITY ).lValue1 - ( int )first.goods.goods.GetAttrEx( BaseDef.GOODS_ADDON_PROPERTIES.GAP_QUALITY ).lValue1;
            }
            if( compareValue == 0 ) {
                compareValue = ( int )second.goods.goods.GetAttrEx( BaseDef.GOODS_ADDON_PROPERTIES.GAP_LEVEL ).lValue1 - ( int )first.goods.goods.GetAttrEx( BaseDef.GOODS_ADDON_PROPERTIES.GAP_LEVEL ).lValue1;
            }
            return compareValue;
        }

        /// <summary>
        /// Items without debris data sort first. Composable fragments come before non-composable
        /// ones: for example, 30/30 against 10/20 gives -1, so the full one leads. Within a group,
        /// higher output quality comes first, then the higher fragment level.
        /// </summary>
        private int CompareDebris( GoodsData4UI first, GoodsData4UI second ) {
            int compareValue = 0;
            DebrisData debrisData1 = Singleton<DebrisDataReader>.GetInstance().GetDebrisData( first.goods.goods.dwIndex );
            DebrisData debrisData0 = Singleton<DebrisDataReader>.GetInstance().GetDebrisData( second.goods.goods.dwIndex );
            if( debrisData1 == null ) {
                compareValue = -1;
            }
            else if( debrisData0 == null ) {
                compareValue = 1;
            }
            else {
                Goods outputGoods1 = Singleton<GoodsReader>.GetInstance().FindGoods( debrisData1.outputGoodsID );
                Goods outputGoods0 = Singleton<GoodsReader>.GetInstance().FindGoods( debrisData0.outputGoodsID );

                if( first.goods.nNum >= debrisData1.count && second.goods.nNum >= debrisData0.count ) {
                    compareValue = ( int )outputGoods0.GetAttrEx( BaseDef.GOODS_ADDON_PROPERTIES.GAP_QUALITY ).lValue1 -
                                   ( int )outputGoods1.GetAttrEx( BaseDef.GOODS_ADDON_PROPERTIES.GAP_QUALITY ).lValue1;
                }
                else if( first.goods.nNum >= debrisData1.count ) {
                    compareValue = -1;
                }
                else if( second.goods.nNum >= debrisData0.count ) {
                    compareValue = 1;
                }
                else {
                    compareValue = ( int )outputGoods0.GetAttrEx( BaseDef.GOODS_ADDON_PROPERTIES.GAP_QUALITY ).lValue1 -
                                   ( int )outputGoods1.GetAttrEx( BaseDef.GOODS_ADDON_PROPERTIES.GAP_QUALITY ).lValue1;
                }


                if( compareValue == 0 ) {
                  compareValue = ( int )second.goods.goods.GetAttrEx( BaseDef.GOODS_ADDON_PROPERTIES.GAP_LEVEL ).lValue1 - ( int )first.goods.goods.GetAttrEx( BaseDef.GOODS_ADDON_PROPERTIES.GAP_LEVEL ).lValue1;
                }
            }

            return compareValue;
        }

        /// <summary>
        /// Only attribute keys 7 to 22 and 31 to 34, both ranges inclusive, appear on item rows.
        /// </summary>
        private bool IsNeedShowAttri( KeyValuePair<uint, Goods.tagGoodsAttriTExtro> item ) {
            // 兵团属性不显示
            return ( ( item.Key >= 7 && item.Key <= 22 ) ||
                     ( item.Key >= 31 && item.Key <= 34 ) );
        }

        /// <summary>
        /// Flags that Update consumes to run deferred work. Both count against the single shared
        /// timer field.
        /// </summary>
        private bool delyUpdate;
        private bool delyUpdateMoney;
        private float timer;  // 由于可能强化请求或分解请求未接收到服务器反馈时，就打开了界面, 这样做是为了等待一会

        /// <summary>
        /// Runs every frame. Each pending flag adds deltaTime to the shared timer, so with both
        /// flags set the timer advances twice per frame. For example, at 0.02 seconds per frame it
        /// gains 0.04, and both tasks fire after about 0.12 seconds instead of 0.12 seconds each.
        /// </summary>
        private void Update() {
            if( delyUpdate ) {
                if( timer > delyTime ) {
                    delyUpdate = false;
                    UpdateGoodListView();
                }
                timer += Time.deltaTime;
            }
            if( delyUpdateMoney ) {
                if( timer > delyTime ) {
                    delyUpdateMoney = false;
                    UpdateMoney();
                }
                timer += Time.deltaTime;
            }
        }

		/// <summary>
		/// Opens the TroopGotShow page from TroopPackage and plays its effect for the given troop.
		/// </summary>
		public void ShowTroopGot( Troop tagTroop ) {
			troopGotShowPage = UIFactory.Creator<OprateSucessShowPage>( "UI/TroopPackage/",
				"TroopGotShow",
				true, true, false );
			troopGotShowPage.PlayEffect( tagTroop, true, false );
		}

        /// <summary>
        /// Invoked by name from UpdateGoodsList. It sets the scroll bar value to 0 and re-arms
        /// isFreshList, so that the next tab change scrolls back to the start as well.
        /// </summary>
        public void ResetScroll() {
            scroll.value = 0;
			isFreshList = true;
        }
    }
}
