/*
 * Drives the bots generator scene, which builds a player from panels (identity, resources,
 * buildings, people) and saves it to the store. Each panel is opened, filled by set commands or
 * its random button, then closed, and its values show in the scene's texts. Save signs the bot up
 * or in. The last two tests read the stored data back through FirebaseZFHD calls, the final one
 * drawing opponents the way a raid does.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The bots generator scene, which makes players for the online game.</summary>
public class BotsTests
{
    static BotsGenerator Gen { get { return Object.FindObjectOfType<BotsGenerator>(); } }

    static Shell Start()
    {
        // Starts the scene and waits 0.2 s before any command.
        Shell shell = Play.Start("BotsGenerator");
        shell.Wait(0.2f);
        return shell;
    }

    [Fact]
    public void APlayerIsFilledAtRandomAndKept()
    {
        Shell shell = Start();
        shell.Run("click BotsGenerator.PlayerOpen");
        Assert.True(Gen.playerPanel.activeSelf);
        // The language toggles exclude each other: turning en on turns ru off, and the random fill
        // then sets EN as the current locale.
        shell.Run("set BotsGenerator.enToggle true");
        Assert.False(Gen.ruToggle.isOn);
        shell.Run("click BotsGenerator.PlayerRandom");
        Assert.Equal(Locale.Lang.EN, Locale.currentLanguage);
        // English nicks are two Latin words; the login is lowercase letters and digits in either
        // language.
        Assert.Matches("^[A-Za-z]+ [A-Za-z]+$", Gen.nickField.text);
        Assert.Matches("^[a-z0-9]+$", Gen.loginField.text);
        shell.Run("set BotsGenerator.ruToggle true");
        shell.Run("click BotsGenerator.PlayerRandom");
        // With ru on, the two words are Cyrillic; the password has at least 6 characters.
        Assert.Matches("^[А-Яа-яё]+ [А-Яа-яё]+$", Gen.nickField.text);
        Assert.Matches("^[a-z0-9]+$", Gen.loginField.text);
        Assert.True(Gen.passField.text.Length >= 6);
        shell.Run("set BotsGenerator.nickField Rex");
        shell.Run("set BotsGenerator.countryDrop France");
        shell.Run("click BotsGenerator.PlayerClose");
        // Closing shows "nick (country)", and reopening the panel keeps both values.
        Assert.Equal("Rex (France)", Gen.infoText.text);
        shell.Run("click BotsGenerator.PlayerOpen");
        Assert.Equal(("Rex", "France"), (Gen.nickField.text, Gen.countryDrop.captionText.text));
    }

    [Fact]
    public void ResourcesAreTypedOrRandomAndShown()
    {
        Shell shell = Start();
        shell.Run("click BotsGenerator.ResOpen");
        // Random fill and then a typed value: the typed 321 replaces the random bullets, while
        // food keeps its random value of 10 to 49.
        shell.Run("click BotsGenerator.ResRandom");
        shell.Run("set BotsGenerator.bulletsField 321");
        shell.Run("click BotsGenerator.ResClose");
        Assert.Equal("321", Gen.bulletsText.text);
        Assert.InRange(int.Parse(Gen.foodText.text), 10, 49);
        Assert.False(Gen.resPanel.activeSelf);
    }

    [Fact]
    public void BuildingsAndFencesArePlaced()
    {
        Shell shell = Start();
        shell.Run("click BotsGenerator.BuildOpen");
        // BuildVerstak has no effect before a room; after BuildRoom, rooms[1], verstak and
        // generator are all active.
        shell.Run("click BotsGenerator.BuildVerstak");
        Assert.False(Gen.verstak.activeSelf);
        shell.Run("click BotsGenerator.BuildRoom");
        shell.Run("click BotsGenerator.BuildVerstak");
        shell.Run("click BotsGenerator.BuildGenerator");
        Assert.True(Gen.rooms[1].activeSelf && Gen.verstak.activeSelf && Gen.generator.activeSelf);
        // One button per fence type: eight clicks give eight BotsFence objects, each with its
        // type's max health and damage from OnlineHelpers, as checked on ZhbWall and ElectroWall.
        foreach (string f in new[] { "Mina", "Provoloka", "Koster", "WoodWall", "StoneWall", "MetalWall", "ZhbWall", "ElectroWall" })
            shell.Run("click BotsGenerator.Build" + f);
        shell.Wait(0.1f);
        BotsFence[] fences = Object.FindObjectsOfType<BotsFence>();
        Assert.Equal(8, fences.Length);
        BotsFence wall = fences.Single(f => f.fenceType == OnlineJSON.FenceType.ZhbWall);
        Assert.Equal(OnlineHelpers.GetMaxHealth(OnlineJSON.FenceType.ZhbWall), wall.health);
        Assert.Equal(OnlineHelpers.GetFenceDamage(OnlineJSON.FenceType.ElectroWall), fences.Single(f => f.fenceType == OnlineJSON.FenceType.ElectroWall).damage);
        shell.Run("click BotsGenerator.BuildClose");
        Assert.False(Gen.buildPanel.activeSelf);
    }

    [Fact]
    public void PeopleJoinWithTheirGunAndExperienceForTheLevelAndAreMoved()
    {
        Shell shell = Start();
        shell.Run("click BotsGenerator.PeopleOpen");
        shell.Run("set BotsGenerator.peopleName Ivy");
        // Level 5 with a Mosin; ST, HP and LV then sum to 4.
        shell.Run("set BotsGenerator.peopleLvl 5");
        shell.Run("set BotsGenerator.gunsDrop Mosin");
        shell.Run("click BotsGenerator.PeopleClose");
        shell.Wait(0.1f);
        BotsSurv surv = Object.FindObjectOfType<BotsSurv>();
        Assert.Equal(GunsData.GunType.Mosin, surv.guntype);
        Assert.Equal(4, surv.ST + surv.HP + surv.LV);
        Assert.Equal("1/2", Gen.brainsText.text);
        shell.Run("click BotsGenerator.MoveOpen");
        // The world point (3, -4) is turned into a screen point so the drag ends there; x is
        // checked to 1 decimal.
        Vector3 to = Camera.main.WorldToScreenPoint(new Vector3(3f, -4f, 0));
        shell.Run("touch BotsSurv down");
        shell.Run(FormattableString.Invariant($"touch BotsSurv drag {to.x} {to.y}"));
        shell.Wait(0.1f);
        shell.Run("touch BotsSurv up");
        shell.Run("click BotsGenerator.MoveClose");
        shell.Wait(0.1f);
        Assert.Equal(3f, Object.FindObjectOfType<BotsSurv>().transform.position.x, 1);
        // PlayerRandom supplies the login and password that Save uses.
        shell.Run("click BotsGenerator.PlayerRandom");
        shell.Run("click BotsGenerator.PlayerClose");
        shell.Run("click BotsGenerator.Save");
        shell.Wait(0.5f);
        FirebaseZFHD fb = Object.FindObjectOfType<FirebaseZFHD>();
        // GetZFHDData fills snapshot with the saved player as raw JSON. The single person comes
        // back with level 5, posx "3.000" and an exp that GetLevel maps back to 5.
        Runtime.Run(fb.GetZFHDData);
        shell.Wait(0.1f);
        OnlineJSON.OnlinePeople ivy = JsonUtility.FromJson<OnlineJSON.ZFHDJSON>(fb.snapshot.GetRawJsonValue()).ppl.Single();
        Assert.Equal(("Ivy", 5, "3.000"), (ivy.name, ivy.lvl, ivy.posx));
        Assert.Equal(5, OnlineHelpers.GetLevel(OnlineHelpers.MakeFloat(ivy.exp)));
    }

    [Fact]
    public void SavingSignsTheBotUpOrInAndAFailureIsShown()
    {
        Shell shell = Start();
        shell.Run("click BotsGenerator.PlayerOpen");
        shell.Run("set BotsGenerator.loginField botone");
        // A 3-character password fails, and warningText shows "oerrorpass"; WarningOK hides the
        // panel.
        shell.Run("set BotsGenerator.passField 123");
        shell.Run("click BotsGenerator.PlayerClose");
        shell.Run("click BotsGenerator.Save");
        shell.Wait(0.5f);
        Assert.True(Gen.warningPanel.activeSelf);
        Assert.Equal("oerrorpass", Gen.warningText.text);
        shell.Run("click BotsGenerator.WarningOK");
        Assert.False(Gen.warningPanel.activeSelf);
        shell.Run("click BotsGenerator.PlayerOpen");
        shell.Run("set BotsGenerator.passField secret1");
        shell.Run("set BotsGenerator.nickField Bot One");
        shell.Run("click BotsGenerator.PlayerClose");
        // Two saves with a valid password both pass without the warning. The store then holds the
        // login with a mail domain added, and the nick.
        shell.Run("click BotsGenerator.Save");
        shell.Wait(0.5f);
        shell.Run("click BotsGenerator.Save");
        shell.Wait(0.5f);
        Assert.False(Gen.warningPanel.activeSelf);
        string store = File.ReadAllText(Path.Combine(Application.dataPath, "firebase.json"));
        Assert.Contains("botone@mail.example", store);
        Assert.Contains("\"nick\":\"Bot One\"", store);
        // The raid's draw of opponents finds the bot from a start at or below its indx.
        FirebaseZFHD fb = Object.FindObjectOfType<FirebaseZFHD>();
        Runtime.Run(fb.GetMyRating);
        shell.Wait(0.1f);
        float indx = OnlineHelpers.MakeFloat(JsonUtility.FromJson<OnlineJSON.OnlineUser>(fb.snapshot.GetRawJsonValue()).indx);
        // Takes the first seed in 0..999 whose first Random.value is at most indx − 0.01; for indx
        // 0.5, the value must be ≤ 0.49. First throws if no seed qualifies. Reseeding before
        // GetEnemies(3) makes its draw start there.
        int seed = Enumerable.Range(0, 1000).First(i => { UnityEngine.Random.InitState(i); return UnityEngine.Random.value <= indx - 0.01f; });
        UnityEngine.Random.InitState(seed);
        Runtime.Run(() => fb.GetEnemies(3));
        shell.Wait(0.1f);
        Assert.Contains(fb.snapshot.Children, c => (string)c.Child("nick").Value == "Bot One");
    }
}
