namespace CalriVex
{
    /// <summary>
    /// 关卡(GT4)场景的页面：进场景时开始跑关，每帧推动GT4，离开关卡场景时销毁
    /// </summary>
    public class GameTable4Page : UIPage
    {
        public override void InitPage()
        {
            Singleton<GT4>.GetInstance().Init();
        }

        public override void DestroyPage()
        {
            Destroy(gameObject);
        }

        void Update()
        {
            base.Update();
            if (Game.GetInstance().GetGameState() == GameState.NORMAL)
            {
                DestroyPage();
                return;
            }
            Singleton<GT4>.GetInstance().Update();
        }
    }
}
