/*
 * Shows a difficulty picker for GT4. InitPage wires buttons Diff1 to Diff3 and a backing Collider,
 * and marks difficulties 2 and 3 by whether GT4 reports them passed. Clicking a difficulty sends
 * SendGateDiff only if every lower difficulty is passed. StartGate closes this page and its parent
 * before Go2GT4.
 */
using BaseDef;
using UnityEngine;

namespace CalriVex
{
    public class GateDiffPage : UIPage
    {
        public ActivityPage parent;
        public override void InitPage()
        {
            data.InitDM(this.gameObject);
            gameObject.transform.localPosition = new Vector3(0, 0, -4f);
            InitDiffState();
            for (int i = 1; i <= 3; i++)
            {
                UIEventListener.Get(data.GetUIObject("Diff" + i)).onClick = OnClick;
            }

            UIEventListener.Get(data.GetUIObject("Collider")).onClick = OnClick;
        }

        public override void DestroyPage()
        {
            Destroy(gameObject);
        }

        private void InitDiffState()
        {
            Transform tran = gameObject.transform.Find("yidong");

            // Difficulty 2 gets sprite "40" when passed and "40_1" otherwise; difficulty 3 gets
            // "41" or "41_1".
            for (ushort i = 2; i <= 3; i++)
            {
                UISprite sp = tran.Find("Diff" + i + "/Background").GetComponent<UISprite>();
                if (Singleton<GT4>.GetInstance().IsPass(i))
                {
                    sp.spriteName = (38 + i).ToString();
                }
                else
                {
                    sp.spriteName = (38 + i) + "_1";
                }
            }
        }

        private void OnClick(GameObject go)
        {
            // Acts only while GT4.wDiff is 0. The difficulty is the last character of the button
            // name, so Diff3 requires IsPass(1) and IsPass(2).
            if (0 == Singleton<GT4>.GetInstance().wDiff && go.name.StartsWith("Diff"))
            {
                ushort index = ushort.Parse(go.name[go.name.Length - 1].ToString());
                Debug.Log("diff:" + index);
                bool bCanSelective = true;
                int i = 1;
                while (i < index)
                {
                    if (!Singleton<GT4>.GetInstance().IsPass((ushort)i))
                    {
                        bCanSelective = false;
                        break;
                    }
                    i++;
                }

                if (!bCanSelective)
                {
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 1302));
                    return;
                }
                NetManager.getInstance().SendGateDiff(index);
            }
            else if ("Collider" == go.name)
            {
                DestroyPage();
            }
        }

        /// <summary>
        /// Destroys this page first, then the parent if one is set, then enters the gate through
        /// Go2GT4.
        /// </summary>
        public void StartGate()
        {
            DestroyPage();
            if (parent != null)
            {
                parent.DestroyPage();
            }
            Game.GetInstance().Go2GT4();
        }
    }
}
