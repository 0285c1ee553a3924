/*
 * Data linking a product id to goods, quantity, price text and percent.
 */
namespace BaseDef
{
    public class ProductionInfo
    {
        public string strProductId;
        public uint dwGoodsID;
        public uint dwNum;
        public string strMoney;
        public float fPercent;
    }
}
