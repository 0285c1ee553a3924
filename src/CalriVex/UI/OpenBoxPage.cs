/*
 * Plays the open-box effect and sound, fills item slots with goods, and removes itself after two
 * seconds or when its collider is clicked.
 */
using System;
using UnityEngine;

namespace CalriVex
{
    public class OpenBoxPage : UIPage
    {
        private GameObject items;
        private int nIndex = 0;
        private GameObject effect;
        private UIEffectController uiec = new UIEffectController();
        private GameObject fx2;
        public override void InitPage()
        {
            data.InitDM(gameObject);
            // Sets z to -4, apart from other pages at z 0.
            gameObject.transform.localPosition = new Vector3(0, 0, -4);

            items = data.GetUIObject("Item");
            effect = data.GetUIObject("Effect");
            fx2 = data.GetUIObject("fx2");
            uiec.Play("UIEffect/OpenBoxPage", effect.transform, null);
            UIEventListener.Get(data.GetUIObject("Collider")).onClick = OnClick;

            AudioContorller.GetInstance().Play("Audio/Effect/kaiqibaoxiang");

            // Invoke calls DestroyPage by name after 2 seconds, whether or not the collider was
            // clicked first.
            Invoke("DestroyPage", 2.0f);       
        }

        public override void DestroyPage()
        {
            UnityEngine.Object.Destroy(gameObject);
        }

        /// <summary>
        /// Each call fills the next slot, named "I" plus the running index: I0, then I1, and so on.
        /// </summary>
        public void AddGoods(Goods goods, ushort wNum)
        {
            Transform Item = items.transform.Find(string.Concat("I", nIndex));
            Item.Find("Sprite").GetComponent<UISprite>().spriteName = goods.strImage;
            Item.Find("Label").GetComponent<UILabel>().text = CloverUtils.FormatShow(wNum);
            nIndex ++;
        }

        void OnClick(GameObject go)
        {
            if (go.name == "Collider")
            {
                DestroyPage();
            }
        }

        void Update()
        {
            // The effect controller is advanced every frame; without this call the effect does not
            // progress.
            uiec.UpdateTime();
        }
    }
}
