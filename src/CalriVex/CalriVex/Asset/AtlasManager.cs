/*
 * Returns the troop head atlas for ids 200 through 999 inclusive, loading it through the resources
 * manager; any other id yields null.
 */
using UnityEngine;

namespace CalriVex
{
    public class AtlasManager : Singleton<AtlasManager>
    {
        public AtlasManager()
        {

        }

        public UIAtlas GetAtlas(int id)
        {
            if (200 <= id && id <= 999)
            {
                return (UIAtlas)ResourcesManager.GetInstance().Load("Atlas/TroopHead Atlas", typeof(UIAtlas));
            }
            return null;
        }
    }//End AtlasManager Class
}
