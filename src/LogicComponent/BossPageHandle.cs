/*
 * Plain data holder for a buff entry: an ID, two ushort counts, a cost and two byte settings.
 */
using UnityEngine;

namespace CalriVex
{
	public class BossBuffData
	{
		public uint buffID;
		public ushort lTimes;
		public ushort bTimes;
		public ushort cost;
		public byte isNeed_CM;
		public byte needVipLv;
		public BossBuffData(){}
	}
}
