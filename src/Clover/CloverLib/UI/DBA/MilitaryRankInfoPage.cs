/*
 * Popup showing the player's current rank name, icon and three stat values from its Militaryrank
 * row. Its parent page shows it and calls UpdateView, and clicking its Collider hides it again.
 */
using System;
using System.Text;
using UnityEngine;

namespace CalriVex
{
    public class MilitaryRankInfoPage : UIPage
    {
        private UILabel rankName;
        private UISprite randIcon;
        private UILabel label0;
        private UILabel label1;
        private UILabel label2;

        public override void InitPage()
        {
            data.InitDM(gameObject);
            rankName = data.GetUIElem<UILabel>("RankName");
            randIcon = data.GetUIElem<UISprite>("RankIcon");
            label0 = data.GetUIElem<UILabel>("Label0");
            label1 = data.GetUIElem<UILabel>("Label1");
            label2 = data.GetUIElem<UILabel>("Label2");

            UIEventListener.Get(data.GetUIObject("Collider")).onClick = OnClick;
        }

        public override void DestroyPage()
        {
            UnityEngine.Object.Destroy(this.gameObject);
        }

        private void OnClick(GameObject go)
        {
            if ("Collider" == go.name)
            {
                this.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Reads the row for the player's current rank; when none exists, the labels keep their
        /// previous contents. Note the order: label1 shows logistics and label2 shows knowledge.
        /// </summary>
        public void UpdateView()
        {
            MainPlayer player = Game.GetInstance().mainShape;
            Militaryrank militaryRank = Singleton<MilitaryrankReader>.GetInstance().GetMilitaryrank(Game.GetInstance().mainShape.tagPPty.wMilitaryRank);
            if (null != militaryRank)
            {
                rankName.text = StringUtil.GetInstance().GetString(3u, (uint)player.tagPPty.wMilitaryRank);
                randIcon.spriteName = militaryRank.strRankIcon;
                label0.text = militaryRank.property.dwMilitary.ToString();
                label1.text = militaryRank.property.dwLogistics.ToString();
                label2.text = militaryRank.property.dwKnowledge.ToString();
            }
        }

    }
}
