/*
 * Drives a slot-based screen for captured workers. It builds the slot row from open conditions in
 * RecruitReader, fills occupied slots from BorderlandsReader.dicHWorker, and shows details and
 * countdowns for the selected slot. Through NetManager it sends capture, work and rescue requests.
 * InitPage wires the buttons, creates a hidden child ArrestPage, and then runs
 * UpdatePosConditions, which calls UpdateInfoGrid and UpdateHgirlState in turn; the latter fills
 * each worker slot and refreshes the operation area. Every frame, Update recomputes the escape and
 * cooldown timers, and these also decide whether the three work buttons are enabled. State is
 * shared through curSelectPos, hDetail and robTimes, and through counters written into the
 * HRobDataReader singleton.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace CalriVex
{
    public class HWorkerPage : UIPage
    {
        public GameObject parent;
        public ArrestPage arrestPage;
        public GameObject arrest;

        /// <summary>
        /// The selected slot number is 1-based. Its child under hWorker is at index curSelectPos -
        /// 1, and child names are set to this number so that click handlers can parse it back.
        /// </summary>
        public ushort curSelectPos;
        private GameObject hIncomeDes;
        private GameObject hModel;
        private GameObject dizuo;
        private UIDataManager textManager;
        private GameObject hWorker;
        private GameObject work;
        private GameObject serve;
        private GameObject manage;
        /// <summary>
        /// These sprite names mark a locked or unlocked slot. The grey and normal names below are
        /// the two button background states.
        /// </summary>
        private string locking = "4";
        private string unLocked = "5";
        private string greyState = "17";
        private string normalState = "12";
        /// <summary>
        /// escapTime and cdTime are recomputed every frame in UpdateCountTime from the selected
        /// worker's data.
        /// </summary>
        private DateTime escapTime;
        private DateTime cdTime;
        private hWorkerData hDetail;
        /// <summary>
        /// Only SetOprateState sets this flag. OnWorkClick ignores clicks while it is false.
        /// </summary>
        private bool canOperate;
        private Transform infoGrid;
        /// <summary>
        /// This is the number of captures still allowed: the robTime of all open slots summed,
        /// minus BorderlandsReader.robHTimes, and never below 0.
        /// </summary>
        private ushort robTimes;
        /// <summary>
        /// The spacing, in local units, between stacked info lines, their rescue buttons and their
        /// separator sprites.
        /// </summary>
        private float offset = 5;
        private Vector3 initPos = new Vector3(0.0f, -0.81f, -3.0f);
        private Vector3 initAngle = new Vector3(0.0f, 180.0f, 0.0f);
        private Vector3 initScale = new Vector3(0.8f, 0.8f, 0.8f);
        public HWorkerPage()
        {
            // This manager is used only to run InitText on the info-line prefab before each copy
            // is added to the grid.
            this.textManager = new UIDataManager();
        }
        public override void InitPage()
        {
            this.data.InitDM(this.gameObject);
            // Asks the server to refresh escape times each time the page opens, because the
            // countdowns are read from that data.
            NetManager.getInstance().MakeServerCheckEscapeTime();
            this.hWorker = this.data.GetUIObject("HWorker");
            this.infoGrid = this.data.GetUIObject("InfoGrid").transform;
            this.hIncomeDes = this.data.GetUIObject("HDetail");
            // Slot 1 is the default selection. If no worker is in it, RefreshOprateArea later
            // moves the selection to the first worker in dicHWorker.
            this.curSelectPos = 1;
            this.hDetail = Singleton<BorderlandsReader>.GetInstance().GetTarPosHgirlData(this.curSelectPos);

            UIEventListener.Get(this.data.GetUIObject("Back")).onClick = OnClick;
            UIEventListener.Get(this.data.GetUIObject("Detail")).onClick = OnClick;
            UIEventListener.Get(this.data.GetUIObject("CollideHDetail")).onClick = OnClick;
            this.work = this.data.GetUIObject("Work");
            this.serve = this.data.GetUIObject("Serve");
            this.manage = this.data.GetUIObject("Manage");
            UIEventListener.Get(this.work.transform.Find("Start").gameObject).onClick = OnWorkClick;
            UIEventListener.Get(this.serve.transform.Find("Start").gameObject).onClick = OnWorkClick;
            UIEventListener.Get(this.manage.transform.Find("Start").gameObject).onClick = OnWorkClick;
			//Scouts' page,we need pass our park page GameObject to him.

            this.arrestPage = UIFactory.Creator<ArrestPage>("UI/Borderlands/", "ArrestPage", true, true, false);
            this.arrest = this.arrestPage.gameObject;
            this.arrest.transform.parent = this.gameObject.transform;
            this.arrest.transform.localPosition = new Vector3(0f, 0f, -2.0f);
            this.arrest.SetActive(false);
            // This must run after the hWorker, infoGrid and Work/Serve/Manage references are
            // assigned above, because it reaches them through RefreshOprateArea and
            // SetOprateState.
            this.UpdatePosConditions();
            //UI数据的剩余逃亡时间是每次进入该画面获取的（注意保留服务器传送时间为本地时间，如果网络慢，可以补上网络传输时间，否则也不用）
            //如果倒计时一直显示，甚至掉窗口，表示要从服务器请求数据，方法包括重新进入该页面，或者调用发协议的方法，后者更好

            //页面加载时取消关于赏金女的提示
            Game.GetInstance().DeleteTagTypeShortInfo(5);
        }
        public override void DestroyPage()
        {
            Destroy(this.gameObject);
        }
        public void UpdatePosConditions()
        {
            // Every slot is hidden and unhighlighted first. The loop below reactivates only as
            // many slots as there are entries in dicRobOpenNeed.
            for (int j = 0, jLen = this.hWorker.transform.childCount; j < jLen; j++)
            {
                this.hWorker.transform.GetChild(j).Find("Selected").gameObject.SetActive(false);
                this.hWorker.transform.GetChild(j).gameObject.SetActive(false);
            }
            Dictionary<ushort, tagRobHgirl> canRob = Singleton<RecruitReader>.GetInstance().dicRobOpenNeed;
            this.robTimes = 0;
            Singleton<HRobDataReader>.GetInstance().canRobCount = 0;
            // Slot numbers run from 1 to canRob.Count and map to child index i - 1. Each open slot
            // adds its robTime to the capture total and one to canRobCount. For example, three
            // open slots with robTime 2 give 6.
            for (int i = 1, iLen = canRob.Count; i <= iLen; i++)
            {
                bool isOpen = true;
                string desp = "";
                ushort robTime = 0;
                desp = Singleton<RecruitReader>.GetInstance().GetOpenCondition((byte)i, ref isOpen, ref robTime);
                Transform tran = this.hWorker.transform.GetChild(i - 1);
                if (tran == null)
                {
                    Debug.Log("hWorker下面没有位置为" + (i - 1) + "的子物体！");
                    return;
                }
                tran.gameObject.SetActive(true);
                tran.Find("CmdName").GetComponent<UILabel>().text = "";
                tran.Find("Head").gameObject.SetActive(false);
                if (!isOpen)
                {
                    tran.Find("Suo").GetComponent<UISprite>().spriteName = this.locking;
                    tran.Find("Condition").GetComponent<UILabel>().text = desp;
                }
                else
                {
                    this.robTimes += robTime;
                    Singleton<HRobDataReader>.GetInstance().canRobCount++;
                    tran.Find("Suo").GetComponent<UISprite>().spriteName = this.unLocked;
                    tran.Find("Condition").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, 611);
                    // Renaming the slot to its number lets OnPosClick, and later OnHgirlClick and
                    // PlayNewHEffect, find or parse the slot from the GameObject name.
                    tran.gameObject.name = i.ToString();
                    UIEventListener.Get(tran.gameObject).onClick = OnPosClick;
                }
            }
            // Both values are ushort, so subtraction happens only when the result stays positive.
            // For example, a total of 6 with robHTimes 4 leaves 2, and robHTimes 7 leaves 0.
            if (Singleton<BorderlandsReader>.GetInstance().robHTimes >= this.robTimes)
                this.robTimes = 0;
            else
                this.robTimes -= Singleton<BorderlandsReader>.GetInstance().robHTimes;
            Singleton<HRobDataReader>.GetInstance().robHtimes = this.robTimes;
            this.data.GetUIElem<UILabel>("Times").text = this.robTimes.ToString();

            //更新拘留工作的女神状态
            this.UpdateInfoGrid();
            this.UpdateHgirlState();
        }

        /// <summary>
        /// Updates the G_rl state.
        /// </summary>
        /// <remarks>
        /// 更新的过程中数据服务器那边存的如SlaveArrest.talentLevel等改不改都无所谓了。
        /// </remarks>
        public void UpdateHgirlState()
        {
            // The capture notice is raised only when there are fewer workers than open slots and
            // at least one capture remains.
            if (Singleton<BorderlandsReader>.GetInstance().dicHWorker.Count < Singleton<HRobDataReader>.GetInstance().canRobCount
                && this.robTimes > 0)
                Singleton<HRobDataReader>.GetInstance().isNotice2Rob = true;
            else
                Singleton<HRobDataReader>.GetInstance().isNotice2Rob = false;

            foreach (var itemA in Singleton<BorderlandsReader>.GetInstance().dicHWorker)
            {
                //填充工作AOE
                this.FillUpHgirlPos(itemA.Value);
            }
            this.RefreshOprateArea();
            if (Singleton<HRobDataReader>.GetInstance().newHGirlPos != -1)
            {
                // Invoke resolves the method by its string name, so renaming PlayNewHEffect
                // requires changing this string.
                this.Invoke("PlayNewHEffect", 0.5f);
            }
        }

        private void PlayNewHEffect()
        {
            short newPos = Singleton<HRobDataReader>.GetInstance().newHGirlPos;
            // The effect is found under the child named after the slot number. Setting the value
            // back to -1 afterwards keeps the effect from replaying on the next refresh.
            if (newPos > 0)
            {
                GameObject fxObj = this.hWorker.transform.Find(newPos + "/fx301").gameObject;
                if (fxObj)
                {
                    fxObj.SetActive(true);
                    UISpriteAnimation x = fxObj.GetComponent<UISpriteAnimation>();
                    // Reset restarts the sprite animation from its first frame.
                    x.Reset();
                }
                Singleton<HRobDataReader>.GetInstance().newHGirlPos = -1;
            }
        }

        /// <summary>
        /// Fills up the worker's slot.
        /// </summary>
        /// <param name="data">Data.</param>        
        private void FillUpHgirlPos(hWorkerData data)
        {
            Goods goods = Singleton<GoodsReader>.GetInstance().FindGoods(data.goodsID);
            if (goods == null)
            {
                Debug.Log("要在栏位" + data.posID + "上填充的美女的goodsID" + data.goodsID + "没有找到！");
                return;
            }
          
            
            // posID is 1-based, matching the slot numbering used in UpdatePosConditions.
            Transform tran = this.hWorker.transform.GetChild(data.posID - 1);
            if (tran != null)
            {
                tran.Find("Suo").GetComponent<UISprite>().spriteName = "";
                tran.Find("Condition").GetComponent<UILabel>().text = "";
                tran.Find("CmdName").GetComponent<UILabel>().text = data.cmdName;
                tran.Find("Head").gameObject.SetActive(true);
                tran.Find("Head").GetComponent<UISprite>().spriteName = goods.strImage;               
                UIEventListener.Get(tran.gameObject).onClick = OnHgirlClick;
            }
            else
            {
                Debug.Log("hWorker下没有位置为" + (data.posID - 1) + "的子物体！");
            }
            
        }
        /// <summary>
        /// Updates the opration area.
        /// </summary>
        public void RefreshOprateArea()
        {
            // With no workers, the highlight and both timers are cleared, the escape shows 0%, and
            // the buttons go grey. UpdateCountTime returns early while hDetail is null, so they
            // stay grey.
            if (Singleton<BorderlandsReader>.GetInstance().dicHWorker.Count < 1)
            {
                this.hWorker.transform.GetChild(this.curSelectPos - 1).Find("Selected").gameObject.SetActive(false);
                this.hDetail = null;
                this.data.GetUIObject("BackTime").SetActive(false);
                this.data.GetUIObject("CDTime").SetActive(false);
                this.data.GetUIElem<UILabel>("Escape").text = "0%";
                this.SetOprateState(false);
                this.data.GetUIElem<UILabel>("ShowInfo1").text = "";
                this.data.GetUIElem<UILabel>("ShowInfo2").text = "";
                this.data.GetUIElem<UILabel>("ShowInfo3").text = "";
                return;
            }

            this.hDetail = Singleton<BorderlandsReader>.GetInstance().GetTarPosHgirlData(this.curSelectPos);
            if (this.hDetail == null)
            {//说明前面选中的位置上没有hgirl，或curSelectPos被赎回劳工操作改变。指定显示第一个能工作的hGirl
                // The fallback takes the first key in the dictionary's enumeration order and moves
                // curSelectPos to that worker's slot.
                List<ushort> digInto = new List<ushort>(
                    Singleton<BorderlandsReader>.GetInstance().dicHWorker.Keys);
                this.hDetail = Singleton<BorderlandsReader>.GetInstance().dicHWorker[digInto[0]];
                this.curSelectPos = this.hDetail.posID;
            }

            string showString = "";
            // manState 0 picks string 851 and any other value picks 852. The same text goes into
            // all three action panels.
            if (this.hDetail.manState == 0)
                showString = StringUtil.GetInstance().GetString(14, 851);
            else
                showString = StringUtil.GetInstance().GetString(14, 852);
            this.data.GetUIElem<UILabel>("ShowInfo1").text = showString;
            this.data.GetUIElem<UILabel>("ShowInfo2").text = showString;
            this.data.GetUIElem<UILabel>("ShowInfo3").text = showString;

            //显示它被选中
            this.hWorker.transform.GetChild(this.curSelectPos - 1).Find("Selected").gameObject.SetActive(true);
            // The escape percentage comes from the escape-table entry for the worker's current
            // ordNum, which OnWorkClick increments.
            this.data.GetUIElem<UILabel>("Escape").text
                = Singleton<HRobDataReader>.GetInstance().GetTagTimeEscape(this.hDetail.ordNum).tcValue + "%";
        }

        private void SetOprateState(bool canOp)
        {
            // This is called from RefreshOprateArea and, every frame, from UpdateCountTime. It
            // sets the flag and gives all three Start backgrounds the same sprite.
            this.canOperate = canOp;
            string spN = this.normalState;
            if (!canOp) spN = this.greyState;
            this.work.transform.Find("Start/Background").GetComponent<UISprite>().spriteName = spN;
            this.serve.transform.Find("Start/Background").GetComponent<UISprite>().spriteName = spN;
            this.manage.transform.Find("Start/Background").GetComponent<UISprite>().spriteName = spN;
        }

        /// <summary>
        /// Existing grid lines are reused in order, extra lines are built from the prefab, and
        /// surplus lines are hidden. For example, 5 children and 3 messages reuse 0–2 and hide 3–4,
        /// while 7 messages add 2 new lines.
        /// </summary>
        public void UpdateInfoGrid()
        {
            List<HworkerInfoData> tagTipMsgs = Singleton<BorderlandsReader>.GetInstance().hwInfoList;
            if (tagTipMsgs.Count <= 0)
            {
                this.ClearInfoGrid();
                return;
            }
            int gridChildCount = this.infoGrid.childCount;
            for (int i = 0, iLen = tagTipMsgs.Count; i < iLen; i++)
            {
                GameObject line = null;
                if (i < gridChildCount)
                {
                    line = this.infoGrid.GetChild(i).gameObject;
                    line.SetActive(true);
                }
                else
                {
                    line = ResourcesManager.GetInstance().Load("UI/Borderlands/HWorkerInfoLine") as GameObject;
                    this.textManager.InitText(line);
                    line = NGUITools.AddChild(this.infoGrid.gameObject, line) as GameObject;
                }
                // The line is named after its goodsID because OnRescueClick parses the parent's
                // name as a uint to look up the rescue data.
                line.name = tagTipMsgs[i].goodsID.ToString();
                this.SetLineDetails(line, i, tagTipMsgs[i]);
            }
            for (int i = tagTipMsgs.Count, iLen = this.infoGrid.childCount; i < iLen; i++)
            {
                this.infoGrid.GetChild(i).gameObject.SetActive(false);
            }
        }
        private void ClearInfoGrid()
        {
            for (int i = 0, iLen = this.infoGrid.childCount; i < iLen; i++)
            {
                this.infoGrid.GetChild(i).gameObject.SetActive(false);
            }
        }
        private void SetLineDetails(GameObject line, int i, HworkerInfoData data)
        {
            string nameC = Singleton<HRobDataReader>.GetInstance().GetTipMsg(data, true);
            UILabel label = line.transform.Find("Msg").GetComponent<UILabel>();
            label.text = nameC;
            label.autoResizeBoxCollider = true;//因为是代码修改的，所以需要更新碰撞器
            label.ResizeCollider();

            // Each line is placed below the previous one, using that line's Sprite separator
            // position. Lines therefore have to be laid out in index order, after the previous
            // line's separator has been set.
            if (i < 1)
            {
                line.transform.localPosition = Vector3.zero;//本地坐标
            }
            else
            {
                Transform lastTran = this.infoGrid.GetChild(i - 1);
                line.transform.localPosition
                    = lastTran.localPosition + lastTran.Find("Sprite").localPosition + new Vector3(0, -this.offset);
            }
            Transform btnR = line.transform.Find("RescueButton");
            if (data.msgType == BaseDef.hWorkerMsgType.HW_CANRESCUE)
            {     
                btnR.gameObject.SetActive(true);
                // The height values are integers, so half the button height truncates. For
                // example, with label 20, button 30 and offset 5, the button sits at y -40 and the
                // separator at -60. The next line then starts 65 below this one.
                float y = label.height + btnR.Find("Background").GetComponent<UISprite>().height / 2 + this.offset;
                btnR.localPosition = new Vector3(0, -y, 0);
                UIEventListener.Get(btnR.gameObject).onClick = OnRescueClick;
                line.transform.Find("Sprite").localPosition
                    = new Vector3(0, -2 * this.offset - btnR.Find("Background").GetComponent<UISprite>().height - label.height, 0);
            }
            else
            {
                btnR.gameObject.SetActive(false);
                // Without a rescue button, the separator sits one offset below the label.
                line.transform.Find("Sprite").localPosition = new Vector3(0, -label.height - this.offset, 0);
            }
        }

        public void PlayWorkAnimation(uint goodsID, byte type)
        {
            Goods goods = Singleton<GoodsReader>.GetInstance().FindGoods(goodsID);
            if (goods == null)
            {
                Debug.LogError("没有找到" + hDetail.goodsID + "对应的美女副官！");
                return;
            }
            
            // The base is parented under UIRoot/Camera, and the model is placed 2 units in front
            // of the base's Center point.
            dizuo = ResourcesManager.GetInstance().Load("UI/Borderlands/Dizuo") as GameObject;
            dizuo = NGUITools.AddChild(GameObject.Find("UIRoot/Camera"), dizuo);
            dizuo.transform.localPosition = new Vector3(0, 51, 0);
            hModel = Instantiate(ResourcesManager.GetInstance()
                .Load("Model/Beyonetta/" + goods.strImage + "_G")) as GameObject;
            hModel.transform.position = this.dizuo.transform.Find("Center").position + new Vector3(0, 0, -2);
            hModel.transform.localEulerAngles = initAngle;
            hModel.transform.localScale = this.initScale;
            Animation animation = this.hModel.GetComponent<Animation>();
            Animation animFromResource = ResourcesManager.GetInstance()
                .Load("Motion/C_Beauty aides_GG", typeof(Animation)) as Animation;
            // Every clip in the shared motion resource is copied into the model's Animation, so
            // the clip names below must exist in that resource.
            IEnumerator itor = animFromResource.GetEnumerator();
            AnimationState state;
            while (itor.MoveNext())
            {
                state = itor.Current as AnimationState;
                animation.AddClip(state.clip, state.name);
            }
            string animationName = "";
            // The types 1, 2 and 3 match the Work, Serve and Manage mapping in OnWorkClick.
            if (type == 1)
            {
                animationName = "cooly";
            }
            else if (type == 2)
            {
                animationName = "maltreat";
            }
            else if (type == 3)
            {
                animationName = "manage";
            }
            else
            {
                DebugUtil.GetInstance().Log(type + "");
            }
            animation.Play(animationName);
            AudioContorller.GetInstance().Play("Audio/HAudio/work" + type);
            // The page is restored one second after the clip ends, so a 2.5 s clip gives 3.5 s.
            // The invoked method name must match SetHmodelInvisible.
            this.Invoke("SetHmodelInvisible", 1.0f + animation.GetClip(animationName).length);
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Destroys the model and shows the page again.
        /// </summary>
        private void SetHmodelInvisible()
        {
            //美女播放完动画就销毁掉
            Destroy(this.hModel);
            Destroy(this.dizuo);
            this.gameObject.SetActive(true);
        }
        private void OnRescueClick(GameObject go)
        {
            // The button's parent line is named after a goodsID in UpdateInfoGrid, and the rescue
            // record is looked up by that value.
            HworkerInfoData tag = Singleton<BorderlandsReader>.GetInstance().GetTagRescueData(uint.Parse(go.transform.parent.name));
            if (tag == null)
            {
                Debug.Log("出现不应该有解救按钮的提示信息，检查数据是否发送错误！");
                return;
            }
            // Battle settings are stored on Battlefield before the rescue request is sent. They
            // are a random battle scene, dungeon -1 and the capture-rescue PK type.
            Battlefield.GetInstance().SetSceneID(Singleton<SceneManager>.GetInstance().GetRandomBattleScene());
            Battlefield.GetInstance().SetDungeonID(-1);
            Battlefield.GetInstance().pktype = Battlefield.PK_TYPE.PK_CAPTURE_RESCUE;
            NetManager.getInstance().GetReady4Rescue(tag.cmdGuid, tag.hGuid); 

        }
        private void OnWorkClick(GameObject go) 
        {
            if (hDetail == null)
            {
                Debug.Log("尝试奴役的美女没有存在于dicHWorker中！");
                return;
            }
            if (!this.canOperate)
                return;           
            string name = go.transform.parent.name;
            byte type = 0;
            // The action type comes from the button's parent panel name: Work is 1, Serve is 2 and
            // Manage is 3. Any other name sends nothing.
            if ("Work" == name)
            {
                type = 1;
            }
            else if ("Serve" == name)
            {
                type = 2;
            }
            else if ("Manage" == name)
            {
                type = 3;
            }
            if (type == 0)
            {
                Debug.Log("检查UI，没有找到对应的按钮名字或者按钮名字与代码不符");
                return;
            }
            NetManager.getInstance().SendH2Work(hDetail.posID, type);
            // The order count and cooldown are updated locally right after sending. For example, a
            // cdTime of 3600 greys the buttons for an hour through UpdateCountTime without waiting
            // for a reply.
            this.hDetail.ordNum++;//次数加一
            //更新下一次的时间戳
            uint cd = Singleton<HRobDataReader>.GetInstance().GetTagTimeEscape(hDetail.ordNum).cdTime;
            this.hDetail.workCDTime = Game.GetInstance().GetServerTime().AddSeconds((double)cd);
            this.RefreshOprateArea();
        }        
        private void ReviewPage()
        {
            this.gameObject.SetActive(true);           
        }
        private void OnPosClick(GameObject go)
        {
            // Slot clicks are blocked with a tip once robTimes reaches 0.
            if (this.robTimes <= 0)
            {
                Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 206), null, 0, true, 0.8f);
                return;
            }
            this.curSelectPos = ushort.Parse(go.name);
            this.arrest.SetActive(true);
            this.arrestPage.UpdateOther(this.curSelectPos);
            // The capture target list is requested from the server only once. After that, the
            // capture page rebuilds its list from data already stored.
            if (!Singleton<BorderlandsReader>.GetInstance().isSend4CatchData)
            {//捉奴名单还没有发过请求
                NetManager.getInstance().Quest4TargetData();
            }
            else
            {
                this.arrestPage.UpdateTarList();
            }
        }
        

        private void OnHgirlClick(GameObject go)
        {           

            //把以前的标记消除
            this.hWorker.transform.GetChild(this.curSelectPos - 1).Find("Selected").gameObject.SetActive(false);
            this.curSelectPos = ushort.Parse(go.name);

            this.RefreshOprateArea();
        }
        private void OnClick(GameObject go)
        {
            if ("Back" == go.name)
            {
                // The reminder is scheduled before the page hides. The parent is refreshed and
                // reactivated only when it is the BorderlandsPage object.
                this.SetShortInfoCall();
                this.gameObject.SetActive(false);
                if (this.parent != null && this.parent.name == "BorderlandsPage")
                {
                    this.parent.GetComponent<BorderlandsPage>().isClick = true;
                    this.parent.GetComponent<BorderlandsPage>().RefreshMark();
                    this.parent.gameObject.SetActive(true);
                }
            }
            else if ("Detail" == go.name)
            {
                // Detail shows the income description overlay, and CollideHDetail hides it again.
                this.hIncomeDes.SetActive(true);
                return;
            }
            else if ("CollideHDetail" == go.name)
            {
                this.hIncomeDes.SetActive(false);
                return;
            }
        }
        /// <summary>
        /// Sets the short info call.
        /// </summary>
        private void SetShortInfoCall()
        {
            // The reminder delay is the earliest workCDTime, capped at two days from now. For
            // example, cooldowns ending in 3 h and 5 h give 10800 seconds.
            DateTime finalTime = Game.GetInstance().GetServerTime().AddDays(2);
            //获得最近醒来的女神的时间
            foreach (var item in Singleton<BorderlandsReader>.GetInstance().dicHWorker.Values)
            {
                if (item.workCDTime < finalTime)
                    finalTime = item.workCDTime;
            }
            if (Singleton<BorderlandsReader>.GetInstance().dicHWorker.Count > 0)
            {
                //hgirl也创建，不过基本不会出现，因为要拘留、工作后2天。保险起见，加了个大于等于，这样至少2天会进来休整一次 
                TimeSpan ts = finalTime - Game.GetInstance().GetServerTime();
                Game.GetInstance().AddHLazyWorkerShortInfo((float)ts.TotalSeconds);
            }
            else
            {//休息的时间少，hgirl醒来后，在UI上显示点什么，避免溜掉
                Game.GetInstance().CheckHLazyCall();
            }
        }

        private void UpdateCountTime()
        {//渡过了2天时间之后，已经从本数据表上登出的直接重新初始化画面，也有可能以前的hgirl回来，详情看NetManager.Game Respone S2CErrorTarget
            if (this.hDetail == null)
            {
                this.data.GetUIObject("CDTime").SetActive(false);
                this.data.GetUIObject("BackTime").SetActive(false);
                return;
            }

            // The escape time is stored in a different time format and converted before being
            // compared with the server clock. The cooldown is already a DateTime.
            this.escapTime = CloverUtils.CPlusTime2CSharp(this.hDetail.escapeOffset);
            this.cdTime = this.hDetail.workCDTime;
            DateTime now = Game.GetInstance().GetServerTime();

            TimeSpan ts = this.escapTime - now;//兼容C#和C++的情况下才能用这种方法相减
            if (ts <= new TimeSpan(0))//不能用editTime-Time.now
            {
                this.data.GetUIObject("BackTime").SetActive(false);
            }
            else
            {
                this.data.GetUIObject("BackTime").SetActive(true);
                // Only the Hours, Minutes and Seconds components of the span are shown, each
                // padded to two digits.
                this.data.GetUIElem<UILabel>("BackTime").text = ts.Hours.ToString("D2")
                            + ":" + ts.Minutes.ToString("D2")
                            + ":" + ts.Seconds.ToString("D2");
            }
                        
            ts = this.cdTime - now;
            // A finished cooldown re-enables the buttons and hides its timer. A running cooldown
            // greys the buttons and shows the remaining time.
            if (ts <= new TimeSpan(0))
            {
                this.SetOprateState(true);
                this.data.GetUIObject("CDTime").SetActive(false);
                return;
            }
            this.SetOprateState(false);
            this.data.GetUIObject("CDTime").SetActive(true);
            this.data.GetUIElem<UILabel>("CDTime").text = ts.Hours.ToString("D2")
                        + ":" + ts.Minutes.ToString("D2")
                        + ":" + ts.Seconds.ToString("D2");
            
        }
        private void Update()
        {
            // Unity calls Update every frame while the page is active, so the timers and button
            // enablement are rebuilt every frame.
            this.UpdateCountTime();
        }
    }
}
