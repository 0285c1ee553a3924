/*
 * Shows one goods entry: InitPage binds the name and description labels and the icon sprite and
 * wires a collider, SetGoods copies a Goods record's text and sprite name into them, and clicking
 * the collider destroys the page.
 */
using UnityEngine;

namespace CalriVex
{
    public class ItemInfoPage : UIPage
    {
        UILabel name;
        UILabel des;
		UISprite icon;

        public ItemInfoPage()
        {
            this.uiID = "ItemInfoPage";
        }

        public override void InitPage()
        {
            this.data.InitDM(this.gameObject);

            name = this.data.GetUIElem<UILabel>("Name");
            des = this.data.GetUIElem<UILabel>("Des");
			icon = this.data.GetUIElem<UISprite> ("Icon");

            UIEventListener.Get(base.transform.Find("Collider").gameObject).onClick = OnClick;
        }

        public override void DestroyPage()
        {
            Destroy(this.gameObject);
        }

        /// <summary>
        /// Call only after InitPage, since the bound elements stay null until it runs.
        /// </summary>
        public void SetGoods(Goods goods)
        {
            name.text = goods.strName;
            des.text = goods.strDec;
			icon.spriteName = goods.strImage;
        }

        void OnClick(GameObject go)
        {
            DestroyPage();
        }

    }
}
