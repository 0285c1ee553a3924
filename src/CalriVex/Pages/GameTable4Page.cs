/*
 * Polls every frame while the game is in the GT4 state, copying the current gate ID and the
 * used/current star counts into two labels. It destroys itself as soon as the state changes.
 */
using UnityEngine;

namespace CalriVex
{
    /// <summary>
    /// 关卡(GT4)场景的界面：跑关时显示当前关卡和可用星数，离开关卡场景时销毁
    /// </summary>
    public class GameTable4Page : UIPage
    {
        private UILabel gate;
        private UILabel star;

        public override void InitPage()
        {
            data.InitDM(gameObject);

            gate = data.GetUIElem<UILabel>("Gate");
            star = data.GetUIElem<UILabel>("Star");
        }

        public override void DestroyPage()
        {
            Destroy(gameObject);
        }

        void Update()
        {
            base.Update();
            // This check runs before the gate is read, so no labels are written once the state has
            // left GT4.
            if (Game.GetInstance().GetGameState() != GameState.GT4)
            {
                DestroyPage();
                return;
            }
            tagGateInfo stGate = Singleton<QuestManager>.GetInstance().stGate;
            gate.text = stGate.nGateID.ToString();
            star.text = Singleton<GT4>.GetInstance().wUseStar + "/" + stGate.nCurStar;
        }
    }
}
