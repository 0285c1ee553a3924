/*
 * Base for a character shown in the scene: it keeps the player property structures, the model
 * GameObject with its animation and controller, and a nameplate object. InitModel builds the model
 * from displayID, which must be set first. MoveTo then sets a target and direction that UpdateMove
 * walks each frame until arrival calls StopMove. UpdateAttribute reads attribute updates from a
 * server message, applies each through SetAttribute, and refreshes any open UI pages that show
 * them. Destroy releases the model and nameplate and clears the init flag.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using USocket.Messages;
using BaseDef;

namespace CalriVex
{
    public class Shape
    {
        /// <summary>
        /// Height used for positions before they are clamped to the terrain.
        /// </summary>
        protected const float hightY = 10.0f;
        public Guid ID
        {
            get { return id; }
            set { id = value; }
        }
        public string name { get; set; }
        protected Guid id;
        protected Vector3 position;
        public tagPlayerProperty tagPPty = new tagPlayerProperty();
        public tagPlayerFightProperty tagPFPty = new tagPlayerFightProperty();
        public uint dwAchievePoint;
        public bool bShowVip = true;
        public uint nUpExp;
        public GameObject obj;
        public bool init = false;
        public TimeSpan dtToServer;
        protected string displayID;
        /// <summary>
        /// Starts at 6 and is replaced by UPDATE_MAX_BRING updates.
        /// </summary>
        public ushort nMaxBringTroop = 6;  // 最大携带数量
        protected CharacterController controller;
        protected Animation anim;
        protected Vector3 target;
        private Vector3 dir;
        /// <summary>
        /// True between MoveTo and arrival or StopMove; UpdateMove does nothing while it is false.
        /// </summary>
        protected bool move = false;
        protected float moveTime;
        protected AudioSource audio;
        public bool isMainShape = false;
        public GameObject uiPlayerName;

        public void SetPosition(float x, float z)
        {
            // Target is set to the same point so a later UpdateMove does not walk back toward an
            // old target.
            position = new Vector3(x, hightY, z);
            target = position;
            if (obj)
            {
                obj.transform.position = position;
            }
        }

        public void InitModel()
        {
            // The old model and nameplate are destroyed before new ones are made, so repeated
            // calls replace them instead of leaving copies in the scene.
            UnityEngine.Object.Destroy(obj);
            GameObject prefab = (GameObject)ResourcesManager.GetInstance().Load(displayID);
            if (null == prefab)
            {
                DebugUtil.GetInstance().Log(displayID + ",这个模型ID不存在");
            }
            obj = GameObject.Instantiate(prefab) as GameObject;
            target.y = hightY;
            // Starts from the stored target raised to the base height, then clamps to the terrain
            // surface.
            obj.transform.position = CloverUtils.ClampToTerrain(target);
            obj.transform.eulerAngles = new Vector3(0, 180, 0);
            if (isMainShape)
            {
                // Only the main shape's model is kept across scene loads.
                UnityEngine.Object.DontDestroyOnLoad(obj);
            }
            controller = obj.GetComponent<CharacterController>();
            obj.name = id.ToString();
            anim = obj.GetComponent<Animation>();
            UnityEngine.Object.Destroy(uiPlayerName);
            uiPlayerName = Game.GetInstance().mainUI.AddPlayerName(this.name);
            if (isMainShape)
            {
                audio = obj.GetComponent<AudioSource>();
                if (audio == null)
                {
                    audio = obj.AddComponent<AudioSource>();
                }
                // The step sound loops and does not play on creation; other code decides when it
                // sounds.
                audio.clip = (AudioClip)ResourcesManager.GetInstance().Load("Audio/Effect/zhihuiguan_jiaobu");
                audio.playOnAwake = false;
                audio.loop = true;
                this.bShowVip = Singleton<SaveData>.GetInstance().IsShowVip();
            }

            // Runs after bShowVip is read from saved data, so the main shape's saved preference is
            // applied to the new nameplate.
            SetVipShow();

            move = false;
            moveTime = 0;
            init = true;
        }
        
        public void SetVipShow()
        {
            if (null != uiPlayerName)
            {
                // The VIP sprite shows only when VIP is enabled in the global config, the level is
                // above 0 and display is allowed; its sprite name is the level as text, so level 3
                // shows sprite "3".
                if (Singleton<GlobalConfig>.GetInstance().bVip && tagPPty.wVIP > 0 && bShowVip)
                {
                    uiPlayerName.transform.Find("Sprite").gameObject.SetActive(true);
                    uiPlayerName.transform.Find("Sprite").GetComponent<UISprite>().spriteName = tagPPty.wVIP.ToString();
                }
                else
                {
                    uiPlayerName.transform.Find("Sprite").gameObject.SetActive(false);
                }
            }
        }
        /// <summary>
        ///销毁模型
        /// </summary>
        public void Destroy()
        {
            // References are set to null so later checks on obj and uiPlayerName see the model as
            // gone.
            init = false;
            move = false;
            UnityEngine.Object.Destroy(obj);
            obj = null;
            UnityEngine.Object.Destroy(uiPlayerName);
            uiPlayerName = null;
        }

        public virtual void MoveTo(Vector3 vec)
        {
            // Needs a built model: obj and anim come from InitModel.
            move = true;
            //unity引擎里 y轴为高度轴 不需要改变高度
            vec.y = obj.transform.position.y;
            target = vec;
            // Direction is computed once, on the horizontal plane because vec takes the model's
            // own height; UpdateMove keeps using it until arrival.
            dir = vec - obj.transform.position;
            dir.Normalize();
            anim.Play("Run");
        }

        /// <summary>
        /// Meant to be called once per frame. Returns true only on the frame the model comes within
        /// offset of the target, and false while walking or when not moving.
        /// </summary>
        public bool UpdateMove(float offset=0.5f)
        {
            if (move)
            {
                // Target height follows the model each frame, so terrain clamping does not keep
                // the distance above offset.
                target.y = obj.transform.position.y;
                if(Vector3.Distance(obj.transform.position, target) > offset)
                {
                    // The facing turns toward dir at 11 times the frame time, and the controller
                    // moves at 5 units per second; at a frame time of 0.02 s that is a step of 0.1
                    // units.
                    obj.transform.forward = Vector3.Lerp(obj.transform.forward, dir, Time.deltaTime * 11);
                    controller.Move(dir * Time.deltaTime * 5);
                    // After each step the position is snapped back onto the terrain.
                    obj.transform.position = CloverUtils.ClampToTerrain(obj.transform.position);
                    return false;
                }
                else
                {
                    StopMove();
                    return true;
                }
            }
            return false;
        }

        public void StopMove()
        {
            move = false;
            moveTime = 0;
            // Cross-fades back to Idle rather than cutting to it.
            anim.CrossFade("Idle");
        }

        public void UpdateShapeName()
        {
            // Keeps the nameplate at the screen point 2.1 units above the model's position; needs
            // both obj and uiPlayerName.
            uiPlayerName.transform.position = CloverUtils.World2Screen(obj.transform.position + Vector3.up * 2.1f);
        }
        public void SetSex(byte btSex)
        {
            tagPPty.btSex = btSex;
        }
        /// <summary>
        /// Message layout: a ushort count, then per entry a type byte, a data type byte and a value
        /// read according to that data type.
        /// </summary>
        public void UpdateAttribute(UMessage msg)
        {
            bool bMaterial = false;
            ushort cnt = msg.ReaduShort();
            for (ushort i = 0; i < cnt; i++)
            {
                BaseDef.UPDATE_ATTR_TYPE eType = (BaseDef.UPDATE_ATTR_TYPE)msg.ReadByte();
                BaseDef.ATTRIBUTE_DATA_TYPE eData = (BaseDef.ATTRIBUTE_DATA_TYPE)msg.ReadByte();
                string strValue = CloverUtils.GetDataByATTRIBUTE_DATA_TYPE(msg, eData);
                SetAttribute(eType, strValue);

                if (eType == BaseDef.UPDATE_ATTR_TYPE.UPDATE_MILITARY ||
                    eType == BaseDef.UPDATE_ATTR_TYPE.UPDATE_LOGISTIC ||
                    eType == BaseDef.UPDATE_ATTR_TYPE.UPDATE_KNOWLEDGE)
                {
                    // Fight properties depend on these three values, so troops are recalculated
                    // once after all entries instead of once per entry.
                    bMaterial = true;
                }
            }

            if (bMaterial && isMainShape)
            {
                // The cast expects any main shape to be a MainPlayer.
                MainPlayer mp = (MainPlayer)this;
                List<TroopSelf> list = mp.GetFilterTroopList(TROOP_BASEFILTER.FILTER_ALL,
                    TROOP_TYPE.TYPE_ALL, 0);
                for (int i = 0; i < list.Count; ++i)
                {
                    list[i].CalcTotalFightPro(true);
                }
            }
        }

        private void SetAttribute(BaseDef.UPDATE_ATTR_TYPE eType, string strValue)
        {
            // Values are parsed with ushort.Parse or uint.Parse, so text that is not a number in
            // range throws out of this method, except where the try block catches it.
            switch (eType)
            {
                case BaseDef.UPDATE_ATTR_TYPE.UPDATE_LEVEL:
                    tagPPty.wLevel = ushort.Parse(strValue);
                    // UI refresh runs inside try, so a failing page only logs and the level event
                    // below is still sent.
                    try
                    {
                        if (Game.GetInstance().mainUI)
                        {
                            Game.GetInstance().mainUI.UpdateLevel();
                        }
                        GameObject battleObj = CloverUtils.GetUIObjByName("BattleResultPage");
                        if(battleObj){
                            battleObj.GetComponent<BattleResultPage>().UpdateCmdLvl();
                        }
                        GameObject levelUpObj = CloverUtils.GetUIObjByName("LevelUpPage");
                        if (levelUpObj != null)
                        {
                            // The level-up page gets the level before this update; a new level of
                            // 12 shows 11.
                            levelUpObj.GetComponent<LevelUpPage>().UpateView((ushort)(tagPPty.wLevel - 1));
                        }
                        else if (!Guide.isGuide)
                        {
                            LevelUpPage page = UIFactory.Creator<LevelUpPage>("UI/", "LevelUpPage");
                            page.UpateView((ushort)(tagPPty.wLevel - 1));
                        }


                    }
                    catch (Exception e)
                    {
                        DebugUtil.GetInstance().Log(e.ToString());
                    }
                    Singleton<AppsFlyer>.GetInstance().SendEvent(EVENT_TYPE.level, tagPPty.wLevel.ToString());
                    break;
                case BaseDef.UPDATE_ATTR_TYPE.UPDATE_EXP:
                    tagPPty.dwExp = uint.Parse(strValue);
                    if (Game.GetInstance().mainUI)
                    {
                        Game.GetInstance().mainUI.UpdateExp();
                    }
                    GameObject battleResultObj = CloverUtils.GetUIObjByName("BattleResultPage");
                    if(battleResultObj){
                        battleResultObj.GetComponent<BattleResultPage>().UpdateCmdExp();
                    }
                    break;
                case BaseDef.UPDATE_ATTR_TYPE.UPDATE_UPEXP:
                    nUpExp = uint.Parse(strValue);
                    if (Game.GetInstance().mainUI)
                    {
                        Game.GetInstance().mainUI.UpdateExp();
                    }
                    break;
                case BaseDef.UPDATE_ATTR_TYPE.UPDATE_MILITATYRANK:
                    // The old display id is read before the rank changes so the model id after the
                    // change can be compared with it.
                    string oldDisplayID = Game.GetInstance().mainShape.GetCurrentDisplayID();
                    tagPPty.wMilitaryRank = ushort.Parse(strValue);
                    if (Game.GetInstance().mainUI)
                    {
                        Game.GetInstance().mainUI.UpdateHead();
                    }
                    // The commander page and the scene model are refreshed only when the rank
                    // change gives a different model id, and the scene model only in the NORMAL
                    // state.
                    if (oldDisplayID != Game.GetInstance().mainShape.GetDisplayData().strModelID)
                    {
                        GameObject cmdPage = CloverUtils.GetUIObjByName("CommanderPage");
                        if (cmdPage)
                        {
                            cmdPage.GetComponent<CommanderPage>().UpdateModel();
                        }
                        if (Game.GetInstance().GetGameState() == GameState.NORMAL &&
                            Game.GetInstance().mainShape != null)
                        {
                            Game.GetInstance().mainShape.ChangeModel();
                        }
                    }
                    break;
                case BaseDef.UPDATE_ATTR_TYPE.UPDATE_REPUTATION:
                    uint newRep = uint.Parse(strValue);
                    // Unsigned subtraction wraps and the cast to int turns it negative on a
                    // decrease: 100 to 90 gives -10, so no gain tip is shown.
                    int deltaRep = (int)(newRep - tagPPty.dwReputation);
                    //在对战段位赛的时候默认为没有获取声望
                    if (deltaRep > 0 && !NetManager.getInstance().isHideTips
                        && Game.GetInstance().GetGameState() != GameState.GT4
                        && Battlefield.GetInstance().pktype != Battlefield.PK_TYPE.PK_GATE)
                    {
                        string strEx = StringUtil.GetInstance().GetString(11, 11);
                        strEx = string.Format(strEx, StringUtil.GetInstance().GetString(11, 12));
                        Goods goods = Singleton<GoodsReader>.GetInstance().FindGoods(50006);
                        // When the goods record is missing, a placeholder goods item with a fixed
                        // image still lets the tip show.
                        if (goods == null) {
                            Debug.LogError("在CloverUtils里面配置的声望ID"+50006+"没有找到对应的声望物品！");
                            goods = new Goods();
                            goods.strImage = "60011"; // 声望图标
                        }
                        Game.GetInstance().AddForcePlayTips(strEx, goods.strImage, deltaRep, true, 0.8f);
                    }
                    // Stored after the tip so the delta above is taken against the previous value.
                    tagPPty.dwReputation = newRep;
                    if (Game.GetInstance().mainUI)
                    {
                        Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.PLAYER_MARK);
                    }
                    break;
                case BaseDef.UPDATE_ATTR_TYPE.UPDATE_STRENGTH:
                    uint newTiLi = uint.Parse(strValue);
                    tagPPty.dwStrength = newTiLi;
                    if (Game.GetInstance().mainUI)
                    {
                        Game.GetInstance().mainUI.UpdateTiLi();
                    }
                    break;
                case BaseDef.UPDATE_ATTR_TYPE.UPDATE_VIP:
                    // SetVipShow then reruns with the new level, showing or hiding the nameplate
                    // sprite.
                    tagPPty.wVIP = ushort.Parse(strValue);
                    this.SetVipShow();
                    GameObject vipNameObj = CloverUtils.GetUIObjByName("VipPage");
                    if(vipNameObj)
                    {
                        vipNameObj.GetComponent<VIPPage>().DelyUpdate();
                    }
                    break;
                case BaseDef.UPDATE_ATTR_TYPE.UPDATE_VIP_EXP:
                    tagPPty.dwVipExp = uint.Parse(strValue);
                    GameObject vipExpObj = CloverUtils.GetUIObjByName("VipPage");
                    if(vipExpObj)
                    {
                        vipExpObj.GetComponent<VIPPage>().DelyUpdate();
                    }
                    break;
                case BaseDef.UPDATE_ATTR_TYPE.UPDATE_MILITARY:
                    // These three only store the value; UpdateAttribute handles the troop
                    // recalculation after the loop.
                    tagPFPty.dwMilitary = uint.Parse(strValue);
                    break;
                case BaseDef.UPDATE_ATTR_TYPE.UPDATE_LOGISTIC:
                    tagPFPty.dwLogistics = uint.Parse(strValue);
                    break;
                case BaseDef.UPDATE_ATTR_TYPE.UPDATE_KNOWLEDGE:
                    tagPFPty.dwKnowledge = uint.Parse(strValue);
                    break;
                case BaseDef.UPDATE_ATTR_TYPE.UPDATE_MAX_BRING:
                    nMaxBringTroop = ushort.Parse(strValue);
                    break;
                case BaseDef.UPDATE_ATTR_TYPE.UPDATE_ACHIVE:
                    dwAchievePoint = uint.Parse(strValue);
                    break;
                default:
                    // Unknown types are only logged; the value has already been read from the
                    // message, so the next entry still reads from the right place.
                    DebugUtil.GetInstance().Log(eType + " 没有定义该属性的更新操作");
                    break;
            }
        }

        public string GetCurrentDisplayID()
        {
            return displayID;
        }

        public void SetDisplayID(string id)
        {
            displayID = id;
        }
    }
}
