using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>The base mode's scenes and their classes, offline.</summary>
public class BaseTests
{
    /// <summary>A local save made by the game's first run, changed as the test needs, then the scene.</summary>
    static Shell StartWith(string scene, Action<OnlineJSON.ZFHDJSON> change)
    {
        OnlineJSON json = Play.Component<OnlineJSON>();
        json.Load();
        change(json.GetZFHDJSON());
        json.Save();
        Shell shell = Shell.Start(scene);
        return shell;
    }

    static T Find<T>() where T : Object { return Object.FindObjectOfType<T>(); }

    [Fact]
    public void LoadingCountsToAHundredThenOpensTheLevelTypesScene()
    {
        Play.NewDataFolder();
        Runtime.Reset();
        Scenes.Register();
        Runtime.Build(Scenes.LoaderObject);
        Find<Loader>().leveltype = Loader.LevelType.OfflineHome;
        Runtime.LoadScene("Loading");
        var shell = new Shell();
        shell.Wait(0.1f);
        Loading loading = Find<Loading>();
        Assert.Matches("^[0-9]+ %$", loading.percents.text);
        Sprite first = loading.head.sprite;
        shell.Wait(0.5f);
        Assert.Equal("OfflineHome", Runtime.SceneName);
        Assert.NotNull(Find<OnlineHome>());
    }

    [Fact]
    public void DayWaveOfZombiesIsFoughtAndCounted()
    {
        Random.InitState(11);
        Shell shell = StartWith("OfflineHome", z => z.blts = 500);
        shell.Wait(4f);
        Assert.Equal(3, Play.Tagged("Enemy").Length);
        OnlineZombie zombie = Find<OnlineZombie>();
        Assert.Equal(55f, zombie.zhealth);
        shell.Wait(90f);
        OnlineJSON.ZFHDJSON save = Find<OnlineHome>().GetZFHDJSON();
        Assert.Equal(3, save.kill);
        Assert.False(save.isd);
        Assert.True(OnlineHelpers.MakeFloat(save.ppl[0].exp) >= 15f);
        Assert.Empty(Play.Tagged("Enemy"));
    }
}
