/*
 * Runs the 3D formation screen on which the player arranges their troop cards before a battle.
 * InitPage fits the camera, records the slot positions, hides all icons, loads the 2D overlay and
 * wires the intro tween and the buttons. Callers register troops with AddCardsInfo (an embattleID
 * above 9 is an enemy), then InitCardEnemy shows the enemy cards and calls InitCardMe, which
 * attaches a TroopMeDrag to each owned card and removes empty slots. Drops go through
 * DecideWhere2Go, which moves or swaps cards and keeps troopMe in step. StartBattle sends troopMe
 * to the server, and Back restores the calling page and clears both dictionaries.
 */
using UnityEngine;
using System.Collections.Generic;
using CalriVex;
using System;

namespace CalriVex
{
    /// <summary>
    /// Pairs a troop with its slot number. For enemies the slot is embattleID minus 9; for own
    /// troops it is the embattleID itself.
    /// </summary>
    public class emBattleTroopData
    {
        public Troop troop;
        public byte fightPos;
    }

    public class DragCardsOn3D : UIPage
{
    /// <summary>
    /// This becomes true only through SetDragEnbale, after the card swing animation has finished
    /// and outside guide mode.
    /// </summary>
    public bool canDrag = false;
    /// <summary>
    /// Any card move made in DecideWhere2Go sets this. If it is still false, StartBattle empties
    /// troopMe before sending, so an unchanged formation is sent as an empty map.
    /// </summary>
    private bool isDirty = false;
    /// <summary>
    /// Maps a 1-based slot number to the local position of its cardbase, lifted 2 units on y.
    /// FindClosestPos and GetTargetPos read it.
    /// </summary>
    public Dictionary<byte, Vector3> cardPos_Me = new Dictionary<byte, Vector3>();
    public Dictionary<byte, Vector3> cardPos_Enemy = new Dictionary<byte, Vector3>();
    /// <summary>
    /// Holds each enemy card's world position with its troop. InitLines builds it and hands it to
    /// every TroopMeDrag.InitLine.
    /// </summary>
    private List<KeyValuePair<Vector3, Troop>> listEnemyInfo = new List<KeyValuePair<Vector3, Troop>>();

    /// <summary>
    /// Maps own troop guid to slot. AddCardsInfo refuses a second troop on the same slot, and
    /// UpdateTroopMeDic rewrites slots after moves.
    /// </summary>
    public Dictionary<Guid, byte> troopMe = new Dictionary<Guid, byte>();
    public Dictionary<byte, emBattleTroopData> troopEnemy = new Dictionary<byte, emBattleTroopData>();
    /// <summary>
    /// These are the pages that can open this screen. Back reactivates only the first non-null
    /// page, checked in field order from dungeonPage to unionPage.
    /// </summary>
    public GameObject dungeonPage;
    public GameObject gatePage;
    public GameObject bossPage;
    public GameObject pvpPage;
    public GameObject borderPage;
    public GameObject hWorkerPage;
    public GameObject unionPage;
    private AudioClip moveCard;

    private GameObject ui;

    public override void InitPage()
	{
        data.InitDM(gameObject);
		// InitLines reads troopEnemy and troopMe one second from now. Troops registered through
		// AddCardsInfo after that delay get no lines.
		Invoke("InitLines", 1.0f);
        //设置卡牌出现，所用根节点的 FOV
        float ratio = (Screen.width + 0.0f) / Screen.height;
        // The ratio is always the shorter side over the longer one, so it is at most 1. E.g.
        // 1920x1080 gives 0.5625, and the FOV becomes about 42.0.
        if (ratio > 1)
            ratio = (Screen.height + 0.0f) / Screen.width;
        gameObject.transform.Find("3DUI/3DUICamera").GetComponent<Camera>().fov = ratio * 74.66f;
        gameObject.transform.Find("3DUI/Scale").localPosition += new Vector3(-34.81f, 0, 0);  //偏移 
        //加载 AudioClip
        LoadAudioClip();
        // FindClosestPos and GetTargetPos depend on these slot positions, so they are recorded
        // before any card can be dragged.
        InitCardPosDic();

        HideAllTroopIcons();

        //加载布阵界面
        GameObject uiroot = GameObject.Find("UIRoot/Camera");
        ui = ResourcesManager.GetInstance().Load("UI/Embattle/EmbattlePage") as GameObject;
        ui = NGUITools.AddChild(uiroot, ui);
        ui.name = "EmbattlePage";

        ui.transform.Find("PlayerName").GetComponent<UILabel>().text = Game.GetInstance().mainShape.name;
        // A string-table name is the default; in PVP it is replaced by the opponent's name.
        ui.transform.Find("EnemyName").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14u, 724u);
        
        if (Battlefield.GetInstance().pktype == Battlefield.PK_TYPE.PK_PVP)
        {
			ui.transform.Find("EnemyName").GetComponent<UILabel>().text = Singleton<PVPDataReader>.GetInstance().enemyData.name;
        }
  
        ui.transform.Find("PlayerFight").GetComponent<UILabel>().text = Game.GetInstance().mainShape.GetTotalFight().ToString();

        // 开场动画（镜头由远拉近）完成后激活部队卡牌动画
        TweenPosition tweenPos = gameObject.transform.Find("3DUI/Scale/Card_Me").GetComponent<TweenPosition>();
		if (tweenPos != null) {
			// The card animation waits for the camera pull-in tween. ActivateAnimation
			// unsubscribes itself, so it runs once.
			EventDelegate.Add(tweenPos.onFinished, ActivateAnimation);
		}

        // 出战按钮
        EventDelegate.Add(gameObject.transform.Find("3DUI/Scale/button_On").GetComponent<UIButton>().onClick, StartBattle);

        // 返回按钮
        UIEventListener.Get(ui.transform.Find("Anchor/OffSet/Texture_Top/button_Off").gameObject).onClick = OnClick;

        // 布阵页面进入音效
        AudioContorller.GetInstance().Play("Audio/Effect/PVPZD");

        // 部队卡牌掉落音效
        AudioContorller.GetInstance().Play("Audio/Battlefield/CardsDrop");
	}

    /// <summary>
    /// 初始化出战部队与我们牌阵中接触到的敌人产生的线 
    /// </summary>
    private void InitLines()
    {
        listEnemyInfo.Clear();
        Transform posParent = gameObject.transform.Find("3DUI/Scale/Card_Enemy/Card_set_enemy");
        if (posParent != null)
        {
            // Slots are numbered from 1, matching children named em_cardbase1..N. Only slots that
            // hold an enemy troop add an entry.
            for (int i = 1, size = posParent.childCount; i <= size; i++)
            {
                if (troopEnemy.ContainsKey((byte)i))
                {
                    KeyValuePair<Vector3, Troop> temp = new KeyValuePair<Vector3, Troop>(posParent.Find("em_cardbase" + i).position, troopEnemy[(byte)i].troop);
                    listEnemyInfo.Add(temp);
                }
            }
        }
        foreach (KeyValuePair<Guid, byte> pair in troopMe)
        {
            Troop t = Game.GetInstance().mainShape.GetTroop(pair.Key);
            if (t == null)
            {
                // A guid the player no longer owns ends the whole loop, so the troops after it
                // also get no lines.
                return;
            }
            // Own card objects are named by their slot number, so the lookup goes through
            // embattleID.
            TroopMeDrag dm = gameObject.transform.Find("3DUI/Scale/Card_Me/GameObject/" + t.embattleID).gameObject.GetComponent<TroopMeDrag>();
            if (dm != null)
                dm.InitLine(listEnemyInfo);
        }
    }

    public override void DestroyPage()
	{
        Destroy(ui);
        Destroy(gameObject);
	}

    /// <summary>
    /// 加载需要用的 AudioClip
    /// </summary>
    void LoadAudioClip()
    {
        moveCard = ResourcesManager.GetInstance().Load("Audio/Battlefield/MoveCard") as AudioClip;
    }

    public void SetEnemyFight(uint value)
    {
        ui.transform.Find("EnemyFight").GetComponent<UILabel>().text = value.ToString();
    }

    /// <summary>
    /// 隐藏我方与敌方所有部队图标
    /// </summary>
	void HideAllTroopIcons()
	{
		Transform dragItemParent = gameObject.transform.Find("3DUI/Scale/Card_Me/GameObject");
		if (dragItemParent != null) {
			for(int i = 0, size = dragItemParent.childCount; i < size; i++)
			{
				// Every icon starts hidden. InitCardMe and InitCardEnemy show only the occupied
				// ones.
				dragItemParent.GetChild(i).Find("AM/R_X90/TroopIcon").gameObject.SetActive(false);
			}
		}
		dragItemParent = gameObject.transform.Find("3DUI/Scale/Card_Enemy/GameObject");
		if (dragItemParent != null) {
			for (int i = 0, size = dragItemParent.childCount; i < size; i++)
			{
				dragItemParent.GetChild(i).Find("AM/R_X90/TroopIcon").gameObject.SetActive(false);
			}
		}
	}


    /// <summary>
    /// 激活我方部队卡牌动画 我方
    /// </summary>
    void ActivateAnimation()
    {
        // UITweener.current is the tween whose onFinished is firing, which is the Card_Me tween
        // subscribed in InitPage.
        TweenPosition temp = UITweener.current as TweenPosition;
        EventDelegate.Remove(temp.onFinished, ActivateAnimation);

        Transform posParent = gameObject.transform.Find("3DUI/Scale/Card_Me/GameObject");

        for (int i = 0, size = posParent.childCount; i < size; i++)
        {
            Animation anim = posParent.GetChild(i).Find("AM").GetComponent<Animation>();
            anim.enabled = true;
            anim.Play();
        }

        //出牌摇摆动作完成后 才允许拖动 代表玩家可以操作了  
        Invoke("SetDragEnbale", 0.65f);
    }

    void SetDragEnbale()
    {
        // In guide mode canDrag stays false, so the player cannot rearrange cards.
        if (Guide.isGuide)
            return;
        canDrag = true;
    }

    /// <summary>
    /// 生成我方与敌方牌阵所有位置的Dic
    /// </summary>
    void InitCardPosDic()
    {
        Transform posParent = gameObject.transform.Find("3DUI/Scale/Card_Me/Card_set");
        if (posParent != null)
        {
            Vector3 temp = new Vector3();
            for (int i = 1, size = posParent.childCount; i <= size; i++)
            {
                // The 2-unit y lift makes card targets sit slightly above their base.
                temp = posParent.Find("cardbase" + i).localPosition + new Vector3(0, 2f, 0);
                cardPos_Me.Add((byte)i, temp);
            }
        }

        posParent = gameObject.transform.Find("3DUI/Scale/Card_Enemy/Card_set_enemy");
        if (posParent != null)
        {
            Vector3 temp = new Vector3();

            for (int i = 1, size = posParent.childCount; i <= size; i++)
            {
                temp = posParent.Find("em_cardbase" + i).localPosition + new Vector3(0, 2f, 0);
                cardPos_Enemy.Add((byte)i, temp);
            }
        }
    }


    /// <summary>
    /// 开始战斗
    /// </summary>
    void StartBattle() 
    {
        // A boss that is already dead shows a tip and leaves exactly as the back button would,
        // without sending anything.
        if(Battlefield.GetInstance().pktype == Battlefield.PK_TYPE.PK_BOSS && !Singleton<QuestManager>.GetInstance().stBoss.isAlive)
        {
            Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11u, 143u), null, 0, true, 0.8f);
            OnClick(ui.transform.Find("Anchor/OffSet/Texture_Top/button_Off").gameObject);
            return;
        }
        
        // While a battle-start request is flagged as sent, further presses do nothing.
        if (NetManager.getInstance().isSendBattleBeigenFlag) return;
        if (!isDirty)
        {
            troopMe.Clear();
        }

        NetManager.getInstance().BeginBattle(troopMe, Battlefield.GetInstance().pktype);
        // Writing the slots back to the troops means that reopening the screen without fighting
        // shows the moved layout.
        UpdateLocalTroopPos();
        Destroy(pvpPage);
    }
    /// <summary>
    /// 更新本地部队位置  假如拖放后没有出战[再次布阵页面的位置是对的]
    /// </summary>
    void UpdateLocalTroopPos()
    {
        foreach (KeyValuePair<Guid, byte> pair in troopMe)
        {
            TroopSelf t = Game.GetInstance().mainShape.GetTroop(pair.Key);
            if(t != null)
                t.embattleID = pair.Value;
        }
    }

    void OnClick(GameObject go)
    {
        //点击返回按钮
        if (go.name == "button_Off")
        {
            DestroyPage();
            Back();
        }
    }

    public void Back() 
    {
		// Only one caller page is restored. A dungeon opened from the chapter select prefers the
		// globe camera and falls back to the battlefield camera, whose animation is stopped.
		if (dungeonPage != null) {
			dungeonPage.SetActive (true);
            if ("ChapterSelectPage" == Singleton<DungeonDataReader>.GetInstance().dungeonParent)
            {
                if (null != Game.GetInstance().globeCamera)
                {
                    Game.GetInstance().globeCamera.gameObject.SetActive(true);
                }
                else if(null != Battlefield.GetInstance().sceneCamera)
                {
                    Battlefield.GetInstance().sceneCamera.gameObject.SetActive(true);
                    Battlefield.GetInstance().sceneCamera.animation.Stop();
                }
            }
            else
            {
                if (GameState.NORMAL == Game.GetInstance().GetGameState())
                {
                    if (null != Game.GetInstance().sceneCamera)
                        Game.GetInstance().sceneCamera.gameObject.SetActive(true);
                }
                else
                {
                    if (null != Battlefield.GetInstance().sceneCamera)
                    {
                        Battlefield.GetInstance().sceneCamera.gameObject.SetActive(true);
                        Battlefield.GetInstance().sceneCamera.animation.Stop();
                    }
                }
            }
		} else if (gatePage != null) {
			Game.GetInstance().GT4Camera.gameObject.SetActive (true);
			gatePage.SetActive(true);
		} else if (pvpPage != null) {
			Game.GetInstance().Return2Scene(false);
			pvpPage.SetActive(true);
		}else if (bossPage != null) {
            Game.GetInstance().Return2Scene(false);
            bossPage.SetActive(true);
            bossPage.GetComponent<BossPage>().model.SetActive(true);
        }else if (borderPage != null) {
            Game.GetInstance().BorderCamera.gameObject.SetActive(true);
            borderPage.GetComponent<BorderlandsPage>().SetSelfActive();
        }else if (hWorkerPage != null) {
            Game.GetInstance().BorderCamera.gameObject.SetActive(true);
            hWorkerPage.SetActive(true);
        }else if (unionPage != null) {
            Game.GetInstance().UnionCamera.gameObject.SetActive(true);
            unionPage.SetActive(true);
        }
        // Clearing both maps lets the next AddCardsInfo calls start on empty slots.
        troopMe.Clear();
        troopEnemy.Clear();
    }
	/// <summary>
	/// 牌阵 候选位置 底牌灯闪烁开关（部队拖拽时）
	/// </summary>
	public void TurnLightState(byte pos,bool flag)
	{
		// The pos value must be a slot 1-9 that has a cardbase child with a UI_deng light.
		gameObject.transform.Find("3DUI/Scale/Card_Me/Card_set/cardbase" + pos + "/UI_deng").gameObject.SetActive (flag);
	}

	/// <summary>
	///	获取目标部队位置牌阵位置 提供给TroopMeDrag  (cardPos_Me,牌阵位置)
	/// </summary>
	public Vector3 GetTargetPos(byte emBattleID)
	{
		Vector3 temp;
		// For a slot with no entry, TryGetValue leaves temp at its default, so the result is
		// Vector3.zero.
		cardPos_Me.TryGetValue (emBattleID,out temp);
		return temp;
	}

	/// <summary>
	///加载部队信息到 我方/敌方牌库
	/// </summary>
	public bool AddCardsInfo(Troop troop)
	{
		emBattleTroopData data = new emBattleTroopData ();
		data.troop = troop;

		// An enemy with embattleID 12 lands in enemy slot 3. A second troop on an occupied slot is
		// rejected with false on either side, and nothing is added.
		if (troop.embattleID > 9) 
		{
			data.fightPos = (byte)(troop.embattleID - 9);
            foreach (KeyValuePair<byte, emBattleTroopData> pair in troopEnemy)
            {
                if (pair.Value.fightPos == data.fightPos)
                    return false;
            }
			troopEnemy.Add (data.fightPos, data);
		}
		else
		{
            foreach (KeyValuePair<Guid, byte> pair in troopMe)
            {
                if (pair.Value == troop.embattleID) 
                    return false;
            }
			troopMe.Add (troop.guid, troop.embattleID);
		}
		return true;
	}

	void InitCardMe()
	{
		foreach (KeyValuePair<Guid, byte> pair in troopMe) 
		{
			Troop t = Game.GetInstance().mainShape.GetTroop(pair.Key);
			if(t == null)
			{
				Debug.Log("自身没有GUID为" + pair.Key + "的部队！");
				return;
			}
			emBattleTroopData troopData = new emBattleTroopData ();
			troopData.troop = t;
            // The slot stored for own troops is the embattleID unchanged. DecideWhere2Go edits
            // this same object when cards move.
            troopData.fightPos = t.embattleID;

			Transform item = gameObject.transform.Find("3DUI/Scale/Card_Me/GameObject/" + t.embattleID + "/AM/R_X90/TroopIcon");
			CloverUtils.FillTroopUIData (item ,t);
			item.gameObject.SetActive (true);
			TurnLightState(t.embattleID,true); //打开点亮
			// The drag component is added here at run time and keeps the page and slot data for
			// the callbacks.
			TroopMeDrag tempd = gameObject.transform.Find("3DUI/Scale/Card_Me/GameObject/" + t.embattleID).gameObject.AddComponent<TroopMeDrag>();
            tempd.Init(gameObject, troopData);
        }
        // Card objects for slots 1-9 with no troop are destroyed. DecideWhere2Go relies on this: a
        // failed Find there means the target slot is empty.
        for (byte i = 1; i < 10; i++) 
		{
			if(!troopMe.ContainsValue(i))
			{
			Destroy(gameObject.transform.Find("3DUI/Scale/Card_Me/GameObject/" + i).gameObject);
			}
		}
    }

	public void InitCardEnemy()
	{
		foreach (KeyValuePair<byte,emBattleTroopData> pair in troopEnemy) 
		{
			Transform item = gameObject.transform.Find("3DUI/Scale/Card_Enemy/GameObject/Card_em" + pair.Key + "/AM/R_X90/TroopIcon");
			CloverUtils.FillTroopUIData (item ,pair.Value.troop);
			item.gameObject.SetActive (true);

			gameObject.transform.Find("3DUI/Scale/Card_Enemy/Card_set_enemy/em_cardbase" + pair.Key + "/UI_deng").gameObject.SetActive (true);
		}
		// Own cards are always set up after the enemy cards, inside this call.
		InitCardMe (); //自己[有时需求先加载敌人 有些自己 有些敌人 cardbases 灯就会都亮]
	}

	/// <summary>
	///	返回离 curPos 最近的我方牌阵位置和坐标
	/// </summary>
	KeyValuePair<byte, Vector3> FindClosestPos(Vector3 curPos)
	{
		KeyValuePair<byte, Vector3> k = new KeyValuePair<byte, Vector3> ();
		// The search starts at a cap of 1000, so slots farther away are never picked. If none is
		// nearer, the default pair with key 0 is returned.
		float min = 1000;
		foreach(KeyValuePair<byte,Vector3> pair in cardPos_Me)
		{
			if( Vector3.Distance(curPos,pair.Value) < min)
			{
				min = Vector3.Distance(curPos,pair.Value);
				k = pair;
			}
		}
        return k;
	}
	/// <summary>
	///位置优先算法（谁先靠近卡牌[byte 牌-] 谁先命中 ） 
	/// </summary>
	public void DecideWhere2Go(GameObject dragItem)
	{
        Vector3 itemPos = dragItem.transform.localPosition;
        //1.获取离得最近的 键值对表中可以放下的卡牌位置
        KeyValuePair<byte, Vector3> target = FindClosestPos(itemPos);
        // Slots start at 1, so key 0 means no slot was found.
        if (target.Key != 0)
        {
            Transform targetItemPos = gameObject.transform.Find("3DUI/Scale/Card_Me/GameObject/" + target.Key);
            if (targetItemPos)
            {
                // A card dropped nearest to its own slot is only moved back there, and isDirty is
                // left unchanged.
                if (dragItem.GetComponent<TroopMeDrag>().troopData.fightPos == target.Key)
                {
                    dragItem.GetComponent<TroopMeDrag>().MoveToNewPos(true,6);
                    return;
                }
                //与目标位置上的部队交换位置
                isDirty = true;
                AudioContorller.GetInstance().Play(moveCard);
                // The two cards swap slots. E.g. a card dragged from slot 2 onto slot 5 takes slot
                // 5, and the card there moves to slot 2.
                byte temp = dragItem.GetComponent<TroopMeDrag>().troopData.fightPos;
                dragItem.GetComponent<TroopMeDrag>().troopData.fightPos = targetItemPos.GetComponent<TroopMeDrag>().troopData.fightPos;
                targetItemPos.GetComponent<TroopMeDrag>().troopData.fightPos = temp;
              
                // The troopMe map is updated for both cards, so the map matches the swapped
                // fightPos values.
                UpdateTroopMeDic(dragItem.GetComponent<TroopMeDrag>().troopData, targetItemPos.GetComponent<TroopMeDrag>().troopData);

                dragItem.GetComponent<TroopMeDrag>().MoveToNewPos(true,8);
                targetItemPos.GetComponent<TroopMeDrag>().MoveToNewPos(false,6);
            }
            else
            {
                // The target slot is empty (its object was destroyed in InitCardMe), so the card
                // simply takes that slot.
                isDirty = true;
                AudioContorller.GetInstance().Play(moveCard);
                dragItem.GetComponent<TroopMeDrag>().troopData.fightPos = target.Key;
                dragItem.GetComponent<TroopMeDrag>().MoveToNewPos(true,6);
                UpdateTroopMeDic(dragItem.GetComponent<TroopMeDrag>().troopData);
            }
        }
        else
        {
            Debug.LogError("Didn't Find The Right Place!");
        }
	}

    private void UpdateTroopMeDic(emBattleTroopData troopDataA , emBattleTroopData troopDataB = null)
    {
        // Only guids already in troopMe are updated; this method never adds an entry.
        if (troopMe.ContainsKey(troopDataA.troop.guid))
        {
            troopMe[troopDataA.troop.guid] = troopDataA.fightPos;
        }
        if (troopDataB != null && troopMe.ContainsKey(troopDataB.troop.guid))
        {
            troopMe[troopDataB.troop.guid] = troopDataB.fightPos;
        }
    }
}
}
