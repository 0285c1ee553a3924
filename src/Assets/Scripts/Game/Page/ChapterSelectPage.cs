/*
 * Builds one clickable item per chapter and turns a globe camera rig about X toward the chosen
 * chapter's angle. It also opens a dungeon page for that chapter in normal mode (T0) or the other
 * mode (T1). InitPage must run first: it fills dic and list, finds the globe and creates the
 * hidden DungeonPage. A chapter click sets chapterID and calls GlobeRotateTo, which stores from/to
 * angles, direction and overshoot and raises m_bRotate. Update then plays an overshoot pass
 * followed by a slowing spring-back, and other chapter clicks are ignored until it ends.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CalriVex{

public class ChapterSelectPage : UIPage{
	public const float initX=50;
	/// <summary>
	/// Angle bounds for GlobeRotateTo: a move turns directly only when both ends lie below x or
	/// both lie above y; otherwise its direction is reversed and one end is shifted by 360.
	/// </summary>
	private Vector2 restrictedZone=new Vector2(-299,-268);
	/// <summary>
	/// Move span that yields a 10-degree overshoot, so a 100-degree move overshoots by 5.
	/// </summary>
	private const float maxLength=200;
	
	public float maxSpringSpeed=3;
	/// <summary>
	/// Subtracted from speed4Spring every frame of the spring phase, which has a floor of 0.1.
	/// </summary>
	public float offset4Spring=0.07f;
	
	private Dictionary<int,ChapterData> dic = new Dictionary<int, ChapterData>();
	private List<GameObject> list = new List<GameObject>();
	private bool m_bRotate=false;
	/// <summary>
	/// Rotation direction, -1 or 1 once a rotation has been set up; it starts at 0.
	/// </summary>
	private int op;
	/// <summary>
	/// -1 means no chapter is selected, and Update then leaves the scroll bar alone.
	/// </summary>
	private int chapterID = -1;
	/// <summary>
	/// Dungeon that OpenDungeonPage jumps to when isSelfFight is set.
	/// </summary>
	private int tardungeonId;
	private Vector3 m_vecTo;
	private Vector3 m_vecFrom;
	public float speed=0.9f;
	private float timer;
	private float offset=0;
	private float timer4Spring;
	private float speed4Spring;
	
	private UIScrollBar scrollBar;
	public UIGrid grid;
	private GameObject globe;	
	private DungeonPage page;
	public bool isSelfFight=false;
	private UILabel chapterDec;
	
	//window title
	public GameObject T0;
	public GameObject T1;
	
	//normal or capture own dungeon
	private bool normal=true;
	
	/// <summary>
	/// Last clicked item; its Selected marker is hidden on the next click.
	/// </summary>
	GameObject oldChapter=null;

	public ChapterSelectPage(){
		speed4Spring=maxSpringSpeed;
	}

	/// <summary>
	/// Each item is named with its chapter id so click handlers can parse it back. Elsewhere
	/// list[chapterID-1] and grid child i are treated as matching the i-th dictionary entry, so ids
	/// are expected in order from 1.
	/// </summary>
	public override void InitPage(){
        data.InitDM(this.gameObject);
		scrollBar=data.GetUIElem<UIScrollBar>("ScrollBar");
		grid=data.GetUIElem<UIGrid>("Grid");
		chapterDec=data.GetUIElem<UILabel>("ChapterDes");
		dic = Singleton<ChapterDataReader>.GetInstance().GetDic();
		foreach (ChapterData data in dic.Values) {
			UnityEngine.Object tempObj=ResourcesManager.GetInstance().Load("UI/Dungeon/ChapterItem");
			GameObject chapterObj=tempObj as GameObject;
			chapterObj=NGUITools.AddChild(grid.gameObject, chapterObj);
			chapterObj.name = data.id + "";
			
			//init icon
			UISprite chapterBkSprite = chapterObj.transform.Find("Title").GetComponent<UISprite>();
			chapterBkSprite.spriteName = data.icon;
			chapterBkSprite.MakePixelPerfect();
			
			//add event-delegate
			UIEventListener listerner= UIEventListener.Get(chapterObj);
			listerner.onClick = OnChapterClick;
			
			list.Add(chapterObj);
			//has new chapter
			if (Game.GetInstance().mainShape.HasNewChapter(data.id)) {
				chapterObj.transform.Find("New").gameObject.SetActive(true);
			}
			if (!Game.GetInstance().mainShape.HasChapter(data.id)) {
				chapterObj.transform.Find("Locked").gameObject.SetActive(true);
			}
		}
		UpdateAllRewardStates();
		
		T0 = data.GetUIObject ("T0");
		T1 = data.GetUIObject ("T1");
		UIEventListener.Get(T0).onClick = OnClick;	
		UIEventListener.Get(T1).onClick = OnClick;	
		
		// close
		UIEventListener.Get (data.GetUIObject ("Close")).onClick = OnClick;
		
		// in
		UIEventListener.Get (data.GetUIObject ("Enter")).onClick = OnClick;
		
		globe = GameObject.Find ("Camera_GRP");
		// m_vecTo is set to the same starting tilt so the rotation state agrees with the globe
		// before any click.
		globe.transform.eulerAngles = new Vector3 (initX,0,0);
		m_vecTo = new Vector3(initX,0,0);
		
		// Created once and kept hidden until Enter opens it.
		page = UIFactory.Creator<DungeonPage>("UI/Dungeon/", "DungeonPage", true, true, false);
		page.gameObject.SetActive(false);

	}
	
	public override void DestroyPage(){
		if (null != page) {
			page.DestroyPage();
		}

		Destroy (this.gameObject);
	}

	private void OnClick(GameObject go){
		
		// Close clears the selection and the fight flag, destroys both pages and refreshes the
		// main UI notice marks.
		if("Close" == go.name){			
			chapterID = -1;
			isSelfFight = false;
			DestroyPage();
			Game.GetInstance().Return2Scene(true);
			if(Game.GetInstance().mainUI)
			{
				Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.ACHIEVEMENT_MARK);
				Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.ACTIVITY_MARK);
				Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.REWARD_MARK);
				Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.TROOP_MARK);
				Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.QUEST_MARK);
				Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.PLAYER_MARK);
				Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.PACKAGE_MARK);
				Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.HIRE_MARK);
				Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.ADJUTANT_MARK);
				Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.BORDERLANDS_MARK);
			}
		}else if("Enter" == go.name){	
			OpenDungeonPage();
		}else if("T0"==go.name){
			normal=true;
			SetTitleView(T0,T1);
		}else if("T1"==go.name){
			normal=false;
			SetTitleView(T1,T0);
			T1.transform.Find("New").gameObject.SetActive(false);
		}
	}

	/**
	 * click chapters
	 */
	private void  OnChapterClick(GameObject go){
		
		// Blocks new targets so from/to are not replaced while Update is animating.
		if (m_bRotate) {
			return;	
		}
		
		int id=int.Parse(go.name);
		
		if(null != oldChapter){
			oldChapter.transform.Find("Selected").gameObject.SetActive(false);
		}
		go.transform.Find("Selected").gameObject.SetActive(true);
		
		oldChapter=go;
		
		// Clicking the current chapter again only moves the Selected marker and refreshes the
		// description, without rotating.
		if (!m_bRotate && id != chapterID) {
			chapterID = id;
			
			//set background image
			for(int i=0;i<list.Count;i++){
				if(list[i].name==go.name){
					UISprite chapterBkSprite = go.transform.Find("Background").GetComponent<UISprite>();
					chapterBkSprite.spriteName= "04";
					chapterBkSprite.MakePixelPerfect();
				}else{
					UISprite chapterBkSprite	= list[i].transform.Find("Background").GetComponent<UISprite>();
					if(normal){
						chapterBkSprite.spriteName="03";
					}else{
						chapterBkSprite.spriteName="02";	
					}
					chapterBkSprite.MakePixelPerfect();
				}
			}
			AudioContorller.GetInstance().Play("Audio/Effect/diqiuzhuandong");
			GlobeRotateTo(dic[chapterID].rotation);
		
		}
		UpdateChapterDec();
	}
	
	/// <summary>
	/// chapterID must be a key in dic. T1's New badge follows HasNewChapter for the selected
	/// chapter.
	/// </summary>
	private void UpdateChapterDec(){
		chapterDec.text=dic[chapterID].desc;	
		
		if(Game.GetInstance().mainShape.HasNewChapter(chapterID)){
			T1.transform.Find("New").gameObject.SetActive(true);
		}else{
			T1.transform.Find("New").gameObject.SetActive(false);	
		}
	}
	
	//G1 should be clicked 
	//G1 is normal
	//G2 is practice,but in initial,the G1 is right
	//every click would change them . as a tag
	private void SetTitleView(GameObject G1,GameObject G2){
		// G1 gets the highlighted tab sprite "06_1" and G2 the plain "06"; all items are then
		// repainted for the current mode.
		G1				.transform.Find("Background").GetComponent<UISprite>().spriteName="06_1";
		G1				.transform.Find("Background").GetComponent<UISprite>().MakePixelPerfect();
		G2				.transform.Find("Background").GetComponent<UISprite>().spriteName="06";
		G2				.transform.Find("Background").GetComponent<UISprite>().MakePixelPerfect();

		//set background image
		for(int i=0,l=list.Count;i<l;i++){
			if(normal){
				list[i].transform.Find("Background").GetComponent<UISprite>().spriteName="03";
			}else{
				list[i].transform.Find("Background").GetComponent<UISprite>().spriteName="02";	
			}
			list[i].transform.Find("Background").GetComponent<UISprite>().MakePixelPerfect();
		}
		
		if(normal){
			Go2QuestDungeon ();
		}else{
			// lcdList[0] holds a chapter id, used here as a 1-based position in list.
			OnChapterClick(list[Game.GetInstance().mainShape.lcdList[0]-1]);	
		}
	}
	
	/**
	 * 地球方式旋转
	 */
	private void GlobeRotateTo(Vector3 vec){
		timer = 0;
		timer4Spring=0;
		
		m_vecTo = vec;
		// Example: start 50 becomes -310 (Unity reports 0..360). With target -280, op is first 1.
		// The ends straddle the zone, so op flips to -1 and from becomes 50. Offset is
		// 10*-1*(330/200) = -16.5, so the globe overshoots to -296.5 and springs back to -280.
		m_vecFrom = globe.transform.eulerAngles;
		
		// Positive readings are moved below zero so they compare with the negative chapter angles.
		if(m_vecFrom.x>0){
			m_vecFrom=new Vector3(m_vecFrom.x-360,0,0);
		}

		if (m_vecFrom.x > m_vecTo.x) {
			op=-1;
		}else if(m_vecFrom.x < m_vecTo.x){
			op=1;
		}

		// restrict rotate
		if(m_vecFrom.x < restrictedZone.x && m_vecTo.x < restrictedZone.x){
		}else if(m_vecFrom.x > restrictedZone.y && m_vecTo.x > restrictedZone.y){
		}else{
			op=-op;
			if(-1==op){
				m_vecFrom.x=360+m_vecFrom.x;
			}else if(1==op){
				m_vecTo.x=360+m_vecTo.x;
			}
		}
		
		// op is still 0 only if no direction was ever chosen, and then no rotation starts.
		if(0==op){
			return;	
		}
		// The overshoot points the way of travel and grows with distance.
		offset=10*op*(Mathf.Abs(m_vecTo.x-m_vecFrom.x)/maxLength);
		
		Debug.Log("from:"+m_vecFrom+" to:"+m_vecTo+" offset:"+offset);
		
		m_bRotate = true;
	}
	
	private void OpenDungeonPage(){

		// Entry is refused when the chapter has no dungeons for this mode, unless thereisnospoon
		// is set. The tip then names a dungeon whose id is chapter*1000 plus 115 or 215.
		if(Game.GetInstance().mainShape.GetDungeonCountByChapterID (chapterID,normal)<=0 && !Game.GetInstance().thereisnospoon){
			string str=StringUtil.GetInstance().GetString(11, 95);
			int dunId=0;
			
			if(normal){
				int newChapter=chapterID-1;
				// Chapter 3 gives 2115; chapters 1 and 2 give 1115.
				dunId=(newChapter>0?newChapter:1)*1000+115;
			}else{
				if(chapterID<2){
					dunId=1115;	
				}else{
					if(Game.GetInstance().mainShape.GetDungeonCountByChapterID (chapterID,true)<15){
						// For chapter 4, fewer than 15 normal dungeons gives 4115; otherwise 3215.
						dunId=chapterID*1000+115;	
					}else{
						dunId=(chapterID-1)*1000+215;
					}
				}
			}
			
			DungeonData data=Singleton<DungeonDataReader>.GetInstance().GetDungeonData(dunId);
			string strTemp;
			// The tip's first placeholder depends on whether the named dungeon is normal.
			if(data.normal){
				strTemp=StringUtil.GetInstance().GetString(14, 417);
			}else{
				strTemp=StringUtil.GetInstance().GetString(14, 418);
			}
			str=string.Format(str,strTemp,data.name);
			Game.GetInstance().ShowTips(str,null,0,true,0.8f);
			return ;
		}
		
		if(!normal){
			// Hides the New badge of this chapter's item when entering the other mode.
			list[chapterID-1].transform.Find("New").gameObject.SetActive(false);
		}
		// 打开世界战场
		this.gameObject.SetActive(false);
		page.gameObject.SetActive(true);
		Singleton<DungeonDataReader>.GetInstance().dungeonParent="ChapterSelectPage";
		page.SetChapterID(chapterID,normal);
		// Set by Go2LastChallengeDungeon, so the dungeon page jumps straight to tardungeonId.
		if(isSelfFight){
			page.Go2TargetDungeon(tardungeonId);	
		}
	}

	private void Update(){
		if (m_bRotate) {
			if(chapterID!=-1){
				// Chapters 1 to 3 map to 0. Chapter 8 of 10 gives (8-3)/(10-5) = 1.
				scrollBar.value=(chapterID-3<0?0:chapterID-3)/(Singleton<ChapterDataReader>.GetInstance().chapterCount-5f);
			}
			// Phase one moves timer from 0 to 1 and lerps toward the overshoot point. Phase two
			// lerps back to the target with a decaying speed, ends once timer4Spring passes 1,
			// then resets the speed.
			if (timer < 1) {
				timer += Time.deltaTime*speed;
				float endValue = Mathf.Lerp(m_vecFrom.x, m_vecTo.x+offset, timer);
				globe.transform.eulerAngles = new Vector3(endValue,0,0);
			} else {
				speed4Spring-=offset4Spring;
				if(speed4Spring<=0.1){
					speed4Spring=0.1f;	
				}
				timer4Spring += Time.deltaTime*speed4Spring;
				float endValue = Mathf.Lerp(m_vecTo.x+offset, m_vecTo.x, timer4Spring);
				globe.transform.eulerAngles = new Vector3(endValue,0,0);
				if(timer4Spring > 1) {
					m_bRotate = false;
					speed4Spring=maxSpringSpeed;
				}
			}
		}
	}
	
	/**
	 * 刷新是否显示reward标志
	 */ 
	public void UpdateAllRewardStates(){
		Dictionary<int,ChapterData> chapterList = Singleton<ChapterDataReader>.GetInstance().GetDic();
		List<int> chapterIdList =new List<int>(chapterList.Keys);
		for(int i=0,l=chapterIdList.Count;i<l;i++){
		 	bool isFinished=false;
			//for  reward 1 and 2,1 is normal,2 is practice
			bool normalTag=true;
			for(int j=1;j<=2;j++){
				List<ChapterReward> rewardList = Singleton<ChapterDataReader>.GetInstance().GetReward(chapterIdList[i]*10+j);
				if(null!=rewardList){
					for (int k=1; k<=rewardList.Count; k++) {
						if(!rewardList[k-1].bState)
						{
							if(Singleton<DungeonDataReader>.GetInstance().GetTotalStar(chapterIdList[i],normalTag) 
								>= rewardList[k-1].nStar)
							{
								isFinished = true;
								break;
							}
						}
					}
					if (isFinished) {
						break;
					}
					normalTag=!normalTag;
				}
				
			}
			// Grid child i is paired with the i-th dictionary key, the order InitPage added them
			// in.
			grid.transform.GetChild(i).Find("Reward").gameObject.SetActive(isFinished);
			// 是否通关
			bool bComplete = false;
			// Chapter 2 counts as finished when dungeons 2115 and 2215 are both complete.
			if(Singleton<DungeonDataReader>.GetInstance().IsCompleteDungeon(chapterIdList[i] * 1000 + 100 + 15) &&
				Singleton<DungeonDataReader>.GetInstance().IsCompleteDungeon(chapterIdList[i] * 1000 + 200 + 15))
			{
				bComplete = true;
			}

			grid.transform.GetChild(i).Find("Finish").gameObject.SetActive(bComplete);
		}
		
	}
	
	// 任务战场
	public void Go2QuestDungeon(){
		// An active, incomplete main quest supplies a chapter field divided by 1000 to get the
		// chapter. Otherwise -1/1000 is 0 in integer division, so no item named 0 means nothing is
		// selected. A quest that cannot be found returns with nothing selected.
		isSelfFight = false;
		normal = true;
		int nCurChapterId = -1;
		int nQuestId = Game.GetInstance().mainShape.stMainQuest.nQuestID;
		bool bComplete = Game.GetInstance().mainShape.stMainQuest.bComplete;
		if(nQuestId > 0 && !bComplete)
		{
			CQuest pQuest = Singleton<QuestManager>.GetInstance().FindQuest(nQuestId);
			if(pQuest != null)
				nCurChapterId = pQuest.nChapterID;
			else 
				return;
		}
		for(int i=0;i<list.Count;i++)
		{
			if(int.Parse(list[i].name) == nCurChapterId/1000)
			{
				OnChapterClick(list[i]);
				break;
			}
		}
	}
	
	// 上一次征战
	public void Go2LastChallengeDungeon(){
		// OnClick(T1) already selects lcdList[0]'s chapter through SetTitleView. If that started a
		// rotation, the second OnChapterClick below returns at once. lcdList is also indexed by
		// chapter id to get the target dungeon.
		OnClick(T1);		
		isSelfFight = true;
		List<int> chapterList=Game.GetInstance().mainShape.lcdList;
		int chapterId = chapterList[0];
		tardungeonId = chapterList[chapterId];
		for(int i=0;i<list.Count;i++)
		{
			if(int.Parse(list[i].name) == chapterId)
			{
				OnChapterClick(list[i]);
				break;
			}
		}
	}
	
	/**
	 * 指定章节
	 */
	public void GoSelectChallengeDungeon(int chapterId){
		for(int i=0;i<list.Count;i++)
		{
			if(int.Parse(list[i].name) == chapterId/1000)
			{
				tardungeonId = chapterId;
				OnChapterClick(list[i]);				
				break;
			}
		}
	}
}
}
