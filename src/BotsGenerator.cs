/*
 * Builds a bot player's base in the scene and then registers it online. Start fills a new user
 * record and a new base record with random starting values, and the panel handlers let the
 * operator edit the player, resources, rooms, fences and survivors. Every edit goes into jsonData
 * first. The Load and Reload methods then rebuild the scene objects from that record, and
 * MoveClose copies dragged positions back into it. Save runs a coroutine that creates an account,
 * signs in, and uploads the user record and then the base record through the firebase component,
 * skipping every step after the first one that reports an error.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static OnlineJSON;
using System.Globalization;
using Firebase.Auth;
using System;

public class BotsGenerator : MonoBehaviour
{

    public PeopleData peopleData;
    public CountriesData countriesData;
    public GunsData gunsData;
    /// <summary>
    /// Used by RegUserWait as a polled worker: each call is preceded by setting isWorking to true,
    /// and the coroutine waits until the component clears it, then reads haveErrors and
    /// errorMessage.
    /// </summary>
    public FirebaseZFHD firebase;
    public Animator anim;

    public GameObject warningPanel;
    public Text warningText;
    [Header("Player")]
    public GameObject playerPanel;
    public InputField loginField;
    public InputField passField;
    public InputField nickField;
    public Toggle ruToggle;
    public Toggle enToggle;
    public Dropdown countryDrop;
    public Text infoText;

    /// <summary>
    /// Account credentials live only in these fields between PlayerClose and Save; they are not
    /// stored in userData or jsonData.
    /// </summary>
    string login;
    string pass;

    [Header("Resources")]
    public GameObject resPanel;
    public Text bulletsText;
    public Text foodText;
    public Text waterText;
    public Text woodText;
    public Text stoneText;
    public Text metalText;
    public Text medkitsText;
    public Text brainsText;
    public InputField bulletsField;
    public InputField foodField;
    public InputField waterField;
    public InputField woodField;
    public InputField stoneField;
    public InputField metalField;
    public InputField medkitsField;

    [Header("Buildings")]
    public GameObject buildPanel;
    public GameObject generator;
    public GameObject verstak;
    public GameObject minaPrefab;
    public GameObject provolokaPrefab;
    public GameObject woodwallPrefab;
    public GameObject stonewallPrefab;
    public GameObject metalwallPrefab;
    public GameObject zhbwallPrefab;
    public GameObject electrowallPrefab;
    public GameObject kosterPrefab;
    /// <summary>
    /// Index 0 is never switched by LoadRooms; only indices 1 up to rms - 1 are activated.
    /// </summary>
    public GameObject[] rooms;
    /// <summary>
    /// Resized by LoadRooms in steps that follow the room count, two room counts per step.
    /// </summary>
    public BoxCollider2D roomCollider;

    [Header("People")]
    public GameObject peoplePanel;
    public GameObject survPrefab;
    public InputField peopleName;
    public Dropdown gunsDrop;
    public Image peopleHead;
    public Image peopleBody;
    public Image peopleArm1;
    public Image peopleArm2;
    public Image peopleLeg1;
    public Image peopleLeg2;
    public InputField peopleLvl;
    /// <summary>
    /// Index into every peopleData sprite array; RandomPeople picks it from 0 to 49, so each array
    /// needs at least 50 entries.
    /// </summary>
    private int peopleSkin;
    private int peopleST;
    private int peopleHP;
    private int peopleLV;
    private float peopleExp;
    private string peopleID;
    /// <summary>
    /// Snapshot of the survivors in the scene, taken at the end of LoadPeople and used by MoveOpen
    /// and MoveClose to toggle dragging and read positions.
    /// </summary>
    private BotsSurv[] survs;

    [Header("Move Mode")]
    public GameObject movePanel;
    public GameObject topPanel;

    /// <summary>
    /// Base record that all panels edit and that Save uploads; the scene is always rebuilt from it
    /// rather than the other way round, except in MoveClose.
    /// </summary>
    OnlineJSON.ZFHDJSON jsonData;
    OnlineJSON.OnlineUser userData;

    // Start is called before the first frame update
    void Start()
    {

        // создаём объект юзера и присваиваем число-индекс:
        userData = new OnlineJSON.OnlineUser();
        // Random.value lies between 0 and 1, so with two decimals and the invariant culture this
        // gives strings such as "0.37", always with a dot separator.
        userData.indx = UnityEngine.Random.value.ToString("F2", System.Globalization.CultureInfo.InvariantCulture.NumberFormat);

        // инициализируем объект файла и его начальные значения:
        jsonData = new OnlineJSON.ZFHDJSON();
        // One room to start with, so LoadRooms activates no extra rooms and uses the smallest
        // collider, and the survivor capacity shown in LoadRes is 2.
        jsonData.rms = 1;
        jsonData.isd = true;
        // The int overload of Random.Range excludes its maximum, so day is 1 to 24, zgn 0 to 2,
        // and trp and fltr 1 to 19.
        jsonData.day = UnityEngine.Random.Range(1, 25);
        jsonData.zgn = UnityEngine.Random.Range(0,3);
        jsonData.trp = UnityEngine.Random.Range(1, 20);
        jsonData.fltr = UnityEngine.Random.Range(1, 20);
        // списки объектов:
        jsonData.ppl = new List<OnlinePeople>();
        jsonData.guns = new List<OnlineGuns>();
        jsonData.zmbs = new List<OnlineZZ>();
        jsonData.fncs = new List<OnlineFences>();

        // Options keep the order of countrydata, so a dropdown value is also the index into
        // countrydata, which PlayerClose relies on.
        List<Dropdown.OptionData> m_DropOptions = new List<Dropdown.OptionData>();
        for (int i = 0; i < countriesData.countrydata.Count; i++)
        {
            m_DropOptions.Add(new Dropdown.OptionData(countriesData.countrydata[i].name, countriesData.countrydata[i].flag));
        }
        countryDrop.AddOptions(m_DropOptions);
        countryDrop.value = 0;
        // The caption is set by hand so it shows the first option at once, even if the value
        // change to 0 raises no event.
        countryDrop.captionText.text = countryDrop.options[countryDrop.value].text;

        // Options follow the order of gunspecs, so gunsDrop.value indexes gunspecs directly in
        // PeopleClose and RandomPeople.
        List<Dropdown.OptionData> g_DropOptions = new List<Dropdown.OptionData>();
        for (int i = 0; i < gunsData.gunspecs.Count; i++)
        {
            g_DropOptions.Add(new Dropdown.OptionData(Helpers.GetGunName(gunsData.gunspecs[i].type), gunsData.gunspecs[i].icon));
        }
        gunsDrop.AddOptions(g_DropOptions);
        gunsDrop.value = 0;
        gunsDrop.captionText.text = gunsDrop.options[gunsDrop.value].text;

        // обновление имён:
        Locale.SetLocale(Locale.Lang.RU);

        // обновляем инфо ресурсов и генерируем объектов внутри базы:
        LoadRes();
        LoadRooms();
        LoadFences();
        LoadPeople();

        // Runs after the scene has been built; nothing in Start waits for it to finish.
        firebase.Initialize();

    }
    #region Player
    /// <summary>
    /// Copies the held state into the panel fields so that closing without edits writes the same
    /// values back.
    /// </summary>
    public void PlayerOpen()
    {
        loginField.text = login;
        passField.text = pass;
        nickField.text = userData.nick;
        countryDrop.value = userData.cntr;

        playerPanel.SetActive(true);
    }
    public void PlayerClose()
    {
        login = loginField.text;
        pass = passField.text;
        userData.nick = nickField.text;
        userData.cntr = countryDrop.value;
        // cntr is the dropdown index, used here as an index into countrydata to show the country
        // name next to the nickname.
        infoText.text = userData.nick + " (" + countriesData.countrydata[userData.cntr].name + ")";

        playerPanel.SetActive(false);
    }
    public void PlayerRandom()
    {
        // The locale is set from the toggle before the Names generators are called below; enToggle
        // is not read, so only ruToggle decides.
        if (ruToggle.isOn)
        {
            Locale.SetLocale(Locale.Lang.RU);
        }
        else
        {
            Locale.SetLocale(Locale.Lang.EN);
        }
        loginField.text = Names.GenerateLogin();
        nickField.text = Names.GenerateName();
        // The short ID generator also supplies the password, so the password length and alphabet
        // follow that generator.
        passField.text = OnlineHelpers.GenerateShortID();
        countryDrop.value = UnityEngine.Random.Range(0, countriesData.countrydata.Count);
    }
    #endregion
    #region Resources
    public void LoadRes()
    {
        bulletsText.text = jsonData.blts.ToString();
        foodText.text = jsonData.food.ToString();
        waterText.text = jsonData.wtr.ToString();
        woodText.text = jsonData.wood.ToString();
        metalText.text = jsonData.mtl.ToString();
        stoneText.text = jsonData.stn.ToString();
        medkitsText.text = jsonData.meds.ToString();
        // Shows survivors against capacity, with two per room; for example 3 people and rms = 3
        // give "3/6". PeopleClose uses the same limit.
        brainsText.text = jsonData.ppl.Count.ToString() + "/" + (jsonData.rms * 2).ToString();
    }
    public void ResOpen()
    {
        bulletsField.text = jsonData.blts.ToString();
        foodField.text = jsonData.food.ToString();
        waterField.text = jsonData.wtr.ToString();
        woodField.text = jsonData.wood.ToString();
        stoneField.text = jsonData.stn.ToString();
        metalField.text = jsonData.mtl.ToString();
        medkitsField.text = jsonData.meds.ToString();

        resPanel.SetActive(true);
    }
    public void ResClose()
    {
        // int.Parse throws FormatException on an empty or non-numeric field, and then jsonData
        // keeps the values already assigned above the failing line.
        jsonData.blts = int.Parse(bulletsField.text);
        jsonData.food = int.Parse(foodField.text);
        jsonData.wtr = int.Parse(waterField.text);
        jsonData.wood = int.Parse(woodField.text);
        jsonData.stn = int.Parse(stoneField.text);
        jsonData.mtl = int.Parse(metalField.text);
        jsonData.meds = int.Parse(medkitsField.text);

        LoadRes();

        resPanel.SetActive(false);
    }
    /// <summary>
    /// Only fills the input fields; nothing reaches jsonData until ResClose parses them. Ranges
    /// exclude their maximum, for example bullets 30 to 499.
    /// </summary>
    public void ResRandom()
    {
        bulletsField.text = UnityEngine.Random.Range(30, 500).ToString();
        foodField.text = UnityEngine.Random.Range(10, 50).ToString();
        waterField.text = UnityEngine.Random.Range(10, 50).ToString();
        woodField.text = UnityEngine.Random.Range(10, 50).ToString();
        stoneField.text = UnityEngine.Random.Range(10, 50).ToString();
        metalField.text = UnityEngine.Random.Range(10, 50).ToString();
        medkitsField.text = UnityEngine.Random.Range(1, 20).ToString();
    }
    #endregion
    #region Buildings

    public void BuildOpen()
    {
        buildPanel.SetActive(true);
    }

    public void BuildClose()
    {
        buildPanel.SetActive(false);
    }

    public void BuildRoom()
    {
        // Allows growth up to 8 rooms: at rms = 7 the test passes and rms becomes 8, which
        // LoadRooms' last collider case covers.
        if (jsonData.rms <= 7)
        {
            jsonData.rms++;
            // LoadRes runs because the survivor capacity shown depends on rms.
            LoadRes();
            LoadRooms();
        }
    }

    public void BuildVerstak()
    {
        // Allowed once, and only when the base has at least two rooms.
        if (jsonData.tls < 1 && jsonData.rms >= 2)
        {
            jsonData.tls++;
            LoadRooms();
        }
    }

    public void BuildGenerator()
    {
        if (jsonData.rms > 1 && jsonData.gen < 1)
        {
            // Activated directly here as well as through LoadRooms, which would also activate it
            // now that gen is above 0.
            generator.SetActive(true);
            jsonData.gen++;
            LoadRooms();
        }
    }

    /// <summary>
    /// Each Build method from here on appends one fence at full health with its type's damage at x
    /// = 0 and stores the numbers as invariant-culture strings. The scene is then rebuilt from the
    /// list, so a new fence appears at the default spot until it is dragged in move mode.
    /// </summary>
    public void BuildMina()
    {
        jsonData.fncs.Add(new OnlineJSON.OnlineFences
        {
            hp = OnlineHelpers.GetMaxHealth(OnlineJSON.FenceType.Mina).ToString("F1", CultureInfo.InvariantCulture.NumberFormat),
            dmg = OnlineHelpers.GetFenceDamage(OnlineJSON.FenceType.Mina).ToString("F1", CultureInfo.InvariantCulture.NumberFormat),
            type = OnlineJSON.FenceType.Mina,
            posx = 0f.ToString("F3", CultureInfo.InvariantCulture.NumberFormat),
            posy = (-4.3f).ToString("F3", CultureInfo.InvariantCulture.NumberFormat)
        });
        ReloadFences();
    }

    public void BuildProvoloka()
    {
        jsonData.fncs.Add(new OnlineJSON.OnlineFences
        {
            hp = OnlineHelpers.GetMaxHealth(OnlineJSON.FenceType.Provoloka).ToString("F1", CultureInfo.InvariantCulture.NumberFormat),
            dmg = OnlineHelpers.GetFenceDamage(OnlineJSON.FenceType.Provoloka).ToString("F1", CultureInfo.InvariantCulture.NumberFormat),
            type = OnlineJSON.FenceType.Provoloka,
            posx = 0f.ToString("F3", CultureInfo.InvariantCulture.NumberFormat),
            posy = (-4.1f).ToString("F3", CultureInfo.InvariantCulture.NumberFormat)
        });
        ReloadFences();
    }

    public void BuildKoster()
    {
        jsonData.fncs.Add(new OnlineJSON.OnlineFences
        {
            hp = OnlineHelpers.GetMaxHealth(OnlineJSON.FenceType.Koster).ToString("F1", CultureInfo.InvariantCulture.NumberFormat),
            dmg = OnlineHelpers.GetFenceDamage(OnlineJSON.FenceType.Koster).ToString("F1", CultureInfo.InvariantCulture.NumberFormat),
            type = OnlineJSON.FenceType.Koster,
            posx = 0f.ToString("F3", CultureInfo.InvariantCulture.NumberFormat),
            posy = (-4.3f).ToString("F3", CultureInfo.InvariantCulture.NumberFormat)
        });
        ReloadFences();
    }

    public void BuildWoodWall()
    {
        jsonData.fncs.Add(new OnlineJSON.OnlineFences
        {
            hp = OnlineHelpers.GetMaxHealth(OnlineJSON.FenceType.WoodWall).ToString("F1", CultureInfo.InvariantCulture.NumberFormat),
            dmg = OnlineHelpers.GetFenceDamage(OnlineJSON.FenceType.WoodWall).ToString("F1", CultureInfo.InvariantCulture.NumberFormat),
            type = OnlineJSON.FenceType.WoodWall,
            posx = 0f.ToString("F3", CultureInfo.InvariantCulture.NumberFormat),
            posy = (-4.3f).ToString("F3", CultureInfo.InvariantCulture.NumberFormat)
        });
        ReloadFences();
    }

    public void BuildStoneWall()
    {
        jsonData.fncs.Add(new OnlineJSON.OnlineFences
        {
            hp = OnlineHelpers.GetMaxHealth(OnlineJSON.FenceType.StoneWall).ToString("F1", CultureInfo.InvariantCulture.NumberFormat),
            dmg = OnlineHelpers.GetFenceDamage(OnlineJSON.FenceType.StoneWall).ToString("F1", CultureInfo.InvariantCulture.NumberFormat),
            type = OnlineJSON.FenceType.StoneWall,
            posx = 0f.ToString("F3", CultureInfo.InvariantCulture.NumberFormat),
            posy = (-4.3f).ToString("F3", CultureInfo.InvariantCulture.NumberFormat)
        });
        ReloadFences();
    }

    public void BuildMetalWall()
    {
        jsonData.fncs.Add(new OnlineJSON.OnlineFences
        {
            hp = OnlineHelpers.GetMaxHealth(OnlineJSON.FenceType.MetalWall).ToString("F1", CultureInfo.InvariantCulture.NumberFormat),
            dmg = OnlineHelpers.GetFenceDamage(OnlineJSON.FenceType.MetalWall).ToString("F1", CultureInfo.InvariantCulture.NumberFormat),
            type = OnlineJSON.FenceType.MetalWall,
            posx = 0f.ToString("F3", CultureInfo.InvariantCulture.NumberFormat),
            posy = (-4.3f).ToString("F3", CultureInfo.InvariantCulture.NumberFormat)
        });
        ReloadFences();
    }

    public void BuildZhbWall()
    {
        jsonData.fncs.Add(new OnlineJSON.OnlineFences
        {
            hp = OnlineHelpers.GetMaxHealth(OnlineJSON.FenceType.ZhbWall).ToString("F1", CultureInfo.InvariantCulture.NumberFormat),
            dmg = OnlineHelpers.GetFenceDamage(OnlineJSON.FenceType.ZhbWall).ToString("F1", CultureInfo.InvariantCulture.NumberFormat),
            type = OnlineJSON.FenceType.ZhbWall,
            posx = 0f.ToString("F3", CultureInfo.InvariantCulture.NumberFormat),
            posy = (-4.3f).ToString("F3", CultureInfo.InvariantCulture.NumberFormat)
        });
        ReloadFences();
    }

    public void BuildElectroWall()
    {
        jsonData.fncs.Add(new OnlineJSON.OnlineFences
        {
            hp = OnlineHelpers.GetMaxHealth(OnlineJSON.FenceType.ElectroWall).ToString("F1", CultureInfo.InvariantCulture.NumberFormat),
            dmg = OnlineHelpers.GetFenceDamage(OnlineJSON.FenceType.ElectroWall).ToString("F1", CultureInfo.InvariantCulture.NumberFormat),
            type = OnlineJSON.FenceType.ElectroWall,
            posx = 0f.ToString("F3", CultureInfo.InvariantCulture.NumberFormat),
            posy = (-4.3f).ToString("F3", CultureInfo.InvariantCulture.NumberFormat)
        });
        ReloadFences();
    }

    #endregion
    #region RoomsFences

    /// <summary>
    /// Only switches things on: rooms, the generator and the workbench are never deactivated here,
    /// which matches rms, gen and tls only ever rising in this class.
    /// </summary>
    private void LoadRooms()
    {
        // делаем комнаты активными в зависимости от уровня:
        for (int i = 1; i < jsonData.rms; i++)
        {
            rooms[i].SetActive(true);
        }

        // The collider's height grows by 3 and its centre rises by 1.5 for each pair of room
        // counts, so it covers every active room. A value outside 1 to 8 leaves the collider
        // unchanged.
        switch (jsonData.rms)
        {
            case 1:
            case 2:
                roomCollider.offset = new Vector2(-9.4f, 1);
                roomCollider.size = new Vector2(27.5f, 5);
                break;
            case 3:
            case 4:
                roomCollider.offset = new Vector2(-9.4f, 2.5f);
                roomCollider.size = new Vector2(27.5f, 8);
                break;
            case 5:
            case 6:
                roomCollider.offset = new Vector2(-9.4f, 4);
                roomCollider.size = new Vector2(27.5f, 11);
                break;
            case 7:
            case 8:
                roomCollider.offset = new Vector2(-9.4f, 5.5f);
                roomCollider.size = new Vector2(27.5f, 14);
                break;
        }
        // если есть генератор - делаем его также и активным:
        if (jsonData.gen > 0)
        {
            generator.SetActive(true);
        }
        // если есть верстак - делаем его также и активным:
        if (jsonData.tls > 0)
        {
            verstak.SetActive(true);
        }
    }

    private void LoadFences()
    {
        for (int i = 0; i < jsonData.fncs.Count; i++)
        {
            GameObject gObj = null;
            // Maps each stored fence type to its prefab; the prefab carries the BotsFence
            // component that the next lines read.
            switch (jsonData.fncs[i].type)
            {
                case OnlineJSON.FenceType.Mina:
                    gObj = minaPrefab;
                    break;
                case OnlineJSON.FenceType.Provoloka:
                    gObj = provolokaPrefab;
                    break;
                case OnlineJSON.FenceType.WoodWall:
                    gObj = woodwallPrefab;
                    break;
                case OnlineJSON.FenceType.StoneWall:
                    gObj = stonewallPrefab;
                    break;
                case OnlineJSON.FenceType.MetalWall:
                    gObj = metalwallPrefab;
                    break;
                case OnlineJSON.FenceType.ZhbWall:
                    gObj = zhbwallPrefab;
                    break;
                case OnlineJSON.FenceType.ElectroWall:
                    gObj = electrowallPrefab;
                    break;
                case OnlineJSON.FenceType.Koster:
                    gObj = kosterPrefab;
                    break;
            }

            // создаём ограду:
            BotsFence newfence = Instantiate(gObj, new Vector3(OnlineHelpers.MakeFloat(jsonData.fncs[i].posx), OnlineHelpers.MakeFloat(jsonData.fncs[i].posy), -1f), Quaternion.identity).GetComponent<BotsFence>();
            newfence.health = OnlineHelpers.MakeFloat(jsonData.fncs[i].hp);
            newfence.damage = OnlineHelpers.MakeFloat(jsonData.fncs[i].dmg);
            // The back reference lets each fence reach this generator.
            newfence.botsgen = this;
        }
    }

    /// <summary>
    /// Rebuilds fences from jsonData.fncs, so the list must already hold every fence wanted in the
    /// scene.
    /// </summary>
    private void ReloadFences()
    {
        var objsfence = GameObject.FindGameObjectsWithTag("Fence");
        for (int i = 0; i < objsfence.Length; i++)
        {
            // Destroy takes effect only at the end of the frame, so the object is deactivated
            // first; this hides it at once and keeps it out of FindObjectsOfType calls made before
            // it is gone.
            objsfence[i].SetActive(false);
            Destroy(objsfence[i]);
        }
        LoadFences();

    }

    #endregion
    #region People

    /// <summary>
    /// Each opening rolls a new random survivor, so closing and reopening the panel discards the
    /// previous roll.
    /// </summary>
    public void PeopleOpen()
    {
        RandomPeople();
        peoplePanel.SetActive(true);
    }

    public void PeopleClose()
    {
        // Draws experience between the thresholds of the chosen level (GetExp(lvl - 1) to
        // GetExp(lvl)), so the stored exp always agrees with lvl. Throws FormatException if the
        // level field is not an integer.
        peopleExp = UnityEngine.Random.Range(OnlineHelpers.GetExp(int.Parse(peopleLvl.text) - 1), OnlineHelpers.GetExp(int.Parse(peopleLvl.text)));
        // Splits lvl - 1 points over ST, HP and LV, so they always sum to lvl - 1. For example,
        // lvl 5 gives 4; ST rolls 1 (range 0 to 4), leaving 3; HP rolls 2 (range 0 to 3), leaving
        // 1; LV takes the last 1.
        int difLvl = int.Parse(peopleLvl.text) - 1;
        peopleST = UnityEngine.Random.Range(0, difLvl + 1);
        difLvl -= peopleST;
        peopleHP = 0;
        peopleLV = 0;
        if (difLvl > 0)
        {
            peopleHP = UnityEngine.Random.Range(0, difLvl + 1);
            difLvl -= peopleHP;
        }
        if (difLvl > 0)
        {
            peopleLV = difLvl;
        }

        // When the base is full (ppl.Count equals rms * 2), the rolled survivor is dropped; the
        // scene is still rebuilt and the panel closes.
        if (jsonData.ppl.Count < jsonData.rms * 2)
        {
            jsonData.ppl.Add(new OnlineJSON.OnlinePeople
            {
                name = peopleName.text,
                skin = peopleSkin,
                lvl = int.Parse(peopleLvl.text),
                id = peopleID,
                posx = 0f.ToString("F3", CultureInfo.InvariantCulture.NumberFormat),
                posy = (-4f).ToString("F3", CultureInfo.InvariantCulture.NumberFormat),
                exp = peopleExp.ToString("F2", CultureInfo.InvariantCulture.NumberFormat),
                st = peopleST,
                hp = peopleHP,
                lv = peopleLV
            });
            // добавляем выбранный пистолет:
            jsonData.guns.Add(new OnlineGuns
            {
                gun = gunsData.gunspecs[gunsDrop.value].type,
                own = peopleID
            });
        }

        // Reload before LoadRes so the scene and the count shown both reflect the new list.
        ReloadPeople();
        LoadRes();

        peoplePanel.SetActive(false);

    }

    public void RandomPeople()
    {
        // The skin index chooses matching sprites from all six body part arrays, so a survivor's
        // parts always share one skin.
        peopleSkin = UnityEngine.Random.Range(0, 50);
        peopleHead.sprite = peopleData.head[peopleSkin];
        peopleBody.sprite = peopleData.body[peopleSkin];
        peopleArm1.sprite = peopleData.arm1[peopleSkin];
        peopleArm2.sprite = peopleData.arm2[peopleSkin];
        peopleLeg1.sprite = peopleData.leg1[peopleSkin];
        peopleLeg2.sprite = peopleData.leg2[peopleSkin];
        peopleName.text = Names.GenerateName();
        // Level 1 to 6, because the maximum 7 is excluded.
        peopleLvl.text = UnityEngine.Random.Range(1, 7).ToString();
        peopleID = OnlineHelpers.GenerateShortID();
        // The gun is rolled by dropdown index, and PeopleClose reads the same index back from
        // gunspecs.
        gunsDrop.value = UnityEngine.Random.Range(0, gunsData.gunspecs.Count);
    }

    // загружаем людей:
    private void LoadPeople()
    {
        for (int i = 0; i < jsonData.ppl.Count; i++)
        {
            // Each survivor is placed at its stored position at z = -1, with its skin, ID, gun and
            // stats copied from the record.
            BotsSurv newsurv = Instantiate(survPrefab, new Vector3(OnlineHelpers.MakeFloat(jsonData.ppl[i].posx), OnlineHelpers.MakeFloat(jsonData.ppl[i].posy), -1f), Quaternion.identity).GetComponent<BotsSurv>();
            newsurv.skin = jsonData.ppl[i].skin;
            newsurv.peopleID = jsonData.ppl[i].id;
            // Looks up the gun whose owner equals this survivor's ID; survivors and guns are
            // matched by ID, not by list position.
            newsurv.guntype = jsonData.guns[jsonData.guns.FindIndex(x => x.own == newsurv.peopleID)].gun;
            // новые характеристики:
            newsurv.ST = jsonData.ppl[i].st;
            newsurv.HP = jsonData.ppl[i].hp;
            newsurv.LV = jsonData.ppl[i].lv;
            // sortingID is the survivor's index in jsonData.ppl at the time of this load.
            newsurv.sortingID = i;
            newsurv.botsgen = this;
        }
        survs = null;
        // Survivors removed by ReloadPeople were deactivated first, so FindObjectsOfType, which
        // skips inactive objects, returns only the ones created above.
        survs = FindObjectsOfType<BotsSurv>();
    }

    /// <summary>
    /// Same deactivate-then-destroy pattern as ReloadFences, so the survs snapshot taken in
    /// LoadPeople excludes the old objects.
    /// </summary>
    private void ReloadPeople()
    {
        // перегружаем людей:
        var objssurv = GameObject.FindGameObjectsWithTag("Surv");
        for (int i = 0; i < objssurv.Length; i++)
        {
            objssurv[i].SetActive(false);
            Destroy(objssurv[i]);
        }
        LoadPeople();
    }
    #endregion
    #region MoveMode

    /// <summary>
    /// Survivors come from the survs snapshot, while fences are searched fresh because the Build
    /// methods can replace them without updating any stored array.
    /// </summary>
    public void MoveOpen()
    {
        topPanel.SetActive(false);
        movePanel.SetActive(true);
        for (int i = 0; i < survs.Length; i++)
        {
            survs[i].EnableMove();
        }
        var fences = FindObjectsOfType<BotsFence>();
        for (int i = 0; i < fences.Length; i++)
        {
            fences[i].EnableMove();
        }
    }

    public void MoveClose()
    {
        movePanel.SetActive(false);
        topPanel.SetActive(true);
        // Positions are written back by matching peopleID to the record's id, so a survivor keeps
        // its own record even if the scene order differs from the list order.
        for (int i = 0; i < survs.Length; i++)
        {
            survs[i].DisableMove();
            int index = jsonData.ppl.FindIndex(x => x.id == survs[i].peopleID);
            jsonData.ppl[index].posx = survs[i].transform.position.x.ToString("F3", CultureInfo.InvariantCulture.NumberFormat);
            jsonData.ppl[index].posy = survs[i].transform.position.y.ToString("F3", CultureInfo.InvariantCulture.NumberFormat);
        }
        // проверяем заборы, полностью перезаписываем объект JSON:
        var objs = FindObjectsOfType<BotsFence>();
        // The fence list is rebuilt from scratch out of the fences in the scene, keeping each
        // one's current health, damage, type and dragged position; fences that are not active in
        // the scene are left out.
        jsonData.fncs.Clear();
        for (int i = 0; i < objs.Length; i++)
        {
            objs[i].DisableMove();
            jsonData.fncs.Add(new OnlineJSON.OnlineFences
            {
                hp = objs[i].health.ToString("F1", CultureInfo.InvariantCulture.NumberFormat),
                dmg = objs[i].damage.ToString("F1", CultureInfo.InvariantCulture.NumberFormat),
                type = objs[i].fenceType,
                posx = objs[i].transform.position.x.ToString("F3", CultureInfo.InvariantCulture.NumberFormat),
                posy = objs[i].transform.position.y.ToString("F3", CultureInfo.InvariantCulture.NumberFormat)
            });
        }
        // Both reloads rebuild the scene from the updated records, which also replaces the survs
        // snapshot.
        ReloadPeople();
        ReloadFences();
    }
    #endregion
    #region RegisterBot
    public void Save()
    {
        StartCoroutine(RegUserWait());
    }

    /// <summary>
    /// Also used by RegUserWait to show the firebase error text.
    /// </summary>
    public void WarningOpen(string message)
    {
        warningText.text = message;
        warningPanel.SetActive(true);
    }

    public void WarningOK()
    {
        warningPanel.SetActive(false);
    }

    /// <summary>
    /// Runs four firebase steps in order: create the account, sign in, upload userData, then upload
    /// jsonData. Each step sets isWorking, starts the call, and waits a frame at a time until the
    /// component clears the flag. A step runs only if haveErrors is false, so the first error shows
    /// one warning and skips every later step.
    /// </summary>
    IEnumerator RegUserWait()
    {
        anim.SetTrigger("WaitStart");
        firebase.isWorking = true;
        // The account email is the stored login plus a fixed domain suffix, with pass as the
        // password; login and pass are set by PlayerClose.
        firebase.CreateUser(login + "@mail.example", pass);
        while (firebase.isWorking)
        {
            yield return new WaitForEndOfFrame();
        }
        if (firebase.haveErrors)
        {
            WarningOpen(firebase.errorMessage);
        }
        if (!firebase.haveErrors)
        {
            firebase.isWorking = true;
            firebase.LoginUser(login + "@mail.example", pass);
            while (firebase.isWorking)
            {
                yield return new WaitForEndOfFrame();
            }
            if (firebase.haveErrors)
            {
                WarningOpen(firebase.errorMessage);
            }
        }

        if (!firebase.haveErrors)
        {
            firebase.isWorking = true;
            firebase.CreateUserData(userData);
            while (firebase.isWorking)
            {
                yield return new WaitForEndOfFrame();
            }
            if (firebase.haveErrors)
            {
                WarningOpen(firebase.errorMessage);
            }
        }

        if (!firebase.haveErrors)
        {
            firebase.isWorking = true;
            firebase.CreateZFHDData(jsonData);
            while (firebase.isWorking)
            {
                yield return new WaitForEndOfFrame();
            }
            if (firebase.haveErrors)
            {
                WarningOpen(firebase.errorMessage);
            }
        }

        // Runs whether or not any step failed, so the waiting animation always stops.
        anim.SetTrigger("WaitStop");

        if (!firebase.haveErrors)
        {
            Debug.Log("Бот успешно добавлен!");
        }
    }
    #endregion
}
