/*
 * A shooting-gallery page that spends one of two currencies on shots, one or more at a time, at
 * two kinds of targets, chosen by type 1 or 2. InitPage finds the widgets, builds the reward list
 * and collects the scene targets. Shoot, the batch buttons and ShowShootResult then drive server
 * requests and tween animations. The static shootFlag is shared by every path and blocks new shots
 * while an animation, message box or overlay is open; each of those paths clears it when it starts
 * and sets it again when it ends. Labels for counts and costs are refreshed from the DBA singleton
 * and the DBACostReader tables through UpdateView, UpdateRes and UpdateReward.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace CalriVex
{
	public class DBAPage: UIPage
	{
		/// <summary>
		/// Seconds that Update waits after DelyUpdate before it reads the resource counts again.
		/// </summary>
		private const float delyTime = 0.1f;

		/// <summary>
		/// Static, so every instance shares it. Shoot, the batch buttons and RndHitEffect do
		/// nothing while it is false.
		/// </summary>
		public static bool shootFlag = true;
		/// <summary>
		/// Extra fall delay added for each further target in the multi-shot animation. With three
		/// targets they start falling at 0.1, 0.2 and 0.3 seconds.
		/// </summary>
		private float downRate = 0.1f;

		public HirePage hirePage;
		private ExchangePage pageExchage;
		public UILabel gold;
		public UILabel Z;
		private UILabel resA;
		private UILabel resB;
		public UILabel next1Cost;
		public UILabel todayTimes;
		public GameObject A;
		public GameObject B;
		public GameObject btn10;
		public GameObject btn20;
		public GameObject btn50;
		public GameObject notice;
		public UILabel perfectHit;
		private GameObject obj;
		private Animation anim;
		private GameObject hitEffect;
		private GameObject fire;
		public GameObject reward;

		/// <summary>
		/// 1 or 2. Selects which count, limit, cost table and discount table each method reads. Its
		/// value decides every if/else on type.
		/// </summary>
		public byte type = 1;
		private Texture ATex;
		private Texture BTex;
		private GameObject anyTarget;
		private DBA dba;
		//局部录入更新标志
		private bool delyUpdate = false;
		/// <summary>
		/// Counts up in Update only while delyUpdate is set, and is reset to zero by DelyUpdate.
		/// </summary>
		private float timer;

		public UIGrid grid;

		/// <summary>
		/// Free-shot allowances read once in InitPage. UpdateView compares them with the current
		/// counts.
		/// </summary>
		uint freetimeA;
		uint freetimeB;

		/// <summary>
		/// Screen position of the last single hit, set by HitEffect. ShowShootResult places its tip
		/// there.
		/// </summary>
		Vector3 currentHitPos;

		/// <summary>
		/// Every child of the DBATargets scene object, in child order. ShootShow picks from these
		/// by index.
		/// </summary>
		List<GameObject> targets;

		/// <summary>
		/// Name of the target last clicked during the guide. It is recorded even when the guide
		/// then rejects the shot.
		/// </summary>
		public static string HitTarget;

		private AudioClip lingqu;
		private AudioClip cuowuTS;
		private AudioClip dba_One;
		private AudioClip dba_All;

		/// <summary>
		/// Loads both target textures up front, so that switching type only swaps which one the
		/// shared material shows.
		/// </summary>
		public DBAPage()
		{
			ATex = ResourcesManager.GetInstance().Load("Texture/DBA/1") as Texture;
			BTex = ResourcesManager.GetInstance().Load("Texture/DBA/2") as Texture;
			targets = new List<GameObject>();
		}
		
		/// <summary>
		/// Must run before any other method, because it assigns dba, the labels, the target list
		/// and the scene objects they all dereference.
		/// </summary>
		public override void InitPage ()
		{
			data.InitDM(gameObject);
			dba = Singleton<DBA>.GetInstance();
			freetimeA = Singleton<DBACostReader>.GetInstance().GetFreeTimeA();
			freetimeB = Singleton<DBACostReader>.GetInstance().GetFreeTimeB();
			LoadAudioClip();
			
			grid = data.GetUIElem<UIGrid>("Grid");
			gold = data.GetUIElem<UILabel>("Gold");
			Z = data.GetUIElem<UILabel>("Z");
			resA = data.GetUIElem<UILabel>("ResA");
			resB = data.GetUIElem<UILabel>("ResB");
			next1Cost = data.GetUIElem<UILabel>("Next1Cost");
			todayTimes = data.GetUIElem<UILabel>("Times");
			
			A = data.GetUIObject("A");
			UIEventListener.Get(A).onClick = OnClick;
			B = data.GetUIObject("B");
			UIEventListener.Get(B).onClick = OnClick;
			
			btn10 = data.GetUIObject("10");
			UIEventListener.Get(btn10).onClick = OnClick;
			
			btn20 = data.GetUIObject("20");
			UIEventListener.Get(btn20).onClick = OnClick;
			
			btn50 = data.GetUIObject("50");
			UIEventListener.Get(btn50).onClick = OnClick;
			
			GameObject back = data.GetUIObject("Back");
			UIEventListener.Get(back).onClick = OnClick;
			
			GameObject button = data.GetUIObject("Button");
			UIEventListener.Get(button).onClick = OnClick;
			
			GameObject exchange = data.GetUIObject("Exchange");
			UIEventListener.Get(exchange).onClick = OnClick;
			
			// The exchange page is created once, hidden and placed at z -2. It gets this object's
			// reference and is shown later by the Exchange button.
			pageExchage = UIFactory.Creator<ExchangePage>("UI/Hire/","ExchangePage", true);
			pageExchage.transform.localPosition = new Vector3(0, 0, -2);
			pageExchage.DBAPage = this.gameObject;
			pageExchage.gameObject.SetActive(false);
			A.transform.Find("Background").GetComponent<UISprite>().spriteName = "08";
			
			notice = this.gameObject.transform.Find("Effect/fx2/fx201").gameObject;
			perfectHit = data.GetUIElem<UILabel>("PerfectHit");
			
			reward = data.GetUIObject("RewardPage");
			GameObject rewardBtn = data.GetUIObject("RewardBtn");
			UIEventListener.Get(rewardBtn).onClick = OnClick;
			GameObject close = data.GetUIObject("Close");
			UIEventListener.Get(close).onClick = OnClick;
			
			// One reward item per entry of m_DicReward, in dictionary enumeration order.
			// UpdateReward and RewardNoticeJudge walk the same dictionary and use the position as
			// the bit index, so this order ties item, entry and flag bit together.
			int count = 0;
			foreach (KeyValuePair<ushort,DBARewardData> pair in Singleton<DBACostReader>.GetInstance().m_DicReward)
			{
				GameObject prefabs = ResourcesManager.GetInstance().Load("UI/DBA/RewardItem") as GameObject;
				Transform itemTf = NGUITools.AddChild(grid.gameObject, prefabs).transform;
				itemTf.gameObject.SetActive(true);

				string str = StringUtil.GetInstance().GetString(14,415);
				itemTf.Find("Label1").GetComponent<UILabel>().text = string.Format(str,pair.Key.ToString());
				int index = 0;
				foreach (KeyValuePair<uint,ushort> item in pair.Value.goodsDic)
				{
					ushort num = item.Value;
					Goods goods = Singleton<GoodsReader>.GetInstance().FindGoods(item.Key);
					
					// The index-th goods fills the index-th slot under Items. An entry with more
					// goods than there are slots would fail in GetChild.
					Transform mytf = itemTf.Find("Items").GetChild(index);
					mytf.gameObject.SetActive(true);
					mytf.GetComponent<UISprite>().spriteName = goods.strImage;
					mytf.Find("Label").GetComponent<UILabel>().text = "X" + num;
					mytf.GetComponent<UISprite>().spriteName = goods.strImage;
					
					index ++;
				}
				// The item is named after the reward key. OnClcik4Reward parses that name back
				// into a ushort to tell the server which reward to claim.
				itemTf.name = pair.Key.ToString();
				
				count++;
			}
			UpdateReward();
			
			// These objects are found by name in the scene, not under this page. They must exist
			// when the page opens, or the following lines throw.
			obj = GameObject.Find("Pfb_jiqiang");
			anim = obj.transform.Find("ui_jiqiang").animation;
			fire = obj.transform.Find("ui_jiqiang/Dummy001/UI_res1").gameObject;
			hitEffect = GameObject.Find("UI_res2");
			
			anyTarget = GameObject.Find("T0");
			// The texture is set on sharedMaterial, so every renderer using that material shows
			// the new texture, not only T0.
			anyTarget.renderer.sharedMaterial.mainTexture = ATex;

			GameObject targetsList = GameObject.Find("DBATargets");
			for (int i = 0; i < targetsList.transform.childCount; i ++)
				targets.Add(targetsList.transform.GetChild(i).gameObject);

			// Opens on type 1. It shows that type's costs and then sets the tab sprites to match.
			UpdateView(dba.ACount, 1);
			UpdateRes();
			ShowSelect();
		}
		
		/// <summary>
		/// Destroys the exchange page along with this one, because it was created separately and is
		/// not a child of this object.
		/// </summary>
		public override void DestroyPage()
		{
			if (null != pageExchage)
			{
				pageExchage.DestroyPage();
			}
			Destroy(this.gameObject);
		}
		
		void LoadAudioClip()
		{
			lingqu = ResourcesManager.GetInstance().Load("Audio/lingqu") as AudioClip;
			cuowuTS = ResourcesManager.GetInstance().Load("Audio/cuowuTS") as AudioClip;
			dba_One = ResourcesManager.GetInstance().Load("Audio/Effect/DBA_one") as AudioClip;
			dba_All = ResourcesManager.GetInstance().Load("Audio/Effect/DBA_all") as AudioClip;
		}
		
		/// <summary>
		/// Reads four goods counts from the resource package. The first two are shown in compact
		/// form through FormatShow, the last two as "X" plus the number.
		/// </summary>
		private void UpdateRes()
		{
			uint goldnum =  Game.GetInstance().mainShape.FindGoodsINResPkg(50000);
			uint znum = Game.GetInstance().mainShape.FindGoodsINResPkg(50003);
			gold.text = CloverUtils.FormatShow(goldnum);
			Z.text = CloverUtils.FormatShow(znum);
			resA.text = "X" + Game.GetInstance().mainShape.FindGoodsINResPkg(50001);
			resB.text = "X" + Game.GetInstance().mainShape.FindGoodsINResPkg(50002);
		}
		
		/// <summary>
		/// Handles a raycast hit on a target. During the guide, only guide step 6 and only the
		/// target named T2 get through. Otherwise it needs shootFlag and a count still below the
		/// daily limit for the current type.
		/// </summary>
		public void Shoot(RaycastHit target)
		{
			if (Guide.isGuide)
			{
				if (Singleton<Guide>.GetInstance().nCurrentStep != 6) 
					return;
				HitTarget = target.transform.name;
				if (target.transform.name != "T2")
					return;
			}
			
			if (!shootFlag) return;
			
			if ((dba.ACount < dba.maxTimesA && type == 1) || (dba.BCount < dba.maxTimesB && type == 2))
			{   
				// A true result from JudgeCost(type, 1) leads to the shot. The single-shot branch
				// of JudgeCost returns true when the cost at the current count is at most the held
				// amount.
				if(JudgeCost(type,1))
				{	
					HitEffect(target);
					return;
				}else{
					AudioContorller.GetInstance().Play(cuowuTS);
                 
                    // On this branch the same call has already returned false, so this inner test
                    // always passes.
                    if (!JudgeCost(type,1))
                    {
						// Type 1 only shows a tip. Type 2 blocks shooting and opens a message box
						// whose callbacks either go to charging or run SetShootflagTrue.
						if(type == 1)
						{
							string content1 = StringUtil.GetInstance().GetString(11,102);
		 					Game.GetInstance().ShowTips(content1,null,0,true,0.8f);
							return;
						}
                        shootFlag = false;
                        CloverUtils.OpenMsgBox(StringUtil.GetInstance().GetString(11, 7), gameObject.name, CloverUtils.Go2Charge, SetShootflagTrue);
                    }
					return;
				}
			}
			else 
			{
				// Reached only when the count is not below the limit. A tip is shown only when the
				// count equals the limit exactly.
				if ((dba.ACount == dba.maxTimesA && type == 1) || (dba.BCount == dba.maxTimesB && type == 2))
				{
					AudioContorller.GetInstance().Play(cuowuTS);
					string content1 = StringUtil.GetInstance().GetString(11,101);
		 			Game.GetInstance().ShowTips(content1,null,0,true,0.8f);
		 			return;	
	 			}
			}
		}
		
		/// <summary>
		/// Refreshes the view for the current type with the matching count, and then recomputes the
		/// reward notice.
		/// </summary>
		public void UpdateView()
		{
			if (1 == type)
			{
				UpdateView(dba.ACount, type);
			}
			else if (2 == type)
			{
				UpdateView(dba.BCount, type);
			}
            RewardNoticeJudge();
		}
		
		/// <summary>
		/// Sets each reward button to one of three states: key not yet reached (sprite 28, no
		/// handler), reached with its bit clear in rewardFlag (claimable, with handler and sound),
		/// or reached with the bit set (sprite 29, no handler). Example: the third entry uses bit
		/// 2^2 = 4, so with rewardFlag 5 (binary 101) that bit is set.
		/// </summary>
		public void UpdateReward()
		{
			int count = 0;
			bool isNotice = false;
			foreach (KeyValuePair<ushort,DBARewardData> pair in Singleton<DBACostReader>.GetInstance().m_DicReward)
			{
				Transform rewardItem = reward.transform.Find("Listiew/Grid").GetChild(count);

				if (dba.perfectHit >= pair.Key)
				{
					if ((dba.rewardFlag & (ushort)Mathf.Pow(2, count)) == 0)
					{
						rewardItem.Find("GetReward/Background").gameObject.GetComponent<UISprite>().spriteName = "01 - 1";
						rewardItem.Find("GetReward/Label").gameObject.GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14,420);
						UIEventListener.Get(rewardItem.Find("GetReward").gameObject).onClick = OnClcik4Reward;
						rewardItem.Find("GetReward").GetComponent<UIPlaySound>().audioClip = lingqu;
						
						isNotice = true;
					}
					else
					{
						rewardItem.Find("GetReward/Background").GetComponent<UISprite>().spriteName = "29";
						rewardItem.Find("GetReward").GetComponent<UIPlaySound>().audioClip = cuowuTS;
						rewardItem.Find("GetReward/Label").gameObject.GetComponent<UILabel>().text = "";
						UIEventListener.Get(rewardItem.Find("GetReward").gameObject).onClick = null;
					}
				}
				else
				{
					rewardItem.Find("GetReward/Background").GetComponent<UISprite>().spriteName = "28";
					rewardItem.Find("GetReward").GetComponent<UIPlaySound>().audioClip = cuowuTS;
					rewardItem.Find("GetReward/Label").gameObject.GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14,419);
					UIEventListener.Get(rewardItem.Find("GetReward").gameObject).onClick = null;
				}
				
				rewardItem.Find("GetReward/Background").GetComponent<UISprite>().MakePixelPerfect();
				count++;
			}
			
			// The notice effect is shown if at least one reward is claimable.
			notice.SetActive(isNotice);
		}
		
		/// <summary>
		/// Runs the same claimable test as UpdateReward but leaves the list items unchanged. It is
		/// cheaper, and UpdateView uses it after each change.
		/// </summary>
		private void RewardNoticeJudge()
		{
			int count = 0;
			bool isNotice = false;
			DBA dba = Singleton<DBA>.GetInstance();
			foreach (KeyValuePair<ushort,DBARewardData> pair in Singleton<DBACostReader>.GetInstance().m_DicReward)
			{
				if (dba.perfectHit >= pair.Key && (dba.rewardFlag & (ushort)Mathf.Pow(2, count)) == 0)
				{
					isNotice = true;
				}
				count++;
			}
			notice.SetActive(isNotice);
		}
		
		/// <summary>
		/// Defers UpdateRes by about delyTime, so that counts changed by a claim are read a little
		/// later instead of at once.
		/// </summary>
		public void DelyUpdate()
		{
			timer = 0;
			delyUpdate = true;
		}
		
		/// <summary>
		/// Renders labels for the given count and sets type to type0. It returns without changes
		/// until both discount tables hold entries, so calling it before those tables are filled
		/// leaves type and all labels unchanged.
		/// </summary>
		public void UpdateView(uint count, byte type0)
		{
			if (dba.ADiscountDic.Count == 0 || dba.BDiscountDic.Count == 0) return;
			
			// Positive while the count is below the free allowance. Example: 3 free shots with 1
			// used gives 2, so the label shows "1/3" instead of a cost.
			int ACountSub = (int)(freetimeA - dba.ACount);
			int BCountSub = (int)(freetimeB - dba.BCount);
			type = type0;
			string str0 = StringUtil.GetInstance().GetString(14,413);
			str0=string.Format(str0,dba.perfectHit);
			perfectHit.text = str0;
			string str1 = StringUtil.GetInstance().GetString(14,414);
			
			if (1 == type)
			{
				if(ACountSub > 0)
				{
					string str3 =StringUtil.GetInstance().GetString(14,408);
					next1Cost.text = str3;
					next1Cost.gameObject.transform.Find("Number").GetComponent<UILabel>().text = dba.ACount +"/"+ freetimeA;
				}
				else
				{
					string str2=StringUtil.GetInstance().GetString(14,409);
					next1Cost.text = str2;
					next1Cost.gameObject.transform.Find("Number").GetComponent<UILabel>().text = Singleton<DBACostReader>.GetInstance().GetCostAt_A(count).ToString();
					
				}
				todayTimes.gameObject.transform.Find("Number").GetComponent<UILabel>().text = dba.ACount + "/" + dba.maxTimesA;
				
				
				// Each batch button shows the cost of 10, 20 or 50 shots starting at the current
				// count, multiplied by that size's discount and formatted by SetCostText.
				btn10.transform.Find("Cost").GetComponent<UILabel>().text = SetCostText(Singleton<DBACostReader>.GetInstance().GetCostBegin_A(count, 10) * dba.ADiscountDic[10]);
				btn20.transform.Find("Cost").GetComponent<UILabel>().text = SetCostText(Singleton<DBACostReader>.GetInstance().GetCostBegin_A(count, 20) * dba.ADiscountDic[20]);
				btn50.transform.Find("Cost").GetComponent<UILabel>().text = SetCostText(Singleton<DBACostReader>.GetInstance().GetCostBegin_A(count, 50) * dba.ADiscountDic[50]);
				
				// The discount value is multiplied by 10 for display. A factor of 0.8 shows as 8
				// followed by the text of str1.
				btn10.transform.Find("Label").GetComponent<UILabel>().text = (dba.ADiscountDic[10]*10) + str1;
				btn20.transform.Find("Label").GetComponent<UILabel>().text = (dba.ADiscountDic[20]*10) + str1;
				btn50.transform.Find("Label").GetComponent<UILabel>().text = (dba.ADiscountDic[50]*10) + str1;
				
				btn10.transform.Find("Type").GetComponent<UISprite>().spriteName = "9";
				btn20.transform.Find("Type").GetComponent<UISprite>().spriteName = "9";
				btn50.transform.Find("Type").GetComponent<UISprite>().spriteName = "9";
			}
			else if (2 == type)
			{
                if (BCountSub > 0)
                {
                    string str3 = StringUtil.GetInstance().GetString(14, 408);
                    next1Cost.text = str3;
                    next1Cost.gameObject.transform.Find("Number").GetComponent<UILabel>().text = dba.BCount + "/" + freetimeB;
                }
                else
                {
                    string str2 = StringUtil.GetInstance().GetString(14, 409);
                    next1Cost.text = str2;
                    next1Cost.gameObject.transform.Find("Number").GetComponent<UILabel>().text = Singleton<DBACostReader>.GetInstance().GetCostAt_B(count).ToString();
                }

				// Type 2 shows only the count used here, with no maximum.
				todayTimes.gameObject.transform.Find("Number").GetComponent<UILabel>().text = dba.BCount.ToString();
				
				btn10.transform.Find("Label").GetComponent<UILabel>().text = (dba.BDiscountDic[10]*10) + str1;
				btn20.transform.Find("Label").GetComponent<UILabel>().text = (dba.BDiscountDic[20]*10) + str1;
				btn50.transform.Find("Label").GetComponent<UILabel>().text = (dba.BDiscountDic[50]*10) + str1;

				btn10.transform.Find("Cost").GetComponent<UILabel>().text = SetCostText(Singleton<DBACostReader>.GetInstance().GetCostBegin_B(count, 10) * dba.BDiscountDic[10]);
				btn20.transform.Find("Cost").GetComponent<UILabel>().text = SetCostText(Singleton<DBACostReader>.GetInstance().GetCostBegin_B(count, 20) * dba.BDiscountDic[20]);
				btn50.transform.Find("Cost").GetComponent<UILabel>().text = SetCostText(Singleton<DBACostReader>.GetInstance().GetCostBegin_B(count, 50) * dba.BDiscountDic[50]);
				
				btn10.transform.Find("Type").GetComponent<UISprite>().spriteName = "11";
				btn20.transform.Find("Type").GetComponent<UISprite>().spriteName = "11";
				btn50.transform.Find("Type").GetComponent<UISprite>().spriteName = "11";
			}
		}
		
		/// <summary>
		/// Rounds positive costs up, so 95.2 shows as 96. A cost of zero or less shows a fixed text
		/// instead of a number.
		/// </summary>
		private string SetCostText(float cost)
		{
			if (cost > 0)
				return Math.Ceiling(cost).ToString();
			else
			{
				return StringUtil.GetInstance().GetString(14,405);
			}
		}
		
		/// <summary>
		/// Hides the claim button and plays the Got and Texture1 animations on the given reward
		/// item.
		/// </summary>
		private void PlayGotEffect(Transform father)
		{
			father.Find("GetReward").gameObject.SetActive(false);
			GameObject got = father.Find("Got").gameObject;
			got.SetActive(true);
			got.animation.Play();
			GameObject texture = father.Find("Texture1").gameObject;
			texture.SetActive(true);
			texture.animation.Play();
		}
		
		/// <summary>
		/// Sends the claim for the key parsed from the parent's name. The effect plays at once, and
		/// the resource labels refresh after a delay through DelyUpdate.
		/// </summary>
		private void OnClcik4Reward(GameObject go)
		{
			if ("GetReward" == go.name)
			{
				NetManager.getInstance().SendRecruitReward(ushort.Parse(go.transform.parent.name));
				PlayGotEffect(go.transform.parent);
				DelyUpdate();
			}
		}
		
		/// <summary>
		/// The tab of the current type gets sprite 08 and the other tab gets 06. MakePixelPerfect
		/// resizes each tab to its new sprite.
		/// </summary>
		private void ShowSelect()
		{
			if (1 == type)
			{
				A.transform.Find("Background").GetComponent<UISprite>().spriteName = "08";
				A.transform.Find("Background").GetComponent<UISprite>().MakePixelPerfect();
				
				B.transform.Find("Background").GetComponent<UISprite>().spriteName = "06";
				B.transform.Find("Background").GetComponent<UISprite>().MakePixelPerfect();
			}
			else
			{
				A.transform.Find("Background").GetComponent<UISprite>().spriteName = "06";
				A.transform.Find("Background").GetComponent<UISprite>().MakePixelPerfect();
				
				B.transform.Find("Background").GetComponent<UISprite>().spriteName = "08";
				B.transform.Find("Background").GetComponent<UISprite>().MakePixelPerfect();
			}
		}
		
		/// <summary>
		/// Triggers a button by name, through the same OnClick handler as a real click. If no
		/// object has that name, it logs an error.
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
		
		/// <summary>
		/// Dispatches every button on this page by the clicked object's name.
		/// </summary>
		private void OnClick(GameObject go)
		{
			if ("A" == go.name)
			{
				// Clicking the tab that is already active does nothing, so running tweens are not
				// reset.
				if (1 == type)
				{
					return;
				}
				type = 1;
				ShowSelect();
				anyTarget.renderer.sharedMaterial.mainTexture = ATex;
				UpdateView(dba.ACount, type);
				// Switching type stops any running target animation and stands all targets back
				// up.
				ResetTargetPosition();
			}
			else if ("B" == go.name)
			{
				if (2 == type)
				{
					return;
				}
				type = 2;
				ShowSelect();
				anyTarget.renderer.sharedMaterial.mainTexture = BTex;
				UpdateView(dba.BCount, type);
				ResetTargetPosition();
			}
			else if ("10" == go.name || "20" == go.name || "50" == go.name)
			{
				if (shootFlag)
				{
					// Refuses a batch bigger than the shots left today, for type 1 only.
					if ((dba.maxTimesA - dba.ACount) < int.Parse(go.name) && type == 1)
					{
						string content1 = StringUtil.GetInstance().GetString(14,412);
		 				Game.GetInstance().ShowTips(content1,null,0,true,0.8f);
						AudioContorller.GetInstance().Play(cuowuTS);
						return;
					}
					// On this branch a true result from JudgeCost is treated as a reason to stop.
					// For batch sizes, JudgeCost returns true when the rounded-up discounted cost
					// is larger than the held amount.
					if(JudgeCost(type,int.Parse(go.name)))
					{
						if(type == 1)
						{
							string content = StringUtil.GetInstance().GetString(11,102);
		 					Game.GetInstance().ShowTips(content,null,0,true,0.8f);
						}else{
                            shootFlag = false;
                            CloverUtils.OpenMsgBox(StringUtil.GetInstance().GetString(11, 7), gameObject.name, CloverUtils.Go2Charge, SetShootflagTrue);
						}
						AudioContorller.GetInstance().Play(cuowuTS);
						return;
					}
					
					if((dba.ACount == dba.maxTimesA && type == 1)|| (dba.BCount == dba.maxTimesB && type == 2))
					{
						string content = StringUtil.GetInstance().GetString(11,101);
		 				Game.GetInstance().ShowTips(content,null,0,true,0.8f);
						AudioContorller.GetInstance().Play(cuowuTS);
						return;
					}

                    // The batch request goes to the server. Its result comes back through
                    // ShowShootResult, which plays the multi-target animation.
                    NetManager.getInstance().SendRecruitShoot(type, ushort.Parse(go.name));
                    // This cost is computed from the B cost table, BCount and the B discount for
                    // the batch size, rounded up, whatever the current type.
                    int cost = (int)Math.Ceiling(Singleton<DBACostReader>.GetInstance().GetCostBegin_B(dba.BCount, int.Parse(go.name)) * dba.BDiscountDic[ushort.Parse(go.name)]);
                    CloverUtils.PurchasDiamond(BaseDef.PurchaseWay.DBACost, (int)cost, 1, go.name);
					return;
				}
			}
			else if ("Exchange" == go.name)
			{
				// Opening the exchange page blocks shooting. Nothing in this page sets the flag
				// again for that case.
				shootFlag = false;
				pageExchage.gameObject.SetActive(true);
				pageExchage.Refresh();
			}
			else if ("RewardBtn" == go.name)
			{
				reward.SetActive(true);
				shootFlag = false;
				UpdateReward();
			}
			else if ("Back" == go.name)
			{
                // Clears the static flag before the page is destroyed, because the flag outlives
                // the page. ResetTargetPosition also sets it.
                shootFlag = true;
						
				ResetTargetPosition();
				
				DestroyPage();

				Game.GetInstance().Return2Scene(false);
				
				//如果是从活动界面进入招募界面
				if (Singleton<DBA>.GetInstance().isAcitivity)
				{
					// The activity flag is cleared here, so a later visit from another entry point
					// returns to the hire page.
					Singleton<DBA>.GetInstance().isAcitivity = false;
					UIFactory.Creator<ActivityPage>("UI/Activity/","ActivityPage", true);
				}
				else
				{
					Game.GetInstance().Go2Hire();
					UIFactory.Creator<NewHirePage>("UI/Hire/", "NewHirePage", true);
				}
				AudioContorller.GetInstance().Play("Audio/Effect/fanhui");
			}
			else if ("Close" == go.name)
			{
				shootFlag = true;
				
				reward.SetActive(false);
			}
			else if ("Button" == go.name)
			{
				// Hides this page and hands it to the rank page as parent. Shooting stays blocked
				// while it is hidden.
				shootFlag = false;
				
				gameObject.SetActive(false);
				
				UIFactory.cRankPage = BaseDef.eRankType.RT_SHOOT;
				RankPage rp = UIFactory.Creator<RankPage>("UI/Rank/", "GameRankPage", true);
				rp.parent = this.gameObject;
			}
		}

		#region guide

		/// <summary>
		/// Used as the cancel or close callback of the charge message box, so that closing the box
		/// allows shooting again.
		/// </summary>
		public void SetShootflagTrue()
		{
			shootFlag = true;
		}

		#endregion
		
		/// <summary>
		/// Runs the deferred refresh started by DelyUpdate. The timer is checked before it is
		/// incremented, so the refresh happens on the first frame after more than 0.1 seconds have
		/// added up.
		/// </summary>
		void Update()
		{
			if (delyUpdate)
			{
				if (timer > delyTime)
				{
					delyUpdate = false;
					UpdateRes();
				}
				timer += Time.deltaTime;
			}
		}
		
		/// <summary>
		/// Returns a bool whose meaning depends on times. For times 1 it is true when the cost at
		/// the current count is at most the held amount. For larger times it is true when the
		/// rounded-up discounted batch cost is above the held amount. Type 1 compares against one
		/// goods count and other types against another.
		/// </summary>
		private bool JudgeCost(byte type, int times)
		{
			uint money = Game.GetInstance().mainShape.FindGoodsINResPkg(50000);
			uint diamond = Game.GetInstance().mainShape.FindGoodsINResPkg(50003);
			bool isNotEnough = false;
			if (type == 1)
			{
				if (times == 1)
				{
					isNotEnough = Singleton<DBACostReader>.GetInstance().GetCostAt_A(dba.ACount) <= money;
				}
				else 
				{
					isNotEnough = Math.Ceiling(Singleton<DBACostReader>.GetInstance().GetCostBegin_A(dba.ACount, times) * dba.ADiscountDic[(ushort)times]) > money;
				}
			}
			else 
			{
				if (times == 1)
				{
					isNotEnough = Singleton<DBACostReader>.GetInstance().GetCostAt_B(dba.BCount) <= diamond;
				}
				else
				{
					isNotEnough = Math.Ceiling(Singleton<DBACostReader>.GetInstance().GetCostBegin_B(dba.BCount, times) * dba.BDiscountDic[(ushort)times]) > diamond;
				}
			}
			return isNotEnough;
		}
		
		/// <summary>
		/// A total of exactly one means a single shot. Only that case shows a tip near
		/// currentHitPos, with a sprite picked by the outcome. Any other total shows one summary
		/// tip, formatted with total, full, hit and miss, and starts the multi-target animation.
		/// </summary>
		public void ShowShootResult(ushort uShootFull,ushort uShootHit,ushort uShootMiss)
		{
			//单目标的时候
			if (1 == uShootFull + uShootHit + uShootMiss)
			{
				GameObject go= ResourcesManager.GetInstance().Load("UI/DBA/Tips") as GameObject;
				go = NGUITools.AddChild(this.gameObject, go);
				string str0 = "";
				string str1 = "";
				if (uShootFull == 1)
				{
					str0 = StringUtil.GetInstance().GetString(14,401);
					str1 = "25";
				}
				else if (uShootHit == 1)
				{
					str0 = StringUtil.GetInstance().GetString(14,402);
					str1 = "24";
				}
				else if (uShootMiss == 1)
				{
					str0 = StringUtil.GetInstance().GetString(14,403);
					str1 = "23";
				}
				
				go.GetComponent<UISprite>().spriteName = str1;
				go.transform.Find("Label").GetComponent<UILabel>().text = str0;
				
				// The tip keeps the x and z of the screen position of the hit and uses a fixed y
				// of 0.4.
				go.transform.position = new Vector3(currentHitPos.x,0.4f,currentHitPos.z);
				
				Destroy(go, 1.5f);
			}
			else
			{
				string content1 = StringUtil.GetInstance().GetString(11,100);
				content1 = string.Format(content1,uShootHit + uShootFull + uShootMiss,uShootFull,uShootHit,uShootMiss);
		 		Game.GetInstance().ShowTips(content1,null,0,true,0.8f);
				RndHitEffect();
			}
		}
		
		/// <summary>
		/// Runs at most once per target while its tween is off, so a target that is still down
		/// ignores further clicks. It aims the gun, spawns effects, knocks the target over, and
		/// sends a one-shot request with its purchase.
		/// </summary>
		private void HitEffect(RaycastHit target)
		{
			TweenRotation tr = target.transform.GetComponent<TweenRotation>();
			
			if (tr.enabled) return;
			
			shootFlag = false;
			
			AudioContorller.GetInstance().Play(dba_One);

			anim.Play("Attack_ONE");
			
			obj.transform.localEulerAngles = new Vector3(347, 273, 0);
			
			GameObject go = Instantiate(hitEffect) as GameObject;
			go.transform.position = target.point;
			Destroy(go, 0.5f);
			
			GameObject go1 = Instantiate(fire) as GameObject;
			go1.transform.parent = obj.transform;
			go1.transform.localPosition = new Vector3(0, 0, 0.65f);
			go1.transform.localEulerAngles = new Vector3(0, 0, 350);
			Destroy(go1, 1.5f);
			
			Vector3 vector3 = target.point - obj.transform.position;
			vector3.Normalize();
			// Turns the gun to face the hit point, after the fixed angles above were set.
			obj.transform.forward = vector3;
			
			currentHitPos = CloverUtils.World2Screen(target.point);
			
			// First half of a knock-down: rotate from 0 to 90 degrees on z in 0.25 seconds.
			// OnTRFinish chains the return.
			tr.delay = 0;
			tr.duration = 0.25f;
			tr.from = Vector3.zero;
			tr.to = new Vector3(0, 0, 90);
			tr.ResetToBeginning();
			tr.enabled = true;
			EventDelegate.Add(tr.onFinished, OnTRFinish);
			
			NetManager.getInstance().SendRecruitShoot(type, 1);
			// The purchase amount comes from the B cost at BCount, whatever the current type.
			int cost =(int) Singleton<DBACostReader>.GetInstance().GetCostAt_B(dba.BCount);
			CloverUtils.PurchasDiamond(BaseDef.PurchaseWay.DBACost, cost,1,"1");
		}
		
		/// <summary>
		/// Removes itself before it adds ShootAgain, so each finish event runs only the next step
		/// and handlers do not pile up on the tween.
		/// </summary>
		private void OnTRFinish()
		{
			TweenRotation tr = (TweenRotation)UITweener.current;
			EventDelegate.Remove(tr.onFinished, OnTRFinish);
			
			// Stands the target back up after a 0.25 second pause, taking 0.25 seconds. So one
			// knock-down takes about 0.75 seconds in all.
			tr.delay = 0.25f;
			tr.duration = 0.25f;
			tr.from = new Vector3(0, 0, 90);
			tr.to = Vector3.zero;
			tr.ResetToBeginning();
			tr.enabled = true;
			EventDelegate.Add(tr.onFinished, ShootAgain);
		}
		
		/// <summary>
		/// Ends the single-shot chain. It allows shooting again unless the reward page was opened
		/// in the meantime, since that page keeps the flag false until Close.
		/// </summary>
		private void ShootAgain()
		{
			TweenRotation tr = (TweenRotation)UITweener.current;
			EventDelegate.Remove(tr.onFinished, ShootAgain);
			if (!this.gameObject.transform.Find("RewardPage").gameObject.activeSelf)
			{
				shootFlag = true;
			}
		}
		
		/// <summary>
		/// Starts the multi-target animation only if nothing else holds the flag, and blocks
		/// shooting until ShootShow finishes.
		/// </summary>
		private void RndHitEffect()
		{
			if (shootFlag)
			{
				shootFlag = false;

				anim.Play("Attack_ALL");
				
				AudioContorller.GetInstance().Play(dba_All);
				StartCoroutine(ShootShow());
			}
		}

		/// <summary>
		/// Knocks down every target once in random order, without repeats. Each chosen target gets
		/// a start delay one downRate longer than the last, and the loop also waits that long. With
		/// three targets it waits 0.1, 0.2 and 0.3 seconds, then 0.3 more at the end.
		/// </summary>
		IEnumerator ShootShow()
		{
			List<int> list = new List<int>();
			for (int i = 0; i < targets.Count; i ++)
				list.Add(i);

			float delyTime = 0;//延迟时间
			while (list.Count > 0)
			{
				int rnd = UnityEngine.Random.Range(0, list.Count);
				int rndValue = list[rnd];
				TweenRotation tr = targets[rndValue].GetComponent<TweenRotation>();
				// A target whose tween is still running is skipped for this frame and stays in the
				// list, so it is picked again later.
				if (!tr.enabled)
				{
					delyTime += downRate;
					ShowSingleIcon(rndValue);
					TargetDown(tr, delyTime);
					list.RemoveAt(rnd);
					yield return new WaitForSeconds(delyTime);
				}
				else
				{
					yield return null;
				}
			}
			yield return new WaitForSeconds(delyTime);
			if (!this.gameObject.transform.Find("RewardPage").gameObject.activeSelf)
			{
				shootFlag = true;
			}
		}

		/// <summary>
		/// Effects and a floating tip for one target. The outcome shown is random and does not come
		/// from the server counts.
		/// </summary>
		void ShowSingleIcon(int curIndex)
		{
			obj.transform.localEulerAngles = new Vector3(347, 273, 0);
			
			GameObject go = Instantiate(hitEffect) as GameObject;
			go.transform.parent = targets[curIndex].transform;
			go.transform.position = new Vector3(0, 2f, 0) + targets[curIndex].transform.position;
			Destroy(go, 0.5f);
			
			GameObject go1 = Instantiate(fire) as GameObject;
			go1.transform.parent = obj.transform.Find("ui_jiqiang/Dummy001");
			go1.transform.localPosition = new Vector3(0, 0.7f, 0);
			go1.transform.localEulerAngles = new Vector3(270, 170, 0);
			Destroy(go1, 1.5f);
			
			GameObject fontPrefabs = ResourcesManager.GetInstance().Load("UI/DBA/Tips") as GameObject;
			fontPrefabs = NGUITools.AddChild(this.gameObject, fontPrefabs);
			// Random.Range with int bounds excludes the upper bound, so rndNum is 401, 402 or 403,
			// and each maps to one of the three sprites.
			uint rndNum = (uint)UnityEngine.Random.Range(401, 404);
			string str0 = StringUtil.GetInstance().GetString(14,rndNum);
			string str1 = "";
			if (rndNum == 401)
			{
				str1 = "25";
			}
			else if (rndNum == 402)
			{
				str1 = "24";
			}
			else
			{
				str1 = "23";
			}
			
			fontPrefabs.GetComponent<UISprite>().spriteName = str1;
			fontPrefabs.transform.Find("Label").GetComponent<UILabel>().text = str0;
			
			fontPrefabs.transform.position = targets[curIndex].transform.position + new Vector3(0f,3.5f,0f);
			// The tip is placed 3.5 units above the target in world space, and that point is then
			// converted to a screen position.
			fontPrefabs.transform.position = CloverUtils.World2Screen(fontPrefabs.transform.position);
			
			Destroy(fontPrefabs, 1.5f);
		}

		/// <summary>
		/// Falls in 0.3 seconds after the given delay. OnEachTRFinish then stands the target back
		/// up.
		/// </summary>
		private void TargetDown(TweenRotation tr, float newDelay)
		{
			tr.delay = newDelay;
			tr.duration = 0.3f;
			tr.from = Vector3.zero;
			tr.to = new Vector3(0, 0, 90);
			tr.ResetToBeginning();
			tr.enabled = true;
			
			EventDelegate.Add(tr.onFinished, OnEachTRFinish);
		}

		/// <summary>
		/// Removes itself before it restarts the tween, so the reverse tween ends without calling
		/// anything.
		/// </summary>
		private void OnEachTRFinish()
		{
			TweenRotation tr = (TweenRotation)UITweener.current;
			EventDelegate.Remove(tr.onFinished, OnEachTRFinish);
			
			// Waits 0.5 seconds and then rotates back up over 0.5 seconds.
			tr.delay = 0.5f;
			tr.duration = 0.5f;
			tr.from = new Vector3(0, 0, 90);
			tr.to = Vector3.zero;
			tr.ResetToBeginning();
			tr.enabled = true;
		}

		/// <summary>
		/// Stops ShootShow, clears every finish handler, disables each tween and zeroes the
		/// rotation. Chains that were half done therefore cannot restart a target later. It then
		/// allows shooting again.
		/// </summary>
		private void ResetTargetPosition()
		{
			StopAllCoroutines();

			for (int i = 0; i < targets.Count; i ++)
			{
				TweenRotation tr = targets[i].GetComponent<TweenRotation>();
				EventDelegate.Set(tr.onFinished, (EventDelegate.Callback)null);
				tr.enabled = false;
				targets[i].transform.localEulerAngles = Vector3.zero;
			}
			shootFlag = true;
		}
	}
}
