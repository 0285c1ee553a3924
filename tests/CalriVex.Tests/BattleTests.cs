using System;
using CalriVex;
using UnityEngine;
using USocket.Cmd;
using USocket.Messages;
using Xunit;

public class BattleTests
{
    [Fact]
    public void DungeonBattleRunsToItsResultPage()
    {
        Game game = TestWorld.Start();
        game.mainShape = new MainPlayer();
        NetManager net = NetManager.getInstance();
        net.OnLoginMessage(Troops(1011, 1));

        Battlefield battle = Battlefield.GetInstance();
        battle.SetSceneID(101);
        battle.SetDungeonID(1101);
        battle.SetFirstBlood(false);
        battle.pktype = Battlefield.PK_TYPE.PK_NORMAL;
        net.OnBattleMessage(Ready(10011, 1));

        GameObject card = CloverUtils.GetUIObjByName("BattleCardUI");
        card.transform.Find("3DUI/Scale/button_On").gameObject.SendMessage("OnClick");
        for (int i = 0; i < 3000 && (battle.init || game.GetGameState() != GameState.BATTLE || i < 10); i++)
        {
            Frames.Step(0.05f);
            if (i % 50 == 0) Console.WriteLine(i + " " + game.GetGameState() + " init " + battle.init + " f " + battle.friendTroops[0].tagTPty.dwHp + "@" + battle.friendTroops[0].position + " e " + battle.enemyTroops[0].tagTPty.dwHp + "@" + battle.enemyTroops[0].position);
        }
        Console.WriteLine("win " + battle.isWin);
        UMessage end = new UMessage((uint)Command.MSG_S2C_BATTLE_END);
        end.Add((byte)3); end.Add((ushort)0); end.Add((ushort)0);
        net.OnBattleMessage(end);
        Frames.Run(1.5f);
        Assert.NotNull(CloverUtils.GetUIObjByName("BattleResultPage"));
    }

    // MSG_S2C_LOGIN_PLAYER_ARMY: one troop on position 1, going to fight, no equipment
    private static UMessage Troops(ushort wArmyID, ushort wLevel)
    {
        UMessage msg = new UMessage((uint)Command.MSG_S2C_LOGIN_PLAYER_ARMY);
        msg.Add((ushort)1);
        msg.Add(wArmyID); msg.Add(wLevel); msg.Add((byte)1); msg.Add(Guid.NewGuid()); msg.Add((byte)1);
        msg.Add(0u); msg.Add(100u); msg.Add((ushort)0);
        return msg;
    }

    // MSG_S2C_BATTLE_READY: one enemy troop on position 1
    private static UMessage Ready(ushort wArmyID, ushort wLevel)
    {
        UMessage msg = new UMessage((uint)Command.MSG_S2C_BATTLE_READY);
        msg.Add((ushort)1);
        msg.Add(wArmyID); msg.Add(wLevel); msg.Add((byte)1);
        return msg;
    }
}
