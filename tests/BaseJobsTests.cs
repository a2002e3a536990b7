/*
 * Drives the base scene through a Shell, which presses buttons, touches objects, sets fields and
 * advances game time, and then checks the save (ZFHDJSON) and the controller's panels and texts.
 * BaseFixture's Night starts the offline base from a save that the test edits first, with isd
 * cleared, and waits two seconds before any test looks at it. The offline tests read state from
 * the controller live, and some read the save back from its file to see what was written.
 * BaseOnlineTests instead sign up through the main menu and treat firebase.json under
 * Application.dataPath as the remote store, editing and restoring that file.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>What the base's tests share: the scene's controller and save, and a start at night.</summary>
public abstract class BaseFixture
{
    protected static OnlineHome Home { get { return Object.FindObjectOfType<OnlineHome>(); } }
    /// <summary>
    /// Found again on each access, so after a scene load it reads the new scene's controller; with
    /// no OnlineHome in the scene, Home is null and this throws.
    /// </summary>
    protected static OnlineJSON.ZFHDJSON Save { get { return Home.GetZFHDJSON(); } }

    protected static Shell Night(Action<OnlineJSON.ZFHDJSON> change)
    {
        // The test's change runs after isd is cleared, so a test can still set isd itself; the
        // save is edited before the scene reads it.
        Shell shell = BaseTests.StartWith("OfflineHome", z => { z.isd = false; change(z); });
        // Two seconds of game time let the scene's start-up work finish before any assertion.
        shell.Wait(2f);
        return shell;
    }
}

/// <summary>The base's jobs, offline (json.Save) unless the test says online.</summary>
public class BaseJobsTests : BaseFixture
{

    /// <summary>The save as a new start of the scene reads it.</summary>
    static OnlineJSON.ZFHDJSON Reloaded()
    {
        OnlineJSON json = Object.FindObjectOfType<OnlineJSON>();
        json.Load();
        return json.GetZFHDJSON();
    }

    [Fact]
    public void LateStartRepairsTheSaveThenBuildsTheBaseFromIt()
    {
        Shell shell = Night(z =>
        {
            // A broken gun (hp 0) and supplies still marked as out on a battle (bb, bm, btl) must
            // be repaired at start: the gun is brought into 65..100 and bb, bm and btl drop to
            // zero.
            z.guns[0].hp = 0;
            z.bb = 30; z.bm = 2; z.ppl[0].btl = 1; z.rms = 3; z.zgn = 1; z.gen = 2; z.tls = 1; z.safe = 1;
        });
        Assert.InRange(Save.guns[0].hp, 65, 100);
        Assert.Equal((230, 12, 0, 0, 0), (Save.blts, Save.meds, Save.bb, Save.bm, Save.ppl[0].btl));
        // rms = 3 must show exactly three active rooms, and each nonzero count (zgn, gen, tls,
        // safe) makes its object active.
        Assert.Equal(3, Home.rooms.Count(r => r.activeSelf));
        Assert.True(Home.zagons[0].activeSelf && Home.generator.activeSelf && Home.verstak.activeSelf && Home.safe.activeSelf);
        Assert.Equal("230", Home.bulletsText.text);
        Assert.Single(Play.Tagged("Surv"));
    }

    [Fact]
    public void EachBuildCostsItsStockAppearsAndIsSavedOrRefused()
    {
        // Stocks are set high enough that no build in the sequence is refused for want of wood,
        // stone or metal.
        Shell shell = Night(z => { z.wood = 1000; z.stn = 1000; z.mtl = 1000; z.food = 20; z.dtl = 80; z.blts = 300; });
        shell.Run("click OnlineHome.BuildOpen");
        shell.Run("click OnlineHome.BuildRoom");
        shell.Run("click OnlineHome.BuildZagon");
        shell.Run("click OnlineHome.BuildVerstak");
        shell.Run("click OnlineHome.BuildTrap");
        shell.Run("click OnlineHome.BuildFilter");
        shell.Run("click OnlineHome.BuildBullets50");
        shell.Run("click OnlineHome.BuildGenerator");
        shell.Run("click OnlineHome.BuildCar");
        shell.Run("click OnlineHome.BuildSafe");
        shell.Run("click OnlineHome.BuildGenerator2");
        // The argument picks one of nine fence kinds, 0 to 8, so each kind is built once.
        for (int i = 0; i < 9; i++) shell.Run("click OnlineHome.BuildFence " + i);
        // A short wait before the save is read back from its file, so the checks are on what was
        // written, not the live object.
        shell.Wait(0.1f);
        OnlineJSON.ZFHDJSON z = Reloaded();
        // gen is 2 because BuildGenerator and BuildGenerator2 each add one.
        Assert.Equal((2, 1, 1, 1, 1, 2, 1, 1), (z.rms, z.zgn, z.tls, z.trp, z.fltr, z.gen, z.car, z.safe));
        Assert.Equal(9, z.fncs.Count);
        Assert.Equal(9, Play.Tagged("Fence").Length);
        Assert.True(Home.rooms[1].activeSelf && Home.zagons[0].activeSelf && Home.generator.activeSelf && Home.safe.activeSelf);
        // Stone went to the room (48), the stone, concrete and fire walls (36, 36, 2).
        Assert.Equal(1000 - 48 - 36 - 36 - 2, z.stn);
        // 80 - 24 - 36 - 12 - 2 leaves 6 details; stone is left at 1000 - 122 = 878.
        Assert.Equal(80 - 24 - 36 - 12 - 2, z.dtl);
        // A second workbench is refused, and the warning text holds the key "toolsone", not a
        // translated message.
        shell.Run("click OnlineHome.BuildVerstak");
        Assert.Equal("toolsone", Home.warningText.text);
        // Run returns the shell's reply as text; pressing the car build a second time must be
        // reported as a button it can't press.
        Assert.Contains("can't be pressed", shell.Run("click OnlineHome.BuildCar"));
    }
}

public class BasePeopleTests : BaseFixture
{

    /// <summary>
    /// The gun is linked to the new person through own = id; positions and experience are strings
    /// with fixed decimals, as the save stores them.
    /// </summary>
    static void AddPerson(OnlineJSON.ZFHDJSON z, string id, GunsData.GunType gun)
    {
        z.ppl.Add(new OnlineJSON.OnlinePeople { name = "P" + id, id = id, skin = 3, posx = "4.000", posy = "-3.800", lvl = 1, exp = "0.00" });
        z.guns.Add(new OnlineJSON.OnlineGuns { gun = gun, own = id, hp = 90 });
    }

    [Fact]
    public void SurvivorsAndFencesAreMovedAndTheirPlacesSaved()
    {
        // One wood wall at (0, -4.3) gives the move test a fence to drag.
        Shell shell = Night(z => z.fncs.Add(new OnlineJSON.OnlineFences { type = OnlineJSON.FenceType.WoodWall, hp = "200.0", dmg = "0.0", posx = "0.000", posy = "-4.300" }));
        shell.Run("click OnlineHome.OpenMove");
        // Move mode turns off the swipe, so a drag moves the touched object and not the view.
        Assert.False(Home.swipe.enabled);
        // Drags are given in screen pixels, so the world target is converted through the main
        // camera; Invariant keeps '.' as the decimal separator in any culture.
        Vector3 to = Camera.main.WorldToScreenPoint(new Vector3(2f, -3.8f, 0));
        shell.Run("touch OnlineSurv down");
        shell.Run(FormattableString.Invariant($"touch OnlineSurv drag {to.x} {to.y}"));
        shell.Wait(0.1f);
        shell.Run("touch OnlineSurv up");
        to = Camera.main.WorldToScreenPoint(new Vector3(-3f, -4.3f, 0));
        shell.Run("touch OnlineFence down");
        shell.Run(FormattableString.Invariant($"touch OnlineFence drag {to.x} {to.y}"));
        shell.Wait(0.1f);
        shell.Run("touch OnlineFence up");
        shell.Run("click OnlineHome.CloseMove");
        Assert.True(Home.swipe.enabled);
        // Precision 1 compares after rounding to one decimal place, which allows for the drag's
        // small error.
        Assert.Equal(2f, OnlineHelpers.MakeFloat(Save.ppl[0].posx), 1);
        Assert.Equal(-3f, OnlineHelpers.MakeFloat(Save.fncs[0].posx), 1);
    }

    [Fact]
    public void PeopleSpendTheirLevelPointsAndSwapGuns()
    {
        // 350 experience at level 1 is worth two level points, and a second person with an M16
        // gives a gun to swap.
        Shell shell = Night(z => { z.ppl[0].exp = "350.00"; AddPerson(z, "b", GunsData.GunType.M16); });
        shell.Run("click OnlineHome.PeopleOpen");
        Assert.True(Home.peopleExpPoints.activeSelf);
        Assert.Equal("2", Home.peopleExpPointsCounter.text);
        Assert.Equal(OnlineHelpers.GetExp(1), Home.peopleExpSlider.maxValue);
        shell.Run("click OnlineHome.UpgradeST");
        shell.Run("click OnlineHome.UpgradeLV");
        Assert.False(Home.peopleExpPoints.activeSelf);
        Assert.Contains("can't be pressed", shell.Run("click OnlineHome.UpgradeHP"));
        // Two points spent on ST and LV raise lvl from 1 to 3 and leave none, which is why
        // UpgradeHP was refused and hp stayed 0.
        Assert.Equal((3, 1, 0, 1), (Save.ppl[0].lvl, Save.ppl[0].st, Save.ppl[0].hp, Save.ppl[0].lv));
        // The counter reads "2/2" on the second person; PeopleLeft returns to the first, so the
        // gun swap applies to ppl[0].
        shell.Run("click OnlineHome.PeopleRight");
        Assert.Equal("2/2", Home.peopleCounter.text);
        shell.Run("click OnlineHome.PeopleLeft");
        shell.Run("click OnlineHome.ChangeGunOpen");
        shell.Run("click OnlineGunItem.ChangeGun");
        // After the swap the first person owns the M16 that was the second person's.
        Assert.Equal(GunsData.GunType.M16, Save.guns.Single(g => g.own == Save.ppl[0].id).gun);
        Assert.False(Home.changegunPanel.activeSelf);
        shell.Run("click OnlineHome.PeopleClose");
        Assert.False(Home.peoplePanel.activeSelf);
    }

    [Fact]
    public void FedZombiesGiveTheirExperienceToTheChosenOne()
    {
        Shell shell = Night(z =>
        {
            z.zgn = 1;
            // Zombie "a" has skin 1 like "b", and "c" has skin 2; the existing worked sum depends
            // on this split.
            z.zmbs.Add(new OnlineJSON.OnlineZZ { id = "a", skin = 1, hp = "50.0", exp = "40.0", lvl = 1 });
            z.zmbs.Add(new OnlineJSON.OnlineZZ { id = "b", skin = 1, hp = "75.0", exp = "30.0", lvl = 2 });
            z.zmbs.Add(new OnlineJSON.OnlineZZ { id = "c", skin = 2, hp = "50.0", exp = "10.0", lvl = 1 });
        });
        // Each zombie in the save appears in the pen as an object tagged "Zagon".
        Assert.Equal(3, Play.Tagged("Zagon").Length);
        shell.Run("click OnlineHome.ZombiesOpen");
        shell.Run("click OnlineZombieItem#0.OpenZombieFeed");
        // Every feed item's checkbox is set directly, marking all the zombies other than the
        // chosen one as food.
        foreach (OnlineZombieItem item in Home.zombiefeedContent.GetComponentsInChildren<OnlineZombieItem>()) item.zcheck.isOn = true;
        shell.Run("click OnlineHome.ZombieFeed");
        // Same skin: (2 - 1) * 100 + 30 * 4 = 220; other skin: 0 * 25 + 10 = 10; 40 + 230 = 270.
        OnlineJSON.OnlineZZ fed = Assert.Single(Save.zmbs);
        Assert.Equal((3, "70.0", "100.0"), (fed.lvl, fed.exp, fed.hp));
        Assert.True(Home.zombieupgradePanel.activeSelf);
        shell.Wait(5f);
        shell.Run("click OnlineHome.CloseZombieUpgrade");
        Assert.False(Home.zombieupgradePanel.activeSelf);
        // The pen shows the one zombie left, in its skin.
        shell.Wait(0.1f);
        // Exactly one pen zombie is left, and its head sprite name carries its skin number.
        Assert.Equal("head1", Assert.Single(Object.FindObjectsOfType<ZagonZombie>()).head.sprite.name);
        shell.Run("click OnlineHome.CloseZombieFeed");
        shell.Run("click OnlineHome.ZombiesClose");
        Assert.False(Home.zombiesPanel.activeSelf);
    }
}

public class BaseNightTests : BaseFixture
{

    [Fact]
    public void TheLotterySpendsATicketAndGivesWhatTheWheelStopsOn()
    {
        // 130 zombie tickets and no whole ticket; opening the lottery turns 100 of them into one
        // ticket, leaving (1, 30).
        Shell shell = Night(z => { z.tic = 0; z.ticz = 130; });
        shell.Run("click OnlineHome.OpenLottery");
        Assert.Equal((1, 30), (Save.tic, Save.ticz));
        shell.Run("click OnlineHome.PlayLottery");
        Assert.Equal(0, Save.tic);
        Assert.True(Home.lotteryWheelPanel.activeSelf);
        shell.Wait(0.1f);
        // The top wheel item's prize and count are read before the spin and compared with the
        // stock after it; only Gun, Bullets and Details prizes are checked.
        OnlineLotteryItem top = Home.lottery.items[0];
        string prize = top.prize;
        int count = int.Parse(top.resCount.text);
        int blts = Save.blts, guns = Save.guns.Count, dtl = Save.dtl;
        // A press at x 100 and a release at x 900 after 0.2 seconds flings the wheel; 40 seconds
        // let it stop and show the win panel.
        shell.Run("touch OnlineLotterySpin down 100 100");
        shell.Wait(0.2f);
        shell.Run("touch OnlineLotterySpin up 900 100");
        shell.Run("click OnlineLottery.DoTook");
        shell.Wait(40f);
        Assert.False(Home.lotteryWheelPanel.activeSelf);
        Assert.True(Home.lotteryWinPanel.activeSelf);
        if (prize == "Gun") Assert.Equal(guns + 1, Save.guns.Count);
        if (prize == "Bullets") Assert.Equal(blts + count, Save.blts);
        if (prize == "Details") Assert.Equal(dtl + count, Save.dtl);
        shell.Run("click OnlineHome.CloseLotteryWin");
        Assert.False(Home.lotteryWinPanel.activeSelf);
        shell.Run("click OnlineHome.OpenLottery");
        // With tic back to 0 the play button can't be pressed.
        Assert.Contains("can't be pressed", shell.Run("click OnlineHome.PlayLottery"));
        shell.Run("click OnlineHome.CloseLottery");
    }

    [Fact]
    public void TheBattleNeedsABrigadeWithSuppliesThenLeavesThroughLoading()
    {
        Shell shell = Night(z => z.btl = 1);
        shell.Run("click OnlineHome.OpenBattle");
        shell.Run("click OnlineHome.GotoBattle");
        // Without supplies the battle is refused first for bullets ("obnobullets"), and only then,
        // with supplies set, for the missing brigade.
        Assert.Equal("obnobullets", Home.warningText.text);
        shell.Run("click OnlineHome.OpenBattleProps");
        shell.Run("set OnlineHome.battleBulletsSlider 40");
        shell.Run("set OnlineHome.battleMedsSlider 3");
        Assert.Equal("40", Home.battleBulletsSliderCounter.text);
        shell.Run("click OnlineHome.CloseBattleProps");
        shell.Run("click OnlineHome.GotoBattle");
        Assert.Equal("brigadeno", Home.warningText.text);
        shell.Run("click OnlineHome.OpenBattlePeople");
        shell.Wait(0.1f);
        shell.Run("click OnlineHome.ChooseAllBattlePeople");
        shell.Run("click OnlineHome.CloseBattlePeople");
        Assert.Equal("1/5", Home.battlePeople.text);
        shell.Run("click OnlineHome.GotoBattle");
        // The sliders' 40 bullets and 3 meds leave 160 and 7, so the battle's supplies leave the
        // stock: 160 + 40 = 200 and 7 + 3 = 10 were there before; btl marks the person as out.
        Assert.Equal((40, 160, 3, 7, 1), (Save.bb, Save.blts, Save.bm, Save.meds, Save.ppl[0].btl));
        Assert.Equal(Loader.LevelType.OnlineBattle, Object.FindObjectOfType<Loader>().leveltype);
        shell.Wait(0.1f);
        // The battle goes through the "Loading" scene, with the Loader's leveltype saying where to
        // go next.
        Assert.Equal("Loading", Runtime.SceneName);
    }

    [Fact]
    public void TheRaidOpensOnlyWhenOneIsDue()
    {
        Shell shell = Night(z => z.raid = false);
        shell.Run("click OnlineHome.RaidOpen");
        // With raid false the raid is refused with "oraidwas"; setting Save.raid on the live save
        // lets the next press open the panel.
        Assert.Equal("oraidwas", Home.warningText.text);
        shell.Run("click OnlineHome.WarningClose");
        Save.raid = true;
        shell.Run("click OnlineHome.RaidOpen");
        shell.Run("click OnlineHome.RaidNo");
        Assert.False(Home.raidPanel.activeSelf);
        shell.Run("click OnlineHome.RaidOpen");
        shell.Run("click OnlineHome.RaidYes");
        shell.Wait(1f);
        Assert.Equal("OfflineRaid", Runtime.SceneName);
        // Entering the raid clears raid in the save the raid scene holds.
        Assert.False(Object.FindObjectOfType<OnlineRaid>().GetZFHDJSON().raid);
    }

    [Fact]
    public void GameOverKeepsPartOfTheStockAndResetStartsAgain()
    {
        // Day 4, 10 kills and 1 loss give a total score of 36.
        Shell shell = Night(z => { z.day = 4; z.kill = 10; z.lost = 1; z.blts = 100; });
        shell.Run("click OnlineHome.GameOver");
        Assert.True(Home.gameoverPanel.activeSelf);
        Assert.Equal("totalscore: 36", Home.totalScore.text);
        // Part of the 100 bullets is kept, anywhere from 50 to 99, while day, kill and lost return
        // to 0.
        Assert.InRange(Save.blts, 50, 99);
        Assert.Equal((0, 0, 0), (Save.day, Save.kill, Save.lost));
        shell.Run("click OnlineHome.GameOverOK");
        shell.Run("click OnlineHome.ResetProgress");
        shell.Run("click OnlineHome.ResetProgressNo");
        Assert.False(Home.resetaskPanel.activeSelf);
        shell.Run("click OnlineHome.ResetProgress");
        shell.Run("click OnlineHome.ResetProgressYesOffline");
        shell.Wait(1.5f);
        // A scene holding only an OnlineJSON object named "Save" reads the file written by the
        // reset, without the base scene.
        Runtime.Build(() => Scenes.Obj("Save", typeof(OnlineJSON)));
        OnlineJSON json = Object.FindObjectOfType<OnlineJSON>();
        json.Load();
        // The offline reset starts again on day 1 with 200 bullets.
        Assert.Equal((1, 200), (json.GetZFHDJSON().day, json.GetZFHDJSON().blts));
    }

    [Fact]
    public void PanelsPauseAwardAndQuitAndAStorePurchaseAddsItsGoods()
    {
        Shell shell = Night(z => { });
        shell.Run("click OnlineHome.PauseOpen");
        // The pause panel stops game time.
        Assert.Equal(0f, Time.timeScale);
        shell.Run("set OnlineHome.musicSlider 0.5");
        Home.musicMixer.GetFloat("Vol", out float vol);
        // A slider of 0.5 sets the mixer's "Vol" to 20 × log10(0.5²) = 20 × log10(0.25) ≈ -12.041
        // dB, checked to three decimals.
        Assert.Equal(20 * Mathf.Log10(0.25f), vol, 3);
        shell.Run("click OnlineHome.PauseClose");
        // Closing the pause panel restores time scale 1, and the preference keeps the slider value
        // 0.5, not the decibels.
        Assert.Equal((1f, 0.5f), (Time.timeScale, PlayerPrefs.GetFloat("MusicVol")));
        shell.Run("click OnlineHome.HideInterface false");
        Assert.False(Home.buildButton.gameObject.activeSelf);
        shell.Run("click OnlineHome.HideInterface true");
        // Through the shell the purchase reply starts with "error", while a direct call to
        // BuyProduct adds the 500 bullets.
        Assert.StartsWith("error", shell.Run("click OnlineHome.BuyProduct zfhd.bullets500"));
        int blts = Save.blts;
        Home.BuyProduct("zfhd.bullets500");
        Assert.Equal(blts + 500, Save.blts);
        shell.Run("click OnlineHome.QuitOpen");
        shell.Run("click OnlineHome.QuitNo");
        shell.Run("click OnlineHome.QuitYes");
        shell.Wait(1f);
        Assert.Equal("MainMenu", Runtime.SceneName);
    }

    [Fact]
    public void RainComesAndGoesByItself()
    {
        Shell shell = Night(z => { });
        ParticleSystem rain = Home.rain;
        bool rained = false;
        // Up to 70 waits of 5 seconds (350 seconds of game time) for rain to start, then the same
        // bound for it to stop.
        for (int i = 0; i < 70 && !rained; i++) { shell.Wait(5f); rained = rain.isPlaying; }
        Assert.True(rained);
        for (int i = 0; i < 70 && rain.isPlaying; i++) shell.Wait(5f);
        Assert.False(rain.isPlaying);
    }
}

public class BaseOnlineTests : BaseFixture
{
    /// <summary>
    /// The file that stands for the online store in these tests; BreakStore and the final checks
    /// read and write it directly.
    /// </summary>
    static string Store { get { return Path.Combine(Application.dataPath, "firebase.json"); } }

    /// <summary>A new player signed up through the menu, at the base with the first base from the store.</summary>
    static Shell SignedUp(string nick)
    {
        Shell shell = Play.Start("MainMenu");
        shell.Wait(0.2f);
        // The sign-in address is the lower-cased nick, so each test's player is distinct.
        Play.SignIn(shell, nick.ToLowerInvariant() + "@mail.example", "secret1");
        shell.Run("set MainMenu.nickField " + nick);
        shell.Run("click MainMenu.NickOK");
        shell.Wait(1f);
        return shell;
    }

    /// <summary>The store can't be read: its file is broken now.</summary>
    static void BreakStore(out string saved)
    {
        saved = File.ReadAllText(Store);
        // A lone "{" is not valid JSON, so reading the store fails until the saved text is written
        // back.
        File.WriteAllText(Store, "{");
    }

    static void Night(Shell shell)
    {
        // Up to 30 waits of 5 seconds while isd holds, then two more seconds for the night's work
        // to settle.
        for (int i = 0; i < 30 && Home.GetZFHDJSON().isd; i++) shell.Wait(5f);
        shell.Wait(2f);
    }

    [Fact]
    public void TheOnlineBaseIsReadFromTheStoreAndSavedToIt()
    {
        Shell shell = SignedUp("Eva");
        Assert.Equal("OnlineHome", Runtime.SceneName);
        Assert.False(Home.offlineMode);
        Night(shell);
        Assert.False(Home.GetZFHDJSON().isd);
        // The store file must show isd false once the night begins, so the online base writes each
        // change to the store.
        Assert.Contains("\"isd\":false", File.ReadAllText(Store));
        shell.Run("click OnlineHome.NextDay");
        shell.Wait(0.5f);
        Assert.Contains("\"day\":2", File.ReadAllText(Store));
    }

    [Fact]
    public void ABaseTheLoaderHoldsSparesTheReadAndAFailedReadOrWriteShowsTheLostConnection()
    {
        Shell shell = SignedUp("Dan");
        OnlineJSON.ZFHDJSON held = Home.GetZFHDJSON();
        held.isd = false;
        BreakStore(out string saved);
        // The Loader holds the base, so the reloaded scene keeps that same object (Assert.Same)
        // despite the broken store, and no lost-connection panel shows until NextDay's write
        // fails.
        Object.FindObjectOfType<Loader>().SetZFHDJSON(held);
        Runtime.Run(() => Runtime.LoadScene("OnlineHome"));
        shell.Wait(2f);
        Assert.Same(held, Home.GetZFHDJSON());
        Assert.False(Home.lostConnectPanel.activeSelf);
        shell.Run("click OnlineHome.NextDay");
        shell.Wait(0.5f);
        Assert.True(Home.lostConnectPanel.activeSelf);
        // With the Loader holding nothing, the scene must read the broken store: the panel shows
        // and the controller holds no save.
        Object.FindObjectOfType<Loader>().SetZFHDJSON(null);
        Runtime.Run(() => Runtime.LoadScene("OnlineHome"));
        shell.Wait(0.5f);
        Assert.True(Home.lostConnectPanel.activeSelf);
        Assert.Null(Home.GetZFHDJSON());
        shell.Run("click OnlineHome.LostConnection");
        shell.Wait(1f);
        Assert.Equal("MainMenu", Runtime.SceneName);
        // Puts back the store text kept by BreakStore.
        File.WriteAllText(Store, saved);
    }

    [Fact]
    public void RatingsShowTheBestWithTheirFlagsAndThePlayersOwn()
    {
        Shell shell = SignedUp("Ann");
        Night(shell);
        FirebaseZFHD fb = Object.FindObjectOfType<FirebaseZFHD>();
        // The player's own rating is set to 40, so the table's first entry is this player.
        fb.SetMyRating(new OnlineJSON.OnlineUser { sc = 40 });
        shell.Wait(0.2f);
        // An empty reply means the button was pressed without error.
        Assert.Equal("", shell.Run("click OnlineHome.RatingsOpen"));
        shell.Wait(0.5f);
        Assert.True(Home.ratingPanel.activeSelf);
        OnlineRatingItem first = Home.ratingContent.GetComponentsInChildren<OnlineRatingItem>().First();
        Assert.Equal(("1.", "Ann", "40"), (first.place.text, first.nick.text, first.rating.text));
        Assert.Equal(Color.yellow, first.BG.color);
        Assert.Equal("omyscore 40", Home.ratingMy.text);
        shell.Run("click OnlineHome.RatingsClose");
        Assert.False(Home.ratingPanel.activeSelf);
        shell.Run("click OnlineHome.ResetProgress");
        shell.Run("click OnlineHome.ResetProgressYesOnline");
        shell.Wait(1.5f);
        Assert.Equal("MainMenu", Runtime.SceneName);
        // The online reset writes a new save of day 1 with isd true to the store.
        Assert.Contains("\"day\":1,\"isd\":true", File.ReadAllText(Store));
    }
}

public class BaseEveningTests : BaseFixture
{

    [Fact]
    public void TheWaveEndsInANightWithANewTraderEventsAndAnAwardThenNextDayStartsTheNext()
    {
        Play.Seed = 4;
        // Trader stocks start at zero, so the check of at least 5 after the wave shows the night
        // restocked them.
        Shell shell = BaseTests.StartWith("OfflineHome", z => { z.blts = 500; z.trdr.blts = 0; z.trdr.food = 0; });
        shell.Run("click OnlineHome.ChangeSpeed");
        Assert.Equal(2f, Time.timeScale);
        shell.Run("click OnlineHome.DefaultSpeed");
        Assert.Equal(1f, Time.timeScale);
        // Up to 150 seconds of game time for the wave to end and isd to clear.
        for (int i = 0; i < 30 && Save.isd; i++) shell.Wait(5f);
        Assert.False(Save.isd);
        Assert.True(Save.trdr.blts >= 5 && Save.trdr.food >= 5);
        Assert.True(Save.raid);
        shell.Run("click OnlineHome.CloseNewSurv");
        Assert.False(Home.newsurvPanel.activeSelf);
        // Up to 30 presses, as a press need not show the event panel.
        for (int i = 0; i < 30 && !Home.eventPanel.activeSelf; i++) shell.Run("click OnlineHome.RandomEvent");
        Assert.True(Home.eventPanel.activeSelf);
        shell.Run("click OnlineHome.EventClose");
        Assert.False(Home.eventPanel.activeSelf);
        // The night's award: asked, declined, and its panel closed.
        shell.Run("click OnlineHome.AwardOpen");
        Assert.True(Home.awardaskPanel.activeSelf);
        shell.Run("click OnlineHome.AwardNo");
        Assert.False(Home.awardaskPanel.activeSelf);
        shell.Run("click OnlineHome.AwardClose");
        Assert.False(Home.awardPanel.activeSelf);
        shell.Wait(2f);
        shell.Run("click OnlineHome.NextDay");
        shell.Wait(5f);
        Assert.Equal(2, Save.day);
        Assert.True(Save.isd);
        // After NextDay the next wave has placed objects tagged "Enemy".
        Assert.True(Play.Tagged("Enemy").Length > 0);
    }

    [Fact]
    public void TheBaseSharesAPicture()
    {
        // Console output is captured so the share's log line can be checked; 823 sends it back to
        // standard output with AutoFlush.
        var output = new StringWriter();
        Console.SetOut(output);
        Shell shell = BaseTests.StartWith("OfflineHome", z => z.isd = false);
        shell.Wait(2f);
        // The share button is the game over panel's, where the score is known.
        shell.Run("click OnlineHome.GameOver");
        shell.Run("click OnlineHome.DoShare");
        shell.Wait(0.1f);
        Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
        Assert.True(File.Exists(Path.Combine(Application.dataPath, "shared.png")));
        // The share leaves shared.png under Application.dataPath and logs either "startActivity"
        // or "[share]".
        Assert.Matches("startActivity|\\[share\\]", output.ToString());
        shell.Run("click OnlineHome.BuildOpen");
        shell.Run("click OnlineHome.CloseAllPanels");
        Assert.False(Home.buildPanel.activeSelf);
    }
}
