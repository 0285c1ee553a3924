/*
 * Lets a player enter an inviter's code. Confirm checks the player's level against a limit and
 * rejects empty input, then asks the server who owns the code; Close destroys the page.
 */
using UnityEngine;

namespace CalriVex
{
    /// <summary>
    /// 填写推荐人邀请码的界面：查询邀请码的玩家，确认绑定后关闭
    /// </summary>
    public class FriendCommanderPage : UIPage
    {
        private UIInput input;

        public override void InitPage()
        {
            data.InitDM(gameObject);

            input = data.GetUIElem<UIInput>("Input");
            UIEventListener.Get(data.GetUIObject("Confirm")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Close")).onClick = OnClick;
        }

        public override void DestroyPage()
        {
            Destroy(gameObject);
        }

        private void OnClick(GameObject go)
        {
            if ("Confirm" == go.name)
            {
                ushort wLimit = Singleton<GlobalConfig>.GetInstance().acceptCodeLimit;
                // Players above acceptCodeLimit get a tip with the limit formatted into it, and no
                // request is sent. A level equal to the limit still passes.
                if (Game.GetInstance().mainShape.tagPPty.wLevel > wLimit)
                {
                    Game.GetInstance().ShowTips(string.Format(StringUtil.GetInstance().GetString(11, 403), wLimit));
                    return;
                }
                // Empty input does nothing and shows no message.
                if (string.IsNullOrEmpty(input.value))
                {
                    return;
                }
                //服务器回复邀请人后询问是否绑定
                NetManager.getInstance().QuestCodePlayerInfo(input.value);
            }
            else if ("Close" == go.name)
            {
                DestroyPage();
            }
        }
    }
}
