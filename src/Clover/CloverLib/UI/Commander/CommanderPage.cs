/*
 * Builds and drives the commander screen. InitPage binds every widget through data, wires the
 * click handlers and creates the two hidden child pages, then calls UpdateView and UpdateModel to
 * fill the widgets from Game.GetInstance().mainShape and spawn the 3D model. The six troop slots
 * live in troopDataList, and each slot's index matches its button's name, so OnTroopClick can
 * parse the clicked object's name back into a slot. OnTroopClick hands this page to the selection
 * page it creates and stores that page in page, which the Guid-only SetTroopData4UI and
 * ResetTroopData4UI then refresh. Every frame, Update animates the attribute labels while
 * showAttrChange is set and spins the model with touch or mouse drags.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace CalriVex
{
    public class CommanderPage : UIPage
    {
        /// <summary>
        /// Per-slot state kept alongside its button. A Guid.Empty guid marks the slot as empty for
        /// CheckLock and the Guid-only SetTroopData4UI, and lockState decides whether OnTroopClick
        /// opens the selection page.
        /// </summary>
        class TroopData4UI
        {
            public UIButton btn;
            public Guid guid;
            public string icon;     //保存icon名字，用于重设icon照片
            public bool lockState;
            /// <summary>
            /// New slots start empty and locked, so a slot that UpdateView never fills stays
            /// unclickable until CheckLock decides otherwise.
            /// </summary>
            public TroopData4UI()
            {
                guid = System.Guid.Empty;
                lockState = true;
            }
        }

        /// <summary>
        /// Transform values that UpdateModel applies to every model it instantiates, so rebuilding
        /// the model also resets any drag rotation.
        /// </summary>
        Vector3 initPos = new Vector3(-0.04f, -0.73f, 2.00f);
        Vector3 initEuler = new Vector3(0, 180, 0);
        Vector3 initScale = new Vector3(0.7f, 0.7f, 0.7f);

        /// <summary>
        /// Number of troop slots and buttons. The buttons must be named "0" to "5", because
        /// InitPage looks them up by index and OnTroopClick parses the name back into an index.
        /// </summary>
        private const int maxTroopCount = 6;
        public GameObject toBeStrongObj;
        /// <summary>
        /// Pointer position from the previous frame of a mouse drag; Update rotates by the
        /// horizontal difference and then stores the new position.
        /// </summary>
        private Vector3 lastMousePos;
        private List<TroopData4UI> troopDataList = new List<TroopData4UI>();

        //总体信息
        public UILabel name;

        public UISprite head;

        public UILabel militaryRank;
        public GameObject rankBtn = null;

        public UILabel level;
        public UISlider exp;
        public UISlider strength;
        public UISlider reputationExp;

        //个性
        public bool showAttrChange = false;
        /// <summary>
        /// The three attribute labels hold the number currently shown, and UpdateAttrShow parses
        /// them back with uint.Parse, so they must only ever contain plain unsigned digits.
        /// </summary>
        public UILabel attribute0;
        public UILabel attribute1;
        public UILabel attribute2;

        public UISprite hMM;
        public UILabel hMMLabel;
        public UISprite hSkill;
        public UILabel hSkillLabel;

        //激活自己
        private AudioClip cuowuTS = null;
        /// <summary>
        /// Clip put on the activate button when a rank activation is possible; cuowuTS is used
        /// otherwise.
        /// </summary>
        private AudioClip jihuo = null;
        public GameObject jiHuoBtn = null;

        //关闭
        public UIButton back;

        //模型
        public GameObject model = null;

        //军衔
        private MilitaryRankInfoPage MRI;

        //属性释意窗口
        private AttrDescInfoPage ADI;

        //当前界面
        private SpartanSelectPage page;

        //commanderRules
        private GameObject commanderDetail;

        /// <summary>
        /// True while the current touch or mouse press began inside the rotatable band; cleared
        /// when the pointer is released.
        /// </summary>
        bool isRotate;
        /// <summary>
        /// Horizontal band, as fractions of screen width, in which a press may start rotating the
        /// model. InitPage sets it to 0.25 and 0.71, so on a 1000-pixel-wide screen presses between
        /// x 250 and x 710 qualify.
        /// </summary>
        float rBoundary, lBoundary;
        /// <summary>
        /// Seconds since UpdateAttrShow last stepped the labels.
        /// </summary>
        float fTimer;

        /// <summary>
        /// Must run before anything else here. It binds every widget field from data after InitDM,
        /// registers OnClick for the named buttons and creates the six troop slots. It then builds
        /// MRI and ADI as inactive children of this page, and finally calls UpdateView and
        /// UpdateModel, which rely on the fields bound above.
        /// </summary>
        public override void InitPage()
        {
            //ui data初始化
            data.InitDM(gameObject);

            LoadAudioClip();

            this.data.GetUIElem<UITexture>("Texture").MakeFullScreenPixel(1280);

            name = this.data.GetUIElem<UILabel>("Name");
            head = data.GetUIElem<UISprite>("Head");
            militaryRank = this.data.GetUIElem<UILabel>("MilitaryRank");
            rankBtn = this.data.GetUIObject("Rank");
            commanderDetail = this.data.GetUIObject("CommanderRules");
            // Every button here shares OnClick, which tells them apart by GameObject name, so the
            // names used in these lookups must match the ones tested there.
            UIEventListener.Get(rankBtn).onClick = OnClick;

            level = this.data.GetUIElem<UILabel>("Level");
            exp = this.data.GetUIElem<UISlider>("Exp");
            strength = this.data.GetUIElem<UISlider>("Strength");
            reputationExp = this.data.GetUIElem<UISlider>("ReputationExp");

            attribute0 = this.data.GetUIElem<UILabel>("Attribute0");
            attribute1 = this.data.GetUIElem<UILabel>("Attribute1");
            attribute2 = this.data.GetUIElem<UILabel>("Attribute2");

            MainPlayer player = Game.GetInstance().mainShape;
            // Seeds the labels with the current values; UpdateAttrShow later steps them from
            // whatever they show toward the player's values.
            attribute0.text = player.tagPFPty.dwMilitary.ToString();
            attribute1.text = player.tagPFPty.dwKnowledge.ToString();
            attribute2.text = player.tagPFPty.dwLogistics.ToString();

            //上阵
            for (int i = 0; i < maxTroopCount; ++i)
            {
                // Slot i is bound to the button named by its index, which keeps list position and
                // button name in step.
                troopDataList.Add(new TroopData4UI());
                troopDataList[i].btn = this.data.GetUIElem<UIButton>(i.ToString());
                UIEventListener.Get(troopDataList[i].btn.gameObject).onClick = OnTroopClick;
            }

            UIEventListener.Get(data.GetUIObject("MeiNvFuGuan")).onClick = OnClick;

            hMM = data.GetUIElem<UISprite>("HMM");
            hMMLabel = data.GetUIElem<UILabel>("HMMLabel");
            hSkill = data.GetUIElem<UISprite>("HSkill");
            hSkillLabel = data.GetUIElem<UILabel>("HSkillLabel");

            //激活自己
            jiHuoBtn = this.data.GetUIObject("JiHuo");
            UIEventListener.Get(jiHuoBtn).onClick = OnClick;

            //关闭
            UIEventListener.Get(this.data.GetUIObject("Back")).onClick = OnClick;
            UIEventListener.Get(this.data.GetUIObject("Button")).onClick = OnClick;
            UIEventListener.Get(this.data.GetUIObject("CommanderInfo")).onClick = OnClick;
            UIEventListener.Get(this.data.GetUIObject("Collider4CommanderRules")).onClick = OnClick;

            //初始化子页面
            MRI = UIFactory.Creator<MilitaryRankInfoPage>("UI/Commander/", "MilitaryRankInfoPage", true, true, false);
            MRI.transform.parent = this.gameObject.transform;
            MRI.transform.localPosition = new Vector3(0, 0, -2.0f);
            // Child pages start hidden. The Rank and Button clicks show them, and the Collider
            // click inside MilitaryRankInfoPage hides MRI again.
            MRI.gameObject.SetActive(false);

            ADI = UIFactory.Creator<AttrDescInfoPage>("UI/Commander/", "AttrDescInfoPage", true, true, false);
            ADI.transform.parent = this.gameObject.transform;
            ADI.transform.localPosition = new Vector3(132, 22, -2.0f);
            ADI.gameObject.SetActive(false);

            isRotate = false;
            //可旋转区域
            lBoundary = 0.25f;
            rBoundary = 0.71f;

            // UpdateView needs the troop slots and widgets bound above. UpdateModel creates the
            // model that Update rotates and the click handlers hide.
            UpdateView();
            UpdateModel();
        }

        /// <summary>
        /// Tears down the rank child page, the model and the page itself. The model is instantiated
        /// without a parent, so it has to be destroyed separately, while ADI goes with this
        /// gameObject as its child.
        /// </summary>
        public override void DestroyPage()
        {
            MRI.DestroyPage();

            UnityEngine.Object.Destroy(model);
            UnityEngine.Object.Destroy(this.gameObject);
        }

        /// <summary>
        /// Override through which the base page's delayed refresh redraws everything via
        /// UpdateView.
        /// </summary>
        protected override void UpdateView4Dely()
        {
            UpdateView();
        }

        private void LoadAudioClip()
        {
            cuowuTS = ResourcesManager.GetInstance().Load("Audio/cuowuTS") as AudioClip;
            jihuo = ResourcesManager.GetInstance().Load("Audio/Effect/anniu") as AudioClip;

        }

        //更新
        public void UpdatePlayerAttr()
        {
            // Sets the three labels straight to the player's values, with none of the stepped
            // animation done by UpdateAttrShow.
            MainPlayer player = Game.GetInstance().mainShape;
            attribute0.text = player.tagPFPty.dwMilitary.ToString();
            attribute1.text = player.tagPFPty.dwKnowledge.ToString();
            attribute2.text = player.tagPFPty.dwLogistics.ToString();
        }
        /// <summary>
        /// Redraws every player-driven widget from mainShape: name, rank icon and head, level and
        /// the three bars, the activate button state, the troop slots and the companion block. Each
        /// widget is overwritten rather than added to, so the method can be called again at any
        /// time to refresh.
        /// </summary>
        public void UpdateView()
        {

            MainPlayer player = Game.GetInstance().mainShape;

            name.text = player.name;
            militaryRank.text = StringUtil.GetInstance().GetString(3u, (uint)player.tagPPty.wMilitaryRank);
            // A null rank row leaves the rank icon and the head sprite as they were.
            Militaryrank rankData = Singleton<MilitaryrankReader>.GetInstance().GetMilitaryrank(player.tagPPty.wMilitaryRank);
            if (null != rankData)
            {
                // An empty icon name keeps the existing background sprite.
                if (!string.IsNullOrEmpty(rankData.strRankIcon))
                {
                    rankBtn.transform.Find("Background").GetComponent<UISprite>().spriteName = rankData.strRankIcon;
                }

                head.spriteName = Singleton<MilitaryrankReader>.GetInstance().GetPlayerHeadIconSquare(player.tagPPty.wMilitaryRank, player.tagPPty.btSex);
            }

            level.text = "Lv. " + player.tagPPty.wLevel;

            // Bar fill is the experience fraction plus a fixed 0.028 offset; for example, 50 of
            // 200 gives 0.25 + 0.028 = 0.278.
            exp.value = (float)player.tagPPty.dwExp / (float)player.nUpExp + 0.028f;
            exp.transform.Find("Label").GetComponent<UILabel>().text = (player.tagPPty.dwExp).ToString() + "/" + (player.nUpExp).ToString();
            // At or above the level cap, the fraction and text just written are replaced by a full
            // bar and a text looked up by string ids 14 and 99.
            if (player.tagPPty.wLevel >= Singleton<GlobalConfig>.GetInstance().maxLevel4Commander)
            {
                exp.value = 1.0f;
                exp.transform.Find("Label").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14u, 99u);
            }

            // Same offset formula against the strength maximum from GlobalConfig; for example, 30
            // of 120 gives 0.278.
            strength.value = (float)player.tagPPty.dwStrength / (float)(Singleton<GlobalConfig>.GetInstance().maxStrength4Commander) + 0.028f;
            strength.transform.Find("Label").GetComponent<UILabel>().text = player.tagPPty.dwStrength + "/" + Singleton<GlobalConfig>.GetInstance().maxStrength4Commander;

            //激活自己
            Militaryrank militaryrank = Singleton<MilitaryrankReader>.GetInstance().GetMilitaryrank(player.tagPPty.wMilitaryRank);
            // The rank row is fetched again for the reputation bar. When no row exists, the else
            // branch shows a full bar and leaves the activate button on sprite "28".
            if (null != militaryrank)
            {
                //能激活
                if (Singleton<MilitaryrankReader>.GetInstance().MilitaryCanUpdate())
                {
                    // In the activatable state, this sprite, the jihuo clip and the fx001 object
                    // are switched together, and the else branch turns all three back.
                    jiHuoBtn.transform.Find("Background").GetComponent<UISprite>().spriteName = "22";
                    jiHuoBtn.GetComponent<UIPlaySound>().audioClip = jihuo;
                    //小手
                    data.GetUIObject("fx001").gameObject.SetActive(true);
                }
                else
                {
                    jiHuoBtn.transform.Find("Background").GetComponent<UISprite>().spriteName = "28";
                    jiHuoBtn.GetComponent<UIPlaySound>().audioClip = cuowuTS;

                    data.GetUIObject("fx001").gameObject.SetActive(false);
                }

                // At the top rank, this overrides the activatable state set just above: fx001 is
                // hidden and the button sprite reverts, so the order of these two checks matters.
                if (Singleton<MilitaryrankReader>.GetInstance().IsMaxMilitary())
                {
                    reputationExp.value = 1.0f;
                    reputationExp.transform.Find("Label").GetComponent<UILabel>().text = "MAX";
                    data.GetUIObject("fx001").gameObject.SetActive(false);
                    jiHuoBtn.transform.Find("Background").GetComponent<UISprite>().spriteName = "28";
                }
                else
                {
                    // Reputation toward the rank row's value uses the same +0.028 offset; for
                    // example, 300 of 1000 gives 0.328.
                    reputationExp.value = (float)player.tagPPty.dwReputation / (float)(militaryrank.dwReputation) + 0.028f;
                    reputationExp.transform.Find("Label").GetComponent<UILabel>().text = player.tagPPty.dwReputation + "/" + militaryrank.dwReputation;
                }
            }
            else
            {
                reputationExp.value = 1.0f;
                reputationExp.transform.Find("Label").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14u, 99u);
                jiHuoBtn.transform.Find("Background").GetComponent<UISprite>().spriteName = "28";
            }
            //已上阵的战友
            List<TroopSelf> troops = player.GetFilterTroopList(BaseDef.TROOP_BASEFILTER.FILTER_FIGHT, BaseDef.TROOP_TYPE.TYPE_ALL, 0);
            // Troops already marked for fighting fill the slots from 0 upward. The quality frame
            // sprite name is the troop's XD value plus 32, written as text.
            for (int i = 0; i < troops.Count; ++i)
            {
                SetTroopData4UI(i, troops[i].guid, troops[i].armyData.strICon, (troops[i].armyData.XD + 32).ToString());
            }

            // Remaining slots below nMaxBringTroop are emptied with Guid.Empty and sprite "999",
            // which also unlocks them. Slots at or past that limit keep their state and are locked
            // by CheckLock.
            for (int i = troops.Count; i < Game.GetInstance().mainShape.nMaxBringTroop; ++i)
            {
                SetTroopData4UI(i, System.Guid.Empty, "999", "A");
            }
            // Runs after slot assignment, because it reads each slot's guid to choose between the
            // open, locked and occupied displays.
            CheckLock();

            // A skill id of zero clears both companion icons and labels.
            if (player.beyonetta.GetSkill() != 0)
            {
                SkillData skillData = SkillReader.GetInstance().GetSkillData(player.beyonetta.GetSkill());
                hSkill.spriteName = skillData.icon;
                hSkillLabel.text = (skillData.name);

                hMM.spriteName = player.beyonetta.GetIcon();
                hMMLabel.text = (player.beyonetta.name);
            }
            else
            {
                hSkill.spriteName = null;
                hSkillLabel.text = ("");

                hMM.spriteName = null;
                hMMLabel.text = ("");
            }
        }

        /// <summary>
        /// Sets each slot's lock and badges from its guid. An empty slot within nMaxBringTroop is
        /// unlocked, and shows Notice only when at least one troop is not yet fighting. An empty
        /// slot beyond the limit is locked and given sprite "998", and an occupied slot hides both
        /// Label and Notice. For example, with nMaxBringTroop 4 and two fighting troops, slots 2
        /// and 3 are open and slots 4 and 5 are locked.
        /// </summary>
        public void CheckLock()
        {
            // Only the count of this list is used, to decide whether the Notice badge shows.
            List<TroopSelf> lstTroop = Game.GetInstance().mainShape.GetFilterTroopList(BaseDef.TROOP_BASEFILTER.FILTER_UNFIGHT, BaseDef.TROOP_TYPE.TYPE_ALL, 0);
            for (int i = 0; i < troopDataList.Count; ++i)
            {
                if (System.Guid.Empty == troopDataList[i].guid)
                {
                    if (i < Game.GetInstance().mainShape.nMaxBringTroop)
                    {
                        troopDataList[i].btn.transform.Find("Label").gameObject.SetActive(false);

                        troopDataList[i].lockState = false;
                        if (lstTroop.Count > 0)
                            troopDataList[i].btn.transform.Find("Notice").gameObject.SetActive(true);
                        else
                            troopDataList[i].btn.transform.Find("Notice").gameObject.SetActive(false);
                    }
                    else
                    {
                        troopDataList[i].lockState = true;

                        troopDataList[i].btn.transform.Find("Notice").gameObject.SetActive(false);
                        troopDataList[i].btn.transform.Find("Sprite").GetComponent<UISprite>().spriteName = "998";
                    }
                }
                else
                {
                    troopDataList[i].btn.transform.Find("Label").gameObject.SetActive(false);
                    troopDataList[i].btn.transform.Find("Notice").gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Single handler for all named buttons, dispatching on the clicked object's name; an
        /// unmatched name does nothing.
        /// </summary>
        private void OnClick(GameObject go)
        {
            if ("MeiNvFuGuan" == go.name)
            {
                // CloverUtils.IsOpen gates the H page; when it returns false, this page stays as
                // it is.
                if (!CloverUtils.IsOpen(go.name, true))
                    return;

                // Hides the model and this page rather than destroying them, and hands this page
                // to H_Page through commanderPage.
                model.SetActive(false);
                this.gameObject.SetActive(false);

                H_Page hPage = UIFactory.Creator<H_Page>("UI/HGame/", "H_Page",
                    true, true, false);
                hPage.commanderPage = this;
            }
            else if ("JiHuo" == go.name)
            {
                // Sends the activation only when the reader reports an upgrade as possible and the
                // rank is not the top one, the same conditions UpdateView uses for the button
                // state; DelyUpdate follows.
                if (Singleton<MilitaryrankReader>.GetInstance().MilitaryCanUpdate() && !Singleton<MilitaryrankReader>.GetInstance().IsMaxMilitary())
                {
                    NetManager.getInstance().SendActiveMilitary();
                    DelyUpdate();
                }
            }
            else if ("Rank" == go.name)
            {
                MRI.gameObject.SetActive(true);
                // Refreshed each time it is opened, because MRI reads the current rank only in its
                // UpdateView.
                MRI.UpdateView();
            }
            else if ("Button" == go.name)
            {
                ADI.gameObject.SetActive(true);
            }
            else if ("Back" == go.name)
            {
                // Destroys this page and the model, then shows the main UI again with its three
                // notice marks, plus toBeStrongObj if one was assigned.
                DestroyPage();

                if (Game.GetInstance().mainUI)
                {
                    Game.GetInstance().mainUI.gameObject.SetActive(true);
                    Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.PLAYER_MARK);
                    Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.TROOP_MARK);
                    Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.ADJUTANT_MARK);
                }

                if (null != toBeStrongObj)
                {
                    toBeStrongObj.SetActive(true);
                }
            }
            else if ("CommanderInfo" == go.name)
            {
                // The rules panel is shown by CommanderInfo and hidden by clicking
                // Collider4CommanderRules.
                commanderDetail.SetActive(true);
            }
            else if ("Collider4CommanderRules" == go.name)
            {
                commanderDetail.SetActive(false);
            }
        }



        /// <summary>
        /// Opens the troop selection page for an unlocked slot and hides the model and this page;
        /// locked slots ignore the click. The slot index comes from the button name set in
        /// InitPage, and the slot's guid is passed on, which is Guid.Empty for an empty slot.
        /// </summary>
        private void OnTroopClick(GameObject go)
        {
            int index = int.Parse(go.name);
            if (!troopDataList[int.Parse(go.name)].lockState)
            {
                model.SetActive(false);
                this.gameObject.SetActive(false);

                // The new page is stored in page, on which the Guid-only SetTroopData4UI and
                // ResetTroopData4UI later call UpdateView.
                page = UIFactory.Creator<SpartanSelectPage>("UI/Commander/", "SpartanSelectPage", true, true, false);
                page.commanderPage = this;
                page.selectTroopIDInParentPage = troopDataList[index].guid;
            }
        }

        /// <summary>
        /// 解锁上阵按钮,菜市场式分享UI和Data
        /// </summary>
        /// <param name="index"></param>
        /// <param name="guid"></param>
        /// <param name="icon"></param>
        public void SetTroopData4UI(int index, Guid guid, string icon, string frame)
        {
            // Writes slot index directly and unlocks it, whether or not it was empty; index must
            // stay below maxTroopCount.
            troopDataList[index].guid = guid;
            troopDataList[index].icon = icon;
            troopDataList[index].lockState = false;

            UISprite sprite = troopDataList[index].btn.transform.Find("Sprite").GetComponent<UISprite>();
            UISprite frameSprite = troopDataList[index].btn.transform.Find("Quality").GetComponent<UISprite>();
            sprite.spriteName = icon;
            sprite.MakePixelPerfect();

            // The caller names the frame sprite, and the frame is re-centred at x 1.5 after
            // MakePixelPerfect resizes it.
            frameSprite.spriteName = frame;
            frameSprite.MakePixelPerfect();
            frameSprite.transform.localPosition = new Vector3(1.5f, 0, 0);

            troopDataList[index].btn.transform.Find("Notice").gameObject.SetActive(false);
        }

        //供模态窗口（上阵页面）作调用
        public void SetTroopData4UI(Guid guid, string icon)
        {
            //找到空槽
            int index = -1;
            // Takes the first slot whose guid is empty, scanning from 0; with slots 0 and 1
            // occupied, the troop goes to slot 2.
            for (int i = 0; i < maxTroopCount; ++i)
            {
                if (System.Guid.Empty == troopDataList[i].guid)
                {
                    index = i;
                    break;
                }
            }
            // With no empty slot, the call only logs and returns, so the selection page is not
            // refreshed.
            if (-1 == index)
            {
                DebugUtil.GetInstance().Log("没有空位上阵");
                return;
            }
            // Unlike the indexed overload, this one leaves the quality frame unchanged.
            troopDataList[index].guid = guid;
            troopDataList[index].icon = icon;
            troopDataList[index].lockState = false;

            UISprite sprite = troopDataList[index].btn.transform.Find("Sprite").GetComponent<UISprite>();
            troopDataList[index].btn.transform.Find("Notice").gameObject.SetActive(false);

            sprite.spriteName = icon;
            sprite.MakePixelPerfect();

            // page is set only by OnTroopClick, so this overload relies on the selection page
            // having been opened from this page.
            page.UpdateView();
        }

        /// <summary>
        /// Empties the first slot holding guid and restores sprite "999". The slot keeps lockState
        /// false and its icon field. A guid that is not found changes nothing, and the selection
        /// page is not refreshed.
        /// </summary>
        public void ResetTroopData4UI(Guid guid)
        {
            for (int i = 0; i < maxTroopCount; ++i)
            {
                if (guid == troopDataList[i].guid)
                {
                    troopDataList[i].guid = System.Guid.Empty;
                    UISprite sprite = troopDataList[i].btn.transform.Find("Sprite").GetComponent<UISprite>();
                    troopDataList[i].btn.transform.Find("Notice").gameObject.SetActive(false);
                    sprite.spriteName = "999";
                    sprite.MakePixelPerfect();

                    page.UpdateView();

                    break;
                }
            }
        }

        /// <summary>
        /// Replaces the model with a fresh instance of the resource named by the player's display
        /// model id plus "_H", placed with initPos, initEuler and initScale. The old instance is
        /// destroyed first, so any rotation from dragging is lost.
        /// </summary>
        public void UpdateModel()
        {
            UnityEngine.Object.Destroy(model);
            model = UnityEngine.Object.Instantiate(
        ResourcesManager.GetInstance().Load(Game.GetInstance().mainShape.GetDisplayData().strModelID + "_H"))
        as GameObject;

            model.transform.localPosition = initPos;
            model.transform.localEulerAngles = initEuler;
            model.transform.localScale = initScale;
        }

        /// <summary>
        /// Animates the labels toward the player's values. Every 0.05 seconds, each label below its
        /// target goes up by 5, and a label that passes or sits above its target is clamped to it
        /// in the same tick. For example, 12 toward 20 shows 12, 17, then 20. showAttrChange is
        /// cleared at the start of a call once all three labels match.
        /// </summary>
        private void UpdateAttrShow()
        {
            MainPlayer player = Game.GetInstance().mainShape;

            if (uint.Parse(attribute0.text) == player.tagPFPty.dwMilitary &&
                uint.Parse(attribute1.text) == player.tagPFPty.dwKnowledge &&
                uint.Parse(attribute2.text) == player.tagPFPty.dwLogistics)
            {
                showAttrChange = false;
            }

            if (fTimer > 0.05f)
            {
                fTimer = 0;
                if (uint.Parse(attribute0.text) < player.tagPFPty.dwMilitary)
                {
                    attribute0.text = (uint.Parse(attribute0.text) + 5).ToString();
                }

                if (uint.Parse(attribute1.text) < player.tagPFPty.dwKnowledge)
                {
                    attribute1.text = (uint.Parse(attribute1.text) + 5).ToString();
                }

                if (uint.Parse(attribute2.text) < player.tagPFPty.dwLogistics)
                {
                    attribute2.text = (uint.Parse(attribute2.text) + 5).ToString();
                }

                if (uint.Parse(attribute0.text) > player.tagPFPty.dwMilitary)
                {
                    attribute0.text = (player.tagPFPty.dwMilitary).ToString();
                }

                if (uint.Parse(attribute1.text) > player.tagPFPty.dwKnowledge)
                {
                    attribute1.text = (player.tagPFPty.dwKnowledge).ToString();
                }

                if (uint.Parse(attribute2.text) > player.tagPFPty.dwLogistics)
                {
                    attribute2.text = (player.tagPFPty.dwLogistics).ToString();
                }
            }

            // Accumulated after the check, so a step happens on the first call after more than
            // 0.05 seconds have built up.
            fTimer += Time.deltaTime;
        }
        /// <summary>
        /// Per-frame work: the base update, the attribute animation while showAttrChange is set,
        /// then model rotation. On Android and iPhone only single-finger input counts; elsewhere
        /// the left mouse button is used.
        /// </summary>
        void Update()
        {

            base.Update();

            if (showAttrChange)
                UpdateAttrShow();

            int width = Screen.width;
            if ((Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) && Input.touchCount == 1)
            {
                // The touch's x position, as a fraction of screen width, must lie strictly between
                // lBoundary and rBoundary to turn rotation on.
                if (Input.GetTouch(0).rawPosition.x / width > lBoundary && Input.GetTouch(0).rawPosition.x / width < rBoundary)
                {
                    isRotate = true;
                }
                if (Input.GetTouch(0).phase == TouchPhase.Moved && isRotate == true)
                {
                    // Horizontal finger movement in pixels becomes degrees of yaw, negated, so a
                    // 10-pixel move to the right rotates by -10 degrees.
                    model.transform.Rotate(Vector3.up, -Input.GetTouch(0).deltaPosition.x);
                }
            }

            if ((Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) && Input.touchCount == 0)
            {
                // Lifting all fingers ends rotation, so the next touch must start inside the band
                // again.
                isRotate = false;
            }

            if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer)
            {
                // A press starting inside the band enables rotation; a press outside it leaves
                // rotation off for the whole drag.
                if (Input.GetMouseButtonDown(0))
                {
                    lastMousePos = Input.mousePosition;
                    if (lastMousePos.x / width > lBoundary && lastMousePos.x / width < rBoundary)
                    {
                        isRotate = true;
                    }
                }

                else if (Input.GetMouseButton(0) && isRotate == true)
                {
                    // Same pixels-to-degrees mapping as touch, measured against the previous
                    // frame's position in lastMousePos.
                    Vector3 deltaPos = Input.mousePosition - lastMousePos;
                    model.transform.Rotate(Vector3.up, -deltaPos.x);
                    lastMousePos = Input.mousePosition;
                }
                if (Input.GetMouseButtonUp(0))
                {
                    isRotate = false;
                }
            }
        }
    }
}
