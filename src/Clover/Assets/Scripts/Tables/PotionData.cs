
/*
 * Pairs a row number with a goods entry and a time decrease; goodsDetail is created on
 * construction.
 */
namespace CalriVex
{
	public class PotionData
	{
		public byte rowNum;
		public BaseDef.tagDropGoods goodsDetail;
		public uint timeDecrease;

        public PotionData() {
			goodsDetail = new BaseDef.tagDropGoods();
        }
	}
}
