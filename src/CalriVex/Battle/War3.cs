/*
 * Drives the small troops on the union territory map. The constructor starts UpdateMini on the
 * Battlefield singleton. Each frame while bUpdate is set, UpdateMini resolves the Line0-Line3
 * route objects, runs every troop's AI and removes the troops queued by AddDeleteKey. The Go2
 * methods send a troop along one route with an arrival callback: the boss routes notify the
 * server, and reaching a rob or harass target sets up Battlefield for the union battle. Clear
 * stops the updates and destroys all troops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CalriVex
{
    /// <summary>
    /// 军团领地: the mini troops marching on the union map to the union boss, the world boss and other unions
    /// </summary>
    public class War3 : Singleton<War3>
    {
        public int baLower;                 // 军团Boss攻击次数下限
        public int baUpper;
        public float bgLower;               // 军团Boss出手时间下限
        public float bgUpper;
        public int spaLower;                // 军团骚扰攻击次数下限
        public int spaUpper;
        public float spgLower;              // 军团骚扰出手间隔下限
        public float spgUpper;

        public bool bUpdate;                // 领地界面打开时驱动小部队
        public Vector3 selfBossPos;         // 军团Boss当前位置
        public GameObject[] lines = new GameObject[4];  // 领地场景路线 Line0~Line3, 都从本军团出发: 0 世界Boss, 1 劫财, 2 骚扰, 3 军团Boss
        public Dictionary<int, MiniTroop> dicMini = new Dictionary<int, MiniTroop>();   // 其他成员的部队
        public List<MiniTroop> killList = new List<MiniTroop>();    // 等待被军团Boss消灭的部队
        public List<BaseDef.tagChat> unionChatList = new List<BaseDef.tagChat>();

        List<int> deleteKeys = new List<int>();
        int nIndexNo;

        public War3()
        {
            // War3 is not a MonoBehaviour, so its endless loop runs as a coroutine on the
            // Battlefield singleton's object.
            Battlefield.GetInstance().StartCoroutine(UpdateMini());
        }

        IEnumerator UpdateMini()
        {
            while (true)
            {
                if (bUpdate)
                {
                    FindLines();
                    foreach (MiniTroop troop in dicMini.Values)
                    {
                        troop.RunAI();
                    }
                    // Removal waits until after the loop because changing dicMini while
                    // enumerating its Values throws.
                    foreach (int key in deleteKeys)
                    {
                        dicMini.Remove(key);
                    }
                    deleteKeys.Clear();
                }
                yield return null;
            }
        }

        public void FindLines()
        {
            for (int i = 0; i < lines.Length; i++)
            {
                // Only missing entries are looked up; a destroyed scene object compares equal to
                // null in Unity, so the lines are found again after the scene is reloaded.
                if (lines[i] == null)
                {
                    lines[i] = GameObject.Find("Line" + i);
                }
            }
        }

        Vector3 LineEnd(int nLine)
        {
            Transform line = lines[nLine].transform;
            // The end of a route is its last child, or the route object itself if it has no
            // children.
            return line.childCount > 0 ? line.GetChild(line.childCount - 1).position : line.position;
        }

        public void AddDeleteKey(int key)
        {
            deleteKeys.Add(key);
        }

        /// <summary>
        /// 领地路线上的随机一点
        /// </summary>
        public Vector3 GetRndPos()
        {
            Transform line = lines[Random.Range(0, 3)].transform;
            return line.GetChild(Random.Range(0, line.childCount)).position;
        }

        public void ResetSelfBossPos()
        {
            FindLines();
            selfBossPos = lines[3].transform.GetChild(0).position;
        }

        /// <summary>
        /// 自己的出战部队, 从本军团出发
        /// </summary>
        public MiniTroop AddMainTroop()
        {
            FindLines();
            MiniTroop troop = new MiniTroop(lines[0].transform.GetChild(0).position);
            troop.friend = true;
            foreach (TroopSelf self in Game.GetInstance().mainShape.GetFilterTroopList(BaseDef.TROOP_BASEFILTER.FILTER_FIGHT, BaseDef.TROOP_TYPE.TYPE_ALL))
            {
                troop.AddUnit(self);
            }
            return troop;
        }

        /// <summary>
        /// 其他成员出战的部队: Boss战时去打军团Boss, 否则在领地上走动
        /// </summary>
        public void AddNewPlayerTroopData(PlayerTroopData td)
        {
            // Ignored while the territory map is not driving troops.
            if (!bUpdate)
            {
                return;
            }
            FindLines();
            MiniTroop troop = new MiniTroop(GetRndPos());
            troop.friend = true;
            foreach (var kvp in td.armyDic)
            {
                for (int i = 0; i < kvp.Value; i++)
                {
                    // Each army entry adds kvp.Value units of that type, numbered 1, 2, 3 and so
                    // on in the order they are added.
                    troop.AddUnit(kvp.Key, (byte)(troop.GetUnitList().Count + 1));
                }
            }
            // Keys come from a counter that Clear does not reset, so they do not repeat.
            troop.indexNo = nIndexNo++;
            if (Singleton<UnionDataReader>.GetInstance().sBossState == 1)
            {
                troop.SetAutoWay(selfBossPos, lines[3], Vector3.zero, 0, 1);
            }
            else
            {
                troop.SetAutoWay(Vector3.zero, null, Vector3.zero, 0, 2);
            }
            dicMini.Add(troop.indexNo, troop);
        }

        /// <summary>
        /// 攻打军团Boss: 出发时开战, 攻击结束时结束
        /// </summary>
        public void Go2FightSelfBoss(MiniTroop troop, int type)
        {
            // The begin message goes out at departure; OnSelfBossEnd sends the end message when
            // the troop's callback fires.
            NetManager.getInstance().UnionSelfBossBattleBegin();
            troop.SetAutoWay(selfBossPos, lines[3], Vector3.zero, (byte)type, 1, OnSelfBossEnd);
        }

        void OnSelfBossEnd(byte battleState)
        {
            NetManager.getInstance().UnionSelfBossBattleEnd();
        }

        /// <summary>
        /// 攻打世界Boss, bSelf: 自己的部队向服务器开战
        /// </summary>
        public void Go2FightWorldBoss(MiniTroop troop, int type, bool bSelf)
        {
            if (bSelf)
            {
                NetManager.getInstance().UnionWorldBossBattleBegin();
            }
            troop.SetAutoWay(LineEnd(0), lines[0], Vector3.zero, (byte)type, 1);
        }

        /// <summary>
        /// 劫财(1)/骚扰(2)目标军团: 到达后准备战斗
        /// </summary>
        public void Go2Rob(MiniTroop troop, int type)
        {
            // type doubles as the line index: 1 is the rob route and 2 the harass route.
            troop.SetAutoWay(LineEnd(type), lines[type], Vector3.zero, (byte)type, 2, OnRobArrive);
        }

        void OnRobArrive(byte battleState)
        {
            Battlefield battle = Battlefield.GetInstance();
            battle.SetSceneID(Singleton<SceneManager>.GetInstance().GetRandomBattleScene());
            battle.SetDungeonID(-1);
            System.Guid tagGuid = Singleton<UnionDataReader>.GetInstance().tagRobGuid;
            // battleState 1 means rob and anything else means harass; either way, Battlefield gets
            // a random battle scene and no dungeon before the server message is sent.
            if (battleState == 1)
            {
                battle.pktype = Battlefield.PK_TYPE.PK_UNION_ROB;
                NetManager.getInstance().Ready4RobTagUnion(tagGuid);
            }
            else
            {
                battle.pktype = Battlefield.PK_TYPE.PK_UNION_HARASS;
                NetManager.getInstance().Went2Harass(tagGuid);
            }
        }

        public void Clear()
        {
            // Stops UpdateMini's work before the troops are destroyed.
            bUpdate = false;
            foreach (MiniTroop troop in dicMini.Values)
            {
                troop.DestroyTroop();
            }
            dicMini.Clear();
            deleteKeys.Clear();
            killList.Clear();
        }
    }
}
