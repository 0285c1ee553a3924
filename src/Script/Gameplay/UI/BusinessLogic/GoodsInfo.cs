/*
 * Popup that shows one item's icon, strengthen level, quality stars, colored name, selected
 * extended attributes and description. InitPage binds the widgets through the page's data lookups,
 * and UpdatePage fills them; a click on the collider destroys the popup's GameObject.
 */
using UnityEngine;
using BaseDef;
using System.Collections.Generic;

namespace CalriVex
{
    public class GoodsInfo : UIPage
    {
        public GameObject uiPage;
        public UILabel name;
        public UISprite icon;
        public UILabel level;
        public Transform grade;
        public UILabel attri;
        public UILabel desc;

        public override void InitPage()
        {
            data.InitDM(gameObject);
            name = data.GetUIElem<UILabel>("Name");
            icon = data.GetUIElem<UISprite>("Icon");
            level = data.GetUIElem<UILabel>("Level");
            grade = data.GetUIObject("Grade").transform;
            attri = data.GetUIElem<UILabel>("Attri");
            desc = data.GetUIElem<UILabel>("Desc");
            UIEventListener.Get(data.GetUIObject("Collider")).onClick = OnClcik;
        }

        public override void DestroyPage()
        {
            GameObject.Destroy(gameObject);
        }

        /// <summary>
        /// Clears the attribute text first, so each call rebuilds it for the given item.
        /// </summary>
        public void UpdatePage(Goods goods)
        {
            // 重置字体衍色及组件自动换行
            attri.color = Color.white;
            attri.overflowMethod = UILabel.Overflow.ResizeFreely;

            attri.text = "";
            int level0 = (int)goods.GetAttrEx(GOODS_ADDON_PROPERTIES.GAP_LEVEL).lValue1;
            int grade0 = (int)goods.GetAttrEx(GOODS_ADDON_PROPERTIES.GAP_QUALITY).lValue1;
            // One star per quality point, up to five.
            for (int i = 0; i < 5; i++)
            {
                if (grade0 > i)
                {
                    grade.Find("G" + i).gameObject.SetActive(true);
                }
                else
                {
                    grade.Find("G" + i).gameObject.SetActive(false);
                }
            }
            icon.spriteName = goods.strImage;
            if (level0 != 0)
            {
                level.text = "+" + level0;
            }
            else
            {
                level.text = "";
            }
            string gradeGet = GoodsReader.GetInstance().GetGoodsNameColor(grade0);
            name.text = gradeGet + goods.strName;
            int count = 0;
            // Attributes are laid out two per line: even positions end with spaces, odd positions
            // with a blank line.
            foreach (KeyValuePair<uint, Goods.tagGoodsAttriTExtro> e in goods.mapExtroAttr)      //拓展属性
            {
                if (IsNeedShowAttri(e))
                {
                    string tempattriKey = "[ffffff]" + GoodsReader.GetInstance().FindAttrExtro(e.Key);
                    Goods.tagGoodsAttriTExtro tempattriValue = goods.GetAttrEx(e.Key);
                    // The value grows with strengthen level: base 10 and step 2 at level 3 give
                    // 16.
                    float attriValue = (tempattriValue.lValue1 + tempattriValue.lValue2 * level0);
                    // A non-whole value is shown as a percentage with one decimal, so 0.125 prints
                    // as +12.5%.
                    if ((int)attriValue != attriValue)
                    {
                        attri.text = attri.text + tempattriKey + " [54ff00]+" + (attriValue * 100).ToString("F1") + "%" + (count % 2 == 0 ? "     " : "\n\n");
                    }
                    else
                    {
                        attri.text = attri.text + tempattriKey + " [54ff00]+" + attriValue + (count % 2 == 0 ? "      " : "\n\n");
                    }
                    count++;
                }
            }
            desc.text = goods.strDec;
        }

        void OnClcik(GameObject go)
        {
            // Either name closes the popup; InitPage hooks only the collider.
            if ("Collider" == go.name||"Back" == go.name)
            {
                DestroyPage();
            }
        }

        /// <summary>
        /// Only attribute keys 7 to 22 and 31 to 34 are listed; all others are skipped.
        /// </summary>
        bool IsNeedShowAttri(KeyValuePair<uint, Goods.tagGoodsAttriTExtro> item)
        {
            if ((item.Key >= 7 && item.Key <= 22)
            || (item.Key >= 31 && item.Key <= 34))
            {
                return true;
            }
         
            return false;
        }
    }
}
