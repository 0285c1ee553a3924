/*
 * Drives a troop-recruitment screen built as a 3D card carousel. Filter buttons choose a grade and
 * a troop type, and UpdateListView rebuilds the cards from the recruit table, padding them with
 * blank cards. Cards are named by their index into listRec, so the list order and the child names
 * must stay in step. Swipes handled in Update call MoveLeft or MoveRight, which move cards with
 * Move2 tweens and shift select. UpdateCost then shows the goods cost of the centred card. OnHire
 * sends the recruit request, and HireSucessShow plays the success sequence.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalriVex {
    public class HirePage : UIPage {
        /// <summary>
        /// Seconds Update waits after HireSucessShow sets delyUpdate before it calls RefreshRes
        /// once.
        /// </summary>
        private const float delyTime = 0.1f;
        private GameObject hire3DPage;
        /// <summary>
        /// Cost slots found by the names "NeedItem0", "NeedItem1" and so on. UpdateCost indexes
        /// slots 0 to 2 directly, so at least three must exist.
        /// </summary>
        private GameObject[] needItems;
        private GameObject hireBtn;
        private GameObject conditions;
        private GameObject selectedCircle;
        private UILabel labelAtkR;
        private UILabel labelDefR;
        private UILabel labelHpR;
        private UILabel labelSkillName;
        private TroopShowPage page;
        /// <summary>
        /// Success popup created in HireSucessShow. It is handed the list view so it can work with
        /// it while the result is on screen.
        /// </summary>
        private OprateSucessShowPage oprateSucessPage;

        private Troop tarTroop; 

        private GameObject filterType;
        private GameObject filterType0;
        /// <summary>
        /// Grade filter value, where 0 means all grades. InitPage replaces this default by clicking
        /// grade button 1.
        /// </summary>
        private byte gradeSelect = 2;
        private BaseDef.TROOP_TYPE typeSelect = BaseDef.TROOP_TYPE.TYPE_ALL;  
        private bool delyUpdate = false;
        float timer = 0;

        /// <summary>
        /// Entries behind the carousel cards. An entry with uTroopID 0 is a blank padding card.
        /// After UpdateListView it always holds at least five entries.
        /// </summary>
        private List<tagRecuitData> listRec;
        private GameObject listView;
        /// <summary>
        /// One TroopSelf for each non-blank card, built in FillHireData and searched by FindTroop.
        /// </summary>
        protected List<TroopSelf> troopList = new List<TroopSelf>();
        /// <summary>
        /// Index in listRec of the card in the centre slot. It is always wrapped into the range 0
        /// to listRec.Count - 1.
        /// </summary>
        private int select;

        private Vector3 startTouchPos;
        private Vector3 endTouchPos;

        /// <summary>
        /// Five visible slots from left to right. Slot 2 is the centre and sits nearest the camera
        /// on z.
        /// </summary>
        private Vector3[] cardPos = new Vector3[5] { new Vector3(-500f, 0f, 180f), new Vector3(-250f, 0f, 50f), new Vector3(0f, 0f, -60f), new Vector3(250f, 0f, 50f), new Vector3(500f, 0f, 180f) };
        /// <summary>
        /// Yaw of each slot. Cards on the left turn +22 degrees, cards on the right turn -22, and
        /// the centre card faces forward.
        /// </summary>
        private Vector3[] cardEular = new Vector3[5] { new Vector3(0f, 22f, 0f), new Vector3(0f, 22f, 0f), new Vector3(0f, 0f, 0f), new Vector3(0f, -22f, 0f), new Vector3(0f, -22f, 0f) };
        /// <summary>
        /// Off-screen parking spots. A card leaving on the left snaps here without a tween (see
        /// Move2), while the right spot is used as a tween start or end.
        /// </summary>
        private Vector3 leftWaitPos = new Vector3(-940f, 0f, 0f);
        private Vector3 rightWaitPos = new Vector3(940f, 0f, 0f); 

        private AudioClip cuowuTS;
        private AudioClip anniu;
        /// <summary>
        /// Static switch that makes Update skip timers and swipe input when false. The constructor
        /// turns it back on.
        /// </summary>
        public static bool isMove = true;

        public GameObject parent;

        public HirePage() {
            listRec = new List<tagRecuitData>();
            select = 2;
            isMove = true;
            uiec = new UIEffectController();
        }

        /// <summary>
        /// Finds the page's UI elements, builds the 3D carousel and the troop detail page, and
        /// wires the handlers. hireBtn and needItems must be assigned before the grade click
        /// further down, because that click runs UpdateListView, which reaches UpdateCost and uses
        /// both.
        /// </summary>
        public override void InitPage() {
            this.data.InitDM(this.gameObject);
            this.hire3DPage = ResourcesManager.GetInstance().Load("UI/Hire/Hire3DPage") as GameObject;
            // Created as a root object, not under this page, so DestroyPage has to destroy it on
            // its own.
            this.hire3DPage = NGUITools.AddChild(null, this.hire3DPage);
            this.hire3DPage.name = "Hire3DPage";

            selectedCircle = hire3DPage.transform.Find("Camera/Selected").gameObject;
            selectedCircle.SetActive(false);

            listView = hire3DPage.transform.Find("Camera/ListView").gameObject;

            GameObject items = data.GetUIObject("NeedItems");
            needItems = new GameObject[items.transform.childCount];
            for (int i = 0; i < items.transform.childCount; i++) {
                needItems[i] = data.GetUIObject("NeedItem" + i);
            }

            conditions = data.GetUIObject("Conditions");

            labelAtkR = data.GetUIElem<UILabel>("AtkLabel");
            labelDefR = data.GetUIElem<UILabel>("DefLabel");
            labelHpR = data.GetUIElem<UILabel>("HpLabel");
            labelSkillName = data.GetUIElem<UILabel>("SkillName");

            UIEventListener.Get(data.GetUIObject("Close")).onClick = this.OnClick; 

            // Detail page shown by OnTroopClick. It starts hidden and keeps references back to
            // this page and the carousel so it can restore them.
            page = UIFactory.Creator<TroopShowPage>("UI/TroopPackage/", "TroopShowPage", true, true, false);
            page.hirepage = gameObject;
            page.hire3DPage = hire3DPage;
            page.HideButton();
            page.gameObject.SetActive(false);

            filterType = data.GetUIObject("Filter_Grade");
            for (int i = 0; i < filterType.transform.childCount; i++) {
                var type = filterType.transform.GetChild(i).gameObject;
                UIEventListener.Get(type).onClick = this.OnClick;
            }

            filterType0 = data.GetUIObject("Filter_Type");
            for (int i = 0; i < filterType0.transform.childCount; i++) {
                var ty = filterType0.transform.GetChild(i).gameObject;
                UIEventListener.Get(ty).onClick = this.OnClick;
            }

            hireBtn = data.GetUIObject("Hire");
            UIEventListener.Get(hireBtn).onClick = this.OnHire;

            // Simulates a click on grade button 1. This sets gradeSelect from its name, highlights
            // it and builds the first card list with the default type, TYPE_ALL.
            this.OnClick(filterType.transform.GetChild(1).gameObject);
            // Only highlights type button 0. typeSelect keeps its field default.
            SetTypeSelect(filterType0.transform.GetChild(0).gameObject);

            effect = data.GetUIObject("Effect");
            fx = data.GetUIObject("fx");
        }

        /// <summary>
        /// Tears down the detail page and the separately rooted carousel, then this page itself,
        /// and asks the main UI, if one exists, to show its notice mark.
        /// </summary>
        public override void DestroyPage() {
            if (null != page) {
                page.DestroyPage();
            }
            UnityEngine.Object.Destroy(hire3DPage);
            UnityEngine.Object.Destroy(this.gameObject);
            if (Game.GetInstance().mainUI) {
                Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.PLAYER_MARK);
            }
        }

        /// <summary>
        /// Loads the two clips OnHire puts on the hire button's UIPlaySound, one normal and one for
        /// a failed send.
        /// </summary>
        private void LoadAudioClip() {
            cuowuTS = ResourcesManager.GetInstance().Load("Audio/cuowuTS") as AudioClip;
            anniu = ResourcesManager.GetInstance().Load("Audio/Effect/anniu") as AudioClip;
        }

        /// <summary>
        /// Rebuilds the card list for grade XD and type. It keeps the recruit entries that match
        /// both filters, pads the list to five with blank entries and creates one card per entry.
        /// It then resets select and tweens the first five cards into the slots.
        /// </summary>
        private void UpdateListView(byte XD, BaseDef.TROOP_TYPE type) {
            for (int i = 0; i < listView.transform.childCount; i++) {
                // Destroy only takes effect at the end of the frame. Renaming first stops the
                // Find(index) calls later in this method from matching an old card that is still
                // there.
                listView.transform.GetChild(i).name = "CNMDNGUI";
                UnityEngine.Object.Destroy(listView.transform.GetChild(i).gameObject);
            }

            listRec.Clear();

            Dictionary<ushort, tagRecuitData> dic = Singleton<RecruitReader>.GetInstance().dicRecuit;
            foreach (KeyValuePair<ushort, tagRecuitData> it in dic) {
                //	XD = 0表示全部XD，以下类似;
                if (XD == 0 && type == BaseDef.TROOP_TYPE.TYPE_ALL) {
                    //	若XD、type同时为0；不再比较，增加记录项;
                    listRec.Add(it.Value);
                }
                else {
                    // Looks up army data by the recruit key, which is used here as the army id.
                    ArmyData tagArmyData = Singleton<ArmyDataReader>.GetInstance().GetArmyData(it.Key);
                    if (XD == 0 || XD == tagArmyData.XD) {
                        //	XD不为0，取屌丝、非屌丝中一个;
                        if (type == BaseDef.TROOP_TYPE.TYPE_ALL || (int)type == tagArmyData.wType) {
                            //	type不为0，取力量、智力、速度中一个;
                            listRec.Add(it.Value);
                        }
                    }
                }
            }

            troopList.Clear();
            // Padding example: two matches [A,B] need three blanks. They go front, back, front,
            // giving [X,X,A,B,X], so the real cards stay close to the centre slot 2.
            int fillCount = 5 - listRec.Count;
            bool fillDir = true;
            if (fillCount > 0) {
                for (int ii = 0; ii < fillCount; ii++) {
                    tagRecuitData picture = new tagRecuitData();
                    picture.uTroopID = 0;
                    if (fillDir) {
                        listRec.Insert(0, picture);
                    }
                    else {
                        listRec.Insert(listRec.Count, picture);
                    }
                    fillDir = !fillDir;
                }
            }

            // During guide step 8 the entries at indices 2 and 3 are swapped, changing which card
            // lands in the centre.
            if (Guide.isGuide && Singleton<Guide>.GetInstance().currentGuideData.nGuideID == 8) {
                var pictureTemp = listRec[2];
                listRec[2] = listRec[3];
                listRec[3] = pictureTemp;
            }

            for (int ffc = 0; ffc < listRec.Count; ffc++) {
                GameObject line = null;
                // Real entries use the "Item" card prefab and blanks use "ItemBlack". Only real
                // cards get data and a click handler from FillHireData.
                if (listRec[ffc].uTroopID != 0) {
                    line = ResourcesManager.GetInstance().Load("UI/Hire/Item") as GameObject;
                }
                else {
                    line = ResourcesManager.GetInstance().Load("UI/Hire/ItemBlack") as GameObject;
                }

                line = NGUITools.AddChild(listView.transform.gameObject, line);

                line.transform.localPosition = rightWaitPos;
                line.transform.localEulerAngles = cardEular[0];
                // The card's name is its listRec index. Move2, OnTpFinished, UpdateOTCount and
                // OnTroopClick all find or decode cards through this name.
                line.name = ffc.ToString();

                if (listRec[ffc].uTroopID != 0) {
                    FillHireData(line, listRec[ffc]);

                    tagRecuitData ff = Singleton<RecruitReader>.GetInstance().FindRecuit(listRec[ffc].uTroopID);
                    uint dwCount = Game.GetInstance().mainShape.GetTroopCount(listRec[ffc].uTroopID);
                    string owenLabel = StringUtil.GetInstance().GetString(14, 416);
                    UILabel owen = line.transform.Find("Owen_BG/Label1").gameObject.GetComponent<UILabel>();
                    // Owned label text is the prefix string, then the current count, then "/" and
                    // the recruit entry's max own count.
                    owen.text = owenLabel + dwCount + "/" + ff.wMaxOwnCount;
                }
            }

            // The list now has at least five entries, so both modulo steps leave select at 2, the
            // centre slot.
            select = 2 % (listRec.Count + 1);
            select = select % listRec.Count;

            // Cards 0 to 4 slide in from the right one after another, with delays rising from 0.4
            // to 0.8 seconds. Cards beyond index 4 stay at rightWaitPos until a swipe brings them
            // in.
            Move2(0, rightWaitPos, cardPos[0], cardEular[0], 0.4f);
            Move2(1, rightWaitPos, cardPos[1], cardEular[1], 0.5f);
            Move2(2, rightWaitPos, cardPos[2], cardEular[2], 0.6f);
            Move2(3, rightWaitPos, cardPos[3], cardEular[3], 0.7f);
            Move2(4, rightWaitPos, cardPos[4], cardEular[4], 0.8f);

            UpdateCost(select);
            RefreshRes();
        }

        GameObject effect;
        GameObject fx;
        private UIEffectController uiec;
        /// <summary>
        /// Handles the close button and both filter button groups, telling them apart by GameObject
        /// name.
        /// </summary>
        private void OnClick(GameObject go) {
            if ("Close" == go.name) {
                for (int i = 0; i < fx.transform.childCount; i++) {
                    fx.transform.GetChild(i).gameObject.SetActive(false);
                }
                DestroyPage();
                page.DestroyPage();

                // If a parent object was set, it is shown again when closing. A NewHirePage parent
                // also gets isHideTips set on the net manager.
                if (parent != null) {
                    parent.SetActive(true);
                    if (parent.GetComponent<NewHirePage>() != null) {
                        NetManager.getInstance().isHideTips = true;
                    }
                }

            }
            else {
                if (go.name.StartsWith("Grade_")) {
                    // The grade digit is the character at index 6 of the name, so "Grade_2" gives
                    // 2. Names with more than one digit after the prefix would only keep the
                    // first.
                    gradeSelect = Byte.Parse(go.name[6].ToString());
                    SetGradeSelect(go);
                    UpdateListView(gradeSelect, typeSelect);

                }
                else if (go.name.StartsWith("TYPE_")) {
                    // The button name must match a TROOP_TYPE member name exactly, or Enum.Parse
                    // throws.
                    typeSelect = (BaseDef.TROOP_TYPE)System.Enum.Parse(typeof(BaseDef.TROOP_TYPE), go.name);
                    SetTypeSelect(go);
                    UpdateListView(gradeSelect, typeSelect);
                }
            }
        }
        /// <summary>
        /// Resets the first six grade buttons to the normal sprite "06", 189x55 and x = 0. It then
        /// marks the clicked one with sprite "07", 200 wide, shifted 8 units right, and the
        /// selected label colour.
        /// </summary>
        private void SetGradeSelect(GameObject go) {
            for (int i = 0; i < 6; i++) {
                Transform g = filterType.transform.GetChild(i);
                UISprite t = g.Find("Background").GetComponent<UISprite>();
                t.spriteName = "06";
                t.width = 189;
                t.height = 55;
                Vector3 tv3 = g.localPosition;
                g.localPosition = new Vector3(0f, tv3.y, tv3.z);

                g.Find("Label").GetComponent<UILabel>().color = Color.white;
            }

            UISprite sprite = go.transform.Find("Background").GetComponent<UISprite>();
            sprite.spriteName = "07";
            sprite.width = 200;
            sprite.height = 55;
            Vector3 v3 = go.transform.localPosition;
            go.transform.localPosition = new Vector3(8f, v3.y, v3.z);

            go.transform.Find("Label").GetComponent<UILabel>().color = CloverUtils.Selected;
        }
        /// <summary>
        /// Same highlight scheme as SetGradeSelect, applied to the first four type buttons.
        /// </summary>
        private void SetTypeSelect(GameObject go) {
            for (int i = 0; i < 4; i++) {
                Transform g = filterType0.transform.GetChild(i);
                UISprite t = g.Find("Background").GetComponent<UISprite>();
                t.spriteName = "06";
                t.width = 189;
                t.height = 55;
                Vector3 tv3 = g.localPosition;
                g.localPosition = new Vector3(0f, tv3.y, tv3.z);

                g.Find("Label").GetComponent<UILabel>().color = Color.white;
            }
            UISprite sprite = go.transform.Find("Background").GetComponent<UISprite>();
            sprite.spriteName = "07";
            sprite.width = 200;
            sprite.height = 55;
            Vector3 v3 = go.transform.localPosition;
            go.transform.localPosition = new Vector3(8f, v3.y, v3.z);

            go.transform.Find("Label").GetComponent<UILabel>().color = CloverUtils.Selected;
        }

        private void HideFilterType() {
            if (filterType.activeSelf) {
                filterType.SetActive(false);
            }
        }

        /// <summary>
        /// Redraws the cost of the centred card. Update calls it once more after a hire, once the
        /// short delay has passed.
        /// </summary>
        public void RefreshRes() {
            UpdateCost(select);
        }

        /// <summary>
        /// Builds a display troop from the army data's type, level and base attack, defence and HP.
        /// It fills the card's "TroopIcon" with it, stores it in troopList for FindTroop, and makes
        /// the card clickable.
        /// </summary>
        private void FillHireData(GameObject line, tagRecuitData recuit) {
            ArmyData rplad = Singleton<ArmyDataReader>.GetInstance().GetArmyData(recuit.uTroopID);
            TroopSelf rTroop = new TroopSelf(System.Guid.NewGuid());
            rTroop.tagTPty.XD = rplad.XD;
            rTroop.tagTPty.wLevel = rplad.wLevel;
            rTroop.tagTPty.wType = rplad.wType;
            rTroop.tagTFPty.dwAtk = rplad.dwBaseAtk;
            rTroop.tagTFPty.dwDef = rplad.dwBaseDef;
            rTroop.tagTFPty.dwMaxHp = rplad.dwBaseHp;
            rTroop.tagTPty.wArmyID = recuit.uTroopID;

            Transform icon = line.transform.Find("TroopIcon");

            rTroop.armyData = rplad;
            CloverUtils.FillTroopUIData(icon, rTroop);
            troopList.Add(rTroop);

            UIEventListener.Get(line.gameObject).onClick = OnTroopClick;
        }

        /// <summary>
        /// Refuses to hire once the player owns 100 or more troops, showing a tip. Otherwise it
        /// sends a recruit request for the centred card.
        /// </summary>
        private void OnHire(GameObject go) {
            if (Game.GetInstance().mainShape.m_mapTroop.Count >= 100) {
                string tips = StringUtil.GetInstance().GetString(11, 73);
                Game.GetInstance().ShowTips(tips);
                return;
            }

            bool success = NetManager.getInstance().SendRecruitTroop(listRec[select].uTroopID);
            // The normal click clip is set first and replaced by the error clip when the send
            // reports failure.
            go.GetComponent<UIPlaySound>().audioClip = anniu;
            if (!success) {
                go.GetComponent<UIPlaySound>().audioClip = cuowuTS;
            }
        }

        /// <summary>
        /// Runs the hire success sequence. It hides the selection ring, the card list and fx2, and
        /// shows a tip with the hired troop's name. It also starts the delayed cost refresh and
        /// opens the success popup. fx2 and the page effect come back 1.3 seconds later through
        /// PlayEffect.
        /// </summary>
        public void HireSucessShow() {
            selectedCircle.SetActive(false);
            GameObject hide = hire3DPage.transform.Find("Camera/ListView").gameObject;
            hide.SetActive(false);
            data.GetUIObject("fx2").SetActive(false);

            // Finds the troop by the centred card's id. The name lookups below assume it is among
            // the troops built for the current card list.
            tarTroop = FindTroop(listRec[select].uTroopID);

            string tipsStr = StringUtil.GetInstance().GetString(11, 108);
            tipsStr = String.Format(tipsStr, tarTroop.armyData.strName);
            Game.GetInstance().ShowTips(tipsStr);

            delyUpdate = true;
            UpdateCost(select);
            oprateSucessPage = UIFactory.Creator<OprateSucessShowPage>("UI/TroopPackage/", "TroopGotShow", true, true, false);
            oprateSucessPage.hideObj = hide;
            oprateSucessPage.PlayEffect(tarTroop, true, true);
            AudioContorller.GetInstance().Play("Audio/Battlefield/Star");
            Invoke("PlayEffect", 1.3f);
        }

        /// <summary>
        /// Called by Invoke from HireSucessShow. It re-shows fx2, restarts every sprite animation
        /// under fx and plays the page's UI effect.
        /// </summary>
        private void PlayEffect() {
            data.GetUIObject("fx2").SetActive(true);
            for (int i = 0; i < fx.transform.childCount; i++) {
                fx.transform.GetChild(i).GetComponent<UISpriteAnimation>().Reset();
            }
            uiec.Play("UIEffect/HirePage", effect.transform);
        }

        /// <summary>
        /// Opens the detail page for a clicked card. The card's name is parsed back into its
        /// listRec index to find its troop.
        /// </summary>
        protected void OnTroopClick(GameObject go) {
            hire3DPage.SetActive(false);
            this.gameObject.SetActive(false);
            page.gameObject.SetActive(true);
            TroopSelf troop = FindTroop(listRec[Int32.Parse(go.name)].uTroopID);
            page.UpdateView(troop);
        }

        /**
         * param uTroopID: 兵种ID
         * return TroopTp兵种指针
         */
        protected TroopSelf FindTroop(ushort uTroopID) {
            for (int i = 0; i < troopList.Count; ++i) {
                //	遍历查找uTroopID兵种指针;
                if (troopList[i].tagTPty.wArmyID == uTroopID)
                    return troopList[i];
            }
            return null;
        }
        /// <summary>
        /// Advances the UI effect controller every frame, even when isMove is false. Input and the
        /// delayed refresh only run while isMove is true.
        /// </summary>
        private void Update() {
            uiec.UpdateTime();
            if (!isMove) {
                return;
            }
            if (delyUpdate) {
                // Once more than delyTime has built up on timer, the flag is cleared so RefreshRes
                // runs a single time.
                if (timer > delyTime) {
                    delyUpdate = false;
                    RefreshRes();
                }
                timer += Time.deltaTime;
            }

            // Mobile builds read a single-finger touch and other platforms read the left mouse
            // button. Both treat a release more than 10 pixels from the press as a swipe.
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
                if (Input.touchCount == 1) {
                    Touch t = Input.GetTouch(0);
                    if (t.phase == TouchPhase.Began) {
                        startTouchPos = Input.GetTouch(0).position;
                    }
                    else if (t.phase == TouchPhase.Ended) {
                        if (startTouchPos == new Vector3(0, 0, -11)) {
                            return;
                        }
                        endTouchPos = Input.GetTouch(0).position;
                        if (Vector3.Distance(startTouchPos, endTouchPos) > 10) {
                            // A leftward drag calls MoveLeft, which brings the next card (select +
                            // 1) into the centre. A rightward drag brings the previous one.
                            if (endTouchPos.x < startTouchPos.x) {
                                MoveLeft();
                            }
                            else {
                                MoveRight();
                            }
                        }

                    }
                }
            }
            else {
                if (Input.GetMouseButtonDown(0)) {
                    startTouchPos = Input.mousePosition;
                }
                else if (Input.GetMouseButtonUp(0)) {
                    if (startTouchPos == new Vector3(0, 0, -11)) {
                        return;
                    }
                    endTouchPos = Input.mousePosition;
                    if (Vector3.Distance(startTouchPos, endTouchPos) > 10) {
                        if (endTouchPos.x < startTouchPos.x) {
                            MoveLeft();
                        }
                        else {
                            MoveRight();
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Writes the owned count, with a colour tag, on the card at index select. It then hides
        /// every card's "Owen_BG" and shows only that card's.
        /// </summary>
        private void UpdateOTCount(int select) {
            tagRecuitData ff = listRec[select];
            if (ff.uTroopID != 0) {
                uint dwCount = Game.GetInstance().mainShape.GetTroopCount(listRec[select].uTroopID);
                string owenLabel = StringUtil.GetInstance().GetString(14, 416);
                UILabel owen = listView.transform.GetChild(select).Find("Owen_BG/Label1").gameObject.GetComponent<UILabel>();
                owen.text = owenLabel + "[57fc4a]" + dwCount + "/" + ff.wMaxOwnCount;
            }

            for (int i = 0; i < listView.transform.childCount; i++) {
                listView.transform.GetChild(i).transform.Find("Owen_BG").gameObject.SetActive(false);
            }
            listView.transform.Find(select + "/Owen_BG").gameObject.SetActive(true);
        }

        /// <summary>
        /// Shows the goods cost of card select. It starts by hiding slots 0 to 2 and putting slots
        /// 1 and 2 back at ±190. Blank cards also hide the hire button.
        /// </summary>
        private void UpdateCost(int select) {
            for (int i = 0; i < 3; i++) {
                needItems[i].SetActive(false);
            }
            needItems[1].transform.localPosition = new Vector3(-190.0f, -157.7f, 0f);
            needItems[2].transform.localPosition = new Vector3(190.0f, -157.7f, 0f);

            tagRecuitData ff = listRec[select];
            if (ff.uTroopID == 0) {
                hireBtn.SetActive(false);
                return;
            }
            hireBtn.SetActive(true);

            // One good uses slot 0. Two goods use slots 1 and 2 pulled inward to about -113 and
            // +107. Three or more fill slots by index, so there must be at least as many slots as
            // goods.
            if (ff.listGoods.Count == 1) {
                Goods goodOne = Singleton<GoodsReader>.GetInstance().FindGoods(ff.listGoods[0].nGoodsID);
                if (goodOne != null) {
                    needItems[0].SetActive(true);
                    needItems[0].GetComponent<UISprite>().spriteName = goodOne.strImage;
                    uint i = Game.GetInstance().mainShape.GetGoodsTotalNum(goodOne.dwIndex);
                    // Colour follows ownership: owning 3 of a required 5 gives
                    // "[ff0000]3[ffffff]/5" in red, and owning 5 or more turns the count green.
                    needItems[0].transform.GetChild(0).GetComponent<UILabel>().text = ((i < ff.listGoods[0].nCount) ? "[ff0000]" : "[00ff00]") + i + "[ffffff]/" + ff.listGoods[0].nCount;
                    // The label object's name is set to the goods index.
                    needItems[0].transform.GetChild(0).gameObject.name = goodOne.dwIndex.ToString();
                    UIEventListener.Get(needItems[0]).onClick = CloverUtils.OnClick4Item;
                }
            }
            else if (ff.listGoods.Count == 2) {
                Goods goodOne = Singleton<GoodsReader>.GetInstance().FindGoods(ff.listGoods[0].nGoodsID);
                if (goodOne != null) {
                    needItems[1].SetActive(true);
                    needItems[1].transform.localPosition = new Vector3(-112.82f, -157.7f, 0f);
                    needItems[1].GetComponent<UISprite>().spriteName = goodOne.strImage;
                    uint i = Game.GetInstance().mainShape.GetGoodsTotalNum(goodOne.dwIndex);
                    needItems[1].transform.GetChild(0).GetComponent<UILabel>().text = ((i < ff.listGoods[0].nCount) ? "[ff0000]" : "[00ff00]") + i + "[ffffff]/" + ff.listGoods[0].nCount;
                    needItems[1].transform.GetChild(0).gameObject.name = goodOne.dwIndex.ToString();
                    UIEventListener.Get(needItems[1]).onClick = CloverUtils.OnClick4Item;
                }
                Goods goodTwo = Singleton<GoodsReader>.GetInstance().FindGoods(ff.listGoods[1].nGoodsID);
                if (goodTwo != null) {
                    needItems[2].SetActive(true);
                    needItems[2].transform.localPosition = new Vector3(106.9f, -157.7f, 0f);
                    needItems[2].GetComponent<UISprite>().spriteName = goodTwo.strImage;
                    uint i = Game.GetInstance().mainShape.GetGoodsTotalNum(goodTwo.dwIndex);
                    needItems[2].transform.GetChild(0).GetComponent<UILabel>().text = ((i < ff.listGoods[1].nCount) ? "[ff0000]" : "[00ff00]") + i + "[ffffff]/" + ff.listGoods[1].nCount;
                    needItems[2].transform.GetChild(0).gameObject.name = goodTwo.dwIndex.ToString();
                    UIEventListener.Get(needItems[2]).onClick = CloverUtils.OnClick4Item;
                }
            }
            else if (ff.listGoods.Count >= 3) {
                for (int i = 0; i < ff.listGoods.Count; i++) {
                    Goods good = Singleton<GoodsReader>.GetInstance().FindGoods(ff.listGoods[i].nGoodsID);
                    if (good != null) {
                        needItems[i].SetActive(true);
                        needItems[i].GetComponent<UISprite>().spriteName = good.strImage;
                        uint ii = Game.GetInstance().mainShape.GetGoodsTotalNum(good.dwIndex);
                        needItems[i].transform.GetChild(0).GetComponent<UILabel>().text = ((ii < ff.listGoods[i].nCount) ? "[ff0000]" : "[00ff00]") + ii + "[ffffff]/" + ff.listGoods[i].nCount;
                        needItems[i].transform.GetChild(0).gameObject.name = good.dwIndex.ToString();
                        UIEventListener.Get(needItems[i]).onClick = CloverUtils.OnClick4Item;
                    }
                }
            }
        }

        /// <summary>
        /// Shifts every card one slot left and makes select + 1 the centre card. The card two to
        /// the left of centre snaps to leftWaitPos, and the card three to the right slides in from
        /// rightWaitPos into the last slot. Moving is blocked while the guide runs.
        /// </summary>
        private void MoveLeft() {
            if (Guide.isGuide) {
                Debug.LogError("引导你还移个锤子");
                return;
            }

            Move2(select, cardPos[1], cardEular[1]);
            Move2(select - 1, cardPos[0], cardEular[0]);
            Move2(select - 2, leftWaitPos, cardEular[0]);
            Move2(select + 1, cardPos[2], cardEular[2]);
            Move2(select + 2, cardPos[3], cardEular[3]);
            Move2(select + 3, rightWaitPos, cardPos[4], cardEular[4]);

            // Wrap example: with 7 entries and select 6, select++ gives 7 and 7 % 7 gives 0.
            select++;
            if (select < 0) {
                select = listRec.Count + select;
            }
            else {
                select = select % listRec.Count;
            }
            UpdateCost(select);
        }

        /// <summary>
        /// Mirror of MoveLeft. The card two to the right of centre tweens out to rightWaitPos, and
        /// the card three to the left enters from leftWaitPos into slot 0, so select - 1 becomes
        /// the centre.
        /// </summary>
        private void MoveRight() {
            if (Guide.isGuide) {
                Debug.LogError("引导你还移个锤子");
                return;
            }
            Move2(select, cardPos[3], cardEular[3]);
            Move2(select - 1, cardPos[2], cardEular[2]);
            Move2(select - 2, cardPos[1], cardEular[1]);
            Move2(select + 1, cardPos[4], cardEular[4]);
            Move2(select + 2, rightWaitPos, cardEular[2]);
            Move2(select - 3, leftWaitPos, cardPos[0], cardEular[0]);

            select--;
            if (select < 0) {
                select = listRec.Count + select;
            }
            else {
                select = select % listRec.Count;
            }

            UpdateCost(select);
        }

        /// <summary>
        /// Tweens the card at index from its current position to a slot, after delay seconds. A
        /// target of leftWaitPos snaps there with no tween and no finish callback. Indices wrap
        /// both ways: with 5 entries, -2 becomes 3 and 6 becomes 1.
        /// </summary>
        private void Move2(int index, Vector3 to, Vector3 eular, float delay = 0) {
            if (index < 0) {
                // Adding Count once only wraps indices down to -Count. The callers pass offsets of
                // at most 3 on lists of at least five entries.
                index = listRec.Count + index;
            }
            else {
                index = index % listRec.Count;
            }

            TweenPosition tp = listView.transform.Find(index.ToString()).GetComponent<TweenPosition>();
            tp.delay = delay;
            tp.from = tp.transform.localPosition;
            tp.to = to;
            if (to != leftWaitPos) {
                selectedCircle.SetActive(false);
                tp.enabled = true;
                tp.ResetToBeginning();
                // Hides the selection ring while the card moves and adds OnTpFinished to show it
                // again when the tween ends.
                EventDelegate.Add(tp.onFinished, OnTpFinished);
            }
            else {
                tp.transform.localPosition = to;
            }
            tp.transform.localEulerAngles = eular;
        }

        /// <summary>
        /// Same as the four-argument Move2 but tweens from an explicit start point. It only snaps
        /// when both from and to are leftWaitPos, so a card entering from the left still tweens.
        /// </summary>
        private void Move2(int index, Vector3 from, Vector3 to, Vector3 eular, float delay = 0) {
            if (index < 0) {
                index = listRec.Count + index;
            }
            else {
                index = index % listRec.Count;
            }
            TweenPosition tp = listView.transform.Find(index.ToString()).GetComponent<TweenPosition>();
            tp.delay = delay;
            tp.from = from;
            tp.to = to;

            if (to != leftWaitPos || from != leftWaitPos) {
                tp.enabled = true;
                selectedCircle.SetActive(false);
                tp.ResetToBeginning();
                EventDelegate.Add(tp.onFinished, OnTpFinished);
            }
            else {
                tp.transform.localPosition = to;
            }
            tp.transform.localEulerAngles = eular;
        }

        /// <summary>
        /// Runs when a card's tween ends. It removes the callback from the tween of the card at the
        /// current select and shows the selection ring again.
        /// </summary>
        private void OnTpFinished() {
            TweenPosition tp = listView.transform.Find(select.ToString()).GetComponent<TweenPosition>();
            EventDelegate.Remove(tp.onFinished, OnTpFinished);
            selectedCircle.SetActive(true);
        }
    }
}
