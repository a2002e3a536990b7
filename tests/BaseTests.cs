/*
 * Drives the base scenes by script: each test edits the offline save, starts a scene through
 * Shell, advances game time with Wait and acts through text commands, then checks scene objects
 * and the save. StartWith is also used by BattleTests. It loads the save, applies the edit, writes
 * it back and only then starts the scene, so the scene begins from the edited data. Where a test
 * counts enemies or outcomes it sets Play.Seed first, since those depend on random draws.
 */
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
    public static Shell StartWith(string scene, Action<OnlineJSON.ZFHDJSON> change)
    {
        // Load reads the existing save and the lambda edits the loaded object before Save, so only
        // the fields it touches differ. Keeping the order load, change, save, start puts the edit
        // on disk before the scene starts.
        OnlineJSON json = Play.Component<OnlineJSON>();
        json.Load();
        change(json.GetZFHDJSON());
        json.Save();
        Shell shell = Shell.Start(scene);
        return shell;
    }

    /// <summary>
    /// Unity's FindObjectOfType returns one live object of the type, or null if none exists; with
    /// several it does not say which one.
    /// </summary>
    static T Find<T>() where T : Object { return Object.FindObjectOfType<T>(); }

    [Fact]
    public void LoadingCountsToAHundredThenOpensTheLevelTypesScene()
    {
        // Starts from a fresh data folder and a reset runtime, then registers scenes and builds
        // the loader object by hand, because the Loading scene is entered directly with LoadScene
        // instead of through Shell.Start.
        Play.NewDataFolder();
        Runtime.Reset();
        Scenes.Register();
        Runtime.Build(Scenes.LoaderObject);
        // The loader's level type decides which scene Loading opens next; OfflineHome here,
        // checked by the scene name at the end.
        Find<Loader>().leveltype = Loader.LevelType.OfflineHome;
        Runtime.LoadScene("Loading");
        // A bare Shell is made only to advance time in the scene loaded above.
        var shell = new Shell();
        shell.Wait(0.1f);
        Loading loading = Find<Loading>();
        // After 0.1 s the percentage reads like "37 %": digits, one space, then a percent sign.
        Assert.Matches("^[0-9]+ %$", loading.percents.text);
        Sprite first = loading.head.sprite;
        // Within a further 0.5 s the count has finished, and OfflineHome is loaded with its
        // OnlineHome component.
        shell.Wait(0.5f);
        Assert.Equal("OfflineHome", Runtime.SceneName);
        Assert.NotNull(Find<OnlineHome>());
    }

    [Fact]
    public void DayWaveOfZombiesIsFoughtAndCounted()
    {
        // Seed 11 fixes the wave that is drawn. With it, 3 Enemy-tagged objects are on the field
        // after 4 s, and the zombie found has zhealth 55.
        Play.Seed = 11;
        // blts starts at 500 for this run.
        Shell shell = StartWith("OfflineHome", z => z.blts = 500);
        shell.Wait(4f);
        Assert.Equal(3, Play.Tagged("Enemy").Length);
        OnlineZombie zombie = Find<OnlineZombie>();
        Assert.Equal(55f, zombie.zhealth);
        // After 90 more seconds kill is 3, isd is false and no Enemy-tagged objects remain. The
        // first person's exp, parsed from its string with MakeFloat, is then at least 15.
        shell.Wait(90f);
        OnlineJSON.ZFHDJSON save = Find<OnlineHome>().GetZFHDJSON();
        Assert.Equal(3, save.kill);
        Assert.False(save.isd);
        Assert.True(OnlineHelpers.MakeFloat(save.ppl[0].exp) >= 15f);
        Assert.Empty(Play.Tagged("Enemy"));
    }

    [Fact]
    public void AShotgunsLastShellHits()
    {
        // The first saved gun becomes an Ithaca, with blts at 500.
        Shell shell = StartWith("OfflineHome", z => { z.blts = 500; z.guns[0].gun = GunsData.GunType.Ithaca; });
        shell.Wait(0.1f);
        OnlineSurv surv = Find<OnlineSurv>();
        // clip is private, so it is reached by reflection and set to 1, leaving a single shell
        // loaded.
        var clip = typeof(OnlineSurv).GetField("clip", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        clip.SetValue(surv, 1);
        // Steps 0.02 s at a time, at most 3000 steps (60 s), until clip leaves 1. blts below 500
        // afterwards shows that ammunition was spent.
        for (int i = 0; i < 3000 && (int)clip.GetValue(surv) == 1; i++) shell.Wait(0.02f);
        Assert.True(Find<OnlineHome>().GetZFHDJSON().blts < 500);
    }
}

public class FenceTests
{
    /// <summary>
    /// Builds a saved fence at x on the fixed row y -4.300, with full health and damage for its
    /// type from OnlineHelpers. InvariantCulture keeps a period as the decimal sign on any machine
    /// locale: x 0 gives "0.000", and an hp of 200 gives "200.0".
    /// </summary>
    static OnlineJSON.OnlineFences Fence(OnlineJSON.FenceType type, float x)
    {
        return new OnlineJSON.OnlineFences { type = type, posx = x.ToString("F3", System.Globalization.CultureInfo.InvariantCulture), posy = "-4.300",
            hp = OnlineHelpers.GetMaxHealth(type).ToString("F1", System.Globalization.CultureInfo.InvariantCulture), dmg = OnlineHelpers.GetFenceDamage(type).ToString("F1", System.Globalization.CultureInfo.InvariantCulture) };
    }

    /// <summary>
    /// Same load, change, save, start order as BaseTests.StartWith, fixed to OfflineHome.
    /// </summary>
    static Shell Start(Action<OnlineJSON.ZFHDJSON> change)
    {
        OnlineJSON json = Play.Component<OnlineJSON>();
        json.Load();
        change(json.GetZFHDJSON());
        json.Save();
        return Shell.Start("OfflineHome");
    }

    [Fact]
    public void WireHurtsTheZombiesThatBreakIt()
    {
        Play.Seed = 5;
        // blts is 0 and one Provoloka fence stands at x 0; seed 5 fixes the wave.
        Shell shell = Start(z => { z.blts = 0; z.fncs.Add(Fence(OnlineJSON.FenceType.Provoloka, 0f)); });
        shell.Wait(8f);
        OnlineFence fence = UnityEngine.Object.FindObjectOfType<OnlineFence>();
        // Picks the zombie furthest along x; 35 s later its zhealth is below the starting 55.
        OnlineZombie first = UnityEngine.Object.FindObjectsOfType<OnlineZombie>().OrderByDescending(z => z.transform.position.x).First();
        shell.Wait(35f);
        Assert.True(first.zhealth < 55f);
        // A destroyed Unity object compares equal to null, so this holds once the fence is gone;
        // no Fence-tagged objects remain either.
        Assert.True(fence == null);
        Assert.Empty(Play.Tagged("Fence"));
    }

    [Fact]
    public void ADamagedWallIsRepairedForWoodThroughItsButton()
    {
        // A WoodWall saved at hp "100.0", with 50 wood, at night.
        Shell shell = Start(z => { z.isd = false; z.wood = 50; var f = Fence(OnlineJSON.FenceType.WoodWall, 0f); f.hp = "100.0"; z.fncs.Add(f); });
        shell.Wait(2f);
        // Run returns an empty string when a click goes through; a refused click returns a
        // message, checked elsewhere for "can't be pressed".
        Assert.Equal("", shell.Run("click OnlineHome.OpenRepair"));
        OnlineFence fence = UnityEngine.Object.FindObjectOfType<OnlineFence>();
        // The repair slider starts at the fence's current health, 100.
        Assert.Equal(100f, fence.repairSlider.value);
        Assert.Equal("", shell.Run("click OnlineFence.repairButton"));
        // Repairing to 200 costs 18 wood, shown in repaircostText; confirming raises health to 200
        // and drops wood from 50 to 32 (50 − 18).
        Assert.Contains("18", UnityEngine.Object.FindObjectOfType<OnlineHome>().repaircostText.text);
        shell.Run("click OnlineHome.repairyesButton");
        Assert.Equal(200f, fence.health);
        Assert.Equal(32, UnityEngine.Object.FindObjectOfType<OnlineHome>().GetZFHDJSON().wood);
        shell.Run("click OnlineHome.CloseRepair");
        // After CloseRepair the saved fence carries the new health, formatted as "200.0".
        Assert.Equal("200.0", UnityEngine.Object.FindObjectOfType<OnlineHome>().GetZFHDJSON().fncs[0].hp);
    }
}

public class HomeRowsTests
{
    /// <summary>
    /// isd is set false before the test's change runs, so the change may still override it; the
    /// scene then gets 2 s before any command.
    /// </summary>
    static Shell Night(Action<OnlineJSON.ZFHDJSON> change)
    {
        OnlineJSON json = Play.Component<OnlineJSON>();
        json.Load();
        json.GetZFHDJSON().isd = false;
        change(json.GetZFHDJSON());
        json.Save();
        Shell shell = Shell.Start("OfflineHome");
        shell.Wait(2f);
        return shell;
    }

    static OnlineHome Home { get { return UnityEngine.Object.FindObjectOfType<OnlineHome>(); } }

    /// <summary>
    /// Returns a shell address "OnlineTradeItem#n". n is the row's index among all OnlineTradeItem
    /// components in Runtime.SceneObjects order, matched by item type and by parent: traderContent
    /// for the trader's side, ourContent for ours. With no match, n is -1.
    /// </summary>
    static string Row(OnlineHome home, string itemType, bool trader)
    {
        var rows = Runtime.SceneObjects().SelectMany(g => g.GetComponents<OnlineTradeItem>()).ToList();
        int n = rows.FindIndex(r => r.itemType == itemType && r.transform.parent == (trader ? home.traderContent : home.ourContent));
        return "OnlineTradeItem#" + n;
    }

    [Fact]
    public void TradeRowsPriceTheDealAndOnlyAFairOneGoesThrough()
    {
        // The trader holds 10 food and an AK47 at hp 80.
        Shell shell = Night(z => { z.trdr.food = 10; z.trdr.guns.Add(new OnlineJSON.OnlineGuns { gun = GunsData.GunType.AK47, own = "", hp = 80 }); });
        OnlineHome home = Home;
        shell.Run("click OnlineHome.ChangeOpen");
        string food = Row(home, "Food", true), bullets = Row(home, "Bullets", false);
        // Plus10 and then Plus on 10 food leave "10/10": the count stops at the trader's stock.
        shell.Run("click " + food + ".Plus10");
        shell.Run("click " + food + ".Plus");
        Assert.Equal("10/10", home.traderContent.GetComponentsInChildren<OnlineTradeItem>().First(r => r.itemType == "Food").count.text);
        // With food asked and nothing offered, the trade button is disabled and MakeChange is
        // refused.
        Assert.False(home.tradeButton.enabled);
        Assert.Contains("can't be pressed", shell.Run("click OnlineHome.MakeChange"));
        // Five Plus10 steps offer 50 bullets, which enables the deal; Minus10 down to 40 disables
        // it; Plus10 back to 50 lets MakeChange save blts 150 and food 20.
        for (int i = 0; i < 5; i++) shell.Run("click " + bullets + ".Plus10");
        Assert.True(home.tradeButton.enabled);
        shell.Run("click " + bullets + ".Minus10");
        Assert.False(home.tradeButton.enabled);
        shell.Run("click " + bullets + ".Plus10");
        shell.Run("click OnlineHome.MakeChange");
        Assert.Equal(150, home.GetZFHDJSON().blts);
        Assert.Equal(20, home.GetZFHDJSON().food);
        shell.Wait(0.1f);
        // Held, the plus button counts on by itself.
        shell.Run("click OnlineHome.ChangeOpen");
        shell.Wait(0.1f);
        OnlineTradeItem ours = home.ourContent.GetComponentsInChildren<OnlineTradeItem>().First(r => r.itemType == "Bullets");
        // The plus button is found by its trade item and the object name PlusButton, then
        // addressed by index like Row.
        int plus = Runtime.SceneObjects().SelectMany(g => g.GetComponents<OnlinePlusMinus>()).ToList().FindIndex(p => p.item == ours && p.name == "PlusButton");
        shell.Run("touch OnlinePlusMinus#" + plus + " down");
        shell.Wait(1f);
        shell.Run("touch OnlinePlusMinus#" + plus + " up");
        Assert.True(ours.currentCount > 10);
        string gun = Row(home, "AK-47", true);
        // The gun row's name carries the gun's hp as a percentage, 80%.
        Assert.Contains("80%", home.traderContent.GetComponentsInChildren<OnlineTradeItem>().First(r => r.itemType == "AK-47").itemName.text);
        shell.Run("click " + gun + ".GunInfo");
        Assert.True(home.guninfoPanel.activeSelf);
        Assert.StartsWith("AK-47", home.guninfoName.text);
    }

    [Fact]
    public void AZombieRowOpensItsFeeding()
    {
        Shell shell = Night(z =>
        {
            // zgn is 1 and three zombies z0 to z2 are saved.
            z.zgn = 1;
            for (int i = 0; i < 3; i++) z.zmbs.Add(new OnlineJSON.OnlineZZ { id = "z" + i, skin = i, hp = "50.0", exp = "10.0", lvl = 1 });
        });
        OnlineHome home = Home;
        shell.Run("click OnlineHome.ZombiesOpen");
        Assert.Equal(3, home.zombieContent.childCount);
        // The counter shows 3 of a limit of 20.
        Assert.Equal("3/20", home.zombieCount.text);
        // Opening feeding from row #1 (z1) lists the two others, z0 and z2, and not z1 itself.
        shell.Run("click OnlineZombieItem#1.OpenZombieFeed");
        Assert.True(home.zombiefeedPanel.activeSelf);
        var food = home.zombiefeedContent.GetComponentsInChildren<OnlineZombieItem>().Select(z => z.zombieID).ToList();
        Assert.Equal(new[] { "z0", "z2" }, food);
    }

    [Fact]
    public void TheRewardedVideoGivesTheAwardOnceTheAdsAreConsentedTo()
    {
        Shell shell = Night(z => { });
        // Without ad consent, the award button only opens the warning panel.
        shell.Run("click OnlineHome.AwardYes");
        Assert.True(Home.warningPanel.activeSelf);
        // After SetGDPR true, the same button adds at least 10 blts.
        shell.Run("click Ads.SetGDPR true");
        int before = Home.GetZFHDJSON().blts;
        shell.Run("click OnlineHome.AwardYes");
        Assert.True(Home.GetZFHDJSON().blts >= before + 10);
    }

    [Fact]
    public void SwipePansTheCameraUnlessASurvivorIsMoved()
    {
        Shell shell = Night(z => { });
        Transform cam = Camera.main.transform;
        // Dragging from x 600 to 500 puts the camera at x 2. In move mode the drag to 400 leaves
        // it there, and after CloseMove the drag to 300 takes it to 4; each check allows 3
        // decimals.
        shell.Run("touch OnlineSwipe down 600 300");
        shell.Run("touch OnlineSwipe drag 500 300");
        Assert.Equal(2f, cam.position.x, 3);
        shell.Run("click OnlineHome.OpenMove");
        shell.Run("touch OnlineSwipe drag 400 300");
        Assert.Equal(2f, cam.position.x, 3);
        shell.Run("click OnlineHome.CloseMove");
        shell.Run("touch OnlineSwipe drag 300 300");
        Assert.Equal(4f, cam.position.x, 3);
    }
}
