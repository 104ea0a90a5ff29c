using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Starts the game as the host does, for the tests.</summary>
public static class TestGame
{
    /// <summary>A new player (own data folder and services store unless given) past the splash, on the home screen (or the given one).</summary>
    public static HostSession Start(string dataDir = null, string gameServer = "127.0.0.1:1", string servicesStore = null,
        UIManager.UIScreen screen = UIManager.UIScreen.HomeScreen)
    {
        string dir = dataDir ?? Path.Combine(Path.GetTempPath(), "gametests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        Environment.SetEnvironmentVariable("GAME_SERVICES_STORE", servicesStore ?? Path.Combine(dir, "services.json"));
        Environment.SetEnvironmentVariable("GAME_SERVER", gameServer);
        HostSession host = new HostSession();
        host.Boot();
        host.Wait(13);
        Assert.Equal(screen, UIManager.Instance.CurrentUIScreen);
        return host;
    }
}
