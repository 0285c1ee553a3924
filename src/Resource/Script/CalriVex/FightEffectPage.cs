/*
 * Shows a running total that counts toward its latest value, drawn with one sprite per digit, a
 * sign sprite and a coloured label. Callers push changes through the static UpdateOffset, which
 * adds them to nCurrentOffset, sets the target to and picks a step size. Each tick, Update moves
 * from one step toward to and redraws. The counters are static and shared by all instances. The
 * page destroys itself when showing is switched off, when from and to are both zero, or after
 * fMaxTime seconds with no new offset.
 */
using UnityEngine;

namespace CalriVex
{
    public class FightEffectPage : UIPage
    {
        private static int nCurrentOffset = 0;
        private const float fMaxTime = 3.0f;
        private const float Offset = 52;

        private static int from = 0, to = 0;
        private static float fExsitTimer = 0.0f;

        private UILabel label;
        private GameObject nums;

        private UISprite opSprite;
        //起始位置
        private Vector3 startPos = new Vector3(15, -81, 0);
        /// <summary>
        /// Time since the last counting tick; the next tick happens once this passes 0.01 seconds.
        /// </summary>
        private float fTimer = 0;

        //每一次刷新差值
        private static int step = 0;

        public FightEffectPage()
            : base()
        {

        }

        public override void InitPage()
        {
            if (!CanShowPage())
            {
                this.DestroyPage();
                return;
            }
            data.InitDM(this.gameObject);

            this.gameObject.transform.localPosition = new Vector3(0, 200, 0);
            nums = data.GetUIObject("Nums");
            opSprite = data.GetUIElem<UISprite>("Op");
            label = data.GetUIElem<UILabel>("Label");

            nCurrentOffset = 0;
            from = 0;
            fTimer = 0;
            fExsitTimer = 0;
        }
        public override void DestroyPage()
        {
            GameObject.Destroy(this.gameObject);
            nCurrentOffset = 0;
            from = 0;
        }

        private static bool CanShowPage()
        {
            return CloverUtils.bShowFight;
        }

        void Update()
        {
            if (!CanShowPage() || (from == 0 && to == 0))
            {
                this.DestroyPage();
                return;
            }

            // UpdateOffset resets fExsitTimer, so the page stays up while offsets keep arriving.
            if (fExsitTimer > FightEffectPage.fMaxTime)
            {
                this.DestroyPage();
            }
            fExsitTimer += Time.deltaTime;

            if (from == to)
            {
                return;
            }

            int taller = 0;
            if (fTimer > 0.01f)
            {
                taller = to - from;
                fTimer = 0;
                if (taller > 0)
                {
                    from += step;
                    // Clamps overshoot: with from 96, to 100 and step 6, from becomes 100 rather
                    // than 102.
                    if (from > to)
                    {
                        from = to;
                    }
                }
                else
                {
                    from -= step;
                    if (from < to)
                    {
                        from = to;
                    }
                }
            }

            int len = Num2Obj(from);

            if (from >= 0)
            {
                this.opSprite.spriteName = "4_10";
            }
            else
            {
                this.opSprite.spriteName = "6_11";
            }
            // Puts the sign sprite one digit width left of the leftmost digit; with 3 digits its x
            // is 15 - 2 × 52 = -89.
            this.opSprite.transform.localPosition = startPos - new Vector3(((len - 1) * Offset), 0, 0);
            this.opSprite.MakePixelPerfect();

            // Zero and positive values get a "+"; negative values already carry their minus sign.
            label.text = StringUtil.GetInstance().GetString(14, 209) + (from >= 0 ? "+" : "") + from;
            if (from > 0)
            {
                label.color = Color.green;
            }
            else if (from < 0)
            {
                label.color = Color.red;
            }
            else
            {
                label.color = Color.gray;
            }

            fTimer += Time.deltaTime;
        }

        /// <summary>
        /// Clears the old digit sprites and builds new ones from the lowest digit leftwards, 52
        /// units apart, then returns the digit count. For example, -305 uses the prefix "6_" and
        /// gives "6_5" at x 0, "6_0" at -52 and "6_3" at -104, returning 3. Zero gives the single
        /// sprite "4_0" and returns 1.
        /// </summary>
        private int Num2Obj(int num)
        {
            int i = 0;
            for (i = 0; i < nums.transform.childCount; i++)
            {
                GameObject.Destroy(nums.transform.GetChild(i).gameObject);
            }

            if (num == 0)
            {
                GameObject temp0 = ResourcesManager.GetInstance().Load("UI/Battle/AtkNum") as GameObject;
                temp0 = NGUITools.AddChild(nums, temp0);
                temp0.GetComponent<UISprite>().spriteName = "4_0";
                temp0.GetComponent<UISprite>().MakePixelPerfect();
                return 1;
            }

            string tag = ((num > 0) ? "4_" : "6_");
            num = Mathf.Abs(num);

            int len = 0;

            while (num != 0)
            {
                GameObject temp = ResourcesManager.GetInstance().Load("UI/Battle/AtkNum") as GameObject;
                temp = NGUITools.AddChild(nums, temp);
                temp.GetComponent<UISprite>().spriteName = tag + (num % 10);
                temp.transform.localPosition = new Vector3(-len * Offset, 0, 0);
                temp.GetComponent<UISprite>().MakePixelPerfect();
                num = num / 10;
                ++len;
            }
            return len;
        }

        public static void UpdateOffset(int offset)
        {
            if (!CanShowPage())
            {
                return;
            }

            nCurrentOffset += offset;
            to = nCurrentOffset;
            fExsitTimer = 0;
            // Sets the step so the count finishes in about 15 ticks. For example, from 0 with a
            // new total of 100 gives step 100 / 15 = 6, so 100 is reached on the 17th tick. Gaps
            // under 15 use step 1.
            step = Mathf.Abs(to - from) / 15;
            if (step == 0)
            {
                step = 1;
            }

        }

    }
}
