/*
 * Tests cover the promo scene's zombie walk and parallax scroll, language selection and fallback,
 * the ID and gun-name helpers, and the three save stores. They check first-run defaults and a
 * change that survives a save and reload.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class PromoTests
{
    [Fact]
    public void ZombiesSpawnOneByOneAndWalkRightAtTripleSpeed()
    {
        Shell shell = Play.Start("Promo");
        shell.Wait(0.5f);
        int early = Play.Tagged("Enemy").Length;
        shell.Wait(30f);
        Promo promo = Object.FindObjectOfType<Promo>();
        GameObject[] zombies = Play.Tagged("Enemy");
        // The early count must lie between 1 and one short of `zmax`, so zombies arrive over time
        // instead of all at once.
        Assert.InRange(early, 1, promo.zmax - 1);
        Assert.Equal(promo.zmax, zombies.Length);
        Assert.Equal(3f, Time.timeScale);
        // The first zombie has walked MoveSpeed x game time from x -12, and none passes 16.15.
        float first = zombies.Max(z => z.transform.position.x);
        // At 0.5 units per second, 30 s of game time moves the zombie 15 units from x = -12; the
        // bounds allow half a second of slack either side.
        Assert.InRange(first, -12f + 0.5f * 29.5f, -12f + 0.5f * 30.5f);
        shell.Wait(60f);
        // After a further 60 s, every zombie has stopped at x = 16.15.
        Assert.All(Play.Tagged("Enemy"), z => Assert.Equal(16.15f, z.transform.position.x, 3));
        Assert.Contains("Enemy Zombie", shell.Screen());
    }

    [Fact]
    public void ParallaxLayerScrollsLeftAndWrapsEveryTile()
    {
        Shell shell = Play.Start("Promo");
        Parallax layer = Object.FindObjectOfType<Parallax>();
        shell.Wait(10f);
        // The expected x is minus the scroll distance wrapped by the tile size; for example, speed
        // 1, tile 4 and time 10 give an offset of 2 and an x of -2.
        float offset = Time.time * layer.scrollSpeed % layer.tileSizeZ;
        Assert.Equal(-offset, layer.transform.position.x, 2);
        shell.Wait(layer.tileSizeZ / layer.scrollSpeed);
        // After one more tile's worth of scrolling, x has wrapped and stays within one tile left
        // of 0.
        Assert.InRange(layer.transform.position.x, -layer.tileSizeZ, 0f);
    }
}

public class LocaleTests
{
    /// <summary>
    /// One description, "hello", with English and German texts and no French, so a French lookup
    /// shows the fallback.
    /// </summary>
    static DescriptionsData Data()
    {
        return new DescriptionsData
        {
            descriptions = new[] { new Description { descriptionCode = "hello", descriptionItems = new[] {
                new DescriptionItem { language = "EN", descriptionItem = "Hello" }, new DescriptionItem { language = "DE", descriptionItem = "Hallo" } } } }
        };
    }

    [Fact]
    public void FirstRunSavesTheSystemLanguageAndLaterRunsReadTheSavedOne()
    {
        Play.Component<Loader>();
        Locale.Init();
        string saved = PlayerPrefs.GetString("Lang");
        // The first `Init` stores one of the six supported languages; the next `Init` reads the
        // value that was saved.
        Assert.Contains(saved, new[] { "RU", "EN", "DE", "FR", "IT", "ES" });
        PlayerPrefs.SetString("Lang", "DE");
        Locale.Init();
        Assert.Equal(Locale.Lang.DE, Locale.currentLanguage);
    }

    [Fact]
    public void DescriptionsFollowTheLanguageAndFallBackToTheCode()
    {
        Play.Component<Loader>();
        Locale.LoadLocalDescriptionData(Data());
        Locale.SetLocale(Locale.Lang.EN);
        Assert.Equal("Hello", Locale.GetDescription("hello"));
        // An unknown code comes back as the code itself, and so does a known code with no text in
        // the current language.
        Assert.Equal("missing", Locale.GetDescription("missing"));
        Locale.SetLocale(Locale.Lang.FR);
        Assert.Equal("hello", Locale.GetDescription("hello"));
    }

    [Fact]
    public void ReloadLangRefreshesHiddenTextsToo()
    {
        DescriptionLoader loader = Play.Component<DescriptionLoader>();
        Locale.LoadLocalDescriptionData(Data());
        loader.descriptionCode = "hello";
        loader.currentText = loader.gameObject.AddComponent<UnityEngine.UI.Text>();
        // The loader is inactive when the language changes, and its text must still be updated.
        loader.gameObject.SetActive(false);
        Locale.ReloadLang(Locale.Lang.DE);
        Assert.Equal("Hallo", loader.currentText.text);
    }
}

public class HelpersTests
{
    [Fact]
    public void UniqueIdIs32UpperCaseHexCharacters()
    {
        Assert.Matches("^[0-9A-F]{32}$", Helpers.GenerateUniqueID());
        // Two calls in a row must give different IDs.
        Assert.NotEqual(Helpers.GenerateUniqueID(), Helpers.GenerateUniqueID());
    }

    [Fact]
    public void GunNamesRoundTripForAllGuns()
    {
        foreach (GunsData.GunType t in System.Enum.GetValues(typeof(GunsData.GunType)))
            Assert.Equal(t, Helpers.GetGunType(Helpers.GetGunName(t)));
        // All 19 gun types survive the name-to-type round trip.
        Assert.Equal(19, System.Enum.GetValues(typeof(GunsData.GunType)).Length);
    }
}

public class SaveTests
{
    [Fact]
    public void XmlFirstLoadWritesTheDefaultsThenKeepsAChange()
    {
        XML xml = Play.Component<XML>();
        xml.Load();
        string file = Path.Combine(Application.dataPath, "progress.zfhd");
        Assert.True(File.Exists(file));
        Assert.True(xml.firstRun);
        Assert.Equal(200, xml.zfhdxml.bullets);
        Assert.Equal(1, xml.zfhdxml.day);
        // The stored bytes must not contain the `<ZFHD` tag as plain text.
        Assert.DoesNotContain("<ZFHD", Encoding.ASCII.GetString(File.ReadAllBytes(file)));
        xml.zfhdxml.day = 7;
        xml.Save();
        // Setting the day to 0 before `Load` proves that the 7 comes back from the file.
        xml.zfhdxml.day = 0;
        xml.Load();
        Assert.Equal(7, xml.zfhdxml.day);
    }

    [Fact]
    public void OnlineJsonFirstLoadBuildsTheFirstBaseThenKeepsAChange()
    {
        OnlineJSON json = Play.Component<OnlineJSON>();
        json.Load();
        OnlineJSON.ZFHDJSON z = json.GetZFHDJSON();
        Assert.True(File.Exists(Path.Combine(Application.dataPath, "zfhd.data")));
        Assert.Single(z.ppl);
        Assert.Single(z.guns);
        Assert.Equal(GunsData.GunType.Makarov, z.guns[0].gun);
        // The first-run base has one person, and the only gun, a Makarov, belongs to that person.
        Assert.Equal(z.ppl[0].id, z.guns[0].own);
        Assert.Equal("5.700", z.ppl[0].posx);
        // The stored file must not contain the plain text `"day"`.
        Assert.DoesNotContain("\"day\"", Encoding.ASCII.GetString(File.ReadAllBytes(Path.Combine(Application.dataPath, "zfhd.data"))));
        z.wood = 42;
        json.Save();
        json.Load();
        Assert.Equal(42, json.GetZFHDJSON().wood);
        Assert.Equal(z.ppl[0].name, json.GetZFHDJSON().ppl[0].name);
    }

    [Fact]
    public void OfflineScoreIsKeptInResData()
    {
        OnlineJSON json = Play.Component<OnlineJSON>();
        json.LoadScore();
        // With no score file yet, the score loads as 0; after a save and reload it keeps 15 and
        // the high-score flag.
        Assert.Equal(0, json.offscore.score);
        json.offscore.score = 15;
        json.offscore.highscore = true;
        json.SaveScore();
        json.LoadScore();
        Assert.Equal(15, json.offscore.score);
        Assert.True(json.offscore.highscore);
        Assert.True(File.Exists(Path.Combine(Application.dataPath, "res.data")));
    }
}
