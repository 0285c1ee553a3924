/*
 * Per-target data for a sub skill. The constructor sizes every array to the given target count, so
 * index i in each array refers to the same target, while fly is a single flag for all targets.
 */
using UnityEngine;

namespace CalriVex
{
    public class SubSkillInfo
    {
        public Vector3[] subTarget;
        public byte[] subTargetGUID;
        public bool fly;
        public float[] flyLastTime;
        public bool[] flag;
        public int[] value;

        public SubSkillInfo(int targetCount)
        {
            subTarget = new Vector3[targetCount];
            subTargetGUID = new byte[targetCount];
            fly = false;
            flyLastTime = new float[targetCount];
            flag = new bool[targetCount];
            value = new int[targetCount];
        }
    }
}
