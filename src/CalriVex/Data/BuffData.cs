namespace CalriVex
{
    // Buff 数据(Data/BuffData 由 BuffReader 读取)
    public class BuffData
    {
        public uint id;
        public uint effectType;         // eEffectType 或 TROOP_FIGHTATTR_TYPE
        public float value;
        public uint lastRound;          // 持续回合
        public uint surplusRound;       // 剩余回合
        public string buffIcon;
        public string buffDesc;

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
