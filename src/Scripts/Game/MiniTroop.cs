/*
 * Drives a small group of units that walk a waypoint path as one troop, play skill effects near
 * its end, and then either remove themselves or wait in war3.killList. The constructor and AddUnit
 * build a root GameObject with unit models laid out on a 3x3 grid, and one of the two SetAutoWay
 * overloads fills autoWay and the first target. Per frame (both loops accumulate Time.deltaTime)
 * the caller runs either RunAI, which moves every live unit and attacks through Atk, or
 * RunAI4SelfBoss, which moves only the first unit and plays out queued kills. Both loops share
 * target, stepIndex, fMoveSpeed and fTimer, and Swerve runs before movement so units translate
 * along their updated facing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalriVex
{
    public class MiniTroop : Troop
    {
        const float fMaxSpeed = 5.0f;
        /// <summary>
        /// Compared with squared distances, so 9 means arriving within 3 units of a waypoint.
        /// </summary>
        const float minEDis = 9f;

        /// <summary>
        /// Waypoints in travel order; stepIndex indexes the one currently targeted, and the last
        /// entry is the attack point or the exit point.
        /// </summary>
        public List<Vector3> autoWay;
        /// <summary>
        /// Key passed to war3.AddDeleteKey when the troop is destroyed with battleState 0.
        /// </summary>
        public int indexNo;

        float fMoveSpeed;
        float fAtkDist;
        public Vector3 target;
        public GameObject buffEffect;
        float sTimer;
        AnimName playingAnim;
        SkillController controller;
        War3 war3;
        /// <summary>
        /// Seconds since the last skill was played; advanced by RunAI and RunAI4SelfBoss and reset
        /// on each attack.
        /// </summary>
        float fTimer;
        /// <summary>
        /// attLower and attUpper bound the random number of attack rounds before the troop ends,
        /// and atgLower and atgUpper bound the random seconds between rounds; SetSelfAttData may
        /// overwrite all four.
        /// </summary>
        int attLower = 12;
        int attUpper = 25;
        /// <summary>
        /// Attack rounds played so far; Atk ends the troop once this passes a random draw from the
        /// att bounds.
        /// </summary>
        int showTimes;
        float atgLower = 1f;
        float atgUpper = 3f;
        public bool isRobot;
        public bool underCommand;
        /// <summary>
        /// When true, Atk never queues the troop in war3.killList and destroys it directly instead.
        /// </summary>
        bool bAdd2Kill;
        TroopState eArmyState;
        /// <summary>
        /// Whether the last waypoint is a point to attack from (true) or an exit point where the
        /// troop destroys itself (false).
        /// </summary>
        bool bFixTarget;
        public delegate void OnAtkTarget(byte battleState);
        OnAtkTarget atkCallback;
        /// <summary>
        /// Stays 0xff until SetAutoWay supplies a state; only 0 makes DestroyTroop report indexNo
        /// to war3.
        /// </summary>
        byte battleState;

        int stepIndex;

        public MiniTroop(Vector3 pos)
            :base(Guid.Empty)
        {
            this.target = Vector3.zero;
            playingAnim = AnimName.Idle;
            controller = new SkillController(this);
            tac = new TroopAnimController(this);
            this.troopObj = new GameObject();
            this.troopObj.transform.position = pos;
            position = pos;
            this.war3 = Singleton<War3>.GetInstance();
            battleState = 0xff;
            eArmyState = TroopState.FREE;
            // The int overload of Random.Range excludes the upper bound, giving 100 to 154. Since
            // this is compared with a squared distance, attacks start within roughly 10 to 12.4
            // units.
            fAtkDist = UnityEngine.Random.Range(100, 155);
            autoWay = new List<Vector3>();
            stepIndex = 0;
            buffEffect = null;
            // When sBossState is 0 at creation, bAdd2Kill is preset, so Atk destroys the troop
            // rather than queuing it.
            if(UnionDataReader.GetInstance().sBossState == 0)
            {
                bAdd2Kill = true;
            }
        }

        /// <summary>
        /// Builds a one-count Troop for the army ID via InitArmyData and adds it through
        /// AddUnit(Troop).
        /// </summary>
        public void AddUnit(ushort wArmyID, byte cEmbattleID)
        {
            Troop troop = new Troop(Guid.Empty);
            troop.InitArmyData(wArmyID, 1, false);
            AddUnit(troop);
        }

        /// <summary>
        /// Instantiates one unit's model under troopObj at its grid slot, using a material chosen
        /// by friend or foe, then adds a shadow and starts the idle animation.
        /// </summary>
        public void AddUnit(Troop troop)
        {
            string unitUrl = troop.armyData.strModelID;
            DeifyAnimation.GetInstance().Convert(unitUrl, 0.03f);
            // Example: a model ID "Unit/Foo" loads "Unit/Materials/Foo_D_1" for a friendly troop
            // and "Unit/Materials/Foo_D_2" otherwise.
            string matUrl = unitUrl.Replace("Unit/", "Unit/Materials/") + "_D_" + (troop.friend ? "1" : "2");
            Material mat = ResourcesManager.GetInstance().Load(matUrl, typeof(Material)) as Material;
            
            Unit unit = new Unit(unitUrl, mat, troop);
            unit.unitObj.transform.parent = troopObj.transform;
            unit.unitObj.transform.localPosition = EmbattleID2Local(troop.embattleID);
            if (troop.armyData.wType != 1) //小兵和侠客调整大小
            {
                unit.unitObj.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
            }
            
            troopOtherData = TroopDataReader.GetInstance().GetTroopOtherData(unitUrl);
            // On missing data the unit object is already parented to troopObj but never enters
            // unitList. Movement, swerving and attacks therefore ignore it, while DestroyTroop
            // still removes it along with troopObj.
            if (troopOtherData == null)
            {
                Debug.LogError(troop.armyData.strModelID + "部队ID的TroopOtherData为空");
                return;
            }
            GameObject shadow = ResourcesManager.GetInstance().Load("FX_Prefab/shadow_" + troopOtherData.cShadowType + "_lingdi") as GameObject;
            shadow = GameObject.Instantiate(shadow) as GameObject;
            shadow.transform.parent = unit.unitObj.transform;
            shadow.transform.localPosition = new Vector3(0, 0.04f, 0);
            this.unitList.Add(unit);
            unit.PlayAnim(AnimName.Idle);
        }

        /// <summary>
        /// Destroys every unit object and the root object. war3 is told to drop indexNo only when
        /// the troop was launched with battleState 0.
        /// </summary>
        public void DestroyTroop()
        {
            if (battleState == 0)
            {
                war3.AddDeleteKey(this.indexNo);
            }
            for (int i = 0; i < unitList.Count; i++)
			{
                UnityEngine.GameObject.Destroy(unitList[i].unitObj);
			}
            UnityEngine.GameObject.Destroy(troopObj);
            unitList.Clear();
        }

        /// <summary>
        /// Maps slot 1 to 9 to a local offset on a 3x3 grid spaced 1.5 apart and centred on the
        /// troop: slot 1 gives (-1.5,0,-1.5), slot 5 gives (0,0,0) and slot 6 gives (1.5,0,0).
        /// Values outside 1 to 9 are not clamped; slot 0 yields (-3,0,-1.5) because C# division
        /// truncates toward zero.
        /// </summary>
        private Vector3 EmbattleID2Local(byte cPos)
        {//服务器站位为列优先 1～9
            int rowsIndex = (cPos - 1) / 3;
            int columnIndex = (cPos - 1) % 3;//转行优先的 0～8 
            const float space = 1.5f;
            return new Vector3( columnIndex-1, 0, rowsIndex-1 ) * space;
        }

        /// <summary>
        /// Resets the path and attack settings for a new run. Without a line it picks random wander
        /// points. With a line it walks the line's children up to the one nearest the goal, then
        /// goes on to preTarget and tagPos.
        /// </summary>
        public void SetAutoWay(Vector3 tagPos, GameObject line, Vector3 preTarget, byte state, byte type, OnAtkTarget callback = null)
        {
            battleState = state;
            this.atkCallback = callback;
            autoWay.Clear();
            SetSelfAttData(type);
            if (line == null)
            {
                // Random.Range(0,2) returns 0 or 1, so a random wanderer has an even chance of
                // attacking at its last point or walking off and destroying itself.
                bFixTarget = UnityEngine.Random.Range(0, 2) == 0 ? false : true;
                // The int range excludes 8, so this gives 3 to 7 random points.
                var count = UnityEngine.Random.Range(3, 8);
                for (int i = 0; i < count; i++)
                {
                    Vector3 point = war3.GetRndPos();
                    autoWay.Add(point);
                }
            }
            else
            {
                bFixTarget = true;
                // Vector3.zero means no preTarget, so the nearest line point is measured from
                // tagPos instead.
                Vector3 tPoint = tagPos;
                if (preTarget != Vector3.zero)
                {
                    tPoint = preTarget;
                }
                //寻找最近的下标
                int nearIndex = 0;
                float compareDis = float.PositiveInfinity;
                int childCount = line.transform.childCount;
                for (int i = 0; i < childCount; i++)
                {
                    // Children are looked up by name, so the line needs children named "0" through
                    // childCount-1; a missing name makes Find return null and .gameObject throw.
                    GameObject child = line.transform.Find(i.ToString()).gameObject;
                    Vector3 childPos = child.transform.position;
                    float temp = Vector3.SqrMagnitude(tPoint - childPos);
                    if (compareDis > temp)
                    {
                        compareDis = temp;
                        nearIndex = i;
                    }
                }
                //做路径
                GameObject ms = line.transform.Find(nearIndex.ToString()).gameObject;
                Vector3 nPos = ms.transform.position;
                autoWay.Add(nPos);
                // Earlier children are inserted at the front in descending order, so the path
                // starts at child 0. Example: nearest child 2 gives child 0, child 1, child 2,
                // then preTarget if set, then tagPos.
                if (nearIndex > 0)
                {
                    for (int i = nearIndex - 1; i >= 0; i--)
                    {
                        Vector3 pos = line.transform.Find(i.ToString()).position;
                        autoWay.Insert(0, pos);
                    }
                }
                if (preTarget != Vector3.zero)
                {
                    autoWay.Add(preTarget);
                }
                autoWay.Add(tagPos);
            }
            // Starts at full speed toward autoWay[0]. The list always has an entry here: at least
            // three random points, or the nearest child plus tagPos.
            SetTarget(autoWay[0]);
        }

        /// <summary>
        /// Types 1 and 2 load war3's bounds for attack rounds and delays. Any other type keeps the
        /// current bounds, which are 12 to 25 rounds and 1 to 3 seconds unless an earlier call
        /// changed them.
        /// </summary>
        private void SetSelfAttData(byte type)
        {
            if (type == 1)//攻击自己的
            {
                this.attLower = war3.baLower;
                this.attUpper = war3.baUpper;
                this.atgLower = war3.bgLower;
                this.atgUpper = war3.bgUpper;
            }
            else if (type == 2)//攻击对方的
            {
                this.attLower = war3.spaLower;
                this.attUpper = war3.spaUpper;
                this.atgLower = war3.spgLower;
                this.atgUpper = war3.spgUpper;
            }
        }

        /// <summary>
        /// Sets up the boss path from war3.lines[3], taking children in transform order from index
        /// onward, with -1 counting as 0. index must be below the child count because autoWay[0] is
        /// read. Speed is zeroed so UnionSelfBossUpdateMove derives it from the total time span.
        /// </summary>
        public void SetAutoWay(int index)
        {
            autoWay.Clear();
            GameObject line = war3.lines[3];
            if (index == -1)
            {
                index = 0;
            }
            int childCount = line.transform.childCount;
            for (int i = index; i < childCount; i++)
            {
                Vector3 pos = line.transform.GetChild(i).position;
                autoWay.Add(pos);
            }
            bFixTarget = true;
            UnionDataReader.GetInstance().SetTotalTimeSpan();
            target = autoWay[0];
            fMoveSpeed = 0;
        }

        public void SetTarget(Vector3 vec)
        {
            target = vec;
            fMoveSpeed = fMaxSpeed;
        }

        /// <summary>
        /// Per-frame update for the boss path: face the target, advance skill timers, move the lead
        /// unit and play out at most one queued kill.
        /// </summary>
        public void RunAI4SelfBoss()
        {
            Swerve();
            controller.UpdateTime();
            fTimer += Time.deltaTime;

            UnionSelfBossUpdateMove();

            ShowKill();
        }

        private void ShowKill()
        {
            sTimer += Time.deltaTime;
            // The threshold is redrawn every frame, so a kill fires on the first frame whose draw
            // falls below sTimer, somewhere between 0.5 and 2.5 seconds after the last one.
            if (sTimer > UnityEngine.Random.Range(0.5f, 2.5f))
            {
                sTimer = 0;
                if (war3.killList.Count > 0)
                {
                    // Needs at least one unit. The effect uses the first unit's XP skill aimed at
                    // the queued troop, which is then destroyed and dequeued.
                    int uSkillId = this.unitList[0].parent.armyData.nXpSkillID;
                    controller.Play(uSkillId, war3.killList[0].position);
                    war3.killList[0].DestroyTroop();
                    war3.killList.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// Moves only the lead unit. Unlike UpdateMove, the leg speed comes from UnionDataReader's
        /// total time span, and movement halts whenever sBossState is 0.
        /// </summary>
        private void UnionSelfBossUpdateMove()
        {
            if (stepIndex < autoWay.Count - 1)
            {
                if (Vector3.SqrMagnitude(position - target) < minEDis)
                {
                    target = autoWay[++stepIndex];
                    eArmyState = TroopState.FREE;//进入状态
                }
                else if (fMoveSpeed == 0)
                {
                    // Speed is computed only while it is 0. The leg runs from war3.selfBossPos
                    // (first leg) or from the previous waypoint to the current one, and one tenth
                    // of the total span is its duration. Example: a 20-unit leg with a 50-second
                    // span takes 5 seconds, so the speed is 4.
                    Vector3 start;
                    if (stepIndex == 0)
                    {
                        start = war3.selfBossPos;
                    }
                    else
                    {
                        start = autoWay[stepIndex - 1];
                    }
                    Vector3 end = autoWay[stepIndex];
                    float fDistance = Vector3.Distance(start, end);
                    float frontToBack = (float)UnionDataReader.GetInstance().totalTimeSpan.TotalSeconds / 10;
                    float fSpeed = fDistance / frontToBack;
                    fMoveSpeed = fSpeed;
                }
            }
            else if (bFixTarget)
            {
                // Within fAtkDist of the last point, it plays the first unit's XP skill after a
                // random 0.5 to 3.5 second wait and stops running, but does not end the troop
                // here.
                if (Vector3.SqrMagnitude(position - target) < fAtkDist)
                {
                    if (fTimer > UnityEngine.Random.Range(0.5f, 3.5f) && unitList.Count>0)
                    {
                        fTimer = 0;
                        int uSkillId = this.unitList[0].parent.armyData.nXpSkillID;
                        controller.Play(uSkillId, target);
                    }
                    if (fMoveSpeed != 0)
                    {
                        fMoveSpeed = 0;
                        PlayAnim(AnimName.Idle);
                    }
                }
            }
            // Applied after the branches above, so it overrides any speed they set this frame.
            if (UnionDataReader.GetInstance().sBossState == 0)
            {
                fMoveSpeed = 0;
            }
            if (fMoveSpeed == 0)
            {
                return;
            }
            if (playingAnim != AnimName.Run)
            {
                PlayAnim(AnimName.Run);
            }
            Vector3 maxPos = position;
            Vector3 minPos = maxPos;
            Boolean isFirst = true;

            // Only unitList[0] moves; a dead lead unit returns before position is updated.
            Unit unit = unitList[0];
            if (unit.IsDied())
            {
                return;
            }
            unit.unitObj.transform.Translate(unit.unitObj.transform.forward * Time.deltaTime * fMoveSpeed, Space.World);
            unit.unitObj.transform.position = CloverUtils.ClampToTerrain(unit.unitObj.transform.position) + Vector3.up * 0.05f;
            // isFirst is always true here, so minPos and maxPos both start at the unit's position
            // and the tests below leave them equal. position therefore becomes the lead unit's
            // clamped position.
            if (isFirst)
            {
                isFirst = false;
                maxPos = unit.unitObj.transform.position;
                minPos = maxPos;
            }
            Vector3 unitPos = unit.unitObj.transform.position;
            if (unitPos.x > minPos.x)
            {
                minPos.x = unitPos.x;
            }
            else if (unitPos.x < maxPos.x)
            {
                maxPos.x = unitPos.x;
            }
            if (unitPos.z < minPos.z)
            {
                minPos.z = unitPos.z;
            }
            else if (unitPos.z > maxPos.z)
            {
                maxPos.z = unitPos.z;
            }
            Vector3 distance = maxPos - minPos;
            position = minPos + distance / 2;
        }

        public void RunAI()
        {
            UpdateMove();
            controller.UpdateTime();
            fTimer += Time.deltaTime;
        }

        /// <summary>
        /// Plays one attack round each time fTimer passes a random delay within the atg bounds,
        /// using a random unit's XP skill at pos. Ends the troop once enough rounds have passed.
        /// </summary>
        private void Atk(Vector3 pos)
        {

            if (fTimer > UnityEngine.Random.Range(atgLower, atgUpper) && unitList.Count >0)
            {
                fTimer = 0;
                this.target = pos;
                ArmyData data = unitList[UnityEngine.Random.Range(0, unitList.Count)].parent.armyData;
                // 擂台 没攻击动作 暂时先不显示 战术技巧 3320-3325
                if (data.wArmyID < 3320 || data.wArmyID > 3325)
                {
                    int uSkillId = data.nXpSkillID;
                    controller.Play(uSkillId, pos);
                }
                // Rounds are counted even for army IDs whose skill is not played.
                showTimes++;
            }
            // Int Random.Range excludes attUpper and is redrawn each frame. With bounds 12 and 25,
            // the troop can end once showTimes reaches 13 and always ends once it reaches 25.
            if (showTimes > UnityEngine.Random.Range(attLower, attUpper))
            {
                if (atkCallback != null)
                {
                    atkCallback(battleState);
                    // Cleared after the call so the callback fires at most once per SetAutoWay.
                    atkCallback = null;
                }
                // While the boss state is 1, the troop is queued once in war3.killList for
                // ShowKill to play out; otherwise it is destroyed now.
                if (!bAdd2Kill && UnionDataReader.GetInstance().sBossState == 1)
                {
                    bAdd2Kill = true;
                    war3.killList.Add(this);
                }
                else
                {
                    this.DestroyTroop();
                }
            }
        }

        /// <summary>
        /// Advances through waypoints on arriving within 3 units. At the last one it either attacks
        /// from within fAtkDist (bFixTarget) or stops and destroys the troop.
        /// </summary>
        private void UpdateMove()
        {
            Swerve();
            if (stepIndex < autoWay.Count - 1)
            {
                if (Vector3.SqrMagnitude(position - target) < minEDis)
                {
                    SetTarget(autoWay[++stepIndex]);
                    eArmyState = TroopState.FREE;//进入状态
                }
            }
            else if (bFixTarget)
            {
                if (Vector3.SqrMagnitude(position - target) < fAtkDist)
                {
                    Atk(target);
                    if (fMoveSpeed != 0)
                    {
                        fMoveSpeed = 0;
                        PlayAnim(AnimName.Idle);
                    }
                }
            }
            else if (Vector3.SqrMagnitude(position - target) < minEDis)
            {
                // Speed is zeroed before DestroyTroop, so the early return below skips the unit
                // objects just destroyed.
                fMoveSpeed = 0;
                PlayAnim(AnimName.Idle);
                DestroyTroop();
            }
            

            if (fMoveSpeed == 0)
            {
                return;
            }
            if (playingAnim != AnimName.Run)
            {
                PlayAnim(AnimName.Run);
            }
            Vector3 maxPos = position;
            Vector3 minPos = maxPos;
            Boolean isFirst = true;

            foreach (Unit unit in unitList)
            {
                if (unit.IsDied())
                {
                    continue;
                }
                // Each live unit moves along its own forward and is placed at
                // CloverUtils.ClampToTerrain of its new position, plus 0.05 up.
                unit.unitObj.transform.Translate(unit.unitObj.transform.forward * Time.deltaTime * fMoveSpeed, Space.World);
                unit.unitObj.transform.position = CloverUtils.ClampToTerrain(unit.unitObj.transform.position) + Vector3.up * 0.05f;
                if (isFirst)
                {
                    isFirst = false;
                    maxPos = unit.unitObj.transform.position;
                    minPos = maxPos;
                }
                Vector3 unitPos = unit.unitObj.transform.position;
                if (unitPos.x > minPos.x)
                {
                    minPos.x = unitPos.x;
                }
                else if (unitPos.x < maxPos.x)
                {
                    maxPos.x = unitPos.x;
                }
                if (unitPos.z < minPos.z)
                {
                    minPos.z = unitPos.z;
                }
                else if (unitPos.z > maxPos.z)
                {
                    maxPos.z = unitPos.z;
                }
            }

            // position, which all distance checks use, becomes the midpoint of the tracked minPos
            // and maxPos, and any buff effect follows it.
            Vector3 distance = maxPos - minPos;
            position = minPos + distance / 2;
            if(buffEffect != null)
            {
                buffEffect.transform.position = position;
            }
        }

        /// <summary>
        /// Turns every unit to face target on the ground plane, and a zero target stops movement.
        /// When position already matches target in x and z, the direction normalizes to zero,
        /// forward becomes zero and no rotation is applied.
        /// </summary>
        private void Swerve()
        {
            if (target == Vector3.zero)
            {
                fMoveSpeed = 0;
                return;
            }
            Vector3 dir = target - position;
            dir.y = 0;
            dir.Normalize();
            forward = dir;
            Quaternion rotate = Quaternion.identity;
            if (dir != Vector3.zero)
            {
                rotate = Quaternion.LookRotation(dir);
                for(int i=0 ; i< unitList.Count ; i++)
                {
                    unitList[i].Swerve(rotate);
                }
            }
        }
    }
}
