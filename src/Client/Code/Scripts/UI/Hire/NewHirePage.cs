/*
 * Drives the recruitment screen: on open it binds labels and buttons and either requests the
 * recruit info or fills the view, a draw click sends one of four requests, and the goods the
 * server returns are queued through AddResult. Update is the hub: every frame it refreshes the B
 * and C countdowns and, once results are queued and no sequence is running, starts one with
 * Time2ShowResult. The sequence is a chain of NGUI tween callbacks and Unity Invoke timers sharing
 * boxList, resultList, index, item and isShowing. Each step detaches its own callback before
 * handing on, and isShowing blocks draws, Again, Close and Back until the chain ends. Chest groups
 * sit three units apart on x with boxList[1] in front; the draw type adds an offset of -1, 0 or
 * +1, and GetOpenBoxName picks which chest child of the front group opens. Closing the page
 * restores the lids and group positions in the scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BaseDef;

#region 新建招募界面类
namespace CalriVex
{
    public class NewHirePage : UIPage
    {
        /// <summary>
        /// Re-shown by the Back button after the page is destroyed, if it is set; nothing in this
        /// class assigns it.
        /// </summary>
        public GameObject toBeStrongObj;

        GameObject resultShow = null;               // 结果显示节点
        /// <summary>
        /// Order matters: index 1 is the front group whose tween carries the chain callbacks and
        /// whose lid opens. UpdateBoxList rotates entries so the list follows screen order rather
        /// than the scene names. It stays empty when the chest root is not found.
        /// </summary>
        List<GameObject> boxList = new List<GameObject>();            // 宝箱列表
        /// <summary>
        /// Indices 0 and 1 come from the arm nodes under the chest root, index 2 from a light node
        /// under the root's parent; all three stay null when the root is missing.
        /// </summary>
        Animation[] mechanicalArm = new Animation[3];           // 机械手的动画组件列表，在界面打开和关闭时的播放动画
        /// <summary>
        /// Slots as used by the play calls: 0 gate opening, 1 sparks, 2 sliding, 3 item flight, 4
        /// troop appearance.
        /// </summary>
        AudioClip[] newhireAudios = new AudioClip[5];           // 新建招募界面音效
        Animator huaDaiAnim = null;                 // 招募动画物品动画挂件
        GameObject elecFire = null;                 // 开宝箱时的电火花
        GameObject boxOpenEffect = null;            // 宝箱打开效果（光圈特效）
        /// <summary>
        /// Example: after a C draw, Again sets it to 2, so Time2ShowResult moves by 1 + 2 = 3, one
        /// whole group spacing. ShowMove zeroes it on entry, after the caller has already added it
        /// into the offset.
        /// </summary>
        int factorDelta = 0;                        // 动态调节收起上去招募界面时每个宝箱的移动步长，保证头尾两个宝箱无缝

        /// <summary>
        /// Set when a request is sent and cleared by AddResult, on the first result for single
        /// draws or the tenth for the ten-draw; while set, OnConscriptionClick ignores further draw
        /// clicks.
        /// </summary>
        bool isSendConsMsg = false;                 // 是否已经发送消息

        GameObject shuffle3 = null;                 // 免费招募界面
        bool showCBtn = false;                      // C招募“10次成功一次”图标显示，即是否打开C招募一次的界面
        GameObject isFirstDiaOfC = null;            // C招募界面右上角是否显示（首次免费C招募的引导提示）

        UILabel timeCountOfB = null;                // B招募倒计时Label
        UILabel timeCountOfC = null;                // C招募倒计时Label
        UILabel needTime4CSurprise = null;          // 抽取10次必得珍品限定幸运将领次数
        UILabel leftFreeTime4BType = null;          // 今日剩余免费招募次数
        UILabel ownTokenCount = null;               // 持有的令牌数
        UILabel diamond = null;                     // 游戏币，这里显示所有游戏面板上显示游戏币的Label
        /// <summary>
        /// Set just before each request and read by AddResult, the move offsets, GetOpenBoxName,
        /// the Again button and the single-versus-grid layout, so it must describe the draw whose
        /// results are arriving.
        /// </summary>
        byte nowConsType = (byte)CONSCRIPTION_TYPE.CONSCRIPTION_NULL;   // 当前抽取的宝箱类型

        /// <summary>
        /// Filled by AddResult, walked by ShowNewResult through index, and cleared when the walk
        /// ends or an id lookup fails; Update starts a show whenever it is non-empty and isShowing
        /// is false.
        /// </summary>
        List<ShowData> resultList = new List<ShowData>();   // 抽取到的物品列表
        /// <summary>
        /// Position in resultList of the item being shown; for ten-draws it is also the child name
        /// of its slot under ResultAll. Only the icon-finished callbacks advance it.
        /// </summary>
        int index = 0;                              // 抽取到的物品索引
        float fTimer = 0;                           // 计时器
        float waitTime = 0;                         // 等待某个运行状况完成的等待时间
        /// <summary>
        /// Set by ShowMove and ShowNewResult; cleared by Back2Start, by ShowBoxOpen when no results
        /// came, and when ShowNewResult ends or aborts its walk.
        /// </summary>
        bool isShowing = false;                     // 是否正在运行宝箱开关动画，显示抽到的物品的一系列过程

        /// <summary>
        /// 抽取到的一个物品的所有数据
        /// </summary>
        class ShowData
        {
            public bool isNeedShow = false;         // 显示的物品是否需要显示其开放模型（是否是部队）
            public tagDropGoods rGoods;             // 抽到的物品Id和数量
            public ShowData() { rGoods = new tagDropGoods(); }
        }

        /// <summary>
        /// Shown only for troop results; the sequence then pauses until the player taps
        /// Collider4TroopIcon, which shrinks it and continues.
        /// </summary>
        GameObject troopIconShow = null;            // 抽取到部队时的部队模型显示挂点
        /// <summary>
        /// The current result slot, shared by every icon and troop callback, so only one item
        /// animates at a time.
        /// </summary>
        GameObject item = null;                     // 当次需要显示的物品
        ShowData showData = null;                   // 抽取到的当前需要显示的物品

        /// <summary>
        /// Created on the first Hire click and reused afterwards; this page only deactivates itself
        /// and becomes the hire page's parent.
        /// </summary>
        HirePage hirePage = null;                   // 很可能在抽取过程中需要切换到免费提升保底次数界面，快速创建，节约内存，保持单例
        /// <summary>
        /// Set in InitPage when the player holds 100 or more troops; the next draw click only shows
        /// a message and clears it, so the click after that goes through.
        /// </summary>
        public bool needNotice = false;             // 购买消耗性服务功能按钮，是否需要提示

        public override void InitPage()
        {
            // Must run first: every later GetUIObject and GetUIElem lookup reads from what it
            // binds.
            data.InitDM(this.gameObject);           // 控件引用初始化
            // Turned back off in DestroyPage and when switching to the hire page.
            NetManager.getInstance().isHideTips = true;

            resultShow = data.GetUIObject("ResultShow");
            isFirstDiaOfC = data.GetUIObject("InfoFirst");
            timeCountOfB = data.GetUIElem<UILabel>("Time2");
            timeCountOfC = data.GetUIElem<UILabel>("Time3");
            needTime4CSurprise = data.GetUIElem<UILabel>("NeedTime");
            leftFreeTime4BType = data.GetUIElem<UILabel>("LeftTime");
            ownTokenCount = data.GetUIElem<UILabel>("OwnToken");
            diamond = data.GetUIElem<UILabel>("Diamond");
            troopIconShow = data.GetUIObject("TroopIconShow");
            shuffle3 = data.GetUIObject("Shuffle3");

            UILabel cCost = data.GetUIElem<UILabel>("CostCOnce");
            cCost.text = CloverUtils.FormatShow(Singleton<GlobalConfig>.GetInstance().Price4ConscriptionC);

            // Loaded before the chest block below, which plays slot 0 straight away.
            LoadAllAudioClips();                    // 音效初始化

            // A global scene lookup by path. When it fails, boxList stays empty and huaDaiAnim
            // null, and ShowMove then skips all chest animation and shows results directly.
            GameObject box = GameObject.Find("Scene05/AM");      // 读取上面已经拖出来的三个宝箱
            if (box != null)
            {
                boxList.Add(box.transform.Find("baoxiangGRP0").gameObject); // 第一个宝箱
                boxList.Add(box.transform.Find("baoxiangGRP1").gameObject); // 第二个宝箱
                boxList.Add(box.transform.Find("baoxiangGRP2").gameObject); // 第三个宝箱

                box.transform.Find("tiemen/tiemen").animation.Play("jidi_men01");  // 招募界面打开铁门
                AudioContorller.GetInstance().Play(newhireAudios[0]);               // 出啪啪啪啪的机械音，因为控制音效播放的类名改了暂时都用AudioContorller名字吧

                mechanicalArm[0] = box.transform.Find("jixieshou_01").animation;
                mechanicalArm[1] = box.transform.Find("jixieshou_01/jixieshou_02").animation;
                mechanicalArm[2] = box.transform.parent.Find("light/blue light").animation;

                huaDaiAnim = box.transform.Find("huadai_01").GetComponent<Animator>();
                // Hidden until a lid opens: ShowBoxOpen turns it on, and Close and Again turn it
                // off.
                boxOpenEffect = box.transform.parent.Find("guang_01/lv up").gameObject;
                boxOpenEffect.SetActive(false);

                elecFire = box.transform.Find("jixieshou_01/jixieshou_02/jidi_dianhuohua01").gameObject;    // 两机械爪之间的电火花
            }
            else
            {
                Debug.LogError("没有按照指定的路径‘Scene05/AM’找到宝箱根节点，此次抽取碎片将不会有动画表现！");
            }

            // Checked only once, when the page opens.
            if (Game.GetInstance().mainShape.m_mapTroop.Count >= 100)
            {
                needNotice = true;
            }

            // Prices on the B, C and ten-draw buttons are filled once from GlobalConfig; nothing
            // in this class refreshes them later.
            UILabel costB = data.GetUIObject("Shuffle2").transform.Find("Cost").GetComponent<UILabel>();
            costB.text = CloverUtils.FormatShow(Singleton<GlobalConfig>.GetInstance().Price4ConscriptionB);

            UILabel costC = data.GetUIObject("Shuffle3").transform.Find("Do/Cost").GetComponent<UILabel>();
            costC.text = CloverUtils.FormatShow(Singleton<GlobalConfig>.GetInstance().Price4ConscriptionC);

            UILabel cost = data.GetUIObject("Get4").transform.Find("Cost4Ten").GetComponent<UILabel>();
            cost.text = CloverUtils.FormatShow(Singleton<GlobalConfig>.GetInstance().Price4ConscriptionCTen);

            // While the flag is false the page asks the server for the recruit info, and
            // OnConscriptionClick refuses draws; once it is set, the view is filled from data
            // already held.
            if (!Singleton<RecruitReader>.GetInstance().conscription.isQuestConscription)
            {
                NetManager.getInstance().Quest4ConscriptionInfo();                     // 向服务器请求招募界面需要的数据
            }
            else
            {
                UpdateView();
            }

            // 设置按钮单击事件
            UIEventListener.Get(data.GetUIObject("Hire")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Resource")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Back")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Close")).onClick = OnClick;              // 每次抽一次的结果面板页面底部遮罩，点击关闭面板
            UIEventListener.Get(data.GetUIObject("Collider4TroopIcon")).onClick = OnClick; // 点击缩小部队模型显示
            UIEventListener.Get(shuffle3).onClick = OnClick;                                // 点击切换C招募的显示
            UIEventListener.Get(data.GetUIObject("Get1")).onClick = OnConscriptionClick;    // 抽取令牌招募
            UIEventListener.Get(data.GetUIObject("Get2")).onClick = OnConscriptionClick;    // B招募
            UIEventListener.Get(data.GetUIObject("Get3")).onClick = OnConscriptionClick;    // C招募一次
            UIEventListener.Get(data.GetUIObject("Get4")).onClick = OnConscriptionClick;    // 金币十连抽
            UIEventListener.Get(data.GetUIObject("Again")).onClick = OnClick4Again;         // 抽一次的结果显示界面，点击再抽同类型

            // Every result slot starts hidden.
            ClearAllIcon();
        }

        public override void DestroyPage()
        {
            // Undoes the flag InitPage set.
            NetManager.getInstance().isHideTips = false;

            // Runs before the page object is destroyed, because it walks boxList and the chest
            // objects in the scene.
            CloseAllBox();          // 还原所有宝箱开盖和位置

            GameObject.Destroy(this.gameObject);
            if (Game.GetInstance().mainUI != null)
            {
                Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.HIRE_MARK);
                Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.PLAYER_MARK);
                Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.TROOP_MARK);    // 部队列表上的部队数量更新是在关闭招募界面时才发请求
            }
        }

        /// <summary>
        /// 界面延迟更新回调
        /// </summary>
        protected override void UpdateView4Dely()
        {
            UpdateRes();          // 更新显示的资源数量
        }

        #region 初始化
        /// <summary>
        /// 界面音效文件初始化
        /// </summary>
        private void LoadAllAudioClips()
        {
            // Each result is cast with as, so an asset that is not an AudioClip leaves null in
            // that slot.
            newhireAudios[0] = ResourcesManager.GetInstance().Load("Audio/kaiqi") as AudioClip;
            newhireAudios[1] = ResourcesManager.GetInstance().Load("Audio/dianhan") as AudioClip;
            newhireAudios[2] = ResourcesManager.GetInstance().Load("Audio/huadong") as AudioClip;
            newhireAudios[3] = ResourcesManager.GetInstance().Load("Audio/Effect/chouka") as AudioClip;
            newhireAudios[4] = ResourcesManager.GetInstance().Load("Audio/Battlefield/Star") as AudioClip;
        }

        /// <summary>
        /// 关闭界面，所有宝箱合上盖子并归位
        /// </summary>
        private void CloseAllBox()
        {
            // 将所有宝箱取消开盖动画
            for (int i = 0; i < boxList.Count; i++)
            {
                // Each child of a group is a chest with a lid node named gaizi. After stopping the
                // lid clip, the lid rotation is set directly to (270, 0, 0), the same closed pose
                // UpdateBoxList uses.
                for (int j = 0, lenth = boxList[i].transform.childCount; j < lenth; j++)
                {
                    boxList[i].transform.GetChild(j).Find("gaizi").animation.Stop("jidi_baoxiang01");
                    boxList[i].transform.GetChild(j).Find("gaizi").eulerAngles = new Vector3(270, 0, 0);
                }
            }

            boxList.Clear();        // 界面destroy后立即又创建招募界面时，宝箱会回不到预设的原位，所以把宝箱“组”都挪回去

            GameObject box = GameObject.Find("Scene05/AM");     // 读取上面已经拖出来的三个宝箱
            if (box != null)
            {
                // Positions are set by object name because boxList may have been rotated. (-7997,
                // -8000, -8003) is the layout ResetBoxPos also uses: three units apart with GRP1
                // in the middle.
                box.transform.Find("baoxiangGRP0").localPosition = new Vector3(-7997f, 1f, 1f); // 第一个宝箱，都挪回初始位置
                box.transform.Find("baoxiangGRP1").localPosition = new Vector3(-8000f, 1f, 1f); // 第二个宝箱
                box.transform.Find("baoxiangGRP2").localPosition = new Vector3(-8003f, 1f, 1f); // 第三个宝箱
            }
        }
        #endregion

        #region 抽取相关逻辑
        /// <summary>
        /// 设置抽取到的物品的数据
        /// </summary>
        /// <param name="index">抽取的物品的Id</param>
        /// <param name="count">抽取的物品的数量</param>
        /// <param name="isNeedShow">抽取的物品是否需要显示其模型</param>
        public void AddResult(uint index, uint count, bool isNeedShow)
        {
            // Each call queues one item; Update picks the queue up on its next frame.
            ShowData sd = new ShowData();
            sd.rGoods.nGoodsID = index;
            sd.rGoods.nCount = count;
            sd.isNeedShow = isNeedShow;
            resultList.Add(sd);

            // Single draws unlock on the first item, and ten-draws only once ten items are queued,
            // the same count Time2ShowResult waits for.
            if (nowConsType < (byte)CONSCRIPTION_TYPE.CONSCRIPTION_10)
            {
                isSendConsMsg = false;                      // 担心出现极个别情况导致界面死锁，不能再进行抽取操作，所以在收到结果时将isSendConsMsg设为false
            }
            if (nowConsType >= (byte)CONSCRIPTION_TYPE.CONSCRIPTION_10 && resultList.Count >= 10)
            {
                isSendConsMsg = false;
            }
        }

        private void UpdateRes()
        {
            // Counts of goods 50003 and 50011 come from the player's resource package: 50003 goes
            // to the diamond label through FormatShow, and 50011 to the token label as a plain
            // number.
            uint dia = Game.GetInstance().mainShape.FindGoodsINResPkg(50003);
            diamond.text = CloverUtils.FormatShow(dia);

            uint token = Game.GetInstance().mainShape.FindGoodsINResPkg(50011);
            ownTokenCount.text = token.ToString();
        }

        /// <summary>
        /// 获得需要播放动画的宝箱名称，根据当前抽取的宝箱的类型
        /// </summary>
        /// <returns></returns>
        string GetOpenBoxName()
        {
            string result = "";
            // C and the ten-draw open the same chest child; any other type matches no case.
            switch (nowConsType)
            {
                case (byte)CONSCRIPTION_TYPE.CONSCRIPTION_A:
                    result = "Baoxiang_tong";
                    break;
                case (byte)CONSCRIPTION_TYPE.CONSCRIPTION_B:
                    result = "Baoxiang_yin";
                    break;
                case (byte)CONSCRIPTION_TYPE.CONSCRIPTION_C:
                case (byte)CONSCRIPTION_TYPE.CONSCRIPTION_10:
                    result = "Baoxiang_jin";
                    break;
            }
            return result;
        }

        /// <summary>
        /// 开箱子动画播放
        /// </summary>
        private void PlayMechanicalArm()
        {
            // Runs as the finish callback of the front group's tween, or directly from ShowMove
            // when the offset is 0; either way it clears both slide flags ShowMove set.
            huaDaiAnim.SetBool("goleft", false);
            huaDaiAnim.SetBool("goRight", false);

            TweenPosition tween = boxList[1].GetComponent<TweenPosition>();
            // Detached here so a later tween on this group does not start the arm again.
            EventDelegate.Remove(tween.onFinished, PlayMechanicalArm);    // 移除回调

            mechanicalArm[0].Play("jidi_shoubi01");
            mechanicalArm[1].Play("jidi_shoubi02");
            mechanicalArm[2].Play("jidi_deng01");
            // The lid sequence starts when the second arm clip ends; ShowBoxOpen then stops the
            // arm and pins its pose.
            float waitTime = mechanicalArm[1].GetClip("jidi_shoubi02").length;
            Invoke("ShowBoxOpen", waitTime);

            // Sparks start 0.8 s in and are hidden again by ShowBoxOpen.
            Invoke("StartElectricFire", 0.8f);      // 电火花播放时机与动画匹配，写死播放时间
        }

        /// <summary>
        /// 停止机械手动画，并将机械手摆到开箱的位置
        /// </summary>
        private void StopMechanicalArm()
        {
            // 机械手动画
            mechanicalArm[0].Stop("jidi_shoubi01");
            mechanicalArm[1].Stop("jidi_shoubi02");
            // After stopping, fixed local angles put both joints into the opening pose, wherever
            // the clips stopped.
            mechanicalArm[0].gameObject.transform.localEulerAngles = new Vector3(-22f, (-12.88f), 4.9f);        // 写死打开箱子时机械手的角度
            mechanicalArm[1].gameObject.transform.localEulerAngles = new Vector3(15.26f, 0, 0);
        }

        /// <summary>
        /// 播放机械爪之间的电火花
        /// </summary>
        private void StartElectricFire()
        {
            AudioContorller.GetInstance().Play(newhireAudios[1]);       //  电火花音效

            elecFire.SetActive(true);
        }

        /// <summary>
        /// 开宝箱动画，开宝箱时播放物品出现的音效
        /// </summary>
        private void ShowBoxOpen()
        {
            elecFire.SetActive(false);
            StopMechanicalArm();
            // Opens the lid of the chest child chosen by draw type inside the front group
            // boxList[1].
            boxList[1].transform.Find(GetOpenBoxName() + "/gaizi").animation.Play("jidi_baoxiang01");
            boxOpenEffect.SetActive(true);
            // With results queued, the first item appears after the lid clip's length. With none,
            // the chain stops here, and a waiting mask stays up until Update sees results and
            // closes it, or until six seconds pass.
            if (resultList.Count > 0)
            {
                float waitTime = boxList[1].transform.Find(GetOpenBoxName() + "/gaizi").animation.GetClip("jidi_baoxiang01").length; // 宝箱打开的持续时长，等动画结束后出现物品（不能监听动画播放结束的回调）
                Invoke("ShowNewResult", waitTime);
            }
            else
            {
                isShowing = false;
                CloverUtils.OpenWaitingPage();       // 打开等待界面，等待服务器回复物品，所以要遮罩
                Invoke("CloseWaitingPage", 6f);       // 服务器在6秒内没有回包，超时
                Debug.LogError("怎么没有收到服务器回复的物品？");
            }
        }

        /// <summary>
        /// A named method so Invoke can reach it; Update also calls it on each frame where it
        /// starts a show.
        /// </summary>
        private void CloseWaitingPage()
        {
            CloverUtils.CloseWaitingPage();
        }

        /// <summary>
        /// 箱子向左（抽取）或向右（收回）移动
        /// </summary>
        /// <param name="factor">移动量</param>
        /// <param name="isOpen">true表示打开箱子，false表示撤销抽取</param>
        private void ShowMove(int factor, bool isOpen)
        {
            // Locks the page at once, so Update does not call Time2ShowResult again on the next
            // frame while the tweens run.
            isShowing = true;
            factorDelta = 0;        // 动态调节收起上去招募界面时每个宝箱的移动步长，重置防止显示错误

            if (boxList.Count == 0 || huaDaiAnim == null)     // 没有宝箱节点时不播放动画，直接显示结果
            {
                if (isOpen)
                {
                    ShowNewResult();
                }
                else
                {
                    isShowing = false;
                }
                return;
            }

            // Offset 0 with isOpen, as on a first B draw, needs no slide, so the arm starts at
            // once; offset 0 when closing still falls through and tweens by zero.
            if (factor == 0)
            {
                if (isOpen)
                {
                    PlayMechanicalArm();
                    return;
                }
            }

            // Positive offsets move the groups toward larger x and set goleft; zero or negative
            // offsets set goRight.
            if (factor > 0)
            {
                huaDaiAnim.SetBool("goleft", true);
            }
            else
            {
                huaDaiAnim.SetBool("goRight", true);
            }

            AudioContorller.GetInstance().Play(newhireAudios[2]);       // 滑动音效

            // Example: -7999.6 becomes -7999, so the offsets add to whole numbers and the boundary
            // test below compares whole values.
            NormalizeAllBoxPos();                   // 将宝箱的位置取整，确保单次调整位移量不会超过界面指定边界

            // From the start layout (-7997, -8000, -8003) with offset 3: -8000 + 3 = -7997 is past
            // -7999, so UpdateBoxList moves the right-end group to -8006, and the tweens end at
            // -7997, -8000, -8003, the same picture shifted one slot. With offset 1 the test fails
            // (-7999), and the groups just slide to -7996, -7999, -8002.
            if (boxList[1].transform.localPosition.x + factor > -7999)
            {
                UpdateBoxList();                    // 调整箱子顺序，处理一次移动之后的边界溢出
            }

            // A TweenPosition is added to each group on first use; from is the group's current
            // spot, so each tween starts wherever the last tween or a wrap left it.
            for (int i = 0, j = boxList.Count; i < j; i++)  // 移动箱子
            {
                TweenPosition tweenPos = boxList[i].GetComponent<TweenPosition>();
                if (tweenPos == null)
                {
                    tweenPos = boxList[i].AddComponent<TweenPosition>();
                }
                tweenPos.from = boxList[i].transform.localPosition;
                tweenPos.to = tweenPos.from + new Vector3(factor, 0, 0);
                tweenPos.enabled = true;
                tweenPos.ResetToBeginning();
            }

            // Only the front group's tween carries the callback, so a single finish event
            // continues the chain even though three tweens run.
            TweenPosition tween = boxList[1].GetComponent<TweenPosition>();
            if (isOpen)
            {
                EventDelegate.Add(tween.onFinished, PlayMechanicalArm);    // 箱子移动结束后开启机械手动画
            }
            else
            {
                EventDelegate.Add(tween.onFinished, Back2Start);        // 箱子归位后解除动画播放的控制锁
            }
        }

        private void Back2Start()
        {
            // Finish callback of a closing move: clears the slide flags and the isShowing lock,
            // then detaches itself so a later opening move on the same tween does not call it.
            huaDaiAnim.SetBool("goleft", false);
            huaDaiAnim.SetBool("goRight", false);

            isShowing = false;

            TweenPosition tween = boxList[1].GetComponent<TweenPosition>();
            EventDelegate.Remove(tween.onFinished, Back2Start);    // 移除回调
        }

        /// <summary>
        /// 使用CeilToInt将每个宝箱的位置取整，容错一次移动箱子的补偿
        /// </summary>
        private void NormalizeAllBoxPos()
        {
            for (int i = 0, j = boxList.Count; i < j; i++)
            {
                Vector3 vector = boxList[i].transform.localPosition;
                // CeilToInt rounds toward larger x, e.g. -8000.02 becomes -8000.
                boxList[i].transform.localPosition = new Vector3(Mathf.CeilToInt(vector.x), vector.y, vector.z);
            }
        }

        /// <summary>
        /// 调整箱子顺序，设置正确的位置
        /// </summary>
        private void UpdateBoxList()
        {
            // Rotates the list left: the old front becomes index 0, the old left end becomes the
            // front, and the old index 0, which has the largest x, moves to three units left of
            // the new front.
            GameObject box = boxList[0];
            boxList[0] = boxList[1];
            boxList[1] = boxList[2];
            boxList[2] = box;

            // Example: from (-7997, -8000, -8003) the list becomes GRP1, GRP2, GRP0, and GRP0 goes
            // to -8003 - 3 = -8006.
            boxList[2].transform.localPosition = boxList[1].transform.localPosition + new Vector3(-3, 0, 0);

            // Only indices 1 and 2 are reset: the groups that will sit in front and at the left
            // end after the move.
            for (int i = 1; i < 3; i++)     // 箱子顺序改变之后，需要手动停掉之前已经放过的开盖动画，恢复合上的状态。
            {
                for (int k = 0, j = boxList[i].transform.childCount; k < j; k++)
                {
                    boxList[i].transform.GetChild(k).Find("gaizi").animation.Stop("jidi_baoxiang01");
                    boxList[i].transform.GetChild(k).Find("gaizi").eulerAngles = new Vector3(270, 0, 0);
                }
            }

            // If the new front sits right of -8000, ResetBoxPos places the three groups in list
            // order at -7997, -8000, -8003 before the tweens add the offset.
            if (boxList[1].transform.localPosition.x > -8000)   // 这次位置调整，防止超出边界
            {
                ResetBoxPos();
            }
        }
        private void ResetBoxPos()
        {
            // Index 0 gets the largest x, and the others follow three units apart.
            boxList[0].transform.localPosition = new Vector3(-7997, 1, 1);
            boxList[1].transform.localPosition = new Vector3(-7997 - 3, 1, 1);
            boxList[2].transform.localPosition = new Vector3(-7997 - 3 - 3, 1, 1);
        }

        /// <summary>
        /// 更新再抽一次按钮上显示的消耗
        /// </summary>
        private void UpdateAgainBtn()
        {
            UILabel costText = resultShow.transform.Find("ResultBtn/Again/Cost").GetComponent<UILabel>();
            UISprite hey = costText.transform.GetChild(0).GetComponent<UISprite>();      // 有点丑陋依赖于结构

            // Shows the cost of repeating the current type: token draws show the player's total of
            // goods 50011 with sprite "15", and the diamond-priced types show their configured
            // price with sprite "7".
            switch (nowConsType)
            {
                case (byte)CONSCRIPTION_TYPE.CONSCRIPTION_A:
                    uint num = Game.GetInstance().mainShape.GetGoodsTotalNum(50011);
                    costText.text = CloverUtils.FormatShow(num);
                    hey.spriteName = "15";
                    break;
                case (byte)CONSCRIPTION_TYPE.CONSCRIPTION_B:
                    costText.text = CloverUtils.FormatShow(Singleton<GlobalConfig>.GetInstance().Price4ConscriptionB);
                    hey.spriteName = "7";
                    break;
                case (byte)CONSCRIPTION_TYPE.CONSCRIPTION_C:
                    costText.text = CloverUtils.FormatShow(Singleton<GlobalConfig>.GetInstance().Price4ConscriptionC);
                    hey.spriteName = "7";
                    break;
                case (byte)CONSCRIPTION_TYPE.CONSCRIPTION_10:
                    costText.text = CloverUtils.FormatShow(Singleton<GlobalConfig>.GetInstance().Price4ConscriptionCTen);
                    hey.spriteName = "7";
                    break;
            }
        }
        #endregion

        /// <summary>
        /// 服务器返回招募信息，界面显示控制
        /// </summary>
        public void UpdateView()
        {
            // Also called from InitPage when the info is already held and at the end of every
            // result sequence in ShowNewResult.
            UpdateRes();
            RefreshMark();

            ConscriptionData consData = Singleton<RecruitReader>.GetInstance().conscription;

            leftFreeTime4BType.text = consData.leftTime4B.ToString();          // 这是每日可抽取次数
            TimeSpan span = (consData.nextFreeTime4B - Game.GetInstance().GetServerTime());        // 距离下次免费B招募的时间
            // B shows as free only when daily free draws remain and the next free time has passed;
            // e.g. leftTime4B 2 with the free time five minutes ahead still shows the cost.
            if (consData.leftTime4B > 0)        // 今日还有免费次数
            {
                if (span > TimeSpan.Zero)       // 免费时间还没到
                {
                    ChangeState(data.GetUIObject("Get2"), false);
                }
                else
                {
                    ChangeState(data.GetUIObject("Get2"), true);
                }
            }
            else
            {
                ChangeState(data.GetUIObject("Get2"), false);
            }

            if (consData.state4C == 0)      // 首次C招募提示
            {
                isFirstDiaOfC.SetActive(true);
            }
            else
            {
                isFirstDiaOfC.SetActive(false);
            }
            needTime4CSurprise.text = consData.needTime4Surprise.ToString();

            // For C, only the cost or free text inside View is switched here; the Get3 free icon
            // is turned on by UpdateTimeCountLabel, which runs every frame.
            span = (consData.nextFreeTime4C - Game.GetInstance().GetServerTime());
            if (span > TimeSpan.Zero)
            {
                shuffle3.transform.Find("View/CostCOnce").gameObject.SetActive(true);
                shuffle3.transform.Find("View/Free").gameObject.SetActive(false);
                ChangeState(data.GetUIObject("Get3"), false);
            }
            else
            {
                shuffle3.transform.Find("View/CostCOnce").gameObject.SetActive(false);
                shuffle3.transform.Find("View/Free").gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// 更新此界面展示的3大类招募是否可招的小红点提示信息
        /// </summary>
        private void RefreshMark()
        {
            // Shuffle1 and Shuffle2 are reached as siblings of Shuffle3 through its parent. Marks:
            // token when any token is held, B when the free time has passed and daily free draws
            // remain, and C when its free time has passed.
            Transform tChild = shuffle3.transform.parent;
            bool isShow = false;
            uint t = Game.GetInstance().mainShape.FindGoodsINResPkg(50011);
            if (t > 0)
            {
                isShow = true;
            }
            tChild.Find("Shuffle1/Notice").gameObject.SetActive(isShow);            // 令牌招募按钮上面的notice

            isShow = false;


            // 提示可免费做1次B招募
            ConscriptionData data = Singleton<RecruitReader>.GetInstance().conscription;
            TimeSpan span = (data.nextFreeTime4B - Game.GetInstance().GetServerTime());
            if (span <= TimeSpan.Zero && data.leftTime4B > 0)
            {
                isShow = true;
            }
            tChild.Find("Shuffle2/Notice").gameObject.SetActive(isShow);

            isShow = false;
            // 提示可免费做1次C招募
            span = (data.nextFreeTime4C - Game.GetInstance().GetServerTime());
            if (span <= TimeSpan.Zero)
            {
                isShow = true;
            }
            shuffle3.transform.Find("Notice").gameObject.SetActive(isShow);
        }

        /// <summary>
        /// 可购买状态更改
        /// </summary>
        /// <param name="go">可购买图标的父容器（两态切换图标的共同父容器）</param>
        /// <param name="isfree"></param>
        private void ChangeState(GameObject go, bool isfree)
        {
            // The cost node is a sibling named Cost under go's parent, and the free node is go's
            // first child; exactly one is shown, e.g. isfree true shows the free child and hides
            // Cost.
            GameObject cost = go.transform.parent.Find("Cost").gameObject;
            GameObject free = go.transform.GetChild(0).gameObject;

            cost.SetActive(!isfree);
            free.SetActive(isfree);
        }

        #region 监听事件回调
        private void OnClick4Again(GameObject go)
        {
            if (isShowing)
            {
                return;         // 正在播放动画时不响应
            }

            // Clears the last result and repeats the same draw by calling OnConscriptionClick with
            // that button, so all of its checks and charges apply again.
            ClearAllIcon();

            resultShow.SetActive(false);
            boxOpenEffect.SetActive(false);

            // factorDelta is chosen so that Time2ShowResult's base offset plus it equals 3 for
            // each of the four types: A -1 + 4, B 0 + 3, C and ten 1 + 2, one full group spacing.
            switch (nowConsType)
            {
                case (byte)CONSCRIPTION_TYPE.CONSCRIPTION_A:
                    factorDelta = 4;
                    OnConscriptionClick(data.GetUIObject("Get1"));
                    break;
                case (byte)CONSCRIPTION_TYPE.CONSCRIPTION_B:
                    factorDelta = 3;
                    OnConscriptionClick(data.GetUIObject("Get2"));
                    break;
                case (byte)CONSCRIPTION_TYPE.CONSCRIPTION_C:
                    factorDelta = 2;
                    OnConscriptionClick(data.GetUIObject("Get3"));
                    break;
                case (byte)CONSCRIPTION_TYPE.CONSCRIPTION_10:
                    factorDelta = 2;
                    OnConscriptionClick(data.GetUIObject("Get4"));
                    break;
                default:
                    resultShow.SetActive(false);
                    break;
            }
        }

        private void ChangeShuffle3State(bool showBtn)
        {
            // Swaps Shuffle3 between its Do buttons and its View panel and records the side in
            // showCBtn, so the next Shuffle3 click flips it back.
            shuffle3.transform.Find("Do").gameObject.SetActive(showBtn);
            shuffle3.transform.Find("View").gameObject.SetActive(!showBtn);
            shuffle3.animation.Play("Anim_Selectbtn085");
            showCBtn = showBtn;
        }

        private void OnConscriptionClick(GameObject go)
        {
            // The notice consumes this click only.
            if (needNotice)
            {
                CloverUtils.OpenMessageBox(StringUtil.GetInstance().GetString(14, 404), BaseDef.MSGBOX_TYPE.MSG_OK);
                needNotice = false;
                return;
            }

            // Blocked while a sequence plays, while a request awaits its results, or until the
            // recruit info flag is set.
            if (isShowing || isSendConsMsg || !Singleton<RecruitReader>.GetInstance().conscription.isQuestConscription)
            {
                return;       // 界面最新数据还没拉取到，禁止抽取
            }

            uint dia = Game.GetInstance().mainShape.FindGoodsINResPkg(50003);       // 当前持有的钻石数
            // The token draw passes an open check first, then needs at least one of goods 50011; a
            // uint count that is <= 0 can only be 0.
            if ("Get1" == go.name)
            {
                if (CloverUtils.IsOpen(go.name, true) == false)
                {
                    return;
                }

                uint token = Game.GetInstance().mainShape.FindGoodsINResPkg(50011);     // 当前持有的令牌数
                if (token <= 0)
                {
                    Goods item = Singleton<GoodsReader>.GetInstance().FindGoods(50011);  // 令牌不足提示
                    string describe = item.strName + StringUtil.GetInstance().GetString(11, 105);
                    Game.GetInstance().AddForcePlayTips(describe);
                    return;
                }

                // The type is stored before the request, so AddResult and the display read the
                // right type when results come.
                nowConsType = (byte)CONSCRIPTION_TYPE.CONSCRIPTION_A;
                NetManager.getInstance().DoShuffleA();
                isSendConsMsg = true;
            }
            else if ("Get2" == go.name)
            {
                // B is charged only while its free time has not arrived: then the diamond check
                // applies, and PurchasDiamond runs after the request. Once the time has passed,
                // neither the check nor the charge runs here.
                TimeSpan span = (Singleton<RecruitReader>.GetInstance().conscription.nextFreeTime4B - Game.GetInstance().GetServerTime());

                if (span.TotalSeconds > 0 && dia < Singleton<GlobalConfig>.GetInstance().Price4ConscriptionB)
                {
                    CloverUtils.OpenMsgBox(StringUtil.GetInstance().GetString(11, 007), gameObject.name, CloverUtils.Go2Charge);
                    return;
                }

                nowConsType = (byte)CONSCRIPTION_TYPE.CONSCRIPTION_B;
                NetManager.getInstance().DoShuffleB();
                isSendConsMsg = true;
                if (span.TotalSeconds > 0)
                {
                    CloverUtils.PurchasDiamond(PurchaseWay.Conscription_B, Singleton<GlobalConfig>.GetInstance().Price4ConscriptionB);
                }
            }
            else if ("Get3" == go.name)
            {
                TimeSpan span = (Singleton<RecruitReader>.GetInstance().conscription.nextFreeTime4C - Game.GetInstance().GetServerTime());
                if (span.TotalSeconds > 0)
                {
                    if (dia < Singleton<GlobalConfig>.GetInstance().Price4ConscriptionC)
                    {
                        CloverUtils.OpenMsgBox(StringUtil.GetInstance().GetString(11, 007), gameObject.name, CloverUtils.Go2Charge);
                        return;
                    }
                    // Paying for C sets state4C to 1, which hides the first-time hint on the next
                    // UpdateView.
                    Singleton<RecruitReader>.GetInstance().conscription.state4C = 1;       // 每次使用金币抽取，状态改变
                }

                nowConsType = (byte)CONSCRIPTION_TYPE.CONSCRIPTION_C;
                NetManager.getInstance().DoShuffleCOnce();
                isSendConsMsg = true;
                if (span.TotalSeconds > 0)
                {
                    CloverUtils.PurchasDiamond(PurchaseWay.Conscription_C, Singleton<GlobalConfig>.GetInstance().Price4ConscriptionC);
                }
            }
            else if ("Get4" == go.name)
            {
                // The ten-draw has no free path: it always needs the full ten-draw price in
                // diamonds and always calls PurchasDiamond.
                if (dia < Singleton<GlobalConfig>.GetInstance().Price4ConscriptionCTen)
                {
                    CloverUtils.OpenMsgBox(StringUtil.GetInstance().GetString(11, 007), gameObject.name, CloverUtils.Go2Charge);
                    return;
                }

                nowConsType = (byte)CONSCRIPTION_TYPE.CONSCRIPTION_10;
                NetManager.getInstance().DoShuffleCTen();
                isSendConsMsg = true;
                CloverUtils.PurchasDiamond(PurchaseWay.Conscription_D, Singleton<GlobalConfig>.GetInstance().Price4ConscriptionCTen);
            }
        }

        /// <summary>
        /// 模拟点击指定名称的按钮
        /// </summary>
        /// <param name="objName"></param>
        public void AutoClick(string objName)
        {
            // Routes to OnClick only, so it can press Back, Close, Hire, Resource, Shuffle3 or
            // Collider4TroopIcon, but not the draw buttons.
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
            if ("Back" == go.name)
            {
                if (isShowing)
                {
                    return;  // 动画播放中不能返回
                }

                // Back destroys the page first, returns to the scene only when a main UI exists,
                // and then shows toBeStrongObj if one was set.
                DestroyPage();
                if (Game.GetInstance().mainUI)
                {
                    Game.GetInstance().Return2Scene(true);
                }
                if (null != toBeStrongObj)
                {
                    toBeStrongObj.SetActive(true);
                }
            }
            else if ("Close" == go.name)
            {
                // Closing the result panel slides the groups back by 3 + factorDelta: A 3 + 1 = 4
                // after -1, B 3 + 0 after 0, C and ten 3 - 1 = 2 after +1, each ending one group
                // spacing from where the draw started.
                if (!isShowing)
                {
                    resultShow.SetActive(false);
                    boxOpenEffect.SetActive(false);
                    ClearAllIcon();
                    SetResetFactorDelta();      // 收回时箱子的移动量与抽取时的移动量有差异，所以做区别化处理
                    ShowMove(3 + factorDelta, false);
                }
            }
            else if ("Collider4TroopIcon" == go.name)
            {
                TroopIconScaleSmall();
            }
            else if ("Shuffle3" == go.name)
            {
                ChangeShuffle3State(!showCBtn);
            }
            else if ("Hire" == go.name)
            {
                // The hire page is built once and reused; this page is only deactivated, not
                // destroyed, so its fields survive the switch.
                if (hirePage != null)
                {
                    hirePage.gameObject.SetActive(true);
                }
                else
                {
                    hirePage = UIFactory.Creator<HirePage>("UI/Hire/", "HirePage", true, true, false);
                }
                hirePage.parent = this.gameObject;
                NetManager.getInstance().isHideTips = false;
                this.gameObject.SetActive(false);
            }
            else if ("Resource" == go.name)
            {
                // Resource leaves the recruitment screen: the page is destroyed before Go2DBA
                // switches away.
                if (CloverUtils.IsOpen("Resource", true) == false)
                {
                    return;
                }
                DestroyPage();
                Game.GetInstance().Go2DBA();
            }
        }

        private void SetResetFactorDelta()
        {
            // Types outside these four leave factorDelta unchanged.
            switch (nowConsType)
            {
                case (byte)CONSCRIPTION_TYPE.CONSCRIPTION_A:
                    factorDelta = 1;
                    break;
                case (byte)CONSCRIPTION_TYPE.CONSCRIPTION_B:
                    factorDelta = 0;
                    break;
                case (byte)CONSCRIPTION_TYPE.CONSCRIPTION_C:
                case (byte)CONSCRIPTION_TYPE.CONSCRIPTION_10:
                    factorDelta = -1;
                    break;
            }
        }

        /// <summary>
        /// 更新B、C招募的免费倒计时显示，倒计时结束时切换为免费状态
        /// </summary>
        private void UpdateTimeCountLabel()
        {
            ConscriptionData consData = Singleton<RecruitReader>.GetInstance().conscription;

            TimeSpan span = (consData.nextFreeTime4B - Game.GetInstance().GetServerTime());
            if (span > TimeSpan.Zero)
            {
                // Days are folded into hours, e.g. 1 day 2 h 3 min 4 s shows 26:03:04; D2 pads to
                // two digits but does not cap, so 100 or more hours show three digits.
                int hours = span.Days > 0 ? span.Days * 24 + span.Hours : span.Hours;
                timeCountOfB.text = hours.ToString("D2") + ":" + span.Minutes.ToString("D2") + ":" + span.Seconds.ToString("D2");
            }
            else
            {
                // Runs every frame after expiry and shows B as free only while daily free draws
                // remain.
                timeCountOfB.text = "00:00:00";
                ChangeState(data.GetUIObject("Get2"), consData.leftTime4B > 0);
            }

            span = (consData.nextFreeTime4C - Game.GetInstance().GetServerTime());
            if (span > TimeSpan.Zero)
            {
                int hours = span.Days > 0 ? span.Days * 24 + span.Hours : span.Hours;
                timeCountOfC.text = hours.ToString("D2") + ":" + span.Minutes.ToString("D2") + ":" + span.Seconds.ToString("D2");
            }
            else
            {
                // C has no daily limit in this code, so expiry always shows it as free.
                timeCountOfC.text = "00:00:00";
                ChangeState(data.GetUIObject("Get3"), true);
                shuffle3.transform.Find("View/CostCOnce").gameObject.SetActive(false);
                shuffle3.transform.Find("View/Free").gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// 将抽取结果界面的物品清空
        /// </summary>
        private void ClearAllIcon()
        {
            resultShow.transform.Find("ResultOne/Icon").gameObject.SetActive(false);
            resultShow.transform.Find("ResultOne/Info").gameObject.SetActive(false);

            Transform allRoot = resultShow.transform.Find("ResultAll");
            // The lookup by i + "/Icon" relies on ResultAll's children being named 0 to childCount
            // - 1, the same names ShowNewResult uses for ten-draw slots.
            for (int i = 0, lenth = allRoot.childCount; i < lenth; i++)
            {
                allRoot.Find(i + "/Icon").gameObject.SetActive(false);
                allRoot.Find(i + "/Info").gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 按顺序显示抽取到的物品，注意箱子能抽取到的物品于界面上的格子是有关系的
        /// </summary>
        private void ShowNewResult()
        {
            // End of the walk, after the last queued item or after ten: the queue and lock are
            // reset, the Again cost and page data are refreshed, and the result buttons hidden
            // during the walk appear.
            if (index >= resultList.Count || index >= 10)
            {
                index = 0;
                isShowing = false;
                resultList.Clear();

                UpdateAgainBtn();               // 更新再抽一次按钮
                UpdateView();

                resultShow.transform.Find("ResultBtn").gameObject.SetActive(true);
            }
            else
            {
                isShowing = true;
                resultShow.SetActive(true);

                // Single types reuse the one ResultOne slot for each item; ten-draws put the item
                // at index into ResultAll/<index>.
                if (nowConsType < (byte)CONSCRIPTION_TYPE.CONSCRIPTION_10)
                {
                    item = resultShow.transform.Find("ResultOne").gameObject;
                    resultShow.transform.Find("ResultAll").gameObject.SetActive(false);
                    item.SetActive(true);
                }
                else
                {
                    item = resultShow.transform.Find("ResultAll/" + index).gameObject;
                    resultShow.transform.Find("ResultAll").gameObject.SetActive(true);
                    resultShow.transform.Find("ResultOne").gameObject.SetActive(false);
                }
                resultShow.transform.Find("ResultBtn").gameObject.SetActive(false);

                showData = resultList[index];

                UISprite icon = item.transform.Find("Icon").GetComponent<UISprite>();
                UISprite infoBg = item.transform.Find("Info").GetComponent<UISprite>();
                UILabel name = item.transform.Find("Info/Name").GetComponent<UILabel>();
                UILabel count = item.transform.Find("Info/Count").GetComponent<UILabel>();

                count.text = CloverUtils.FormatShow(showData.rGoods.nCount);
                int quality = 2;
                // Troop results pause after the model grows until the Collider4TroopIcon tap;
                // other goods move on as soon as their icon tween ends.
                if (showData.isNeedShow)
                {
                    ArmyData troopData = Singleton<ArmyDataReader>.GetInstance().GetArmyData((ushort)showData.rGoods.nGoodsID);
                    // An unknown id abandons the rest of the queue and unlocks the page.
                    if (troopData == null)
                    {
                        Debug.LogError("没有找到服务器发过来的ID为" + showData.rGoods.nGoodsID + "的部队数据！");
                        isShowing = false;
                        index = 0;
                        resultList.Clear();
                        return;
                    }
                    quality = troopData.XD;                 // 部队品质

                    waitTime = troopIconShow.transform.Find("Icon").GetComponent<TweenScale>().duration + 0.05f;       // 等待部队放大动画完成，再进行缩小
                    waitTime += item.transform.Find("Icon").GetComponent<TweenPosition>().duration + 0.8f;             // 等待缩小动画完成，并等抽取到的物品移动到其位置后，再出现下一个物品的Icon

                    name.text = troopData.strName;
                    icon.spriteName = troopData.strICon;
                    StartTroopIconShow();
                }
                else
                {
                    waitTime = item.transform.Find("Icon").GetComponent<TweenPosition>().duration + 0.05f;              // 等抽取到的物品从箱子开口移动到自身的位置，再出现物品自身信息
                    Goods pice = Singleton<GoodsReader>.GetInstance().FindGoods(showData.rGoods.nGoodsID);
                    if (pice == null)
                    {
                        Debug.LogError("没有找到服务器发过来的ID为" + showData.rGoods.nGoodsID + "的碎片物品！");
                        isShowing = false;
                        index = 0;
                        resultList.Clear();
                        return;
                    }
                    quality = (int)pice.GetAttrEx(GOODS_ADDON_PROPERTIES.GAP_QUALITY).lValue1;

                    name.text = pice.strName;
                    icon.spriteName = pice.strImage;
                    StartIconShow();
                }
                // Quality above 3 turns on the Anim effect; the info background sprite is named 9
                // + quality, e.g. quality 4 gives "13".
                if (quality > 3)            // 高品质物品显示闪光特效
                {
                    item.transform.Find("Info/Anim").gameObject.SetActive(true);
                }
                else
                {
                    item.transform.Find("Info/Anim").gameObject.SetActive(false);
                }
                infoBg.spriteName = (9 + quality).ToString();
            }
        }

        /// <summary>
        /// 开始显示物品的Icon，从宝箱的开口移动到物品的Info节点位置
        /// </summary>
        private void StartIconShow()
        {
            AudioContorller.GetInstance().Play(newhireAudios[3]);       // 抽取物品飞行音效

            item.transform.Find("Icon").gameObject.SetActive(true);
            item.transform.Find("Icon").animation.Play("daoju_feixing_01");

            TweenPosition tweenPos = item.transform.Find("Icon").GetComponent<TweenPosition>();
            // The icon flies from the slot's Start node to its Info node; OnIconTweenFinish then
            // reveals Info and moves on.
            tweenPos.from = item.transform.Find("Start").localPosition;
            tweenPos.to = item.transform.Find("Info").transform.localPosition;
            tweenPos.enabled = true;

            tweenPos.ResetToBeginning();
            EventDelegate.Add(tweenPos.onFinished, OnIconTweenFinish);
        }

        /// <summary>
        /// 物品的Icon移动结束回调，出现物品自身信息并显示下一个物品
        /// </summary>
        private void OnIconTweenFinish()
        {
            TweenPosition tweenPos = item.transform.Find("Icon").GetComponent<TweenPosition>();
            // Detaching first keeps the shared ResultOne icon tween from firing this callback
            // twice when the next single item reuses it.
            EventDelegate.Remove(tweenPos.onFinished, OnIconTweenFinish);       // 移除回调

            item.transform.Find("Info").gameObject.SetActive(true);
            index++;
            ShowNewResult();
        }

        /// <summary>
        /// 出现部队的模型挂节点，部队模型挂接点回调在ShowNewResult调用函数中，确保一个一个依次出现
        /// </summary>
        private void StartTroopIconShow()
        {
            // Builds a Troop with an empty Guid from the army table entry, only to feed
            // FillTroopUIData for the preview; ShowNewResult has already checked that the entry
            // exists for this id.
            Troop troop = new Troop(Guid.Empty);
            ArmyData troopData = Singleton<ArmyDataReader>.GetInstance().GetArmyData((ushort)showData.rGoods.nGoodsID);
            troop.tagTPty.XD = troopData.XD;                            // 填充部队属性
            troop.tagTPty.wLevel = troopData.wLevel;
            troop.tagTPty.wType = troopData.wType;
            troop.tagTFPty.dwAtk = troopData.dwBaseAtk;
            troop.tagTFPty.dwDef = troopData.dwBaseDef;
            troop.tagTFPty.dwMaxHp = troopData.dwBaseHp;
            troop.tagTPty.wArmyID = (ushort)showData.rGoods.nGoodsID;
            troop.armyData = troopData;
            CloverUtils.FillTroopUIData(troopIconShow.transform.Find("Icon"), troop);      // 填充部队的模型数据

            troopIconShow.SetActive(true);      // 部队模型出现
            TweenScale tween = troopIconShow.transform.Find("Icon").GetComponent<TweenScale>();
            tween.enabled = true;
            tween.ResetToBeginning();

            AudioContorller.GetInstance().Play(newhireAudios[4]);       // 部队模型出现音效
            // OnScaleBigFinish then shows the effect, and the sequence waits there for the
            // player's tap.
            EventDelegate.Add(tween.onFinished, OnScaleBigFinish);
        }

        /// <summary>
        /// 部队模型放大结束，显示特效
        /// </summary>
        private void OnScaleBigFinish()
        {
            TweenScale tween = troopIconShow.transform.Find("Icon").GetComponent<TweenScale>();
            // Detached so the next troop result's grow tween does not add a second call.
            EventDelegate.Remove(tween.onFinished, OnScaleBigFinish);

            troopIconShow.transform.Find("Effect").gameObject.SetActive(true);      // 出现部队模型特效

            // The effect's alpha tween and sprite animation are restarted, so each troop plays
            // them from the start.
            troopIconShow.transform.Find("Effect/fx1/fx001").GetComponent<TweenAlpha>().enabled = true;
            troopIconShow.transform.Find("Effect/fx1/fx001").GetComponent<TweenAlpha>().ResetToBeginning();
            troopIconShow.transform.Find("Effect/fx1/fx001").GetComponent<UISpriteAnimation>().Reset();
        }

        /// <summary>
        /// 隐藏部队模型，部队的Icon从模型位置移动到物品的Info节点位置
        /// </summary>
        private void TroopIconScaleSmall()
        {
            // Runs on the Collider4TroopIcon tap: the model hides, and the slot icon flies from
            // the model's position to the slot's Info node.
            troopIconShow.transform.Find("Effect").gameObject.SetActive(false);

            troopIconShow.SetActive(false);
            item.transform.Find("Icon").gameObject.SetActive(true);

            TweenPosition tweenPos = item.transform.Find("Icon").GetComponent<TweenPosition>();
            tweenPos.from = troopIconShow.transform.Find("Icon").localPosition;
            tweenPos.to = item.transform.Find("Info").localPosition;
            tweenPos.enabled = true;
            tweenPos.ResetToBeginning();

            item.transform.Find("Icon").gameObject.animation.Play("daoju_feixing_02");

            EventDelegate.Add(tweenPos.onFinished, OnScaleSmallFinish);
        }
        private void OnScaleSmallFinish()
        {
            // Same hand-off as OnIconTweenFinish: detach, reveal Info, step index, then show the
            // next item or end the walk.
            TweenPosition tweenPos = item.transform.Find("Icon").GetComponent<TweenPosition>();
            EventDelegate.Remove(tweenPos.onFinished, OnScaleSmallFinish);

            item.transform.Find("Info").gameObject.SetActive(true);
            index++;
            ShowNewResult();        // 移动停止回调，继续显示下一个物品
        }
        #endregion

        private void Time2ShowResult()
        {
            // A type above C waits until ten results are queued. Then each type moves by its base
            // offset plus factorDelta: A -1, B 0, C and ten +1, with factorDelta 0 unless Again
            // set it.
            if (resultList.Count < 10 && nowConsType > (byte)CONSCRIPTION_TYPE.CONSCRIPTION_C)
            {
                return;
            }

            switch (nowConsType)
            {
                case (byte)CONSCRIPTION_TYPE.CONSCRIPTION_A:
                    ShowMove(-1 + factorDelta, true);
                    break;
                case (byte)CONSCRIPTION_TYPE.CONSCRIPTION_B:
                    ShowMove(0 + factorDelta, true);
                    break;
                case (byte)CONSCRIPTION_TYPE.CONSCRIPTION_C:
                case (byte)CONSCRIPTION_TYPE.CONSCRIPTION_10:
                    ShowMove(1 + factorDelta, true);
                    break;
            }
        }

        private void Update()
        {
            base.Update();
            // Countdowns and the B and C free states are refreshed every frame.
            UpdateTimeCountLabel();

            // A show starts once per batch, because ShowMove or ShowNewResult sets isShowing
            // straight away; the waiting mask from ShowBoxOpen is closed at the same moment.
            if (resultList.Count > 0 && !isShowing)
            {
                Time2ShowResult();
                CloseWaitingPage();
            }
        }
    }
}
#endregion
