/*
 * Loads the territory ("Manor") configuration text assets into lookup tables and keeps the
 * player's live territory, training, raid and deputy state in one shared singleton. Load runs the
 * table readers in sequence; most of them return early once their table is filled, so Load itself
 * is effectively one-shot. Network decoders and the Update/Add/Remove methods change the shared
 * dictionaries and lists, then refresh whichever UI page is found active. Queries such as
 * GetOutput, GetCost, CanTraining and CanBuyTagShopItem read the same tables, so Load must run
 * before any of them. Upgrade and unlock effects are queued in one WaitShowData slot by
 * UpdateBorderState and played later by ShowEffect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text.RegularExpressions;

using BaseDef;
using USocket.Messages;
using System.Globalization;

namespace CalriVex
{
	/// <summary>
	/// Singleton holding both the static territory tables parsed from text assets and the mutable
	/// per-player state received from the server; every collection field is created in the
	/// constructor, so lookups never meet a null collection.
	/// </summary>
	public class BorderlandsReader : Singleton<BorderlandsReader>
	{
		/// <summary>
		/// Keyed by territory type id; each entry's outputList holds one goods-to-amount dictionary
		/// per level, where list index 0 is level 1.
		/// </summary>
		Dictionary<Byte, BorderlandsOutputData> allOutputDic;		//所有种类产出
		Dictionary<Byte, BorderlandsCostData> allCostDic;			//所有种类的升级费用
		Dictionary<Byte, BorderlandsTrainingData> allTrainingDic;	//所有种类的训练消耗和产出
		Dictionary<UInt16, BorderlandsData> allBorderData;			//所有领地数据(状态等)
		Dictionary<UInt16, BorderShopData> dicBorderShop;			//所有领地商店物品数据(各行)
		Dictionary<Byte, PotionData> dicPotion;						//所有药水的数据(各行)
		
		/// <summary>
		/// Goods ids that CanRob accepts; DecodeBorderRobData keeps only outputs whose id is in
		/// this list.
		/// </summary>
		List<UInt32> filterList4Rob;								//可被劫掠的产出物过滤列表
		/// <summary>
		/// Ordered wish brackets whose [nMin, nMax) ranges LoadOther chains end to end;
		/// GetWishReturn and GetWishAdd search it in order.
		/// </summary>
		List<WishAdd> wishList;										//好友祝福过滤列表

		public bool isGotBorderShopData = false;					//是否获取了最新的领地邻居购买信息

		/// <summary>
		/// Single pending-effect slot: only the most recent unlock or upgrade queued before
		/// ShowEffect runs is played.
		/// </summary>
		WaitShowData effect;										//开放新领地/领地升级时的特效控制
		
		public UInt16 wReceiveWishCount = 0;						//当天收到的祝福次数
		public bool isBorderRob = false;							//是否是抢夺领地
		public bool canRevange = false;
		public bool isAward = true;									//领地挑战奖励队列是否打开
		
		public UInt16 wRobTimes = 0;                     			//剩余劫掠次数
		public byte leftSpeedTime = 0;								//剩余加速次数
		public UInt16 wRobTimes4Vip = 0;							//Vip增加的可劫掠次数
		public byte cFreePK = 0;									//免费挑战次数
        public Int32 nMaxRobTimes = 0;								//最大劫掠次数
        public uint dwRobCostID = 0;								//劫掠次数消耗ID
        public Int32 nRobCostNum = 0;								//劫掠次数消耗数量
		public Dictionary<uint, int> dropGoodsList;					//掉落物品列表
		
		public bool isRobWin = false;								//是否战斗过，需要做结算
		public bool isQuestRobData = false;							//是否服务器请求了数据
		public UInt16 price4RefreshRob = 0;							//劫掠刷新所需价格
		public DateTime nextQuestRobTime = new DateTime();			//下次请求劫掠信息的时间
		public List<BorderRobData> robList;							//劫掠列表
		
		public Dictionary<UInt16, hWorkerData> dicHWorker;			//所有派出的美女副官
		public List<HworkerInfoData> hwInfoList;					//消息列表
		public Dictionary<Guid, HworkerInfoData> dicRescue;			//可营救的美女副官
		public Dictionary<Guid, hRobData> dichRob;					//可被抓捕的美女副官
		public Dictionary<Guid, hRobData> dichRevange;				//可报复的敌人
		public bool isSend4HworkerData = false;						//是否已经向服务器请求过美女副官每日信息
		public bool isSend4CatchData = false;						//是否已经向服务器请求过抓捕美女副官信息
		public bool isSend4RevangeData = false;						//是否已经向服务器请求过可报复数据
		public UInt16 robHTimes = 0;								//每日剩余抓捕次数
		public bool isNeed2OpenKuli = false;						//是否需要打开苦力选择界面
		public bool bRevangeSend = false;  					        //是否发送过挑战时的guid
		
		public List<RevangeData> revangeList;						//可报复的名单
		public Guid revangeTarget = Guid.Empty;						//报复目标的Guid
		
		public Guid robGuid = Guid.Empty;							//被劫掠者的guid，如果战斗了并且胜利将劫掠者列表CD设置为10分钟


		public BorderlandsReader()
		{
			allOutputDic = new Dictionary<byte, BorderlandsOutputData>();
			allCostDic =   new Dictionary<byte, BorderlandsCostData>();
			allTrainingDic = new Dictionary<byte, BorderlandsTrainingData>();
			allBorderData = new Dictionary<UInt16, BorderlandsData>();
			dicBorderShop = new Dictionary<UInt16, BorderShopData>();
			dicPotion = new Dictionary<Byte, PotionData>();
			filterList4Rob = new List<UInt32>();
			wishList = new List<WishAdd>();
			dropGoodsList = new Dictionary<uint, int>();
			// isShow starts false so that ShowEffect does nothing until UpdateBorderState queues
			// an effect.
			effect = new WaitShowData();
			effect.isShow = false;

			isQuestRobData = false;
			robList = new List<BorderRobData>();
			revangeList = new List<RevangeData>();
			bRevangeSend = false;
			dicHWorker = new Dictionary<ushort, hWorkerData>();
			hwInfoList = new List<HworkerInfoData>();
			dichRob = new Dictionary<Guid, hRobData>();
			dichRevange = new Dictionary<Guid, hRobData>();
			dicRescue = new Dictionary<Guid, HworkerInfoData>();
		}
		
		/// <summary>
		/// Parses Manorgoods, then chains the other table loaders and the HRobDataReader load; the
		/// early return also skips that whole chain once the output table is filled.
		/// </summary>
		public void Load()
		{
			if (allOutputDic.Count > 0)
				return;

			TextAsset txt = ResourcesManager.GetInstance().Load("Data/Manorgoods") as TextAsset;

			// Each line is trimmed and skipped when empty; only lines starting with "#" carry
			// data, split on runs of whitespace.
			string[] txtLists = txt.text.Split('\n');
			byte id = 0;
			BorderlandsOutputData bdData = null;
			for (int i = 0; i < txtLists.Length; i++)
			{
				txtLists[i] = txtLists[i].Trim();
				if (string.IsNullOrEmpty(txtLists[i])) continue;

				if (txtLists[i].StartsWith("#"))
				{
					string[] infos = Regex.Split(txtLists[i], @"\s+");
					
					// Row layout is "# id ? count goods1 num1 goods2 num2 ..."; infos[2] is not
					// read. Rows for one id must be consecutive, because each new id creates an
					// entry with Add and later rows append to bdData.
					byte newID = byte.Parse(infos[1]);
					// A change of id starts a new type whose first row is level 1; a repeated id
					// appends the next level. For example, rows "# 3 x 2 A 10 B 5" then "# 3 x 1 A
					// 20" give type 3 two levels: level 1 {A:10, B:5} and level 2 {A:20}.
					if (newID != id)
					{
						bdData = new BorderlandsOutputData();
						bdData.cID = newID;
						Dictionary<uint, int> outputDic = new Dictionary<uint, int>();
						// infos[3] is the number of goods/amount pairs, so pair j sits at indexes
						// 4+2j and 5+2j.
						int length = int.Parse(infos[3]);
					    for (int j = 0; j < length; j++)
					    {
					        outputDic.Add(uint.Parse(infos[4 + j * 2]), int.Parse(infos[5 + j * 2]));
					    }
						bdData.outputList.Add(outputDic);
						allOutputDic.Add(newID, bdData);
						id = newID;
					}
					else
					{
						Dictionary<uint, int> outputDic = new Dictionary<uint, int>();
						int length = int.Parse(infos[3]);
						for (int j = 0; j < length; j++)
						{
							outputDic.Add(uint.Parse(infos[4 + j * 2]), int.Parse(infos[5 + j * 2]));
						}
						bdData.outputList.Add(outputDic);
					}
				}
			}
			
			LoadCost();
			LoadTrainingData();
			
			LoadInfo();
			LoadFilter();
			LoadOther();
			LoadShop();
			LoadSpeedPotion();
			
			HRobDataReader.GetInstance ().Load ();
		}
		
		/// <summary>
		/// Same grouped layout as the output table, but fills per-level upgrade costs; GetCost and
		/// isMaxLevel read the resulting costList.
		/// </summary>
		private void LoadCost()
		{
			if (allCostDic.Count > 0)
				return;
			
			TextAsset txt = ResourcesManager.GetInstance().Load("Data/Manorup") as TextAsset;
			
			string[] txtLists = txt.text.Split('\n');
			byte id = 0;
			BorderlandsCostData bdData = null;
			for (int i = 0; i < txtLists.Length; i++)
			{
				txtLists[i] = txtLists[i].Trim();
				if (string.IsNullOrEmpty(txtLists[i])) continue;
				
				if (txtLists[i].StartsWith("#"))
				{
					string[] infos = Regex.Split(txtLists[i], @"\s+");
					
					byte newID = byte.Parse(infos[1]);
					if (newID != id)
					{
						bdData = new BorderlandsCostData();
						bdData.cID = newID;
						Dictionary<uint, int> outputDic = new Dictionary<uint, int>();
						int length = int.Parse(infos[3]);
						for (int j = 0; j < length; j++)
						{
							outputDic.Add(uint.Parse(infos[4 + j * 2]), int.Parse(infos[5 + j * 2]));
						}
						bdData.costList.Add(outputDic);
						allCostDic.Add(newID, bdData);
						id = newID;
					}
					else
					{
						Dictionary<uint, int> outputDic = new Dictionary<uint, int>();
						int length = int.Parse(infos[3]);
						for (int j = 0; j < length; j++)
						{
							outputDic.Add(uint.Parse(infos[4 + j * 2]), int.Parse(infos[5 + j * 2]));
						}
						bdData.costList.Add(outputDic);
					}
				}
			}
		}
		
		/// <summary>
		/// One row per training position: "# pos needTerritory needVip count" followed by count
		/// groups of four fields (goods, amount, hours, exp); hours is later added to server time
		/// in AddTrainingTroop.
		/// </summary>
		private void LoadTrainingData()
		{
			if (allTrainingDic.Count > 0)
				return;
			
			TextAsset txt = ResourcesManager.GetInstance().Load("Data/Manortrain") as TextAsset;
			
			string[] txtLists = txt.text.Split('\n');

			for (int i = 0; i < txtLists.Length; i++)
			{
				txtLists[i] = txtLists[i].Trim();
				if (string.IsNullOrEmpty(txtLists[i])) continue;
				
				if (txtLists[i].StartsWith("#"))
				{
					string[] infos = Regex.Split(txtLists[i], @"\s+");
					
					BorderlandsTrainingData data = new BorderlandsTrainingData();
					data.cPos = byte.Parse(infos[1]);
					data.cNeedBorderlands = byte.Parse(infos[2]);
					data.wNeedVip = ushort.Parse(infos[3]);
					// Guid.Empty marks the position as free; the training methods assign and clear
					// this guid to track which troop occupies the slot.
					data.guid = Guid.Empty;
					
					int length = int.Parse(infos[4]);
					for (int j = 0; j < length; j++)
					{
						BorderlandsTrainingData.InOutData inOut = new BorderlandsTrainingData.InOutData();
						inOut.dwGoodsID = uint.Parse(infos[5 + j*4]);
						inOut.nNum = int.Parse(infos[6 + j*4]);
						inOut.nTime = int.Parse(infos[7 + j*4]);
						inOut.dwExp = uint.Parse(infos[8 + j*4]);
						data.trainingList.Add(inOut);
					}
					allTrainingDic.Add(data.cPos, data);
				}
			}
		}
		
		/// <summary>
		/// Clears and rebuilds the territory table on every call, so server-updated states and
		/// levels are reset to locked level 1.
		/// </summary>
		private void LoadInfo()
		{
			allBorderData.Clear();
			
			TextAsset txt = ResourcesManager.GetInstance().Load("Data/ManorInfo") as TextAsset;
			
			string[] txtLists = txt.text.Split('\n');
			for (int i = 0; i < txtLists.Length; i++)
			{
				txtLists[i] = txtLists[i].Trim();
				if (string.IsNullOrEmpty(txtLists[i])) continue;

				if (txtLists[i].StartsWith("#"))
				{
					string[] infos = Regex.Split(txtLists[i], @"\s+");
					BorderlandsData data = new BorderlandsData();
					data.wID = ushort.Parse(infos[1]);
					data.nDungeonID = int.Parse(infos[2]);
					// The display name is looked up in string table 32 using the id in the fourth
					// column.
					data.strName = StringUtil.GetInstance().GetString(32u,
					                                                  uint.Parse(infos[3]));
					// New entries start locked (state 0) at level 1; UpdateBorderState() and the
					// server-driven overloads change this later.
					data.cState = 0;
					data.wLevel = 1;
					allBorderData.Add(data.wID, data);
				}
				else if (txtLists[i].StartsWith("@"))
				{	
					string[] total = Regex.Split(txtLists[i], @"\s+");
					nMaxRobTimes = int.Parse(total[1]);
					dwRobCostID = uint.Parse(total[2]);
					nRobCostNum = int.Parse(total[3]);
				}
			}
		}
		
		private void LoadFilter()
		{
			if (filterList4Rob.Count > 0)
				return;
			
			TextAsset txt = ResourcesManager.GetInstance().Load("Data/Manoratkgoods") as TextAsset;
			
			string[] txtLists = txt.text.Split('\n');
			for (int i = 0; i < txtLists.Length; i++)
			{
				txtLists[i] = txtLists[i].Trim();
				if (string.IsNullOrEmpty(txtLists[i])) continue;
				
				if (txtLists[i].StartsWith("#"))
				{
					string[] infos = Regex.Split(txtLists[i], @"\s+");
					
					// Each "#" row is "# count id1 id2 ..."; every row appends to the same filter
					// list.
					int length = int.Parse(infos[1]);
					for (int j = 0; j < length; j++)
					{
						filterList4Rob.Add(uint.Parse(infos[j + 2]));
					}
				}
			}
		}
		
		private void LoadOther()
		{
			if (wishList.Count > 0)
				return;
			
			TextAsset txt = ResourcesManager.GetInstance().Load("Data/ManorFriend") as TextAsset;
			
			string[] txtLists = txt.text.Split('\n');
			// j tracks the index the next wish entry will take in wishList: it is decremented for
			// every skipped line, so after the Add, j-1 points at the previous entry.
			for (int i = 0, j = 0; i < txtLists.Length; i++, j++)
			{
				txtLists[i] = txtLists[i].Trim();
				if (string.IsNullOrEmpty(txtLists[i]) || !txtLists[i].StartsWith("#"))
				{
					j--;
					continue;
				}
				
				if (txtLists[i].StartsWith("#"))
				{
					string[] infos = Regex.Split(txtLists[i], @"\s+");
					
					WishAdd WishAdd = new WishAdd();
					WishAdd.nMin = int.Parse(infos[1]);
					// Provisionally open-ended; the next row closes this range by setting its nMax
					// to that row's nMin.
					WishAdd.nMax = int.MaxValue;
					WishAdd.fReturn = float.Parse(infos[2], CultureInfo.InvariantCulture);
					WishAdd.fAdd = float.Parse(infos[3], CultureInfo.InvariantCulture);
					
					wishList.Add(WishAdd);
					// Chains the brackets: rows with nMin 0, 10 and 20 become [0,10), [10,20) and
					// [20,int.MaxValue), so value 15 matches the second row.
					if (wishList.Count > 1)
					{
						wishList[j-1].nMax = WishAdd.nMin;
					}
				}
			}
		}
		
		
		/// <summary>
		/// Unlike the other loaders, it clears and reloads on every call; ResetFriendWishState
		/// calls it again. Here, data lines are the ones that do not start with "#".
		/// </summary>
		private void LoadShop()
		{
			if (dicBorderShop.Count > 0)
			{
				dicBorderShop.Clear();
			}
			
			TextAsset txt = ResourcesManager.GetInstance().Load("Data/ManorShop") as TextAsset;
			
			string[] txtLists = txt.text.Split('\n');
			for (int i = 0; i < txtLists.Length; i++)
			{
				txtLists[i] = txtLists[i].Trim();
				if (string.IsNullOrEmpty(txtLists[i]) || txtLists[i].StartsWith("#")) continue;
				
				string[] infos = Regex.Split(txtLists[i], @"\s+");
				
				BorderShopData borderShopData = new BorderShopData();
				borderShopData.rowNum      = ushort.Parse(infos[0]);
				borderShopData.goodsID     = uint.Parse(infos[1]);
				borderShopData.count       = uint.Parse(infos[2]);
				borderShopData.cost.nGoodsID = uint.Parse(infos[3]);
				borderShopData.cost.nCount = uint.Parse(infos[4]);
				borderShopData.isRefresh   = byte.Parse(infos[5]);
				borderShopData.limitTime   = ushort.Parse(infos[6]);
				borderShopData.landNeed    = byte.Parse(infos[7]);
				borderShopData.vipNeed     = byte.Parse(infos[8]);
				borderShopData.miliNeed    = byte.Parse(infos[9]);
				
				// Rows numbered above 100 belong to the level-gate shop and go to
				// GateRewardReader's list; GetTagRowBorderShopData uses the same threshold when it
				// looks them up.
				if (borderShopData.rowNum > 100)
				{
					Singleton<GateRewardReader>.GetInstance().gateShopList.Add(borderShopData);
				}
				else
				{
					dicBorderShop.Add(borderShopData.rowNum, borderShopData);
				}
			}
		}
		
		/// <summary>
		/// Reloads the speed-up potion rows on every call; each "#" row gives row number, cost
		/// goods, cost count and the time reduction value.
		/// </summary>
		private void LoadSpeedPotion()
		{
			if (dicPotion.Count > 0)
			{
				dicPotion.Clear();
			}
			
			TextAsset txt = ResourcesManager.GetInstance().Load("Data/manortrainspeed") as TextAsset;
			
			string[] txtLists = txt.text.Split('\n');
			for (int i = 0; i < txtLists.Length; i++)
			{
				txtLists[i] = txtLists[i].Trim();
				if (string.IsNullOrEmpty(txtLists[i]) || !txtLists[i].StartsWith("#")) continue;
				
				string[] infos = Regex.Split(txtLists[i], @"\s+");
				
				PotionData data = new PotionData();
				data.rowNum      = byte.Parse(infos[1]);
				
				data.goodsDetail.nGoodsID    = uint.Parse(infos[2]);
				data.goodsDetail.nCount      = uint.Parse(infos[3]);
				data.timeDecrease = uint.Parse(infos[4]);
				
				dicPotion.Add(data.rowNum, data);
			}
		}
		
		/// 根据行数取药水
		/// 
		/// 取药水数据
		/// 
		/// <param name="row">Row.</param>
		public PotionData GetTagRowPotion(byte row)
		{
			// Returns null for an unknown row instead of throwing.
			if (dicPotion.ContainsKey(row))
			{
				return dicPotion[row];
			}
			
			return null;
		}
		
		public Dictionary<Byte, PotionData> GetPotionDic()
		{
			return dicPotion;
		}

		/// <summary>
		/// Returns fReturn of the first bracket with nMin &lt;= value &lt; nMax, or 0 when no
		/// bracket matches, including when the list is empty.
		/// </summary>
		public float GetWishReturn(int value)
		{
			for (int i = 0; i < wishList.Count; i++)
			{
				if (value >= wishList[i].nMin &&
				    value <  wishList[i].nMax)
				{
					return wishList[i].fReturn;
				}
			}

			return 0;
		}
		
		/// <summary>
		/// Same bracket search as GetWishReturn, but returns the fAdd column.
		/// </summary>
		public float GetWishAdd(int value)
		{
			for (int i = 0; i < wishList.Count; i++)
			{
				if (value >= wishList[i].nMin &&
				    value <  wishList[i].nMax)
				{
					return wishList[i].fAdd;
				}
			}
			
			return 0;
		}

		public Dictionary<UInt16, BorderShopData> GetBorderShopData()
		{
			return dicBorderShop;
		}
		
		/// <summary>
		/// 根据行数取对应的领地商店物品
		/// </summary>
		/// <returns>领地商店物品数据.</returns>
		/// <param name="rowNum">行数.</param>
		public BorderShopData GetTagRowBorderShopData(ushort rowNum)
		{
			// Ordinary territory shop rows are found first; rows above 100 are never in this
			// dictionary, so they fall through to the gate shop reader.
			if (dicBorderShop.ContainsKey(rowNum))
            {
                return dicBorderShop[rowNum];
            }
			else if (rowNum > 100) //关卡商店
			{
				return Singleton<GateRewardReader>.GetInstance().GetTaglineShopItem(rowNum);
			}
			
			return null;
		}
		
		/// <summary>
		///判断物品是否可购买
		///如果landNeed==0
		///则表示无需解锁领地条件即可购买，需满足VIP和军衔条件
		///如果landNeed!=0
		///则表示需要解锁某领地
		/// </summary>
		/// <returns><c>true</c> if this instance can buy tag shop item the specified data; otherwise, <c>false</c>.</returns>
		/// <param name="data">Data.</param>
		public bool CanBuyTagShopItem(BorderShopData data, ref string condition)
		{
			// A requirement of 0 means none. The item is buyable only if every nonzero requirement
			// is met; condition receives a formatted message from string table 14 for each nonzero
			// requirement it checks.
			bool canBuy = true;
			//领地条件
			if(data.landNeed != 0)
			{
				BorderlandsData borderData = Singleton<BorderlandsReader>.GetInstance().GetBorderData(data.landNeed);
				// State 1 is the unlocked state, as used by CanTraining and HasAnyBorder.
				if (borderData.cState != 1)
				{
					canBuy = false;
				}
				
				//将状态不是已解锁的领地放入返回条件
				condition = string.Format(StringUtil.GetInstance().GetString(14u, 616u), borderData.strName);
			}
			
			if(data.vipNeed != 0)
			{
				ushort currVip = Game.GetInstance().mainShape.tagPPty.wVIP;
				if(currVip < data.vipNeed)
				{
					canBuy = false;
				}
				//Vip不满足的行数放入返回条件
				condition = string.Format(StringUtil.GetInstance().GetString(14u, 617u), data.vipNeed);
			}
			
			if(data.miliNeed != 0)
			{
				ushort miliRank = Game.GetInstance().mainShape.tagPPty.wMilitaryRank;
				if(miliRank < data.miliNeed)
				{
					canBuy = false;
				}
				//军衔不满足的行数放入返回条件
				condition = string.Format(StringUtil.GetInstance().GetString(14u, 618u), StringUtil.GetInstance().GetString(3u, data.miliNeed));
			}
			
			return canBuy;
		}
		
		/// <summary>
		/// Rebuilds robList from a server message; reads must follow the wire order exactly: count,
		/// per-target fields, then refresh price and next request time.
		/// </summary>
		public void DecodeBorderRobData(UMessage msg)
		{
			robList.Clear();
			
			UInt16 count = msg.ReaduShort();
			// isQuestRobData only records whether the server sent at least one target.
			if (count != 0)
            {
                isQuestRobData = true;
            }
            else
            {
                isQuestRobData = false;
            }
			
			for (int i = 0; i < count; i++)
			{
				BorderRobData data = new BorderRobData();
				data.manState = msg.ReadByte();
				data.guid = msg.ReadGuid();
				data.strName = msg.ReadString();
				UInt16 headID = msg.ReaduShort();
				byte adv = msg.ReadByte();
				
				// Head id and the following byte are turned into an icon name; the byte is read
				// whether or not the icon is used.
				data.strHeadICon = Singleton<MilitaryrankReader>.GetInstance().GetPlayerHeadIconSquare(headID, adv);
				
				data.wLevel =  msg.ReaduShort();
				data.dwFight = msg.ReadUInt();
				
				// The target's territories come as (id, level) pairs; their configured per-level
				// outputs are summed into goodsDic for robbable goods only. For example, two
				// territories yielding goods A as 10 and 20, with A in the filter, give
				// goodsDic[A] = 30.
				UInt16 borderCount = msg.ReaduShort();
				for (int j = 0; j < borderCount; j++)
				{
					UInt16 borderID = msg.ReaduShort();
					UInt16 borderLevel = msg.ReaduShort();
					
					// Ids and levels are narrowed to byte to match the table keys; GetOutput
					// returns null for unknown types or levels beyond the table, and those pairs
					// are then skipped.
					Dictionary<uint, int> dic = Singleton<BorderlandsReader>.GetInstance().GetOutput((byte)borderID, (byte)borderLevel);
					if (dic != null)
					{
						List<uint> list = new List<uint>(dic.Keys);
						for (int idNum = 0; idNum < list.Count; idNum++)
						{
							uint id = list[idNum];
							if (Singleton<BorderlandsReader>.GetInstance().CanRob(id))
							{
								if (data.goodsDic.ContainsKey(id))
								{
									data.goodsDic[id] += dic[id];
								}
								else
								{
									data.goodsDic.Add(id, dic[id]);
								}
							}
						}
					}
				}
				
				data.cdTime = CloverUtils.CPlusTime2CSharp(msg.ReadUInt());
				// A cooldown still in the future marks the target as already raided; the flag is
				// only ever set here, never cleared.
				if ((data.cdTime - Game.GetInstance().GetServerTime()).TotalSeconds > 0)
				{
					data.isSuccessRob = true;
				}
				
				robList.Add(data);
			}
			
			//更新的价格
			price4RefreshRob = msg.ReaduShort();
			
			//下次可请求数据的时间
			nextQuestRobTime = CloverUtils.CPlusTime2CSharp(msg.ReadUInt());
			
			GameObject obj = CloverUtils.GetUIObjByName("BorderRobPage");
			if (obj && obj.activeSelf)
			{
				BorderRobPage page = obj.GetComponent<BorderRobPage>();
				// Redraws only when the raid page is open and showing the raid list (robState 1).
				if (page.robState == 1)
				{
					page.UpdateView();
				}
			}
		}

		/// <summary>
		/// Linear search of the filter list from Manoratkgoods.
		/// </summary>
		public bool CanRob(uint GoodsID)
		{
			for (int i = 0; i < filterList4Rob.Count; i++)
			{
				if (GoodsID == filterList4Rob[i])
				{
					return true;
				}
			}

			return false;
		}
		
		/// <summary>
		/// level is 1-based: level n reads outputList[n-1]. Returns null when the type is unknown
		/// or the level exceeds the loaded levels.
		/// </summary>
		public Dictionary<uint, int> GetOutput(byte id, byte level)
		{
			BorderlandsOutputData outputData = null;
			if (allOutputDic.TryGetValue(id, out outputData))
			{
				if (outputData != null && level <= outputData.outputList.Count)
				{
					return outputData.outputList[level - 1];
				}
			}
			
			return null;
		}

		/// <summary>
		/// Same 1-based indexing as GetOutput, over the upgrade cost rows.
		/// </summary>
		public Dictionary<uint, int> GetCost(byte id, byte level)
		{
			BorderlandsCostData costData = null;
			if (allCostDic.TryGetValue(id, out costData))
			{
				if (costData != null && level <= costData.costList.Count)
				{
					return costData.costList[level - 1];
				}
			}

			return null;
		}
		
		/// <summary>
		///获取未祝福过的邻居数量
		/// </summary>
		/// <returns>The un wished friend count.</returns>
		public int GetUnWishedFriendCount()
		{
			// Caps the count by both the daily bless limit and the friend count, then subtracts
			// friends already wished. For example, limit 10, 6 friends and 2 wished give 4.
			int maxCount = Mathf.Min((int)Singleton<QuestManager>.GetInstance().GetBlessLimitTime(), Game.GetInstance().mainShape.mapFriend.Count);
            return maxCount - GetSendWishCount();
		}
		
		/// <summary>
		/// True when no cost row exists for this level, e.g. level 4 with 3 cost rows; false for
		/// unknown types.
		/// </summary>
		public bool isMaxLevel(byte id, byte level)
		{
			bool result = false; 
			
			BorderlandsCostData costData = null;
			if (allCostDic.TryGetValue(id, out costData))
			{
				if (costData != null && level > costData.costList.Count)
				                    {
				                        result = true;
					}
			}
			
			return result;
		}

		public bool CanTagBorderlandUp(byte id, byte level)
		{
			if (isMaxLevel(id, level))
			{
				return false;
			}
			
			Dictionary<uint, int> cost =  GetCost(id, level);
			// Every cost goods must be covered by the player's total holdings; the first shortfall
			// returns false.
			foreach (uint goodsID in cost.Keys)
			{
				if (Game.GetInstance().mainShape.GetGoodsTotalNum(goodsID) < cost[goodsID])
				{
					return false;
				}
			}

			return true;
		}
		
		/// <summary>
		///能否训练某个领地位置的部队，只有解锁了该领地且vip等级满足训练等级并且该位置没有部队在训练才返回true
		/// </summary>
		/// <returns><c>true</c> if this instance can training the specified cPos; otherwise, <c>false</c>.</returns>
		/// <param name="cPos">C position.</param>
		public bool CanTraining(byte cPos)
		{
			// Requires the slot to exist, its required territory to be unlocked (state 1), the VIP
			// level to be met and the slot to be free.
			if(allTrainingDic.ContainsKey(cPos))
			{
				BorderlandsTrainingData data = allTrainingDic[cPos];
				if(allBorderData.ContainsKey((ushort)data.cNeedBorderlands) &&
				   allBorderData[(ushort)data.cNeedBorderlands].cState == 1 && 
				   Game.GetInstance().mainShape.tagPPty.wVIP >= data.wNeedVip &&
				   data.guid == Guid.Empty)
				{
					return true;
				}
				else
					return false;
			}
			else
				return false;
		}
		
		/// <summary>
		///获取无法开始训练某个领地位置的部队原因的字串，该位置的部队正在训练则返回值为空
		/// </summary>
		/// <returns>The training condition.</returns>
		/// <param name="cPos">C position.</param>
		public string GetTrainingCondition(byte cPos)
		{
			string needString = "";
			BorderlandsTrainingData data = allTrainingDic[cPos];
			
			if(data != null)
			{
				// A territory missing from the table counts as not unlocked. Each unmet condition
				// adds its own line, so the result is empty when both conditions hold.
				if(!allBorderData.ContainsKey((ushort)data.cNeedBorderlands) ||
					allBorderData[(ushort)data.cNeedBorderlands].cState != 1)
				{
					needString = StringUtil.GetInstance().GetString(14u, 1000u) + 
						GetBorderName(data.cNeedBorderlands) + "\n";
				}
				
				if (Game.GetInstance().mainShape.tagPPty.wVIP < data.wNeedVip)
				{
					needString += StringUtil.GetInstance().GetString(14u, 1001u) + data.wNeedVip + "\n";
				}
			}
			
			return needString;
		}
		
		public List<BorderlandsTrainingData.InOutData> GetTrainingList(byte cPos)
		{
			if(allTrainingDic.ContainsKey(cPos))
				return allTrainingDic[cPos].trainingList;
			else
				return null;
		}
		
		public DateTime GetTrainingFinishTime(byte pos)
		{
			// An unknown position reports the current server time, i.e. already finished.
			if(allTrainingDic.ContainsKey(pos))
				return allTrainingDic[pos].trainingFinishTime;
			else
				return Game.GetInstance().GetServerTime();
		}
		
		/// <summary>
		/// Applies a server-confirmed speed-up: uses one speed-up, shows the confirmation tip,
		/// stores the new finish time converted from server time, then refreshes the potion table
		/// if the territory page exists.
		/// </summary>
		public void SetTrainingFinishTime(ushort pos, uint time)
		{
			leftSpeedTime--;
			Game.GetInstance ().ShowTips (StringUtil.GetInstance().GetString(11u,210u),null,0,true,0.8f);

			if (allTrainingDic.ContainsKey((byte)pos))
            {
                allTrainingDic[(byte)pos].trainingFinishTime = CloverUtils.CPlusTime2CSharp(time);
			}
			else
            {
                Debug.LogError("此位置" + pos + "没有部队在训练！无法调整训练完成时间！");
			}
			
			GameObject obj = CloverUtils.GetUIObjByName("BorderlandsPage");
            if (obj)
            {
                obj.GetComponent<BorderlandsPage>().UpdatePotionTable();
            }
		}
		
		/// <summary>
		/// Counts slots whose guid is set, i.e. occupied.
		/// </summary>
		public int GetTrainingTroopCount()
		{
			int count = 0;
			
			foreach (BorderlandsTrainingData data in allTrainingDic.Values)
			{
                if (data.guid != Guid.Empty)
				{
					count++;
				}
			}
			
			return count;
		}
		
		
		/// <summary>
		///获取训练的部队位置
		/// </summary>
		/// <returns>The troop training position.</returns>
		/// <param name="guid">Guid.</param>
		public byte GetTroopTrainingPos(Guid guid)
		{
			// Empty guid means a free slot, so it must not match; 0 is returned both for this and
			// for a guid that is not found.
			if (guid == Guid.Empty)
			{
				return 0;
			}
			
			foreach (BorderlandsTrainingData data in allTrainingDic.Values)
			{
				if (data.guid == guid)
				{
					return data.cPos;
				}
			}
			return 0;
		}
		
		/// <summary>
		///该位置的部队是否正在训练
		/// </summary>
		/// <returns><c>true</c>, if training was ised, <c>false</c> otherwise.</returns>
		/// <param name="pos">Position.</param>
		public bool IsTraining(byte pos)
		{
			if (allTrainingDic.ContainsKey(pos) && allTrainingDic[pos].guid != Guid.Empty)
				return true;
			else
				return false;
		}
		
		/// <summary>
		/// Plays the queued effect once: loads the prefab for state 1 (unlock) or 2 (upgrade) with
		/// its sound, attaches it to the building named by effect.id, and clears isShow.
		/// </summary>
		public void ShowEffect()
		{
			if (effect.isShow)
			{
				// effect.id is the territory id minus one, as set by UpdateBorderState, so
				// territory 1 maps to building BD_lingdi_0.
				GameObject Egg = GameObject.Find("Scene04/house/BD_lingdi_" + (effect.id));
				GameObject eff = null;
				
				if(effect.state == 1)
				{
					eff = ResourcesManager.GetInstance().Load("FX_Prefab/Shifa_26") as GameObject;
					AudioContorller.GetInstance().Play("Audio/ZLlingdi");
				}
				else if(effect.state == 2)
				{
					eff = ResourcesManager.GetInstance().Load("FX_Prefab/Shifa_27") as GameObject;
					AudioContorller.GetInstance().Play("Audio/Ldshengji");
				}
				else
				{
					Debug.Log("state error!");
					return;
				}
				
				eff = NGUITools.AddChild(Egg, eff);
				
				eff.transform.localPosition = new Vector3(0,1,0);
				eff.transform.localEulerAngles = new Vector3(270,0,0);
				// The effect instance is destroyed 2.5 seconds after it is spawned.
				GameObject.Destroy(eff, 2.5f);
				effect.isShow = false;
			}
		}
		
		/// <summary>
		/// 开放领地时更新领地状态
		/// </summary>
		/// <param name="id">领地ID</param>
		/// <param name="state">状态</param>
		public void UpdateBorderState(UInt16 id, byte state)
		{
			// Unlock path: updates or creates the entry; created entries get level 1 but no name
			// or dungeon id.
			if (allBorderData.ContainsKey(id))
			{
				allBorderData[id].cState = state;
			}
			else
			{
				//可能开放不按顺序
				BorderlandsData data = new BorderlandsData();
				data.wID = id;
				data.cState = state;
				data.wLevel = 1;	//解锁时默认为1级
				allBorderData.Add(id, data);
			}
			//开放领地做特效
			if (state == 1)
			{
				effect.id = (UInt16)(id - 1);
				effect.state = 1;
				effect.isShow = true;
			}
		}
		/// <summary>
		/// 更新领地状态
		/// </summary>
		/// <param name="id">领地ID</param>
		/// <param name="state">状态</param>
		public void UpdateBorderState(UInt16 id, byte state, UInt16 level)
		{
			// Sync path from server data: sets state and level without queuing any effect.
			if (allBorderData.ContainsKey(id))
			{
				allBorderData[id].cState = state;
				allBorderData[id].wLevel = level;
			}
			else
			{
				//可能开放不按顺序
				BorderlandsData data = new BorderlandsData();
				data.wID = id;
				data.cState = state;
				data.wLevel = level;
				allBorderData.Add(id, data);
			}
		}
		
		/// <summary>
		///领地升级完成时更新等级并播放特效
		/// </summary>
		/// <param name="id">领地ID</param>
		/// <param name="level">等级</param>
		public void UpdateBorderState(UInt16 id, UInt16 level)
		{
			// Upgrade path: only existing territories are updated; it queues effect state 2 and
			// refreshes the info page if present. Ids and levels are narrowed to byte for the
			// page.
			if (allBorderData.ContainsKey(id))
			{
				allBorderData[id].wLevel = level;
				effect.id = (UInt16)(id - 1);
				effect.state = 2;
				effect.isShow = true;
				      
				GameObject mBorderInfo = CloverUtils.GetUIObjByName("BorderInfoPage");
				if (mBorderInfo)
				{
					mBorderInfo.GetComponent<BorderInfoPage>().UpdateView((byte)id, (byte)level);
				}
			}
		}
		
		public BorderlandsData GetBorderData(UInt16 wID)
		{
			if (allBorderData.ContainsKey(wID))
			{
				return allBorderData[wID];
			}
			else
				return null;
		}
		
		public void AddTrainingTroop(Guid guid, UInt16 pos, uint time)
		{
			// Guid is only assigned if the troop is not already training in some slot; the finish
			// time is always overwritten from the server's time value.
			if(!HasTroopTraining(guid))
			{
				allTrainingDic[(byte)pos].guid = guid;
			}
			allTrainingDic[(byte)pos].trainingFinishTime = CloverUtils.CPlusTime2CSharp(time);
		}
		
		public void AddTrainingTroop(Guid guid, UInt16 pos, byte type)
		{
			// type is a 1-based index into the slot's training options, and nTime is in hours:
			// type 2 with nTime 8 finishes 8 hours after the current server time.
			if (!HasTroopTraining(guid))
			{
				allTrainingDic[(byte)pos].guid = guid;
				allTrainingDic[(byte)pos].trainingFinishTime = Game.GetInstance().GetServerTime().AddHours(allTrainingDic[(byte)pos].trainingList[type - 1].nTime);
				UpdateTrainingPage();
			}
		}
		
		public void RomoveTrainingTroop(Guid guid, UInt16 pos)
		{
			// Clears the slot at pos only when the guid is found training in some slot.
			if(HasTroopTraining(guid))
			{
				allTrainingDic[(byte)pos].guid = Guid.Empty;
				UpdateTrainingPage();
			}
		}
		
		public void RomoveTrainingTroop(byte pos)
		{
			// Position variant: clears the slot only if it is occupied, so a free slot does not
			// trigger a page refresh.
			if (allTrainingDic.ContainsKey(pos) && allTrainingDic[pos].guid != Guid.Empty)
			{
				allTrainingDic[pos].guid = Guid.Empty;
				UpdateTrainingPage();
			}
		}
		
		/// <summary>
		///获取训练中的部队列表
		/// </summary>
		/// <returns>The training troop list.</returns>
		public List<TroopSelf> GetTrainingTroopList()
		{
			List<TroopSelf> resultList = new List<TroopSelf>();
			foreach (BorderlandsTrainingData data in allTrainingDic.Values)
			{
                // One troop per occupied slot, looked up by guid from the player's troop list.
                if (data.guid != Guid.Empty)
				{
					resultList.Add(Game.GetInstance().mainShape.GetTroop(data.guid));
				}
			}
			
			return resultList;
		}
		
		private bool HasTroopTraining(Guid guid)
		{
			// Guid.Empty marks free slots, so it must never count as a training troop.
			if (guid == Guid.Empty)
			{
				return false;
			}
			
			foreach (BorderlandsTrainingData data in allTrainingDic.Values)
			{
				if (data.guid == guid)
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		///该部队是否正在训练
		/// </summary>
		/// <returns><c>true</c>, if training was ised, <c>false</c> otherwise.</returns>
		/// <param name="guid">Guid.</param>
		public bool IsTraining(Guid guid)
		{
			return HasTroopTraining(guid);
		}
		
		private void UpdateTrainingPage()
		{
			GameObject borderlandsPageObj = CloverUtils.GetUIObjByName("BorderlandsPage");
			if (borderlandsPageObj)
			{
				borderlandsPageObj.GetComponent<BorderlandsPage>().UpdateTrainingTroop();
			}
		}


		public Dictionary<UInt16, BorderlandsData> GetBorderDataDic()
		{
			return allBorderData;
		}

		/// <summary>
		/// Promotes locked (state 0) territories to state 2 when they have no dungeon requirement
		/// (id 0) or that dungeon is completed; other states are left as they are.
		/// </summary>
		public void UpdateBorderState()
		{
			// Keys are copied first because entries are changed while looping.
			List<UInt16> idList = new List<UInt16>(allBorderData.Keys);
			for (UInt16 i = 0; i < idList.Count; i++)
			{
				UInt16 id = idList[i];
				if (allBorderData[id].cState == 0)
				{
					if (allBorderData[id].nDungeonID == 0 ||
					    Singleton<DungeonDataReader>.GetInstance().IsCompleteDungeon(allBorderData[id].nDungeonID))
                    {
                        allBorderData[id].cState = 2;
                    }
				}
			}
		}

		public string GetBorderName(UInt16 wPos)
		{
			if (allBorderData.ContainsKey(wPos))
			{
				return allBorderData[wPos].strName;
			}
			else
				return "";
		}

		/// <summary>
		/// Daily reset: requests fresh territory data from the server, reloads the shop table, and
		/// sets every friend's wish state back to 0.
		/// </summary>
		public void ResetFriendWishState()
		{
			NetManager.getInstance().QuestBorderData();
			
			LoadShop();

			// Iterates over a copy of the friend keys while writing through the dictionary
			// indexer.
			List<string> keys = new List<string>(Game.GetInstance().mainShape.mapFriend.Keys);			
			for (int i = 0; i < keys.Count; i++)
			{
				Game.GetInstance().mainShape.mapFriend[keys[i]].cWishState = 0;
			}
		}
		
		public bool HasAnyBorder()
		{
			foreach (BorderlandsData data in allBorderData.Values)
			{
				if (data.cState == 1)
				{
					return true;
				}
			}

			return false;
		}
		
		/// <summary>
		/// Counts friends whose cWishState is 1 (already wished); GetUnWishedFriendCount subtracts
		/// this.
		/// </summary>
		public int GetSendWishCount()
		{
			List<tagFriend> friendDic = new List<tagFriend>();
			
			//查找角色好友数据
			Dictionary<string, tagFriend> tagFriendDic = Game.GetInstance().mainShape.mapFriend;
			foreach (KeyValuePair<string, tagFriend> keyPair in tagFriendDic)
			{
				friendDic.Add(keyPair.Value);
			}
			
			int count = 0;
			for (int i = 0; i < friendDic.Count; i++)
			{
				if (friendDic[i].cWishState == 1)
				{
					count++;
				}
			}
			
			return count;
		}

		/// <summary>
		///报复后删除该报复目标
		/// </summary>
		public void DeleteRevangeTarget()
		{
			// Removes only the first entry matching revangeTarget; the loop breaks right after
			// RemoveAt, so the cached count is never used on the shortened list.
			for (int i = 0, count = revangeList.Count; i < count; i++)
			{
				if (revangeList[i].guid == revangeTarget)
				{
					revangeList.RemoveAt(i);
					break;
				}
			}
			
			GameObject page = CloverUtils.GetUIObjByName("BorderRobPage");
			if (page != null)
			{
				page.GetComponent<BorderRobPage>().UpdateView();
			}
		}
		
		/// <summary>
		///战斗胜利，将劫掠对象的冷却时间设置为10分钟
		/// </summary>
		public void RobWin()
		{
			// Empty robGuid means no raid target was recorded, so nothing changes.
			if (robGuid == Guid.Empty)
			{
				return;
			}
			
			for (int i = 0; i < robList.Count; i++)
			{
				if (robList[i].guid == robGuid)
				{
					robList[i].isSuccessRob = true;
					// Sets a 10-minute cooldown from the current server time on the first matching
					// target only.
					robList[i].cdTime = Game.GetInstance().GetServerTime().AddMinutes(10);
					return;	
				}
			}
		}
		
		/// <summary>
		///检验能否将数据放入营救列表
		/// </summary>
		/// <returns><c>true</c>, if tag can rescue was checked, <c>false</c> otherwise.</returns>
		/// <param name="data">Data.</param>
		public bool CheckTagCanRescue(HworkerInfoData data)
		{	
			// Returns true when dicRescue already holds an entry with the same cmdName, goodsID
			// and time.
			foreach (KeyValuePair<Guid, HworkerInfoData> who in dicRescue)
			{
				if (who.Value.cmdName == data.cmdName && who.Value.goodsID == data.goodsID && who.Value.time == data.time)
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		///将数据中的美女副官设为被抢走
		/// </summary>
		/// <param name="data">Data.</param>
		public void SetTagHgirlRobed(HworkerInfoData data)
		{
			// Every rescuable message for this goods id is marked as robbed, whatever its cmdName.
			for (int i = hwInfoList.Count - 1; i >= 0; i--)
			{
				if (hwInfoList[i].goodsID == data.goodsID && hwInfoList[i].msgType == hWorkerMsgType.HW_CANRESCUE)
				{
					hwInfoList[i].msgType = hWorkerMsgType.HW_ROBED;
				}
			}
			
			// Keys are collected first and removed afterwards, since a dictionary cannot be
			// changed while it is being enumerated.
			List<Guid> removeKeys = new List<Guid>();
			foreach (KeyValuePair<Guid, HworkerInfoData> who in dicRescue)
			{
				if (who.Value.cmdName == data.cmdName && who.Value.goodsID == data.goodsID)
				{
					removeKeys.Add(who.Key);
				}
			}
			for (int i = 0; i < removeKeys.Count; i++)
			{
				dicRescue.Remove(removeKeys[i]);
			}
		}
		
		/// <summary>
		///在dicHWorker中删除数据
		/// </summary>
		/// <param name="data">Data.</param>
		public void DeleteTagHgirlFromDicHWorker(HworkerInfoData data)
		{
			foreach (KeyValuePair<UInt16, hWorkerData> who in dicHWorker)
			{
				// Entries match on cmdName and goodsID. Removal is followed by an immediate break
				// because continuing the foreach after Remove would invalidate the enumerator.
				if (who.Value.cmdName == data.cmdName && who.Value.goodsID == data.goodsID)
				{
					dicHWorker.Remove(who.Key);
					if (dichRob.ContainsKey(who.Value.hGuid))
					{
						// Once the dispatch is gone, the same deputy becomes catchable again in
						// the catch list.
						dichRob[who.Value.hGuid].canRob = true;
					}
					break;
				}
			}
			
			GameObject posPage = CloverUtils.GetUIObjByName("HWorkerPage");
			if (posPage)
			{
				posPage.GetComponent<HWorkerPage>().UpdatePosConditions();
			}
		}
		
		/// <summary>
		///获取位置中的派出的数据
		/// </summary>
		/// <returns>The tar position hgirl data.</returns>
		/// <param name="pos">Position.</param>
		public hWorkerData GetTarPosHgirlData(UInt16 pos)
		{
			// Returns null for an empty position.
			if (dicHWorker.ContainsKey(pos))
			{
				return dicHWorker[pos];
			}
			else
				return null;
		}
		
		/// <summary>
		///根据guid查找可以抓捕的美女副官数据
		/// </summary>
		/// <returns>The rob tag data.</returns>
		/// <param name="guid">Guid.</param>
		public hRobData GetRobTagData(Guid hGuid)
		{
			if (dichRob.ContainsKey(hGuid))
			{
				return dichRob[hGuid];
			}
			else
				return null;
		}
		
		/// <summary>
		///根据guid查找可以报复的数据
		/// </summary>
		/// <returns>The revange tag data.</returns>
		/// <param name="guid">Guid.</param>
		public hRobData GetRevangeTagData(Guid hGuid)
		{
			if (dichRevange.ContainsKey(hGuid))
			{
				return dichRevange[hGuid];
			}
			else
				return null;
		}
		
		/// <summary>
		///将报复列表中的部分数据删除
		/// </summary>
		/// <param name="cmdGuid">Cmd guid.</param>
		public void DeleteTarEnemyInDicRevange(Guid cmdGuid)
		{
			// Removes the first entry whose cmdGuid matches, then breaks at once for the same
			// enumerator reason; the arrest list is redrawn only when it is open in revenge mode.
			foreach (KeyValuePair<Guid, hRobData> who in dichRevange)
			{
				if (who.Value.cmdGuid == cmdGuid)
				{
					dichRevange.Remove(who.Key);
					break;
				}
			}
			
			GameObject page = CloverUtils.GetUIObjByName("HWorkerPage");
			if (page)
			{
				HWorkerPage pgs = page.GetComponent<HWorkerPage>();
				if (pgs.arrest.activeSelf && pgs.arrestPage.isRevange)
				{
					pgs.arrestPage.UpdateTarList();
				}
			}
		}
		
		/// <summary>
		/// Copies the dictionary values into a new list and sorts it with SortFunc; the dictionary
		/// itself is not reordered.
		/// </summary>
		public List<hRobData> SortTarDic(Dictionary<Guid, hRobData> dic)
		{
			List<hRobData> tarList = new List<hRobData>();
			foreach (KeyValuePair<Guid, hRobData> who in dic)
			{
				tarList.Add(who.Value);
			}
			
			tarList.Sort(SortFunc);
			
			return tarList;
		}
		
		//排序比较方法
		//能抓可以抓捕的美女副官排在前面
		private int SortFunc(hRobData data1, hRobData data2)
		{
			int result = 0;
			
			if (data2.canRob)
			{
				if (!data1.canRob)
				{
					result = 1;
				}
				else
				{
					result = 0;
				}
			}
			else
			{
				if (data1.canRob)
				{
					result = -1;
				}
				else
				{
					result = 0;
				}
			}
			if (result == 0)
			{
				bool robbed1 = CheckTagIsRobed(data1.hGuid);
				bool robbed2 = CheckTagIsRobed(data2.hGuid);
				if (robbed2)
				{
					if (!robbed1)
					{
						result = 1;
					}
					else
					{
						result = 0;
					}
				}
				else
				{
					if (robbed1)
					{
						result = -1;
					}
					else
					{
						result = 0;
					}
				}
			}
			
			return result;
		}
		
		/// <summary>
		///根据goodsid获取营救目标的数据
		/// </summary>
		/// <returns>The tag rescue data.</returns>
		/// <param name="hGoodsID">H goods I.</param>
		public HworkerInfoData GetTagRescueData(uint hGoodsID)
		{
			// Returns the first rescue entry with that goods id, or null; cmdName is not compared.
			foreach (KeyValuePair<Guid, HworkerInfoData> data in dicRescue)
			{
				if (data.Value.goodsID == hGoodsID)
				{
					return data.Value;
				}
			}
			
			return null;
		}
		
		/// <summary>
		///查找是否是已经抓过的美女副官
		/// </summary>
		/// <returns><c>true</c>, if tag is robed was checked, <c>false</c> otherwise.</returns>
		/// <param name="hguid">Hguid.</param>
		public bool CheckTagIsRobed(Guid hguid)
		{
			// True when any dispatched deputy in dicHWorker has this hGuid.
			foreach (KeyValuePair<UInt16, hWorkerData> data in dicHWorker)
			{
				if (data.Value.hGuid == hguid)
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		///将被营救过的美女副官在dicHWorker中设为已营救
		/// </summary>
		/// <param name="data">Data.</param>
		public void TagHGirlRescued(uint hGirlID, string cmdName)
		{
			// Matches on goods id and cmdName; only the first match is removed, with a break so
			// the enumerator is not used after Remove.
			foreach (KeyValuePair<UInt16, hWorkerData> data in dicHWorker)
			{
				if (data.Value.goodsID == hGirlID && data.Value.cmdName == cmdName)
				{
					dicHWorker.Remove(data.Key);
					break;
				}
			}
			
			GameObject page = CloverUtils.GetUIObjByName("HWorkerPage");
			if (page)
			{
				page.GetComponent<HWorkerPage>().UpdatePosConditions();
			}
		}

		/// <summary>
		///  收到不可以被抓捕的队伍后，加入管理
		/// </summary>
		/// <param name="hGuid"></param>
		/// <param name="state"></param>
		public void SetTagRobState(Guid hGuid, bool state)
		{
			// An unknown guid is only logged, and the method returns without refreshing the page.
			if (dichRob.ContainsKey(hGuid))
			{
				dichRob[hGuid].canRob = state;
			}
            else
            {
                Debug.Log("收到不能抓捕的美女副官的guid" + hGuid + "不存在于dichRob中！");
                return;
            }

			GameObject page = CloverUtils.GetUIObjByName("HWorkerPage");
			// Refreshes the target list only while the arrest panel is active.
			if (page && page.GetComponent<HWorkerPage>().arrest.activeSelf)
			{
				page.GetComponent<HWorkerPage>().arrestPage.UpdateTarList();
			}
		}
	}
}
