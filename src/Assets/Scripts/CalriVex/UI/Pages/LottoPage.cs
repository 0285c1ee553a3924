/*
 * Drives a ten-slot prize wheel: a button click sends a lottery request, SetResult later supplies
 * the landing slot and prize, and Update turns the dial texture until it has covered the computed
 * angle. The bStart/finish pair gates both new requests and spinning, and the public getNew flag
 * must be true before a stopped spin is resolved. On resolution the prize is announced and
 * appended to a running result label, and a chain of timed Invoke calls plays and then hides
 * effects before Refresh updates the remaining counts. The label text is kept in
 * mainShape.lotResult between openings of the page, and DestroyPage re-enables the parent
 * ActivityPage.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using System.Collections;

namespace CalriVex
{

    public class LottoPage : UIPage
    {
        /// <summary>
        /// Number of wheel slots; SetDialData reads exactly this many entries from
        /// dialData.itemList, and SetResult divides 360 by it to get 36 degrees per slot.
        /// </summary>
        private const byte count = 10;
        private const float initSpeed = 10f;
        /// <summary>
        /// Acceleration in degrees per second squared used by Update; deceleration uses 1.01 times
        /// this value.
        /// </summary>
        private const float deltaSpeed = 100f;
        public UITexture dialSprite;
        /// <summary>
        /// Set from outside this class; Update will not resolve a stopped spin until it is true,
        /// and LottoShow clears it once the prize has been shown.
        /// </summary>
        public bool getNew = false;
        private DialData dialData;
        public byte doLotteryType;
        /// <summary>
        /// Slot the dial currently rests on (1-based); SetResult measures the next spin from here
        /// and Update moves it to endPos when a spin resolves.
        /// </summary>
        private int currentPos = 1;
        private int endPos;
        /// <summary>
        /// Full extra turns added to every spin before the dial settles on its slot.
        /// </summary>
        private byte circle = 2;
        private float angle = 0;
        private float currentAngle = 0;
        private float speed = initSpeed;
        private bool bStart = false;
        private bool finish = false;
        private GameObject getItem;
        private GameObject fx1;
        private GameObject fx2;
        private GameObject fx3;
        private UIEffectController uiec = new UIEffectController();
        private uint dialGoodsID;
        private int dialCount;
        public GameObject parent;
        private AudioClip lotRoll;
        private AudioClip tankShoot;
        private UILabel LottoLabel;
        private UIScrollBar scrollB;
        private UILabel Number;

        public LottoPage()
        {
            uiID = "LottoPage";
        }

        public override void InitPage()
        {
            // Paired with the reset in DestroyPage, so the flag stays set only while this page
            // exists.
            NetManager.getInstance().isHideTips = true;
            data.InitDM(gameObject);
            LoadAudioClip();
            UIEventListener.Get(data.GetUIObject("Start")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Back")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Start2")).onClick = OnClick;
            fx1 = gameObject.transform.Find("Fire/Effect/fx1").gameObject;
            fx2 = gameObject.transform.Find("Fire/Effect/fx2").gameObject;
            fx3 = gameObject.transform.Find("Fire/Effect/fx3").gameObject;           
            dialSprite = data.GetUIElem<UITexture>("Dial");
            LottoLabel = data.GetUIElem<UILabel>("LottoLabel");
            getItem = data.GetUIObject("GetItem");
            // Restores the results collected during earlier visits, which the Back handler saves
            // into lotResult.
            LottoLabel.text = Game.GetInstance().mainShape.lotResult;
            LottoLabel.autoResizeBoxCollider = true;
            LottoLabel.ResizeCollider();
            scrollB = data.GetUIElem<UIScrollBar>("Scroll Bar");
            Number = data.GetUIElem<UILabel>("Number");
            data.GetUIElem<UISprite>("VIP").spriteName = Game.GetInstance().mainShape.tagPPty.wVIP.ToString();
        }

        public override void DestroyPage()
        {
            NetManager.getInstance().isHideTips = false;
            UnityEngine.Object.Destroy(base.gameObject);
            // The parent is only re-shown and refreshed when a caller assigned it; otherwise
            // closing just destroys this page.
            if (parent != null)
            {
                parent.SetActive(true);
                parent.GetComponent<ActivityPage>().SpecialUpdate();
                parent.GetComponent<ActivityPage>().RefreshMark();
            }
        }

        private void LoadAudioClip()
        {
            lotRoll = ResourcesManager.GetInstance().Load("Audio/Effect/zhuanpanzhuandong") as AudioClip;
            tankShoot = ResourcesManager.GetInstance().Load("Audio/tanke_kaipao") as AudioClip;
        }

        public void Refresh()
        {
            bool isShow = false;
          
            //免费抽奖次数
            data.GetUIElem<UILabel>("FreeTime").text = Game.GetInstance().mainShape.GetLotteryIDTimes((ushort)dialData.id).ToString();
            //Vip抽奖次数
            short leftVIPTimes = Game.GetInstance().mainShape.dwVipLotTimes;
            data.GetUIElem<UILabel>("Time").text = (leftVIPTimes).ToString();
            // The Start2 notice badge and its count are shown only while VIP draws remain; at zero
            // the badge is hidden.
            if (leftVIPTimes > 0)
            {
                isShow = true;
                gameObject.transform.Find("Start2/Notice/Num").GetComponent<UILabel>().text = (leftVIPTimes).ToString();
            }
                              
            gameObject.transform.Find("Start2/Notice").gameObject.SetActive(isShow);            
            ushort price = Singleton<QuestManager>.GetInstance().GetNowLotteryPrice();
            Number.text = CloverUtils.FormatShow(price);

            // Same goods ID that the Start2 handler compares against the current lottery price.
            uint ownDiaNum = Game.GetInstance().mainShape.FindGoodsINResPkg(50003u);
            data.GetUIElem<UILabel>("OwnDiaNum").text = CloverUtils.FormatShow(ownDiaNum);

            
        }

        /// <summary>
        /// Must run before Refresh or any click, since both read dialData.id; the item list must
        /// hold at least count entries or the loop indexes past its end.
        /// </summary>
        public void SetDialData(int id)
        {
            dialData = Singleton<DialDataReader>.GetInstance().GetDialData(id);
            for (int i = 0; i < count; i++)
            {
                data.GetUIElem<UISprite>(i + "_icon").spriteName = dialData.itemList[i].icon;
                data.GetUIElem<UILabel>(i + "_Label").text = dialData.itemList[i].desc;
            }
            Refresh();
        }

        /// <summary>
        /// Sets up a spin: the dial rotates from angle 0 down to a negative target built from two
        /// full turns plus the distance from currentPos to pos.
        /// </summary>
        public void SetResult(byte pos, uint goodsID, int dialCount)
        {
            UnityEngine.Debug.Log("end pos is : " + pos);
            AudioContorller.GetInstance().Play(lotRoll);
            endPos = pos;
            dialGoodsID = goodsID;
            this.dialCount = dialCount;
            float delta = 360 / count;
            // Example with pos 3 and currentPos 1: (10 + 0.5 - 3 + 1 - 1) * 36 = 270, so angle =
            // -(720 + 270 + 18) = -1008 degrees.
            float rest = (count + .5f - pos + currentPos - 1) * delta;
            angle = -(360 * circle + rest + delta / 2);
            currentAngle = 0;
            // Resetting currentAngle and speed makes Update re-enter its spinning branch, since 0
            // is now above the negative target.
            speed = initSpeed;
        }

        private void OnClick(GameObject go)
        {
            if ("Start" == go.name)
            {          
                doLotteryType = 1;
                // The free draw needs at least one remaining count for this dial's id; otherwise a
                // tip is shown and no request is sent.
                if (Game.GetInstance().mainShape.GetLotteryIDTimes((ushort)dialData.id) < 1)
                {
                    Game.GetInstance().AddForcePlayTips(StringUtil.GetInstance().GetString(11, 88), null, 0, true, .8f);
                    return;
                }
                OnStart();
            }
            else if ("Start2" == go.name )
            {                
                doLotteryType = 2;
                if ((Game.GetInstance().mainShape.dwVipLotTimes < 1) && (doLotteryType == 2))
                {
                    Game.GetInstance().AddForcePlayTips(StringUtil.GetInstance().GetString(11, 89), null, 0, true, .8f);
                    return;
                }

                // A VIP draw also needs the held count of goods 50003 to reach the current lottery
                // price; if short, a message box offers CloverUtils.Go2Charge.
                if (Game.GetInstance().mainShape.FindGoodsINResPkg(50003u) < Singleton<QuestManager>.GetInstance().GetNowLotteryPrice())
                {
                    CloverUtils.OpenMsgBox(StringUtil.GetInstance().GetString(11, 7), gameObject.name, CloverUtils.Go2Charge, null);
                    return;
                }
                OnStart();
                CloverUtils.PurchasDiamond(BaseDef.PurchaseWay.Lottery_vip, Singleton<QuestManager>.GetInstance().GetNowLotteryPrice(), 1, "");
                
            }
            else if ("Back" == go.name)
            {
                // Leaving mid-spin with a known result still announces it and records it in the
                // label, so the prize is not dropped from the saved history.
                if (!finish && bStart)
                {
                    Goods goods = Singleton<GoodsReader>.GetInstance().FindGoods(dialGoodsID);
                    if (goods != null && getNew)
                    {
                        getNew = false;
                        Game.GetInstance().AddForcePlayTips(goods.strName, goods.strImage, dialCount, true, 0.8f);
                        LottoLabel.text += goods.strName + "  X " + dialCount + "\n";
                    }
                }
                if (AudioContorller.GetInstance().audio != null)
                    AudioContorller.GetInstance().audio.Stop();
                // Saved before destruction so InitPage can restore the list on the next opening.
                Game.GetInstance().mainShape.lotResult = LottoLabel.text;
                DestroyPage();
            }
        }

        protected virtual void OnStart()
        {
            // Sends a request only when no spin is in progress, so repeated clicks during a spin
            // do not send extra requests.
            if (finish || !bStart)
            {
                NetManager.getInstance().SendLotteryID(doLotteryType, (ushort)dialData.id);
                bStart = true;
                finish = false;
            }
        }


        /// <summary>
        /// Gives the result effects 1.1 seconds before refreshing the counts.
        /// </summary>
        IEnumerator WaitForQuit()
        {
            yield return new WaitForSeconds(1.1f);
            OnComplete();
        }


        protected virtual void OnComplete()
        {
            Refresh();
        }


        /// <summary>
        /// Second stage of the result effect, run 0.65 seconds after LottoShow: swaps fx1 and fx3
        /// for fx2, restarting each child animation.
        /// </summary>
        private void TweenkleStar()
        {

            fx1.SetActive(false);
            fx3.SetActive(false);

            fx2.SetActive(true);
            for (int i = 0; i < fx2.transform.childCount; i++)
            {
                fx2.transform.GetChild(i).GetComponent<UISpriteAnimation>().Reset();
            }
            uiec.Play("UIEffect/LottoResult", fx2.transform, null);

            // Invoke finds the method by its string name, so renaming HideAllEffect silently stops
            // the effects from being hidden.
            Invoke("HideAllEffect", 2.4f);
        }

        private void HideAllEffect()
        {
            fx1.SetActive(false);
            fx2.SetActive(false);
            fx3.SetActive(false);
        }

        private void Update()
        {
            // Ticks the effect controller every frame, including while the wheel is idle.
            uiec.UpdateTime();
            if (finish || !bStart) return;
            // The target is reached once currentAngle has fallen to angle; from then on the dial
            // stays still until getNew becomes true.
            if (currentAngle <= angle)
            {
                if (getNew)
                {
                    bStart = false;
                    finish = true;
                    currentPos = endPos;
                    Goods goods = Singleton<GoodsReader>.GetInstance().FindGoods(dialGoodsID);
                    if (goods != null)
                    {
                        // Snaps the dial to the final slot; (endPos - 1) * 360 / 10 gives 36
                        // degrees per slot, so endPos 4 lands at 108 degrees and endPos 1 at 0.
                        dialSprite.transform.localEulerAngles = new Vector3(0, 0, (endPos > 1) ? (endPos - 1) * 360 / initSpeed : 0);
                        LottoShow(goods.strName, dialCount);
                        Game.GetInstance().AddForcePlayTips(goods.strName, goods.strImage, dialCount, true, 0.8f);
                        // Once the label's collider is taller than 120 units, the scroll bar moves
                        // to its end so the newest line is visible.
                        if (LottoLabel.gameObject.GetComponent<BoxCollider>().size.y > 120)
                        {
                            scrollB.value = 1;
                        }
                        ShowGetItem(goods.strImage);
                    }
                    else
                    {
                        DebugUtil.GetInstance().Log("没有找到物品:" + dialGoodsID);
                    }
                    // Runs even when the goods lookup fails, so the counts are refreshed either
                    // way.
                    StartCoroutine(WaitForQuit());
                }
            }
            else
            {
                // The first half of the travel (down to angle / 2) accelerates and the second half
                // decelerates.
                if (currentAngle > angle / 2f)
                {
                    speed += Time.deltaTime * deltaSpeed;
                }
                else
                {
                    speed -= Time.deltaTime * deltaSpeed * 1.01f;
                    // If deceleration runs out before the target, speed restarts at initSpeed so
                    // the dial still reaches the angle instead of stopping short.
                    if (speed <= 0) speed = initSpeed;
                }
                Vector3 euler = dialSprite.gameObject.transform.localEulerAngles;
                // currentAngle and the dial's z rotation decrease by the same step, so the dial
                // turns through exactly the distance Update checks against.
                currentAngle -= Time.deltaTime * speed;
                euler.z = euler.z - Time.deltaTime * speed;
                dialSprite.gameObject.transform.localEulerAngles = euler;
            }
        }

        private void ShowGetItem(string iconName)
        {
            getItem.transform.Find("Icon").GetComponent<UISprite>().spriteName = iconName;
            getItem.SetActive(true);
            Invoke("HideItem", 1.5f);
        }

        private void HideItem()
        {
            getItem.SetActive(false);
        }

        /// <summary>
        /// First stage of the result effect: plays fx1 and fx3 with the shot sound and hands off to
        /// TweenkleStar after 0.65 seconds.
        /// </summary>
        public void LottoShow(string name, int num)
        {
            fx3.SetActive(true);
            fx3.transform.GetChild(0).GetComponent<UISpriteAnimation>().Reset();
            fx1.SetActive(true);
            fx1.transform.GetChild(0).GetComponent<UISpriteAnimation>().Reset();

            AudioContorller.GetInstance().Play(tankShoot);
            getNew = false;
            Invoke("TweenkleStar", 0.65f);

            // Each prize adds one line; resizing the collider keeps its height in step with the
            // text so Update's 120-unit scroll check works.
            LottoLabel.text += name + "  X " + num + "\n";
            LottoLabel.autoResizeBoxCollider = true;
            LottoLabel.ResizeCollider();
        }
    }
}
