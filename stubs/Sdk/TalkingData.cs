// Stand-in for the TalkingData game analytics SDK: each call logs its event and sends nothing.
using System;
using System.Collections.Generic;

public static class TalkingDataGA
{
    public static void OnStart(string appId, string channelId)
    {
        Console.WriteLine("TalkingData OnStart " + appId + " " + channelId);
    }

    public static void OnEnd()
    {
        Console.WriteLine("TalkingData OnEnd");
    }

    public static void OnEvent(string actionId, Dictionary<string, object> parameters)
    {
        // Only the count of parameters is printed; the real SDK records their values with the
        // event.
        Console.WriteLine("TalkingData OnEvent " + actionId + " " + (parameters == null ? 0 : parameters.Count) + " values");
    }
}

public class TDGAAccount
{
    private string accountId;

    public static TDGAAccount SetAccount(string accountId)
    {
        Console.WriteLine("TalkingData SetAccount " + accountId);
        TDGAAccount account = new TDGAAccount();
        account.accountId = accountId;
        return account;
    }

    public void SetLevel(int level)
    {
        Console.WriteLine("TalkingData " + accountId + " SetLevel " + level);
    }

    public void SetGameServer(string gameServer)
    {
        Console.WriteLine("TalkingData " + accountId + " SetGameServer " + gameServer);
    }
}

public static class TDGAItem
{
    public static void OnUse(string item, int itemNumber)
    {
        Console.WriteLine("TalkingData item OnUse " + item + " x" + itemNumber);
    }

    public static void OnPurchase(string item, int itemNumber, double priceInVirtualCurrency)
    {
        Console.WriteLine("TalkingData item OnPurchase " + item + " x" + itemNumber + " for " + priceInVirtualCurrency);
    }
}

public static class TDGAMission
{
    public static void OnBegin(string missionId)
    {
        Console.WriteLine("TalkingData mission OnBegin " + missionId);
    }
}

public static class TDGAVirtualCurrency
{
    public static void OnChargeRequest(string orderId, string iapId, double currencyAmount, string currencyType, double virtualCurrencyAmount, string paymentType)
    {
        Console.WriteLine("TalkingData OnChargeRequest " + orderId + " " + iapId + " " + currencyAmount + " " + currencyType + " " + virtualCurrencyAmount + " " + paymentType);
    }

    public static void OnReward(double virtualCurrencyAmount, string reason)
    {
        Console.WriteLine("TalkingData OnReward " + virtualCurrencyAmount + " " + reason);
    }

    public static void OnChargeSuccess(string orderId)
    {
        Console.WriteLine("TalkingData OnChargeSuccess " + orderId);
    }
}
