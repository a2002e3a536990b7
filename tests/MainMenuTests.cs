/*
 * Drives the main menu through the shell as a player would, clicking its buttons and setting its
 * fields, then checks the scene it leads to and what reaches storage. Each test begins with
 * Play.Start or Play.Component, which make a fresh data folder. The later Shell.Start calls skip
 * that step, so a restarted game sees what the earlier run saved, and that is how stored consent,
 * the offline save and the online account are shown to persist. Menu and Loader are looked up on
 * every read, so they follow the scene now loaded.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class MainMenuTests
{
    static MainMenu Menu { get { return Object.FindObjectOfType<MainMenu>(); } }
    static Loader Loader { get { return Object.FindObjectOfType<Loader>(); } }

    [Fact]
    public void TheConsentIsAskedOnceAndKept()
    {
        Shell shell = Play.Start("MainMenu");
        // The short wait lets the menu's first frames run before its objects are read.
        shell.Wait(0.2f);
        Ads ads = Object.FindObjectOfType<Ads>();
        // On a fresh folder no consent is stored, so the panel is up and no rewarded video is
        // offered yet.
        Assert.True(ads.gdprPanel.activeSelf);
        Assert.False(ads.HaveReward());
        // Refusing still counts as an answer: the panel closes and rewards become available.
        shell.Run("click Ads.SetGDPR false");
        Assert.False(ads.gdprPanel.activeSelf);
        Assert.True(ads.HaveReward());
        // Shell.Start reuses the data folder, so the stored answer is read back, the panel stays
        // hidden, and the refusal is kept as 0.
        shell = Shell.Start("MainMenu");
        shell.Wait(0.2f);
        Assert.False(Object.FindObjectOfType<Ads>().gdprPanel.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("GDPR"));
        // A restart must leave exactly one object tagged Loader, not one per start.
        Assert.Single(GameObject.FindGameObjectsWithTag("Loader"));
    }

    [Fact]
    public void TheMenuOpensTheCampaignAndTheOfflineBaseThroughLoading()
    {
        // The first command meets the menu after its first frame, as a player does.
        Shell shell = Play.Start("MainMenu");
        shell.Run("click MainMenu.PlayCampaign");
        shell.Wait(0.1f);
        // The tuple checks both at once: the loading scene comes first, set for the home level.
        Assert.Equal(("Loading", Loader.LevelType.Home), (Runtime.SceneName, Loader.leveltype));
        // A second later loading has finished and the campaign's first scene is up.
        shell.Wait(1f);
        Assert.Equal("Scene1", Runtime.SceneName);
        shell = Shell.Start("MainMenu");
        shell.Wait(0.2f);
        shell.Run("click MainMenu.PlayOffline");
        shell.Wait(1f);
        Assert.Equal("OfflineHome", Runtime.SceneName);
        // CheckOffline tells the two homes apart: it is true here and false after the online
        // sign-in in the next test.
        Assert.True(Loader.CheckOffline());
        Assert.Single(GameObject.FindGameObjectsWithTag("Loader"));
    }


    [Fact]
    public void OnlineSignUpMakesAPlayerAndAFirstBaseThenSignInFindsThem()
    {
        // The device holds an offline base, which a new account neither takes nor changes.
        OnlineJSON json = Play.Component<OnlineJSON>();
        // The save is loaded, given 188 bullets and written back, so the offline file holds a
        // value an online base must not copy.
        json.Load();
        json.GetZFHDJSON().blts = 188;
        json.Save();
        string offline = Path.Combine(Application.dataPath, "zfhd.data");
        // The file's bytes are kept to show at the end that sign-up left them untouched.
        byte[] kept = File.ReadAllBytes(offline);
        // Shell.Start keeps the folder Play.Component made, so the menu finds that offline save.
        Shell shell = Shell.Start("MainMenu");
        string store = Path.Combine(Application.dataPath, "firebase.json");
        shell.Wait(0.2f);
        // An empty e-mail must give some error text, whatever its wording.
        Play.SignIn(shell, "", "secret1");
        Assert.NotEqual("", Menu.errorText.text);
        // A three-character password is refused with the password message, and nothing for this
        // address reaches the store file.
        Play.SignIn(shell, "eva@mail.example", "123");
        Assert.Equal(Locale.GetDescription("oerrorpass"), Menu.errorText.text);
        Assert.False(File.Exists(store) && File.ReadAllText(store).Contains("eva@"));
        // A valid pair for an unknown address creates the account and asks for a nick before any
        // scene loads.
        Play.SignIn(shell, "eva@mail.example", "secret1");
        Assert.True(Menu.nickPanel.activeSelf);
        shell.Run("set MainMenu.nickField Eva");
        shell.Run("set MainMenu.countryDrop Germany");
        shell.Run("click MainMenu.NickOK");
        shell.Wait(1f);
        Assert.Equal("OnlineHome", Runtime.SceneName);
        Assert.False(Loader.CheckOffline());
        string saved = File.ReadAllText(store);
        Assert.Contains("\"nick\":\"Eva\"", saved);
        // The country is stored as its index in the home's country list, not as its name.
        Assert.Contains("\"cntr\":" + Object.FindObjectOfType<OnlineHome>().countriesData.countrydata.FindIndex(c => c.name == "Germany"), saved);
        // Day 1 and 200 bullets are a first base's values, so the offline 188 has not carried
        // over.
        Assert.Contains("\"day\":1", saved);
        Assert.Contains("\"blts\":200", saved);
        Assert.Equal(kept, File.ReadAllBytes(offline));
        shell.Wait(1f);
        // The new base's first survivor id is kept to prove that a later sign-in loads this same
        // base.
        OnlineJSON.ZFHDJSON first = Object.FindObjectOfType<OnlineHome>().GetZFHDJSON();

        shell = Shell.Start("MainMenu");
        shell.Wait(0.2f);
        // A wrong password for an existing address is a login error, not a second sign-up.
        Play.SignIn(shell, "eva@mail.example", "wrong12");
        Assert.Equal(Locale.GetDescription("oerrorlogin"), Menu.errorText.text);
        shell.Run("click MainMenu.LogOut");
        Play.SignIn(shell, "eva@mail.example", "secret1");
        shell.Wait(1f);
        Assert.Equal("OnlineHome", Runtime.SceneName);
        // Signing in again after LogOut brings back the base made at sign-up, not a new one.
        Assert.Equal(first.ppl[0].id, Object.FindObjectOfType<OnlineHome>().GetZFHDJSON().ppl[0].id);
    }
}
