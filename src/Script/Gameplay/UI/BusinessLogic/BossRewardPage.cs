/*
 * Shows a boss reward list for one reward type, damage or attempts, and lets the player claim
 * rewards that have been reached. Init reads the reward table for the type and the boss damage
 * list from the quest state. It then builds one row per reward key in FillGrid. UpdateView marks
 * each row as claimable, claimed or not reached by comparing progress with the row name and a
 * claimed-bit mask. Claim clicks send a request through NetManager and play the claim effect
 * locally, and Close destroys the rows.
 */
using UnityEngine;
using System.Collections.Generic;
using BaseDef;

namespace CalriVex
{
    public class BossRewardPage
    {
        GameObject uiPage;
        UIGrid grid;

        /// <summary>
        /// Damage entries of the current boss; their sum is the damage progress and their count is
        /// the attempt progress.
        /// </summary>
        List<uint> listHurt;

        BaseDef.BOSSREWARD_TYPE type;
        /// <summary>
        /// Reward key to reward items; each key becomes a row whose GameObject name is the key, and
        /// that name is parsed back as the threshold and as the claim argument.
        /// </summary>
        Dictionary<uint, List<RewardData>> dicReward;
        UIDataManager textManager;

        /// <summary>
        /// Name of the highlighted row, empty when none; OnSelected uses it to turn the previous
        /// highlight off.
        /// </summary>
        string curSeleName = "";

        /// <summary>
        /// Claim and error sounds, put on each row's claim button in UpdateView depending on
        /// whether it can be claimed.
        /// </summary>
        AudioClip lingqu = null;
        AudioClip cuowuTS = null;

        public BossRewardPage()
        {
            textManager = new UIDataManager();
            type = BOSSREWARD_TYPE.BR_NONE;
            dicReward = new Dictionary<uint, List<RewardData>>();
        }

        /// <summary>
        /// Sets the grid, damage list and reward data that UpdateView reads, so it must run first;
        /// it ends by filling the grid and showing the page.
        /// </summary>
        public void Init(GameObject rewardPage, BOSSREWARD_TYPE type)
        {
            textManager.InitText(rewardPage);
            uiPage = rewardPage;
            this.type = type;
            LoadAudioClip();
            dicReward = Singleton<BossRewardReader>.GetInstance().GetTargetRewardData(type);
            grid = uiPage.transform.Find("Listiew/Grid").gameObject.GetComponent<UIGrid>();
            listHurt = QuestManager.GetInstance().stBoss.listHurt;

            if (type == BOSSREWARD_TYPE.BR_HURT)
            {
                uiPage.transform.Find("Label001").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, 835);
            }
            else if (type == BOSSREWARD_TYPE.BR_TIMES)
            {
                uiPage.transform.Find("Label001").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, 836);
            }
            else
            {
                uiPage.transform.Find("Label001").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, 837);
            }      
            UIEventListener.Get(uiPage.transform.Find("Close").gameObject).onClick = OnClick;

            FillGrid();
            uiPage.SetActive(true);
        }

        /// <summary>
        /// Destroys every row so a later Init does not add a second set of rows to the grid.
        /// </summary>
        void CleanUpGrid()
        {
            for (int i = 0; i < grid.transform.childCount; i++)
            {
                GameObject.Destroy(grid.transform.GetChild(i).gameObject);
            }
        }

        void LoadAudioClip()
        {
            lingqu = ResourcesManager.GetInstance().Load("Audio/lingqu") as AudioClip;
            cuowuTS = ResourcesManager.GetInstance().Load("Audio/cuowuTS") as AudioClip;
        }

        void FillGrid()
        {
            foreach (var item in dicReward)
            {
                // ItemLine   
                GameObject line = ResourcesManager.GetInstance().Load("UI/Activity/RewardItem") as GameObject;              
                if (item.Value != null)
                {
                    textManager.InitText(line);
                    line = NGUITools.AddChild(grid.gameObject, line);
                    // The row name carries the reward key; UpdateView and OnClick parse it back as
                    // a number.
                    line.name = item.Key.ToString();
                    UIEventListener.Get(line).onClick = OnSelected;
                    FillSingleItem(line, item.Value);
                }        
            }
            grid.repositionNow = true;
            UpdateView();
        }

        /// <summary>
        /// The heading shows the row key in a format string chosen by type; up to three item slots
        /// show icon and count, slots past the list length are hidden, and items after the third
        /// are not shown.
        /// </summary>
        void FillSingleItem(GameObject line, List<RewardData> list)
        {     
            uint hurt = 822;
            if (type == BOSSREWARD_TYPE.BR_HURT)
            {
                hurt = 823;
            }
            UILabel label = line.transform.Find("Label1").GetComponent<UILabel>();
            label.text = string.Format(StringUtil.GetInstance().GetString(14, hurt),line.name);
          
            for (int i = 0; i < 3; i++)
            {
                if (i < list.Count)
                {
                    Goods goods = GoodsReader.GetInstance().FindGoods(list[i].goodsID);
                    UISprite icon = line.transform.Find("Items/I" + i).GetComponent<UISprite>();
                    UILabel text = icon.gameObject.transform.GetChild(0).GetComponent<UILabel>();
                    icon.spriteName = goods.strImage;               
                    text.text = CloverUtils.FormatShow(list[i].count);
                    text.gameObject.name = goods.dwIndex.ToString();
                    UIEventListener.Get(icon.gameObject).onClick = CloverUtils.OnClick4Item;
                }
                else
                {
                    line.transform.Find("Items/I" + i).gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Sets each row's claim button from progress and the claimed mask, then tells the boss
        /// page, when it exists, whether anything can be claimed.
        /// </summary>
        public void UpdateView()
        {
            GameObject bossPage = CloverUtils.GetUIObjByName("BossPage");
            bool isHaveReward = false;
            uint shanghaiTotal = (uint)listHurt.Count;
            uint hurtTotal = GetTotalDamage(listHurt);
            ushort hurtReward = QuestManager.GetInstance().stBoss.nHurtGot;
            // Damage type compares the summed damage and attempts type the number of entries: for
            // entries {100, 250} progress is 350 for damage and 2 for attempts.
            uint compareNum = hurtTotal;

            if (type == BOSSREWARD_TYPE.BR_TIMES)
            {
                hurtReward = QuestManager.GetInstance().stBoss.nTimesGot;
                compareNum = shanghaiTotal;
            }
            // Row index i is matched to bit i of the claimed mask, so this relies on rows keeping
            // the order they were added in.
            for (int i = 0; i < grid.transform.childCount; i++)
            {
                GameObject line = grid.transform.GetChild(i).gameObject;
                UILabel label = line.transform.Find("GetReward/Label").GetComponent<UILabel>();
                UISprite background = line.transform.Find("GetReward/Background").GetComponent<UISprite>();
                background.gameObject.SetActive(true);
                
                // The row name is the threshold: a row named 300 is reached once progress is at
                // least 300.
                if (compareNum >= uint.Parse(line.name))
                {
                    // Bit i clear means not yet claimed; for i = 2 the bit is 4, so with a mask of
                    // 5 (binary 101) that row counts as claimed.
                    if ((hurtReward & (ushort)Mathf.Pow(2, i)) == 0)
                    {
                        UIEventListener.Get(line.transform.Find("GetReward").gameObject).onClick = OnClick;
                        line.transform.Find("GetReward").GetComponent<UIPlaySound>().audioClip = lingqu;
                        background.spriteName = "1";
                        label.text = "[4a2119]" + StringUtil.GetInstance().GetString(14, 420); //可领取
                        isHaveReward = true;
                    }
                    else
                    {
                        UIEventListener.Get(line.transform.Find("GetReward").gameObject).onClick = null;
                        line.transform.Find("GetReward").GetComponent<UIPlaySound>().audioClip = cuowuTS;
                        background.spriteName = "27";
                        label.text = "";//已领取
                    }
                }
                else
                {                    
                    UIEventListener.Get(line.transform.Find("GetReward").gameObject).onClick = null;
                    line.transform.Find("GetReward").GetComponent<UIPlaySound>().audioClip = cuowuTS;
                    background.gameObject.SetActive(false);
                    label.text = StringUtil.GetInstance().GetString(14,419); //未达成 
                    label.color = Color.grey;                       
                }
                background.MakePixelPerfect();
            }
            if (bossPage)
            {
                bossPage.GetComponent<BossPage>().SetRewardNotice(isHaveReward, type);
            }
        }

        public uint GetTotalDamage(List<uint> listHurt)
        {
            uint total = 0;
            for (int i = 0; i < listHurt.Count; i++)
            {
                total += listHurt[i];
            }
            return total;
        }

        /// <summary>
        /// Shared handler for the Close button and every row's claim button, told apart by object
        /// name.
        /// </summary>
        void OnClick(GameObject go)
        {
            if ("Close" == go.name)
            {              
                curSeleName = "";
                CleanUpGrid();
                uiPage.SetActive(false);
            }
            else if ("GetReward" == go.name)
            {
                if (type == BOSSREWARD_TYPE.BR_HURT)
                {
                    // The claim button's parent is the row, whose name is the reward key sent to
                    // the server; the effect plays without waiting for a reply.
                    uint hurt = uint.Parse(go.transform.parent.gameObject.name);
                    //发送领取伤害奖励协议   
                    NetManager.getInstance().GetBossHurtReward(hurt);
                    PlayGotEffect(go.transform.parent);
                }
                else if (type == BOSSREWARD_TYPE.BR_TIMES)
                {
                    ushort hurt = ushort.Parse(go.transform.parent.gameObject.name);
                    //发送领取次数奖励协议   
                    NetManager.getInstance().GetBossTimesReward(hurt);
                    PlayGotEffect(go.transform.parent);
                }
                else
                {
                    UnityEngine.Debug.Log("BOSSREWARD_TYPE Error! Need Debug~!");
                }
            }
        }

        /// <summary>
        /// Hides the claim button and starts the claimed and texture animations on the row.
        /// </summary>
        void PlayGotEffect(Transform father)
        {
            father.Find("GetReward").gameObject.SetActive(false);
            GameObject got = father.Find("Got").gameObject;
            got.SetActive(true);
            got.animation.Play();

            GameObject texture = father.Find("Texture1").gameObject;
            texture.SetActive(true);
            texture.animation.Play();
        }

        /// <summary>
        /// Turns off the previous highlight, found as a sibling by its stored name, and highlights
        /// the clicked row.
        /// </summary>
        void OnSelected(GameObject go)
        {
            if (curSeleName.Length > 0)
            {
                go.transform.parent.Find(curSeleName + "/Selected").gameObject.SetActive(false);
            }
            go.transform.Find("Selected").gameObject.SetActive(true);
            go.transform.Find("Selected").GetComponent<UITexture>().UpdateVisibility(true);
            curSeleName = go.name;
        }                     
    }

}
