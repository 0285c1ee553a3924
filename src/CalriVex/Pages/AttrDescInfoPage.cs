/*
 * A fixed-text window that explains the commander attributes. The text is set once in InitPage,
 * and clicking the Collider object hides the window; DestroyPage removes it.
 */
using UnityEngine;

namespace CalriVex
{
    /// <summary>
    /// 指挥官属性释意窗口：军事、知识、后勤三项属性的说明
    /// </summary>
    public class AttrDescInfoPage : UIPage
    {
        public override void InitPage()
        {
            data.InitDM(gameObject);
            //说明文字是界面上的固定文字
            dM4Text.InitText(gameObject);

            UIEventListener.Get(data.GetUIObject("Collider")).onClick = OnClick;
        }

        public override void DestroyPage()
        {
            Destroy(gameObject);
        }

        private void OnClick(GameObject go)
        {
            if ("Collider" == go.name)
            {
                // The window is only deactivated, so the object and its click handler stay in
                // place.
                gameObject.SetActive(false);
            }
        }
    }
}
