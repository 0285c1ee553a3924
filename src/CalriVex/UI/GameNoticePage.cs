/*
 * Shows the update-info text from GlobalConfig in a label and closes when Confirm is clicked,
 * turning key listening on the main shape back on.
 */
using UnityEngine;
using CalriVex;

namespace CalriVex
{
    public class GameNoticePage : UIPage
    {
        public GameNoticePage()
        {

        }

        public override void InitPage()
        {
            data.InitDM(gameObject);
            UILabel label = data.GetUIElem<UILabel>("InfoLabel");
            label.text = Singleton<GlobalConfig>.GetInstance().strUpdateInfo;

            UIEventListener.Get(data.GetUIObject("Confirm")).onClick = OnClick;
        }

        public override void DestroyPage()
        {
	        // Key listening is restored before the page goes away so main input works again.
	        Game.GetInstance().mainShape.bKeyListen = true;
            UnityEngine.Object.Destroy(gameObject);
        }

        void OnClick(GameObject go)
        {
            // Only the Confirm object is wired to this handler.
            if ("Confirm" == go.name)
            {
                DestroyPage();
            }
        }
    };
}
