/*
 * One parsed row of the rank reward table, with its list of dropped goods.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CalriVex
{
public class RankRewardData
{
    public BaseDef.eRankType rankType;
    public byte rewardType;
    public string rankArea;
    public ushort rewardCount;
	
	public List<BaseDef.tagDropGoods> rewardList = new List<BaseDef.tagDropGoods>();
}
}
