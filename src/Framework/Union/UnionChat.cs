/*
 * Drives a collapsible union chat panel. Init caches the widgets under a root object, wires the
 * Hide, Show and Send buttons, then calls Refresh, which rebuilds one label from the chat list
 * held by War3. Send passes text to NetManager, while Hide and Show play animations on
 * "UnionChatBg". Init must run before Refresh or any click, since both use the cached references.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CalriVex
{
    public class UnionChat
    {
        GameObject hide;
        GameObject show;
        GameObject uiPage;
        Animation anim;
        UIInput input;
        UILabel msgList;
        UIScrollView scrollView;
        UIScrollBar scrollB;

        public UnionChat()
        {
        }

        public void Init(GameObject root)
        {
            uiPage = root;
            hide = root.transform.Find("UnionChatBg/Hide").gameObject;
            show = root.transform.Find("Show").gameObject;
            anim = root.transform.Find("UnionChatBg").animation;
            input = root.transform.Find("UnionChatBg/Input").GetComponent<UIInput>();
            msgList = root.transform.Find("UnionChatBg/ChatList/UIGrid/Msglist").GetComponent<UILabel>();
            scrollB = root.transform.Find("ScrollBar").GetComponent<UIScrollBar>();
            scrollView = root.transform.Find("UnionChatBg/ChatList").GetComponent<UIScrollView>();

            UIEventListener.Get(hide).onClick = OnClick;
            UIEventListener.Get(show).onClick = OnClick;
            UIEventListener.Get(root.transform.Find("UnionChatBg/Send").gameObject).onClick = OnClick;

            Refresh();
        }

        public void Refresh()
        {
            msgList.text = "";
            string format = StringUtil.GetInstance().GetString(14,109);
            List<BaseDef.tagChat> chatList = Singleton<War3>.GetInstance().unionChatList;
            // Each message becomes the sender name formatted with the string at (14, 109),
            // followed by the message text and a newline.
            for( int i = 0, max = chatList.Count; i < max; i++ )
            {
                string sender = string.Format(format, chatList[i].strSendName);
                sender = sender + chatList[i].strText + "\n";
                msgList.text += sender;
            }

            // The trailing newline after the last message is removed. This is skipped on an empty
            // list, where Substring would get length -1.
            if (msgList.text != "")
            {
                msgList.text = msgList.text.Substring(0, msgList.text.Length - 1);
            }
            msgList.autoResizeBoxCollider = true;
            msgList.ResizeCollider();
            
            scrollView.ResetPosition();
            scrollB.value = 1;
        }

        void OnClick(GameObject go)
        {
            if ("Send" == go.name)
            {
                // A player whose union Guid is empty gets a tip instead of sending anything.
                if (Singleton<UnionDataReader>.GetInstance().myUnion.unionGuid == System.Guid.Empty)
                {
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 223));
                    return;
                }

                string text = input.value;
                if (string.IsNullOrEmpty(text))
                {
                    return;
                }

                // The text passes through QNMLGB2HEHE before sending, and the input is cleared
                // only after the send call.
                text = Singleton<QNMLGB>.GetInstance().QNMLGB2HEHE(text);
                NetManager.getInstance().SendChat(4, Game.GetInstance().mainShape.name, text);
                input.value = "";
            }
            else if ("Hide" == go.name)
            {
                // Hide and Show set the Show button's visibility opposite to the panel animation.
                // Show also calls Refresh, so the label matches the current chat list.
                anim.Play("Anim_JuntuanChat");
                show.SetActive(true);
            }
            else if ("Show" == go.name)
            {
                anim.Stop("Anim_JuntuanChat");
                anim.Play("Anim_JuntuanRevert");
                show.SetActive(false);
                Refresh();
            }
        }
    }
}
