/*
 * Tests drive the offline campaign scenes through a `Shell` and read back the live save to check
 * home defence, home management panels, raids, battles and the game over. Each class reaches the
 * scene objects through static lookups that run again on every access, so a lookup still finds the
 * current object after a scene load. Most tests start from `CampaignTests.Start`, which writes a
 * tailored save before the scene starts. Assertions then compare on-screen texts, panel states and
 * saved numbers. Tests that depend on random outcomes set `Play.Seed` first, or loop until the
 * wanted outcome appears.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The offline campaign: Scene1, Raid, Battle and the game over.</summary>
public class CampaignTests
{
    /// <summary>
    /// Each access runs a fresh `FindObjectOfType`, so after a scene change these resolve to the
    /// objects of the newly loaded scene.
    /// </summary>
    static HomeHD Home { get { return Object.FindObjectOfType<HomeHD>(); } }
    static UI Ui { get { return Object.FindObjectOfType<UI>(); } }
    /// <summary>
    /// Returns the `zfhdxml` held by the live `XML` component, not a copy read from disk, so it
    /// shows values as the scene changes them and after any `Load()`.
    /// </summary>
    static ZFHDXML Save { get { return Object.FindObjectOfType<XML>().zfhdxml; } }

    /// <summary>The saved progress of a first run, a player and the given survivors with guns, changed as the test needs.</summary>
    public static Shell Start(string scene, Action<ZFHDXML> change, params GunsData.GunType[] survivors)
    {
        // The save is loaded and edited before the scene starts, so the scene reads the tailored
        // progress instead of first-run defaults.
        XML xml = Play.Component<XML>();
        xml.Load();
        ZFHDXML z = xml.zfhdxml;
        // The player always gets ID "P", which later tests use as a gun `Owner` and as a command
        // argument.
        z.player = new People { Name = "Me", ID = "P", Health = 100, isPlayer = true };
        z.guns.Add(new Guns { Gun = GunsData.GunType.AK47, Lvl = 1, Owner = "P" });
        for (int i = 0; i < survivors.Length; i++)
        {
            // Survivor i gets ID and name "S" + i and uses i as its head, body and legs index, so
            // survivors look different from one another; for example, two survivors become S0 and
            // S1.
            z.people.Add(new People { Name = "S" + i, ID = "S" + i, Head = i, Body = i, Legs = i, Health = 100 });
            z.guns.Add(new Guns { Gun = survivors[i], Lvl = 1, Owner = "S" + i });
        }
        // `change` runs after the defaults and survivors are added, so it can override any of
        // them, such as `isDay` or `people[0]`, before the save is written.
        change(z);
        xml.Save();
        // Sets the "GDPR" preference to 1 before the scene starts.
        PlayerPrefs.SetInt("GDPR", 1);
        return Shell.Start(scene);
    }

    [Fact]
    public void AFirstRunWritesTheDefaultsAndGivesThePlayerAPistol()
    {
        // Uses `Play.Start` without the save helper, so the scene meets no progress file and must
        // create one itself.
        Shell shell = Play.Start("Scene1");
        shell.Wait(0.5f);
        Assert.True(File.Exists(Path.Combine(Application.dataPath, "progress.zfhd")));
        Assert.Equal((1, 200, true), (Save.day, Save.bullets, Save.isDay));
        Assert.Equal(GunsData.GunType.Makarov, Save.guns.Single(g => g.Owner == Save.player.ID).Gun);
        // The six-second wait gives the first wave time to spawn; the slider maximum and the count
        // of "Enemy" objects must both be 4.
        shell.Wait(6f);
        Assert.Equal(4, Home.waveSlider.maxValue);
        Assert.Equal(4, Play.Tagged("Enemy").Length);
    }

    [Fact]
    public void ANightWithoutFoodAndOnlyThePlayerEndsTheGame()
    {
        // Iron blocks with 1800 health hold the zombies back, so the run ends by hunger and not by
        // a breach; with no survivors only the player remains.
        Shell shell = Start("Scene1", z => { z.food = 0; z.blocksType = BlocksHD.BlocksType.Iron; z.blocksHealth = 1800; });
        // Waits in 5-second steps, up to 150 seconds, until the save flips to night; the short
        // wait after that lets the game-over panel come up.
        for (int i = 0; i < 30 && Save.isDay; i++) shell.Wait(5f);
        shell.Wait(0.1f);
        Assert.True(Home.gameoverPanel.activeSelf);
        Assert.Equal("youdiedhunger", Home.gameoverPanel.GetComponent<GameOverHD>().info.text);
    }

    [Fact]
    public void TheWaveIsShotCountedAndSavedThenNextDayBringsABiggerOne()
    {
        // A fixed seed makes the wave and the kills repeat from run to run, so the exact counts
        // below can hold.
        Play.Seed = 1;
        Shell shell = Start("Scene1", z => { z.blocksType = BlocksHD.BlocksType.Iron; z.blocksHealth = 1800; }, GunsData.GunType.AK47, GunsData.GunType.M16);
        shell.Wait(60f);
        Assert.False(Save.isDay);
        Assert.Equal(4, Save.killed);
        Assert.True(Save.bullets < 200);
        Assert.Equal("night 1", Home.daysText.text);
        // Reloading from disk proves that night and the kill count were written to the file and
        // not only held in memory.
        Object.FindObjectOfType<XML>().Load();
        Assert.Equal((false, 4), (Save.isDay, Save.killed));
        shell.Run("click HomeHD.NextDay");
        // The second click right after the first must be refused, so the day can only be advanced
        // once.
        Assert.Contains("can't be pressed", shell.Run("click HomeHD.NextDay"));
        shell.Wait(12f);
        Assert.Equal(2, Save.day);
        // The day-2 wave of 10 on top of day 1's 4 gives the 14 kills checked at the end.
        Assert.Equal(10, Home.waveSlider.maxValue);
        shell.Wait(60f);
        Assert.Equal((false, 14), (Save.isDay, Save.killed));
    }

}

public class CampaignHomeTests
{
    static HomeHD Home { get { return Object.FindObjectOfType<HomeHD>(); } }
    static UI Ui { get { return Object.FindObjectOfType<UI>(); } }
    static ZFHDXML Save { get { return Object.FindObjectOfType<XML>().zfhdxml; } }

    /// <summary>
    /// Starts at night with exactly two actions, then applies the test's own changes. The action
    /// count limits the builds, trades and raid size that the tests below exercise.
    /// </summary>
    static Shell Night(Action<ZFHDXML> change, params GunsData.GunType[] survivors)
    {
        Shell shell = CampaignTests.Start("Scene1", z => { z.isDay = false; z.actions = 2; change(z); }, survivors);
        // Waits 1.5 seconds so the scene and its UI are fully set up before any click.
        shell.Wait(1.5f);
        return shell;
    }

    [Fact]
    public void BuildingCostsWhatTheCodeSaysAndIsRefusedWithoutTheStock()
    {
        // With 14 wood and 8 metal, only the first building is affordable. It costs 12 wood, 4
        // metal and one action, leaving 2 wood, 4 metal and 1 action, as asserted below.
        Shell shell = Night(z => { z.wood = 14; z.metal = 8; });
        shell.Run("click HomeHD.buildButton");
        Assert.True(Ui.buildPanel.activeSelf);
        Assert.True(Ui.build1Button.enabled);
        Assert.False(Ui.build2Button.enabled);
        Assert.Contains("can't be pressed", shell.Run("click UI.Build2"));
        shell.Run("click UI.Build1");
        Assert.Equal((2, 4, 1, 1), (Save.wood, Save.metal, Save.beds, Save.actions));
        // The title now reads "bed (4)", and the button is disabled once the stock no longer
        // covers another bed.
        Assert.Equal("bed (4)", Ui.build1Title.text);
        Assert.False(Ui.build1Button.enabled);
        shell.Run("click UI.BuildRight");
        // One step right moves the scroll to about 0.2015, and one step left returns it to 0, with
        // a tolerance of 3 decimal places.
        Assert.Equal(0.2015f, Ui.buildScroll.horizontalNormalizedPosition, 3);
        shell.Run("click UI.BuildLeft");
        Assert.Equal(0f, Ui.buildScroll.horizontalNormalizedPosition, 3);
    }

    [Fact]
    public void SurvivorsAreListedAndSwapGuns()
    {
        // One Dragunov survivor plus the player gives two rows in the survivor list.
        Shell shell = Night(z => { }, GunsData.GunType.Dragunov);
        shell.Run("click UI.SurvsOpen");
        Assert.Equal(2, Ui.survContent.childCount);
        shell.Run("click UI.GunsOpen");
        // Reopening after a detour through the guns panel must still show two rows, so rows are
        // not added twice.
        shell.Run("click UI.SurvsOpen");
        shell.Wait(0.1f);
        Assert.Equal(2, Ui.survContent.childCount);
        shell.Run("click UI.SurvChangeGunOpen P");
        shell.Wait(0.1f);
        GunItemHD dragunov = Ui.gunschangeContent.GetComponentsInChildren<GunItemHD>().Single(g => g.gunname.text == "Dragunov");
        Assert.True(dragunov.cgbutton.enabled);
        // The command takes the item's own owner and index fields; `Invariant` keeps the
        // formatting independent of the machine's culture.
        shell.Run(FormattableString.Invariant($"click UI.SurvChangeGun {dragunov.owner1} {dragunov.owner2} {dragunov.index1} {dragunov.index2}"));
        Assert.Equal(GunsData.GunType.Dragunov, Save.guns.Single(g => g.Owner == "P").Gun);
        Assert.Equal(GunsData.GunType.AK47, Save.guns.Single(g => g.Owner == "S0").Gun);
        // Calls the panel method directly, with no click, to check that the new-survivor panel
        // shows the given name and that OK closes it.
        Ui.NewSurvOpen(3, "Ann", "weapon: Glock");
        Assert.Equal("Ann", Ui.newsurvName.text);
        shell.Run("click UI.NewSurvOK");
        Assert.False(Ui.newsurvPanel.activeSelf);
    }

    [Fact]
    public void GunsShowTheirSpecsAndUpgradeForWoodAndMetal()
    {
        Shell shell = Night(z => { z.wood = 20; z.metal = 20; });
        shell.Run("click UI.GunsOpen");
        GunsData.GunSpecs ak = Home.gunsData.gunspecs.Find(g => g.type == GunsData.GunType.AK47);
        // The range text is the gun's distance divided by 10 and rounded, and the damage text is
        // the raw damage value.
        Assert.Equal("range: " + Mathf.Round(ak.distance / 10f), Ui.gunsRange1.text);
        Assert.Equal("damage: " + ak.damage, Ui.gunsDamage1.text);
        // The upgrade costs 12 wood and 15 metal. From 20 of each this leaves 8 wood and 5 metal,
        // after which another upgrade is unaffordable and is refused.
        Assert.Equal(("12", "15"), (Ui.gunsWood.text, Ui.gunsMetal.text));
        shell.Run("click UI.UpgradeGun");
        Assert.Equal((2, 8, 5), (Save.guns[0].Lvl, Save.wood, Save.metal));
        Assert.False(Ui.gunsUpgrade.enabled);
        Assert.Contains("can't be pressed", shell.Run("click UI.UpgradeGun"));
    }

    [Fact]
    public void TradeMovesTheStock()
    {
        // Adds a Glock with an empty owner, making it a gun no one carries, next to the player's
        // AK47; wood starts at 0 so the wood gained can be seen.
        Shell shell = Night(z => { z.food = 50; z.wood = 0; z.guns.Add(new Guns { Gun = GunsData.GunType.Glock, Lvl = 1, Owner = "" }); });
        shell.Run("click UI.GunsOpen");
        shell.Run("set UI.gunsDrop 1");
        shell.Run("click UI.ChangeOpen");
        shell.Run("set UI.ourDrop 7");
        shell.Run("set UI.ourcountDrop 1");
        shell.Run("click UI.MakeChange");
        // After the first trade only one gun is left, so the unowned Glock was traded away and the
        // guns dropdown falls back to index 0.
        Assert.Single(Save.guns);
        shell.Run("click UI.GunsOpen");
        Assert.Equal(0, Ui.gunsDrop.value);
        shell.Run("click UI.ChangeOpen");
        shell.Run("set UI.ourcountDrop 20");
        shell.Run("set UI.otherDrop 2");
        // The trade panel shows 14 as the amount received for the chosen offer.
        Assert.Equal("14", Ui.changeCount.text);
        shell.Run("click UI.MakeChange");
        // Together the two trades leave food at 46 and wood at 14 and use up both actions; with no
        // actions left, the trade button is disabled.
        Assert.Equal((46, 14, 0), (Save.food, Save.wood, Save.actions));
        Assert.False(Ui.changemakeButton.enabled);
    }

    [Fact]
    public void RaidPlanningPicksTheBrigadeAndSuppliesThenOpensTheRaid()
    {
        // Two survivors plus the player make three possible raid members, one more than the two
        // actions allow.
        Shell shell = Night(z => { }, GunsData.GunType.Glock, GunsData.GunType.Glock);
        shell.Run("click UI.RaidOpen");
        shell.Wait(0.1f);
        // Starting with no supplies chosen raises a warning panel.
        shell.Run("click UI.RaidStart");
        Assert.True(Ui.warningPanel.activeSelf);
        shell.Run("click UI.BulletsPlus10");
        shell.Run("click UI.BulletsPlus");
        // A press-and-release on the third `PlusMinus` control adds one medkit, next to the 10 + 1
        // bullets from the two buttons.
        shell.Run("touch PlusMinus#2 down");
        shell.Run("touch PlusMinus#2 up");
        Assert.Equal(("11", "1"), (Ui.raidBullets.text, Ui.raidMedkits.text));
        shell.Run("click UI.RaidStart");
        Assert.Contains("brigadeno", Ui.warningText.text);
        shell.Run("click UI.RaidChooseOpen");
        shell.Wait(0.1f);
        RaidItem2HD[] items = Ui.raidchooseContent.GetComponentsInChildren<RaidItem2HD>();
        // Ticks the checkboxes directly, so two members are chosen before the choice is confirmed.
        items[0].survcheck.isOn = items[1].survcheck.isOn = true;
        shell.Run("click UI.MakeRaidChoose");
        shell.Wait(0.1f);
        Assert.Equal(2, Ui.raidContent.childCount);
        // Three for two actions is refused, and nobody stays marked for the raid.
        shell.Run("click UI.RaidChooseOpen");
        shell.Wait(0.1f);
        foreach (RaidItem2HD item in Ui.raidchooseContent.GetComponentsInChildren<RaidItem2HD>()) item.survcheck.isOn = true;
        shell.Run("click UI.MakeRaidChoose");
        shell.Wait(0.1f);
        Assert.Contains("brigadetoobig", Ui.warningText.text);
        Assert.Equal((0, 0), (Ui.raidContent.childCount, Save.people.Count(p => p.inRaid)));
        // Unticking the third member brings the brigade back to two, which is accepted again.
        Ui.raidchooseContent.GetComponentsInChildren<RaidItem2HD>()[2].survcheck.isOn = false;
        shell.Run("click UI.MakeRaidChoose");
        shell.Wait(0.1f);
        Assert.Equal(2, Ui.raidContent.childCount);
        shell.Run("set UI.raidH6 true");
        // Turning on the six-hour option turns off the two-hour one, so only one duration is
        // selected at a time.
        Assert.False(Ui.raidH2.isOn);
        shell.Run("click UI.RaidStart");
        // The 11 raid bullets are taken from the home stock of 200, leaving 189.
        Assert.Equal((11, 189, 0), (Save.raidbullets, Save.bullets, Save.raidmaxtime));
        shell.Wait(1f);
        Assert.Equal("Raid", Runtime.SceneName);
    }
}

public class CampaignPanelsTests
{
    static HomeHD Home { get { return Object.FindObjectOfType<HomeHD>(); } }
    static UI Ui { get { return Object.FindObjectOfType<UI>(); } }
    static ZFHDXML Save { get { return Object.FindObjectOfType<XML>().zfhdxml; } }

    static Shell Night()
    {
        // Unlike the home tests' `Night`, this starts with one action and no extra survivors.
        Shell shell = CampaignTests.Start("Scene1", z => { z.isDay = false; z.actions = 1; });
        shell.Wait(1.5f);
        return shell;
    }

    [Fact]
    public void ARandomEventShowsItsPanelAndCloses()
    {
        Shell shell = Night();
        // Clicks up to 20 times because a single `RandomEvent` click does not always bring up the
        // panel.
        for (int i = 0; i < 20 && !Home.eventPanel.activeSelf; i++) shell.Run("click HomeHD.RandomEvent");
        Assert.True(Home.eventPanel.activeSelf);
        Assert.NotEqual("", Home.eventInfo.text);
        shell.Run("click HomeHD.EventClose");
        Assert.False(Home.eventPanel.activeSelf);
    }

    [Fact]
    public void SpeedCyclesAndPauseKeepsTheVolumes()
    {
        Shell shell = CampaignTests.Start("Scene1", z => { });
        shell.Run("click HomeHD.ChangeSpeed");
        shell.Run("click HomeHD.ChangeSpeed");
        // Two `ChangeSpeed` clicks from normal speed give a time scale of 4.
        Assert.Equal(4f, Time.timeScale);
        shell.Run("click HomeHD.DefaultSpeed");
        Assert.Equal(1f, Time.timeScale);
        shell.Run("click UI.PauseOpen");
        Assert.Equal(0f, Time.timeScale);
        shell.Run("set UI.musicSlider 0.5");
        Ui.musicMixer.GetFloat("Vol", out float vol);
        // The slider value is squared and then converted to decibels: 0.5 gives 20·log10(0.25),
        // about -12.04 dB, and 0.1 gives 20·log10(0.01) = -40 dB.
        Assert.Equal(20 * Mathf.Log10(0.25f), vol, 3);
        shell.Run("set UI.sfxSlider 0.1");
        Ui.sfxMixer.GetFloat("Vol", out vol);
        Assert.Equal(-40f, vol, 3);
        shell.Run("click UI.PauseClose");
        // Closing the pause restores normal speed and stores both slider values in `PlayerPrefs`.
        Assert.Equal((1f, 0.5f, 0.1f), (Time.timeScale, PlayerPrefs.GetFloat("MusicVol"), PlayerPrefs.GetFloat("SFXVol")));
        shell.Run("click UI.QuitOpen");
        // "No" closes the quit panel, and "Yes" then leads back to the main menu scene.
        shell.Run("click UI.QuitNo");
        Assert.False(Ui.quitPanel.activeSelf);
        shell.Run("click UI.QuitYes");
        shell.Wait(1f);
        Assert.Equal("MainMenu", Runtime.SceneName);
    }

    [Fact]
    public void TheAwardComesFromTheRewardedVideo()
    {
        Shell shell = Night();
        int before = Save.bullets;
        shell.Run("click UI.AwardOpen");
        shell.Run("click UI.AwardNo");
        Assert.False(Ui.awardaskPanel.activeSelf);
        shell.Run("click UI.AwardYes");
        Assert.True(Ui.awardPanel.activeSelf);
        // The bullets gained equal the number shown on the award panel.
        Assert.Equal(before + int.Parse(Ui.awardBullets.text), Save.bullets);
        shell.Run("click UI.AwardClose");
        Assert.False(Ui.awardPanel.activeSelf);
    }

    [Fact]
    public void GameOverScoresTheRunKeepsTheTotalsAndShares()
    {
        // Starts on day 5 with 40 kills, 2 dead, a high score of 100 and 7 total kills, so the new
        // run score can be compared against them.
        Shell shell = CampaignTests.Start("Scene1", z => { z.isDay = false; z.day = 5; z.killed = 40; z.dead = 2; z.highscore = 100; z.totalkilled = 7; });
        shell.Wait(1.5f);
        // The reason is set before the panel is activated, so `GameOverHD` already has it when the
        // panel turns on.
        Home.gameoverPanel.GetComponent<GameOverHD>().reason = "Zombie";
        Home.gameoverPanel.SetActive(true);
        shell.Wait(0.1f);
        GameOverHD over = Home.gameoverPanel.GetComponent<GameOverHD>();
        Assert.Equal("totalscore: 190", over.score.text);
        Assert.Equal("eatbrains", over.info.text);
        Assert.True(over.highscore.enabled);
        // A score of 190 beats the old 100 and becomes the high score, 7 + 40 gives 47 total
        // kills, and the day goes back to 1 for a new run.
        Assert.Equal((190, 47, 1), (Save.highscore, Save.totalkilled, Save.day));
        var output = new System.IO.StringWriter();
        // Sends console output into a buffer so the share call's printed lines can be checked.
        Console.SetOut(output);
        shell.Run("click GameOverHD.DoShare");
        shell.Wait(0.1f);
        // Points the console back at standard output, with `AutoFlush`, so later output is not
        // lost.
        Console.SetOut(new System.IO.StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
        Assert.True(File.Exists(Path.Combine(Application.dataPath, "shared.png")));
        Assert.Contains("startActivity", output.ToString());
        Assert.Contains("sharetext 190", output.ToString());
        shell.Run("click GameOverHD.GotoMain");
        shell.Wait(1f);
        Assert.Equal("MainMenu", Runtime.SceneName);
    }
}

public class CampaignRaidTests
{
    static RaidHD Raid { get { return Object.FindObjectOfType<RaidHD>(); } }
    static BattleHD Battle { get { return Object.FindObjectOfType<BattleHD>(); } }
    static ZFHDXML Save { get { return Object.FindObjectOfType<XML>().zfhdxml; } }

    /// <summary>
    /// Starts the given raid or battle scene at night with the player and one M16 survivor in the
    /// raid, 300 raid bullets, 2 medkits and the given time left.
    /// </summary>
    static Shell Start(string scene, int time)
    {
        Shell shell = CampaignTests.Start(scene, z =>
        {
            z.isDay = false;
            z.raidcurrenttime = time;
            z.raidbullets = 300;
            z.raidmedkits = 2;
            z.player.inRaid = true;
            z.people[0].inRaid = true;
        }, GunsData.GunType.M16);
        shell.Wait(0.5f);
        return shell;
    }

    [Fact]
    public void AHouseIsFoughtThroughAndItsLootAndTheTimeCounted()
    {
        // Seed 3 fixes the house layout and the fight, so the counts asserted below repeat.
        Play.Seed = 3;
        Shell shell = Start("Raid", 2);
        Assert.Equal(6, Object.FindObjectsOfType<RaidHouse>().Length);
        Assert.Equal("2", Raid.timetext.text);
        shell.Run("click RaidHouse#0.InDaHouse");
        Assert.True(Play.Tagged("Enemy").Length >= 5);
        Assert.Equal(2, Play.Tagged("Surv").Length);
        // Entering a house takes one unit of time, lowering it from 2 to 1.
        Assert.Equal(1, Save.raidcurrenttime);
        // Waits up to 150 seconds, in 5-second steps, for the house fight to finish.
        for (int i = 0; i < 30 && !Raid.completePanel.activeSelf; i++) shell.Wait(5f);
        Assert.True(Raid.completePanel.activeSelf);
        Assert.True(Raid.mapPanel.activeSelf);
        // The raid bullets end below 300 plus the bullets found, so some of them were spent in the
        // fight.
        Assert.True(Save.raidbullets < 300 + int.Parse(Raid.fbullets.text));
        shell.Run("click RaidHD.CloseRaidResults");
        // A house that has been cleared cannot be entered again.
        Assert.Contains("can't be pressed", shell.Run("click RaidHouse#0.InDaHouse"));
        shell.Run("click RaidHouse#1.InDaHouse");
        shell.Wait(1f);
        shell.Run("click RaidHouse#2.InDaHouse");
        // Once the time has run out, another house either raises a warning or finds the time at 0.
        Assert.True(Raid.warningPanel.activeSelf || Save.raidcurrenttime == 0);
    }

    [Fact]
    public void GoingHomeBringsTheLootHomeOrMeetsAnotherGroup()
    {
        Shell shell = Start("Raid", 0);
        shell.Run("click RaidHD.GoHome");
        shell.Wait(1f);
        // Going home ends either at home or in a battle with another group, so both scene names
        // are accepted.
        Assert.Contains(Runtime.SceneName, new[] { "Scene1", "Battle" });
    }

    [Fact]
    public void TheBattleIsFoughtToAResult()
    {
        Play.Seed = 7;
        Shell shell = Start("Battle", 0);
        // Both raid members appear as battle survivors, and at least one enemy is present.
        Assert.Equal(2, Object.FindObjectsOfType<SurvControllerBattleHD>().Length);
        Assert.True(Object.FindObjectsOfType<EnemyControllerBattleHD>().Length > 0);
        Assert.True(Battle.friendsPanel.activeSelf || Battle.enemiesPanel.activeSelf);
        shell.Run("click BattleHD.StartFight");
        // Waits up to 150 seconds, in 5-second steps, for the fight to reach either the results
        // panel or the game-over panel.
        for (int i = 0; i < 30 && !Battle.resultsPanel.activeSelf && !Battle.gameoverPanel.activeSelf; i++) shell.Wait(5f);
        if (Battle.resultsPanel.activeSelf)
        {
            shell.Run("click BattleHD.GoHome");
            shell.Wait(1f);
            Assert.Equal("Scene1", Runtime.SceneName);
        }
        else
        {
            // The player fell: the game is over.
            Assert.Equal(0f, Time.timeScale);
            shell.Run("click BattleHD.GotoMain");
            shell.Wait(1f);
            Assert.Equal("MainMenu", Runtime.SceneName);
        }
    }

    [Fact]
    public void PayingTheOtherGroupCostsTheSuppliesTheyAsk()
    {
        // Tries seeds from 0 upward until one produces a hostile group, then pays once and stops.
        for (int seed = 0; ; seed++)
        {
            Play.Seed = seed;
            Shell shell = Start("Battle", 0);
            if (!Battle.enemiesPanel.activeSelf) continue;
            int asked = int.Parse(Battle.requestbullets.text);
            shell.Run("click BattleHD.Pay");
            // Paying removes exactly the requested bullets from the 300 raid bullets.
            Assert.Equal(300 - asked, Save.raidbullets);
            shell.Wait(1f);
            Assert.Equal("Scene1", Runtime.SceneName);
            break;
        }
    }

    [Fact]
    public void AFriendlyGroupTradesAGunForSupplies()
    {
        for (int seed = 0; ; seed++)
        {
            Play.Seed = seed;
            Shell shell = Start("Battle", 0);
            if (!Battle.friendsPanel.activeSelf) continue;
            shell.Run("click BattleHD.LoadChange");
            Assert.True(Battle.changePanel.activeSelf);
            int price = int.Parse(Battle.chbullets.text);
            // Declining returns to the friends panel, and reopening the offer shows the same
            // price.
            shell.Run("click BattleHD.ChangeNo");
            Assert.True(Battle.friendsPanel.activeSelf);
            shell.Run("click BattleHD.LoadChange");
            Assert.Equal(price, int.Parse(Battle.chbullets.text));
            shell.Run("click BattleHD.ChangeYes");
            Assert.Equal(300 - price, Save.raidbullets);
            // Exactly one gun owned by "RAID" is added, and the trade button is refused
            // afterwards.
            Assert.Single(Save.guns, g => g.Owner == "RAID");
            Assert.Contains("can't be pressed", shell.Run("click BattleHD.changebutton"));
            break;
        }
    }

    [Fact]
    public void TheRaidAndTheBattleShareAPicture()
    {
        var output = new System.IO.StringWriter();
        Console.SetOut(output);
        Shell shell = Start("Raid", 1);
        shell.Run("click RaidHD.DoShare");
        Assert.True(File.Exists(Path.Combine(Application.dataPath, "shared.png")));
        shell = Start("Battle", 0);
        // Deletes the raid's picture so the existence check later proves the battle share wrote a
        // new file.
        File.Delete(Path.Combine(Application.dataPath, "shared.png"));
        // Sharing from the battle is refused until the battle's game over is shown.
        Assert.Contains("can't be pressed", shell.Run("click BattleHD.DoShare"));
        shell.Run("click BattleHD.GameOver");
        shell.Run("click BattleHD.DoShare");
        shell.Wait(0.1f);
        Console.SetOut(new System.IO.StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
        Assert.True(File.Exists(Path.Combine(Application.dataPath, "shared.png")));
        // Exactly two share outputs must appear, one from the raid and one from the battle,
        // counted as lines with "startActivity" or "[share]".
        Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(output.ToString(), "startActivity|\\[share\\]").Count);
    }
}

public class CampaignDefenceTests
{
    [Fact]
    public void ZombiesBreakThePinsAndBlocksAndHurtTheSurvivors()
    {
        Play.Seed = 2;
        // With no bullets, no medkits and weak pins (100) and blocks (150), nothing holds the
        // zombies off for long.
        Shell shell = CampaignTests.Start("Scene1", z => { z.bullets = 0; z.pinsHealth = 100; z.blocksHealth = 150; z.medkits = 0; }, GunsData.GunType.Glock);
        HomeHD home = Object.FindObjectOfType<HomeHD>();
        // The survivor is captured before the waits so its health can still be read after the
        // fight.
        SurvControllerHD surv = home.survs[0];
        shell.Wait(20f);
        Assert.False(home.pins.activeSelf);
        shell.Wait(40f);
        ZFHDXML save = Object.FindObjectOfType<XML>().zfhdxml;
        Assert.False(home.blocks.activeSelf);
        // Any one of these shows the zombies reached the survivors: lost health, a death, or a
        // game over.
        Assert.True(surv.Health < 100 || save.dead > 0 || home.gameoverPanel.activeSelf);
    }

    [Fact]
    public void AShotgunsLastShellHits()
    {
        Shell shell = CampaignTests.Start("Scene1", z => { z.blocksType = BlocksHD.BlocksType.Iron; z.blocksHealth = 1800; }, GunsData.GunType.Ithaca);
        HomeHD home = Object.FindObjectOfType<HomeHD>();
        ZFHDXML save = Object.FindObjectOfType<XML>().zfhdxml;
        // Reads the private `clip` field of `SurvControllerHD` by reflection and sets it to one
        // shell.
        var clip = typeof(SurvControllerHD).GetField("clip", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        clip.SetValue(home.survs[0], 1);
        // The player is kept out of the fight, so only the shotgun spends bullets.
        int bullets = save.bullets;
        // Steps 0.02 s at a time, at most 3000 steps (60 s), until the clip value changes. The
        // player's fight flag is cleared on every step, so any drop in bullets comes from the
        // shotgun.
        for (int i = 0; i < 3000 && (int)clip.GetValue(home.survs[0]) == 1; i++) { home.player.isFight = false; shell.Wait(0.02f); }
        Assert.True(save.bullets < bullets);
    }
}
