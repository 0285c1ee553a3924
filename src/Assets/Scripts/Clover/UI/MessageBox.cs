/*
 * Provides a prompt page with a message, an optional count panel and confirm/cancel buttons.
 * InitPage binds the label, the hidden info panel and both buttons. A caller then sets the text
 * and type through one of the SetMessageBox overloads and registers callbacks. InitPage has to run
 * first, because the setters use the fields it assigns. Both buttons go to one OnClick handler,
 * which dispatches on the clicked object's name, runs whichever callbacks are set, and then
 * destroys the page.
 */
using UnityEngine;

namespace CalriVex
{
    public class MessageBox : UIPage
    { 
        public delegate void MessageBoxDo();
        public delegate void MsgBoxDo(string str);
        public UILabel msg;
        public GameObject cancel;
        public GameObject confirm;
        
		/// <summary>
		/// Argument passed to confirmDid on confirm; set together with it by the two-argument
		/// SetMessageBoxConfirmDo.
		/// </summary>
		private string str;

        GameObject info;

        MessageBoxDo confirmDo = null;
		MsgBoxDo confirmDid = null;
        MessageBoxDo cancelDo = null;

        BaseDef.MSGBOX_TYPE type;     
        
        public override void InitPage()
        {
            this.data.InitDM(this.gameObject);

            msg = this.data.GetUIElem<UILabel>("Msg");
			info = data.GetUIObject("Info");
			info.SetActive(false);
			// The VIP icon is visible only when the global config flag bVip is set, and it stays
			// that way even after SetMessageBox fills it.
			info.transform.Find("VipIcon").gameObject.SetActive(Singleton<GlobalConfig>.GetInstance().bVip);

            cancel = this.data.GetUIObject("Cancel");
            UIEventListener.Get(cancel).onClick = OnClick;
            confirm = this.data.GetUIObject("Confirm");
            UIEventListener.Get(confirm).onClick = OnClick;
        }

        public override void DestroyPage()
        {
            Destroy(this.gameObject);
        }

        /// <summary>
        /// This overload also reveals the info panel with the count, and raises the message to y =
        /// 80 to make room for it.
        /// </summary>
        public void SetMessageBox(ushort times, string msg, BaseDef.MSGBOX_TYPE type)
        {
            this.msg.text = msg;
			this.msg.transform.localPosition = new Vector3 (0, 80, 0);
			info.SetActive (true);
			info.transform.Find ("Number").GetComponent<UILabel> ().text = times.ToString ();
			// The icon sprite is chosen by name from the player's VIP level, so the level 3 player
			// gets sprite "3".
			info.transform.Find ("VipIcon").GetComponent<UISprite> ().spriteName = Game.GetInstance ().mainShape.tagPPty.wVIP.ToString ();
            this.type = type;
            // For OK-only boxes, cancel is hidden and confirm is centered horizontally at its
            // current height. No call re-shows cancel afterwards.
            if (this.type == BaseDef.MSGBOX_TYPE.MSG_OK)
            {
                cancel.SetActive(false);
                confirm.transform.localPosition = new Vector3(0, confirm.transform.localPosition.y, 0);
            }            
        }
        /// <summary>
        /// 设置提示信息
        /// </summary>
        public void SetMessageBox(string msg, BaseDef.MSGBOX_TYPE type)
        {
            this.msg.text = msg;
            this.type = type;
            if (this.type == BaseDef.MSGBOX_TYPE.MSG_OK)
            {
                cancel.SetActive(false);
                confirm.transform.localPosition = new Vector3(0, confirm.transform.localPosition.y, 0);
            }
        }
        /// <summary>
        /// 设置确定的动作委托
        /// </summary>
        public void SetMessageBoxConfirmDo(MessageBoxDo do0)
        {
            confirmDo = do0;
        }
		/// <summary>
		/// Independent of the parameterless confirm callback. Both may be set, and on confirm the
		/// parameterless one runs first.
		/// </summary>
		public void SetMessageBoxConfirmDo(MsgBoxDo did,string strParam)
		{
			confirmDid = did;
			str = strParam;
		}
        /// <summary>
        /// 设置取消的动作委托
        /// </summary>
        public void SetMessageBoxCancelDo(MessageBoxDo do0)
        {
            cancelDo = do0;
        }

        private void OnClick(GameObject go)
        {
            if ("Cancel" == go.name)
            {
                if (cancelDo != null)
                {
                    cancelDo();
                }
                // The page is destroyed on either button whether or not a callback was set, so a
                // box serves a single answer.
                DestroyPage();
            }
            else if ("Confirm" == go.name)
            {
                if (confirmDo != null)
                {
                    confirmDo();
                }
				if(confirmDid != null)
				{
					confirmDid(str);
				}
                DestroyPage();
            }
        }
    }
}
