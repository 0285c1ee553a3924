/*
 * Runs one battle from setup to result. InitTroop fills both troop lists and opens the embattle
 * page. Once the game state is BATTLE and no earlier battle scene is still current, Update calls
 * Begin to place the troops and build the battle UI. OnCGEnd, called directly or after the opening
 * dialogue, sets init so that Update drives troop AI in orderList order, gains commander XP and
 * counts down to CheckResult after a death. BattleEnd stops the fight, reports by pktype and picks
 * the result screen, and ClearTroops destroys everything when the state leaves BATTLE.
 */
using System.Collections.Generic;
using UnityEngine;
using USocket.Cmd;
using USocket.Messages;

namespace CalriVex
{
    /// <summary>
    /// 战场: both sides' troops, the rounds they fight each frame and the end of the battle
    /// </summary>
    public class Battlefield : MBSingleton<Battlefield>
    {
        /// <summary>
        /// Chooses which launching page OpenEmbattlePage hides, which message Report sends and
        /// which screen BattleEnd opens; PK_NULL, PK_SPECIAL and PK_LIMIT have no case in either
        /// switch.
        /// </summary>
        public enum PK_TYPE
        {
            PK_NULL,
            PK_NORMAL,          // 副本
            PK_GATE,            // 通天塔
            PK_BOSS,            // 世界BOSS
            PK_SPECIAL,
            PK_PVP,             // 竞技场
            PK_LIMIT,
            PK_CAPTURE_CATCH,   // 抓捕
            PK_CAPTURE_RESCUE,  // 营救
            PK_UNION_ROB,       // 军团劫财
            PK_UNION_HARASS,    // 军团骚扰
            PK_BORDER_PVE,      // 边境据点
            PK_BORDER_PVP,      // 边境复仇
        }

        const float fSpace = 10.0f;         // 站位间距
        const float fFront = 15.0f;         // 前排离战场中心的距离
        const float fEndDely = 2.0f;        // 部队阵亡后判定胜负前的等待

        /// <summary>
        /// Set by the caller before a battle (War3.OnRobArrive sets the union types) and put back
        /// to PK_NULL by Return2City.
        /// </summary>
        public PK_TYPE pktype = PK_TYPE.PK_NULL;
        public BattlePauseType ePauseType = BattlePauseType.BPT_UNKOWN;
        /// <summary>
        /// Update runs rounds only while this is true; OnCGEnd sets it, and BattleEnd and
        /// ClearTroops clear it.
        /// </summary>
        public bool init;                   // 战斗进行中
        public bool cg;                     // 开场中(对话)
        public bool isWin;
        /// <summary>
        /// BattleEnd reads and then clears it in the same call, so it only skips the report for the
        /// ending it was set for.
        /// </summary>
        public bool isQuickResult;          // 服务器直接给出的结果
        public bool isFreePVP;

        public List<Troop> friendTroops = new List<Troop>();
        public List<Troop> enemyTroops = new List<Troop>();
        /// <summary>
        /// Emptied in Begin; Add2Detail appends one entry per skill result.
        /// </summary>
        public List<tagSkillResult> detailList = new List<tagSkillResult>();   // 战斗过程, 结束时交给服务器校验
        public CommanderTroop commanderTroop;
        public BattleMainUIPage battleUI;
        public BattleResultPage resultPage;
        public Camera sceneCamera;
        public SkillData skillData;         // 指挥官技能
        public DungeonData currentDungeonData;
        /// <summary>
        /// -1 means no newly cleared dungeon; SetDungeonID resets it, and UpdateDungeon sets it to
        /// nDungeonID on a bFirstBlood run that earned stars.
        /// </summary>
        public int nCurrentPassDungeonID = -1;
        public int nResultFlag;
        /// <summary>
        /// Stars earned in the finished dungeon, compared with the stored best in UpdateDungeon.
        /// </summary>
        public byte cStar;

        int nSceneID;
        int nDungeonID;
        bool bFirstBlood;
        bool bReady;                        // 部队已就绪, 等待进入战斗场景
        bool bOldScene;                     // 就绪时还停在上一场战斗的场景里(结算界面打开了它后面的界面), 等它换掉
        bool bInScene;                      // 部队已在战斗场景中
        bool bCommanderSkill;
        /// <summary>
        /// Starts at dwXPInit in Begin, rises through ChangeXP and is spent one full skillData.xp
        /// at a time by Bayonetta.
        /// </summary>
        float fXp;                          // 指挥官XP
        float fXpTimer;
        /// <summary>
        /// Countdown to CheckResult; zero or below means no check is pending.
        /// </summary>
        float fCNMDDelyTime;
        /// <summary>
        /// Holds embattleIDs, friends then enemies, in the order Begin places them; UpdateOrderList
        /// moves a troop that acted to the end.
        /// </summary>
        List<byte> orderList = new List<byte>();   // 出手顺序
        CameraController cameraController;
        /// <summary>
        /// The page hidden by HideFromPage, destroyed in BattleEnd.
        /// </summary>
        GameObject fromPage;

        public void SetSceneID(int nID)
        {
            nSceneID = nID;
        }

        public int GetSceneID()
        {
            return nSceneID;
        }

        public void SetDungeonID(int nID)
        {
            nDungeonID = nID;
            // Clears any first-clear mark from the previous dungeon; the data looked up here is
            // what InitTroop falls back on for enemies and what UpdateDungeon updates.
            nCurrentPassDungeonID = -1;
            currentDungeonData = Singleton<DungeonDataReader>.GetInstance().GetDungeonData(nID);
        }

        public void SetFirstBlood(bool value)
        {
            bFirstBlood = value;
        }

        /// <summary>
        /// 双方部队: 己方为出战部队, 敌方由战斗准备消息给出(无消息时取副本配置), 然后打开布阵界面
        /// </summary>
        public void InitTroop(UMessage msg)
        {
            // Drops the previous battle's troop objects, order list, commander and battle UI
            // before the lists are refilled.
            ClearTroops();
            friendTroops.AddRange(Game.GetInstance().mainShape.GetFilterTroopList(BaseDef.TROOP_BASEFILTER.FILTER_FIGHT, BaseDef.TROOP_TYPE.TYPE_ALL));
            if (msg != null)
            {
                // Message layout: a ushort count, then for each enemy its form data followed by a
                // one-byte formation slot.
                ushort wCount = msg.ReaduShort();
                for (int i = 0; i < wCount; i++)
                {
                    Troop troop = new Troop(System.Guid.Empty);
                    troop.DecodeFormData(msg, false);
                    // Enemy embattleIDs are the slot plus 9, and PlaceTroop subtracts 9 again to
                    // get the grid slot; for example, slot 2 is stored as 11.
                    troop.embattleID = (byte)(msg.ReadByte() + 9);
                    enemyTroops.Add(troop);
                }
            }
            else
            {
                // Without a message, enemies come from the dungeon set by SetDungeonID: each
                // entry's key is the slot and its value the ID passed to InitArmyData.
                foreach (KeyValuePair<byte, ushort> kvp in currentDungeonData.enemyIDdic)
                {
                    Troop troop = new Troop(System.Guid.Empty);
                    troop.InitArmyData(kvp.Value, 1, false);
                    troop.embattleID = (byte)(kvp.Key + 9);
                    enemyTroops.Add(troop);
                }
            }
            bReady = true;
            // If the state is already BATTLE, Begin waits: Update clears bOldScene only after the
            // state has left BATTLE, so the new battle starts once the next battle region is
            // loaded.
            bOldScene = Game.GetInstance().GetGameState() == GameState.BATTLE;
            OpenEmbattlePage();
        }

        void CloseEmbattlePage()
        {
            GameObject card = CloverUtils.GetUIObjByName("BattleCardUI");
            if (card)
            {
                card.GetComponent<DragCardsOn3D>().DestroyPage();
            }
        }

        void OpenEmbattlePage()
        {
            // Destroys an embattle page still open from an earlier preparation, so only one
            // exists.
            CloseEmbattlePage();
            DragCardsOn3D page = UIFactory.Creator<DragCardsOn3D>("UI/Embattle/", "BattleCardUI", true, true, false);
            // Types without a case here hide no launching page.
            switch (pktype)
            {
                case PK_TYPE.PK_NORMAL:
                    page.dungeonPage = HideFromPage("DungeonPage");
                    break;
                case PK_TYPE.PK_GATE:
                    page.gatePage = HideFromPage("GatePage");
                    break;
                case PK_TYPE.PK_BOSS:
                    page.bossPage = HideFromPage("BossPage");
                    break;
                case PK_TYPE.PK_PVP:
                    page.pvpPage = HideFromPage("PVPPage");
                    break;
                case PK_TYPE.PK_BORDER_PVE:
                case PK_TYPE.PK_BORDER_PVP:
                    page.borderPage = HideFromPage("BorderlandsPage");
                    break;
                case PK_TYPE.PK_CAPTURE_CATCH:
                case PK_TYPE.PK_CAPTURE_RESCUE:
                    page.hWorkerPage = HideFromPage("HWorkerPage");
                    break;
                case PK_TYPE.PK_UNION_ROB:
                case PK_TYPE.PK_UNION_HARASS:
                    page.unionPage = HideFromPage("UnionPage");
                    break;
            }
            // Sum of the enemy forceLevel values, shown on the page as the enemy's strength.
            uint dwEnemyFight = 0;
            foreach (Troop troop in friendTroops)
            {
                page.AddCardsInfo(troop);
            }
            foreach (Troop troop in enemyTroops)
            {
                page.AddCardsInfo(troop);
                dwEnemyFight += troop.forceLevel;
            }
            page.InitCardEnemy();
            page.SetEnemyFight(dwEnemyFight);
        }

        /// <summary>
        /// 发起战斗的界面: 布阵时隐藏, 返回时由布阵界面重新打开; 同一战斗再次准备时它已隐藏, 沿用上次找到的
        /// </summary>
        GameObject HideFromPage(string strName)
        {
            GameObject go = CloverUtils.GetUIObjByName(strName);
            if (go)
            {
                fromPage = go;
                go.SetActive(false);
            }
            // The stored page is handed over only if its name matches, so a page stored for
            // another battle type yields null.
            return fromPage && fromPage.name == strName ? fromPage : null;
        }

        void Update()
        {
            // Outside BATTLE, including the LOADING frame that Game.ChangeRgn sets, the battle's
            // objects are destroyed once, and bOldScene is cleared so a prepared battle can start
            // in the next battle region.
            if (Game.GetInstance().GetGameState() != GameState.BATTLE)
            {
                if (bInScene)
                {
                    ClearTroops();
                }
                bOldScene = false;
                return;
            }
            // Begin clears bReady, so it runs once per InitTroop.
            if (bReady && !bOldScene)
            {
                Begin();
            }
            if (!init)
            {
                return;
            }
            // While the commander skill plays, only its controller advances: there is no XP gain,
            // no AI and no result countdown.
            if (bCommanderSkill)
            {
                commanderTroop.GetSkillController().UpdateTime();
                return;
            }

            // Adds dwXPV1 once per second of battle time; the timer resets to zero, so a frame
            // that ends at 1.03 s drops the extra 0.03 s.
            fXpTimer += Time.deltaTime;
            if (fXpTimer >= 1.0f)
            {
                fXpTimer = 0;
                ChangeXP(GlobalConfig.GetInstance().dwXPV1, true);
            }

            // 一回合: 按出手顺序驱动每支部队, 同一帧只有一支部队能出手
            ePauseType = BattlePauseType.BPT_UNKOWN;
            // A copy is iterated because RunAI can call UpdateOrderList and reorder orderList; the
            // new order applies from the next frame.
            byte[] order = orderList.ToArray();
            for (int i = 0; i < order.Length; i++)
            {
                GetTroopByID(order[i]).RunAI();
            }

            // CheckResult fires only on the frame the countdown crosses zero; each death restarts
            // it through UpdateCNMDDelyTime, so the check comes fEndDely seconds after the last
            // death.
            if (fCNMDDelyTime > 0)
            {
                fCNMDDelyTime -= Time.deltaTime;
                if (fCNMDDelyTime <= 0)
                {
                    CheckResult();
                }
            }
        }

        /// <summary>
        /// 进入战斗场景: 生成部队与战斗界面
        /// </summary>
        void Begin()
        {
            // Resets per-battle state; Update calls this once, when bReady is set and the state is
            // BATTLE.
            bReady = false;
            bInScene = true;
            CloseEmbattlePage();
            isWin = false;
            nResultFlag = 0;
            fXp = GlobalConfig.GetInstance().dwXPInit;
            fXpTimer = 0;
            fCNMDDelyTime = 0;
            resultPage = null;
            detailList.Clear();
            orderList.Clear();
            ePauseType = BattlePauseType.BPT_UNKOWN;
            EffectManager.GetInstance().isEnable = true;

            // The loaded battle scene's camera is found through Camera.main; without a
            // CameraController, OnCGEnd and BattleEnd skip the follow calls.
            sceneCamera = Camera.main;
            cameraController = sceneCamera ? sceneCamera.GetComponent<CameraController>() : null;

            // A skill ID of 0 means there is no commander skill: skillData stays null, so ChangeXP
            // and Bayonetta do nothing.
            int nSkillID = Game.GetInstance().mainShape.beyonetta.GetSkill();
            skillData = nSkillID != 0 ? SkillReader.GetInstance().GetSkillData(nSkillID) : null;
            battleUI = UIFactory.Creator<BattleMainUIPage>("UI/Battle/", "BattleMainUIPage", true, true, false);

            // Only friends get a slot in the battle UI; every troop gets an HP bar and an
            // orderList entry from PlaceTroop.
            int nIndex = 0;
            foreach (Troop troop in friendTroops)
            {
                PlaceTroop(troop);
                battleUI.AddTroop(nIndex++, troop);
            }
            foreach (Troop troop in enemyTroops)
            {
                PlaceTroop(troop);
            }
            // Adds nothing, but pushes the starting XP ratio to the UI.
            ChangeXP(0, true);

            cg = true;
            HeHeData hehe = Singleton<HeHeReader>.GetInstance().GetHeHeData(nDungeonID);
            // The opening dialogue plays only in normal dungeons whose entry has bStart, and only
            // when bFirstBlood or bFoceShow is set.
            if (pktype == PK_TYPE.PK_NORMAL && hehe != null && hehe.bStart && (bFirstBlood || hehe.bFoceShow))
            {
                HeHePage page = UIFactory.Creator<HeHePage>("UI/Battle/", "HeHePage", true, true, false);
                page.SetHeHeData(hehe.listContent_s);
                page.ShowPage(0.5f);
                // The fight then waits for OnHeHeEnd, which calls OnCGEnd.
                return;
            }
            OnCGEnd();
        }

        void PlaceTroop(Troop troop)
        {
            troop.Init();
            // Slots 1-9 form a 3x3 grid per side: column (nPos-1)%3 gives x of -10, 0 or 10, and
            // row (nPos-1)/3 (integer division) moves 10 back from the front line at 15, with
            // friends on negative z. For example, friend slot 5 gives x = 0 and z = -(15 + 10) =
            // -25; enemy embattleID 10 (slot 1) gives x = -10 and z = 15.
            int nPos = troop.friend ? troop.embattleID : troop.embattleID - 9;
            float z = fFront + (nPos - 1) / 3 * fSpace;
            troop.position = new Vector3(((nPos - 1) % 3 - 1) * fSpace, 0, troop.friend ? -z : z);
            troop.troopObj.transform.position = troop.position;
            troop.behaviour.SetInitPosition(troop.position);
            battleUI.AddHpBar(troop);
            orderList.Add(troop.embattleID);
        }

        /// <summary>
        /// 开场结束, 开战
        /// </summary>
        public void OnCGEnd()
        {
            // Reached from Begin or through OnHeHeEnd; init is set last, so Update only runs
            // rounds after the UI and the camera are set up.
            cg = false;
            battleUI.SetActiveDely();
            battleUI.Fight(1.0f);
            if (pktype == PK_TYPE.PK_BOSS)
            {
                battleUI.IHateBattle();
            }
            if (cameraController)
            {
                cameraController.FollowTroop(24.0f);
            }
            init = true;
        }

        public void OnHeHeEnd()
        {
            OnCGEnd();
        }

        public Troop GetTroopByID(byte id)
        {
            // Linear search over friends, then enemies; returns the first troop with that
            // embattleID, or null.
            foreach (Troop troop in AllTroops())
            {
                if (troop.embattleID == id)
                {
                    return troop;
                }
            }
            return null;
        }

        IEnumerable<Troop> AllTroops()
        {
            foreach (Troop troop in friendTroops)
            {
                yield return troop;
            }
            foreach (Troop troop in enemyTroops)
            {
                yield return troop;
            }
        }

        /// <summary>
        /// 出手的部队排到最后, 下一回合由其他部队先出手
        /// </summary>
        public void UpdateOrderList(byte id)
        {
            // Removes only the first occurrence; an ID that is not in the list is simply appended.
            orderList.Remove(id);
            orderList.Add(id);
        }

        public void Add2Detail(tagSkillResult skillResult)
        {
            detailList.Add(skillResult);
        }

        /// <summary>
        /// 有部队阵亡, 等死亡表现结束再判定胜负
        /// </summary>
        public void UpdateCNMDDelyTime()
        {
            // Restarts the wait rather than extending it: each death sets it back to fEndDely.
            fCNMDDelyTime = fEndDely;
        }

        void CheckResult()
        {
            bool bFriendAlive = HasLiveTroop(friendTroops);
            bool bEnemyAlive = HasLiveTroop(enemyTroops);
            // If both sides are dead the battle counts as a loss, since isWin takes bFriendAlive.
            if (bFriendAlive && bEnemyAlive)
            {
                return;
            }
            isWin = bFriendAlive;
            BattleEnd();
        }

        bool HasLiveTroop(List<Troop> list)
        {
            foreach (Troop troop in list)
            {
                if (!troop.IsDied())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 己方部队出手/受击积累指挥官XP
        /// </summary>
        public void ChangeXP(float fValue, bool friend)
        {
            // Enemy gains, and battles without a commander skill, leave XP untouched. The UI gets
            // a ratio: fXp 50 against skillData.xp 200 shows 0.25, and the ratio can pass 1
            // because fXp is not capped.
            if (!friend || skillData == null)
            {
                return;
            }
            fXp += fValue;
            battleUI.SetXp(fXp / skillData.xp);
        }

        /// <summary>
        /// 释放指挥官技能
        /// </summary>
        public void Bayonetta(int nType)
        {
            // 0: 指挥官技能 (援军技能未开放)
            if (nType != 0 || !init || bCommanderSkill || skillData == null || fXp < skillData.xp)
            {
                return;
            }
            // Spends one bar and keeps the surplus: fXp 130 with xp 100 leaves 30, shown as 0.3.
            fXp -= skillData.xp;
            battleUI.SetXp(fXp / skillData.xp);

            tagSkillResult skillResult = new tagSkillResult();
            skillResult.skillID = skillData.id;
            skillResult.type = skillData.type;
            uint dwMilitary = Game.GetInstance().mainShape.tagPFPty.dwMilitary;
            foreach (SkillData.subSkillData sub in skillData.subSkillList)
            {
                // Relies on the enum order: targets from STT_ENEMY_ANYONE to STT_ENEMY_NEAR hit
                // enemies and all others hit friends; every living troop on that side becomes a
                // target.
                bool bEnemy = sub.target >= BaseDef.TARGET_TYPE.STT_ENEMY_ANYONE && sub.target <= BaseDef.TARGET_TYPE.STT_ENEMY_NEAR;
                List<tagSkillTarget> targets = new List<tagSkillTarget>();
                foreach (Troop troop in bEnemy ? enemyTroops : friendTroops)
                {
                    if (!troop.IsDied())
                    {
                        tagSkillTarget target;
                        target.targetID = troop.embattleID;
                        // Buffs carry fValue2 as is; other effects scale with the player's
                        // military value, so dwMilitary 1000, fValue1 0.5 and fValue2 20 give 520.
                        // Both results are truncated to int.
                        target.value = sub.effectType == BaseDef.SKILL_EFFECT_TYPE.ET_BUFF ? (int)sub.fValue2 : (int)(dwMilitary * sub.fValue1 + sub.fValue2);
                        targets.Add(target);
                    }
                }
                skillResult.subSkillInfoList.Add(targets);
            }

            // From here Update only advances the commander skill until OnCommanderSkillComplete;
            // meanwhile troops are paused and the battle UI is hidden.
            bCommanderSkill = true;
            foreach (Troop troop in AllTroops())
            {
                troop.PauseAnim();
            }
            battleUI.gameObject.SetActive(false);
            // Spawns at GetCenter, the centre of the living friends, or at the origin if none are
            // alive.
            commanderTroop = new CommanderTroop(GetCenter(), 0, "Beyonetta/" + Game.GetInstance().mainShape.beyonetta.GetModelID() + "_D");
            commanderTroop.SetActive(true);
            commanderTroop.GetSkillController().Play(skillResult, true);
        }

        public void DestroyCommander()
        {
            // Only destroys the object; bCommanderSkill stays set until OnCommanderSkillComplete.
            commanderTroop.Destroy();
        }

        public void OnCommanderSkillComplete()
        {
            commanderTroop = null;
            bCommanderSkill = false;
        }

        public void PlayAllAnim()
        {
            foreach (Troop troop in AllTroops())
            {
                troop.PlayAnim();
            }
        }

        /// <summary>
        /// 镜头震动时部队齐射
        /// </summary>
        public void StartFire()
        {
            SetLiveTroopAnim(AnimName.Attack);
        }

        public void StopFire()
        {
            SetLiveTroopAnim(AnimName.Idle);
        }

        void SetLiveTroopAnim(AnimName aName)
        {
            foreach (Troop troop in AllTroops())
            {
                // Dead troops are skipped, and a troop already playing that animation is not
                // restarted.
                if (!troop.IsDied() && troop.GetPlayingAnim() != aName)
                {
                    troop.PlayAnim(aName);
                }
            }
        }

        /// <summary>
        /// 己方存活部队的中心, 没有时为零
        /// </summary>
        public Vector3 GetCenter()
        {
            return Center(friendTroops, true);
        }

        public Vector3 GetAllCenter()
        {
            return Center(AllTroops(), false);
        }

        /// <summary>
        /// Averages the positions of the counted troops: friends at (-10,0,-15) and (10,0,-25) give
        /// (0,0,-20). With no counted troop it returns Vector3.zero instead of dividing by zero.
        /// </summary>
        Vector3 Center(IEnumerable<Troop> list, bool bLiveOnly)
        {
            Vector3 sum = Vector3.zero;
            int nCount = 0;
            foreach (Troop troop in list)
            {
                if (!bLiveOnly || !troop.IsDied())
                {
                    sum += troop.position;
                    nCount++;
                }
            }
            return nCount > 0 ? sum / nCount : Vector3.zero;
        }

        /// <summary>
        /// 战斗异常: 按失败结束, 不再上报
        /// </summary>
        public void ForceEnd()
        {
            // isQuickResult makes BattleEnd skip Report, and BattleEnd resets it afterwards.
            isWin = false;
            isQuickResult = true;
            BattleEnd();
        }

        /// <summary>
        /// 战斗结束: 上报结果(服务器据此回复结算), 打开结算界面
        /// </summary>
        public void BattleEnd()
        {
            // Reached from CheckResult or ForceEnd; clearing init and bReady stops the rounds and
            // cancels a pending Begin.
            init = false;
            bReady = false;
            fCNMDDelyTime = 0;
            CloseEmbattlePage();
            Destroy(fromPage);  // 发起战斗的界面: 结算界面另开新的或回城
            foreach (Troop troop in AllTroops())
            {
                // Troops exist as scene objects only after Begin, hence the bInScene check; dead
                // troops are left as they are.
                if (bInScene && !troop.IsDied())
                {
                    troop.Finish();
                }
            }
            if (cameraController)
            {
                cameraController.SetFollowTroop(false);
            }
            if (battleUI)
            {
                battleUI.gameObject.SetActive(false);
            }
            if (!isQuickResult)
            {
                Report();
            }
            isQuickResult = false;
            if (pktype == PK_TYPE.PK_CAPTURE_CATCH || pktype == PK_TYPE.PK_CAPTURE_RESCUE)
            {
                // 抓捕/营救之后, 回城经领地界面回到苦力界面
                Singleton<BorderlandsReader>.GetInstance().isNeed2OpenKuli = true;
                // Game.OpenFlagPage reads this on the next main-city entry and clicks the main-UI
                // button of that name.
                Game.GetInstance().flagBattleFail = "LingDi";
            }
            else if (pktype == PK_TYPE.PK_BORDER_PVP || pktype == PK_TYPE.PK_BORDER_PVE)
            {
                // 边境掠夺/复仇之后, 回城经领地界面看结果
                Singleton<BorderlandsReader>.GetInstance().isRobWin = isWin;
                Game.GetInstance().flagBattleFail = "LingDi";
            }

            // A loss opens FailPage except in PVP. A normal-dungeon win creates a hidden result
            // page. Other wins return to the city after fEndDely, except PK_NULL, PVP and gate
            // wins, which open nothing here.
            if (!isWin && pktype != PK_TYPE.PK_PVP)
            {
                UIFactory.Creator<FailPage>("UI/Battle/", "FailPage", true, true, false).SetReward();
            }
            else if (isWin && pktype == PK_TYPE.PK_NORMAL)
            {
                // 结算数据由服务器的战斗结束消息填入
                resultPage = UIFactory.Creator<BattleResultPage>("UI/Battle/", "BattleResultPage", true, true, false);
                resultPage.gameObject.SetActive(false);
            }
            else if (isWin && pktype != PK_TYPE.PK_NULL && pktype != PK_TYPE.PK_PVP && pktype != PK_TYPE.PK_GATE)
            {
                // 没有结算界面的战斗, 稍后回城
                Invoke("Return2City", fEndDely);
            }
        }

        void Report()
        {
            NetManager net = NetManager.getInstance();
            // Boss and union-rob endings go through net.BattleEnd with the type instead of a
            // per-type command.
            switch (pktype)
            {
                case PK_TYPE.PK_NORMAL:
                    net.SendBattleResult((byte)(isWin ? 3 : 0));    // 状态: (2^0)通关 (2^1)胜利
                    break;
                case PK_TYPE.PK_PVP:
                    net.SendPVPDetail(isWin, (uint)Command.MSG_C2S_ASYN_BATTLE_ONCE);
                    break;
                case PK_TYPE.PK_GATE:
                    net.SendPVPDetail(isWin, (uint)Command.MSG_C2S_GATE_BATTLE_ONCE);
                    break;
                case PK_TYPE.PK_BORDER_PVE:
                    net.SendPVPDetail(isWin, (uint)Command.MSG_C2S_MANOR_BATTLE_VE_ONCE);
                    break;
                case PK_TYPE.PK_BORDER_PVP:
                    net.SendPVPDetail(isWin, (uint)Command.MSG_C2S_MANOR_BATTLE_VP_ONCE);
                    break;
                case PK_TYPE.PK_CAPTURE_CATCH:
                    net.SendPVPDetail(isWin, (uint)Command.MSG_C2S_CAPTURE_BATTLE_ONCE);
                    break;
                case PK_TYPE.PK_CAPTURE_RESCUE:
                    net.SendPVPDetail(isWin, (uint)Command.MSG_C2S_CAPTURE_RESCURE_ONCE);
                    break;
                case PK_TYPE.PK_UNION_HARASS:
                    net.SendPVPDetail(isWin, (uint)Command.MSG_C2S_UNION_HARASS_ONCE);
                    break;
                case PK_TYPE.PK_BOSS:
                case PK_TYPE.PK_UNION_ROB:
                    net.BattleEnd(pktype);
                    break;
            }
        }

        void Return2City()
        {
            // Cleared first, so a later BattleEnd or OpenEmbattlePage sees no battle type; region
            // ID 2 is passed as is.
            pktype = PK_TYPE.PK_NULL;
            Game.GetInstance().ChangeRgn(2);
        }

        /// <summary>
        /// 副本结算后更新副本进度
        /// </summary>
        public void UpdateDungeon()
        {
            // Returns early when no dungeon data was found for nDungeonID.
            if (currentDungeonData == null)
            {
                return;
            }
            currentDungeonData.DecreaseTimes();
            // Keeps the best star count: a stored 2 stays 2 after a 1-star clear and becomes 3
            // after a 3-star one.
            if (cStar > currentDungeonData.cState)
            {
                currentDungeonData.cState = cStar;
            }
            // Marks the dungeon as newly passed only on a bFirstBlood run that earned at least one
            // star.
            if (bFirstBlood && cStar > 0)
            {
                nCurrentPassDungeonID = nDungeonID;
            }
        }

        void ClearTroops()
        {
            // Called from InitTroop and when Update sees the state leave BATTLE; init is cleared
            // so no round runs on destroyed troops.
            bInScene = false;
            init = false;
            foreach (Troop troop in AllTroops())
            {
                DestroyTroop(troop);
            }
            friendTroops.Clear();
            enemyTroops.Clear();
            orderList.Clear();
            if (commanderTroop != null)
            {
                commanderTroop.Destroy();
                commanderTroop = null;
            }
            bCommanderSkill = false;
            if (battleUI)
            {
                Destroy(battleUI.gameObject);
            }
        }

        void DestroyTroop(Troop troop)
        {
            // Each unit's object is destroyed first, then the unit list is emptied and the troop
            // object destroyed.
            foreach (Unit unit in troop.GetUnitList())
            {
                Destroy(unit.unitObj);
            }
            troop.GetUnitList().Clear();
            if (troop.troopObj)
            {
                Destroy(troop.troopObj);
            }
        }
    }
}
