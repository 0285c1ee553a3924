/*
 * Drives the battle screen's overlay: a floating HP bar per troop, a roster of friendly troops,
 * the commander and relief skill buttons, an XP gauge, buff icons, damage-number popups and death
 * effects. InitPage must run first, because every other method uses the elements it looks up.
 * AddHpBar registers each troop by its embattle ID in HpDic, and SetHpPercent, AddBuff,
 * AddCombSkill, AddSkillDesc, ShowAtkText and Die all do nothing for an ID that is not registered
 * there. Each frame, Update moves every registered bar to its troop's screen position. It also
 * eases the visible slider, XP ring and skill gauge toward target values that the setters only
 * store.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalriVex
{
    public class BattleMainUIPage : UIPage
    {
        /// <summary>
        /// Commander skill button. Its child "CD" sprite is used as the XP gauge fill, and its
        /// "Background" sprite is tinted by SetCommanderSkill.
        /// </summary>
        public UIButton skillBtn;
        /// <summary>
        /// Radial fill that Update eases toward fTargetXp each frame; SetXp never writes it
        /// directly.
        /// </summary>
        private UISprite xpCD;
        private UILabel xpCount;
        public GameObject reliefSkill;
        public UIButton quit;
        
        private GameObject troopList;
        private GameObject hate;

        /// <summary>
        /// Gate checked by OnSkillClick before the commander skill may fire. It is changed only
        /// through SetCommanderSkill, so the button tint and highlight effect stay in step with it.
        /// </summary>
        private bool commanderSkillEnable = false;
        /// <summary>
        /// Once true, ShowReliefSkill does nothing on later calls. No shown code sets it back to
        /// false.
        /// </summary>
        private bool reliefSkillEnable = false;

        private float xpValue = 0f;
        /// <summary>
        /// Floating HP bars keyed by troop embattle ID. Each slider's own value holds the target HP
        /// fraction, and Update animates a child slider toward it. An entry is removed when HP
        /// reaches zero.
        /// </summary>
        private Dictionary<byte, UISlider> HpDic = new Dictionary<byte, UISlider>();
        /// <summary>
        /// Roster entries for friendly troops only, keyed by embattle ID. It is filled by AddTroop
        /// and updated alongside HpDic in SetHpPercent.
        /// </summary>
        private Dictionary<byte, GameObject> leftTroopDic = new Dictionary<byte, GameObject>();

        private GameObject fx001;

        /// <summary>
        /// Buff icons stack downward from this local offset on the HP bar, each one buffOffsetY
        /// lower. The third icon sits at y = 153 + 2 * -30 = 93.
        /// </summary>
        private Vector3 buffStartPos = new Vector3(0, 153, 0);
        private const float buffOffsetY = -30;

        private UITexture xp;
        private GameObject xp1;
        private UIPanel xpPanel;

        private float fXpFrom = 0;
        private float fXpStartX = 357;
        private float fXpEndX = 1740;
        private float fXpSpeed = 1;

        private float fXp1StartX = 180;
        private float fXp1EndX = 860;

        /// <summary>
        /// Background offsets for HP bars. Friends always use index 0, and enemies use cExtraType -
        /// 1, so an enemy must have cExtraType 1 to 3 to stay within these three entries.
        /// </summary>
        public Vector3[] bkPos = new Vector3[] { Vector3.zero, new Vector3(1, -4, 0), new Vector3(1, -4, 0) };

        public BattleMainUIPage()
        {
            // Identifier of this page within the UI page system.
            uiID = "BattleMainUIPage";
        }

        private bool win = false;

        /// <summary>
        /// World-space rightward shift applied in Update to bars of troops whose model ID marks
        /// them as a boss model.
        /// </summary>
        public float fOffset4Hp = 4;

        private GameObject fx_begin = null;

        /// <summary>
        /// Target for the xpCD fill, written by SetXp and approached gradually in Update.
        /// </summary>
        private float fTargetXp = 0f;

        /// <summary>
        /// Looks up all widgets through data once the DM is initialised, then wires both skill
        /// buttons to the shared OnSkillClick, which tells them apart by object name. The page is
        /// left hidden; SetActiveDely shows it later.
        /// </summary>
        public override void InitPage()
        {
            data.InitDM(gameObject);

            skillBtn = data.GetUIElem<UIButton>("SkillBtn");
            xpCD = skillBtn.transform.Find("CD").GetComponent<UISprite>();


            xpCount = data.GetUIElem<UILabel>("SkillNumb");
            xpCount.text = "0";
            UIEventListener.Get(skillBtn.gameObject).onClick = OnSkillClick;

            // With no commander skill data the button is hidden entirely; otherwise its background
            // shows the skill's icon.
            if (Battlefield.GetInstance().skillData == null)
            {
                skillBtn.gameObject.SetActive(false);
            }
            else
            {
                skillBtn.transform.Find("Background").GetComponent<UISprite>().spriteName = Battlefield.GetInstance().skillData.icon;
            }


            reliefSkill = data.GetUIObject("ReliefSkill");
            UIEventListener.Get(reliefSkill).onClick = OnSkillClick;
            // The relief button stays hidden until ShowReliefSkill or SetReliefSkillActive reveals
            // it.
            reliefSkill.gameObject.SetActive(false);

            fx001 = data.GetUIObject("fx001");
            troopList = data.GetUIObject("TroopList");
            xp = data.GetUIElem<UITexture>("Xp");
            xpPanel = data.GetUIElem<UIPanel>("XpPanel");
            xp1 = data.GetUIObject("Xp1");


            hate = data.GetUIObject("Hate");
            UIEventListener.Get(hate).onClick = OnHateClick;

            gameObject.SetActive(false);

            // The loaded prefab is only a template. AddChild instantiates it under the page, so
            // Fight can reveal that copy and destroy it later.
            fx_begin = ResourcesManager.GetInstance().Load("FX_Prefab/UI/UI_zhandoukaishi") as GameObject;
            fx_begin = NGUITools.AddChild(gameObject, fx_begin);
            fx_begin.SetActive(false);
        }
        public override void DestroyPage()
        {

        }

        /// <summary>
        /// Reveals the Hate button; OnHateClick hides it again.
        /// </summary>
        public void IHateBattle()
        {
            hate.SetActive(true);
        }

        /// <summary>
        /// Chooses the exit route by battle type. Normal and gate battles notify the server. Boss
        /// battles clear the init flag and end the battle locally. Any other type does nothing, but
        /// the button is still hidden.
        /// </summary>
        public void OnHateClick(GameObject go)
        {
            if (Battlefield.GetInstance().pktype == Battlefield.PK_TYPE.PK_NORMAL)
            {
                NetManager.getInstance().IHateNormalBattle();
            }
            else if (Battlefield.GetInstance().pktype == Battlefield.PK_TYPE.PK_GATE)
            {
                NetManager.getInstance().IHateBattle();
            }
            else if (Battlefield.GetInstance().pktype == Battlefield.PK_TYPE.PK_BOSS)
            {
                Battlefield.GetInstance().init = false;
                Battlefield.GetInstance().BattleEnd();
            }

            hate.SetActive(false);
        }

        public void SetActiveDely()
        {
            // Invoke looks up the method by name, so the private SetActive below must keep exactly
            // this name. The page appears 0.2 seconds after the call.
            Invoke("SetActive", 0.2f);
        }

        private void SetActive()
        {
            gameObject.SetActive(true);
        }

        public void SetXpBarICon(bool value)
        {
            skillBtn.gameObject.SetActive(value);
        }

	public void SetReliefSkillActive(bool value)
	{
		reliefSkill.SetActive (value);
	}

        /// <summary>
        /// Plays the fight sound and shows the start effect for length seconds before destroying
        /// it. It also removes any scene object named FX1.
        /// </summary>
        public void Fight(float length)
        {
            AudioContorller.GetInstance().Play("Audio/Battlefield/fight");
            fx_begin.SetActive(true);
            Destroy(fx_begin, length);

            GameObject fx1 = GameObject.Find("FX1");
            Destroy(fx1);
        }

        /// <summary>
        /// In PK_SPECIAL battles every skill click is ignored. The commander skill (Bayonetta 0)
        /// additionally needs commanderSkillEnable. The relief skill (Bayonetta 1) is limited only
        /// by the button being visible.
        /// </summary>
        private void OnSkillClick(GameObject btn)
        {
            if (Battlefield.PK_TYPE.PK_SPECIAL != Battlefield.GetInstance().pktype)
            {
                if ("SkillBtn" == btn.name)
                {
                    if (commanderSkillEnable)
                    {
                        Battlefield.GetInstance().Bayonetta(0);
                    }
                }
                else if ("ReliefSkill" == btn.name)
                {
                    Battlefield.GetInstance().Bayonetta(1);
                }
            }
        }

        /// <summary>
        /// Stores the value and sets the commander skill state straight from isShow, without
        /// checking any threshold.
        /// </summary>
        public void SetXpValue(float value, bool isShow)
        {
            xpValue = value;
            SetCommanderSkill(isShow);
        }

        /// <summary>
        /// Enables the commander skill once value reaches 1. The label shows the truncated integer,
        /// so 2.7 displays "2", and the value becomes the gauge target that Update eases toward.
        /// </summary>
        public void SetXp(float value)
        {
            if (value >= 1f)
            {
                SetCommanderSkill(true);
            }
            else
            {
                SetCommanderSkill(false);
            }

            xpCount.text = "" + (int)value;
            fTargetXp = value;
        }

        /// <summary>
        /// Only friendly troops in slots 0 to 5 are listed; slot 0 maps to child "Troop1" and slot
        /// 5 to "Troop6". The frame sprite name is 28 + XD, so an XD of 2 gives "30".
        /// Dictionary.Add throws if the same embattle ID is added twice.
        /// </summary>
        public void AddTroop(int index, Troop troop)
        {
            if (index > 5 || !troop.friend)
            {
                return;
            }
            Transform leftTroops = troopList.transform.Find("Troop" + (index + 1));
            leftTroops.gameObject.SetActive(true);
            leftTroops.transform.Find("Head").GetComponent<UISprite>().spriteName = troop.armyData.strICon;
            leftTroops.GetComponent<UISprite>().spriteName = (28 + troop.tagTPty.XD).ToString();

            leftTroopDic.Add(troop.embattleID, leftTroops.gameObject);
        }

        /// <summary>
        /// Instantiates a bar under the page, names it after the embattle ID and starts its radial
        /// XP ring empty. Dictionary.Add means a troop can be registered only once. The troop name
        /// is prefixed with an NGUI colour tag: white for friends, red for enemies.
        /// </summary>
        public void AddHpBar(Troop troop)
        {
            GameObject obj = ResourcesManager.GetInstance().Load("UI/Battle/HpBar") as GameObject;
            obj = NGUITools.AddChild(gameObject, obj);
            obj.name = troop.embattleID.ToString();
            obj.transform.Find("SpriteBK/XP_Slider/Foreground").GetComponent<UISprite>().fillDirection = UISprite.FillDirection.Radial360;
            obj.transform.Find("SpriteBK/XP_Slider/Foreground").GetComponent<UISprite>().fillAmount = 0.0f;

            UILabel name = obj.transform.Find("Name").GetComponent<UILabel>();
            name.text = (troop.friend ? "[ffffff]" : "[e81830]") + troop.armyData.strName;
            HpDic.Add(troop.embattleID, obj.GetComponent<UISlider>());

            string typeIcon = "";
            // Troop types other than the three listed get an empty sprite name for the type icon.
            switch ((BaseDef.TROOP_TYPE)troop.tagTPty.wType)
            {
                case BaseDef.TROOP_TYPE.TYPE_INFANTRY:
                    typeIcon = "01_01";
                    break;
                case BaseDef.TROOP_TYPE.TYPE_MACHINERY:
                    typeIcon = "01_03";
                    break;
                case BaseDef.TROOP_TYPE.TYPE_TANK:
                    typeIcon = "01_02";
                    break;
            }
            
            UISprite type = obj.transform.FindChild("TroopType").GetComponent<UISprite>();
            type.spriteName = typeIcon;
            type.MakePixelPerfect();
            

            UISprite SpriteBK = obj.transform.FindChild("SpriteBK").GetComponent<UISprite>();
            string spriteName = "03_01";
            // For enemies the background depends on cExtraType (1, 2 or 3). Any other value keeps
            // "03_01", but the bkPos lookup below still needs a value from 1 to 3.
            if (!troop.friend)// enemy
            {
                if (1 == troop.armyData.cExtraType)
                {
                    spriteName = "03_02";
                }
                else if (2 == troop.armyData.cExtraType)
                {
                    spriteName = "03-04JY";
                }
                else if (3 == troop.armyData.cExtraType)
                {
                    spriteName = "03-03Boss";
                }

                SpriteBK.transform.localPosition = bkPos[troop.armyData.cExtraType- 1];
            }
            else
            {
                SpriteBK.transform.localPosition = bkPos[0];
                // Friendly backgrounds are picked by XD; an XD of 2 gives "03_01_2".
                spriteName = "03_01_" + troop.armyData.XD;
            }

            SpriteBK.spriteName = spriteName;
            SpriteBK.MakePixelPerfect();

            if (!troop.friend)
            {
                obj.transform.Find("Foreground").GetComponent<UISprite>().spriteName = "051";
            }
        }
        
        public void SetTroopXp(byte id, float value)
        {
        }

        /// <summary>
        /// Appends the skill name on a new line when the label already has text, then schedules the
        /// label's destruction in 2 seconds. Once it is destroyed, Find returns null and later
        /// calls for that troop return early. Only names that arrive within that window are shown.
        /// </summary>
        public void AddCombSkill(byte id, string name)
        {
            if (HpDic.ContainsKey(id))
            {
                Transform combinationSkill = HpDic[id].transform.Find("CombSkill");
                if (combinationSkill == null)
                {
                    return;
                }
                UILabel combSkillLab = combinationSkill.GetComponent<UILabel>();

                if (string.IsNullOrEmpty(combSkillLab.text))
                {
                    combSkillLab.text = name;
                }
                else
                {
                    combSkillLab.text += "\n" + name;
                }
                
                Destroy(combinationSkill.gameObject, 2);
            }
        }

        /// <summary>
        /// A percent of zero or less destroys the bar and drops it from HpDic. Update then stops
        /// tracking the troop, later calls for that ID are ignored, and the roster entry is emptied
        /// and marked dead. Otherwise only the target value is stored; the visible bar catches up
        /// in Update, while the roster slider jumps straight to the new value.
        /// </summary>
        public void SetHpPercent(byte id, float percent)
        {
            if (HpDic.ContainsKey(id))
            {
                if (percent <= 0)
                {
                    Destroy(HpDic[id].gameObject);
                    HpDic.Remove(id);


                    if (leftTroopDic.ContainsKey(id))
                    {
                        leftTroopDic[id].transform.Find("Hp").GetComponent<UISlider>().value = 0;
                        leftTroopDic[id].transform.Find("Die").gameObject.SetActive(true);
                    }
                }
                else
                {
                    HpDic[id].value = percent;

                    if (leftTroopDic.ContainsKey(id))
                    {
                        leftTroopDic[id].transform.Find("Hp").GetComponent<UISlider>().value = percent;
                    }
                }
            }
        }

        /// <summary>
        /// Shows a skill-name popup on the troop's bar for 1 second. IDs of 10 and above use the
        /// "_2" sprite variant, so img "a" with id 12 gives "a_2", while id 3 gives "a_1".
        /// </summary>
        public void AddSkillDesc(byte id, string img, string troopIcon)
        {
            if (HpDic.ContainsKey(id))
            {
                GameObject parent = HpDic[id].gameObject;
                if (parent)
                {
                    GameObject obj = ResourcesManager.GetInstance().Load("UI/Battle/SkillDesc") as GameObject;
                    obj = NGUITools.AddChild(parent, obj);
                    string iconName = img + "_1";
                    if (id >= 10)
                    {
                        iconName = img + "_2";
                    }
                    obj.transform.Find("SkillName").GetComponent<UISprite>().spriteName = iconName;
                    obj.transform.Find("SkillName").GetComponent<UISprite>().MakePixelPerfect();

                    obj.transform.Find("Icon").GetComponent<UISprite>().spriteName = troopIcon;

                    Destroy(obj, 1);
                }
            }
        }

        /// <summary>
        /// Buffs with an empty icon or the icon "0" are not drawn. Each icon is named "buff_" plus
        /// the buff ID, so DelBuff can find it and UpdateBuffPos can stack it.
        /// </summary>
        public void AddBuff(byte id, BuffData buffData)
        {
            if (!HpDic.ContainsKey(id))
            {
                Debug.LogError("操蛋 部队ID:" + id + " buffIcon:" + buffData.buffIcon + " buffDesc:" + buffData.buffDesc);
                return;
            }

            if (string.IsNullOrEmpty(buffData.buffIcon) || "0" == buffData.buffIcon)
            {
                return;
            }

            Transform hpBar = HpDic[id].transform;
            GameObject obj = ResourcesManager.GetInstance().Load("UI/Battle/buffIcon") as GameObject;
            obj = NGUITools.AddChild(hpBar.gameObject, obj);
            obj.name = "buff_" + buffData.id;
            obj.GetComponent<UISprite>().spriteName = buffData.buffIcon;

            UpdateBuffPos(hpBar.gameObject);
        }

        public void DelBuff(byte id, BuffData buffData)
        {
            // Looks up the icon by the same name AddBuff gave it.
            string name = "buff_" + buffData.id;

            if (HpDic.ContainsKey(id))
            {
                Transform hpBar = HpDic[id].transform;
                Transform obj = hpBar.Find(name);
                if (obj != null)
                {
                    Destroy(obj.gameObject);

                    UpdateBuffPos(obj.gameObject);
                }
            }
            else
            {
                Debug.LogError("Del Buff...");
            }
        }

        /// <summary>
        /// Restacks every child whose name starts with "buff_", in child order, skipping other
        /// children such as the name label. Non-buff children do not advance the count, so buffs
        /// stay contiguous.
        /// </summary>
        private void UpdateBuffPos(GameObject hpBar)
        {
            int nCount = 0;
            for (int i = 0; i < hpBar.transform.childCount; i++)
            {
                Transform temp = hpBar.transform.GetChild(i);
                if (temp.name.StartsWith("buff_"))
                {
                    temp.localPosition = buffStartPos + nCount * buffOffsetY * Vector3.up;
                    nCount++;
                }
            }
        }

        /// <summary>
        /// Builds a floating number above the troop's bar that rises 100 units. Digits are drawn
        /// from a per-style sprite set, and some cases add a marker sprite. cType 2 and the sign of
        /// value select the sprite prefix and digit spacing. In the damage path, IDs of 10 and
        /// above switch prefix ("9_" for negative, "3_" otherwise) but keep the spacing.
        /// </summary>
        public void ShowAtkText(byte id, int value, byte cType = 99, bool damage = true)
        {
            if (!HpDic.ContainsKey(id))
            {
                DebugUtil.GetInstance().Log("战斗界面中没有" + id + "对应的数据");
                return;
            }

            GameObject hpBar = HpDic[id].gameObject;

            GameObject obj = ResourcesManager.GetInstance().Load("UI/Battle/AtkText") as GameObject;
            obj = NGUITools.AddChild(gameObject, obj);
            TweenPosition tween = obj.GetComponent<TweenPosition>();
            // The popup is a child of the page, like the bar, so the bar's local position is in
            // the same space.
            tween.from = hpBar.transform.localPosition;
            tween.to = hpBar.transform.localPosition + Vector3.up * 100;

            int atk = Mathf.Abs(value);
            float startX = 40;
            float width = 20;
            int index = 0;
            float x = 0;
            float widthSpace = 0;

            string prefix = "1_";
            if (2 == cType)
            {
                prefix = "4_";
                width = 46;
            }

            if (damage)
            {
                if (2 == cType)
                {
                    prefix = "6_";
                    widthSpace = 64;
                    width = 46;
                }
                else
                {
                    if (value < 0)
                    {
                        prefix = "10_";
                        widthSpace = 64;
                        width = 30;
                    }
                    else
                    {
                        prefix = "2_";
                        widthSpace = 53;
                        width = 20;
                    }

                    if (id >= 10 && value < 0)
                    {
                        prefix = "9_";
                    }
                    else if (id >= 10)
                    {
                        prefix = "3_";
                    }
                }
            }

            // Digits are emitted from least to most significant, each placed width further left.
            // For 305 with width 20: 5 at x 40, 0 at x 20, 3 at x 0. The loop leaves x at the
            // leftmost digit's position and index at the digit count. A value of 0 produces no
            // digits.
            while (atk > 0)
            {
                GameObject num = ResourcesManager.GetInstance().Load("UI/Battle/AtkNum") as GameObject;
                num = NGUITools.AddChild(obj, num);
                num.GetComponent<UISprite>().spriteName = prefix + (atk % 10);
                x = startX - index * width;
                num.transform.localPosition = new Vector3(x, 0, 0);
                num.GetComponent<UISprite>().MakePixelPerfect();
                atk /= 10;
                index++;
            }

            // Zero shows a single marker sprite at the origin in place of digits.
            if (0 == value)
            {
			GameObject num = ResourcesManager.GetInstance().Load("UI/Battle/AtkNum") as GameObject;
			num = NGUITools.AddChild(obj, num);

			if(id >= 10)
			{
				num.GetComponent<UISprite>().spriteName = "4";
			}
			else
			{
				num.GetComponent<UISprite>().spriteName = "5";
			}
			num.transform.localPosition = Vector3.zero;
			num.GetComponent<UISprite>().MakePixelPerfect();
                Destroy(obj, 0.6f);
                
            }
            else if (value < 0 )
            {
                value = -value;
                GameObject num = ResourcesManager.GetInstance().Load("UI/Battle/AtkNum") as GameObject;
                num = NGUITools.AddChild(obj, num);
                if (id >= 10)
                {
                    num.GetComponent<UISprite>().spriteName = "9";
                }
                else
                {
                    num.GetComponent<UISprite>().spriteName = "10";
                }
                // The minus marker goes 84 units left of the leftmost digit. For -25 with width
                // 30, the digits sit at 40 and 10 and the marker at 10 - 84 = -74.
                x = (startX - (index - 1) * width) - 84;
                num.transform.localPosition = new Vector3(x, 0, 0);
                num.GetComponent<UISprite>().MakePixelPerfect();
                Destroy(obj, 0.6f);
            }
            else
            {
                // For positive values, cType 0 and 1 add a marker widthSpace left of the leftmost
                // digit. Outside the damage path widthSpace is 0, so the marker would overlap that
                // digit.
                if (0 == cType)
                {
                    GameObject num = ResourcesManager.GetInstance().Load("UI/Battle/AtkNum") as GameObject;
                    num = NGUITools.AddChild(obj, num);
                    if (id >= 10)
                    {
                        num.GetComponent<UISprite>().spriteName = "7_2";
                    }
                    else
                    {
                        num.GetComponent<UISprite>().spriteName = "7_1";
                    }
                    num.transform.localPosition = new Vector3(x - widthSpace, 0, 0);
                    num.GetComponent<UISprite>().MakePixelPerfect();
                }
                else if (1 == cType)
                {
                    GameObject num = ResourcesManager.GetInstance().Load("UI/Battle/AtkNum") as GameObject;
                    num = NGUITools.AddChild(obj, num);
                    if (id >= 10)
                    {
                        num.GetComponent<UISprite>().spriteName = "8_2";
                    }
                    else
                    {
                        num.GetComponent<UISprite>().spriteName = "8_1";
                    }
                    num.transform.localPosition = new Vector3(x - widthSpace, 0, 0);
                    num.GetComponent<UISprite>().MakePixelPerfect();
                }

                // Popups of cType 2 stay for 1.5 seconds; all other positive popups stay for 0.7
                // seconds.
                Destroy(obj, (2 == cType ? 1.5f: 0.7f));
            }
        }

        /// <summary>
        /// Besides setting the gate, tints the button background full white when enabled or dark
        /// grey (0.2, 0.2, 0.2) when not, and toggles the fx001 highlight to match.
        /// </summary>
        public void SetCommanderSkill(bool value)
        {
            commanderSkillEnable = value;

            if (commanderSkillEnable)
            {
                skillBtn.transform.Find("Background").GetComponent<UISprite>().color = Color.white;
            }
            else
            {
                skillBtn.transform.Find("Background").GetComponent<UISprite>().color = new Color(0.2f, 0.2f, 0.2f);
            }

            fx001.SetActive(value);
        }

        public void SetReliefSkillICon(string icon)
        {
            reliefSkill.transform.Find("Sprite").GetComponent<UISprite>().spriteName = icon;
        }

        /// <summary>
        /// Acts only on the first call. It uses the skill table's icon when the ID resolves and
        /// otherwise keeps the current icon.
        /// </summary>
        public void ShowReliefSkill(int nReliefSkillID)
        {
            if (!reliefSkillEnable)
            {
                SkillData skill = SkillReader.GetInstance().GetSkillData(nReliefSkillID);
                if (skill != null)
                {
                    reliefSkill.transform.Find("Sprite").GetComponent<UISprite>().spriteName = skill.icon;
                }
                reliefSkillEnable = true;
                reliefSkill.SetActive(true);
            }
        }

        public void Die(Troop troop)           // 死亡消息时的死亡滚动物体
        {
            if (!HpDic.ContainsKey(troop.embattleID))
            {
                return;
            }

            GameObject obj = ResourcesManager.GetInstance().Load("UI/Battle/DieShow") as GameObject;
            // Spawning under the HP bar places the effect at the bar. Re-parenting to the page
            // keeps that world position, and lets the effect outlive the bar if SetHpPercent
            // destroys it.
            obj = NGUITools.AddChild(HpDic[troop.embattleID].gameObject, obj);
            CloverUtils.FillTroopUIData(obj.transform.Find("TroopIcon"), troop);

            obj.transform.parent = gameObject.transform;

            Destroy(obj, 2);
        }

        public void Die2(byte id, string strIcon)
        {
            if (!HpDic.ContainsKey(id))
            {
                DebugUtil.GetInstance().Log("战斗界面中没有" + id + "对应的数据");
                return;
            }

            Vector3 startPos = HpDic[id].transform.localPosition;

            GameObject obj = ResourcesManager.GetInstance().Load("UI/Battle/DieShow2") as GameObject;
            obj = NGUITools.AddChild(gameObject, obj);
            obj.transform.Find("Icon").GetComponent<UISprite>().spriteName = strIcon;

            TweenPosition tween = obj.GetComponent<TweenPosition>();
            // The prefab's tween endpoints are treated as offsets and moved to the bar's position,
            // which shares the page's local space.
            tween.from = startPos + tween.from;
            tween.to = startPos + tween.to;
            Destroy(obj, 1.2f);
        }


        /// <summary>
        /// Skipped entirely while the battlefield's cg flag is set. Every ID in HpDic must resolve
        /// through GetTroopByID, because its troop's position, model ID and behaviour are read
        /// here.
        /// </summary>
        void Update()
        {
            if (Battlefield.GetInstance().cg)
            {
                return;
            }

            foreach (KeyValuePair<byte, UISlider> iter in HpDic)
            {
                Troop troop = Battlefield.GetInstance().GetTroopByID(iter.Key);
                if (!troop.armyData.strModelID.StartsWith("Unit/C_Boss_0"))
                {
                    iter.Value.transform.position = CloverUtils.World2Screen(troop.position);
                }
                else
                {
                    iter.Value.transform.position = CloverUtils.World2Screen(troop.position + Vector3.right * fOffset4Hp);
                }

                // 优化血量减少是平滑移动
                UISlider slider = iter.Value.transform.Find("Slider").GetComponent<UISlider>();
                // Lerp with factor deltaTime * 1.5 closes part of the gap each frame; at 60 fps
                // that is 1.5 / 60 = 2.5 percent. This gives a smooth drain instead of a jump.
                slider.value = Mathf.Lerp(slider.value, iter.Value.value, Time.deltaTime * 1.5f);

                UISprite fillsprite = iter.Value.transform.Find("SpriteBK/XP_Slider/Foreground").GetComponent<UISprite>();
                // The XP ring follows the troop's XP percentage faster, at a factor of deltaTime *
                // 4.
                fillsprite.fillAmount = Mathf.Lerp(fillsprite.fillAmount, troop.behaviour.GetXpPercent(), Time.deltaTime*4.0f);
            }

            // The commander gauge eases toward the last value passed to SetXp.
            xpCD.fillAmount = Mathf.Lerp(xpCD.fillAmount, fTargetXp, Time.deltaTime);
        }

        /// <summary>
        /// Shows or hides the whole friendly roster.
        /// </summary>
        public void SetTroopListActive(bool value)
        {
            troopList.SetActive(value);
        }
    }
}
