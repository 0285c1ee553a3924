/*
 * Builds the loading screen in InitPage: it stretches the background texture, fills a troop icon
 * from a randomly chosen own-side army record and shows a random tip line, while the public
 * progress label is left for other code to update.
 */
using System;
using UnityEngine;

namespace CalriVex
{
    /// <summary>
    /// 游戏加载界面
    /// </summary>
    public class LoadingPage : UIPage
    {
        public UILabel progress;

        public LoadingPage()
        {
            this.uiID = "LoadingPage";
        }

        public override void InitPage()
        {
            this.data.InitDM(this.gameObject);

            UITexture texture = this.data.GetUIElem<UITexture>("Texture");
            texture.MakeFullScreenPixel(1280);

            // When the reader returns null the troop keeps its default properties, and the icon is
            // still filled, with a null armyData.
            Troop troop = new Troop(Guid.Empty);
            ArmyData data = ArmyDataReader.GetInstance().GetRndSlefArmyData();
            if (data != null)
            {
                troop.tagTPty.XD = data.XD;
                troop.tagTPty.wLevel = data.wLevel;
                troop.tagTPty.wType = data.wType;
                troop.tagTFPty.dwAtk = data.dwBaseAtk;
                troop.tagTFPty.dwDef = data.dwBaseDef;
                troop.tagTFPty.dwMaxHp = data.dwBaseHp;
                troop.tagTPty.wArmyID = data.wArmyID;
            }
            Transform trTroopIcon = this.gameObject.transform.Find("TroopIcon");
            if (trTroopIcon != null)
            {
                troop.armyData = data;
                CloverUtils.FillTroopUIData(trTroopIcon, troop);
            }

            // Entry 0 of string group 16 holds the tip count as text, and a random index starting
            // at 1 selects the tip to show.
            uint nInfoCount = uint.Parse(StringUtil.GetInstance().GetString(16, 0));
            uint rnd = (uint)UnityEngine.Random.Range(1, nInfoCount);
            string strInfo = StringUtil.GetInstance().GetString(16, rnd);
            this.data.GetUIElem<UILabel>("Info").text = strInfo;

            progress = this.data.GetUIElem<UILabel>("Progress");
        }

        public override void DestroyPage()
        {
        }

    }

}
