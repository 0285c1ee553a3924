// 技能表: Resources/Data/Skill.txt, 列以空白分隔, # 开头的行为注释, 字符串列写 0 表示空
// 技能行: id name icon desc type cd xp shifaAnim single(0/1) shifaEffectName shifaAudio tagPoint(x,y,z)
//         shifaEffectDelay shifaEffectLatTime additionShifaEffect(0/1) additionShifaEffectName
//         additionShifaEffectDelay additionShifaEffectLatTime
// @ 开头的行为上一技能的子技能: @ flyEffectName flyDelay flySpeed fFlySpeed_y shoujiEffectName shoujiLastTime
//         shoujiAudio target(TARGET_TYPE) targetExtro targetExtro1 effectType(SKILL_EFFECT_TYPE)
//         fValue1 fValue2 fValue3 fValue4 fValue5 buffLastRound
using System.Collections.Generic;
using BaseDef;
using System.Globalization;

namespace CalriVex
{
    /// <summary>
    /// Loads the skill table once. Each plain row starts a skill, and each @ row after it adds a
    /// sub-skill to that skill.
    /// </summary>
    public class SkillReader : Singleton<SkillReader>
    {
        private Dictionary<int, SkillData> dicSkill = new Dictionary<int, SkillData>();

        public void Load()
        {
            // Once loaded, later calls return without rereading.
            if (dicSkill.Count > 0)
            {
                return;
            }
            // Holds the last main row so @ rows can attach to it. An @ row must come after a skill
            // row, because skill is null before the first one.
            SkillData skill = null;
            foreach (string[] v in GoodsReader.ReadRows("Data/Skill"))
            {
                // Sub-skill rows need 18 columns, @ included; a missing column throws
                // IndexOutOfRangeException.
                if (v[0] == "@")
                {
                    SkillData.subSkillData sub = new SkillData.subSkillData();
                    sub.flyEffectName = Str(v[1]);
                    sub.flyDelay = float.Parse(v[2], CultureInfo.InvariantCulture);
                    sub.flySpeed = float.Parse(v[3], CultureInfo.InvariantCulture);
                    sub.fFlySpeed_y = float.Parse(v[4], CultureInfo.InvariantCulture);
                    sub.shoujiEffectName = Str(v[5]);
                    sub.shoujiLastTime = float.Parse(v[6], CultureInfo.InvariantCulture);
                    sub.shoujiAudio = Str(v[7]);
                    sub.target = (TARGET_TYPE)int.Parse(v[8]);
                    sub.targetExtro = int.Parse(v[9]);
                    sub.targetExtro1 = int.Parse(v[10]);
                    sub.effectType = (SKILL_EFFECT_TYPE)int.Parse(v[11]);
                    sub.fValue1 = float.Parse(v[12], CultureInfo.InvariantCulture);
                    sub.fValue2 = float.Parse(v[13], CultureInfo.InvariantCulture);
                    sub.fValue3 = float.Parse(v[14], CultureInfo.InvariantCulture);
                    sub.fValue4 = float.Parse(v[15], CultureInfo.InvariantCulture);
                    sub.fValue5 = float.Parse(v[16], CultureInfo.InvariantCulture);
                    // Parsed as uint, so a negative value throws.
                    sub.buffLastRound = uint.Parse(v[17]);
                    // Added to the most recent skill, so file order decides which skill owns each
                    // sub-skill.
                    skill.subSkillList.Add(sub);
                    continue;
                }
                // Main rows also need 18 columns, indexes 0 to 17.
                skill = new SkillData();
                skill.id = int.Parse(v[0]);
                skill.name = Str(v[1]);
                skill.icon = Str(v[2]);
                skill.desc = Str(v[3]);
                skill.type = int.Parse(v[4]);
                skill.cd = float.Parse(v[5], CultureInfo.InvariantCulture);
                skill.xp = int.Parse(v[6]);
                skill.shifaAnim = Str(v[7]);
                // Only the exact text 1 counts as true; 0 or any other value is false.
                skill.single = v[8] == "1";
                skill.shifaEffectName = Str(v[9]);
                skill.shifaAudio = Str(v[10]);
                // One column of comma-separated numbers with no spaces, since columns split on
                // whitespace, e.g. 0,1.5,0.
                skill.tagPoint = CloverUtils.String2Vector3(v[11]);
                skill.shifaEffectDelay = float.Parse(v[12], CultureInfo.InvariantCulture);
                skill.shifaEffectLatTime = float.Parse(v[13], CultureInfo.InvariantCulture);
                skill.additionShifaEffect = v[14] == "1";
                skill.additionShifaEffectName = Str(v[15]);
                skill.additionShifaEffectDelay = float.Parse(v[16], CultureInfo.InvariantCulture);
                skill.additionShifaEffectLatTime = float.Parse(v[17], CultureInfo.InvariantCulture);
                // A repeated id throws from Dictionary.Add.
                dicSkill.Add(skill.id, skill);
            }
        }

        private static string Str(string value)
        {
            // A lone 0 stands for an empty string, so these columns can't hold the text 0 itself.
            return value == "0" ? "" : value;
        }

        public SkillData GetSkillData(int id)
        {
            SkillData skill = null;
            // Unknown ids return null.
            dicSkill.TryGetValue(id, out skill);
            return skill;
        }
    }
}
