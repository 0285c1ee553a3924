
/*
 * Pairs an int range from nMin to nMax with two float values, fReturn and fAdd.
 */
namespace CalriVex
{
	public class WishAdd
	{
        public int nMin;
        public int nMax;
        public float fReturn;
		public float fAdd;
        public WishAdd() { }
    }
}
