/*
 * Describes one robbable player on the border, with identity, level, fight, head icon, a goods map
 * and a cooldown time.
 */
using System;
using System.Collections.Generic;

namespace CalriVex {

	public class BorderRobData
	{
		/// <summary>
		/// 是否可以抢夺 false 能 
		/// </summary>
		public byte manState;

		public Guid guid;

		public string strName;

		public ushort wLevel;

		public uint dwFight;

		public string strHeadICon;

		public Dictionary<uint, int> goodsDic;

		public DateTime cdTime;

		public bool isSuccessRob = false;

		/// <summary>
		/// New objects start with an empty goodsDic and isSuccessRob false.
		/// </summary>
		public BorderRobData()
		{
			goodsDic = new Dictionary<uint, int>();
			isSuccessRob = false;
		}
	}
}
