/*
 * Plain holders for one round's skill results: RoundResult maps a byte key to a tagSkillResult and
 * carries role XP, and each result holds nested lists of targets.
 */
using System.Collections.Generic;

namespace CalriVex
{
    public class tagSkillResult
    {
        public byte atkID;
        public int skillID;
        public byte targetID;
        public int type;
        public List<List<tagSkillTarget>> subSkillInfoList;

        public tagSkillResult()
        {
            // The nested list is created here, so a new instance never holds null.
            subSkillInfoList = new List<List<tagSkillTarget>>();
        }
    }

    public class RoundResult
    {
        public Dictionary<byte, tagSkillResult> result;
        public uint roleXP;

        public RoundResult()
        {
            result = new Dictionary<byte, tagSkillResult>();
        }
    }
}
