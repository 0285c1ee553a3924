using UnityEngine;
using System;

namespace CalriVex
{
	public class tagGoods
	{
		/// <summary>
		/// Stays Guid.Empty until an identity is assigned.
		/// </summary>
		public Guid guid = Guid.Empty;
		public int nNum = 0;
		/// <summary>
		/// Null until a Goods instance is attached.
		/// </summary>
		public Goods goods = null;
	}


	public class tagPlayerInfo
	{
		public String strName						= "";
		public UInt16 nLevel						= 1;
		public UInt16 nMilitaryRank					= 0;
		public UInt16 nVIP							= 0;
		public Byte	  cSex							= 0;		// 性别，0，male 1, female
	}


	/// <summary>
	/// Inherits name, level, rank, VIP and sex from tagPlayerInfo, and adds online and social
	/// state.
	/// </summary>
	public class tagFriend : tagPlayerInfo
	{
		public Boolean		 bOnline				= false;
		public UInt32		 nFight					= 0;		// 战力
		public Byte			 cWishState				= 0;		// 送心愿状态 0 已送 1 可送 2 可领
		/// <summary>
		/// With no initializer, this field starts as DateTime.MinValue.
		/// </summary>
		public System.DateTime  lastLoginTime       ;           // 上次登录时间
	}
}
