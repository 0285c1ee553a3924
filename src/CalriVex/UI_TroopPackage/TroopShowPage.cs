/*
 * Shows one troop in detail: equipment slots, experience bar, XP skill, PJ skill rows, combination
 * bonuses and history text. It also has buttons that open sub-pages for equipping, PJ upgrade,
 * inheritance and disintegration. InitPage binds the fixed widgets, and CreateSubPage builds the
 * slot map and the four hidden sub-pages. UpdateView(TroopSelf) then redraws everything from the
 * given troop and stores it in currentTroop, which every button handler acts on. Left and Right
 * step through the fight line-up with wrap-around, and Back hides this page and re-shows each
 * return page that is assigned.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace CalriVex {
	public class TroopShowPage : UIPage {
		public Transform troopUI;
		
		/// <summary>
		/// Maps each equipment slot type to its slot widget. The keys come from the names of the
		/// Equip children in CreateSubPage, and the map stays empty until that method runs.
		/// </summary>
		public Dictionary<BaseDef.EQUIP_TYPE, GameObject> equipDic = new Dictionary<BaseDef.EQUIP_TYPE, GameObject>();
		/// <summary>
		/// Best equipment for the current troop's type, keyed by slot type cast to float.
		/// UpdateDicBestEquip refills it on every UpdateView, and QuickEquip reads it.
		/// </summary>
		public Dictionary<float, tagGoods> dicBestEquip = null;
		public UILabel desc;
		public UISlider expSlider;
		public UILabel exp;
		
		public GameObject xpSkill;
		public List<GameObject> skillList = new List<GameObject>();
		
		public GameObject comb;
		
		public UILabel detailInfo;
		
		public GameObject troopPackage;
		public GameObject hirepage;
		public GameObject hire3DPage;
		public GameObject gameAtlasPage;
		public GameObject ltActPage;
		public GameObject rewardPage;
		private GameObject troopHistory;

        public GoodsSelectPage goodsPage;
		public PJUpPage pjPage;
		public TroopInheritPage inheritPage;
		public TroopDisintegratePage deisintegratePage;
		
		public TroopSelf currentTroop;
		
		/// <summary>
		/// The troops in the fight line-up and the current troop's position among them. Left and
		/// Right step cIndex through this list.
		/// </summary>
		List<TroopSelf> fightTpList = new List<TroopSelf>();
		int cIndex;
		
		private UnityEngine.GameObject arrow;
        /// <summary>
        /// Five animation objects, fx001 to fx005, filled in InitPage. PlayEffect indexes them by
        /// equipment type minus one.
        /// </summary>
        public GameObject[] fx = new GameObject[5];

        private GameObject quickEp;

        private GameObject effect;

		public override void InitPage ()
		{
			data.InitDM(gameObject);
			
			data.GetUIElem<UITexture>("Texture").MakeFullScreenPixel(1280);
			troopUI = data.GetUIObject("TroopIcon").transform;
            quickEp = data.GetUIObject("QuickEquip");

			desc = data.GetUIElem<UILabel>("Desc");
			expSlider = data.GetUIElem<UISlider>("ExpSlider");
			exp = data.GetUIElem<UILabel>("Exp");
			
			xpSkill = data.GetUIObject("XpSkill");
			troopHistory = data.GetUIObject("TroopHistory"); 
			// One skill row is collected per child of SKillList. The children must be named S0, S1
			// and so on, because Find looks them up by that name. UpdateView writes PJ skills into
			// these rows by index.
			Transform SKillList = data.GetUIObject("SKillList").transform;
			for(int i=0;i<SKillList.childCount;i++)
			{
				skillList.Add(SKillList.Find("S"+i).gameObject);
			}
			
			comb = data.GetUIObject("Comb");
			
			detailInfo = data.GetUIElem<UILabel>("DetailInfo");
            arrow = data.GetUIObject("Arrow");
			
			UIEventListener.Get(data.GetUIObject("Back")).onClick = OnClick;
			UIEventListener.Get(quickEp).onClick = OnClick;
			UIEventListener.Get(data.GetUIObject("QuickDisboard")).onClick = OnClick;
			UIEventListener.Get(data.GetUIObject("Right")).onClick = OnClick;
			UIEventListener.Get(data.GetUIObject("Left")).onClick = OnClick;
			UIEventListener.Get(data.GetUIObject("GetEquip")).onClick = OnClick;
			UIEventListener.Get(data.GetUIObject("ViewDetail")).onClick = OnClick;
			UIEventListener.Get(data.GetUIObject("Close")).onClick = OnClick;

            // i runs from 1 to 5 to build the names fx001 to fx005, and each object is stored at
            // index i-1.
            for (int i = 1; i <= 5; i++)
            {
			    fx[i-1] = data.GetUIObject("fx00" + i.ToString());
            }

			// The amount held for resource id 50000 is formatted into the Money label. UpdateView
			// repeats this so the number is refreshed on every redraw.
			uint lMoney = Game.GetInstance().mainShape.FindGoodsINResPkg(50000);
			data.GetUIObject("Money").transform.Find("Number").GetComponent<UILabel>().text = CloverUtils.FormatShow(lMoney);

            effect = data.GetUIObject("effect_hengguang");

		}
		
		protected override void UpdateView4Dely ()
		{
			UpdateView();
		}

        private void UpdateEffect(Troop troop)
        {
            if (effect && troop != null)
            {
                // The effect is shown only when the troop's XD exceeds 5, so 6 shows it and 5
                // hides it. Nothing changes when the effect object or the troop is missing.
                effect.SetActive(troop.tagTPty.XD > 5);
            }
        }

		/// <summary>
		/// Must run once after InitPage and before UpdateView or any slot click, because it is the
		/// only place that fills equipDic and creates the four sub-pages. Each Equip child's name
		/// must parse as an EQUIP_TYPE member, or Enum.Parse throws. A second call would throw on
		/// the duplicate keys.
		/// </summary>
		public void CreateSubPage()
		{
			Transform equip = data.GetUIObject("Equip").transform;
			
			for(int i=0;i<equip.childCount;i++)
			{
				equipDic.Add( (BaseDef.EQUIP_TYPE)Enum.Parse(typeof(BaseDef.EQUIP_TYPE), equip.GetChild(i).name), equip.GetChild(i).gameObject);
				UIEventListener.Get(equip.GetChild(i).gameObject).onClick = OnClick4Equip;
			}
			
			UIEventListener.Get(data.GetUIObject("PJUp")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Inherit")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Disintegrate")).onClick = OnClick;

			goodsPage = UIFactory.Creator<GoodsSelectPage>("UI/TroopPackage/","GoodsSelectPage", true, true, false);
			// Each sub-page is placed at z -2 and stays hidden until its button opens it.
			goodsPage.transform.localPosition = new Vector3(0.0f, 0.0f, -2);
			goodsPage.gameObject.SetActive(false);

			pjPage = UIFactory.Creator<PJUpPage>("UI/TroopPackage/","PJUpPage", true, true, false);
			pjPage.transform.localPosition = new Vector3(0.0f, 0.0f, -2);
			pjPage.gameObject.SetActive(false);
			
			inheritPage = UIFactory.Creator<TroopInheritPage>("UI/TroopPackage/","TroopInheritPage", true, true, false);
			inheritPage.transform.localPosition = new Vector3(0.0f, 0.0f, -2);
			inheritPage.gameObject.SetActive(false);
			
			deisintegratePage = UIFactory.Creator<TroopDisintegratePage>("UI/TroopPackage/","TroopDisintegratePage", true, true, false);
			deisintegratePage.transform.localPosition = new Vector3(0.0f, 0.0f, -2);
			deisintegratePage.gameObject.SetActive(false);
		}
		
		public void UpdateDicBestEquip()
		{
			dicBestEquip = Game.GetInstance().mainShape.GetTagTroopTypeDicBeq((BaseDef.TROOP_TYPE)currentTroop.tagTPty.wType);
		}
		
		public void HideButton()
		{
			data.GetUIObject("PJUp").SetActive(false);
			data.GetUIObject("Inherit").SetActive(false);
			data.GetUIObject("Disintegrate").SetActive(false);
			data.GetUIObject("Fight").SetActive(false);
			data.GetUIObject("Equip").SetActive(false);
			data.GetUIObject("QuickDisboard").SetActive(false);
			data.GetUIObject("GetEquip").SetActive(false);
			
			quickEp.SetActive(false);
		}

		public override void DestroyPage ()
		{
			// Each sub-page that still exists is destroyed through its own DestroyPage before this
			// page's GameObject is destroyed.
			if(deisintegratePage)
			{
				deisintegratePage.DestroyPage();
			}

            if(inheritPage)
			{
				inheritPage.DestroyPage();
			}
			
			if(pjPage)
			{
				pjPage.DestroyPage();
			}

			if(goodsPage)
			{
				goodsPage.DestroyPage();
			}

			Destroy(gameObject);
		}

		/// <summary>
		/// Refreshes the money label every time, but redraws the troop only once one has been
		/// shown.
		/// </summary>
		void UpdateView()
		{
            uint lMoney = Game.GetInstance().mainShape.FindGoodsINResPkg(50000);
			data.GetUIObject("Money").transform.Find("Number").GetComponent<UILabel>().text = CloverUtils.FormatShow(lMoney);

			if(currentTroop != null)
			{
				UpdateView(currentTroop);
			}
		}
		
		public void RefreshTroop(TroopSelf troop)
		{
			// Compares by reference, so only an update for the exact object on display triggers a
			// redraw.
			if(troop == currentTroop)
			{
				UpdateView(troop);
			}
		}
		
		/// <summary>
		/// Reloads the fight line-up and looks for the current troop in it. The arrow is shown only
		/// if the troop is found; if it is not found, cIndex keeps its old value.
		/// </summary>
		void SetOnFightList()
		{
			fightTpList.Clear();
            fightTpList = Game.GetInstance().mainShape.GetFilterTroopList(BaseDef.TROOP_BASEFILTER.FILTER_FIGHT, BaseDef.TROOP_TYPE.TYPE_ALL, 0);
            bool basb = false;
			for(int i=0,count=fightTpList.Count;i<count;i++)
			{
				if(fightTpList[i].guid == currentTroop.guid)
				{
					cIndex = i;
                    basb = true;
					break;
				}
			}
            arrow.SetActive(basb);
		}
		
		public void UpdateView(TroopSelf troop)
		{
            // UpdateEffect uses the passed troop before it becomes currentTroop.
            // UpdateDicBestEquip and SetOnFightList both read currentTroop, so the assignment must
            // come before those calls.
            UpdateEffect(troop);
			currentTroop = troop;
            UpdateDicBestEquip();
			SetOnFightList();
			CloverUtils.FillTroopUIData(troopUI, troop);
			CloverUtils.UpdateTroopAttrColor(troopUI, troop.m_mapEquipt);

            bool canQuickEquip;
			// Every slot is reset first: its icon and quality effect are hidden, and its Active
			// marker is set from CanMount. The loop over equipped goods below then overrides
			// Active for filled slots with HasBetterEquip. Active therefore ends up marking an
			// empty slot that can take an item or a filled slot with a better item, which is what
			// QuickEquip acts on.
			foreach(KeyValuePair<BaseDef.EQUIP_TYPE, GameObject> kvp in equipDic)
			{
				kvp.Value.transform.Find("Icon").gameObject.SetActive(false);

                canQuickEquip = Singleton< TroopDataReader >.GetInstance().CanMount( currentTroop, kvp.Key );
                kvp.Value.transform.Find("Active").gameObject.SetActive(canQuickEquip);

				// Effect children are named fx plus 200 plus the slot value, so slot value 3 gives
				// fx203.
				data.GetUIObject("fx2").transform.Find("fx" + (200 + (int)kvp.Key)).gameObject.SetActive(false);
			}
			
			foreach(KeyValuePair<Guid, tagGoods> kvp in troop.m_mapEquipt)
			{
				Goods goods = kvp.Value.goods;
                int nQuality = (int)goods.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_QUALITY).lValue1;
                int nEquipType = (int)goods.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_EQUIPTYPE).lValue1;
                BaseDef.EQUIP_TYPE eType = (BaseDef.EQUIP_TYPE)nEquipType;

				bool canReplace = Game.GetInstance().mainShape.HasBetterEquip(goods);
				// The slot is found by the equipment type stored on the goods, so that type must
				// be a key in equipDic.
				equipDic[eType].transform.Find("Active").gameObject.SetActive(canReplace);
				
				equipDic[eType].transform.Find("Icon").GetComponent<UISprite>().spriteName = goods.strImage;
				equipDic[eType].transform.Find("Icon").gameObject.SetActive(true);
				
				int nLvl = (int)goods.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_LEVEL).lValue1;
				// A level of 0 clears the label; any other level shows as a plus sign and the
				// number, so 5 gives +5.
				if(nLvl != 0)
				{
					equipDic[eType].transform.Find("Icon/Label").GetComponent<UILabel>().text = "+" + nLvl;
				}
				else
				{
					equipDic[eType].transform.Find("Icon/Label").GetComponent<UILabel>().text = "";
				}

				// Quality 4 and above lights the slot effect, which is the same threshold
				// PlayZiZhuangEffect uses.
				if(nQuality > 3)
				{
					data.GetUIObject("fx2").transform.Find("fx" + (200 + (int)eType)).gameObject.SetActive(true);
				}
			}
			
			// The troop's strDesc is parsed as a number and used as the key into string table 13.
			// UInt32.Parse throws on text that is not a non-negative integer, which ends the
			// redraw at this point.
			uint difficulty = UInt32.Parse(troop.armyData.strDesc);
			
			desc.text = StringUtil.GetInstance().GetString(13, difficulty);
			
			// When dwUpExp is 0, the bar is drawn full with a fixed string and no division takes
			// place. Otherwise, 50 of 200 gives a value of 0.25 and the text 50/200.
			if(troop.tagTPty.dwUpExp == 0)
			{
				expSlider.value = 1;
				exp.text = StringUtil.GetInstance().GetString(14, 99);
			}
			else
			{
				expSlider.value = troop.tagTPty.dwExp / (float)troop.tagTPty.dwUpExp;
				exp.text = troop.tagTPty.dwExp + "/" + troop.tagTPty.dwUpExp;
			}
			
			SkillData skill = SkillReader.GetInstance().GetSkillData( troop.armyData.nXpSkillID );
			xpSkill.GetComponent<UISprite>().spriteName = skill.icon;
			xpSkill.transform.Find("XpSkillDesc").GetComponent<UILabel>().text = skill.desc;
			xpSkill.transform.Find("XpSkillName").GetComponent<UILabel>().text = skill.name;
			
			List<int> localPJSkillList =  Singleton< TroopDataReader >.GetInstance().GetMaxPJSkillList(troop.tagTPty.wArmyID);
			// A null list logs an error and returns early. Comb info, the PJUp marker, the Fight
			// button and detailInfo then keep their previous state.
			if (null == localPJSkillList) {

				Debug.LogError("GRD策划,说好的个位为5的兵种ID呢 (base: " + troop.tagTPty.wArmyID + ")" );
				return;
			}

			// Rows are filled by index, so skillList needs at least as many rows as this list has
			// entries. A skill missing from SkillReader leaves its row unchanged.
			for(int i=0;i<localPJSkillList.Count;i++)
			{
				SkillData pj = SkillReader.GetInstance().GetSkillData( localPJSkillList[i] );
				if(pj == null)
				{
					Debug.LogError("没有找到被动技能:"+localPJSkillList[i]);
					continue;
				}
				
				UILabel skillLabel = skillList[i].GetComponent<UILabel>();
				UILabel dLabel = skillList[i].transform.Find("D").GetComponent<UILabel>();
				UILabel pjLabel = skillList[i].transform.Find("PJLabel").GetComponent<UILabel>();
				
				// Row captions come from string table 14 at 210 plus the row index, so row 2 reads
				// entry 212.
				pjLabel.text = StringUtil.GetInstance().GetString(14, (uint)(210+i));
				
				// Rows whose index is below the count of armyData.listSkill get the bright colors.
				// The remaining rows are grayed, with a red PJ caption.
				if(troop.armyData.listSkill.Count > i)
				{
					skillLabel.color = CloverUtils.TuHuangSe;
					dLabel.color = Color.yellow;
					pjLabel.color = Color.green;
				}
				else
				{
					skillLabel.color = Color.gray;
					dLabel.color = Color.grey;
					pjLabel.color = Color.red;
				}
				
				skillLabel.text = pj.name;
				dLabel.text = pj.desc;
			}
			
			// Combination rows can turn green only when the troop is in the fight line-up or is a
			// partner.
			UpdateCombInfo(troop.IsFight() || troop.bPartner);
			
			if(Singleton< TroopDataReader >.GetInstance().CanUpgrade( currentTroop ))
			{
				data.GetUIObject("PJUp").transform.Find("Active").gameObject.SetActive(true);
			}
			else
			{
				data.GetUIObject("PJUp").transform.Find("Active").gameObject.SetActive(false);
			}
			
			// A fighting troop shows the Fight button with one caption. An idle troop shows it
			// with the other caption only when HasTroopCanOn is true, and hides it otherwise.
			if(currentTroop.IsFight())
			{
				data.GetUIObject("Fight").gameObject.SetActive(true);
				data.GetUIObject("Fight").transform.Find("Label").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, 207);
				UIEventListener.Get(data.GetUIObject("Fight")).onClick = OnClick;
			}
			else
			{
				if(!Game.GetInstance().mainShape.HasTroopCanOn())
				{
					data.GetUIObject("Fight").gameObject.SetActive(false);
				}
				else
				{
					data.GetUIObject("Fight").gameObject.SetActive(true);
					data.GetUIObject("Fight").transform.Find("Label").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, 208);
					UIEventListener.Get(data.GetUIObject("Fight")).onClick = OnClick;
				}
			}

            detailInfo.text = troop.armyData.strDetail;
		}
		
		void UpdateCombInfo( bool partner )
		{
			// All rows are hidden first. Rows beyond this troop's group count therefore stay
			// hidden, and so do all rows when there is no combination data.
			for(int i=0;i<comb.transform.childCount;i++)
			{
				comb.transform.GetChild(i).gameObject.SetActive(false);
			}
			
            // The other members of each group are checked against the partner list with the
            // current troop removed; only the first match is removed.
            List<TroopSelf> troopLst = Game.GetInstance().mainShape.GetFilterTroopList(BaseDef.TROOP_BASEFILTER.FILTER_PARTNER, BaseDef.TROOP_TYPE.TYPE_ALL, 0);
			//1.筛选出除去当前部队外的伙伴部队
			for(int i=0; i < troopLst.Count; i++)
			{
				if(troopLst[i].guid == currentTroop.guid)
				{
					troopLst.RemoveAt(i);
					break;
				}
			}
			
			ushort combCount = 0;
            TroopCombData combData = Singleton<TroopDataReader>.GetInstance().GetTroopCombData(currentTroop.armyData.cCombType);
            if (combData == null)
                return;
            // Each group i writes its effect skill's name and description into row Ci. With
            // partner set, the row is green only if every type in listOther is found among the
            // other partners, and one missing type turns it gray. Without partner, every row is
            // gray.
            for (int i = 0; i < combData.listCombGroup.Count; ++i)
            {
                SkillData skillData = SkillReader.GetInstance().GetSkillData(combData.listCombGroup[i].dwEffectID);
                comb.transform.Find("C" + i).GetComponent<UILabel>().text = skillData.name + ": " + skillData.desc;
                comb.transform.Find("C" + i).gameObject.SetActive(true);
                ++combCount;
                if (partner)
                {
                    bool active = true;
                    for (int j = 0; j < combData.listCombGroup[i].listOther.Count; ++j)
                    {
                        if (!HaveTroopBaseCombType(combData.listCombGroup[i].listOther[j], troopLst))
                        {
                            active = false;
                            comb.transform.Find("C" + i).GetComponent<UILabel>().color = Color.gray;
                            break;
                        }
                    }
                    if (active)
                    {
                        comb.transform.Find("C" + i).GetComponent<UILabel>().color = Color.green;
                    }
                }
                else
                {
                    comb.transform.Find("C" + i).GetComponent<UILabel>().color = Color.gray;
                }

            }
		}

        /// <summary>
        /// Returns true at the first troop whose armyData.cCombType equals cType, and false for an
        /// empty list.
        /// </summary>
        bool HaveTroopBaseCombType(byte cType, List<TroopSelf> listTroop)
        {
            for (int i = 0; i < listTroop.Count; ++i)
            {
                if (listTroop[i].armyData.cCombType == cType)
                {
                    return true;
                }
            }

            return false;
        }
		
		void UpdateTroopHistory(uint troopID)
		{
			// The last digit is dropped to get a base id, so 1234 becomes 1230. The description is
			// read from string table 43 at base times 1000 (1230000), and the parameter text is
			// read at the base itself.
			troopID = (troopID / 10) * 10;
			string desc = StringUtil.GetInstance().GetString(43,troopID * 1000);
			string h = StringUtil.GetInstance().GetString(43,troopID);
			// The panel is shown only when neither lookup returns an empty string. Any exception
			// while filling the widgets also hides it.
			if(desc == "" || h == "")
			{
				troopHistory.SetActive(false);
			}
            else
			{
			    try
			    {
			    	troopHistory.transform.Find("HistoryText").GetComponent<UILabel>().text = desc;
                	UILabel l = troopHistory.transform.Find("ScrollView/Grid/Parameter").GetComponent<UILabel>();
                	l.text = h;
                	l.autoResizeBoxCollider = true;
                	l.ResizeCollider();
                	// After the label's collider is resized, the scroll view is reset and the grid
                	// is flagged to reposition for the new text.
                	l.transform.parent.parent.GetComponent<UIScrollView>().ResetPosition();
                	l.transform.parent.GetComponent<UIGrid>().repositionNow = true;

                	troopHistory.SetActive(true);
            	}
            	catch(Exception e)
            	{
            		troopHistory.SetActive(false);
            	}
			}
		}
        
        void OnClick4Equip(GameObject go)
        {
            // The clicked slot's name is parsed back into its EQUIP_TYPE, and the goods picker
            // opens for that slot and troop. This page is stored in the picker as troopShow.
            BaseDef.EQUIP_TYPE eType = (BaseDef.EQUIP_TYPE)Enum.Parse(typeof(BaseDef.EQUIP_TYPE), go.name);
            goodsPage.gameObject.SetActive(true);
            goodsPage.UpdateView(currentTroop, eType);
            goodsPage.troopShow = this;
        }

        void OnClick(GameObject go)
        {
            if ("PJUp" == go.name)
            {
                // At PJ 7 or above, a tip is shown and the PJ page does not open. Otherwise the
                // page is filled from the current troop and a PJ-up query is sent.
                if (currentTroop.armyData.PJ >= 7)
                {
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 69));
                    return;
                }

                pjPage.gameObject.SetActive(true);
                pjPage.troopShowPage = gameObject;
                pjPage.UpdateLeftPage(currentTroop);
                NetManager.getInstance().QuestTroopPJUp(currentTroop.guid);
            }
            else if ("Inherit" == go.name)
            {
                inheritPage.gameObject.SetActive(true);
                inheritPage.troopShowPage = this;
                inheritPage.UpdateRightTroop(currentTroop);
            }
            else if ("Disintegrate" == go.name)
            {           
               // Partners cannot be disintegrated and get a tip instead. For any other troop, the
               // page is opened, reset, filled with this troop, and a decompose query is sent with
               // argument 1.
               if(currentTroop.bPartner)
               {
               		Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 1101));
               }
               else
               {
                    deisintegratePage.gameObject.SetActive(true);
                    deisintegratePage.troopShowPage = this;
                    deisintegratePage.InitExpertDecom();
                    deisintegratePage.UpdateTroopInfo(currentTroop);
                    NetManager.getInstance().QuestTroopDecompose(currentTroop.guid, 1);
               }
            }
            else if ("Fight" == go.name)
            {
                // Partners are refused with a tip. A fighting troop is taken off with an empty
                // guid, false and its own guid, while an idle one is put on only when
                // HasTroopCanOn allows it. This branch redraws nothing itself.
                if (currentTroop.bPartner)
                {
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 1100));
                    return;
                }

                if(currentTroop.IsFight())
                {
                    NetManager.getInstance().SendTroopFightMsg(System.Guid.Empty, false, currentTroop.guid);
                    Debug.Log(currentTroop.guid + " 下阵");
                }
                else if(Game.GetInstance().mainShape.HasTroopCanOn())
                {
                    NetManager.getInstance().SendTroopFightMsg(currentTroop.guid, true);
                    return;
                }
            }
            else if ("Back" == go.name)
            {
                // Back hides every slot animation and this page, then re-shows each return page
                // that is set. For troopPackage, the goods picker is also hidden and the package's
                // list is refreshed.
                for (int i = 0; i < fx.Length; ++i)
                {
                    fx[i].SetActive(false);
                }

                gameObject.SetActive(false);
                if(troopPackage != null)
                {
                    goodsPage.gameObject.SetActive(false);
                    troopPackage.SetActive(true);
                    troopPackage.GetComponent<TroopPackagePage>().UpdateTroopList();
                }
                if(hirepage != null)
                {
                    hirepage.SetActive(true);
                }

                if (hire3DPage)
                {
                    hire3DPage.SetActive(true);
                }

                if(gameAtlasPage != null)
                {
                    gameAtlasPage.SetActive(true);
                }
                if(null != ltActPage)
                {
                    ltActPage.SetActive(true);
                }
                if(null != rewardPage)
                {
                    rewardPage.SetActive(true);
                }
            }
            else if ("QuickEquip" == go.name)
            {
                // Sends a mount message for each slot marked Active, using that slot's best item
                // from dicBestEquip, and skips null entries. Every marked slot needs a key in
                // dicBestEquip, because the indexer throws on a missing key.
                foreach(KeyValuePair<BaseDef.EQUIP_TYPE, GameObject> kvp in equipDic)
                {
                    if(kvp.Value.transform.Find("Active").gameObject.activeSelf)
                    {
                        tagGoods Bequip = dicBestEquip[(float)kvp.Key];
                        if(Bequip != null)
                        {
                            NetManager.getInstance().SendTroopMountMsg(currentTroop.guid, Bequip.guid, true);
                        }
                    }
                }
            }
            else if ("QuickDisboard" == go.name)
            {              
                // Sends an unmount message for each equipped item, keyed by its guid; the local
                // map is not changed here.
                foreach(KeyValuePair<Guid, tagGoods> kvp in currentTroop.m_mapEquipt)
                {
                    NetManager.getInstance().SendTroopMountMsg(currentTroop.guid, kvp.Key, false);
                }
            }
            else if ("Left" == go.name)
            {
                // Left and Right wrap around the fight list before redrawing. With 3 troops, Left
                // from index 0 goes to 2, and Right from 2 goes to 0.
                cIndex--;
                if(cIndex < 0)
                    cIndex = fightTpList.Count - 1;
                
                UpdateView(fightTpList[cIndex]);
            }
            else if ("Right" == go.name)
            {
                cIndex++;
                if(cIndex >= fightTpList.Count)
                    cIndex = 0;
                
                UpdateView(fightTpList[cIndex]);
            }
            else if ("GetEquip" == go.name)
			{
                // Creates the atlas page, records this page as its parent, and hides this page
                // before filling the equipment list.
                GameAtlasPage page = UIFactory.Creator<GameAtlasPage>("UI","GameAtlasPage", true, true, false);
				page.parent = gameObject;
                gameObject.SetActive(false);
				page.SetEquipList();
			}
			else if ("ViewDetail" == go.name)
			{
                UpdateTroopHistory(currentTroop.armyData.wArmyID);
			}
            else if ("Close" == go.name)
            {
                troopHistory.SetActive(false);
            }
        }

        void Update()
        {
            base.Update();
        }

        /// <summary>
        /// Shows or hides slot effect fx(200 + equip type) for the goods with this guid. Items
        /// below quality 4 are always hidden, and an unknown guid does nothing.
        /// </summary>
        public void PlayZiZhuangEffect(Guid guid, bool isShow)
        {
            tagGoods goods = Game.GetInstance().mainShape.FindGoods(guid);
            if (goods == null)
            {
                return;
            }
            int nQuality = (int)goods.goods.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_QUALITY).lValue1;
            int nEquipType = (int)goods.goods.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_EQUIPTYPE).lValue1;

            if (nQuality < 4)
            {
                isShow = false;
            }

            data.GetUIObject("fx2").transform.Find("fx" + (200 + nEquipType)).gameObject.SetActive(isShow);
        }

        public void PlayEffect(BaseDef.EQUIP_TYPE type)
        {
            // Equipment type values map to fx indices by subtracting one, so only types 1 to 5
            // have an animation. The sprite animation is reset so it plays again.
            int idx = (int)type - 1;
            fx[idx].SetActive(true);
            fx[idx].GetComponent<UISpriteAnimation>().Reset();
        }
	}
}
