/*
 * Keeps the music, sound and VIP display switches in PlayerPrefs as 1 or 0 and applies each change
 * to the running game as it is saved.
 */
using UnityEngine;

namespace CalriVex
{
    public class SaveData : Singleton<SaveData>
    {
        // 是否开启音乐
        private int nMusic;
        // 是否开启音效
        private int nSound;
        private int nShowVip;
        public SaveData()
        {
            // A missing key defaults to 1, so each switch starts on.
            nMusic = PlayerPrefs.GetInt(userMusic, 1);
            nSound = PlayerPrefs.GetInt(userSound, 1);
            nShowVip = PlayerPrefs.GetInt(userShowVip, 1);
        }

        private const string userMusic = "Refight-Music:";
        private const string userSound = "Refight-Sound:";
        private const string userShowVip = "Refight-Vip:";
        
        /// <summary>
        /// Is play music.
        /// </summary>
        /// <returns></returns>
        public bool IsPlayMusic()
        {
            // The saved value is read again on each call rather than taken from the fields set in
            // the constructor.
            if (PlayerPrefs.GetInt(userMusic, 1) != 1)
                return false;
            return true;
        }

        public void SetPlayMusic(bool value)
        {
            int nValue = value ? 1 : 0;
            PlayerPrefs.SetInt(userMusic, nValue);
            // Music on or off is set as volume 1 or 0.
            MusicController.GetInstance().audio.volume = nValue;
        }

        public bool IsPlaySound()
        {
            if (PlayerPrefs.GetInt(userSound, 1) != 1)
                return false;
            return true;
        }

        public void SetPlaySound(bool value)
        {
            int nValue = value ? 1 : 0;
            PlayerPrefs.SetInt(userSound, nValue);
            // Sound effects are muted through the NGUI sound volume.
            NGUITools.soundVolume = nValue;
        }

        /// <summary>
        /// Is the show vip.
        /// </summary>
        /// <returns><c>true</c>, if show vip was ised, <c>false</c> otherwise.</returns>
        public bool IsShowVip()
        {
            if (PlayerPrefs.GetInt(userShowVip, 1) != 1)
            {
                return false;
            }
            return true;
        }

        public void SetShowVip(bool value)
        {
            PlayerPrefs.SetInt(userShowVip, value ? 1 : 0);
            // Besides saving the choice, the main shape is updated and the server is told the new
            // state.
            Game.GetInstance().mainShape.bShowVip = value;
            Game.GetInstance().mainShape.SetVipShow();
            NetManager.getInstance().ChangeVipShowState();
        }


    }
}
