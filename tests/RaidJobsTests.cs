/*
 * Plays the offline raid scene through the shell: map reloads, attacks on plain and opponents'
 * houses, zombie catching, the trader and gunner, speed, pause and leaving, and the game-over
 * screen. OnlineRaidTests at the end covers a raid against players put into the store. Start
 * builds the raid on a save edited by each test, and Brigade arms extra survivors. House turns a
 * predicate into the shell's address of a house, and Attack runs the three clicks that launch an
 * attack. Save reads the raid's live save object, so writing to it between clicks changes what the
 * next click sees, and fixed Play.Seed values make a map repeat.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The raid's jobs, offline unless the test says online.</summary>
public class RaidJobsTests
{
    static OnlineRaid Raid { get { return Object.FindObjectOfType<OnlineRaid>(); } }
    static OnlineJSON.ZFHDJSON Save { get { return Raid.GetZFHDJSON(); } }

    /// <summary>
    /// The save gets isd false and rdtm 8 first and the test's change last, so a test can override
    /// either; the half-second wait lets the map be drawn.
    /// </summary>
    static Shell Start(Action<OnlineJSON.ZFHDJSON> change)
    {
        Shell shell = BaseTests.StartWith("OfflineRaid", z => { z.isd = false; z.rdtm = 8; change(z); });
        shell.Wait(0.5f);
        return shell;
    }

    /// <summary>
    /// Adds count - 1 survivors beside the first, each with a gun whose own field matches its id;
    /// count 3 adds P1 and P2 as p1 and p2. Positions are written as invariant strings, the form
    /// MakeFloat reads.
    /// </summary>
    static void Brigade(OnlineJSON.ZFHDJSON z, int count, GunsData.GunType gun)
    {
        z.guns[0].gun = gun;
        for (int i = 1; i < count; i++)
        {
            z.ppl.Add(new OnlineJSON.OnlinePeople { name = "P" + i, id = "p" + i, skin = i, posx = "5.000", posy = "-3.800", lvl = 1, exp = "0.00", hp = 5 });
            z.guns.Add(new OnlineJSON.OnlineGuns { gun = gun, own = "p" + i, hp = 100 });
        }
        z.blts = 3000;
        z.meds = 40;
    }

    /// <summary>
    /// Counts OnlineRaidHouse components across all scene objects in Runtime's order, which is how
    /// the shell's Type#n address picks one, and gives null when none matches.
    /// </summary>
    static string House(Func<OnlineRaidHouse, bool> which)
    {
        var houses = Runtime.SceneObjects().SelectMany(g => g.GetComponents<OnlineRaidHouse>()).ToList();
        int n = houses.FindIndex(h => which(h));
        return n < 0 ? null : "OnlineRaidHouse#" + n;
    }

    /// <summary>
    /// The wait lets the house scene settle before the attack panel opens, all survivors are taken
    /// and the attack starts.
    /// </summary>
    static void Attack(Shell shell)
    {
        shell.Wait(0.5f);
        shell.Run("click OnlineRaid.AttackOpen");
        shell.Run("click OnlineRaid.AttackTakeAll");
        shell.Run("click OnlineRaid.AttackStart");
    }

    [Fact]
    public void TheMapHoldsSixEventsAndIsReloadedThroughTheRewardedVideo()
    {
        Shell shell = Start(z => { });
        Func<int> events = () => Raid.mapContent.GetComponentsInChildren<OnlineRaidHouse>().Length + Raid.mapContent.GetComponentsInChildren<OnlineRaidTrader>().Length;
        // The map holds six events in all, houses and traders together, among its 36 children.
        Assert.Equal(6, events());
        Assert.Equal(36, Raid.mapContent.childCount);
        shell.Run("click OnlineRaid.ReloadMap");
        // Answering no only closes the question panel.
        shell.Run("click OnlineRaid.ReloadNo");
        Assert.False(Raid.reloadaskPanel.activeSelf);
        shell.Run("click OnlineRaid.ReloadMap");
        shell.Run("click OnlineRaid.ReloadYes");
        // Without consent no rewarded video is available, so the reload is refused with a warning.
        Assert.Equal("nohaveads", Raid.warningText.text);
        shell.Run("click Ads.SetGDPR true");
        // A house from the current map is kept to show that a reload replaces it.
        OnlineRaidHouse before = Raid.mapContent.GetComponentInChildren<OnlineRaidHouse>();
        shell.Run("click OnlineRaid.ReloadYes");
        shell.Wait(0.1f);
        Assert.Equal(6, events());
        // Unity's == reports a destroyed object as null, so this checks that the old house is
        // gone.
        Assert.True(before == null);
    }

    [Fact]
    public void WinningADestroyedHouseGivesItsLootAndCountsTheKills()
    {
        // Play.Seed sets the seed of the next start, so this map and fight repeat.
        Play.Seed = 8;
        Shell shell = Start(z => Brigade(z, 3, GunsData.GunType.AK47));
        // A plain house: not an opponent's, not a catching place and not military.
        shell.Run("click " + House(h => !h.isOnline && !h.isCatch && !h.isMilitary) + ".InDaHouse");
        // The enemies counted on entry are the ones the kill count must match at the end.
        int zombies = Play.Tagged("Enemy").Length;
        Assert.True(zombies > 0);
        Attack(shell);
        // Starting an attack spends one unit of raid time, so 8 becomes 7.
        Assert.Equal(7, Save.rdtm);
        // A defender standing on the ground floor sees the brigade come in and leaves its place.
        var standing = typeof(OnlineZombieRaid).GetField("isStoyak", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        // Defenders below y = -3.5 count as the ground floor.
        var groundFloor = Object.FindObjectsOfType<OnlineZombieRaid>().Where(z => z.isDefender && z.transform.position.y < -3.5f && (bool)standing.GetValue(z)).ToList();
        Assert.NotEmpty(groundFloor);
        shell.Wait(3f);
        // Three seconds later none of them may still be standing; destroyed ones pass because z
        // converts to false once destroyed.
        Assert.All(groundFloor, z => Assert.False(z && !z.dead && (bool)standing.GetValue(z)));
        // Up to 40 waits of 5 s, 200 s of game time, for the fight to end.
        for (int i = 0; i < 40 && !Raid.awardPanel.activeSelf; i++) shell.Wait(5f);
        Assert.True(Raid.awardPanel.activeSelf);
        // Every enemy seen on entry was killed, and the loot list is not empty.
        Assert.Equal(zombies, Save.kill);
        Assert.True(Raid.foundContent.childCount > 0);
        shell.Run("click OnlineRaid.AwardOK");
        Assert.False(Raid.awardPanel.activeSelf);
    }

    [Fact]
    public void WinningAnOpponentsHouseGivesAGunOfTheirs()
    {
        Play.Seed = 5;
        // Five survivors, all armed with M21s.
        Shell shell = Start(z => Brigade(z, 5, GunsData.GunType.M21));
        int guns = Save.guns.Count;
        shell.Run("click " + House(h => h.isOnline) + ".InDaHouse");
        Attack(shell);
        // Waits up to 300 s for either panel. The gun award, when shown, has to be closed to reach
        // the summary, and its gun info is opened and closed on the way.
        for (int i = 0; i < 60 && !Raid.awardgunPanel.activeSelf && !Raid.awardPanel.activeSelf; i++) shell.Wait(5f);
        if (Raid.awardgunPanel.activeSelf)
        {
            shell.Run("click OnlineRaidAwardItem.GunInfo");
            Assert.True(Raid.guninfoPanel.activeSelf);
            shell.Run("click OnlineRaid.GunInfoClose");
            shell.Run("click OnlineRaid.CloseAwardGun");
        }
        Assert.True(Raid.awardPanel.activeSelf);
        // Winning such a house adds exactly one gun to the save.
        Assert.Equal(guns + 1, Save.guns.Count);
    }

    [Fact]
    public void AttackingZombiesMeetTheHousesFences()
    {
        Play.Seed = 6;
        // Six zombies with 300 health each are added to the base and are sent in with the attack.
        Shell shell = Start(z => { for (int i = 0; i < 6; i++) z.zmbs.Add(new OnlineJSON.OnlineZZ { id = "z" + i, skin = i, hp = "300.0", exp = "0.0", lvl = 5 }); });
        shell.Run("click " + House(h => h.isOnline) + ".InDaHouse");
        shell.Wait(0.5f);
        // Mines are left out; the health of every other fence is summed.
        var fences = Object.FindObjectsOfType<OnlineFence>().Where(f => f.fenceType != OnlineJSON.FenceType.Mina).ToList();
        float before = fences.Sum(f => f.health);
        Attack(shell);
        shell.Wait(40f);
        // A fence destroyed in the meantime counts as 0, since f converts to false once destroyed.
        Assert.True(fences.Sum(f => f ? f.health : 0f) < before);
        // The fences fought back: an attacking zombie is below its 300 health, or one was lost.
        Assert.True(Object.FindObjectsOfType<OnlineZombieRaid>().Any(z => !z.isDefender && z.zhealth < 300f) || Raid.lostZombies.Count > 0);
    }

    [Fact]
    public void RunningAwayEndsTheAttackAsALoss()
    {
        Shell shell = Start(z => { });
        shell.Run("click " + House(h => !h.isOnline && !h.isCatch) + ".InDaHouse");
        Attack(shell);
        shell.Wait(1f);
        // Running away a second into the attack ends it at once as a loss, and the summary shows
        // nothing found.
        shell.Run("click OnlineRaid.Runaway");
        Assert.True(Raid.awardPanel.activeSelf);
        Assert.Equal(0, Raid.foundContent.childCount);
        shell.Wait(0.1f);
        // A frame later the survivors are gone and the map is back.
        Assert.Empty(Play.Tagged("Surv"));
        Assert.True(Raid.mapPanel.activeSelf);
    }

    [Fact]
    public void CatchingZombiesNeedsTimeAPenAndRoom()
    {
        // The refusals are met one at a time: no raid time first, then no pen (zgn 0), then no
        // room.
        Shell shell = Start(z => { z.rdtm = 0; z.zgn = 1; });
        string house = House(h => h.isCatch);
        shell.Run("click " + house + ".InDaHouse");
        Assert.Equal("ocatchnotime", Raid.warningText.text);
        // The save is edited in place, and the next click reads these values.
        Save.rdtm = 2;
        Save.zgn = 0;
        shell.Run("click " + house + ".InDaHouse");
        Assert.Equal("ocatchnozagon", Raid.warningText.text);
        Save.zgn = 1;
        // With twenty zombies already held there is no room.
        for (int i = 0; i < 20; i++) Save.zmbs.Add(new OnlineJSON.OnlineZZ { id = "z" + i, hp = "50.0", exp = "0.0", lvl = 1 });
        shell.Run("click " + house + ".InDaHouse");
        Assert.Equal("ocatchnoplace", Raid.warningText.text);
        // None of the refusals spawned a zombie to catch.
        Assert.Empty(Object.FindObjectsOfType<ZombieCatch>());
    }

    /// <summary>Maps are drawn again until the trader and the gunner are both on one.</summary>
    static void TraderAndGunner(Shell shell)
    {
        // Consent comes first because reloading needs a rewarded video; at most 200 maps are
        // drawn, with a short wait for each to be built.
        shell.Run("click Ads.SetGDPR true");
        for (int i = 0; i < 200 && Raid.mapContent.GetComponentsInChildren<OnlineRaidTrader>().Length < 2; i++)
        {
            shell.Run("click OnlineRaid.ReloadYes");
            shell.Wait(0.05f);
        }
    }

    [Fact]
    public void TheTraderTradesAndTheGunnerRepairsForFood()
    {
        // The player has 100 food to pay with and a gun at 40 condition for the gunner.
        Shell shell = Start(z => { z.food = 100; z.guns[0].hp = 40; });
        TraderAndGunner(shell);
        OnlineRaidTrader[] both = Raid.mapContent.GetComponentsInChildren<OnlineRaidTrader>();
        // The trader and the gunner are told apart by their object names.
        OnlineRaidTrader trader = both.First(t => t.name.StartsWith("trader")), gunner = both.First(t => t.name.StartsWith("gunner"));
        trader.OpenTrade();
        shell.Wait(0.1f);
        Assert.True(Raid.changePanel.activeSelf);
        OnlineTradeItem food = Raid.ourContent.GetComponentsInChildren<OnlineTradeItem>().First(r => r.itemType == "Food");
        OnlineTradeItem bought = Raid.traderContent.GetComponentsInChildren<OnlineTradeItem>().First(r => r.itemType == "Bullets");
        bought.Plus();
        // One Bullets item is asked for, and the food offered is raised ten times by 10.
        for (int i = 0; i < 10; i++) food.Plus10();
        Assert.True(Raid.tradeButton.enabled);
        int blts = Save.blts;
        shell.Run("click OnlineRaid.MakeChange");
        // The trade gives one more bullet and takes all 100 food offered.
        Assert.Equal((blts + 1, 0), (Save.blts, Save.food));
        shell.Run("click OnlineRaid.ChangeClose");
        // Food is refilled to pay for the repair.
        Save.food = 100;
        gunner.OpenGunner();
        Assert.True(Raid.gunnerPanel.activeSelf);
        // The slider cannot go below the gun's present condition.
        Assert.Equal(40f, Raid.gunnerSlider.minValue);
        // Makarov: 15 doubled, for the 60% restored.
        Assert.Equal("18", Raid.gunnerCost.text);
        shell.Run("click OnlineRaid.GunnerRepair");
        // Repairing to full costs the 18 food, 100 - 18 = 82, and one unit of raid time, 8 to 7.
        Assert.Equal((100, 82, 7), (Save.guns[0].hp, Save.food, Save.rdtm));
        Save.food = 0;
        // With no food the recalculated cost cannot be paid, so the shell reports the button as
        // disabled.
        shell.Run("click OnlineRaid.GunnerCalculate");
        Assert.Contains("can't be pressed", shell.Run("click OnlineRaid.GunnerRepair"));
        shell.Run("click OnlineRaid.CloseGunner");
        Assert.False(Raid.gunnerPanel.activeSelf);
    }

    [Fact]
    public void LeavingSavesAndGoesHomeAndThePanelsPauseAndQuit()
    {
        Shell shell = Start(z => z.wood = 77);
        // Two presses of ChangeSpeed reach a time scale of 4, and DefaultSpeed restores normal
        // speed.
        shell.Run("click OnlineRaid.ChangeSpeed");
        shell.Run("click OnlineRaid.ChangeSpeed");
        Assert.Equal(4f, Time.timeScale);
        shell.Run("click OnlineRaid.DefaultSpeed");
        shell.Run("click OnlineRaid.PauseOpen");
        Assert.Equal(0f, Time.timeScale);
        // A slider value of 0.1 puts the mixer's Vol parameter at -40, checked to three decimals.
        shell.Run("set OnlineRaid.sfxSlider 0.1");
        Raid.sfxMixer.GetFloat("Vol", out float vol);
        Assert.Equal(-40f, vol, 3);
        shell.Run("click OnlineRaid.PauseClose");
        Assert.Equal(1f, Time.timeScale);
        // WarningOpen takes its message as an argument and shows it unchanged.
        shell.Run("click OnlineRaid.WarningOpen test");
        Assert.Equal("test", Raid.warningText.text);
        shell.Run("click OnlineRaid.WarningClose");
        Assert.False(Raid.warningPanel.activeSelf);
        shell.Run("click OnlineRaid.QuitOpen");
        shell.Run("click OnlineRaid.QuitNo");
        Assert.False(Raid.quitPanel.activeSelf);
        // The save is changed after the raid started, so the home showing 88 proves that leaving
        // saves the raid's current state.
        Save.wood = 88;
        shell.Run("click OnlineRaid.GoHome");
        shell.Wait(1f);
        Assert.Equal("OfflineHome", Runtime.SceneName);
        Assert.Equal(88, Object.FindObjectOfType<OnlineHome>().GetZFHDJSON().wood);
        shell.Wait(1f);
        // Quitting from the offline home returns to the menu.
        shell.Run("click OnlineHome.QuitYes");
        shell.Wait(1f);
        Assert.Equal("MainMenu", Runtime.SceneName);
    }

    [Fact]
    public void TheRaidsGameOverScoresAndShares()
    {
        // Console output is captured to read what sharing prints.
        var output = new StringWriter();
        Console.SetOut(output);
        Shell shell = Start(z => { z.day = 3; z.kill = 9; });
        shell.Run("click OnlineRaid.GameOver");
        // The expected 27 equals day 3 times 9 kills.
        Assert.Equal("totalscore: 27", Raid.totalScore.text);
        shell.Run("click OnlineRaid.DoShare");
        // Standard output is restored before the assertions run.
        Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
        Assert.True(File.Exists(Path.Combine(Application.dataPath, "shared.png")));
        Assert.Contains("sharetext 27", output.ToString());
        // A lost connection sends the game back to the menu.
        shell.Run("click OnlineRaid.LostConnection");
        shell.Wait(1f);
        Assert.Equal("MainMenu", Runtime.SceneName);
    }
}

public class OnlineRaidTests
{
    static OnlineRaid Raid { get { return Object.FindObjectOfType<OnlineRaid>(); } }

    /// <summary>Players in the store, as the menu's sign-up or the bots generator put them there.</summary>
    static void Opponents(Shell shell, int count)
    {
        // Users are made through the FirebaseZFHD of the running menu, and an OnlineJSON is built
        // into the scene to supply a base.
        FirebaseZFHD fb = Object.FindObjectOfType<FirebaseZFHD>();
        Runtime.Build(() => Scenes.Obj("Save", typeof(OnlineJSON)));
        OnlineJSON json = Object.FindObjectOfType<OnlineJSON>();
        for (int i = 0; i < count; i++)
        {
            // Each bot gets a user record with cntr and sc set to its number and the local save as
            // its base; the short waits let each call run.
            Runtime.Run(() => fb.CreateUser("bot" + i + "@mail.example", "secret1"));
            shell.Wait(0.05f);
            Runtime.Run(() => fb.CreateUserData(new OnlineJSON.OnlineUser { nick = "Bot" + i, cntr = i, indx = "1.00", sc = i }));
            shell.Wait(0.05f);
            json.Load();
            Runtime.Run(() => fb.CreateZFHDData(json.GetZFHDJSON()));
            shell.Wait(0.05f);
        }
        // Logging out leaves the menu free for a new sign-up.
        fb.LogOut();
    }

    [Fact]
    public void TheOnlineMapDrawsPlayersFromTheStoreAndTheWinRaisesTheRating()
    {
        Play.Seed = 6;
        Shell shell = Play.Start("MainMenu");
        shell.Wait(0.2f);
        // Four opponents are stored before Eva signs up, so the online map has players to show.
        Opponents(shell, 4);
        Play.SignIn(shell, "eva@mail.example", "secret1");
        shell.Run("set MainMenu.nickField Eva");
        shell.Run("click MainMenu.NickOK");
        shell.Wait(1f);
        OnlineHome home = Object.FindObjectOfType<OnlineHome>();
        // Up to 30 waits of 5 s until isd turns false.
        for (int i = 0; i < 30 && home.GetZFHDJSON().isd; i++) shell.Wait(5f);
        shell.Wait(2f);
        home.GetZFHDJSON().guns[0].gun = GunsData.GunType.M21;
        home.GetZFHDJSON().blts = 2000;
        home.GetZFHDJSON().meds = 50;
        home.GetZFHDJSON().zmbs.Add(new OnlineJSON.OnlineZZ { id = "z", skin = 1, hp = "100.0", exp = "0.0", lvl = 1 });
        int guns = home.GetZFHDJSON().guns.Count;
        shell.Run("click OnlineHome.RaidOpen");
        shell.Run("click OnlineHome.RaidYes");
        shell.Wait(2f);
        Assert.Equal("OnlineRaid", Runtime.SceneName);
        OnlineRaidHouse[] houses = Raid.mapContent.GetComponentsInChildren<OnlineRaidHouse>().Where(h => h.isOnline).ToArray();
        // Each opponent's house shows a non-empty people line.
        Assert.All(houses, h => Assert.NotEqual("", h.people.text));
        // An opponent's first base: one survivor with a pistol, against a sniper.
        var all = Runtime.SceneObjects().SelectMany(g => g.GetComponents<OnlineRaidHouse>()).ToList();
        shell.Run("click OnlineRaidHouse#" + all.FindIndex(h => h.isOnline) + ".InDaHouse");
        shell.Wait(0.5f);
        shell.Run("click OnlineRaid.AttackOpen");
        shell.Run("click OnlineRaid.AttackTakeAll");
        shell.Run("click OnlineRaid.AttackStart");
        // The zombies go first; the defender falls before the survivors' entry.
        shell.Wait(1f);
        // Each defender takes 100 hits of 1000, which ends it whatever its health.
        foreach (OnlineSurvRaid defender in Object.FindObjectsOfType<OnlineSurvRaid>().Where(s => s.isDefender))
            for (int i = 0; i < 100; i++) defender.TakeDamage(1000f);
        for (int i = 0; i < 40 && !Raid.awardPanel.activeSelf; i++) shell.Wait(1f);
        Assert.True(Raid.awardPanel.activeSelf);
        // Sixteen seconds after the award, the attackers have left the scene.
        shell.Wait(16f);
        Assert.Empty(Object.FindObjectsOfType<OnlineSurvRaid>().Where(s => !s.isDefender));
        Assert.Equal(guns + 1, Raid.GetZFHDJSON().guns.Count);
        shell.Run("click OnlineRaid.GoHome");
        shell.Wait(2f);
        Assert.Equal("OnlineHome", Runtime.SceneName);
        string store = File.ReadAllText(Path.Combine(Application.dataPath, "firebase.json"));
        // The store keeps the raid time left, 7, and Eva's record with cntr 0, since no country
        // was chosen, and sc 1, in the field order the pattern fixes.
        Assert.Contains("\"rdtm\":7", store);
        Assert.Contains("\"nick\":\"Eva\",\"cntr\":0,\"indx\":", store);
        Assert.Matches("\"nick\":\"Eva\",\"cntr\":0,\"indx\":\"[0-9.]+\",\"sc\":1}", store);
    }
}
