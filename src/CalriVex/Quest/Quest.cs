/*
 * Plain data holders for quests, activities, login rewards, boxes, VIP levels, the shop, online
 * rewards, treasure, gate and boss state. tagGateInfo and tagBossInfo are the only ones with
 * behaviour. Each adds a buff to a list in ArmyDataReader and also keeps a per-description total
 * in its own dicBuff. tagBossInfo also works out the next activity time from QuestManager's
 * activity schedule.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using USocket.Messages;

namespace CalriVex
{
	public class CQuest
	{
		public int nID;
		public BaseDef.eQuestType etype;
		public int nNextID;
		public int nChapterID;
		public int nRoleExp;
		public int nGoldCoin;
		public int nYuanBao;

		public List<BaseDef.tagDropGoods> listGoods = new List<BaseDef.tagDropGoods>();
	}

	public class CQuestEx
	{
		public int nID;
		public BaseDef.eQuestType etype;
		
		public string strIcon;
		public int nCurScale;
		public int nScale;
		public string tagUIName;
		
		public ushort uPlayerLevel;
		public ushort uMilitaryRank;
		public byte cVip;
		
		//battle id 活动用来做战斗前剧情
		public int nDungeonID;
		
		//活动和支线任务奖励
		public List<BaseDef.tagDropGoods> listGoods = new List<BaseDef.tagDropGoods>();
	}

	public class SevenLogin
	{
		public uint nDay;
		public List<BaseDef.tagDropGoods> listGoods = new List<BaseDef.tagDropGoods>();
	}

	public class DailyLogin
	{
		public uint nDay;
		public byte cState;
		public BaseDef.tagDropGoods stGoods = new BaseDef.tagDropGoods();
	}

	public class OpenBox
	{
		public uint nBoxID;
		public string strBoxIcon;
		public uint nKeyID;
		public string strKeyIcon;
		public ushort nRemaidTimes;
	}

	public class tagActivity
	{
		public byte cType;
		public string strTitle;
		public string strDesc;
		public List<string> openTime;

		public tagActivity()
		{
			openTime = new List<string>();
		}
	}

	public class tagGateInfo
	{
		public bool bSend;
		public ushort nGateID;
		public ushort nMaxStar;
		public ushort nCurStar;

		public List<BaseDef.tagDropGoods> listgoods = new List<BaseDef.tagDropGoods>();
		/// <summary>
		/// Sum of buff values per description. Entries with the same description are added
		/// together, so 0.1 and 0.2 become 0.3.
		/// </summary>
		public Dictionary<string, float> dicBuff = new Dictionary<string, float>();
		
		public tagGateInfo()
		{
			nGateID = 1;
		}
		
		/// <summary>
		/// Looks up the buff, appends it to the gate buff list in ArmyDataReader, then adds its
		/// value to the total for its description.
		/// </summary>
		public void AddBuff(uint id)
		{
			BuffData b = Singleton<BuffReader>.GetInstance().GetBuff(id);
			Singleton<ArmyDataReader>.GetInstance().buffList4Gate.Add(b);
			
			if(dicBuff.ContainsKey(b.buffDesc))
			{
				dicBuff[b.buffDesc] += b.value;
			}
			else
			{
				dicBuff.Add(b.buffDesc, b.value);
			}
		}

		/// <summary>
		/// Before clearing, it shows the reset message at once in the GT4 state, or flags GT4 to
		/// show it later during a gate battle. Then the gate goes back to 1 and the stars, goods
		/// and buffs are cleared.
		/// </summary>
		public void TweentyfourReset()
		{
			bSend = false;
			if (Game.GetInstance().GetGameState() == GameState.GT4)
			{
				Singleton<GT4>.GetInstance().ShowGateResetMsgBox();
			}
			else if(Battlefield.GetInstance().pktype == Battlefield.PK_TYPE.PK_GATE)
			{
				Singleton<GT4>.GetInstance().bNoticeGateReset = true;
			}
			nGateID = 1;
			nMaxStar = 0;
			nCurStar = 0;
			listgoods.Clear();
			dicBuff.Clear();
		}
	}

	public class tagBossInfo
	{
		public bool bSend;
		public ushort nBossID;
		public uint nMaxHp;
		public uint nCurHp;
		public ushort nRank;
		public uint nNextBuyID;
		public uint dwNextCost;
	    public ushort dwReviveCost;
	    public DateTime relifeTime;
	    public ushort nHurtGot;
	    public ushort nTimesGot;
	    public List<uint> listHurt = new List<uint>();

	    public void ClearListHurt()
	    {
	        listHurt.Clear();
	    }
	    public DateTime nextTime;
	    public bool isAlive;
		public bool isCanBeKill;
		public Dictionary<string, float> dicBuff = new Dictionary<string, float>();
		
		/// <summary>
		/// Takes the first five characters of each openTime entry, or the last five while
		/// QuestManager's stBoss is alive, and stops at the first time not before now. If every
		/// time has passed, it uses the first entry's start on the next day. It expects at least
		/// one entry, reads and writes QuestManager.stBoss instead of this instance, and stores the
		/// result in stBoss.nextTime.
		/// </summary>
		public void SetNextTime()
		{
			DateTime now = Game.GetInstance().GetServerTime();
			DateTime tmp = new DateTime();
			tagActivity activity = Singleton<QuestManager>.GetInstance().FindActivity((byte)2);
	        for (int i = 0; i < activity.openTime.Count; ++i)
	        {
				string str = activity.openTime[i].Substring(0, 5);
				if (Singleton<QuestManager>.GetInstance().stBoss.isAlive)
				{
					str = activity.openTime[i].Substring(activity.openTime[i].Length - 5);
				}
				tmp = Singleton<QuestManager>.GetInstance().GetFormatTime(str);
				//当相应活动的时间段大于现在的时间时跳出循环,如果不大于则继续查找
				if(now <= tmp)
				{
					break;
				}
	        }
			if (now > tmp)
			{
				tmp = Singleton<QuestManager>.GetInstance().GetFormatTime(activity.openTime[0].Substring(0, 5));
				tmp = tmp.AddDays(1);
			}		
			Singleton<QuestManager>.GetInstance().stBoss.nextTime = tmp;
		}

		/// <summary>
		/// Same as tagGateInfo.AddBuff, but appends to the boss buff list in ArmyDataReader.
		/// </summary>
		public void AddBuff(uint id)
		{
			BuffData b = Singleton<BuffReader>.GetInstance().GetBuff(id);
			Singleton<ArmyDataReader>.GetInstance().buffList4Boss.Add(b);
			
			if(dicBuff.ContainsKey(b.buffDesc))
			{
				dicBuff[b.buffDesc] += b.value;
			}
			else
			{
				dicBuff.Add(b.buffDesc, b.value);
			}
		}
	}

	public class tagTreasure
	{
		public bool bSend;
		public ushort diaCost;
		public uint baseOutGold;
		public ushort times;
		public float multiNum;
		public ushort mapPatch;
		public byte mapGetState;
		
		public tagTreasure()
		{
			bSend = false;
		}
	}

	public class tagVIP
	{
		public ushort nVip;
		public uint nUpExp;
		public uint nPrice;
		public uint nOffPrice;
		public string strInfo;
		public ushort diaTimes;
		public ushort buyBoxTimes;
		public ushort xbTimes;
		public ushort lotteryTime;
		public ushort friendLimit;
		public ushort blessLimit;
		public ushort unionMendLimit;
		public List<tagVIPBox> boxGoodsList;
		public byte bBuy;
		
		public tagVIP()
		{
			boxGoodsList = new List<tagVIPBox>();
		}
	}

	public class tagVIPBox
	{
		public ushort place;
		public uint goodsID;
		public uint count;
	}

	public class AchieveData
	{
		public byte aLevel;
		public uint upExp;
		public string designation;
		public ushort advanceJS;
		public ushort advanceXS;
		public ushort advanceHQ;
	}

	public class data4Vip
	{
		public byte num;
		public uint money;
		public uint diamond;
	}

	public class tagShopInfo
	{
		public uint nGoodsID;
		public short nLimitTime;
		public uint nPrice;
	}

	public class tagOnlineReward
	{
		public enum GotState { TAG_REWARD_CUONOT_GOT, TAG_REWARD_CAN_GET, TAG_REWARD_GOT }
		public ushort olrID;
		public byte gotState;
		public ushort canGetTime;
		public DateTime getTime;
		public List<BaseDef.tagDropGoods> rwGoodsList;

		public tagOnlineReward()
		{
			rwGoodsList = new List<BaseDef.tagDropGoods>();
		}
	}
}
