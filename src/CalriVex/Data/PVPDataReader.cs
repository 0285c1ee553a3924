/*
 * Holds client-side arena (PVP) state: a per-level win/lose reward table from a text asset, the
 * win-count reward list, own rank and counters, the top-ten list, the current opponent and cached
 * details of other players. The Decode methods read server messages field by field in a fixed
 * order, so each read must match the message layout. After updating state they refresh any open
 * PVPPage or PlayerInfoPage. PVPExchangeDataReader keeps the arena exchange shop table the same
 * way, and its daily reset also runs PVPDataReader's daily reset.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using USocket.Messages;

namespace CalriVex
{
	public class PVPDataReader : Singleton<PVPDataReader>
	{
		/// <summary>
		/// Keyed by reward level; filled once by Load and read through GetPVPReward.
		/// </summary>
		private Dictionary<ushort, PVPReward> dicReward;
		public Dictionary<Guid, byte> embattleDic;
		public Guid target;	//进入PVP场景时targetGuid的临时存储
		public ushort wTargetID;
		public int nSkillID;
		public ushort selfRank;
		public int selfFightMili;
		/// <summary>
		/// Starts at 1 until DecodePVPPushData overwrites it with the server value.
		/// </summary>
		public ushort seasonCount = 1;
		public rankUpData enemyData = new rankUpData();
		public bool isNeed2Play;
		public DateTime pvpCDTime;
		public int maxFreePVPCD;	//超过fMaxCD后，玩家不能自行终止挑战CD
		public ushort Price4EraseCD;	//购买一次挑战CD所需钻石
		public byte chState;

		public Dictionary<ushort, PVPRewardInfo> dicWinTimeReward;	//连续胜利次数奖励列表
		public ushort tdWonTime;	//当天胜利次数

		public ushort tdLeftTime;

		/// <summary>
		/// Starts at tick 0 from the constructor; set later from the time read in
		/// DecodeCurEnemyData.
		/// </summary>
		public DateTime refreshCDTime;
		public EnemyData curEnemy;
		public List<EnemyData> top10List;

		public ushort wBuyTimes;
		public ushort wPrice4Buy;
		public DateTime seasonClose;

		/// <summary>
		/// Cache of other players' details. AddPlayerInfo creates entries; DecodePlayerInfo only
		/// fills in or removes entries that already exist.
		/// </summary>
		public Dictionary<Guid, PlayerInfo> dicPlayerInfo;

		public PVPDataReader()
		{
			dicReward = new Dictionary<ushort, PVPReward>();
			embattleDic = new Dictionary<Guid, byte>();
			dicPlayerInfo = new Dictionary<Guid, PlayerInfo>();
			dicWinTimeReward = new Dictionary<ushort, PVPRewardInfo>();
			top10List = new List<EnemyData>();
			refreshCDTime = new DateTime(0);
		}
		
		/// <summary>
		/// Runs once: a non-empty table means it is already loaded, so later calls return at once.
		/// </summary>
		public void Load()
		{
			if(dicReward.Count > 0)
				return;
			
			TextAsset data = ResourcesManager.GetInstance().Load("Data/PVPReward_c") as TextAsset;

			string[] str = data.text.Split('\n');
			for(int i = 0; i < str.Length; ++i)
			{
				str[i] = str[i].Trim();
				// Only trimmed lines that start with "#" are data rows; column 0 is the "#" token
				// itself.
				if(string.IsNullOrEmpty(str[i]) || !str[i].StartsWith("#"))
					continue;
				
				// Columns: level, win count W, then W goods/count pairs, then lose count L at
				// index 2W+3, then L pairs. For example, "# 5 2 101 3 102 1 1 201 2" gives level
				// 5, win goods 101x3 and 102x1, lose count at index 7 = 1, and lose goods 201x2.
				string[] strArr = Regex.Split(str[i], "\\s+");
				PVPReward reward = new PVPReward();
				reward.level = ushort.Parse(strArr[1]);

				int win = int.Parse(strArr[2]);
				for(int j = 0; j < win; j++)
				{
					uint goodsID = uint.Parse(strArr[3 + j * 2]);
					ushort num = ushort.Parse(strArr[3 + j * 2 + 1]);
					reward.dicGoods_Win.Add(goodsID, num);
				}
				
				int lose = int.Parse(strArr[win * 2 + 3]);
				for(int k = 0; k < lose; k++)
				{
					uint goodsID = uint.Parse(strArr[win * 2 + 4 + k * 2]);
					ushort num = ushort.Parse(strArr[win * 2 + 4 + k * 2 + 1]);
					reward.dicGoods_Lose.Add(goodsID, num);
				}
				
				// Add throws if two rows share a level, and the same happens for a goods ID
				// repeated within one list.
				dicReward.Add(reward.level, reward);
			}
			
		}


		/// <summary>
		/// Replaces the whole win-count reward list with the server's list, keyed by the win count
		/// of each entry.
		/// </summary>
		public void DecodePVPWinTimeRewardData(UMessage msg)
		{
			dicWinTimeReward.Clear();
			
			tdWonTime =msg.ReaduShort();

			byte hasGotBit = msg.ReadByte();
			ushort num = msg.ReaduShort();
			for (int i = 0; i < num; ++i)
			{
				PVPRewardInfo rwInfo = new PVPRewardInfo();
				rwInfo.winTime = msg.ReaduShort();
				// Bit i of the byte marks entry i as already claimed, so only the first eight
				// entries can be marked here.
				if ((hasGotBit & (1 << i)) != 0)
				{
					rwInfo.hasGot = true;
				}

				ushort goodsListCount = msg.ReaduShort();
				for (int j = 0; j < goodsListCount; ++j)
				{
					BaseDef.tagDropGoods stGoods = new BaseDef.tagDropGoods();
					stGoods.nGoodsID = msg.ReadUInt();
					stGoods.nCount = msg.ReadUInt();
					rwInfo.goodsList.Add(stGoods);
				}

				// Add throws if the server sends the same win count twice.
				dicWinTimeReward.Add(rwInfo.winTime, rwInfo);
			}
			
		}
		
		public void DecodePVPPushData(UMessage msg)
		{
			// A rank of 0 is replaced with a random value from 3000 to 4999, because Random.Range
			// with ints excludes the upper bound.
			selfRank = msg.ReaduShort();
			if(selfRank <= 0)
			{
				selfRank = ( ushort )UnityEngine.Random.Range(3000,5000);
			}
			Game.GetInstance().mainShape.nPvPTimes = msg.ReaduShort();	//今日剩余挑战次数
			tdLeftTime = msg.ReaduShort();
			seasonCount = msg.ReaduShort();
			wBuyTimes = msg.ReaduShort();
			wPrice4Buy = msg.ReaduShort();
			//下一个刷新时间和状态
			pvpCDTime = CloverUtils.CPlusTime2CSharp(msg.ReadUInt());
			chState = msg.ReadByte();
			
			//战神殿十大列表
			top10List.Clear();
			ushort num = msg.ReaduShort();
			for(ushort i = 0; i < num; ++i)
			{
				EnemyData enemy = new EnemyData();
				
				enemy.guid = msg.ReadGuid();
				enemy.strName = msg.ReadString();
				enemy.wLevel = msg.ReaduShort();
				enemy.wMilitaryRank = msg.ReaduShort();
				enemy.cSex = msg.ReadByte();
				// The rank is not read from the message; it comes from the list position, so the
				// first entry is rank 1.
				enemy.wRank = (ushort)(i + 1);
				enemy.dwFight = msg.ReadUInt();
				enemy.wVip = msg.ReaduShort();
				enemy.fightMili = msg.ReadUInt();

				top10List.Add(enemy);
			}
			//自己的军衔积分
			selfFightMili = msg.ReadInt();

			// The current opponent's block follows the own military score in the same message.
			ReadCurEnermyData(msg);

			RefreshPVPPage();
		}
		
		/// <summary>
		/// Handles the reply after the opponent changes: the next refresh time, then the opponent
		/// block. It then makes an open PVPPage fight automatically.
		/// </summary>
		public void DecodeCurEnemyData(UMessage msg)
		{
			//刷新后的下一个时间
			refreshCDTime = CloverUtils.CPlusTime2CSharp(msg.ReadUInt());
			ReadCurEnermyData(msg);


			GameObject page = CloverUtils.GetUIObjByName("PVPPage");
			if (page)
			{
				//触发更换敌人后的自动战斗
				page.GetComponent<PVPPage>().bAutoFight = true;
			}
		}

		/// <summary>
		/// The guid decides how much is read. If it is the player's own ID, a new target is
		/// requested, no more fields are read, and curEnemy keeps its old value. An empty guid
		/// clears curEnemy. Any other guid is followed by the full opponent record.
		/// </summary>
		private void ReadCurEnermyData(UMessage msg)
		{
			//当前敌人信息
			Guid eguid = msg.ReadGuid();
			if (eguid == Game.GetInstance().mainShape.ID)
			{
				NetManager.getInstance().QuestNewTarget();
			}
			else if (eguid == Guid.Empty)
			{
				curEnemy = null;
			}
			else
			{

				curEnemy = new EnemyData();
				curEnemy.guid = eguid;
				curEnemy.strName = msg.ReadString();
				curEnemy.wLevel = msg.ReaduShort();
				curEnemy.wMilitaryRank = msg.ReaduShort();
				curEnemy.cSex = msg.ReadByte();
				curEnemy.wRank = msg.ReaduShort();
				curEnemy.dwFight = msg.ReadUInt();
				curEnemy.wVip = msg.ReaduShort();
				curEnemy.fightMili = msg.ReadUInt();
			}
		}
		
		/// <summary>
		/// Marks the claimed win-count reward using the byte as a ushort key. An unknown count is
		/// only logged. The page is refreshed either way.
		/// </summary>
		public void GetPVPWinTimeRewardSuccess(byte winTime)
		{
			if (dicWinTimeReward.ContainsKey(winTime))
			{
				dicWinTimeReward[winTime].hasGot = true;
			}
			else
			{
				UnityEngine.Debug.LogError("收到的领奖胜场次数无效！" + winTime);
			}

			GameObject page = CloverUtils.GetUIObjByName("PVPPage");
			if (page)
			{
				page.GetComponent<PVPPage>().RefreshWinTRewardState();
				page.GetComponent<PVPPage>().DelyUpdate();
			}
		}
		
		/// <summary>
		/// Reads the guid first. It stops without reading further on an empty guid, on the player's
		/// own guid, or on a guid not already cached. A girl ID of 0 shows a tip, removes the
		/// cached entry and refreshes the page before any fight or troop data is read.
		/// </summary>
		public void DecodePlayerInfo(UMessage msg)
		{
			Guid guid = msg.ReadGuid();
			if (guid == Guid.Empty)
			{
				UnityEngine.Debug.LogError("服务器回复的guid为空，本条信息无效！");
				return;
			}
			if (guid == Game.GetInstance().mainShape.ID)
			{
				return;
			}

			if (!dicPlayerInfo.ContainsKey(guid))
			{
				return;
			}

			dicPlayerInfo[guid].cmdInfo.nVIP = msg.ReaduShort();
			dicPlayerInfo[guid].cmdInfo.nLevel = msg.ReaduShort();
			dicPlayerInfo[guid].hGirlID = msg.ReadUInt();
			if (dicPlayerInfo[guid].hGirlID == 0)
			{
				Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11u, 129u), null, 0, true, 0.8f);
				dicPlayerInfo.Remove(guid);
				RefreshPlayerInfoPage(guid);
				return;
			}

			dicPlayerInfo[guid].fight = msg.ReadUInt();
			
			// Each troop record is an army ID and a level; the troop is built locally from them
			// and not linked to any guid.
			List<Troop> list = new List<Troop>();
			ushort num = msg.ReaduShort();
			for (int i = 0; i < num; ++i)
			{
				Troop troop = new Troop(Guid.Empty);
				troop.tagTPty.wArmyID = msg.ReaduShort();
				troop.tagTPty.wLevel = msg.ReaduShort();
				
				troop.InitArmyData(troop.tagTPty.wArmyID, troop.tagTPty.wLevel, false);
				
				list.Add(troop);
			}
			dicPlayerInfo[guid].troopList = list;

			RefreshPlayerInfoPage(guid);
		}
		
		/// <summary>
		/// Creates a cache entry and requests the player's army data only on first sight. For a
		/// guid already cached, it refreshes the page with what is stored.
		/// </summary>
		public void AddPlayerInfo(Guid tagGuid, tagPlayerInfo info, uint fight, string head)
		{
			if (tagGuid == Game.GetInstance().mainShape.ID)
			{
				return;
			}

			if (!dicPlayerInfo.ContainsKey(tagGuid))
			{
				PlayerInfo pInfo = new PlayerInfo();
				pInfo.cmdGuid = tagGuid;
				pInfo.fight = fight;
				pInfo.cmdInfo = info;
				pInfo.headSprite = head;
				dicPlayerInfo.Add(tagGuid, pInfo);
				//获取玩家阵形数据
				NetManager.getInstance().Quest4CommanderArmyData(tagGuid);
			}
			else
			{
				RefreshPlayerInfoPage(tagGuid);
			}
		}
		
		public PlayerInfo GetTagPlayerInfo(Guid tagGuid)
		{
			PlayerInfo playerInfo = null;
			dicPlayerInfo.TryGetValue(tagGuid, out playerInfo);
			return playerInfo;
		}
		
		/// <summary>
		/// Uses the PlayerInfoPage under the camera or creates one. With Guid.Empty the page is
		/// found or created but its view is not updated.
		/// </summary>
		public void RefreshPlayerInfoPage(Guid tagGuid)
		{
			if (tagGuid == Game.GetInstance().mainShape.ID)
			{
				return;
			}

			PlayerInfoPage page = null;
			GameObject playerPage = CloverUtils.GetUIObjUnderCameraByName("PlayerInfoPage");
			if (playerPage)
			{
				page = playerPage.GetComponent<PlayerInfoPage>();
			}
			else
			{
				page = UIFactory.Creator<PlayerInfoPage>("UI/Commander/", "PlayerInfoPage", true, true, false);
			}

			if (tagGuid != Guid.Empty)
			{
				page.UpdateView(tagGuid);
			}
		}

		public PVPReward GetPVPReward(ushort wLevel)
		{
			PVPReward reward = null;
			dicReward.TryGetValue(wLevel, out reward);
			return reward;
		}

		public PVPRewardInfo GetPVPWinTRewardData(byte winTime)
		{
			PVPRewardInfo pvpReward;
			dicWinTimeReward.TryGetValue(winTime, out pvpReward);
			return pvpReward;
		}
		
		/// <summary>
		/// Returns the position of the matching entry in the key enumeration of dicWinTimeReward,
		/// or 0xFF when no entry matches.
		/// </summary>
		public byte GetPVPRewardWinTimeIndex(byte winTime)
		{
			List<ushort> keyList = new List<ushort>(dicWinTimeReward.Keys);
			for (int i = 0, length = keyList.Count; i < length; ++i)
			{
				if (dicWinTimeReward[keyList[i]].winTime == winTime)
					return (byte)i;
			}
			return 0xFF;
		}

		/// <summary>
		/// Returns 15 when no list has been received. Otherwise it returns the last key in
		/// enumeration order, which is the order the entries were added by
		/// DecodePVPWinTimeRewardData.
		/// </summary>
		public int GetMaxNeedPVPWintTime()
		{
			if (dicWinTimeReward.Count <= 0)
			{
				return 15;
			}
			
			List<ushort> keyList = new List<ushort>(dicWinTimeReward.Keys);
			return keyList[keyList.Count - 1];
		}
		
		/// <summary>
		/// Sets seasonClose to 23:59:59 on the next Sunday on or after the server date. For
		/// example, a Wednesday gives the coming Sunday, and a Sunday gives that same day.
		/// </summary>
		public void SetSeasonCloseTime()
		{
			DateTime now = Game.GetInstance().GetServerTime();
			seasonClose = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59);
			for (DayOfWeek i = seasonClose.DayOfWeek; i != DayOfWeek.Sunday; i = seasonClose.DayOfWeek)
			{
				seasonClose = seasonClose.AddDays(1);
			}
		}

		/// <summary>
		/// Daily reset: clears claimed flags, today's wins and the main shape's PVP counter, moves
		/// the season close, then refreshes the page.
		/// </summary>
		public void TweentyfourReset()
		{
			foreach (var rwInfo in dicWinTimeReward.Values)
			{
				rwInfo.hasGot = false;
			}

			tdWonTime = 0;

			Game.GetInstance().mainShape.nPvPTimes = 0;
			
			SetSeasonCloseTime();

			RefreshPVPPage();
		}
		
		private void RefreshPVPPage()
		{
			GameObject page = CloverUtils.GetUIObjByName("PVPPage");
			if (page)
			{
				page.GetComponent<PVPPage>().Refresh();
			}
		}
	}

	public class PVPExchangeData
	{
		public ushort listID;
		public uint targetID;
		public uint goodsCount;
		public ushort expectedMili;
		public ushort isRefresh;
		public ushort excAbleTime;
		public ushort usedTime;
		public uint pointCost;
	}

	public class PVPExchangeDataReader : Singleton<PVPExchangeDataReader>
	{
		private Dictionary<ushort, PVPExchangeData> dicExchange;
		public ushort refreshPrice;
		public bool bSend;
		public PVPExchangePage page;
		
		public PVPExchangeDataReader()
		{
			bSend = false;
			dicExchange = new Dictionary<ushort, PVPExchangeData>();
		}
		
		/// <summary>
		/// Loads once from the text asset. Rows follow the same "#" rule as PVPDataReader.Load.
		/// Columns 1–6 and 9 are used; 7 and 8 are skipped.
		/// </summary>
		public void Load()
		{
			if(dicExchange.Count > 0)
				return;
			
			TextAsset data = ResourcesManager.GetInstance().Load("Data/asynExchange") as TextAsset;
			
			string[] str = data.text.Split('\n');
			
			for(int i = 0; i < str.Length; ++i)
			{
				str[i] = str[i].Trim();
				if(string.IsNullOrEmpty(str[i]) || !str[i].StartsWith("#"))
					continue;
				
				string[] strArr = Regex.Split(str[i], "\\s+");
				PVPExchangeData exchangeData = new PVPExchangeData();
				exchangeData.listID = ushort.Parse(strArr[1]);
				exchangeData.targetID = uint.Parse(strArr[2]);
				exchangeData.goodsCount = uint.Parse(strArr[3]);
				exchangeData.expectedMili = ushort.Parse(strArr[4]);
				exchangeData.isRefresh = ushort.Parse(strArr[5]);
				exchangeData.excAbleTime = ushort.Parse(strArr[6]);
				exchangeData.usedTime = 0;
				exchangeData.pointCost = uint.Parse(strArr[9]);
				
				dicExchange.Add(exchangeData.listID, exchangeData);
			}
		}
		
		/// <summary>
		/// Replaces the table with the server's list. The fields not sent are fixed: isRefresh 0,
		/// expectedMili 0 and excAbleTime 1.
		/// </summary>
		public void DecodeAsynExchangeShopData(UMessage msg)
		{
			dicExchange.Clear();

			refreshPrice = msg.ReaduShort();
			
			ushort num = msg.ReaduShort();
			for(ushort i = 0; i < num; ++i)
			{
				PVPExchangeData exchangeData = new PVPExchangeData();
				
				exchangeData.listID = msg.ReaduShort();
				exchangeData.targetID = msg.ReadUInt();
				exchangeData.goodsCount = msg.ReadUInt();
				exchangeData.isRefresh = 0;
				exchangeData.expectedMili = 0;
				exchangeData.excAbleTime = 1;
				exchangeData.pointCost = msg.ReadUInt();
				
				exchangeData.usedTime = msg.ReadByte();
				
				dicExchange.Add(exchangeData.listID, exchangeData);
			}

			if (null != page)
			{
				page.UpdateItemInfo();
			}
		}
		
		/// <summary>
		/// An unknown listID is ignored, but the page is still updated.
		/// </summary>
		public void UpdateUsedTimes( ushort listID, ushort usedTime )
		{
			if(dicExchange.ContainsKey(listID))
				dicExchange[listID].usedTime = usedTime;
			
			if(null != page)
			{
				page.UpdateItemInfo();
			}
		}
		
		public Dictionary<ushort, PVPExchangeData> GetPVPExchangeData()
		{
			return dicExchange;
		}
		
		/// <summary>
		/// Daily reset: clears the used count of every exchange, shows the PVP notice mark if the
		/// main UI exists, then runs the arena reset in PVPDataReader.
		/// </summary>
		public void TweentyFourReset()
		{
			//竞技场兑换次数队列置0
			foreach (var exchange in dicExchange)
			{
				exchange.Value.usedTime = 0;
			}

			//竞技场挑战次数置0
			if (Game.GetInstance().mainUI != null)
			{
				Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.PVP_MARK);
			}
			Singleton<PVPDataReader>.GetInstance().TweentyfourReset();
		}

	}
}
