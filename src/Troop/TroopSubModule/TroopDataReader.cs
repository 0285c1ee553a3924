/*
 * Parses whitespace-separated text tables loaded through ResourcesManager into lookups for
 * combination skills, per-model display data, upgrade needs, buff chains, extra buff
 * prerequisites, decomposition costs and partner slot levels, then answers queries against them
 * and against the live state in Game's mainShape. Each loader trims every line and splits it on
 * runs of whitespace. Most accept only lines starting with '#', so column 0 is the marker and data
 * begins at column 1. Load runs five loaders; LoadCombData and LoadOtherData must be called
 * separately before GetTroopCombData or GetTroopOtherData can find anything.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System;

namespace CalriVex
{
	public class TroopDataReader : Singleton<TroopDataReader>
	{
		/// <summary>
		/// One decomposition cost band: a troop whose PJ lies in the inclusive range
		/// lowerPJ..upperPJ costs cost. GetTagTroopDecomCost scans a list of these in file order
		/// and takes the first match.
		/// </summary>
		private class ArmyDecomData
		{
			public byte		lowerPJ;
			public byte		upperPJ;
			public ushort	cost;
		}
		
		/// <summary>
		/// Keyed by the troop type in column 1 of each row; a second row with the same type makes
		/// Dictionary.Add throw.
		/// </summary>
		private Dictionary<byte, TroopCombData> combDic;
		/// <summary>
		/// Keyed by "Unit/" plus column 0, so lookups through GetTroopOtherData must include that
		/// prefix.
		/// </summary>
		private Dictionary<string, TroopOtherData> otherDic;
		/// <summary>
		/// Keyed by the army ID in column 1; filled by LoadUpgrade and read by FindUpgradeData.
		/// </summary>
		private Dictionary<uint, TroopUpgrade> upgradDic;
		/// <summary>
		/// Buff rows in file order; LoadTecData builds listTecSeg from this same order.
		/// </summary>
		List<TechnologyData>		listTec = new List<TechnologyData>();
		/// <summary>
		/// Each segment spans one buff chain from its first ID to the ID whose next ID is 0;
		/// lookups test IDs numerically against this inclusive range.
		/// </summary>
		public List<TechnologySeg>	listTecSeg = new List<TechnologySeg>();
		public List<TechnologyExtro> listTecExtro = new List<TechnologyExtro>();
		
		/// <summary>
		/// Maps an XD value to its PJ cost bands, in the order they appear on the row.
		/// </summary>
		private Dictionary<ushort, List<ArmyDecomData>> dicArmyDecom = new Dictionary<ushort, List<ArmyDecomData>>();

		/// <summary>
		/// Maps column 1 to a level that HasAnyPartnerFree compares with the player's level.
		/// </summary>
		public Dictionary<ushort, ushort>	dicPartnerPos = new Dictionary<ushort, ushort>();

		public List<int> listUnMountCombSkills = new List<int>();

		public TroopDataReader()
		{
			combDic = new Dictionary<byte, TroopCombData>();
			otherDic = new Dictionary<string, TroopOtherData>();
			upgradDic = new Dictionary<uint, TroopUpgrade>();
		}

		/// <summary>
		/// Combination and model data are not loaded here; they have their own public loaders.
		/// </summary>
		public void Load()
		{
			this.LoadUpgrade();
			this.LoadTecData();
			this.LoadTecExtro();
			this.LoadArmyDecompose();
			this.LoadArmyPartner();
		}

		public void LoadCombData()
		{
			// A non-empty table makes the call a no-op, so repeat calls do not add duplicate keys.
			if (combDic.Count > 0)
			{
				return;
			}
			
			TextAsset ta = ResourcesManager.GetInstance().Load("Data/Armycombskill") as TextAsset;
			string[] lines = ta.text.Split('\n');
			for (int i = 0; i < lines.Length; ++i)
			{
				lines[i] = lines[i].Trim();
				if (string.IsNullOrEmpty(lines[i]) || !lines[i].StartsWith("#"))
				{
					continue;
				}
				
				// After the split, str[0] is the '#' marker itself.
				string[] str = Regex.Split(lines[i], "\\s+");
				
				TroopCombData tcd = new TroopCombData();
				tcd.cType = byte.Parse (str[1]);//兵种类型
				// Column 2 is the group count; each group takes two columns, a comma list then an
				// effect ID. With num = 2 the groups read columns 3,4 and then 5,6.
				int num = int.Parse(str[2]);
				for ( int index = 0 ; index < num ; index++ )
				{
					TroopCombData.CombItem item = new TroopCombData.CombItem();
					string[] temp = str[3+index*2].Split(',');//不入阵兵种
					for (int j =0;j<temp.Length;j++)
					{
						// Empty pieces from trailing or doubled commas are skipped instead of
						// parsed.
						if(!string.IsNullOrEmpty(temp[j]))
							item.listOther.Add(byte.Parse(temp[j]));
					}
					item.dwEffectID = int.Parse (str[4+index*2]); //组合技ID
					tcd.listCombGroup.Add(item);
				}
				combDic.Add(tcd.cType, tcd);
			}
		}
		
		public void LoadOtherData()
		{
			if (otherDic.Count > 0)
			{
				return;
			}
			
			TextAsset ta = ResourcesManager.GetInstance().Load("Data/ArmyOtherData") as TextAsset;
			string[] lines = ta.text.Split('\n');
			for (int i = 0; i < lines.Length; ++i)
			{
				lines[i] = lines[i].Trim();
				// This table has no '#' filter, so every non-empty line, including any header, is
				// parsed with data starting at column 0.
				if (string.IsNullOrEmpty(lines[i]))
				{
					continue;
				}
				
				string[] str = Regex.Split(lines[i], "\\s+");
				
				TroopOtherData tod = new TroopOtherData();
				tod.strModelID 	= "Unit/"+ str[0];
				// A literal "0" means none: paths become null, positions Vector3.zero, and the
				// shadow type falls back to 1.
				tod.strEffect 	= str[1] != "0" ? "FX_Prefab/"+ str[1] : null;
				tod.effectPos 	= str[2] != "0" ? CloverUtils.String2Vector3(str[2]) : Vector3.zero;
				
				tod.strLastingEffect 	= str[3] != "0" ? "FX_Prefab/"+ str[3] : null;
				tod.lastingEffectPos 	= str[4] != "0" ? CloverUtils.String2Vector3(str[4]) : Vector3.zero;
				tod.cShadowType 		= str[5] != "0" ? byte.Parse(str[5]) : (byte)1;
				
				tod.strDieAudio 	= str[6] != "0" ? "Audio/Battlefield/"+ str[6] : null;
				tod.strMoveAduio 	= str[7] != "0" ? "Audio/Battlefield/"+ str[7] : null;
				tod.strFightAudio 	= str[8] != "0" ? "Audio/Battlefield/"+ str[8] : null;

				otherDic.Add(tod.strModelID, tod);
			}
		}

		private void LoadArmyPartner()
		{
			if (dicPartnerPos.Count > 0)
			{
				return;
			}
			
			TextAsset ta = ResourcesManager.GetInstance().Load("Data/ArmyPartner") as TextAsset;
			string[] lines = ta.text.Split('\n');
			for (int i = 0; i < lines.Length; ++i)
			{
				lines[i] = lines[i].Trim();
				if (string.IsNullOrEmpty(lines[i]) || !lines[i].StartsWith("#"))
				{
					continue;
				}
				
				string[] str = Regex.Split(lines[i], "\\s+");
				dicPartnerPos.Add( ushort.Parse(str[1]), ushort.Parse(str[2]) );
			}
		}
		
		private void LoadUpgrade()
		{
			// Clears first, so unlike the other loaders a second call rebuilds the table from the
			// asset.
			upgradDic.Clear();
			
			TextAsset ta = ResourcesManager.GetInstance().Load("Data/armyupgrade") as TextAsset;
			string[] lines = ta.text.Split('\n');
			for (int i = 0; i < lines.Length; ++i)
			{
				lines[i] = lines[i].Trim();
				if (string.IsNullOrEmpty(lines[i]) || !lines[i].StartsWith("#"))
				{
					continue;
				}
				
				string[] str = Regex.Split(lines[i], "\\s+");
				
				TroopUpgrade tu = new TroopUpgrade();
				uint id		= uint.Parse(str[1]);
				tu.nNextID	= uint.Parse(str[2]);
				tu.nNeedLevel = ushort.Parse(str[3]);
				int num			= int.Parse(str[4]);
				// Column 4 counts goods pairs; pair i reads the goods ID at 5+2i and the count at
				// 6+2i, so num = 2 reads columns 5,6 and 7,8.
				for ( int index = 0 ; index < num ; index ++ )
				{
					int k = index * 2;
					BaseDef.tagDropGoods tdg = new BaseDef.tagDropGoods();
					tdg.nGoodsID		=	uint.Parse(str[5+k]);
					tdg.nCount			=	uint.Parse(str[6+k]);
					tu.listNeedGoods.Add(tdg);	
				}
				upgradDic.Add(id, tu);
			}
		}

		public void LoadTecData()
		{
			if (listTec.Count > 0)
			{
				return;
			}

			TextAsset ta = ResourcesManager.GetInstance().Load("Data/STbuff") as TextAsset;
			string[] lines = ta.text.Split('\n');

			// chan means the next row opens a new chain. A segment opens at the first row after a
			// terminator and closes at the row whose next ID is 0, so each chain must be
			// contiguous in the file. Rows 101→102, 102→103, 103→0 give one segment 101..103.
			bool chan = true;
			TechnologySeg ts = null;
			for (int i=0; i<lines.Length; ++i)
			{
				lines[i] = lines[i].Trim();
				if (string.IsNullOrEmpty(lines[i]) || !lines[i].StartsWith("#"))
				{
					continue;
				}

				string[] str = Regex.Split(lines[i], "\\s+");
				TechnologyData tec = new TechnologyData();
				tec.dwBuffID		= uint.Parse(str[1]);
				tec.dwNextBuffID	= uint.Parse(str[2]);
				tec.dwExp			= uint.Parse(str[3]);
				int num				= int.Parse(str[4]);
				// Effect types come from columns 5 through 4+num.
				tec.listEffectType.Clear();
				for (int j=0; j<num; ++j)
				{
					tec.listEffectType.Add((BaseDef.TROOP_TYPE)int.Parse(str[5+j]));
				}
				listTec.Add(tec);

				if (chan)
				{
					chan = false;
					ts = new TechnologySeg();
					ts.dwBegin = tec.dwBuffID;
					listTecSeg.Add(ts);
				}
				if (tec.dwNextBuffID == 0)
				{
					chan = true;
					ts.dwEnd = tec.dwBuffID;
				}
			}
		}
		
		private void LoadTecExtro()
		{
			if (listTecExtro.Count > 0)
			{
				return;
			}

			TextAsset ta = ResourcesManager.GetInstance().Load("Data/STbuffExtro") as TextAsset;
			string[] lines = ta.text.Split('\n');
			
			for (int i=0; i<lines.Length; ++i)
			{
				lines[i] = lines[i].Trim();
				if (string.IsNullOrEmpty(lines[i]) || !lines[i].StartsWith("#"))
				{
					continue;
				}
				
				string[] str		= Regex.Split(lines[i], "\\s+");
				TechnologyExtro te	= new TechnologyExtro();
				te.dwBuffIndex	= uint.Parse(str[1]);
				int num			= int.Parse(str[2]);
				// Column 2 counts prerequisite pairs: key at 3+2k, value at 4+2k. A repeated key
				// within one row makes Add throw.
				for (int k=0; k<num; ++k)
				{
					int j = k * 2;
					te.dicPreBuff.Add(uint.Parse(str[3+j]), ushort.Parse(str[4+j]));
				}
				listTecExtro.Add(te);
			}
		}

		private void LoadArmyDecompose()
		{
			if (dicArmyDecom.Count > 0)
			{
				return;
			}
			
			TextAsset ta = ResourcesManager.GetInstance().Load("Data/armydecomcost") as TextAsset;
			string[] lines = ta.text.Split('\n');
			
			for (int i=0; i<lines.Length; ++i)
			{
				lines[i] = lines[i].Trim();
				if (string.IsNullOrEmpty(lines[i]) || !lines[i].StartsWith("#"))
				{
					continue;
				}
				
				string[] str				= Regex.Split(lines[i], "\\s+");
				ushort xd					= ushort.Parse(str[1]);
				List<ArmyDecomData> dicData	= new List<ArmyDecomData>();
				int num = int.Parse(str[2]);
				// Each band takes three columns: lower bound at 3+3k, upper at 4+3k, cost at 5+3k.
				// The second band (k = 1) therefore reads columns 6, 7 and 8.
				for (int k=0; k<num; ++k)
				{
					ArmyDecomData adData = new ArmyDecomData();
					adData.lowerPJ = byte.Parse(str[3+3*k]);
					adData.upperPJ = byte.Parse(str[4+3*k]);
					adData.cost = ushort.Parse(str[5+3*k]);
					dicData.Add(adData);
				}
				dicArmyDecom.Add(xd, dicData);
			}
		}

		/// <summary>
		/// The stored row is never returned; callers get what Clone produces, or null when no buff
		/// ID matches.
		/// </summary>
		public TechnologyData GetTecData(uint id)
		{
			for (int i=0; i<listTec.Count; ++i)
			{
				TechnologyData t = listTec[i];
				if (t.dwBuffID == id)
				{
					return t.Clone() as TechnologyData;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Index of the first segment whose inclusive range holds buffID, or -1 if none does;
		/// GetTecIndex applies the same test.
		/// </summary>
		public int GetSegIndexByID(uint buffID)
		{
			for (int i=0; i<listTecSeg.Count; ++i)
			{
				if (buffID >= listTecSeg[i].dwBegin && buffID <= listTecSeg[i].dwEnd )
				{
					return i;
				}
			}
			return -1;
		}

		public TechnologySeg GetSegByID(uint buffID)
		{
			for (int i=0; i<listTecSeg.Count; ++i)
			{
				if (buffID >= listTecSeg[i].dwBegin && buffID <= listTecSeg[i].dwEnd )
				{
					return listTecSeg[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Replaces the last decimal digit with 7, so 1234 becomes 1237, then returns that army's
		/// skill list. Returns null when ArmyDataReader has no such army.
		/// </summary>
		public List<int> GetMaxPJSkillList(int id)
		{
			id /= 10;
			id = id * 10 + 7;//满破
			List<int> list = null;
			ArmyData data = Singleton<ArmyDataReader>.GetInstance().GetArmyData((ushort)id);
			if ( data != null )
				list = data.listSkill;
			return list;
		}
		
		public TroopCombData GetTroopCombData(byte cCombType)
		{
			TroopCombData data = null;
			// TryGetValue leaves data null when absent, so null means either an unknown type or
			// that LoadCombData has not run yet.
			combDic.TryGetValue(cCombType, out data);
			return data;
		}
		
		public TroopUpgrade FindUpgradeData(uint nID)
		{
			if(upgradDic.ContainsKey(nID))
				return  upgradDic[nID];
			return null;
		}
		
		/// <summary>
		/// Needs an upgrade row for the army ID, a troop level of at least nNeedLevel, and a
		/// holding of at least the listed count for every required goods entry. Any failed check
		/// returns false.
		/// </summary>
		public bool CanUpgrade(TroopSelf troop)
		{
			TroopUpgrade data = Singleton<TroopDataReader>.GetInstance().FindUpgradeData(troop.tagTPty.wArmyID);
			
			if (data == null)
			{
				return false;
			}
			
			if (troop.tagTPty.wLevel < data.nNeedLevel)
			{
				return false;
			}
			
			for (int i=0; i<data.listNeedGoods.Count; ++i)
			{
				BaseDef.tagDropGoods dropGoods = data.listNeedGoods[i];
				if (Game.GetInstance().mainShape.GetGoodsTotalNum(dropGoods.nGoodsID) < dropGoods.nCount)
				{
					return false;
				}
			}

			return true;
		}
		
		/// <summary>
		/// True on the first packaged item whose equip type equals et and whose occupation is
		/// PT_ALL or this troop's type.
		/// </summary>
		public bool CanMount(TroopSelf troop, BaseDef.EQUIP_TYPE et)
		{
			foreach (tagGoods good in Game.GetInstance().mainShape.m_mapPackage.Values)
			{
				int cEpType = (int)good.goods.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_EQUIPTYPE).lValue1;
				int cOccu = (int)good.goods.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_OCCUPATION).lValue1;
				if ((int)et == cEpType)
				{
					if(cOccu==(byte)BaseDef.PERSON_TYPE.PT_ALL
					   || troop.tagTPty.wType == cOccu)
						return true;
				}
				
			}
			return false;
		}
		
		public bool CanMount(TroopSelf troop)
		{
			// Checks every equip type from ET_WEAPON up to MAX, not including MAX. Slots that are
			// already filled are skipped.
			for (BaseDef.EQUIP_TYPE et = BaseDef.EQUIP_TYPE.ET_WEAPON; et < BaseDef.EQUIP_TYPE.MAX; ++et)
			{
				if (!troop.HasMount(et))
				{
					if (CanMount(troop, et))
					{
						return true;
					}
				}
			}
			return false;
		}
		
		public bool HasBetterEquip(TroopSelf troop)
		{
			// Troops not in the line-up always return false.
			if (!troop.IsFight())
				return false;

			foreach (tagGoods goods in troop.m_mapEquipt.Values)
			{
				if (Game.GetInstance().mainShape.HasBetterEquip(goods.goods))
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// True as soon as any fighting troop can upgrade or can fill an empty slot from the
		/// package.
		/// </summary>
		public bool CanUpgrade()
		{
			Dictionary<System.Guid, TroopSelf> troops = Game.GetInstance().mainShape.m_mapTroop;
			foreach (KeyValuePair<System.Guid, TroopSelf> pair in troops)
			{
				if (pair.Value.IsFight())
				{
					if (CanUpgrade(pair.Value))
					{
						return true;
					}
					
					if (CanMount(pair.Value))
					{
						return true;
					}
				}
			}
			
			return false;
		}
		
		public TroopOtherData GetTroopOtherData(string modelID)
		{
			TroopOtherData data = null;
			otherDic.TryGetValue(modelID, out data);
			return data;
		}
		
		public ushort GetTagTroopDecomCost(TroopSelf troop)
		{
			// Returns the cost of the first band for the troop's XD whose range holds its PJ. With
			// bands (1,3,50) and (4,7,80), PJ 5 gives 80. Returns 0 when there is no table or no
			// band matches.
			ushort xd = troop.armyData.XD;
			byte pj = troop.armyData.PJ;
			List<ArmyDecomData> dicData = null;
			if (dicArmyDecom.ContainsKey(xd))
			{
				dicArmyDecom.TryGetValue(xd, out dicData);
			}
			if (dicData != null)
			{
				for (int j = 0, num = dicData.Count; j < num; ++j)
				{
					if (pj >= dicData[j].lowerPJ && pj <= dicData[j].upperPJ)
					{
						return dicData[j].cost;
					}
				}
			}
			return 0;
		}
		
		/// <summary>
		/// Applies each technology buff held by mainShape once to every troop whose type appears in
		/// its effect list. The break stops a listed type from applying the same buff twice. A
		/// missing buff skips that entry for that troop. nMount is passed through to
		/// CalcBuff4FightPro.
		/// </summary>
		public void CalcTotalTecFight(bool nMount)
		{
			for (int i=0; i<Game.GetInstance().mainShape.tecList.Count; ++i)
			{
				TechnologyData td = Game.GetInstance().mainShape.tecList[i];
				foreach (TroopSelf troop in Game.GetInstance().mainShape.m_mapTroop.Values)
				{
					for (int j=0; j<td.listEffectType.Count; ++j)
					{
						if (troop.tagTPty.wType == (ushort)td.listEffectType[j])
						{
							BuffData data = Singleton<BuffReader>.GetInstance().GetBuff(td.dwBuffID);
							if(data == null)
								break;
							troop.CalcBuff4FightPro(nMount,data);
							break;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Same matching as CalcTotalTecFight, but for one troop only.
		/// </summary>
		public void CalcTecFight4Troop(bool nMount, TroopSelf troop)
		{
			for (int i=0; i<Game.GetInstance().mainShape.tecList.Count; ++i)
			{
				TechnologyData td = Game.GetInstance().mainShape.tecList[i];
				for (int j=0; j<td.listEffectType.Count; ++j)
				{
					if (troop.tagTPty.wType == (ushort)td.listEffectType[j])
					{
						BuffData data = Singleton<BuffReader>.GetInstance().GetBuff(td.dwBuffID);
						if(data == null)
							break;
						troop.CalcBuff4FightPro(nMount,data);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Returns false outright while "Team" is not open. Otherwise it counts slots whose level
		/// need the player meets and compares that with the current partners. Needs of 10, 20 and
		/// 30 at level 25 unlock 2, so one partner gives true.
		/// </summary>
		public bool HasAnyPartnerFree()
		{
			if ( !CloverUtils.IsOpen("Team", false))
				return false;

			int nNum = 0;
			foreach (KeyValuePair<ushort, ushort> entry in dicPartnerPos)
			{
				if ( Game.GetInstance().mainShape.tagPPty.wLevel >= entry.Value )
				{
					nNum ++;
				}
			}

			int nPartnerNum = 0;
			foreach ( TroopSelf troop in Game.GetInstance().mainShape.m_mapTroop.Values )
			{
				if ( troop.bPartner )
				{
					nPartnerNum ++;
				}
			}

			return ( nNum > nPartnerNum );
		}

		public int GetTecIndex(uint dwID)
		{
			for (int i=0; i<listTecSeg.Count; ++i)
			{
				if (dwID >= listTecSeg[i].dwBegin && dwID <= listTecSeg[i].dwEnd )
				{
					return i;
				}
			}
			return -1;
		}

		public TechnologyExtro GetTecExtro(uint dwID)
		{
			// Converts the buff ID to its chain's segment index and matches that index against
			// dwBuffIndex. STbuffExtro rows are therefore keyed by chain position, not by buff ID.
			int index = GetTecIndex(dwID);
			
			if (-1 != index)
			{
				for (int i=0; i<listTecExtro.Count; ++i)
				{
					if (listTecExtro[i].dwBuffIndex == index)
					{
						return listTecExtro[i];
					}
				}
			}
			
			return null;
		}
	}
}
