using System;
using System.IO;
using EvleTra;
using GameServer;
using UnityEngine;
using UnityPlayer;

/// <summary>
/// What the job tests share: a fresh world, a guest account stored the way UserManager stores it,
/// and a boot through the player's own code.
/// </summary>
static class Play
{
    public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);

    /// <summary>A fresh engine world and PlayerPrefs file.</summary>
    public static void FreshWorld()
    {
        Engine.Reset();
        PlayerPrefs.FilePath = Path.GetTempFileName();
    }

    /// <summary>A fresh world and a guest account on the server whose credentials are stored.</summary>
    public static User StoreGuest(ServerHandle server, string name)
    {
        FreshWorld();
        User user = null;
        server.Do(s =>
        {
            user = s.NewUser(name);
            user.DeviceId = SystemInfo.deviceUniqueIdentifier;
            user.GuestToken = Guid.NewGuid().ToString("N");
        });
        UserManager.Instance.Credentials = new Credentials { LoginType = OKConstants.LoginType.Guest, Credential1 = user.DeviceId, Credential2 = user.GuestToken };
        return user;
    }

    /// <summary>What a command makes the app print on standard output (Application.OpenURL, Quit).</summary>
    public static string Printed(Runner player, string command)
    {
        TextWriter console = Console.Out;
        var printed = new StringWriter();
        Console.SetOut(printed);
        try
        {
            player.Execute(command);
        }
        finally
        {
            Console.SetOut(console);
        }
        return printed.ToString();
    }

    /// <summary>
    /// Boots the player with a stored guest (arranged on the server first, if asked) and runs it
    /// until the main scene has the profile.
    /// </summary>
    public static Runner BootToMain(ServerHandle server, string name, out User user, Action<User> arrange = null)
    {
        User stored = user = StoreGuest(server, name);
        server.Do(s => arrange?.Invoke(stored));
        var player = new Runner();
        player.Boot();
        if (!player.RunFrames(() => Engine.ActiveScene == "MainScene" && ProfileViewModel.Instance.MyProfile != null, Timeout))
        {
            throw new TimeoutException("the main scene was not reached");
        }
        return player;
    }
}
