/*
 * Shows the commander's profile with live countdowns for strength recovery. InitPage works out two
 * target times in SetRevertTime and fills the profile fields once in UpdateView. Update then
 * redraws the strength bar and both countdowns every frame against the server clock. When the
 * one-point countdown runs out while strength is below the cap, the targets are recomputed, so the
 * timers move on from point to point. Tapping Collider closes the page.
 */
using UnityEngine;
using System;

namespace CalriVex
{
    public class CommanderInfoPage : UIPage
    {
        private UILabel revertOne;
        private UILabel revertAll;

        private DateTime timeOfRevertOne;
        private DateTime timeOfRevertAllSinew;

        public CommanderInfoPage() : base() { }

        public override void InitPage()
        {
            data.InitDM(this.gameObject);

            this.revertOne = data.GetUIElem<UILabel>("RevertOne");
            this.revertAll = data.GetUIElem<UILabel>("RevertAll");
            
            UIEventListener.Get(data.GetUIObject("Collider")).onClick = OnClick;

            SetRevertTime();
            UpdateView();
        }

        public override void DestroyPage()
        {
            GameObject.Destroy(this.gameObject);
        }

        private void SetRevertTime()
        {
            uint sinew = Game.GetInstance().mainShape.tagPPty.dwStrength;
            // At or above the cap, both targets are set one second in the past, so both countdowns
            // show 00:00:00.
            if (sinew >= Singleton<GlobalConfig>.GetInstance().maxStrength4Commander)
            {
                this.timeOfRevertAllSinew = Game.GetInstance().GetServerTime().AddSeconds(-1);
                this.timeOfRevertOne = this.timeOfRevertAllSinew;
                return;
            }

            uint rest = Singleton<GlobalConfig>.GetInstance().maxStrength4Commander - sinew;

            TimeSpan span = Game.GetInstance().GetServerTime() - Game.GetInstance().GetLoginTime();
            double totalSeconds = span.TotalSeconds;

            // Treats recovery as happening every timeOfEachRevert minutes counted from login, so
            // baseSeconds is how far the clock is into the current interval. For example, a
            // 5-minute interval and 1000 seconds since login give baseSeconds 1000 % 300 = 100.
            // The next point then comes in 200 seconds, and with 3 points missing, full strength
            // comes in 3 × 300 - 100 = 800 seconds.
            uint baseSeconds = (uint)(totalSeconds % (Singleton<GlobalConfig>.GetInstance().timeOfEachRevert * 60));
            this.timeOfRevertAllSinew = Game.GetInstance().GetServerTime().AddSeconds(rest * Singleton<GlobalConfig>.GetInstance().timeOfEachRevert * 60 - baseSeconds);
            this.timeOfRevertOne = Game.GetInstance().GetServerTime().AddSeconds(Singleton<GlobalConfig>.GetInstance().timeOfEachRevert * 60 - baseSeconds);
        }

        private void UpdateView()
        {
            MainPlayer cmader = Game.GetInstance().mainShape;
            data.GetUIElem<UILabel>("Name").text = cmader.name;
            data.GetUIElem<UILabel>("Level").text = cmader.tagPPty.wLevel.ToString();
            data.GetUIElem<UILabel>("Fight").text = cmader.GetTotalFight().ToString();

            // 军衔

            data.GetUIElem<UILabel>("Military").text = StringUtil.GetInstance().GetString(3, (uint)cmader.tagPPty.wMilitaryRank);

            Militaryrank miliRank = Singleton<MilitaryrankReader>.GetInstance().GetMilitaryrank((ushort)cmader.tagPPty.wMilitaryRank);

            if (miliRank != null)
            {
                if (string.IsNullOrEmpty(miliRank.strRankIcon) == false)
                {
                    data.GetUIElem<UISprite>("MiliIcon").spriteName = miliRank.strRankIcon;
                }

                data.GetUIElem<UISprite>("Head").spriteName = 
                    Singleton<MilitaryrankReader>.GetInstance().GetPlayerHeadIconSquare(cmader.tagPPty.wMilitaryRank, cmader.tagPPty.btSex);
            }

            // 经验
            UISlider exp = data.GetUIElem<UISlider>("Exp");
            UILabel expText = data.GetUIElem<UILabel>("ExpValue");
            // At or above the level cap, the bar is full and a fixed string replaces the numbers.
            if (cmader.tagPPty.wLevel >= Singleton<GlobalConfig>.GetInstance().maxLevel4Commander)
            {
                exp.value = 1;
                expText.text = StringUtil.GetInstance().GetString(14, 99);
            }
            else
            {
                // The bar value is the experience ratio plus a fixed 0.028; for example, 50 of 200
                // gives 0.278.
                exp.value = (float)cmader.tagPPty.dwExp / ((float)cmader.nUpExp + 0.0f) + 0.028f;
                expText.text = cmader.tagPPty.dwExp.ToString() + "/" + cmader.nUpExp.ToString();
            }
        }

        private void UpdateTimeLable()
        {
            MainPlayer cmader = Game.GetInstance().mainShape;

            // 能量值计算
            this.data.GetUIElem<UISlider>("Sinew").value = 
                1.0f * cmader.tagPPty.dwStrength / Singleton<GlobalConfig>.GetInstance().maxStrength4Commander + 0.028f;

            this.data.GetUIElem<UILabel>("SinewValue").text = 
                cmader.tagPPty.dwStrength + "/" + Singleton<GlobalConfig>.GetInstance().maxStrength4Commander;

            // Each countdown is built from the span's hour, minute and second parts as HH:MM:SS; a
            // target already passed shows 00:00:00.
            TimeSpan span = this.timeOfRevertAllSinew - Game.GetInstance().GetServerTime();

            if (span > new TimeSpan(0))
            {
                this.data.GetUIElem<UILabel>("RevertAll").text = span.Hours.ToString("D2") + ":" + span.Minutes.ToString("D2") + ":" + span.Seconds.ToString("D2");
            }
            else
            {
                this.data.GetUIElem<UILabel>("RevertAll").text = "00:00:00";
            }

            span = this.timeOfRevertOne - Game.GetInstance().GetServerTime();

            if (span > new TimeSpan(0))
            {
                this.data.GetUIElem<UILabel>("RevertOne").text = span.Hours.ToString("D2") + ":" + span.Minutes.ToString("D2") + ":" + span.Seconds.ToString("D2");
            }
            else
            {
                // Recomputing here starts the next interval once a point's countdown ends; at the
                // cap the label stays at zero.
                if (Game.GetInstance().mainShape.tagPPty.dwStrength >= Singleton<GlobalConfig>.GetInstance().maxStrength4Commander)
                    this.data.GetUIElem<UILabel>("RevertOne").text = "00:00:00";
                else
                    SetRevertTime();
            }
        }

        private void OnClick(GameObject go)
        {
            if ("Collider" == go.name)
            {
                this.DestroyPage();
            }
        }
        
        /// <summary>
        /// Only strength and the timers refresh each frame; the other fields keep what UpdateView
        /// wrote.
        /// </summary>
        private void Update()
        {
            this.UpdateTimeLable();
        }
    }
}
