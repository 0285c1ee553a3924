
/*
 * Per-troop damage-over-time entry; BuffController deals value each round while surplusRound
 * lasts.
 */
namespace CalriVex
{
    public class LastingBuffData
    {
        public uint id;
        public uint lastRound;
        public uint surplusRound;
        public uint effectType;
        public int value;
        public ushort wAtkType;        
    }
}
