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
    static HomeHD Home { get { return Object.FindObjectOfType<HomeHD>(); } }
    static UI Ui { get { return Object.FindObjectOfType<UI>(); } }
    static ZFHDXML Save { get { return Object.FindObjectOfType<XML>().zfhdxml; } }

    /// <summary>The saved progress of a first run, a player and the given survivors with guns, changed as the test needs.</summary>
    public static Shell Start(string scene, Action<ZFHDXML> change, params GunsData.GunType[] survivors)
    {
        XML xml = Play.Component<XML>();
        xml.Load();
        ZFHDXML z = xml.zfhdxml;
        z.player = new People { Name = "Me", ID = "P", Health = 100, isPlayer = true };
        z.guns.Add(new Guns { Gun = GunsData.GunType.AK47, Lvl = 1, Owner = "P" });
        for (int i = 0; i < survivors.Length; i++)
        {
            z.people.Add(new People { Name = "S" + i, ID = "S" + i, Head = i, Body = i, Legs = i, Health = 100 });
            z.guns.Add(new Guns { Gun = survivors[i], Lvl = 1, Owner = "S" + i });
        }
        change(z);
        xml.Save();
        PlayerPrefs.SetInt("GDPR", 1);
        return Shell.Start(scene);
    }

    [Fact]
    public void AFirstRunWritesTheDefaultsAndGivesThePlayerAPistol()
    {
        Shell shell = Play.Start("Scene1");
        shell.Wait(0.5f);
        Assert.True(File.Exists(Path.Combine(Application.dataPath, "progress.zfhd")));
        Assert.Equal((1, 200, true), (Save.day, Save.bullets, Save.isDay));
        Assert.Equal(GunsData.GunType.Makarov, Save.guns.Single(g => g.Owner == Save.player.ID).Gun);
        shell.Wait(6f);
        Assert.Equal(4, Home.waveSlider.maxValue);
        Assert.Equal(4, Play.Tagged("Enemy").Length);
    }

    [Fact]
    public void TheWaveIsShotCountedAndSavedThenNextDayBringsABiggerOne()
    {
        UnityEngine.Random.InitState(1);
        Shell shell = Start("Scene1", z => { z.blocksType = BlocksHD.BlocksType.Iron; z.blocksHealth = 1800; }, GunsData.GunType.AK47, GunsData.GunType.M16);
        shell.Wait(60f);
        Assert.False(Save.isDay);
        Assert.Equal(4, Save.killed);
        Assert.True(Save.bullets < 200);
        Assert.Equal("night 1", Home.daysText.text);
        Object.FindObjectOfType<XML>().Load();
        Assert.Equal((false, 4), (Save.isDay, Save.killed));
        shell.Run("click HomeHD.NextDay");
        shell.Wait(12f);
        Assert.Equal(2, Save.day);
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

    static Shell Night(Action<ZFHDXML> change, params GunsData.GunType[] survivors)
    {
        Shell shell = CampaignTests.Start("Scene1", z => { z.isDay = false; z.actions = 2; change(z); }, survivors);
        shell.Wait(1.5f);
        return shell;
    }

    [Fact]
    public void BuildingCostsWhatTheCodeSaysAndIsRefusedWithoutTheStock()
    {
        Shell shell = Night(z => { z.wood = 14; z.metal = 8; });
        shell.Run("click HomeHD.buildButton");
        Assert.True(Ui.buildPanel.activeSelf);
        Assert.True(Ui.build1Button.enabled);
        Assert.False(Ui.build2Button.enabled);
        Assert.Contains("can't be pressed", shell.Run("click UI.Build2"));
        shell.Run("click UI.Build1");
        Assert.Equal((2, 4, 1, 1), (Save.wood, Save.metal, Save.beds, Save.actions));
        Assert.Equal("bed (4)", Ui.build1Title.text);
        Assert.False(Ui.build1Button.enabled);
        shell.Run("click UI.BuildRight");
        Assert.Equal(0.2015f, Ui.buildScroll.horizontalNormalizedPosition, 3);
        shell.Run("click UI.BuildLeft");
        Assert.Equal(0f, Ui.buildScroll.horizontalNormalizedPosition, 3);
    }

    [Fact]
    public void SurvivorsAreListedAndSwapGuns()
    {
        Shell shell = Night(z => { }, GunsData.GunType.Dragunov);
        shell.Run("click UI.SurvsOpen");
        Assert.Equal(2, Ui.survContent.childCount);
        shell.Run("click UI.SurvChangeGunOpen P");
        shell.Wait(0.1f);
        GunItemHD dragunov = Ui.gunschangeContent.GetComponentsInChildren<GunItemHD>().Single(g => g.gunname.text == "Dragunov");
        Assert.True(dragunov.cgbutton.enabled);
        shell.Run(FormattableString.Invariant($"click UI.SurvChangeGun {dragunov.owner1} {dragunov.owner2} {dragunov.index1} {dragunov.index2}"));
        Assert.Equal(GunsData.GunType.Dragunov, Save.guns.Single(g => g.Owner == "P").Gun);
        Assert.Equal(GunsData.GunType.AK47, Save.guns.Single(g => g.Owner == "S0").Gun);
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
        Assert.Equal("range: " + Mathf.Round(ak.distance / 10f), Ui.gunsRange1.text);
        Assert.Equal("damage: " + ak.damage, Ui.gunsDamage1.text);
        Assert.Equal(("12", "15"), (Ui.gunsWood.text, Ui.gunsMetal.text));
        shell.Run("click UI.UpgradeGun");
        Assert.Equal((2, 8, 5), (Save.guns[0].Lvl, Save.wood, Save.metal));
        Assert.False(Ui.gunsUpgrade.enabled);
        Assert.Contains("can't be pressed", shell.Run("click UI.UpgradeGun"));
    }

    [Fact]
    public void TradeMovesTheStock()
    {
        Shell shell = Night(z => { z.food = 30; z.wood = 0; });
        shell.Run("click UI.ChangeOpen");
        shell.Run("set UI.ourcountDrop 20");
        shell.Run("set UI.otherDrop 2");
        Assert.Equal("14", Ui.changeCount.text);
        shell.Run("click UI.MakeChange");
        Assert.Equal((10, 14), (Save.food, Save.wood));
        shell.Run("set UI.ourcountDrop 50");
        Assert.False(Ui.changemakeButton.enabled);
    }

    [Fact]
    public void RaidPlanningPicksTheBrigadeAndSuppliesThenOpensTheRaid()
    {
        Shell shell = Night(z => { }, GunsData.GunType.Glock);
        shell.Run("click UI.RaidOpen");
        shell.Wait(0.1f);
        shell.Run("click UI.RaidStart");
        Assert.True(Ui.warningPanel.activeSelf);
        shell.Run("click UI.BulletsPlus10");
        shell.Run("click UI.BulletsPlus");
        shell.Run("touch PlusMinus#2 down");
        shell.Run("touch PlusMinus#2 up");
        Assert.Equal(("11", "1"), (Ui.raidBullets.text, Ui.raidMedkits.text));
        shell.Run("click UI.RaidStart");
        Assert.Contains("brigadeno", Ui.warningText.text);
        shell.Run("click UI.RaidChooseOpen");
        shell.Wait(0.1f);
        foreach (RaidItem2HD item in Ui.raidchooseContent.GetComponentsInChildren<RaidItem2HD>()) item.survcheck.isOn = true;
        shell.Run("click UI.MakeRaidChoose");
        shell.Wait(0.1f);
        Assert.Equal(2, Ui.raidContent.childCount);
        shell.Run("set UI.raidH6 true");
        Assert.False(Ui.raidH2.isOn);
        shell.Run("click UI.RaidStart");
        Assert.Equal((11, 189, 0), (Save.raidbullets, Save.bullets, Save.raidmaxtime));
        shell.Wait(1f);
        Assert.Equal("Raid", Runtime.SceneName);
    }
}
