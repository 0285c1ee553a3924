/*
 * Tracks the buffs on one troop: at most one timed buff per effect type in buffDic, plus a list of
 * damage-over-time entries. AddBuff applies a buff's stat change through the troop and shows it in
 * the battle UI, replacing any buff of the same effect type. UpdateTime ages timed buffs by a
 * round and strips expired ones, and UpdateLastingBuff deals each lasting entry's damage once per
 * round.
 */
using System.Collections.Generic;

namespace CalriVex
{
    public class BuffController
    {

        private Troop troop;
        private BuffReader reader = null;
        public Dictionary<uint, BuffData> buffDic = new Dictionary<uint, BuffData>();

        //持续伤害的BuffList
        public List<LastingBuffData> lastingBuffList = new List<LastingBuffData>();

        public BuffController(Troop troop)
        {
            this.troop = troop;
            reader = BuffReader.GetInstance();
        }

        /// <summary>
        /// A new buff of an effect type already present replaces the old one: the old stat change
        /// is undone (except for reduce-HP buffs), its icon is removed, and then the new buff is
        /// applied. Dead troops take no buffs.
        /// </summary>
        public void AddBuff(BuffData data)
        {
            if (troop.IsDied())
            {
                return;
            }
            uint lastedIDFormTheType = FindTheType(data.effectType);
            if (lastedIDFormTheType != 0)
            {
                if (data.effectType != (uint)eEffectType.eET_reduceHp)
                {
                    troop.CalcBuff4FightPro(false, buffDic[lastedIDFormTheType]);
                }
                Battlefield.GetInstance().battleUI.DelBuff(troop.embattleID, buffDic[lastedIDFormTheType]);
                buffDic.Remove(lastedIDFormTheType);

                buffDic.Add(data.id, data);
                troop.CalcBuff4FightPro(true, data);
                Battlefield.GetInstance().battleUI.AddBuff(troop.embattleID, data);
                return;
            }

            troop.CalcBuff4FightPro(true, data);
            buffDic.Add(data.id, data);

            Battlefield.GetInstance().battleUI.AddBuff(troop.embattleID, data);
        }

        /// <summary>
        /// Undoes one buff, then calls UpdateTime(true), which rescans without decrementing, so any
        /// further expired buffs are also removed, one per call.
        /// </summary>
        void DelBuff(uint id)
        {
            if (buffDic[id].effectType != (uint)eEffectType.eET_reduceHp)
            {
                //伤血不需要计算属性
                troop.CalcBuff4FightPro(false, buffDic[id]);
            }
            buffDic.Remove(id);

            UpdateTime(true);
        }

        public void DelAllBuff()
        {
            foreach (KeyValuePair<uint, BuffData> kvp in buffDic)
            {
                if (kvp.Value.effectType != (uint)eEffectType.eET_reduceHp)
                {
                    //伤血不需要计算属性
                    troop.CalcBuff4FightPro(false, kvp.Value);
                }
            }
            buffDic.Clear();

            lastingBuffList.Clear();
        }

        private uint FindTheType(uint type)
        {
            foreach (BuffData data in buffDic.Values)
            {
                if (data.effectType == type)
                {
                    return data.id;
                }
            }
            return 0;
        }

        /// <summary>
        /// Pass flag=true to rescan only. Example: a buff with surplusRound 1 drops to 0 on the
        /// next plain call and is removed. Returning right after DelBuff exits the loop before the
        /// changed dictionary is enumerated again; DelBuff's own rescan handles the rest.
        /// </summary>
        public void UpdateTime(bool flag = false)
        {
            if (!flag)
            {
                foreach (BuffData data in buffDic.Values)
                {
                    data.surplusRound--;
                }              

            }
            foreach (uint id in buffDic.Keys)
            {
                if (buffDic[id].surplusRound <= 0)
                {
                    Battlefield.GetInstance().battleUI.DelBuff(troop.embattleID, buffDic[id]);
                    DelBuff(id);
                    return;
                }
            }
        }


        public void AddLastingBuff(LastingBuffData lbd)
        {
            lastingBuffList.Add(lbd);
        }

        /// <summary>
        /// While surplusRound is above zero, an entry deals damage and loses a round; it is dropped
        /// on the first call that finds it at zero. The i-- keeps the next entry from being skipped
        /// after RemoveAt. Example: surplusRound 2 hits on two calls and is removed on the third.
        /// </summary>
        public void UpdateLastingBuff()
        {
            for (int i = 0; i < lastingBuffList.Count; i++)
            {
                LastingBuffData data = lastingBuffList[i];
                if (data.surplusRound <= 0)
                {
                    lastingBuffList.RemoveAt(i);
                    i--;
                }
                else
                {
                    data.surplusRound--;
                    troop.behaviour.DecreaseHp(data.value, data.wAtkType, false);
                }
            }
        }

    }

}
