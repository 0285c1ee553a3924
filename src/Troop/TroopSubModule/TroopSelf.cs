/*
 * Holds the player's own troop state on top of Troop: partner flags, the line-up flag, and
 * equipped goods keyed by GUID, whose extra attributes feed the troop's fight properties.
 * DecodeFormData reads its fields in a fixed order after the base decode and then adds each item's
 * bonus. MountEquip and UnMountEquip move goods between mainShape's package and this map, adding
 * or subtracting the same bonus.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using USocket.Messages;
// 己方部队
namespace CalriVex
{
	public class TroopSelf : Troop
	{
		public bool bPartner;

		public ushort wPartnerPos;//伙伴站位（阵型中相对主将的位置序号）

		public Dictionary<System.Guid, tagGoods> m_mapEquipt = new Dictionary<System.Guid,tagGoods>();// 佩戴的装备
		
		public TroopSelf(System.Guid guid): base(guid)
		{
			bPartner = false;
		}
		
		/// <summary>
		/// Fields follow the base payload in this order: line-up byte, a GUID only when bFiend is
		/// true, fight flag (1 means fighting), two experience values, then the equipment list.
		/// Reading them out of order desynchronises the stream.
		/// </summary>
		public void DecodeFormData(UMessage msg,bool bFiend=true)		// 从通信包中解码并生成对应的数据结构
		{
			base.DecodeFormData(msg,bFiend);
			
			embattleID	= msg.ReadByte();
			if (bFiend)
				guid = msg.ReadGuid();
			m_bFight = (msg.ReadByte()==1 ? true : false);
			
			tagTPty.dwExp = msg.ReadUInt();
			tagTPty.dwUpExp = msg.ReadUInt();
			
			Game.GetInstance().DecodeGoodsData(msg, m_mapEquipt);

			// 计算装备增益
			foreach (tagGoods goods in m_mapEquipt.Values)
			{
				int lLev = (int)goods.goods.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_LEVEL).lValue1;
				foreach (Goods.tagGoodsAttriTExtro item in goods.goods.mapExtroAttr.Values)
				{
					// The bonus grows linearly with item level, so 10 + 2 × 5 = 20 at level 5.
					float fValue = item.lValue1 + item.lValue2 * lLev;
					BaseDef.TROOP_FIGHTATTR_TYPE fightAttr = Singleton<ArmyDataReader>.GetInstance().GetFightTypeByGoodsAttr((BaseDef.GOODS_ADDON_PROPERTIES)item.lIndex);
					// Attributes that map to TFT_NULL leave the fight stats unchanged.
					if (fightAttr != BaseDef.TROOP_FIGHTATTR_TYPE.TFT_NULL)
						ChangeFightPro( (int)BaseDef.TROOP_BASE_FIGHTPRO.TBF_TOTAL, fightAttr, fValue);
				}
			}
		}

		/// <summary>
		/// The buff call runs on the values from before the base decode, and the total is
		/// recomputed after it.
		/// </summary>
		public void DecodeFormData4PJUp(UMessage msg)
		{
			//升破作战力调整
			CalcBuff4FightPro(false);
			base.DecodeFormData(msg, true);
			CalcTotalFightPro( true );
		}
		
		/// <summary>
		/// 上阵下阵
		/// </summary>
		public void SetFight(bool b)
		{
			m_bFight = b;
		}
		
		/// <summary>
		/// 是否上阵
		/// </summary>
		/// <returns></returns>
		public bool IsFight()
		{
			return m_bFight;
		}
		
		public tagGoods FindGoods(System.Guid guid)
		{
			tagGoods goods = null;
			m_mapEquipt.TryGetValue(guid, out goods);
			return goods;
		}
		
		/// <summary>
		/// Uses the same level-scaled value as DecodeFormData, positive on mount and negative on
		/// removal, so mounting and then unmounting an unchanged item cancels out.
		/// </summary>
		public void CalcEquipFightPro(Goods goods, bool mount)
		{
			int lLev = (int)goods.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_LEVEL).lValue1;
			foreach (Goods.tagGoodsAttriTExtro item in goods.mapExtroAttr.Values)
			{
				float fValue = item.lValue1 + item.lValue2 * lLev;
				BaseDef.TROOP_FIGHTATTR_TYPE fightAttr = Singleton<ArmyDataReader>.GetInstance().GetFightTypeByGoodsAttr((BaseDef.GOODS_ADDON_PROPERTIES)item.lIndex);
				if (fightAttr != BaseDef.TROOP_FIGHTATTR_TYPE.TFT_NULL)
					ChangeFightPro( (int)BaseDef.TROOP_BASE_FIGHTPRO.TBF_TOTAL, fightAttr, mount ? fValue : -fValue);
			}
		}

		// 装备
		public void MountEquip(tagGoods st)
		{
			// An already equipped GUID returns without touching the package or stats, so the bonus
			// is never added twice.
			if (m_mapEquipt.ContainsKey(st.guid))
			{
				return;
			}
			m_mapEquipt.Add(st.guid, st);
			Game.GetInstance().mainShape.DelGoods(st.guid, 0);
			CalcEquipFightPro(st.goods, true);
			CalcTotalFightPro( true );
		}
		
		// 脱下
		public tagGoods UnMountEquip(System.Guid guid)
		{
			tagGoods st = null;
			// An unknown GUID returns null with no side effects.
			if (m_mapEquipt.TryGetValue(guid, out st))
			{
				m_mapEquipt.Remove(guid);
				Game.GetInstance().mainShape.AddGood(st);
				CalcEquipFightPro(st.goods, false);
				CalcTotalFightPro( true );
			}
			return st;
		}

		public bool HasMount(BaseDef.EQUIP_TYPE gt)
		{
			foreach (KeyValuePair<Guid, tagGoods> entry in m_mapEquipt) {
				int cEpType = (int)entry.Value.goods.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_EQUIPTYPE).lValue1;
				if ((int)gt == cEpType) {
					return true;
				}
			}

			return false;
		}
		
		/// <summary>
		/// Returns the live map itself, so changes made by callers affect this troop.
		/// </summary>
		public Dictionary<Guid, tagGoods> GetEquip()
		{
			return m_mapEquipt;
		}
	}
}
