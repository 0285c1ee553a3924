/*
 * Animates a page of spinning reels. InitDicShow records one FuryRollData for each child of
 * Panel_Roll/RollGroup, and each reel holds two strips, "0" and "1", kept 208 units apart. A Begin
 * click sends DoFuryRoll and blocks further clicks. DecodeResult reads stop positions and rewards
 * from the server message and starts the spin if the page is open. Update steps reel speeds every
 * interval seconds through UpdateSpeed and moves strips every frame through UpdateRoll. SetResult
 * then stops the reels one by one before ShowResultTips shows the rewards and allows another roll;
 * a closed page shows rewards at once.
 */
using BaseDef;
using System.Collections.Generic;
using UnityEngine;
using USocket.Messages;

namespace CalriVex
{
    public class FuryRollPage
    {
        public bool bOnWork = false;        //是否在工作中
        private GameObject uiPage;           //整个界面

        /// <summary>
        /// 转滚物品展示队列，{名称，显示数据}
        /// </summary>
        private Dictionary<string, FuryRollData> dicShow;
        /// <summary>
        /// 存储dicShow组的名称列表
        /// </summary>
        private List<string> keyList;

        private AudioClip            actSound;

        /// <summary>
        /// Shows mainShape.furyTimes; updated by Refresh.
        /// </summary>
        private UILabel              times;
        private UILabel              finishTime;
        /// <summary>
        /// 最大滚动速度
        /// </summary>
        private float maxSpeed = 8;
        /// <summary>
        /// 最小滚动速度
        /// </summary>
        private float minSpeed = 4.05f;
        /// <summary>
        /// 可开始减速的最小值
        /// </summary>
        private float minEsp = 5;
        /// <summary>
        /// 时间间隔
        /// </summary>
        private float interval = 0.1f;
        /// <summary>
        /// 用于速度正负及实际速率改变的flag
        /// </summary>
        private float speedFlag = 4.5f;
        /// <summary>
        /// Adds up frame time. UpdateSpeed runs once it reaches interval, and then it restarts at
        /// 0.
        /// </summary>
        private float timer = 0;

        /// <summary>
        /// Target local y of strip "0" for each reel, in reel order, built by GetResultPositionY.
        /// </summary>
        private List<int> resultList;
        /// <summary>
        /// Rewards waiting to be shown. ShowResultTips empties the list, so each reward is shown
        /// once.
        /// </summary>
        private List<BaseDef.tagDropGoods> rewardList;
        /// <summary>
        /// 是否开始进入数值控制状态，以及启动前的状态判断
        /// </summary>
        private bool bStart = false;
        /// <summary>
        /// 是否开始处于设置最终结果位置状态
        /// </summary>
        private bool bSetResult = false;
        /// <summary>
        /// 用于加速度控制
        /// </summary>
        private int index = 1;
        /// <summary>
        /// The reel SetResult is currently trying to stop.
        /// </summary>
        private int resultIndex = 0;
        /// <summary>
        /// 是否可以开始滚动
        /// </summary>
        private bool canRoll = true;

        /// <summary>
        /// keyList is only built in Init, so ResetPage must not run before Init.
        /// </summary>
        public FuryRollPage()
        {
            dicShow = new Dictionary<string, FuryRollData>();
            resultList = new List<int>();
            rewardList = new List<BaseDef.tagDropGoods>();
        }

        public void Init(GameObject furyUI)
        {
            uiPage = furyUI;

            // Must come first, since ResetPage and the spin code index reels through keyList.
            InitDicShow();
            times = uiPage.transform.Find("TimeLimit").GetComponent<UILabel>();
            finishTime = uiPage.transform.Find("FinishTime").GetComponent<UILabel>();

            UIEventListener.Get(uiPage.transform.Find("Begin").gameObject).onClick = OnClick;

            actSound = ResourcesManager.GetInstance().Load("Audio/Effect/huodongyinxiao") as AudioClip;

            Refresh();
        }

        private void InitDicShow()
        {
            GameObject rollGroup = uiPage.transform.Find("Panel_Roll/RollGroup").gameObject;
            if (rollGroup == null)
            {
                Debug.LogError("怒火页面UI出问题，没有按照Panel_Roll/RollGroup的路径放置UI！");
                return;
            }
            // Clearing first keeps a repeated Init from hitting duplicate keys in Add.
            dicShow.Clear();
            int i = 0;
            int count = rollGroup.transform.childCount;
            while (i < count)
            {
                FuryRollData data = new FuryRollData();
                // Reels must be named "0" to childCount-1; the dictionary key is that same name.
                data.obj = rollGroup.transform.Find(i.ToString()).gameObject;
                dicShow.Add(rollGroup.transform.Find(i.ToString()).gameObject.name, data);
                i++;
            }
            // Fixes an order for the keys; the rest of the class treats keyList[i] as reel i.
            keyList = new List<string>(dicShow.Keys);
        }

        public void SetActive(bool bActive)
        {
            bOnWork = bActive;
            if (!bOnWork)
            {
                ResetPage();
            }
            else
            {
                Refresh();
            }
            uiPage.SetActive(bActive);
        }

        /// <summary>
        /// Stops all motion and speeds. It puts strip "0" of reel i at -52*i with strip "1" 208
        /// above it, so reel 2 sits at -104 and 104.
        /// </summary>
        private void ResetPage()
        {
            bSetResult = false;
            bStart = false;
            index = 1;
            // Makes speedFlag positive so the next spin accelerates first.
            speedFlag = Mathf.Abs(speedFlag);
            int i = 0;
            int count = keyList.Count;
            while (i < count)
            {
                dicShow[keyList[i]].obj.transform.Find("0").localPosition = new Vector3(0, -52 * i, 0);
                dicShow[keyList[i]].obj.transform.Find("1").localPosition = new Vector3(0, -52 * i + 208, 0);
                dicShow[keyList[i]].ready4Stop = false;
                dicShow[keyList[i]].speed = 0;
                i++;
            }

            // Closing the page also shows any rewards of an unfinished spin.
            CloseShow();
        }

        /// <summary>
        /// 当UI界面关闭后，立即需要将界面的奖励提示结算提示出来
        /// </summary>
        public void CloseShow()
        {
            if (rewardList.Count > 0)
            {
                ShowResultTips();
            }
        }


        /// <summary>
        /// Runs every frame. The text is blank when the activity is closed and the label is hidden
        /// when no rolls remain; otherwise the remaining time is shown in the same day/hour/minute
        /// layout.
        /// </summary>
        private void UpdateAcFinishLabel()
        {
            if (!Singleton<QuestManager>.GetInstance().IsTagActivityOpen(Activity_Type.Activity_LuckyRoll))
            {
                finishTime.text = "";
                return;
            }
            if (Game.GetInstance().mainShape.furyTimes <= 0)
            {
                finishTime.gameObject.SetActive(false);
                return;
            }
            else
            {
                finishTime.gameObject.SetActive(true);
            }

            string Day = StringUtil.GetInstance().GetString(14, 929);
            string Hour = StringUtil.GetInstance().GetString(14, 930);
            string Minute = StringUtil.GetInstance().GetString(14, 931);
            System.TimeSpan lefttime = CloverUtils.CPlusTime2CSharp(Singleton<QuestManager>.GetInstance().furyRoll_EndingTime) - Game.GetInstance().GetServerTime();
            finishTime.text = (lefttime.TotalDays > 0 ? lefttime.Days.ToString("D2") + Day : "")
                        + (lefttime.TotalHours > 0 ? lefttime.Hours.ToString("D2") + Hour : "")
                        + lefttime.Minutes.ToString("D2") + Minute;
        }

        private void Refresh()
        {
            times.text = Game.GetInstance().mainShape.furyTimes.ToString();
        }

        /// <summary>
        /// The message holds a leading ushort that is skipped. Next comes a ushort count and that
        /// many ushort results (values 1 to 4, one per reel). Last comes a ushort count and that
        /// many pairs of uint goods ID and uint count.
        /// </summary>
        public void DecodeResult(UMessage msg)
        {
            resultList.Clear();
            rewardList.Clear();

            msg.ReaduShort();

            ushort rowCount = msg.ReaduShort();

            for (int i = 0; i < rowCount; i++)
            {
                resultList.Add(GetResultPositionY(msg.ReaduShort()));
            }

            rowCount = msg.ReaduShort();
            for (int i = 0; i < rowCount; i++)
            {
                tagDropGoods good = new tagDropGoods();
                good.nGoodsID = msg.ReadUInt();
                good.nCount = msg.ReadUInt();

                rewardList.Add(good);
            }

            // With the page open, the spin starts from the first reel and the roll count is
            // refreshed.
            if (bOnWork)
            {
                resultIndex = 0;
                bStart = true;
                Refresh();
                AudioContorller.GetInstance().Play(actSound);
            }
            else
            {
                //点击关闭界面的时候就会将奖励显示出来了，点击关闭第一时间是调用了CloseShow关闭函数，此处代码是防止这个事情的
                ShowResultTips();
            }
        }

        /// <summary>
        /// 更新组控制内Image的速度
        /// </summary>
        private void UpdateSpeed()
        {
            // Runs once per interval. index is how many reels take part and grows by one per call,
            // so reels start one after another. Speeds rise by 4.5 per call, from 0 to 4.5 to 9,
            // then hold at or above maxSpeed 8. When every reel is active and the last is at full
            // speed, speedFlag turns negative and index drops to 1, so braking is staggered too.
            if (index == dicShow.Count && dicShow[keyList[keyList.Count - 1]].speed >= maxSpeed && speedFlag > 0)
            {
                index = 1;
                speedFlag = -speedFlag;
            }

            int i = 0;
            while (i < index)
            {
                float speedTmp = speedFlag;

                float speed = dicShow[keyList[i]].speed;
                if (speed >= maxSpeed && speedFlag > 0)
                {
                    //已经到达匀速

                }
                else
                {
                    // At or below minEsp 5 the step shrinks to a tenth, 0.45. Example: 9 drops to
                    // 4.5, then falls 0.45 per call until it is under minSpeed 4.05.
                    if (speed <= minEsp && speedFlag < 0)
                    {
                        //等比例减少调节速度
                        speedTmp = speedTmp / 10;
                    }

                    if (speed < minSpeed && speedFlag < 0)
                    {
                        // A reel below minSpeed stops changing speed but keeps moving at that
                        // speed until SetResult stops it.
                        dicShow[keyList[i]].ready4Stop = true;
                        if (i >= index - 1)
                        {
                            //所有组都标记准备进入停止状态，已经开始设置结果位置
                            bSetResult = true;
                        }
                    }
                    if (!dicShow[keyList[i]].ready4Stop)
                    {
                        dicShow[keyList[i]].speed += speedTmp;
                        if (dicShow[keyList[i]].speed <= 0)
                        {
                            dicShow[keyList[i]].speed = speedTmp;
                        }
                    }
                }
                i++;
            }
            // Adds one more reel per call until all reels take part.
            if (index < dicShow.Count)
            {
                index++;
            }
        }

        private void UpdateRoll()
        {
            // Each frame, moves both strips of every moving reel down by speed times deltaTime in
            // their own space, so speed is a distance per second.
            foreach (KeyValuePair<string, FuryRollData> kvp in dicShow)
            {
                if (kvp.Value.speed > 0)
                {
                    int i = 0;
                    int count = kvp.Value.obj.transform.childCount;
                    while (i < count)
                    {
                        kvp.Value.obj.transform.GetChild(i).Translate(-Vector3.up * kvp.Value.speed * Time.deltaTime, Space.Self);
                        // Once a strip passes -208, AdjustPosition puts whichever strip is lower
                        // 208 above the other, so the pair loops without a gap.
                        if (kvp.Value.obj.transform.GetChild(i).localPosition.y < -208)
                        {
                            AdjustPosition(kvp.Value.obj);
                        }
                        i++;
                    }
                }
            }
        }

        private void AdjustPosition(GameObject group)
        {
            Transform tranTop = group.transform.GetChild(0);
            Transform tranDown = group.transform.GetChild(1);

            if (tranTop.transform.localPosition.y < tranDown.transform.localPosition.y)
            {
                tranTop.localPosition = tranDown.transform.localPosition + new Vector3(0, 208, 0);
            }
            else
            {
                tranDown.localPosition = tranTop.transform.localPosition + new Vector3(0, 208, 0);
            }
        }

        /// <summary>
        /// 逐个将准备停止的组停到结果位置
        /// </summary>
        private void SetResult()
        {
            //准备停止状态，个个restore
            if (dicShow[keyList[resultIndex]].ready4Stop)
            {
                // Acts only on reel resultIndex, and only once that reel is ready4Stop. Each frame
                // it checks whether either strip is within minEsp*2 = 10 of the target. Example:
                // target -104 with strip "1" at -98 passes, so strip "0" snaps to -104, strip "1"
                // to 104, and the reel's speed drops to 0.
                float posUp = dicShow[keyList[resultIndex]].obj.transform.Find("0").localPosition.y;
                float posDown = dicShow[keyList[resultIndex]].obj.transform.Find("1").localPosition.y;
                if (Mathf.Abs(posUp - resultList[resultIndex]) <= minEsp * 2 || Mathf.Abs(posDown - resultList[resultIndex]) <= minEsp * 2)
                {
                    dicShow[keyList[resultIndex]].obj.transform.Find("0").localPosition = new Vector3(0, resultList[resultIndex], 0);
                    dicShow[keyList[resultIndex]].obj.transform.Find("1").localPosition = new Vector3(0, resultList[resultIndex] + 208, 0);
                    dicShow[keyList[resultIndex]].speed = 0;
                    resultIndex++;
                    // After the last result, the rewards are shown and all spin state returns to
                    // its start values, including speedFlag 4.5.
                    if (resultIndex >= resultList.Count)
                    {
                        ShowResultTips();
                        //已经停止，重置
                        resultIndex = 0;
                        bStart = false;
                        bSetResult = false;
                        index = 1;
                        speedFlag = 4.5f;
                        int i = 0;
                        int count = keyList.Count;
                        while (i < count)
                        {
                            dicShow[keyList[i]].ready4Stop = false;
                            i++;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// 奖励的是否弹出提示框，如果  如果UI界面关闭后也需要提示，此处处理了
        /// </summary>
        private void ShowResultTips()
        {
            // Goods not found in GoodsReader are skipped. Clearing rewardList keeps CloseShow from
            // showing them again, and canRoll re-enables Begin.
            int i = 0;
            int count = rewardList.Count;
            while (i < count)
            {
                Goods good = Singleton<GoodsReader>.GetInstance().FindGoods(rewardList[i].nGoodsID);
                if (good != null)
                {
                    string tmpStr = string.Format(StringUtil.GetInstance().GetString(11, 11), good.strName);
                    Game.GetInstance().AddForcePlayTips(tmpStr, good.strImage, (int)rewardList[i].nCount, true);
                }
                i++;
            }
            rewardList.Clear();
            canRoll = true;
        }

        /// <summary>
        /// 将1,2,3,4这四种结果换算为相应的位置
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        private int GetResultPositionY(ushort result)
        {
            // Each result step is 52 units, the same spacing ResetPage uses between reels: 1 gives
            // 0, 2 gives -52, 3 gives -104 and 4 gives -156. Any other value gives 0.
            ushort value = result;
            switch (value)
            {
                case 1:
                    {
                        return 0;
                    }
                case 2:
                    {
                        return -52;
                    }
                case 3:
                    {
                        return -104;
                    }
                case 4:
                    {
                        return -156;
                    }
                default:
                    return 0;
            }
        }

        /// <summary>
        /// 随机生成结果值
        /// </summary>
        private void SetRandomResult()
        {
            // Random.Range with int bounds excludes the upper bound, so each of the four results
            // is 1 to 4. The spin starts with bSetResult already on, and rewardList is left as it
            // is.
            resultList.Clear();
            resultIndex = 0;
            int i = 0;
            int count = 4;
            while (i < count)
            {
                ushort result = (ushort)Random.Range(1, 5);
                resultList.Add(GetResultPositionY(result));
                Debug.Log(result + "  " + resultList[i]);
                i++;
            }
            bStart = true;
            bSetResult = true;
        }

        private void OnClick(GameObject go)
        {
            if ("Begin" == go.name)
            {
                // Blocks repeated sends until ShowResultTips runs. With no rolls left, a tip is
                // shown and nothing is sent.
                if (!canRoll)
                {
                    return;
                }
                if (Game.GetInstance().mainShape.furyTimes <= 0)
                {
                    Game.GetInstance().AddForcePlayTips(StringUtil.GetInstance().GetString(11, 18), null, 0, true);
                    return;
                }
                NetManager.getInstance().DoFuryRoll();

                canRoll = false;
            }
        }

        /// <summary>
        /// The owner must call this every frame. UpdateSpeed runs at most once per frame once timer
        /// has reached interval, while UpdateRoll moves the reels every frame.
        /// </summary>
        public void Update()
        {
            if (!bOnWork)
            {
                return;
            }

            UpdateAcFinishLabel();
            if (bStart)
            {
                //时间间隔控制设置
                if (timer >= interval)
                {
                    timer = 0;
                    UpdateSpeed();
                }
                UpdateRoll();
                timer += Time.deltaTime;
            }
            if (bSetResult)
            {
                SetResult();
            }
        }

        /// <summary>
        /// Per-reel state. obj is the reel root holding both strips, speed is its current speed,
        /// and ready4Stop hands it to SetResult.
        /// </summary>
        private class FuryRollData
        {
            public GameObject obj;
            public float speed;
            public bool ready4Stop;

            public FuryRollData()
            {
                speed = 0;
                ready4Stop = false;
            }
        }
    }
}
