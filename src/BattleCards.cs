/*
 * Builds a fixed set of four battle cards, each keyed by "Card" plus its grid position, and
 * returns them as a dictionary. LoadCards creates each entry through AddCard and stores the result
 * both in the returned dictionary and in the public BattleCardsInfo field.
 */
using System;
using System.Collections.Generic;

public class BattleCards
{
    public string CardID;
     
    public Dictionary<string, BattleCardInfo> BattleCardsInfo;

    public Dictionary<string, BattleCardInfo> LoadCards()
    {
        // Each call replaces the dictionary with a new one, so cards from an earlier call are
        // dropped rather than duplicated.
        BattleCardsInfo = new Dictionary<string, BattleCardInfo>();
        BattleCardInfo cardsinfo = new BattleCardInfo();
        //1-9

        cardsinfo = AddCard(1, 1, new Guid());
        // The key comes from the position, e.g. position 7 gives "Card7". CardID is overwritten on
        // every card, so after LoadCards it holds the last key added.
        CardID = "Card" + cardsinfo.CardPos;
        BattleCardsInfo.Add(CardID,cardsinfo); //1

        cardsinfo = AddCard(2, 3, new Guid());
        CardID = "Card" + cardsinfo.CardPos;
        BattleCardsInfo.Add(CardID,cardsinfo); //3

        cardsinfo = AddCard(2, 7, new Guid());
        CardID = "Card" + cardsinfo.CardPos;
        BattleCardsInfo.Add(CardID, cardsinfo); //7

        cardsinfo = AddCard(2, 9, new Guid());
        CardID = "Card" + cardsinfo.CardPos;
        BattleCardsInfo.Add(CardID, cardsinfo); //9

        return BattleCardsInfo;
    }

    private BattleCardInfo AddCard(int typeid, int pos,Guid gid)
    {
        // Only type, position and guid are set here; strICon and XD keep their defaults.
        return new BattleCardInfo() { CardType = typeid, CardPos = pos,CardGuid = gid };
    }
}

public class BattleCardInfo
{
    public int CardType;
    public int CardPos;
    public Guid CardGuid;
    public string strICon;
    public UInt16 XD; 
}
