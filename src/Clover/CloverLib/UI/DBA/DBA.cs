/*
 * Singleton that holds shooting-range counters and per-hit damage factor tables, which the
 * constructor creates empty. Init must run before Shoot, and before a daily reset while the game
 * is in the DBA state, because both use the DBAPage that Init creates.
 */
using System.Collections.Generic;

namespace CalriVex
{
    public class DBA : Singleton<DBA>
    {
        public DBA()
        {
            ADiscountDic = new Dictionary<ushort, float>();
            BDiscountDic = new Dictionary<ushort, float>();
        }

        private DBAPage page;
        public bool isAcitivity;

        //张内机关炮队
        public ushort uTimesA;
        public ushort uTimesB;

        //张内机关炮队
        public uint ACount;
        public uint BCount;
        //全战况
        public ushort perfectHit;
        //每次靶场奖励flag
        public ushort rewardFlag;
        //每次打飞机对应攻击伤害系数
        public Dictionary<ushort, float> ADiscountDic;

        //打飞机对应伤害系数
        public Dictionary<ushort, float> BDiscountDic;

        //最大连击次数
        public ushort maxTimesA;
        public ushort maxTimesB;

        public void Init()
        {
            page = UIFactory.Creator<DBAPage>("UI/DBA/", "DBAPage", true, true, false);
        }

        public void Shoot(UnityEngine.RaycastHit target)
        {
            page.Shoot(target);
        }

        //剩余免费时间
        public uint GetTotalFreeTimes()
        {
            // Each of A and B adds only its unused free count; for example, with A free 3 used 1
            // and B free 2 used 5, the result is 2.
            uint total = 0;
            if (DBACostReader.GetInstance().GetFreeTimeA() > Singleton<DBA>.GetInstance().ACount)
            {
                total = DBACostReader.GetInstance().GetFreeTimeA() - ACount;
            }
            if (DBACostReader.GetInstance().GetFreeTimeB() > Singleton<DBA>.GetInstance().BCount)
            {
                total += DBACostReader.GetInstance().GetFreeTimeB() - BCount;
            }
            return total;
        }
        /// <summary>
        /// Clears the counters, reward flag and perfect hits; the page is redrawn only if the game
        /// is currently in the DBA state.
        /// </summary>
        public void TweentyFourReset()
        {
            ACount = 0;
            BCount = 0;
            rewardFlag = 0;
            perfectHit = 0;

            if (CalriVex.Game.GetInstance().GetGameState() == CalriVex.GameState.DBA)
            {
                page.UpdateView();
            }
        }
    }
}
