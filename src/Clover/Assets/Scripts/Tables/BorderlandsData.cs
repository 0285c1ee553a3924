
/*
 * Plain record for one borderland: name, ID, state, level and dungeon ID.
 */
namespace CalriVex
{
	public class BorderlandsData
	{
		public string strName;
		public ushort wID;
		public byte cState;
		public ushort wLevel;
		public int nDungeonID;
		public BorderlandsData() 
		{ 

		}
    }
}
