/*
 * Runs the start against a real server process and, separately, the first scene's patch start.
 * StartTests picks a free port, writes a copy of the shipped replies with that port, starts
 * Server.dll on it, collects its output lines, points the first listed server at the port, waits
 * for the server to print that it listens, then returns the game to its login page. Each test
 * types into the login page and steps frames until the server's output or the UI shows the
 * expected step; Dispose disconnects, restores the port and kills the process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CalriVex;
using UnityEngine;
using Xunit;

// The start as a player runs it: the login page of the start object, the server stand-in (a process on a free port
// with the shipped replies) and frames run until the game gets where it goes
public class StartTests : IDisposable
{
    private readonly Process server;
    /// <summary>
    /// Filled on the process output thread and read by Printed on the test thread; both take this
    /// lock.
    /// </summary>
    private readonly List<string> serverLines = new List<string>();
    private readonly ServerData serverData;
    /// <summary>
    /// The listed server entry is shared configuration, so its port is put back in Dispose for
    /// later tests.
    /// </summary>
    private readonly int listedPort;
    private readonly Transform login;

    public StartTests()
    {
        Game game = TestWorld.Start();
        int port = FreePort();
        string replies = Path.Combine(Application.persistentDataPath, "replies.txt");
        // The copy goes to persistentDataPath, leaving the shipped replies unchanged; only the
        // port text is swapped for the chosen one.
        File.WriteAllText(replies, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "replies.txt")).Replace("i16 7100", "i16 " + port));
        ProcessStartInfo psi = new ProcessStartInfo("dotnet", new[] { Path.Combine(AppContext.BaseDirectory, "Server.dll"), port.ToString(), replies });
        psi.RedirectStandardOutput = true;
        server = Process.Start(psi);
        // The handler is attached before BeginOutputReadLine, so no line is missed; at end of
        // stream the line is null, which Printed skips.
        server.OutputDataReceived += (s, e) => { lock (serverLines) { serverLines.Add(e.Data); } };
        server.BeginOutputReadLine();
        serverData = GlobalConfig.GetInstance().listServer[0];
        listedPort = serverData.nPort;
        serverData.nPort = port;
        // Waiting for the listening line keeps the login from connecting before the server
        // accepts.
        Until(() => Printed("listening"));
        game.OnReturnLogin();
        Until(() => CloverUtils.GetUIObjByName("LoginPage") != null);
        login = CloverUtils.GetUIObjByName("LoginPage").transform;
    }

    public void Dispose()
    {
        // The client disconnects first; the port is then put back and the process killed and
        // awaited, so the next test can start its own.
        NetManager.getInstance().Disconnect();
        serverData.nPort = listedPort;
        server.Kill();
        server.WaitForExit();
    }

    [Fact]
    public void NewPlayerCreatesRoleReachesMainScreenAndOpensRank()
    {
        Assert.Equal(serverData.strName, login.Find("ServerName").GetComponent<UILabel>().text);
        login.Find("UserName").GetComponent<UIInput>().value = "alice";
        login.Find("LM_OURS").gameObject.SendMessage("OnClick");
        Until(() => CloverUtils.GetUIObjByName("CreateRolePage") != null);      // after the opening
        Transform create = CloverUtils.GetUIObjByName("CreateRolePage").transform;
        create.Find("Input").GetComponent<UIInput>().value = "Alice";
        create.Find("Confirm").gameObject.SendMessage("OnClick");
        Until(() => CloverUtils.GetUIObjByName("MainUIPage") != null);
        Transform main = CloverUtils.GetUIObjByName("MainUIPage").transform;
        Assert.Null(CloverUtils.GetUIObjUnderCameraByName("LoginPage"));
        Assert.Equal("Alice", main.Find("PlayerName(Clone)").GetComponent<UILabel>().text);
        Assert.Equal("20", main.Find("Level").GetComponent<UILabel>().text);
        Assert.Equal("x12000", main.Find("MoneyLabel").GetComponent<UILabel>().text);
        Assert.Equal("x1000", main.Find("DiamondLabel").GetComponent<UILabel>().text);

        main.Find("PaiHangBang").gameObject.SendMessage("OnClick");
        Assert.NotNull(CloverUtils.GetUIObjByName("GameRankPage"));
        // The page opening is checked on the client, but only the server's received line proves
        // the request went out.
        Until(() => Printed("recv MSG_C2S_RANK_REQUEST"));
    }

    [Fact]
    public void EmptyAccountLogsInAsTheTestAccount()
    {
        login.Find("UserName").GetComponent<UIInput>().value = "";
        login.Find("LM_OURS").gameObject.SendMessage("OnClick");
        Until(() => Printed("send MSG_L2C_LOGIN_VALID"));
        // The empty user name still leads to a valid login, and the account the client keeps is
        // read back under this key.
        Assert.Equal("t4488", PlayerPrefs.GetString("Project-Zz-Account:"));
    }

    private bool Printed(string start)
    {
        lock (serverLines)
        {
            // Matches by prefix, so a line needs only to begin with the wanted text.
            return serverLines.Exists(line => line != null && line.StartsWith(start));
        }
    }

    // Frames, with time for the socket thread to bring the replies, until done
    private static void Until(Func<bool> done)
    {
        // Up to 3000 steps of 1/30 s, so 100 s of game time, and at least 6 s of real sleep at 2
        // ms each.
        for (int i = 0; !done(); i++)
        {
            Assert.True(i < 3000, "timed out");
            Frames.Step(1f / 30);
            Thread.Sleep(2);
        }
    }

    // The login reply carries the game server's port as a short
    private static int FreePort()
    {
        // Starting in 20000 to 29999 keeps the first port tried under 32767, the largest signed
        // short; a port that fails to bind makes the loop try the next one.
        for (int port = 20000 + System.Random.Shared.Next(10000); ; port++)
        {
            try
            {
                TcpListener listener = new TcpListener(IPAddress.Loopback, port);
                listener.Start();
                // Stopped at once, so the server process can bind the port.
                listener.Stop();
                return port;
            }
            catch (SocketException)
            {
            }
        }
    }
}

// The first scene's start object as the player makes it: ResourcesUtil's patch from <dataPath>/patch, or its error
public class PatchStartTests : IDisposable
{
    /// <summary>
    /// A copy, since the live list is cleared for the test and refilled from this in Dispose.
    /// </summary>
    private readonly List<ServerData> listed;
    private readonly string root = Resources.root;
    private readonly GameObject patcher;

    public PatchStartTests()
    {
        TestWorld.Start();
        listed = new List<ServerData>(GlobalConfig.GetInstance().listServer);
        // Emptied so the single server asserted later can only have come from the patch.
        GlobalConfig.GetInstance().listServer.Clear();
        patcher = new GameObject("Patcher");
    }

    public void Dispose()
    {
        // The ResourcesUtil object made by the patch start is destroyed, so the next test makes a
        // new one.
        UnityEngine.Object.Destroy(GameObject.Find("ResourcesUtil"));
        UnityEngine.Object.Destroy(patcher);
        Resources.root = root;
        GlobalConfig.GetInstance().listServer.Clear();
        GlobalConfig.GetInstance().listServer.AddRange(listed);
    }

    [Fact]
    public void PatchedStartLoadsTheBundleAndServerListThenGameTakesOver()
    {
        patcher.AddComponent<Patcher>();
        Frames.Run(0.5f);
        ResourcesUtil util = ResourcesUtil.GetInstance();
        Assert.True(util.isDone);
        Assert.Equal("", util.strError);
        // Unity's equality makes a destroyed object equal null, so this shows the patcher was
        // destroyed on success.
        Assert.True(patcher == null);
        Assert.Equal(PatcherConfig.GetInstance().listTextRes[9] + "patch0.unity3d: 1", util.GetProcess());
        ServerData sd = Assert.Single(GlobalConfig.GetInstance().listServer);
        Assert.Equal("127.0.0.1", sd.strIP);
        Assert.Same(util.GetAssetBundle(0).Load("Data/QNMLGB"), ResourcesManager.GetInstance().Load("data/qnmlgb"));
        // The server list is absent from the bundle yet ResourcesManager still loads it from
        // elsewhere.
        Assert.Null(util.GetAssetBundle(0).Load("Data/ServerList"));
        Assert.NotNull(ResourcesManager.GetInstance().Load("Data/ServerList"));
    }

    [Fact]
    public void WithoutThePatchFolderTheStartShowsTheErrorAndStops()
    {
        // A temp folder holding only a link named Resources to the real root: resources still
        // load, but nothing else sits beside the new root.
        string dir = Directory.CreateTempSubdirectory("CalriVex").FullName;
        Directory.CreateSymbolicLink(Path.Combine(dir, "Resources"), root);
        Resources.root = Path.Combine(dir, "Resources");
        patcher.AddComponent<Patcher>();
        Frames.Run(0.5f);
        ResourcesUtil util = ResourcesUtil.GetInstance();
        Assert.Equal(PatcherConfig.GetInstance().listTextRes[4], util.strError);
        Assert.False(util.isDone);
        // On error the patcher stays and no server is listed.
        Assert.True(patcher != null);
        Assert.Empty(GlobalConfig.GetInstance().listServer);
    }
}
