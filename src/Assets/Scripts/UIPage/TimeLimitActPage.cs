/*
 * Drives a tabbed screen of time-limited activities, where the shared selection
 * UIFactory.cTimeLimitActPage (values 10 to 16) picks which panel is visible. InitPage must run
 * first: it looks up the widgets, builds the sub-pages, wires every button to OnClick, hides tabs
 * for closed activities and then calls Refresh. OnClick changes the selection and calls Refresh,
 * which hides every panel and shows only the selected one. Pages without a panel of their own show
 * a generic view built from quest and reward data. The huanhuanle tab fills a row per data entry
 * and opens a picker over package goods of bType 5, and the picked guid feeds back into a row's
 * source icon.
 */
namespace CalriVex
{
using System;
using System.Collections.Generic;
using UnityEngine;

public class TimeLimitActPage : UIPage
{
	/// <summary>
	/// Holds the same value, 12, that OnClick assigns for the FuryMarch tab.
	/// </summary>
	public static class ack_type { public const byte ACTIVITY_FURYMARCH = 12; }
	GameObject actNormal;
	GameObject chargeReturnPage;

	GameObject furyUI;
	GameObject mgodUI;

	GameObject marchUI;	
	GameObject marchHelp;
	
	// 幻化了
	GameObject HuanhuanLePage;
	GameObject HuanhuanLeBtn;
	GameObject HuanhuanLeList;
	/// <summary>
	/// Row objects built once by RefreshHuanHuanLe; position i matches data entry i of
	/// HuanHuanLeDate and entry i of SelectDKGuidList.
	/// </summary>
	private List<GameObject>	HuanhuanLeItemList = new List<GameObject>();
	/// <summary>
	/// Created in the constructor so it exists before RefreshHuanHuanLe calls InitText on the row
	/// template.
	/// </summary>
	private UIDataManager       textManager;

	// 选择灵魂页面
	GameObject HuanHuanDKPage;
	GameObject HuanHuanDKList;

	public FuryRollPage furyRoll;
	public MoneyGodsPage moneyGod;
	public FuryMarchPage furyMarch;
	public ChargeReturnPage chargeReturn;
	public ChargeRankPage chargeRank;

	private List<string> listSelect = new List<string>();
	private List<uint> rewardList = new List<uint>();
	/// <summary>
	/// Serves as scratch while SetActivityTime scans the windows, then holds the formatted
	/// "HH:mm-HH:mm" text that Refresh appends to the time label.
	/// </summary>
	string strOpenTime;
	public DateTime beginTime = default(DateTime);
	public DateTime endTime = default(DateTime);

	/// <summary>
	/// Tab buttons in the fixed order LuckyRoll, yingcaishen, FuryMarch, huanhuanle, HappyGift,
	/// ChargeReturn, ChargeRank, so index i belongs to page id 10 + i.
	/// </summary>
	private List<GameObject> ListActivityBtn = new List<GameObject>();

	private UILabel actName;
	private UILabel actDesc;
	private UILabel time;
	private UILabel leftTime;

	/// <summary>
	/// Line objects created by GetNewDKLine for the picker; RefreshDKList destroys them before
	/// refilling.
	/// </summary>
	private List<GameObject> SuiPianListLine = new List<GameObject>();
	/// <summary>
	/// Currently highlighted picker cell, if any; OnItemSelect uses it to clear the old highlight.
	/// </summary>
	private GameObject SelectDKItem;
	private System.Guid SelectDKGuid;
	/// <summary>
	/// One guid per row, starting as Guid.Empty; RefreshSrcImage stores the applied choice here.
	/// </summary>
	private List<System.Guid> SelectDKGuidList = new List<Guid>();
	/// <summary>
	/// Row index whose SelectSrcBtn opened the picker; DKButton applies the choice to this row.
	/// </summary>
	int SelectHuanhuanLeItemIndex;
	
	// 圣诞节活动
	bool			bUpdateHappyGift;
	
	public TimeLimitActPage()
	{
		textManager = new UIDataManager();
	}
	
	/// <summary>
	/// Sub-pages are created here before UpdateActivityBtn and Refresh, because Refresh calls
	/// SetActive on each of them. Each Init runs only if its root object was found. chargeRank gets
	/// a parent object and no Init call.
	/// </summary>
	public override void InitPage()
	{
		data.InitDM( this.gameObject );

		actNormal = data.GetUIObject("ActNormal");
		HuanhuanLePage = data.GetUIObject("HuanhuanlePage");
		HuanhuanLeList = data.GetUIObject("HuanhuanLeList");

		HuanHuanDKPage = data.GetUIObject("huanhuanleiDk");
		HuanHuanDKList = data.GetUIObject("DKGrid");

		leftTime= data.GetUIObject("LeftTime").GetComponent<UILabel>();
		time= data.GetUIElem<UILabel>("Time");
		
		actName = data.GetUIElem<UILabel>("Name");
		actDesc= data.GetUIElem<UILabel>("Desc");

		// Insertion order fixes the index that RefreshMark and UpdateActivityBtn use for each tab.
		ListActivityBtn.Add(data.GetUIObject("LuckyRoll"));
		ListActivityBtn.Add(data.GetUIObject("yingcaishen"));
		ListActivityBtn.Add(data.GetUIObject("FuryMarch"));
		ListActivityBtn.Add(data.GetUIObject("huanhuanle"));
		ListActivityBtn.Add(data.GetUIObject("HappyGift"));
		ListActivityBtn.Add(data.GetUIObject("ChargeReturn"));
		ListActivityBtn.Add(data.GetUIObject("ChargeRank"));
		
		UIEventListener.Get(data.GetUIObject("Back")).onClick = OnClick;
		UIEventListener.Get(data.GetUIObject("Jion")).onClick = OnClick;		
		UIEventListener.Get(data.GetUIObject("FuryMarch")).onClick = OnClick;
		UIEventListener.Get(data.GetUIObject("LuckyRoll")).onClick = OnClick;
		UIEventListener.Get(data.GetUIObject("yingcaishen")).onClick = OnClick;
		UIEventListener.Get(data.GetUIObject("huanhuanle")).onClick = OnClick;
		
		UIEventListener.Get(data.GetUIObject("DKColloder")).onClick = OnClick;
		UIEventListener.Get( data.GetUIObject( "DKButton" ) ).onClick = OnClick;
		
		UIEventListener.Get(data.GetUIObject("FuryMarchHelp")).onClick = OnClick;		
		UIEventListener.Get(data.GetUIObject("ColliderMarchHelp")).onClick = OnClick;

		UIEventListener.Get(data.GetUIObject("HappyGift")).onClick = OnClick;
		UIEventListener.Get(data.GetUIObject("ChargeReturn")).onClick = OnClick;
		UIEventListener.Get(data.GetUIObject("ChargeRank")).onClick = OnClick;

		// Same order as ListActivityBtn; RefreshSelect reads entry cTimeLimitActPage - 10, so page
		// 13 maps to "huanhuanle".
		listSelect.Add("LuckyRoll");
		listSelect.Add("yingcaishen");
		listSelect.Add("FuryMarch");
		listSelect.Add("huanhuanle");

		listSelect.Add("HappyGift");
		listSelect.Add("ChargeReturn");
		listSelect.Add("ChargeRank");
		
		furyRoll = new FuryRollPage();
		furyUI = data.GetUIObject( "FuryRollPage" );
		if( furyUI )	furyRoll.Init( furyUI );

		moneyGod = new MoneyGodsPage();
		mgodUI = data.GetUIObject( "MoneyGodsPage" );
		if( mgodUI )	moneyGod.Init( mgodUI );

		furyMarch = new FuryMarchPage();
		marchUI = data.GetUIObject( "FuryMarchPage" );
		marchHelp = data.GetUIObject( "FuryMarchDetail" );
		if( marchUI )	furyMarch.Init( marchUI );

		chargeReturn = new ChargeReturnPage();
		chargeReturnPage = data.GetUIObject( "ChargeReturnPage" );
		if( chargeReturnPage )	chargeReturn.Init( chargeReturnPage );

		chargeRank = new ChargeRankPage();
		chargeRank.parent = this.gameObject;
		

		// Runs before Refresh so that a selection pointing at a hidden tab is moved to the first
		// shown tab.
		UpdateActivityBtn();
		Refresh();
	}

	/// <summary>
	/// Resets isHideTips, which Refresh sets to true while page 10 or 11 is shown.
	/// </summary>
	public override void DestroyPage()
	{
		furyRoll.CloseShow();
		moneyGod.CloseShow();
		
		UnityEngine.GameObject.Destroy( this.gameObject );

		NetManager.getInstance().isHideTips = false;
	}
	
	/// <summary>
	/// Lets other code trigger a button by its object name, following the same OnClick path as a
	/// real click; logs an error when no object has that name.
	/// </summary>
	public void AutoClick( string objName )
	{
		var obj =  data.GetUIObject( objName );
		if( obj )
		{
			OnClick( obj );
			return;
		}
		Debug.LogError( this.gameObject.name +"没有名称为"+ objName +"的物体!"  );
	}
	/// <summary>
	/// Dispatches on the clicked object's name. Tab buttons set type to their page id (10 to 16)
	/// and report a one-entry table { name: 1 } through PrivteDefineStaticType. A tab change
	/// happens only at the end, and only when type differs from the current page, so clicking the
	/// open tab does nothing.
	/// </summary>
	void OnClick( GameObject go )
	{
		byte type = 0;
		if( "Back" == go.name )
		{
			// The page destroys itself first, then brings the main UI back and refreshes two of
			// its notice marks.
			DestroyPage();
			Game.GetInstance().mainUI.gameObject.SetActive(true);
			Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.ACHIEVEMENT_MARK);
			Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.TLACTIVITY_MARK);
		}
		else if( "ColliderMarchHelp" == go.name )
		{
			marchHelp.SetActive( false );
		}
		else if( "FuryMarchHelp" == go.name )
		{
			marchHelp.SetActive( true );
		}
		else if( "LuckyRoll" == go.name )
		{
			type = 10;

			// 加入同屏
			Dictionary<string, object> table = new Dictionary<string, object>();
			table.Add( go.name, 1);
			CloverUtils.PrivteDefineStaticType(BaseDef.PriDefineType.PDT_Button, table);
		}
		else if( "yingcaishen" == go.name )
		{
			type = 11;

			// 加入同屏
			Dictionary<string, object> table = new Dictionary<string, object>();
			table.Add( go.name, 1);
			CloverUtils.PrivteDefineStaticType(BaseDef.PriDefineType.PDT_Button, table);
		}
		else if( "FuryMarch" == go.name )
		{
			type = 12;
			// 加入同屏
			Dictionary<string, object> table = new Dictionary<string, object>();
			table.Add( go.name, 1);
			CloverUtils.PrivteDefineStaticType(BaseDef.PriDefineType.PDT_Button, table);
		}
		// 幻化了按钮
		else if( "huanhuanle" == go.name )
		{
			type = 13;
			
			// 加入同屏
			Dictionary<string, object> table = new Dictionary<string, object>();
			table.Add( go.name, 1);
			CloverUtils.PrivteDefineStaticType(BaseDef.PriDefineType.PDT_Button, table);
		}
		else if( "HappyGift" == go.name )
		{
			type = 14;

			// 加入同屏
			Dictionary<string, object> table = new Dictionary<string, object>();
			table.Add( go.name, 1);
			CloverUtils.PrivteDefineStaticType(BaseDef.PriDefineType.PDT_Button, table);
		}
		else if( "ChargeReturn" == go.name )
		{
			type = 15;

			// 加入同屏
			Dictionary<string, object> table = new Dictionary<string, object>();
			table.Add( go.name, 1);
			CloverUtils.PrivteDefineStaticType(BaseDef.PriDefineType.PDT_Button, table);
		}
		else if( "ChargeRank" == go.name )
		{
			type = 16;

			// 加入同屏
			Dictionary<string, object> table = new Dictionary<string, object>();
			table.Add( go.name, 1);
			CloverUtils.PrivteDefineStaticType(BaseDef.PriDefineType.PDT_Button, table);
		}
		else if( "Jion" == go.name )
		{
			// Jion acts only while page 14 is shown; on other pages the click has no effect.
			if( UIFactory.cTimeLimitActPage == 14 )
			{
				CloverUtils.Go2Charge(this.gameObject.name);
			}
		}
		// 幻化了相关
		// 关闭选择灵魂界面
		else if( "DKColloder" == go.name )
		{
			HuanHuanDKPage.SetActive(false);
		}
		else if( "DKButton" == go.name )
		{
			// Closes the picker, then applies SelectDKGuid to the row recorded by OnSelectSrcBtn.
			// An unfound guid, such as Guid.Empty when nothing was picked, hides that row's
			// SrcHead.
			HuanHuanDKPage.SetActive(false);

			RefreshSrcImage( SelectDKGuid, SelectHuanhuanLeItemIndex );
		}

		// 切换按钮
		if( type > 0 && type != UIFactory.cTimeLimitActPage )
		{
			UIFactory.cTimeLimitActPage = type;
			Refresh();
		}
	}

	/// <summary>
	/// Fills the shared bottom-left area of the generic panel. Every page first gets the default
	/// Jion label, sprite and effect. Only page 14 overrides them with its own texts and background
	/// and turns on the per-frame countdown. On any other page the date and description stay empty,
	/// and the texture loads from the bare folder path.
	/// </summary>
	void ShowSelect()
	{
		string dateStr = "";
		string descStr = "";
		string image = "Texture/Background/";
		
		data.GetUIObject("Jion").transform.Find("Label").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString( 14, 860 );
		data.GetUIObject("Jion").transform.Find("Background").GetComponent<UISprite>().spriteName = "20";
		data.GetUIObject("fx201").SetActive(true);
		//需要左下角特殊处理
		if( UIFactory.cTimeLimitActPage == 14 )
		{
			// Refresh clears this flag on every switch, so the countdown runs only while page 14
			// is on screen.
			bUpdateHappyGift = true;
			
			data.GetUIObject("Jion").transform.Find("Label").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString( 14, 866 );
			data.GetUIObject("Jion").transform.Find("Background").GetComponent<UISprite>().spriteName = "21";
			
			dateStr = StringUtil.GetInstance().GetString( 14, 801 )+StringUtil.GetInstance().GetString( 14, 816 );
			descStr = StringUtil.GetInstance().GetString( 14, 802 );

			image += "Frame_Activity_7";
		}

		leftTime.text = dateStr;
		
		data.GetUIObject("Label1").GetComponent<UILabel>().text = descStr;
		data.GetUIObject("Texture_Imag").GetComponent<UITexture>().mainTexture = ResourcesManager.GetInstance().Load( image ) as Texture;
		
	}

	/// <summary>
	/// Called each frame from Update; rewrites the time label with the time left until
	/// happyGift_EndingTime.
	/// </summary>
	void UpdateHappyGiftEndingTime()
	{
		if( !bUpdateHappyGift )
			return;
		
		//需要左下角特殊处理
		string str = StringUtil.GetInstance().GetString( 14, 806 );
		
		string day = StringUtil.GetInstance().GetString( 14, 929 );
		string hour = StringUtil.GetInstance().GetString( 14, 930 );
		string minute = StringUtil.GetInstance().GetString( 14, 931 );
		
		TimeSpan span = CloverUtils.CPlusTime2CSharp( Singleton<QuestManager>.GetInstance().happyGift_EndingTime ) - Game.GetInstance().GetServerTime();
		
		// TotalDays and TotalHours are fractional, so any positive span shows both parts. For
		// 2h30m left, TotalDays ≈ 0.104, which gives "00"+day+"02"+hour+"30"+minute. Once the end
		// passes, both conditions fail and only the minute part remains.
		str += ( span.TotalDays > 0 ? span.Days.ToString( "D2" ) + day +"" : "" ) + ( span.TotalHours > 0 ? span.Hours.ToString( "D2" ) + hour +"" : "" ) + span.Minutes.ToString( "D2" ) + minute +"";
		
		time.text = str;
	}

	/// <summary>
	/// Picks the window to show from entries whose first five characters are the start time and
	/// last five are the end, for example "10:00-12:00". Entries of four characters or fewer are
	/// skipped. The loop keeps the first entry whose end has not passed.
	/// </summary>
	void SetActivityTime(List<string> openTime)
	{
		DateTime stServerTime = Game.GetInstance().GetServerTime();
		for( int i=0; i < openTime.Count; i++ )
		{
			strOpenTime = openTime[i];
			if( strOpenTime.Length > 4 )
			{
				string begin = strOpenTime.Substring( 0, 5 );
				string end = strOpenTime.Substring( strOpenTime.Length - 5 );
				beginTime = Singleton<QuestManager>.GetInstance().GetFormatTime( begin );
				endTime = Singleton<QuestManager>.GetInstance().GetFormatTime( end );

				if( stServerTime <= endTime )
				{
					// When cActivityPage is 2, a window that has started while the boss is not
					// alive is skipped in favour of a later one.
					if( UIFactory.cActivityPage == 2 )
					{
						tagBossInfo boss = Singleton<QuestManager>.GetInstance().stBoss;
						if( !boss.isAlive && stServerTime > beginTime )
						{
							continue;
						}
					}
					break;
				}
			}
		}

		if( strOpenTime.Length > 4 )
		{
			// When the server time is past the end of the window the loop stopped on, the display
			// falls back to the first entry's window.
			if( stServerTime > endTime )
			{
				strOpenTime = openTime[0];
				string begin = strOpenTime.Substring( 0, 5 );	
				string end = strOpenTime.Substring( strOpenTime.Length - 5 );
				
				beginTime = Singleton<QuestManager>.GetInstance().GetFormatTime( begin );
				endTime = Singleton<QuestManager>.GetInstance().GetFormatTime( end );

				beginTime.AddDays(1);
				endTime.AddDays(1);
			}
			// With beginTime 9:05 and endTime 21:30 this yields "09:05-21:30". If the last entry
			// scanned was too short, this step is skipped and the raw text stays.
			strOpenTime = string.Format( "{0:D2}", beginTime.Hour ) +":"+ string.Format( "{0:D2}", beginTime.Minute ) +"-"+ string.Format( "{0:D2}", endTime.Hour ) +":"+ string.Format( "{0:D2}", endTime.Minute );
		}
	}

	/// <summary>
	/// Hides every slot under Item, then shows slots "I0", "I1", … one per reward id. The child
	/// sprite is renamed to the goods id so the shared OnClick4Item handler gets the id from the
	/// name. The prefab must have a slot for each reward.
	/// </summary>
	void UpdateRewardItem()
	{
		GameObject Item = base.gameObject.transform.Find("BG_Right/ActNormal/Item").gameObject;
		for( int i = 0; i < Item.transform.childCount; i++ )
		{
			Item.transform.GetChild(i).gameObject.SetActive(false);
		}
		if(rewardList != null )
		{
			for( int i = 0; i < rewardList.Count; i++ )
			{
				var itemSite = Item.transform.Find("I"+i).gameObject;

				var itemGoods = itemSite.transform.GetChild(0).GetComponent<UISprite>();
				itemGoods.spriteName = Singleton<GoodsReader>.GetInstance().FindGoods( rewardList[i] ).strImage;
				itemGoods.gameObject.name = rewardList[i] + "";
				itemSite.SetActive( true );
				UIEventListener.Get( itemSite ).onClick = CloverUtils.OnClick4Item;
			}
		}
	}

	/// <summary>
	/// Marks the selected tab with sprite "11" and all others with "10". The selection must be
	/// between 10 and 16 or the index is out of range.
	/// </summary>
	void RefreshSelect()
	{
		string name = listSelect[UIFactory.cTimeLimitActPage - 10];
		for( int i = 0; i < listSelect.Count; i++ )
		{
			string node = "BG_Left/Panel/Grid/"+ listSelect[i] +"/Background";
			if(  listSelect[i] == name )
			{
				data.GetUIObject(node).GetComponent<UISprite>().spriteName = "11";
				continue;
			}
			data.GetUIObject(node).GetComponent<UISprite>().spriteName = "10";
		}
	}
	
	/// <summary>
	/// Resets the shared state, hides every panel and then shows the single one for the selection.
	/// Pages 10 and 11 also set isHideTips. Page 14 has no branch of its own and uses the generic
	/// panel.
	/// </summary>
	void Refresh()
	{
		RefreshSelect();
		RefreshMark();
		bUpdateHappyGift = false;
		NetManager.getInstance().isHideTips = false;
		
		furyRoll.SetActive(false);
		furyMarch.SetActive(false);
		actNormal.SetActive(false);		
		moneyGod.SetActive(false);
		chargeReturnPage.SetActive( false );
		chargeRank.SetActive( false );	
		HuanhuanLePage.SetActive( false );
		
		if( UIFactory.cTimeLimitActPage == 10 )
		{
			furyRoll.SetActive(true);
			NetManager.getInstance().isHideTips = true;
		}
		else if( UIFactory.cTimeLimitActPage == 11 )
		{
			moneyGod.SetActive(true);
			NetManager.getInstance().isHideTips = true;
		}
		else if( UIFactory.cTimeLimitActPage == 12 )
		{
			furyMarch.SetActive(true);
		}
		else if( UIFactory.cTimeLimitActPage == 13 ) // 幻化了
		{
			HuanhuanLePage.SetActive(true);
			RefreshHuanHuanLe();
		}
		else if( UIFactory.cTimeLimitActPage == 15 )
		{
			chargeReturnPage.SetActive( true );
			chargeReturn.Refresh();
		}
		else if( UIFactory.cTimeLimitActPage == 16 )
		{
			chargeRank.SetActive( true );
			
			chargeRank.Refresh();
		}
		else
		{
			actNormal.SetActive(true);
			// rewardList is set before the activity lookup, so with a missing activity the panel
			// is visible but labels and reward slots keep their previous content.
			rewardList = Singleton<ActivityRewardReader>.GetInstance().GetActRewardList( UIFactory.cTimeLimitActPage );
			tagActivity activity = Singleton<QuestManager>.GetInstance().FindActivity( UIFactory.cTimeLimitActPage );
			if(activity == null)
			{
				return;
			}
			SetActivityTime(activity.openTime); 

			// ShowSelect runs before the time label is written; on page 14 Update replaces that
			// text with the countdown each frame.
			ShowSelect();
			
			UpdateRewardItem();
			
			actName.text = activity.strTitle;
			actDesc.text = StringUtil.GetInstance().GetString( 14, 805 ) +"        "+ activity.strDesc;
			time.text = StringUtil.GetInstance().GetString( 14, 806 ) + strOpenTime;
		}
	}

	/// <summary>
	/// Toggles each tab's "Status" child: FuryMarch when open with free march times, LuckyRoll when
	/// open with furyTimes &gt; 0, yingcaishen when open with gamebleTimes &gt; 0, and ChargeReturn
	/// when a charge reward is waiting. Other tabs are not touched here.
	/// </summary>
	public void RefreshMark()
	{
		bool b = false;
		//检查马桶红点
		b = false;
		if(Singleton<QuestManager>.GetInstance().IsTagActivityOpen(Activity_Type.Activity_March)
		   && Singleton<QuestManager>.GetInstance().HasFreeMarchTimes())//是否开放中，要have free time
		{//有免费次数，
			b = true;
		}
		ListActivityBtn[2].transform.Find("Status").gameObject.SetActive(b);

		//金元宝红点
		b = false;
		
		if(Singleton<QuestManager>.GetInstance().IsTagActivityOpen(Activity_Type.Activity_LuckyRoll)	//检查是否开放着
		   && Game.GetInstance().mainShape.furyTimes > 0)//且有次数
		{
			b = true;
		}
		ListActivityBtn[0].transform.Find("Status").gameObject.SetActive(b);
		
		//招财神红点
		b = false;
		
		if(Singleton<QuestManager>.GetInstance().IsTagActivityOpen(Activity_Type.Activity_yingcaishen)	//检查是否开放着
		   && Game.GetInstance().mainShape.gamebleTimes > 0)//且有次数
		{
			b = true;
		}
		
		ListActivityBtn[1].transform.Find("Status").gameObject.SetActive(b);

		//充值返利红点
		b = false;

		if( Singleton<LTActivityData>.GetInstance().HadChargeReward2Get() )
			b = true;

		ListActivityBtn[5].transform.Find("Status").gameObject.SetActive(b);
	}
	
	/// <summary>
	/// Forwards the per-frame tick to every sub-page whether shown or not, then updates the
	/// countdown.
	/// </summary>
	void Update()
	{
		furyRoll.Update();
		moneyGod.Update();
		furyMarch.Update();
		chargeReturn.Update();
		chargeRank.Update();

		UpdateHappyGiftEndingTime();
	}

	/// <summary>
	/// Shows or hides each tab from a bit of uActivityConfig or from an activity-open check,
	/// checked in page order 10 to 16. The first shown tab becomes setBtn. If the current
	/// selection's tab is hidden, the selection moves there, or to 10 when no tab is shown.
	/// </summary>
	void UpdateActivityBtn()
	{
		bool changBtn = false;
		byte setBtn = 10;
		
		bool find = false;
		
		//判断是否启动免费战招活动时间
		if ( ( Game.GetInstance().uActivityConfig & 1u ) > 0 )
		{
			if ( !find )
			{
				find = true;
				setBtn = 10;
			}
			ListActivityBtn[0].SetActive( true );
		}
		else
		{
			ListActivityBtn[0].SetActive( false );
			if ( 10 == UIFactory.cTimeLimitActPage )
			{
				changBtn = true;
			}
		}

		//判断是否启动财神到
		if ( ( Game.GetInstance().uActivityConfig & 2u ) > 0 )
		{
			if ( !find )
			{
				find = true;
				setBtn = 11;
			}
			ListActivityBtn[1].SetActive( true );
		}
		else
		{
			ListActivityBtn[1].SetActive( false );
			if ( 11 == UIFactory.cTimeLimitActPage )
			{
				changBtn = true;
			}
		}

		//判断是否启动押镖车
		if ( ( Game.GetInstance().uActivityConfig & 2048u ) > 0 )
		{
			if ( !find )
			{
				find = true;
				setBtn = 12;
			}
			ListActivityBtn[2].SetActive( true );
		}
		else
		{
			ListActivityBtn[2].SetActive( false );
			if ( 12 == UIFactory.cTimeLimitActPage )
			{
				changBtn = true;
			}
		}
		
		//判断是否启动幻化了
		if ( ( Game.GetInstance().uActivityConfig & 4096u ) > 0 )
		{
			if ( !find )
			{
				find = true;
				setBtn = 13;
			}
			ListActivityBtn[3].SetActive( true );
		}
		else
		{
			ListActivityBtn[3].SetActive( false );
			if ( 13 == UIFactory.cTimeLimitActPage )
			{
				changBtn = true;
			}
		}
		
		//圣诞节活动
		if ( Singleton< QuestManager >.GetInstance().IsTagActivityOpen( Activity_Type.Activity_HappyGift ) )
		{
			if( !find )
			{
				find = true;
				setBtn = 14;
			}

			ListActivityBtn[ 4 ].SetActive( true );
		}
		else
		{
			ListActivityBtn[4].SetActive(false);
			if ( 14 == UIFactory.cTimeLimitActPage )
			{
				changBtn = true;
			}
		}
		
		//充值返利
		if( Singleton<LTActivityData>.GetInstance().IsChargeReturnActOpen() )
		{
			if( !find )
			{
				find = true;
				setBtn = 15;
			}
			
			ListActivityBtn[ 5 ].SetActive( true );
		}
		else
		{
			ListActivityBtn[ 5 ].SetActive( false );
			if ( 15 == UIFactory.cTimeLimitActPage )
			{
				changBtn = true;
			}
		}
		
		//充值排行榜
		if( Singleton<QuestManager>.GetInstance().IsTagActivityOpen( Activity_Type.Activity_Paihangbang ) )
		{
			if( !find )
			{
				find = true;
				setBtn = 16;
			}
			
			ListActivityBtn[ 6 ].SetActive( true );
		}
		else
		{
			ListActivityBtn[ 6 ].SetActive( false );
			if ( 16 == UIFactory.cTimeLimitActPage )
			{
				changBtn = true;
			}
		}

		if( changBtn )
		{
			UIFactory.cTimeLimitActPage = setBtn;
		}

		// Stacks shown tabs from y = 0 down in steps of 95; with tabs 0, 2 and 5 shown, they land
		// at 0, -95 and -190, and hidden ones keep their positions.
		int num = 0;
		for( int i=0, imax=ListActivityBtn.Count; i<imax; i++ )
		{
			if( ListActivityBtn[i].activeSelf )
			{
				ListActivityBtn[i].transform.localPosition = new Vector3(0, num, 0);
				num-=95;
			}
		}
	}

	/// <summary>
	/// /幻化了
	/// </summary>
	void RefreshHuanHuanLe()
	{
		// 如果尚未创建列表
		if(HuanhuanLeItemList.Count == 0)
		{
			// Runs only on the first call: one row per entry of GetCHHLItemList. The row count is
			// fixed after that, and later calls only reposition the grid.
			UnityEngine.GameObject goGrid = HuanhuanLeList.transform.FindChild("Grid_Right").gameObject;
			if (goGrid)
			{
				int lineC = Singleton<HuanHuanLeDate>.GetInstance().GetCHHLItemList().Count;
				for (int i = 0; i < lineC; i++)
				{
					UnityEngine.GameObject template = ResourcesManager.GetInstance().Load("UI/Activity/huanhuanle") as UnityEngine.GameObject;
					textManager.InitText(template);
					UnityEngine.GameObject goNew = NGUITools.AddChild(goGrid, template);
									
					HuanhuanLeItemList.Add(goNew);
					
					// 填充按钮ID
					SelectDKGuidList.Add(Guid.Empty);
					
					// 填充刷新按钮
					UnityEngine.GameObject goRefreshBtn = goNew.transform.FindChild("RefreshTargeBtn").gameObject;
					if (goRefreshBtn)
					{
						// Each button is renamed to its row index so the handlers can recover the
						// row with int.Parse(obj.name).
						goRefreshBtn.name = i.ToString();
						UIEventListener.Get(goRefreshBtn).onClick = OnRefreshTargeBtn;
					}		
					
					// 选择source按钮
					UnityEngine.GameObject goSelectSrcBtn = goNew.transform.FindChild("SelectSrcBtn").gameObject;
					if (goSelectSrcBtn)
					{
						goSelectSrcBtn.name = i.ToString();
						UIEventListener.Get(goSelectSrcBtn).onClick = OnSelectSrcBtn;
					}
					
					// 填充确认按钮
					UnityEngine.GameObject goSureBtn = goNew.transform.FindChild("SureBtn").gameObject;
					if (goSureBtn)
					{
						goSureBtn.name = i.ToString();
						UIEventListener.Get(goSureBtn).onClick = OnSureBtn;
					}
				}
				UIGrid grid = goGrid.GetComponent<UIGrid>();
				grid.repositionNow = true;
			}
			
		}
		else
		{
			// Rows already exist; only a grid reposition is requested before the contents are
			// refilled.
			UnityEngine.GameObject goGrid = HuanhuanLeList.transform.FindChild("Grid_Right").gameObject;
			if (goGrid)
			{
				UIGrid grid = goGrid.GetComponent<UIGrid>();
				grid.repositionNow = true;
			}	
		}
		
		// 刷新列表
		RefreshHuanHuanList();
	}
	
	/// <summary>
	/// Refills every built row from HuanHuanLeDate entry i.
	/// </summary>
	public void RefreshHuanHuanList()
	{
		// 刷新所有列表
		int lineC = HuanhuanLeItemList.Count;
		for (int i = 0; i < lineC; i ++)
		{
			FillHuanHunListItem( HuanhuanLeItemList[i], i );
		}
	}
	
	/// <summary>
	/// Refills one row; indexes at or past the row count are ignored.
	/// </summary>
	private void RefreshHuanHuanItem(int Pos)
	{
		// 刷新一条列表
		if (HuanhuanLeItemList.Count > Pos)
		{
			FillHuanHunListItem(HuanhuanLeItemList[Pos], Pos);
		}
	}
	
	/// <summary>
	/// Fills one row from data entry Pos. A missing target, source or needed goods ends the fill
	/// early, and the rest of the row keeps its previous content.
	/// </summary>
	private void FillHuanHunListItem(GameObject Item, int Pos)
	{
		HuanHuanLeDate.CHHLItem ApprItem = Singleton<HuanHuanLeDate>.GetInstance().GetHHLItem(Pos);
		if (null != ApprItem)
		{
			Goods tarGoods = Singleton<GoodsReader>.GetInstance().FindGoods(ApprItem.TrgGoods);
			if ( null == tarGoods )
			{
				return;
			}
			// 填充幻化类型
			SetHuanHuanType(Item, tarGoods);
			
			// 填充预结果物品图标
			UnityEngine.GameObject goTarGet = Item.transform.FindChild("TarHead").gameObject;
			goTarGet.GetComponent<UISprite>().spriteName = tarGoods.strImage;
			// Child objects are named after goods ids so the shared OnClick4Item handler gets the
			// id from the clicked item's label.
			goTarGet.transform.GetChild(0).name = ApprItem.TrgGoods.ToString();
			UIEventListener.Get( goTarGet ).onClick = CloverUtils.OnClick4Item;
			
			// 填充源物品图标
			Goods srcGoods = Singleton<GoodsReader>.GetInstance().FindGoods(ApprItem.ScrGoods);
			if ( null == srcGoods )
			{
				return;
			}
			
			UnityEngine.GameObject goSrc = Item.transform.FindChild("SrcHead").gameObject;
			goSrc.SetActive(true);
			goSrc.GetComponent<UISprite>().spriteName = srcGoods.strImage;
			
			UnityEngine.GameObject goSrcLabel = goSrc.transform.GetChild(0).gameObject;
			goSrcLabel.name = ApprItem.ScrGoods.ToString();
			UIEventListener.Get( goSrc ).onClick = CloverUtils.OnClick4Item;
			
			uint uTotalNum = Game.GetInstance().mainShape.GetGoodsTotalNum(ApprItem.ScrGoods);
			
			// The source needs exactly one piece: the owned count is white when at least one is
			// owned and red otherwise, and the "/1" always follows in white.
			if (1 <= uTotalNum)
			{
				goSrcLabel.GetComponent<UILabel>().text = "[ffffff]" + CloverUtils.FormatShow(uTotalNum).Substring(1) + "/1";
			}
			else
			{
				goSrcLabel.GetComponent<UILabel>().text = "[ff0000]" + CloverUtils.FormatShow(uTotalNum).Substring(1) + "[ffffff]/1";
			}
			
			
			
			// Both helper slots are hidden first; only a list of exactly one or two entries turns
			// one of them back on, so any other count shows neither.
			Item.transform.FindChild("SurHead_1").gameObject.SetActive(false);
			Item.transform.FindChild("SurHead_2").gameObject.SetActive(false);
			//填充辅助材料1数量
			if (ApprItem.NeedGoodsList.Count == 1)
			{
				Item.transform.FindChild("SurHead_1").gameObject.SetActive(true);
				
				Goods needGoods = Singleton<GoodsReader>.GetInstance().FindGoods(ApprItem.NeedGoodsList[0].Index);
				if ( null == needGoods )
				{
					return;
				}
				UnityEngine.GameObject goNeedGoodsLabel1 = Item.transform.FindChild("SurHead_1").gameObject.transform.FindChild("SurHead_1_1").gameObject;
				goNeedGoodsLabel1.GetComponent<UISprite>().spriteName = needGoods.strImage;
				
				UnityEngine.GameObject goNeedLabel1 = goNeedGoodsLabel1.transform.GetChild(0).gameObject;
				goNeedLabel1.name = ApprItem.NeedGoodsList[0].Index.ToString();
				UIEventListener.Get( goNeedGoodsLabel1 ).onClick = CloverUtils.OnClick4Item;
				
				uint uNeedTotalNum = Game.GetInstance().mainShape.GetGoodsTotalNum(ApprItem.NeedGoodsList[0].Index);
				
				// The owned amount turns red when below the required uNum; the slash and the
				// requirement are always white.
				if(uNeedTotalNum >= ApprItem.NeedGoodsList[0].uNum)
				{
					goNeedLabel1.GetComponent<UILabel>().text = "[ffffff]" + CloverUtils.FormatShow(uNeedTotalNum).Substring(1) + "/" + CloverUtils.FormatShow(ApprItem.NeedGoodsList[0].uNum).Substring(1);
				}
				else
				{
					goNeedLabel1.GetComponent<UILabel>().text = "[ff0000]" + CloverUtils.FormatShow(uNeedTotalNum).Substring(1) + "[ffffff]/" + CloverUtils.FormatShow(ApprItem.NeedGoodsList[0].uNum).Substring(1);
				}
				
			} 
			else if (ApprItem.NeedGoodsList.Count == 2)
			{
				Item.transform.FindChild("SurHead_2").gameObject.SetActive(true);
				for (int i = 0; i < 2; i++)
				{
					Goods needGoods = Singleton<GoodsReader>.GetInstance().FindGoods(ApprItem.NeedGoodsList[i].Index);
					if ( null == needGoods )
					{
						return;
					}
					UnityEngine.GameObject goNeedGoodsLabel = Item.transform.FindChild("SurHead_2").gameObject.transform.FindChild("SurHead_2_" + (i+1).ToString()).gameObject;
					goNeedGoodsLabel.GetComponent<UISprite>().spriteName = needGoods.strImage;
					
					UnityEngine.GameObject goNeedLabel = goNeedGoodsLabel.transform.GetChild(0).gameObject;
					goNeedLabel.name = ApprItem.NeedGoodsList[i].Index.ToString();
					UIEventListener.Get( goNeedGoodsLabel ).onClick = CloverUtils.OnClick4Item;
					
					uint uNeedTotalNum = Game.GetInstance().mainShape.GetGoodsTotalNum(ApprItem.NeedGoodsList[i].Index);
					
					if(uNeedTotalNum >= ApprItem.NeedGoodsList[i].uNum)
					{
						goNeedLabel.GetComponent<UILabel>().text = "[ffffff]" + CloverUtils.FormatShow(uNeedTotalNum).Substring(1) + "/" + CloverUtils.FormatShow(ApprItem.NeedGoodsList[i].uNum).Substring(1);
					}
					else
					{
						goNeedLabel.GetComponent<UILabel>().text = "[ff0000]" + CloverUtils.FormatShow(uNeedTotalNum).Substring(1) + "[ffffff]/" + CloverUtils.FormatShow(ApprItem.NeedGoodsList[i].uNum).Substring(1);
					}
				}
			}
			
			// 填充剩余次数
			Item.transform.FindChild("number").gameObject.GetComponent<UILabel>().text = ApprItem.LastCount.ToString();
			
			// 填充所需消耗
			Item.transform.FindChild("NeedNumber").gameObject.GetComponent<UILabel>().text = ApprItem.uRefreshMoney.ToString();
		}
	}
	
	/// <summary>
	/// The label is the quality text, then the type text, then the fixed suffix from entry 2100.
	/// Without debris data or its output goods, only the suffix is shown.
	/// </summary>
	private void SetHuanHuanType(GameObject item, Goods goods)
	{
		string stPinzhi = "";
		string stQuality = "";
		string stApprox = StringUtil.GetInstance().GetString(14, 2100);
		
		// 获取吃碎片的配置
		DebrisData DData = Singleton<DebrisDataReader>.GetInstance().GetDebrisData(goods.dwIndex);
		if (null != DData)
		{
			Goods proGoods = Singleton<GoodsReader>.GetInstance().FindGoods(DData.outputGoodsID);
			if (null != proGoods)
			{
				// 获得物品品种
				int iQuality = (int)proGoods.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_QUALITY).lValue1;
				stPinzhi = string.Format( StringUtil.GetInstance().GetString(14, 2101), CloverUtils.ArabicNo2ChineseNo(iQuality));
				
				// Output goods of bType 9 use text 2103; all others use 2102.
				uint uPropInex = 2102;
				if (proGoods.bType == 9)
				{
					uPropInex = 2103;
				}
				stQuality = StringUtil.GetInstance().GetString(14, uPropInex);
			}
		}
		
		item.transform.Find("HuanType").GetComponent<UILabel>().text = stPinzhi + stQuality + stApprox;
	}
	
	/// <summary>
	/// /刷新预期目标按钮响应
	/// </summary>
	/// <param name="obj"></param>
	private void OnRefreshTargeBtn(GameObject obj)
	{
		SendMsgHuanUpdate(int.Parse(obj.name));
	}
	
	/// <summary>
	/// /选择源物品按钮响应
	/// </summary>
	/// <param name="obj"></param>
	private void OnSelectSrcBtn(GameObject obj)
	{
		// 重置选择灵魂界面
		ResetDKDate();
		
		// 打开选择灵魂界面
		HuanHuanDKPage.SetActive(true);

		SelectHuanhuanLeItemIndex = int.Parse( obj.name );
		
		// 刷新列表
		RefreshDKList();
	}
	
	/// <summary>
	/// /确认按钮响应
	/// </summary>
	/// <param name="obj"></param>
	private void OnSureBtn(GameObject obj)
	{
		SendMsgHuan(int.Parse(obj.name));
	}
	
	/// <summary>
	/// /刷新灵魂选择列表
	/// </summary>
	private void RefreshDKList()
	{
		// 随机数生成
		System.Random random = new System.Random();
		
		random.Next(0, 50);
		
		// 清空原有列表
		foreach (GameObject obj in SuiPianListLine)
			Destroy( obj );

		bool bNew = true;
		int ii=0, j=-1;
		GameObject Line = null;

		// 添加背包中所有灵魂到列表
		Dictionary<System.Guid, tagGoods>.ValueCollection valueC = Game.GetInstance().mainShape.m_mapPackage.Values;
		foreach (tagGoods _goods in valueC)
		{
			if ( _goods.goods.bType == 5 )
			{
				if (bNew || ii%3 == 0)
				{
					Line = GetNewDKLine();
					j++;
					bNew = false;
				}

				// 填充灵魂项信息
				RefreshDKItem(Line, ii%3, _goods);
				ii++;
			}
		}
		
		// 更新大小
		Invoke( "UpdateListPosition", 0.2f );
	}
	
	/// <summary>
	/// / 重新排列灵魂列表并复位滚动位置
	/// </summary>
	private void UpdateListPosition()
	{
		UIGrid grid = HuanHuanDKList.GetComponent<UIGrid>();
		grid.repositionNow = true;
		HuanHuanDKList.transform.parent.gameObject.GetComponent<UIScrollView>().ResetPosition();
	}
	
	/// <summary>
	/// / 填充选择的灵魂物品
	/// </summary>
	/// <param name="goods"></param>
	private void RefreshDKItem(UnityEngine.GameObject Line, int Pos, tagGoods goods)
	{
		// 选择物品
		UnityEngine.GameObject goItem = Line.transform.FindChild("Item" + Pos.ToString()).gameObject;
		goItem.transform.FindChild("Num").gameObject.SetActive(true);
		goItem.transform.FindChild("Num").gameObject.GetComponent<UILabel>().text = goods.nNum.ToString();
		goItem.transform.FindChild("Background").gameObject.GetComponent<UISprite>().spriteName = goods.goods.strImage;

		UIEventListener.Get( goItem ).onClick = OnItemSelect;
		goItem.name = goods.guid.ToString();
	}
	
	/// <summary>
	/// / 新建灵魂列表的一行
	/// </summary>
	/// <returns></returns>
	private UnityEngine.GameObject GetNewDKLine()
	{
		// 模板生成项
		UnityEngine.GameObject template = ResourcesManager.GetInstance().Load("UI/Activity/GoodsLine") as UnityEngine.GameObject;
		UnityEngine.GameObject goNew = NGUITools.AddChild(HuanHuanDKList, template);
		goNew.transform.localPosition = new Vector3(0, 0, -2);
		
		SuiPianListLine.Add(goNew);
		
		return goNew;
	}
	
	
	/// <summary>
	/// / 隐藏一行的项字段
	/// </summary>
	/// <param name="LineObj"></param>
	private void HideLineItem(UnityEngine.GameObject LineObj)
	{
		for (int i = 0; i < 3; i ++)
		{
			UnityEngine.GameObject go = LineObj.transform.FindChild("Item" + i.ToString()).gameObject;
			go.SetActive(false);
		}
	}
	
	/// <summary>
	/// /选择物品
	/// </summary>
	/// <param name="go"></param>
	private void OnItemSelect(GameObject go)
	{
		// 设置相关按钮
		if (null != SelectDKItem)
		{
			// 删除选择项背景图
			SelectDKItem.transform.FindChild("Selected").gameObject.SetActive(false);
		}
		
		SelectDKItem = go;
		SelectDKItem.transform.FindChild("Selected").gameObject.SetActive(true);
		
		SelectDKGuid = new System.Guid( go.name );
	}
	
	/// <summary>
	/// / 刷新原有物品头像
	/// </summary>
	/// <param name="goodsid"></param>
	private void RefreshSrcImage(System.Guid goodsGuid, int LineNum)
	{
		// 设置头像
		tagGoods goods = Game.GetInstance().mainShape.FindGoods( goodsGuid );
		if ( null != goods )
		{
			HuanhuanLeItemList[LineNum].transform.FindChild("SrcHead").gameObject.SetActive(true);
			HuanhuanLeItemList[LineNum].transform.FindChild("SrcHead").gameObject.GetComponent<UISprite>().spriteName = goods.goods.strImage;
			SelectDKGuidList[LineNum] = goodsGuid;
			
			return;
		}
		
		HuanhuanLeItemList[LineNum].transform.FindChild("SrcHead").gameObject.SetActive(false);
		return;
	}
	
	/// <summary>
	/// Calls RefreshSrcImage for the same row once per package item of bType 5, so the row ends
	/// showing the last such item enumerated.
	/// </summary>
	private void RefreshSrcImageEx(int LineNum)
	{
		// 设置头像
		Dictionary<System.Guid, tagGoods>.ValueCollection valueC = Game.GetInstance().mainShape.m_mapPackage.Values;
		foreach (tagGoods _goods in valueC)
		{
			if ( _goods.goods.bType == 5 )
			{
				RefreshSrcImage(_goods.guid, LineNum);
			}
		}
	}
	
	/// <summary>
	/// Passes the row index to HuanHuanLeDate as the confirm request for that row.
	/// </summary>
	private void SendMsgHuan(int Line)
	{
		Singleton<HuanHuanLeDate>.GetInstance().SendSureBrnMag(Line);
	}
	
	/// <summary>
	/// Passes the row index to HuanHuanLeDate as the refresh request for that row.
	/// </summary>
	private void SendMsgHuanUpdate(int Line)
	{
		Singleton<HuanHuanLeDate>.GetInstance().SendRefreshMsg(Line);
	}
	
	/// <summary>
	/// /退出选择灵魂
	/// </summary>
	private void ResetDKDate()
	{
		SelectHuanhuanLeItemIndex = 0;
		SelectDKGuid = System.Guid.Empty;
		SelectDKItem = null;
	}
}

}
