using System;
using System.IO;
using System.Linq;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game through the host on a fresh data folder.</summary>
public static class Play
{
    /// <summary>The seed of the game's Random for the next start; every start is seeded, so runs repeat.</summary>
    public static int Seed = 1;

    public static string NewDataFolder()
    {
        UnityEngine.Random.InitState(Seed);
        Seed = 1;
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("GAME_DATA", dir);
        return dir;
    }

    public static Shell Start(string scene)
    {
        NewDataFolder();
        return Shell.Start(scene);
    }

    /// <summary>A fresh player with one object holding T, woken as a scene's would be.</summary>
    public static T Component<T>() where T : Component
    {
        NewDataFolder();
        Runtime.Reset();
        Scenes.Register();
        Runtime.Build(() => Scenes.Obj(typeof(T).Name, typeof(T)));
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    public static GameObject[] Tagged(string tag) { return GameObject.FindGameObjectsWithTag(tag); }

    /// <summary>The menu's online sign-up or sign-in with the given e-mail and password.</summary>
    public static void SignIn(Shell shell, string email, string password)
    {
        shell.Run("set MainMenu.emailField " + email);
        shell.Run("set MainMenu.passField " + password);
        shell.Run("click MainMenu.PlayOnline");
        shell.Wait(0.3f);
    }
}
