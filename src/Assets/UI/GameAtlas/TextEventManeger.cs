/*
 * Singleton that runs a text-link event by type and returns whether it led anywhere. Dungeon
 * events open the dungeon page for a completed dungeon id; page events look up a UI route by key
 * and open it.
 */
using System.Collections.Generic;

namespace CalriVex
{
    public class TextEventManeger : Singleton<TextEventManeger>
    {

        #region init
        public TextEventManeger()
        {
            
        }


        #endregion init


        #region Logic

        /// <summary>
        /// Only Value1 is passed on, and Value2 is never read; an unhandled event type returns
        /// false.
        /// </summary>
        public bool RunEvent(EM_TEXT_EVENT EventType, string Value1, string Value2 = "")
        {
            bool bSigle = false;
            switch (EventType)
            {
                case EM_TEXT_EVENT.EM_EVENT_DUNGEON:
                    bSigle = RunDungeonEvent(Value1);
                    break;
                case EM_TEXT_EVENT.EM_EVENT_PAGE:
                    bSigle = RunPageEvent(Value1);
                    break;

                default:
                    break;
            }
            return bSigle;
        }

        /// <summary>
        /// Value1 must be a numeric dungeon id, or int.Parse throws. Only a completed dungeon
        /// opens, at chapter id / 1000 (e.g. 3002 gives chapter 3), and then the result is true.
        /// </summary>
        bool RunDungeonEvent(string Value1){
            bool bSigle = false;
            int iDungeonID = int.Parse(Value1);
            //检测是否可跳转
            if (Singleton<DungeonDataReader>.GetInstance().IsCompleteDungeon(iDungeonID))
            {
                bSigle = true;
                Singleton<DungeonDataReader>.GetInstance().dungeonParent = "GameAtlasPage";
                DungeonData tempDungeonData = Singleton<DungeonDataReader>.GetInstance().GetDungeonData(iDungeonID);
                DungeonPage dungeonPage = UIFactory.Creator<DungeonPage>("UI/Dungeon/", "DungeonPage", true, true, false) as DungeonPage;
                dungeonPage.SetChapterID(iDungeonID / 1000, tempDungeonData.normal);
            }
            return bSigle;
        }

        /// <summary>
        /// Receives RunEvent's Value1 as the route key and opens the route from index 0, returning
        /// AutoOpenTagUI's result; with no route it logs and returns false.
        /// </summary>
        bool RunPageEvent(string Value2) {
            bool bSigle = false;
            List<AutoUIData> tempList = Singleton<AutoUIReader>.GetInstance().GetTagUIAutoWay(Value2);
            if (tempList != null)
            {
                //打开跳转;
                bSigle = CloverUtils.AutoOpenTagUI(tempList, 0);
            }
            else {
                DebugUtil.GetInstance().Log("Can't find UI:!" + Value2);
            }
            return bSigle;
        }
        #endregion Logic
    }

}
