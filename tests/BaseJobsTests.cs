using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The base's jobs, offline (json.Save) unless the test says online.</summary>
public class BaseJobsTests
{
    static OnlineHome Home { get { return Object.FindObjectOfType<OnlineHome>(); } }
    static OnlineJSON.ZFHDJSON Save { get { return Home.GetZFHDJSON(); } }

    static Shell Night(Action<OnlineJSON.ZFHDJSON> change)
    {
        Shell shell = BaseTests.StartWith("OfflineHome", z => { z.isd = false; change(z); });
        shell.Wait(2f);
        return shell;
    }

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
            z.guns[0].hp = 0;
            z.bb = 30; z.bm = 2; z.ppl[0].btl = 1; z.rms = 3; z.zgn = 1; z.gen = 2; z.tls = 1; z.safe = 1;
        });
        Assert.InRange(Save.guns[0].hp, 65, 100);
        Assert.Equal((230, 12, 0, 0, 0), (Save.blts, Save.meds, Save.bb, Save.bm, Save.ppl[0].btl));
        Assert.Equal(3, Home.rooms.Count(r => r.activeSelf));
        Assert.True(Home.zagons[0].activeSelf && Home.generator.activeSelf && Home.verstak.activeSelf && Home.safe.activeSelf);
        Assert.Equal("230", Home.bulletsText.text);
        Assert.Single(Play.Tagged("Surv"));
    }

    [Fact]
    public void EachBuildCostsItsStockAppearsAndIsSavedOrRefused()
    {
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
        for (int i = 0; i < 9; i++) shell.Run("click OnlineHome.BuildFence " + i);
        shell.Wait(0.1f);
        OnlineJSON.ZFHDJSON z = Reloaded();
        Assert.Equal((2, 1, 1, 1, 1, 2, 1, 1), (z.rms, z.zgn, z.tls, z.trp, z.fltr, z.gen, z.car, z.safe));
        Assert.Equal(9, z.fncs.Count);
        Assert.Equal(9, Play.Tagged("Fence").Length);
        Assert.True(Home.rooms[1].activeSelf && Home.zagons[0].activeSelf && Home.generator.activeSelf && Home.safe.activeSelf);
        // Stone went to the room (48), the stone, concrete and fire walls (36, 36, 2).
        Assert.Equal(1000 - 48 - 36 - 36 - 2, z.stn);
        Assert.Equal(80 - 24 - 36 - 12 - 2, z.dtl);
        shell.Run("click OnlineHome.BuildVerstak");
        Assert.Equal("toolsone", Home.warningText.text);
        Assert.Contains("can't be pressed", shell.Run("click OnlineHome.BuildCar"));
    }
}

public class BasePeopleTests
{
    static OnlineHome Home { get { return Object.FindObjectOfType<OnlineHome>(); } }
    static OnlineJSON.ZFHDJSON Save { get { return Home.GetZFHDJSON(); } }

    static Shell Night(Action<OnlineJSON.ZFHDJSON> change)
    {
        Shell shell = BaseTests.StartWith("OfflineHome", z => { z.isd = false; change(z); });
        shell.Wait(2f);
        return shell;
    }

    static void AddPerson(OnlineJSON.ZFHDJSON z, string id, GunsData.GunType gun)
    {
        z.ppl.Add(new OnlineJSON.OnlinePeople { name = "P" + id, id = id, skin = 3, posx = "4.000", posy = "-3.800", lvl = 1, exp = "0.00" });
        z.guns.Add(new OnlineJSON.OnlineGuns { gun = gun, own = id, hp = 90 });
    }

    [Fact]
    public void SurvivorsAndFencesAreMovedAndTheirPlacesSaved()
    {
        Shell shell = Night(z => z.fncs.Add(new OnlineJSON.OnlineFences { type = OnlineJSON.FenceType.WoodWall, hp = "200.0", dmg = "0.0", posx = "0.000", posy = "-4.300" }));
        shell.Run("click OnlineHome.OpenMove");
        Assert.False(Home.swipe.enabled);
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
        Assert.Equal(2f, OnlineHelpers.MakeFloat(Save.ppl[0].posx), 1);
        Assert.Equal(-3f, OnlineHelpers.MakeFloat(Save.fncs[0].posx), 1);
    }

    [Fact]
    public void PeopleSpendTheirLevelPointsAndSwapGuns()
    {
        Shell shell = Night(z => { z.ppl[0].exp = "350.00"; AddPerson(z, "b", GunsData.GunType.M16); });
        shell.Run("click OnlineHome.PeopleOpen");
        Assert.True(Home.peopleExpPoints.activeSelf);
        Assert.Equal("2", Home.peopleExpPointsCounter.text);
        Assert.Equal(OnlineHelpers.GetExp(1), Home.peopleExpSlider.maxValue);
        shell.Run("click OnlineHome.UpgradeST");
        shell.Run("click OnlineHome.UpgradeLV");
        Assert.False(Home.peopleExpPoints.activeSelf);
        Assert.Contains("can't be pressed", shell.Run("click OnlineHome.UpgradeHP"));
        Assert.Equal((3, 1, 0, 1), (Save.ppl[0].lvl, Save.ppl[0].st, Save.ppl[0].hp, Save.ppl[0].lv));
        shell.Run("click OnlineHome.PeopleRight");
        Assert.Equal("2/2", Home.peopleCounter.text);
        shell.Run("click OnlineHome.PeopleLeft");
        shell.Run("click OnlineHome.ChangeGunOpen");
        shell.Run("click OnlineGunItem.ChangeGun");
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
            z.zmbs.Add(new OnlineJSON.OnlineZZ { id = "a", skin = 1, hp = "50.0", exp = "40.0", lvl = 1 });
            z.zmbs.Add(new OnlineJSON.OnlineZZ { id = "b", skin = 1, hp = "75.0", exp = "30.0", lvl = 2 });
            z.zmbs.Add(new OnlineJSON.OnlineZZ { id = "c", skin = 2, hp = "50.0", exp = "10.0", lvl = 1 });
        });
        shell.Run("click OnlineHome.ZombiesOpen");
        shell.Run("click OnlineZombieItem#0.OpenZombieFeed");
        foreach (OnlineZombieItem item in Home.zombiefeedContent.GetComponentsInChildren<OnlineZombieItem>()) item.zcheck.isOn = true;
        shell.Run("click OnlineHome.ZombieFeed");
        // Same skin: (2 - 1) * 100 + 30 * 4 = 220; other skin: 0 * 25 + 10 = 10; 40 + 230 = 270.
        OnlineJSON.OnlineZZ fed = Assert.Single(Save.zmbs);
        Assert.Equal((3, "70.0", "100.0"), (fed.lvl, fed.exp, fed.hp));
        Assert.True(Home.zombieupgradePanel.activeSelf);
        shell.Wait(5f);
        shell.Run("click OnlineHome.CloseZombieUpgrade");
        Assert.False(Home.zombieupgradePanel.activeSelf);
        shell.Run("click OnlineHome.CloseZombieFeed");
        shell.Run("click OnlineHome.ZombiesClose");
        Assert.False(Home.zombiesPanel.activeSelf);
    }
}
