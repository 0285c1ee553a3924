/*
 * Plays the closing part of the opening cutscene: Awake schedules Stop after 8.5 seconds, which
 * destroys the page, sends loading info on the PT_RK platform only, then changes to region 13.
 */
using UnityEngine;

namespace CalriVex
{
    public class OpeningEndCG : UIPage
    {
        void Awake()
        {
            // Invoke finds Stop by its name, so renaming that method stops the timer without a
            // compile error.
            Invoke("Stop", 8.5f);
        }

        public override void InitPage()
        {
            this.data.InitDM(this.gameObject);
        }

        public override void DestroyPage()
        {
            Destroy(this.gameObject);
        }

        public void Stop()
        {
            DestroyPage();
            if (Platform.GetInstance().pType == PlatformType.PT_RK)
            {
                NetManager.getInstance().SendLoadingInfo(1, 1);
            }
            Game.GetInstance().ChangeRgn(13);
        }
    }
}
