using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The main menu: sets the language and the database going, then opens the campaign, the base
/// offline, or the base online after signing up or in. Every scene's quit comes back here.
/// </summary>
public class MainMenu : MonoBehaviour
{
    public CountriesData countriesData;
    public InputField emailField, passField;
    public GameObject nickPanel;
    public InputField nickField;
    public Dropdown countryDrop;
    public Text errorText;

    private Loader loader;
    private FirebaseZFHD firebase;

    void Start()
    {
        GameObject gmobj = GameObject.FindGameObjectWithTag("Loader");
        loader = gmobj.GetComponent<Loader>();
        firebase = gmobj.GetComponent<FirebaseZFHD>();
        Locale.Init();
        if (!firebase.isInitialized)
        {
            firebase.Initialize();
        }
        List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();
        for (int i = 0; i < countriesData.countrydata.Count; i++)
        {
            options.Add(new Dropdown.OptionData(countriesData.countrydata[i].name, countriesData.countrydata[i].flag));
        }
        countryDrop.AddOptions(options);
    }

    public void PlayCampaign()
    {
        loader.leveltype = Loader.LevelType.Home;
        SceneManager.LoadScene("Loading");
    }

    public void PlayOffline()
    {
        loader.SetOffline();
        loader.leveltype = Loader.LevelType.OfflineHome;
        SceneManager.LoadScene("Loading");
    }

    /// <summary>
    /// Signs up, or signs in when the e-mail is known (CreateUser falls through to sign-in); a new
    /// player is then asked for a nick and a country.
    /// </summary>
    public void PlayOnline()
    {
        StartCoroutine(SignIn());
    }

    public void NickOK()
    {
        StartCoroutine(SaveUser());
    }

    public void LogOut()
    {
        firebase.LogOut();
    }

    /// <summary>
    /// Waits while the call works; false, with the error shown, when it failed.
    /// </summary>
    IEnumerator Done()
    {
        while (firebase.isWorking)
        {
            yield return new WaitForEndOfFrame();
        }
        if (firebase.haveErrors)
        {
            errorText.text = firebase.errorMessage;
        }
    }

    IEnumerator SignIn()
    {
        errorText.text = "";
        firebase.isWorking = true;
        firebase.CreateUser(emailField.text, passField.text);
        yield return Done();
        if (firebase.haveErrors)
        {
            yield break;
        }
        firebase.isWorking = true;
        firebase.CheckUserData();
        yield return Done();
        if (firebase.haveErrors)
        {
            yield break;
        }
        if (!firebase.snapshot.Exists)
        {
            nickPanel.SetActive(true);
            yield break;
        }
        yield return OpenBase();
    }

    /// <summary>
    /// indx places the player at a random point of the opponents' order, as the bots generator
    /// writes it.
    /// </summary>
    IEnumerator SaveUser()
    {
        OnlineJSON.OnlineUser user = new OnlineJSON.OnlineUser
        {
            nick = nickField.text,
            cntr = countryDrop.value,
            indx = Random.value.ToString("F2", CultureInfo.InvariantCulture.NumberFormat),
            sc = 0
        };
        firebase.isWorking = true;
        firebase.CreateUserData(user);
        yield return Done();
        if (firebase.haveErrors)
        {
            yield break;
        }
        nickPanel.SetActive(false);
        yield return OpenBase();
    }

    /// <summary>
    /// With no base in the database the player starts from the game's first base.
    /// </summary>
    IEnumerator OpenBase()
    {
        firebase.isWorking = true;
        firebase.CheckZFHDData();
        yield return Done();
        if (firebase.haveErrors)
        {
            yield break;
        }
        if (!firebase.snapshot.Exists)
        {
            firebase.isWorking = true;
            firebase.CreateZFHDData(FirstBase());
            yield return Done();
            if (firebase.haveErrors)
            {
                yield break;
            }
        }
        loader.SetOnline();
        loader.SetZFHDJSON(null);
        loader.leveltype = Loader.LevelType.OnlineHome;
        SceneManager.LoadScene("Loading");
    }

    /// <summary>
    /// Day 1 with 200 bullets, 10 of each stock and one survivor with a Makarov, as OnlineJSON's
    /// first run and OnlineHome's online reset make it; the device's offline save is not touched.
    /// </summary>
    static OnlineJSON.ZFHDJSON FirstBase()
    {
        string id = OnlineHelpers.GenerateShortID();
        return new OnlineJSON.ZFHDJSON
        {
            isd = true, day = 1, blts = 200, food = 10, wtr = 10, wood = 10, stn = 10, mtl = 10, meds = 10, rms = 1,
            ppl = new List<OnlineJSON.OnlinePeople> { new OnlineJSON.OnlinePeople { name = Names.GenerateName(), skin = Random.Range(0, 50), id = id, posx = 5.7f.ToString("F3", CultureInfo.InvariantCulture.NumberFormat), posy = (-3.8f).ToString("F3", CultureInfo.InvariantCulture.NumberFormat), lvl = 1, exp = 0f.ToString("F2", CultureInfo.InvariantCulture.NumberFormat) } },
            guns = new List<OnlineJSON.OnlineGuns> { new OnlineJSON.OnlineGuns { gun = GunsData.GunType.Makarov, own = id, hp = 100 } },
            zmbs = new List<OnlineJSON.OnlineZZ>(),
            fncs = new List<OnlineJSON.OnlineFences>()
        };
    }
}
