/*
 * Plain settings for one skill: the cast animation, effect and audio with their timing, an
 * optional extra cast effect, and a list of sub-skills, each with flight, hit-effect and gameplay
 * settings. SkillController reads sub-skills by the same index as the result's target lists, and
 * compares every delay in seconds against a timer started at Play.
 */
using System.Collections.Generic;
using BaseDef;
using UnityEngine;

namespace CalriVex
{
    public class SkillData
    {
        public int id;
        public string name;
        public string icon;
        public string desc;
        /// <summary>
        /// SkillController treats 1 as a normal attack, 2 as a spirit skill and 4 as a commander
        /// skill.
        /// </summary>
        public int type;
        public float cd;
        public int xp;
        public string shifaAnim;
        /// <summary>
        /// True gives one effect per unit at tagPoint in that unit's space; false gives one effect
        /// for the whole troop.
        /// </summary>
        public bool single;
        public string shifaEffectName;
        public string shifaAudio;
        public Vector3 tagPoint;
        public float shifaEffectDelay;
        public float shifaEffectLatTime;
        public bool additionShifaEffect;
        public string additionShifaEffectName;
        public float additionShifaEffectDelay;
        public float additionShifaEffectLatTime;
        public List<subSkillData> subSkillList = new List<subSkillData>();

        public class subSkillData
        {
            public string flyEffectName;
            public float flyDelay;
            /// <summary>
            /// A speed of 0 makes the hit come right after launch.
            /// </summary>
            public float flySpeed;
            public float fFlySpeed_y;
            public string shoujiEffectName;
            public float shoujiLastTime;
            public string shoujiAudio;
            public TARGET_TYPE target;
            public int targetExtro;
            public int targetExtro1;
            public SKILL_EFFECT_TYPE effectType;
            public float fValue1;
            public float fValue2;
            public float fValue3;
            public float fValue4;
            public float fValue5;
            public uint buffLastRound;
        }
    }
}
