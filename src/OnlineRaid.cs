/*
 * Runs a raid scene. It draws a six-event map of ruined houses, military houses, other players'
 * houses, zombie-catch spots, a trader and a gunner. It builds each house with its defenders, lets
 * the player send chosen survivors and zombies in, and settles losses and rewards into the
 * player's save held in zfhdjson. That save comes from the Loader and is uploaded through
 * FirebaseZFHD when offlineMode is off, or is loaded and saved through a local OnlineJSON when it
 * is on. Map generation fills parallel lists (destroyedHouses, militaryHouses, and onlineHouses
 * with opponents and users) whose indexes are the houseID values given to map buttons, so
 * ShowHouse, ShowOnlineHouse, AttackEnd and Runaway all depend on it having run. A raid goes
 * through AttackOpen and AttackStart, then Update polls every two seconds until AttackEnd (or
 * OpenAwardGun for online wins) settles the result, while rain and thunder run on their own
 * timers.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Globalization;
using Firebase.Database;

/// <summary>
/// All raid state lives on this one component; the houses, map buttons, fences, units, award rows
/// and trade rows it creates are given a reference back to it through their raid fields.
/// </summary>
public class OnlineRaid : MonoBehaviour
{
    public OnlineJSON json;
    public PeopleData peopleData;
    public ZombieData zombieData;
    public GunsData gunsData;
    public CountriesData countriesData;
    public GameObject survPrefab;
    public GameObject zombiePrefab;
    public OnlineSwipe swipe;
    /// <summary>
    /// Set in the inspector; it decides in Awake where zfhdjson comes from and, at every exit or
    /// save point, whether the save goes to the local file or to Firebase.
    /// </summary>
    public bool offlineMode;

    [HideInInspector]
    public Loader loader;

    [Header("Destroyed House")]
    public GameObject destroyedHouse;
    public SpriteRenderer[] rooms;
    public Sprite[] roomsL;
    public Sprite[] roomsR;
    public SpriteRenderer[] props;
    public Sprite[] propsSprites;
    public SpriteRenderer[] graffiti;
    public Sprite[] graffitiRU;
    public Sprite[] graffitiEN;
    public Sprite[] graffitiWW;
    /// <summary>
    /// Room count of the destroyed house currently being built, 1 to 8; each GenerateDestroyedHouse
    /// call overwrites it.
    /// </summary>
    int destroyedRooms;
    /// <summary>
    /// One instance per destroyed-house event, in creation order; map buttons store the index as
    /// houseID, and ShowHouse, AttackEnd and Runaway read it back through currentHouse.
    /// </summary>
    List<GameObject> destroyedHouses;
    /// <summary>
    /// Graffiti tints: light grey, dark grey and dark red, one picked at random for each piece.
    /// </summary>
    Color graffitiWhite = new Color(0.88f, 0.88f, 0.88f, 1.0f);
    Color graffitiBlack = new Color(0.17f, 0.17f, 0.17f, 1.0f);
    Color graffitiRed = new Color(0.51f, 0.07f, 0.07f, 1.0f);

    [Header("OnlineHouse")]
    public Text onlineInfo;
    public Image onlineFlag;
    public GameObject onlineHouse;
    public SpriteRenderer[] onlinerooms;
    public GameObject verstak;
    public GameObject generator;
    public GameObject minaPrefab;
    public GameObject provolokaPrefab;
    public GameObject woodwallPrefab;
    public GameObject stonewallPrefab;
    public GameObject metalwallPrefab;
    public GameObject zhbwallPrefab;
    public GameObject electrowallPrefab;
    public GameObject kosterPrefab;
    public GameObject turretPrefab;
    /// <summary>
    /// opponents, users and onlineHouses are parallel: entry i of each describes the same other
    /// player, and the online map button with houseID i points at it.
    /// </summary>
    List<OnlineJSON.ZFHDJSON> opponents;
    List<OnlineJSON.OnlineUser> users;
    /// <summary>
    /// Database keys of the fetched players, in the same order as users; only the online map path
    /// creates and fills this list.
    /// </summary>
    List<string> userIDs;
    List<GameObject> onlineHouses;

    [Header("Military House")]
    public GameObject militaryHouse;
    public SpriteRenderer[] mrooms;
    public Sprite[] mroomsL;
    public Sprite[] mroomsR;
    public SpriteRenderer[] mprops;
    public Sprite[] mpropsSprites;
    /// <summary>
    /// Room count of the military house currently being built, 2 to 8.
    /// </summary>
    int militaryRooms;
    List<GameObject> militaryHouses;
    /// <summary>
    /// Says whether currentHouse indexes militaryHouses or destroyedHouses while isOnline is false;
    /// it is also part of the key used to find the map button to disable.
    /// </summary>
    bool isMilitary;

    [Header("Attack")]
    public Button attackButton;

    public GameObject attackPanel;
    public Transform attackContent;
    public GameObject attackPrefab;

    public GameObject awardPanel;
    public Transform lostContent;
    public Transform foundContent;
    public GameObject awardPrefab;

    public Sprite bulletsIcon;
    public Sprite medkitsIcon;
    public Sprite foodIcon;
    public Sprite waterIcon;
    public Sprite woodIcon;
    public Sprite stoneIcon;
    public Sprite metalIcon;
    public Sprite detailsIcon;
    public Sprite ticketsIcon;
    public GameObject awardgunPanel;
    public Transform awardgunContent;
    public GameObject awardgunPrefab;
    public ToggleGroup awardgunGroup;
    /// <summary>
    /// Position in opponents[currentHouse].guns of the gun taken after an online win; AttackEnd
    /// reads it.
    /// </summary>
    int awardgunIndex;

    /// <summary>
    /// True from AttackStart until the result is decided; Update polls for a win or loss only while
    /// it is set.
    /// </summary>
    bool isAttack;
    /// <summary>
    /// True while DelayedAttack holds survivors back; the loss check is skipped then, because
    /// inactive objects are not returned by a tag search and the player's side would look empty.
    /// </summary>
    bool isDelayed;
    /// <summary>
    /// Handle returned by StartCoroutine in AttackStart; StopCoroutine needs this exact handle to
    /// cancel the wait.
    /// </summary>
    Coroutine delayedAttack;
    /// <summary>
    /// Next Time.time at which Update checks the fight; Time.time is scaled, so at x4 speed the
    /// two-second interval passes in half a real second.
    /// </summary>
    float timetocheck;
    /// <summary>
    /// Scratch array reused for tag searches: AttackStart counts defenders with it and Update
    /// checks both sides.
    /// </summary>
    GameObject[] enemies;
    /// <summary>
    /// Number of Enemy-tagged objects when the attack began; AttackEnd scales offline rewards and
    /// the online rating gain with it.
    /// </summary>
    int totalEnemies;
    /// <summary>
    /// Bullet and medkit counts taken at AttackStart; AttackEnd reports the difference as lost.
    /// </summary>
    int startBullets;
    int startMedkits;
    /// <summary>
    /// Online raids create the player's survivors inactive and keep them here until DelayedAttack
    /// or InstantAttack turns them on.
    /// </summary>
    List<GameObject> delayesAttackers;

    /// <summary>
    /// Within this class it is only recreated empty by AttackStart and read by AttackEnd, which
    /// looks up each entry's gun in the player's own zfhdjson.guns by id.
    /// </summary>
    [HideInInspector]
    public List<OnlineJSON.OnlinePeople> lostPeople;
    /// <summary>
    /// Same life cycle as lostPeople; AttackEnd only lists these zombies in the loss panel.
    /// </summary>
    [HideInInspector]
    public List<OnlineJSON.OnlineZZ> lostZombies;

    [Header("Catch Zombies")]
    public Scope scope;
    public GameObject zombiecatchPrefab;
    [HideInInspector]
    public List<OnlineJSON.OnlineZZ> catchedZombies;

    [Header("Map")]
    public GameObject mapPanel;
    public GameObject housePrefab;
    public GameObject mhousePrefab;
    public GameObject onlinehousePrefab;
    public GameObject traderPrefab;
    public GameObject gunnerPrefab;
    public GameObject zombiecatchhousePrefab;
    public Transform mapContent;
    public GameObject[] treePrefab;
    /// <summary>
    /// Index of the open house in the list chosen by isOnline and isMilitary; for a zombie-catch
    /// event it holds that button's houseID, which starts at 10.
    /// </summary>
    int currentHouse;
    /// <summary>
    /// True while the open house belongs to another player; it switches on zombie attackers,
    /// delayed entry, the gun award and the share-based reward formula.
    /// </summary>
    bool isOnline;

    [Header("UI")]
    public Animator uianim;
    public GameObject topPanel;
    public Text bulletsText;
    public Text medkitsText;
    public Text raidtimeText;
    public Image speedButtonIcon;
    public Sprite iconX1;
    public Sprite iconX2;
    public Sprite iconX4;
    public GameObject warningPanel;
    public Text warningText;
    public Sprite crossIcon;

    [Header("Change")]
    public GameObject changePanel;
    public GameObject tradeBullets;
    public GameObject tradeFood;
    public GameObject tradeWater;
    public GameObject tradeWood;
    public GameObject tradeStone;
    public GameObject tradeMetal;
    public GameObject tradeMedkits;
    public GameObject tradeGun;
    public GameObject tradeDetails;
    public Transform ourContent;
    public Transform traderContent;
    public Text tradeDecision;
    public Button tradeButton;
    public GameObject guninfoPanel;
    public Image guninfoIcon;
    public Text guninfoName;
    public Text guninfoRange;
    public Text guninfoRate;
    public Text guninfoClip;
    public Text guninfoDamage;
    /// <summary>
    /// Rows on the player's side and the trader's side of the trade panel, rebuilt by ChangeOpen
    /// and read by CalculateChange and MakeChange.
    /// </summary>
    List<OnlineTradeItem> ourList;
    List<OnlineTradeItem> traderList;
    /// <summary>
    /// Trader stock, created during map generation only when a trader event is drawn; MakeChange
    /// moves goods into and out of it, so it carries over between trades until the map is built
    /// again.
    /// </summary>
    OnlineJSON.OnlineTrader traderItems;

    [Header("Gunner")]
    public GameObject gunnerPanel;
    public Text gunnerPercent;
    public Text gunnerCost;
    public Image gunnerPic;
    public Slider gunnerSlider;
    public Dropdown gunnerDrop;
    public Button gunnerButton;
    public Text totalFood;
    public AudioClip repairClip;

    [Header("Pause")]
    public GameObject pausePanel;
    public GameObject quitPanel;
    public AudioMixer sfxMixer;
    public AudioMixer musicMixer;
    public Slider sfxSlider;
    public Slider musicSlider;

    [Header("GameOver")]
    public GameObject gameoverPanel;
    public Text livedDays;
    public Text killedZombies;
    public Text lostSurvs;
    public GameObject highscore;
    public Text totalScore;

    [Header("Ads")]
    public Ads ads;
    public GameObject reloadaskPanel;

    [Header("Firebase")]
    public GameObject lostConnectPanel;
    public Text lostConnectText;
    /// <summary>
    /// The player's save: raid time, resources, guns, people and zombies are all read from and
    /// written to this object during the raid.
    /// </summary>
    OnlineJSON.ZFHDJSON zfhdjson;
    /// <summary>
    /// Set only when offlineMode is off; every use sets isWorking, makes one call, then waits each
    /// frame until FirebaseZFHD clears it.
    /// </summary>
    FirebaseZFHD firebase;

    [Header("Audio")]
    public AudioSource sound;
    public AudioClip click;
    public AudioClip[] zombieVoices;
    public AudioClip[] bodyFalls;
    public AudioClip[] meleeHits;

    [Header("Particles")]
    public ParticleSystem shotParticle_atk;
    public ParticleSystem shotParticle_def;
    public ParticleSystem bloodParticle;
    public ParticleSystem explosionParticle;
    public ParticleSystem microdust;
    public ParticleSystem smokepuffParticle;
    public GameObject firePrefab;

    [Header("Rain")]
    public SpriteRenderer sky;
    public AudioSource rainSound;
    public ParticleSystem rain;
    public AudioClip[] thunderClips;
    bool isRain;
    /// <summary>
    /// Time.time at which the weather flips next; timetothunder is when the next flash is due while
    /// it rains.
    /// </summary>
    float timetorain;
    float timetothunder;

    /// <summary>
    /// The player's rating record, loaded by GenerateOnlineMap on the first build; online wins add
    /// to sc, and DataSaveWithLoading uploads it when nick is not empty.
    /// </summary>
    OnlineJSON.OnlineUser myData;

    /// <summary>
    /// Resolves the Loader and its Ads, then picks the save: the Loader's copy online, or
    /// OnlineJSON's after Load offline. Awake runs before Start, so map generation and LoadRes find
    /// zfhdjson already set.
    /// </summary>
    void Awake()
    {
        GameObject l = GameObject.FindGameObjectWithTag("Loader");
        if(l != null) loader = GameObject.FindGameObjectWithTag("Loader").GetComponent<Loader>();

        // The lines below use loader and l without further checks, so the scene needs a
        // Loader-tagged object carrying Ads, and FirebaseZFHD when online.
        ads = loader.GetComponent<Ads>();
        // Gives the Ads component a reference back to this controller.
        ads.raid = this;

        if(!offlineMode)
        {
            // The Loader carries the save between scenes; GoHome hands it back with SetZFHDJSON
            // before leaving.
            firebase = l.GetComponent<FirebaseZFHD>();
            zfhdjson = loader.GetZFHDJSON();
        }
        else
        {
            // Load must run before GetZFHDJSON so the save returned reflects the local file.
            json.Load();
            zfhdjson = json.GetZFHDJSON();
        }
    }

    /// <summary>
    /// The online map is a coroutine that waits on Firebase, while the offline one is finished
    /// within this call; LoadRes can run at once because Awake already set zfhdjson. The first
    /// weather change comes 25 to 300 seconds in.
    /// </summary>
    void Start()
    {
        if(offlineMode) GenerateOfflineMap();
        else StartCoroutine(GenerateOnlineMap(true));
        LoadRes();
        timetorain = Time.time + UnityEngine.Random.Range(25f, 300f);
    }

    /// <summary>
    /// Polls the fight during an attack and drives the rain and thunder timers.
    /// </summary>
    void Update()
    {
        // Runs at most once per two seconds of game time, and only between AttackStart and the
        // result.
        if(isAttack && Time.time > timetocheck)
        {
            enemies = GameObject.FindGameObjectsWithTag("Enemy");
            // No Enemy-tagged object left counts as a win; offline houses settle right away,
            // online ones go through the gun picker in OpenAwardGun first.
            if(enemies.Length == 0)
            {
                isAttack = false;
                // A pending delayed entry is stopped, so no survivors enter after the win.
                if(isDelayed) StopCoroutine(delayedAttack);
                isDelayed = false;
                if(!isOnline) AttackEnd(true);
                else OpenAwardGun();
            }
            else if(!isDelayed)
            {
                // Only checked when no delayed entry is pending; with no Surv-tagged object left
                // the raid is lost.
                enemies = GameObject.FindGameObjectsWithTag("Surv");
                if(enemies.Length == 0)
                {
                    isAttack = false;
                    AttackEnd(false);
                }
            }
            // Scaled time, so pausing (timeScale 0) halts the checks and x4 speed makes them come
            // four times as often in real time.
            timetocheck = Time.time + 2;
        }
        // Each time the timer fires the weather flips: rain then lasts 25 to 120 seconds, a dry
        // spell 50 to 300.
        if(Time.time >= timetorain)
        {
            if(!isRain)
            {
                StartCoroutine(RainStart());
                timetorain = Time.time + UnityEngine.Random.Range(25f, 120f);
            }
            else
            {
                StartCoroutine(RainStop());
                timetorain = Time.time + UnityEngine.Random.Range(50f, 300f);
            }
        }
        // Thunder repeats every 5 to 25 seconds while it rains; RainStart schedules the first one.
        if(isRain && Time.time >= timetothunder)
        {
            StartCoroutine(ThunderBlink());
            timetothunder = Time.time + UnityEngine.Random.Range(5f, 25f);
        }
    }

    #region Rain

    /// <summary>
    /// Darkens the sky to mid grey for 0.1 to 0.15 seconds, restores the colour saved on entry,
    /// then plays a random thunder clip.
    /// </summary>
    IEnumerator ThunderBlink()
    {
        Color skyColor = sky.color;
        sky.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.15f));
        sky.color = skyColor;
        rainSound.PlayOneShot(thunderClips[UnityEngine.Random.Range(0, thunderClips.Length)]);
    }

    /// <summary>
    /// Sets isRain at once so Update's next flip stops the rain, then raises the volume from 0 by
    /// 0.02 per frame for 30 frames, ending at 0.6.
    /// </summary>
    IEnumerator RainStart()
    {
        isRain = true;
        rain.Play();
        timetothunder = Time.time + UnityEngine.Random.Range(10f, 25f);
        rainSound.volume = 0;
        rainSound.Play();
        for(int i = 0; i < 30; i++)
        {
            yield return new WaitForEndOfFrame();
            rainSound.volume += 0.02f;
        }
    }

    /// <summary>
    /// Clears isRain first, lowers the volume by 0.02 per frame for 30 frames (0.6 down to 0 after
    /// a full RainStart), then sets it to exactly 0 and stops both the sound and the particles.
    /// </summary>
    IEnumerator RainStop()
    {
        isRain = false;
        for(int i = 0; i < 30; i++)
        {
            yield return new WaitForEndOfFrame();
            rainSound.volume -= 0.02f;
        }
        rainSound.volume = 0;
        rainSound.Stop();
        rain.Stop();
    }

    #endregion
    #region Public Map

    /// <summary>
    /// Builds the map from local random data: draws six events, fills trader stock if a trader was
    /// drawn, rebuilds destroyed, military and opponent houses, then lays out the 6×6 map grid.
    /// ReloadMapComplete calls it again, so every list and old object is cleared first.
    /// </summary>
    public void GenerateOfflineMap()
    {
        // The pool starts with nine base events, three of each main kind.
        List<int> events = new List<int>();
        for(int i = 0; i < 3; i++) events.Add(0); //Destroyed House
        for(int i = 0; i < 3; i++) events.Add(1); //Player House
        for(int i = 0; i < 3; i++) events.Add(2); //Zombie Catch House

        // Extras are a trader at 15%, a gunner at 60% and a military house at 50%; each can appear
        // at most once.
        if(UnityEngine.Random.value <= 0.15f) events.Add(3); //Trader
        if(UnityEngine.Random.value <= 0.6f) events.Add(4); //Gunner
        if(UnityEngine.Random.value <= 0.5f) events.Add(5); //Military House

        // Random entries are dropped until six remain; the pool holds 9 to 12 entries, so the
        // result is exactly six, which the layout loop below indexes. Example: all three extras
        // drawn gives 12, so six random removals.
        while(events.Count > 6)
            events.RemoveAt(UnityEngine.Random.Range(0, events.Count));

        // Sorting by a fresh random key per element shuffles the order, which decides the map row
        // each event lands in.
        events = events.OrderBy(i => UnityEngine.Random.value).ToList();

        // The gunner (4) has no counter because it needs no prebuilt scene, only a map button.
        int houses = 0, ohouses = 0, zhouses = 0, traders = 0, mhouses = 0;

        for(int i = 0; i < events.Count; i++)
        {
            switch(events[i])
            {
                case 0: houses += 1; break;
                case 1: ohouses += 1; break;
                case 2: zhouses += 1; break;
                case 3: traders += 1; break;
                case 5: mhouses += 1; break;
            }
        }
        // Stock scales with the save's day, and integer Random.Range excludes its upper bound, so
        // on day 5 bullets fall in 50..124 and medkits in 20..41. One to three unowned guns get
        // 60..100 health, and a detail appears with 5% chance.
        if(traders > 0)
        {
            traderItems = new OnlineJSON.OnlineTrader();
            traderItems.blts = UnityEngine.Random.Range(10 * zfhdjson.day, 15 * zfhdjson.day + 50);
            traderItems.food = UnityEngine.Random.Range(8 * zfhdjson.day, 10 * zfhdjson.day + 25);
            traderItems.wtr = UnityEngine.Random.Range(8 * zfhdjson.day, 10 * zfhdjson.day + 25);
            traderItems.wood = UnityEngine.Random.Range(8 * zfhdjson.day, 10 * zfhdjson.day + 30);
            traderItems.stn = UnityEngine.Random.Range(8 * zfhdjson.day, 10 * zfhdjson.day + 30);
            traderItems.mtl = UnityEngine.Random.Range(8 * zfhdjson.day, 10 * zfhdjson.day + 30);
            traderItems.meds = UnityEngine.Random.Range(4 * zfhdjson.day, 6 * zfhdjson.day + 12);
            traderItems.guns = new List<OnlineJSON.OnlineGuns>();
            for(int j = 0, gunCount = UnityEngine.Random.Range(1, 4); j < gunCount; j++)
                traderItems.guns.Add(new OnlineJSON.OnlineGuns { gun = (global::GunsData.GunType)UnityEngine.Random.Range(0, Enum.GetNames(typeof(global::GunsData.GunType)).Length), own = "", hp = UnityEngine.Random.Range(60, 101) });
            if(UnityEngine.Random.value <= 0.05f) traderItems.dtl = 1;
        }
        // A reload destroys the previous house objects before new ones are made.
        if(destroyedHouses != null)
        {
            for(int i = 0; i < destroyedHouses.Count; i++) Destroy(destroyedHouses[i]);
            destroyedHouses.Clear();
        }
        destroyedHouses = new List<GameObject>();
        // Each call appends one house, so indexes 0..houses-1 match the numbers handed to case 0
        // buttons below.
        for(int i = 0; i < houses; i++) GenerateDestroyedHouse();

        if(militaryHouses != null)
        {
            for(int i = 0; i < militaryHouses.Count; i++) Destroy(militaryHouses[i]);
            militaryHouses.Clear();
        }
        militaryHouses = new List<GameObject>();
        for(int i = 0; i < mhouses; i++) GenerateMilitaryHouse();

        // opponents and users are cleared along with onlineHouses to keep the three lists aligned.
        if(onlineHouses != null)
        {
            for(int i = 0; i < onlineHouses.Count; i++) Destroy(onlineHouses[i]);
            onlineHouses.Clear();
            opponents.Clear();
            users.Clear();
        }
        onlineHouses = new List<GameObject>();
        users = new List<OnlineJSON.OnlineUser>();
        opponents = new List<OnlineJSON.ZFHDJSON>();
        for(int i = 0; i < ohouses; i++) GenerateOfflineOpponents();

        // Destroy takes effect at the end of the frame, so the old buttons disappear in the same
        // frame the new ones are added.
        foreach(Transform child in mapContent) Destroy(child.gameObject);
        int oh = 0;
        int m = 0;
        int z = 0;
        // Six rows of six cells: in each row one random cell holds event i and the other five get
        // random trees, giving 36 children in mapContent.
        for(int i = 0; i < 6; i++)
        {
            int random = UnityEngine.Random.Range(0, 6);
            for(int j = 0; j < 6; j++)
            {
                if(j == random)
                {
                    switch(events[i])
                    {
                        case 0:
                            OnlineRaidHouse newhouse = Instantiate(housePrefab, mapContent).GetComponent<OnlineRaidHouse>();
                            newhouse.raid = this;
                            newhouse.houseID = oh;
                            oh++;
                            break;
                        case 1:
                            OnlineRaidHouse newonlinehouse = Instantiate(onlinehousePrefab, mapContent).GetComponent<OnlineRaidHouse>();
                            newonlinehouse.raid = this;
                            newonlinehouse.houseID = m;
                            // users[m].cntr was drawn within the Countries enum range by
                            // GenerateOfflineOpponents, and this indexing relies on countrydata
                            // having an entry for each such value.
                            newonlinehouse.flag.sprite = countriesData.countrydata[users[m].cntr].flag;
                            // The button shows how many people defend that opponent's house.
                            newonlinehouse.people.text = opponents[m].ppl.Count.ToString();
                            m++;
                            break;
                        case 2:
                            OnlineRaidHouse newzombiehouse = Instantiate(zombiecatchhousePrefab, mapContent).GetComponent<OnlineRaidHouse>();
                            newzombiehouse.raid = this;
                            // Catch IDs start at 10, while house IDs here stay below 3, so
                            // CloseCatchZombies can match its button by houseID alone.
                            newzombiehouse.houseID = z + 10;
                            z++;
                            break;
                        case 3:
                            OnlineRaidTrader newtrader = Instantiate(traderPrefab, mapContent).GetComponent<OnlineRaidTrader>();
                            newtrader.raid = this;
                            break;
                        case 4:
                            OnlineRaidTrader newgunner = Instantiate(gunnerPrefab, mapContent).GetComponent<OnlineRaidTrader>();
                            newgunner.raid = this;
                            break;
                        case 5:
                            OnlineRaidHouse newmhouse = Instantiate(mhousePrefab, mapContent).GetComponent<OnlineRaidHouse>();
                            newmhouse.raid = this;
                            newmhouse.isMilitary = true;
                            // At most one military event exists, so its house is always index 0 of
                            // militaryHouses.
                            newmhouse.houseID = 0;
                            break;
                    }
                }
                else Instantiate(treePrefab[UnityEngine.Random.Range(0, treePrefab.Length)], mapContent);
            }
        }
    }

    #endregion
    #region Load Resource

    /// <summary>
    /// Copies bullets, medkits and remaining raid time from the save to the top bar; it is called
    /// after anything changes those values.
    /// </summary>
    public void LoadRes()
    {
        bulletsText.text = zfhdjson.blts.ToString();
        medkitsText.text = zfhdjson.meds.ToString();
        raidtimeText.text = zfhdjson.rdtm.ToString();
    }

    #endregion
    #region Generate Map

    /// <summary>
    /// In-place Fisher–Yates shuffle: slot i swaps with a random slot from i to the end. It
    /// reorders the inspector array itself, so the next call starts from the previous order.
    /// </summary>
    void Shuffle(Sprite[] somesprites)
    {
        for(int i = 0; i < somesprites.Length; i++)
        {
            Sprite temp = somesprites[i];
            int randomIndex = UnityEngine.Random.Range(i, somesprites.Length);
            somesprites[i] = somesprites[randomIndex];
            somesprites[randomIndex] = temp;
        }
    }

    /// <summary>
    /// Builds one destroyed house: sets up the room, prop and graffiti renderers, copies
    /// destroyedHouse, then fills the copy with defending zombies. The renderer setup is finished
    /// before the copy is made.
    /// </summary>
    public void GenerateDestroyedHouse()
    {
        // One to eight rooms; rooms needs at least eight entries for the loops below.
        destroyedRooms = UnityEngine.Random.Range(1, 9);
        for(int i = 0; i < rooms.Length; i++) rooms[i].gameObject.SetActive(false);
        for(int i = 0; i < destroyedRooms; i++) rooms[i].gameObject.SetActive(true);
        Shuffle(roomsL);
        Shuffle(roomsR);
        int indexL = 0;
        int indexR = 0;
        // Slots 0, 2, 5 and 6 take right-hand sprites and 1, 3, 4 and 7 left-hand ones, at most
        // four of each, so roomsR and roomsL each need four sprites; shuffling first gives
        // different picks per house.
        for(int i = 0; i < destroyedRooms; i++)
        {
            switch(i)
            {
                case 0:
                case 2:
                case 5:
                case 6:
                    rooms[i].sprite = roomsR[indexR];
                    indexR++;
                    break;
                case 1:
                case 3:
                case 4:
                case 7:
                    rooms[i].sprite = roomsL[indexL];
                    indexL++;
                    break;
            }
        }
        for(int i = 0; i < props.Length; i++) props[i].gameObject.SetActive(false);
        Shuffle(propsSprites);
        // Room i owns prop slots 2i and 2i+1, each shown with 70% chance; eight rooms use slots
        // 0..15 of props and propsSprites.
        for(int i = 0; i < destroyedRooms; i++)
        {
            if(UnityEngine.Random.value >= 0.3f)
            {
                props[(i * 2)].sprite = propsSprites[(i * 2)];
                props[(i * 2)].gameObject.SetActive(true);
            }
            if(UnityEngine.Random.value >= 0.3f)
            {
                props[(i * 2) + 1].sprite = propsSprites[(i * 2) + 1];
                props[(i * 2) + 1].gameObject.SetActive(true);
            }
        }
        for(int i = 0; i < graffiti.Length; i++) graffiti[i].gameObject.SetActive(false);
        Shuffle(graffitiEN);
        Shuffle(graffitiRU);
        Shuffle(graffitiWW);
        // About 10% of rooms get graffiti: 90% of those use the shuffled set for the current
        // language (RU, or EN for any other) at the room's own index, the rest a random WW sprite.
        // Each piece is tilted by up to about six degrees and given one of three tints.
        for(int i = 0; i < destroyedRooms; i++)
        {
            if(UnityEngine.Random.value <= 0.1f)
            {
                if(UnityEngine.Random.value >= 0.1f)
                {
                    if(Locale.currentLanguage == Locale.Lang.RU) graffiti[i].sprite = graffitiRU[i];
                    else graffiti[i].sprite = graffitiEN[i];
                }
                else
                {
                    graffiti[i].sprite = graffitiWW[UnityEngine.Random.Range(0, graffitiWW.Length)];
                }
                graffiti[i].transform.localRotation = Quaternion.Euler(0,0,UnityEngine.Random.Range(-6.01f, 6.01f));
                switch(UnityEngine.Random.Range(0, 3))
                {
                    case 0: graffiti[i].color = graffitiWhite; break;
                    case 1: graffiti[i].color = graffitiBlack; break;
                    case 2: graffiti[i].color = graffitiRed; break;
                }
                graffiti[i].gameObject.SetActive(true);
            }
        }

        GameObject newhouse = Instantiate(destroyedHouse);
        // One to four zombies per room: three rooms give 3 to 12 zombies.
        int enemies = destroyedRooms * UnityEngine.Random.Range(1, 5);
        int stage = 0;
        float minxpos = 0.0f;
        Vector3 pos = new Vector3();

        for(int i = 0; i < enemies; i++)
        {
            // (rooms + 1) / 2 is integer division done before CeilToInt, so it gives the floor
            // count directly: 1 room → 1, 4 rooms → 2, 5 rooms → 3, 8 rooms → 4. Random.Range(1,
            // count + 1) then picks one of those floors.
            stage = UnityEngine.Random.Range(1, Mathf.CeilToInt((destroyedRooms + 1) / 2) + 1);
            switch(stage)
            {
                case 1:
                    pos.x = UnityEngine.Random.Range(-8.5f, 7.7f);
                    pos.y = UnityEngine.Random.Range(-3.83f, -3.92f);
                    minxpos = -8.5f;
                    break;
                case 2:
                    // A floor whose second room is not built limits x to the half that exists, and
                    // minX follows the same limit.
                    if(destroyedRooms >= 4)
                    {
                        pos.x = UnityEngine.Random.Range(-0.1f, 7.7f);
                        minxpos = -0.1f;
                    }
                    else
                    {
                        pos.x = UnityEngine.Random.Range(3.9f, 7.7f);
                        minxpos = 3.9f;
                    }
                    pos.y = UnityEngine.Random.Range(-2.2f, -2.21f);
                    break;
                case 3:
                    if(destroyedRooms >= 6)
                    {
                        pos.x = UnityEngine.Random.Range(-0.1f, 7.7f);
                        minxpos = -0.1f;
                    }
                    else
                    {
                        pos.x = UnityEngine.Random.Range(-0.1f, 3.8f);
                        minxpos = -0.1f;
                    }
                    pos.y = UnityEngine.Random.Range(-0.63f, -0.64f);
                    break;
                case 4:
                    if(destroyedRooms >= 8)
                    {
                        pos.x = UnityEngine.Random.Range(-0.1f, 7.7f);
                        minxpos = -0.1f;
                    }
                    else
                    {
                        pos.x = UnityEngine.Random.Range(3.9f, 7.7f);
                        minxpos = 3.9f;
                    }
                    pos.y = UnityEngine.Random.Range(0.9f, 1.001f);
                    break;
            }
            // z is a whole number from 2 to 9.
            pos.z = UnityEngine.Random.Range(2, 10);
            OnlineZombieRaid newzombie = Instantiate(zombiePrefab, newhouse.transform).GetComponent<OnlineZombieRaid>();
            newzombie.transform.position = pos;
            newzombie.raid = this;
            // Destroyed-house zombies all start with 60 health.
            newzombie.zhealth = 60;
            newzombie.minX = minxpos;
            // With exactly five rooms every zombie's right limit is 3.8, whatever floor it stands
            // on; otherwise it is 7.7.
            if(destroyedRooms != 5) newzombie.maxX = 7.7f;
            else newzombie.maxX = 3.8f;
            newzombie.isDefender = true;
            // Doubled in size, the same scale applied to defenders and fences elsewhere in this
            // class.
            newzombie.transform.localScale *= 2;
            newzombie.gameObject.SetActive(true);
        }
        destroyedHouses.Add(newhouse);
    }

    /// <summary>
    /// Same layout as GenerateDestroyedHouse with at least two rooms and no graffiti, but with
    /// tougher defenders marked isMilitary.
    /// </summary>
    public void GenerateMilitaryHouse()
    {
        militaryRooms = UnityEngine.Random.Range(2, 9);
        for(int i = 0; i < mrooms.Length; i++) mrooms[i].gameObject.SetActive(false);
        for(int i = 0; i < militaryRooms; i++) mrooms[i].gameObject.SetActive(true);
        Shuffle(mroomsL);
        Shuffle(mroomsR);
        int indexL = 0;
        int indexR = 0;
        for(int i = 0; i < militaryRooms; i++)
        {
            switch(i)
            {
                case 0:
                case 2:
                case 5:
                case 6:
                    mrooms[i].sprite = mroomsR[indexR];
                    indexR++;
                    break;
                case 1:
                case 3:
                case 4:
                case 7:
                    mrooms[i].sprite = mroomsL[indexL];
                    indexL++;
                    break;
            }
        }
        for(int i = 0; i < mprops.Length; i++) mprops[i].gameObject.SetActive(false);
        Shuffle(mpropsSprites);
        for(int i = 0; i < militaryRooms; i++)
        {
            if(UnityEngine.Random.value >= 0.3f)
            {
                mprops[(i * 2)].sprite = mpropsSprites[(i * 2)];
                mprops[(i * 2)].gameObject.SetActive(true);
            }
            if(UnityEngine.Random.value >= 0.3f)
            {
                mprops[(i * 2) + 1].sprite = mpropsSprites[(i * 2) + 1];
                mprops[(i * 2) + 1].gameObject.SetActive(true);
            }
        }
        GameObject newhouse = Instantiate(militaryHouse);
        // Three to five zombies per room: four rooms give 12 to 20.
        int enemies = militaryRooms * UnityEngine.Random.Range(3, 6);
        int stage = 0;
        float minxpos = 0.0f;
        Vector3 pos = new Vector3();
        for(int i = 0; i < enemies; i++)
        {
            stage = UnityEngine.Random.Range(1, Mathf.CeilToInt((militaryRooms + 1) / 2) + 1);
            switch(stage)
            {
                case 1:
                    pos.x = UnityEngine.Random.Range(-8.5f, 7.7f);
                    pos.y = UnityEngine.Random.Range(-3.83f, -3.92f);
                    minxpos = -8.5f;
                    break;
                case 2:
                    if(militaryRooms >= 4)
                    {
                        pos.x = UnityEngine.Random.Range(-0.1f, 7.7f);
                        minxpos = -0.1f;
                    }
                    else
                    {
                        pos.x = UnityEngine.Random.Range(3.9f, 7.7f);
                        minxpos = 3.9f;
                    }
                    pos.y = UnityEngine.Random.Range(-2.2f, -2.21f);
                    break;
                case 3:
                    if(militaryRooms >= 6)
                    {
                        pos.x = UnityEngine.Random.Range(-0.1f, 7.7f);
                        minxpos = -0.1f;
                    }
                    else
                    {
                        pos.x = UnityEngine.Random.Range(-0.1f, 3.8f);
                        minxpos = -0.1f;
                    }
                    pos.y = UnityEngine.Random.Range(-0.63f, -0.64f);
                    break;
                case 4:
                    if(militaryRooms >= 8)
                    {
                        pos.x = UnityEngine.Random.Range(-0.1f, 7.7f);
                        minxpos = -0.1f;
                    }
                    else
                    {
                        pos.x = UnityEngine.Random.Range(3.9f, 7.7f);
                        minxpos = 3.9f;
                    }
                    pos.y = UnityEngine.Random.Range(0.9f, 1.001f);
                    break;
            }
            pos.z = UnityEngine.Random.Range(2, 10);
            OnlineZombieRaid newzombie = Instantiate(zombiePrefab, newhouse.transform).GetComponent<OnlineZombieRaid>();
            newzombie.transform.position = pos;
            newzombie.raid = this;
            // Float Range includes both ends: health 180..360 and damage 120..240, against 60
            // health in a destroyed house.
            newzombie.zhealth = UnityEngine.Random.Range(180f, 360f);
            newzombie.damage = UnityEngine.Random.Range(120f, 240f);
            newzombie.isMilitary = true;
            newzombie.minX = minxpos;
            if(militaryRooms != 5) newzombie.maxX = 7.7f;
            else newzombie.maxX = 3.8f;
            newzombie.isDefender = true;
            newzombie.transform.localScale *= 2;
            newzombie.gameObject.SetActive(true);
        }
        militaryHouses.Add(newhouse);
    }

    /// <summary>
    /// Invents a complete opponent save and user record, appends them to opponents and users, then
    /// builds that house the same way the online path builds a fetched one. Because the new entries
    /// are last, opponents[opponents.Count - 1] is this opponent throughout.
    /// </summary>
    public void GenerateOfflineOpponents()
    {
        OnlineJSON.ZFHDJSON opz = new OnlineJSON.ZFHDJSON();
        OnlineJSON.OnlineUser usr = new OnlineJSON.OnlineUser();
        usr.nick = Names.GenerateName();
        usr.cntr = UnityEngine.Random.Range(0, Enum.GetValues(typeof(CountriesData.Countries)).Length);
        // Invariant culture keeps a dot as decimal separator whatever the device locale.
        usr.indx = UnityEngine.Random.value.ToString("F2", CultureInfo.InvariantCulture.NumberFormat);
        opz.blts = UnityEngine.Random.Range(200, 500);
        opz.food = UnityEngine.Random.Range(10, 50);
        opz.wtr = UnityEngine.Random.Range(10, 50);
        opz.wood = UnityEngine.Random.Range(10, 50);
        opz.stn = UnityEngine.Random.Range(10, 50);
        opz.mtl = UnityEngine.Random.Range(10, 50);
        opz.meds = UnityEngine.Random.Range(5, 20);
        // tls and gen are each 0 or 1 and later switch the verstak and generator objects on or
        // off.
        opz.tls = UnityEngine.Random.Range(0, 2);
        opz.gen = UnityEngine.Random.Range(0, 2);
        opz.rms = UnityEngine.Random.Range(1, 9);
        // Integer division again: rms 1 or 2 → 1 zone, 3 or 4 → 2, 7 or 8 → 4.
        int zones = Mathf.CeilToInt((opz.rms + 1) / 2);
        opz.ppl = new List<OnlineJSON.OnlinePeople>();
        opz.guns = new List<OnlineJSON.OnlineGuns>();
        #region People
        float xpos = 0;
        float ypos = 0;
        // Range(1, rms * 2) excludes its top: one room gives exactly one person, eight rooms give
        // 1 to 15.
        int pplcount = UnityEngine.Random.Range(1, opz.rms * 2);
        for(int j = 0; j < pplcount; j++)
        {
            string personid = OnlineHelpers.GenerateShortID();

            // Zone 1 is the ground row with a wider x range; zones 2 to 4 are the higher rows.
            switch(UnityEngine.Random.Range(1, zones + 1))
            {
                case 1:
                    xpos = UnityEngine.Random.Range(-5.722499f, 7.885f);
                    ypos = -3.795206f;
                    break;
                case 2:
                    xpos = UnityEngine.Random.Range(-0.5596108f, 7.885f);
                    ypos = -2.23369f;
                    break;
                case 3:
                    xpos = UnityEngine.Random.Range(-0.5596108f, 7.885f);
                    ypos = -0.715668f;
                    break;
                case 4:
                    xpos = UnityEngine.Random.Range(-0.5596108f, 7.885f);
                    ypos = 0.8193334f;
                    break;
            }

            // Each stat is 0..10, and lvl is their sum, 0..30.
            int st = UnityEngine.Random.Range(0, 11);
            int hp = UnityEngine.Random.Range(0, 11);
            int lv = UnityEngine.Random.Range(0, 11);
            // Positions are stored as three-decimal invariant strings, the form
            // OnlineHelpers.MakeFloat reads back below.
            opz.ppl.Add(new OnlineJSON.OnlinePeople {name = Names.GenerateName(), skin = UnityEngine.Random.Range(0, 50), id = personid, posx = xpos.ToString("F3", CultureInfo.InvariantCulture.NumberFormat), posy = ypos.ToString("F3", CultureInfo.InvariantCulture.NumberFormat), st = st, hp = hp, lv = lv, lvl = st + hp + lv, exp = 0.0f.ToString("F2", CultureInfo.InvariantCulture.NumberFormat)});
            // Each person gets exactly one gun owned by their id: 10% of the time any gun type,
            // otherwise a Makarov, with health 0..100. The FindIndex by owner below depends on
            // this.
            if(UnityEngine.Random.value <= 0.1f) opz.guns.Add(new OnlineJSON.OnlineGuns { gun = (global::GunsData.GunType)UnityEngine.Random.Range(0, Enum.GetValues(typeof(global::GunsData.GunType)).Length), own = personid, hp = UnityEngine.Random.Range(0, 101) });
            else opz.guns.Add(new OnlineJSON.OnlineGuns { gun = global::GunsData.GunType.Makarov, own = personid, hp = UnityEngine.Random.Range(0, 101) });
        }
        #endregion
        #region Fences
        opz.fncs = new List<OnlineJSON.OnlineFences>();
        // The fence count uses the same range as the people count.
        int fncscount = UnityEngine.Random.Range(1, opz.rms * 2);
        for(int j = 0; j < fncscount; j++)
        {
            switch(UnityEngine.Random.Range(1, zones + 1))
            {
                case 1:
                    xpos = UnityEngine.Random.Range(-5.722499f, 7.885f);
                    ypos = -3.795206f;
                    break;
                case 2:
                    xpos = UnityEngine.Random.Range(-0.5596108f, 7.885f);
                    ypos = -2.23369f;
                    break;
                case 3:
                    xpos = UnityEngine.Random.Range(-0.5596108f, 7.885f);
                    ypos = -0.715668f;
                    break;
                case 4:
                    xpos = UnityEngine.Random.Range(-0.5596108f, 7.885f);
                    ypos = 0.8193334f;
                    break;
            }
            OnlineJSON.FenceType fence = (OnlineJSON.FenceType)UnityEngine.Random.Range(0, Enum.GetValues(typeof(OnlineJSON.FenceType)).Length);
            // Damage comes from the fence type; health is a random float between half and full
            // maximum for that type.
            opz.fncs.Add(new OnlineJSON.OnlineFences { type = fence, dmg = OnlineHelpers.GetFenceDamage(fence).ToString("F1", CultureInfo.InvariantCulture.NumberFormat), hp = UnityEngine.Random.Range(OnlineHelpers.GetMaxHealth(fence) / 2f, OnlineHelpers.GetMaxHealth(fence)).ToString("F1", CultureInfo.InvariantCulture.NumberFormat), posx = xpos.ToString("F3", CultureInfo.InvariantCulture.NumberFormat), posy = ypos.ToString("F3", CultureInfo.InvariantCulture.NumberFormat) });
        }
        #endregion

        opponents.Add(opz);
        users.Add(usr);
        // The shared room, verstak and generator objects are set for this opponent right before
        // onlineHouse is copied.
        for(int i = 0; i < onlinerooms.Length; i++) onlinerooms[i].gameObject.SetActive(false);
        // Needs onlinerooms to hold at least rms entries, up to eight.
        for(int i = 0; i < opz.rms; i++) onlinerooms[i].gameObject.SetActive(true);
        if(opz.tls == 1)
        {
            verstak.SetActive(true);
        }
        else
        {
            verstak.SetActive(false);
        }
        if(opz.gen == 1)
        {
            generator.SetActive(true);
        }
        else
        {
            generator.SetActive(false);
        }
        GameObject newonlinehouse = Instantiate(onlineHouse);
        for(int i = 0; i < opz.ppl.Count; i++)
        {
            OnlineSurvRaid newsurv = Instantiate(survPrefab, newonlinehouse.transform).GetComponent<OnlineSurvRaid>();
            newsurv.skin = opz.ppl[i].skin;
            newsurv.peopleID = opz.ppl[i].id;
            // Relies on the one-gun-per-person rule above, since FindIndex returns -1 when nobody
            // owns a gun.
            newsurv.guntype = opz.guns[opz.guns.FindIndex(x => x.own == newsurv.peopleID)].gun;
            newsurv.ST = opz.ppl[i].st;
            newsurv.HP = opz.ppl[i].hp;
            newsurv.LV = opz.ppl[i].lv;
            newsurv.sortingID = i;
            newsurv.raid = this;
            newsurv.isDefender = true;
            // Each defender is tied to this opponent's save record.
            newsurv.zfhdjson = opponents[opponents.Count - 1];
            newsurv.transform.position = new Vector3(OnlineHelpers.MakeFloat(opz.ppl[i].posx), OnlineHelpers.MakeFloat(opz.ppl[i].posy), -1.0f);
            newsurv.transform.localScale *= 2;
            newsurv.gameObject.SetActive(true);
        }
        for(int i = 0; i < opz.fncs.Count; i++)
        {
            // Maps each fence type to its prefab.
            GameObject fenceinst = null;
            switch(opz.fncs[i].type)
            {
                case OnlineJSON.FenceType.Mina: fenceinst = minaPrefab; break;
                case OnlineJSON.FenceType.Provoloka: fenceinst = provolokaPrefab; break;
                case OnlineJSON.FenceType.WoodWall: fenceinst = woodwallPrefab; break;
                case OnlineJSON.FenceType.StoneWall: fenceinst = stonewallPrefab; break;
                case OnlineJSON.FenceType.MetalWall: fenceinst = metalwallPrefab; break;
                case OnlineJSON.FenceType.ZhbWall: fenceinst = zhbwallPrefab; break;
                case OnlineJSON.FenceType.ElectroWall: fenceinst = electrowallPrefab; break;
                case OnlineJSON.FenceType.Koster: fenceinst = kosterPrefab; break;
                case OnlineJSON.FenceType.Turret: fenceinst = turretPrefab; break;
            }
            OnlineFence newfence = Instantiate(fenceinst, newonlinehouse.transform).GetComponent<OnlineFence>();
            newfence.health = OnlineHelpers.MakeFloat(opz.fncs[i].hp);
            newfence.damage = OnlineHelpers.MakeFloat(opz.fncs[i].dmg);
            // The prefab's own z is kept.
            newfence.transform.position = new Vector3(OnlineHelpers.MakeFloat(opz.fncs[i].posx), OnlineHelpers.MakeFloat(opz.fncs[i].posy), newfence.transform.position.z );
            newfence.transform.localScale *= 2;
            newfence.raid = this;
            newfence.isOnline = true;
            // Electric walls and turrets are given the OnlineGenerator on this controller's
            // generator object.
            if(opz.fncs[i].type == OnlineJSON.FenceType.ElectroWall || opz.fncs[i].type == OnlineJSON.FenceType.Turret) newfence.generator = generator.GetComponent<OnlineGenerator>();
            // Turrets also receive the opponent's save record.
            if(opz.fncs[i].type == OnlineJSON.FenceType.Turret) newfence.SetZFHDJSON(opponents[opponents.Count - 1]);
        }
        onlineHouses.Add(newonlinehouse);
    }

    /// <summary>
    /// Cycles x1 → x2 → x4 → x1 and sets every AudioSource's pitch to the new scale so sound keeps
    /// pace. The cast truncates, and any other value (such as 0 while paused) matches no case and
    /// changes nothing.
    /// </summary>
    public void ChangeSpeed()
    {
        int currentSpeed = (int)Time.timeScale;
        switch(currentSpeed)
        {
            case 1:
                sound.PlayOneShot(click);
                Time.timeScale = 2;
                speedButtonIcon.sprite = iconX2;
                foreach(AudioSource audSrc in FindObjectsOfType(typeof(AudioSource))) audSrc.pitch = Time.timeScale;
                break;
            case 2:
                sound.PlayOneShot(click);
                Time.timeScale = 4;
                speedButtonIcon.sprite = iconX4;
                foreach(AudioSource audSrc in FindObjectsOfType(typeof(AudioSource))) audSrc.pitch = Time.timeScale;
                break;
            case 4:
                sound.PlayOneShot(click);
                Time.timeScale = 1;
                speedButtonIcon.sprite = iconX1;
                foreach(AudioSource audSrc in FindObjectsOfType(typeof(AudioSource))) audSrc.pitch = Time.timeScale;
                break;
        }
    }

    /// <summary>
    /// Back to x1 speed and pitch; called after every fight result and when leaving the pause menu.
    /// </summary>
    public void DefaultSpeed()
    {
        Time.timeScale = 1;
        speedButtonIcon.sprite = iconX1;
        foreach(AudioSource audSrc in FindObjectsOfType(typeof(AudioSource))) audSrc.pitch = Time.timeScale;
    }

    /// <summary>
    /// Leaves for the home scene. Online, it hands the save to the Loader and uploads it before
    /// loading; offline, it writes the file and shows an ad half the time unless CheckNoAds reports
    /// ads are off.
    /// </summary>
    public void GoHome()
    {
        sound.PlayOneShot(click);
        if(!offlineMode)
        {
            loader.leveltype = Loader.LevelType.OnlineHome;
            loader.SetZFHDJSON(zfhdjson);
            StartCoroutine(DataSaveWithLoading());
        }
        else
        {
            loader.leveltype = Loader.LevelType.OfflineHome;
            json.Save();
            if(!loader.CheckNoAds()) if(UnityEngine.Random.value >= 0.5f) ads.ShowAds();
            SceneManager.LoadScene("Loading");
        }
    }

    public void WarningOpen(string message)
    {
        warningText.text = message;
        warningPanel.SetActive(true);
    }

    public void WarningClose()
    {
        sound.PlayOneShot(click);
        warningPanel.SetActive(false);
    }

    /// <summary>
    /// timeScale 0 freezes Time.time, so Update's fight checks and weather timers stop while
    /// paused. Slider values come from PlayerPrefs, which returns 0 for a missing key.
    /// </summary>
    public void PauseOpen()
    {
        sound.PlayOneShot(click);
        Time.timeScale = 0;
        musicSlider.value = PlayerPrefs.GetFloat("MusicVol");
        sfxSlider.value = PlayerPrefs.GetFloat("SFXVol");
        pausePanel.SetActive(true);
    }

    /// <summary>
    /// Both the next line and DefaultSpeed set x1, so a raid running at x2 or x4 resumes at x1.
    /// Volumes are stored and written to disk.
    /// </summary>
    public void PauseClose()
    {
        sound.PlayOneShot(click);
        Time.timeScale = 1;
        DefaultSpeed();
        PlayerPrefs.SetFloat("MusicVol", musicSlider.value);
        PlayerPrefs.SetFloat("SFXVol", sfxSlider.value);
        PlayerPrefs.Save();
        pausePanel.SetActive(false);
    }

    /// <summary>
    /// Slider value v becomes 20·log10(v²) decibels: v = 0.5 gives about -12 dB, v = 1 gives 0. At
    /// v = 0 the log is negative infinity, so -80 is used instead.
    /// </summary>
    public void VolumeMusic()
    {
        float vol = 20 * Mathf.Log10(musicSlider.value * musicSlider.value);
        if(float.IsInfinity(vol)) vol = -80;
        musicMixer.SetFloat("Vol", vol);
    }

    /// <summary>
    /// Same conversion for the effects mixer.
    /// </summary>
    public void VolumeSFX()
    {
        float vol = 20 * Mathf.Log10(sfxSlider.value * sfxSlider.value);
        if(float.IsInfinity(vol)) vol = -80;
        sfxMixer.SetFloat("Vol", vol);
    }

    public void QuitOpen()
    {
        sound.PlayOneShot(click);
        quitPanel.SetActive(true);
    }

    /// <summary>
    /// Clears the Loader's save and heads for the main menu; online, zfhdjson is still uploaded
    /// first through DataSaveWithLoading.
    /// </summary>
    public void QuitYes()
    {
        sound.PlayOneShot(click);
        Time.timeScale = 1;
        loader.SetZFHDJSON(null);
        loader.leveltype = Loader.LevelType.MM;
        if(!offlineMode)
        {
            StartCoroutine(DataSaveWithLoading());
        }
        else
        {
            json.Save();
            if(!loader.CheckNoAds()) if(UnityEngine.Random.value >= 0.5f) ads.ShowAds();
            SceneManager.LoadScene("Loading");
        }
    }

    public void QuitNo()
    {
        sound.PlayOneShot(click);
        quitPanel.SetActive(false);
    }

    public void ReloadMap()
    {
        sound.PlayOneShot(click);
        reloadaskPanel.SetActive(true);
    }

    /// <summary>
    /// A map reload costs a rewarded ad; when none is available a warning is shown instead.
    /// </summary>
    public void ReloadYes()
    {
        sound.PlayOneShot(click);
        reloadaskPanel.SetActive(false);
        if(!ads.HaveReward()) WarningOpen(Locale.GetDescription("nohaveads"));
        else ads.ShowReward();
    }

    public void ReloadNo()
    {
        sound.PlayOneShot(click);
        reloadaskPanel.SetActive(false);
    }

    /// <summary>
    /// Regenerates the map; the online path passes false so the rating is not fetched again.
    /// </summary>
    public void ReloadMapComplete()
    {
        if(!offlineMode)
            StartCoroutine(GenerateOnlineMap(false));
        else
            GenerateOfflineMap();
    }

    /// <summary>
    /// Opens a destroyed (isM false) or military house by its index, remembers it in currentHouse
    /// and isMilitary for the attack, and hides the map. The flag and name line is hidden because
    /// they belong to online houses.
    /// </summary>
    public void ShowHouse(int houseID, bool isM)
    {
        sound.PlayOneShot(click);
        isOnline = false;
        onlineFlag.gameObject.SetActive(false);
        onlineInfo.gameObject.SetActive(false);
        currentHouse = houseID;
        isMilitary = isM;
        if(!isMilitary) destroyedHouses[houseID].SetActive(true);
        else militaryHouses[houseID].SetActive(true);
        mapPanel.SetActive(false);
        attackButton.enabled = true;
    }

    /// <summary>
    /// Opens another player's house; the flag and country name appear only when the stored country
    /// index is in range, otherwise only the nickname is shown.
    /// </summary>
    public void ShowOnlineHouse(int houseID)
    {
        sound.PlayOneShot(click);
        isOnline = true;
        onlineFlag.gameObject.SetActive(true);
        onlineInfo.gameObject.SetActive(true);
        if(HasCountry(users[houseID].cntr))
        {
            onlineFlag.sprite = countriesData.countrydata[users[houseID].cntr].flag;
            onlineInfo.text = users[houseID].nick + " (" + countriesData.countrydata[users[houseID].cntr].name + ")";
        }
        else
        {
            onlineFlag.gameObject.SetActive(false);
            onlineInfo.text = users[houseID].nick;
        }
        currentHouse = houseID;
        onlineHouses[houseID].SetActive(true);
        mapPanel.SetActive(false);
        attackButton.enabled = true;
    }

    #endregion
    #region Attack

    /// <summary>
    /// Needs raid time left. It lists one row per own person in ppl order, then, for online houses
    /// only, one row per own zombie. AttackStart maps row i &lt; ppl.Count to person i and the rest
    /// to zmbs[i - ppl.Count], so both orders must stay in step.
    /// </summary>
    public void AttackOpen()
    {
        sound.PlayOneShot(click);
        if(zfhdjson.rdtm > 0)
        {
            // Old rows are destroyed at the end of the frame, before AttackStart can run from a
            // later click.
            foreach(Transform child in attackContent) Destroy(child.gameObject);
            for(int i = 0; i < zfhdjson.ppl.Count; i++)
            {
                OnlineRaidItem newitem = Instantiate(attackPrefab, attackContent).GetComponent<OnlineRaidItem>();
                newitem.peopleHead.sprite = peopleData.head[zfhdjson.ppl[i].skin];
                newitem.peopleName.text = zfhdjson.ppl[i].name;

                // Every person is expected to own a gun entry, since FindIndex returns -1
                // otherwise.
                int index = zfhdjson.guns.FindIndex(x => x.own == zfhdjson.ppl[i].id);
                GunsData.GunType attackergun = zfhdjson.guns[index].gun;
                int indexg = gunsData.gunspecs.FindIndex(x => x.type == attackergun);
                // Gun health is colour-coded by OnlineHelpers.GunHPColor and shown clamped to
                // 0..100.
                newitem.gunName.text = Helpers.GetGunName(attackergun) + " (<color=" + OnlineHelpers.GunHPColor(zfhdjson.guns[index].hp) + ">" + Mathf.Clamp(zfhdjson.guns[index].hp, 0, 100) + "%</color>)";
                newitem.gunPic.sprite = gunsData.gunspecs[indexg].icon;

            }
            if(isOnline)
            {
                for(int i = 0; i < zfhdjson.zmbs.Count; i++)
                {
                    OnlineRaidItem newitem = Instantiate(attackPrefab, attackContent).GetComponent<OnlineRaidItem>();
                    newitem.peopleHead.sprite = zombieData.head[zfhdjson.zmbs[i].skin];
                    newitem.peopleName.text = Locale.GetDescription("ozombie") + " " + Locale.GetDescription("lvl") + " " + zfhdjson.zmbs[i].lvl.ToString();
                    newitem.gunName.enabled = false;
                    newitem.gunPic.enabled = false;
                }
            }
            attackPanel.SetActive(true);
        }
        else WarningOpen(Locale.GetDescription("oraidnotime"));
    }

    public void AttackClose()
    {
        sound.PlayOneShot(click);
        attackPanel.SetActive(false);
    }

    public void AttackTakeAll()
    {
        sound.PlayOneShot(click);
        foreach(Transform child in attackContent) child.GetComponent<OnlineRaidItem>().check.isOn = true;
    }

    /// <summary>
    /// Begins the fight: records the defender count and the bullet and medkit totals, resets the
    /// loss lists, and spawns each checked unit at the left edge. Raid time is spent only when at
    /// least one row was checked.
    /// </summary>
    public void AttackStart()
    {
        sound.PlayOneShot(click);
        enemies = GameObject.FindGameObjectsWithTag("Enemy");
        totalEnemies = enemies.Length;
        startBullets = zfhdjson.blts;
        startMedkits = zfhdjson.meds;
        lostPeople = new List<OnlineJSON.OnlinePeople>();
        lostZombies = new List<OnlineJSON.OnlineZZ>();
        delayesAttackers = new List<GameObject>();
        // Counts every checked row, people and zombies alike.
        int attackedquan = 0;
        // GetComponentsInChildren returns rows in hierarchy order, which is the creation order
        // from AttackOpen.
        OnlineRaidItem[] items = attackContent.GetComponentsInChildren<OnlineRaidItem>();
        for(int i = 0; i < items.Length; i++)
        {
            if(items[i].check.isOn)
            {
                attackedquan++;
                if(i < zfhdjson.ppl.Count)
                {
                    // Attackers enter between x -15.5 and -12.5 on the ground row.
                    OnlineSurvRaid newsurv = Instantiate(survPrefab, new Vector3(UnityEngine.Random.Range(-15.5f, -12.5f), UnityEngine.Random.Range(-3.83f, -3.92f), -1.0f), Quaternion.identity).GetComponent<OnlineSurvRaid>();
                    newsurv.skin = zfhdjson.ppl[i].skin;
                    newsurv.peopleID = zfhdjson.ppl[i].id;
                    newsurv.guntype = zfhdjson.guns[zfhdjson.guns.FindIndex(x => x.own == newsurv.peopleID)].gun;
                    newsurv.ST = zfhdjson.ppl[i].st;
                    newsurv.HP = zfhdjson.ppl[i].hp;
                    newsurv.LV = zfhdjson.ppl[i].lv;
                    newsurv.sortingID = i;
                    newsurv.raid = this;
                    newsurv.zfhdjson = zfhdjson;
                    newsurv.isOnline = isOnline;
                    // Offline survivors go in at once; online ones wait inactive in
                    // delayesAttackers.
                    if(!isOnline) newsurv.gameObject.SetActive(true);
                    else delayesAttackers.Add(newsurv.gameObject);
                }
                else
                {
                    // Zombie rows follow the person rows, so subtracting ppl.Count gives the zmbs
                    // index.
                    int index = i - zfhdjson.ppl.Count;
                    OnlineZombieRaid newzombie = Instantiate(zombiePrefab, new Vector3(UnityEngine.Random.Range(-15.5f, -12.5f), UnityEngine.Random.Range(-3.83f, -3.92f), UnityEngine.Random.Range(2, 10)), Quaternion.identity).GetComponent<OnlineZombieRaid>();
                    newzombie.raid = this;
                    newzombie.skin = zfhdjson.zmbs[index].skin;
                    // Zombie health is stored as a string and parsed with MakeFloat.
                    newzombie.zhealth = OnlineHelpers.MakeFloat(zfhdjson.zmbs[index].hp);
                    // Damage grows by 15 per level above 1: level 1 hits for 50, level 5 for 110.
                    newzombie.damage = 50 + (zfhdjson.zmbs[index].lvl - 1) * 15;
                    newzombie.zombieID = zfhdjson.zmbs[index].id;
                    newzombie.isDefender = false;
                    newzombie.gameObject.SetActive(true);
                }
            }
        }
        if(attackedquan > 0)
        {
            // One unit of raid time is spent per attack.
            zfhdjson.rdtm--;
            isAttack = true;
            attackPanel.SetActive(false);
            attackButton.enabled = false;
            if(isOnline)
            {
                // More checked rows than held survivors means zombies were sent, and then the
                // survivors enter 15 seconds later; otherwise they enter at once. Example: 3
                // survivors and 2 zombies give 5 > 3, so entry is delayed.
                if(attackedquan > delayesAttackers.Count) delayedAttack = StartCoroutine(DelayedAttack());
                else InstantAttack();
            }
        }
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so at x4 speed the 15 seconds pass in under four real
    /// seconds.
    /// </summary>
    IEnumerator DelayedAttack()
    {
        isDelayed = true;
        yield return new WaitForSeconds(15);
        for(int i = 0; i < delayesAttackers.Count; i++) delayesAttackers[i].SetActive(true);
        isDelayed = false;
    }

    /// <summary>
    /// Releases the held survivors at once; used when no zombies lead the attack.
    /// </summary>
    void InstantAttack()
    {
        for(int i = 0; i < delayesAttackers.Count; i++) delayesAttackers[i].SetActive(true);
    }
    /// <summary>
    /// After an online win with more than one gun in the opponent's save, clears the field
    /// (settling surviving zombies first), returns to the map and shows a picker with one toggle
    /// per gun, the first preselected. Otherwise it takes index 0 and calls AttackEnd directly.
    /// </summary>
    void OpenAwardGun()
    {
        if(opponents[currentHouse].guns.Count > 1)
        {
            GameObject[] defenders = GameObject.FindGameObjectsWithTag("Surv");
            for(int i = 0; i < defenders.Length; i++)
            {
                if(defenders[i].GetComponent<OnlineZombieRaid>())
                {
                    OnlineZombieRaid myzombie = defenders[i].GetComponent<OnlineZombieRaid>();
                    int myIndex = zfhdjson.zmbs.FindIndex(x => x.id == myzombie.zombieID);
                    // Health moves halfway back toward the saved value: saved 200, now 100 → 150.
                    // The level is then round((hp - 50) / 25 + 1) held to 1..100, so 150 gives
                    // level 5.
                    myzombie.zhealth += (OnlineHelpers.MakeFloat(zfhdjson.zmbs[myIndex].hp) - myzombie.zhealth) / 2;
                    zfhdjson.zmbs[myIndex].hp = myzombie.zhealth.ToString("F1", CultureInfo.InvariantCulture.NumberFormat);
                    zfhdjson.zmbs[myIndex].lvl = Mathf.Clamp(Mathf.RoundToInt((myzombie.zhealth - 50) / 25 + 1), 1, 100);
                }
                Destroy(defenders[i]);
            }
            DefaultSpeed();
            mapPanel.SetActive(true);
            foreach(Transform child in awardgunContent) Destroy(child.gameObject);
            for(int i = 0; i < opponents[currentHouse].guns.Count; i++)
            {
                global::GunsData.GunType awardgun = opponents[currentHouse].guns[i].gun;
                OnlineRaidAwardItem newitem = Instantiate(awardgunPrefab, awardgunContent).GetComponent<OnlineRaidAwardItem>();
                newitem.count.text = Helpers.GetGunName(awardgun) + " (<color=" + OnlineHelpers.GunHPColor(opponents[currentHouse].guns[i].hp) + ">" + Mathf.Clamp(opponents[currentHouse].guns[i].hp, 0, 100) + "%</color>)";
                newitem.icon.sprite = gunsData.gunspecs[gunsData.gunspecs.FindIndex(x => x.type == awardgun)].icon;
                newitem.gunname = Helpers.GetGunName(awardgun);
                newitem.gunHP = opponents[currentHouse].guns[i].hp;
                newitem.raid = this;
                newitem.check.group = awardgunGroup;
                if(i == 0) newitem.check.isOn = true;
            }
            awardgunPanel.SetActive(true);
        }
        else
        {
            awardgunIndex = 0;
            AttackEnd(true);
        }
    }

    /// <summary>
    /// Takes the index of the checked toggle, which matches the gun order in
    /// opponents[currentHouse].guns; with none checked, awardgunIndex keeps its old value.
    /// </summary>
    public void CloseAwardGun()
    {
        sound.PlayOneShot(click);
        OnlineRaidAwardItem[] items = awardgunContent.GetComponentsInChildren<OnlineRaidAwardItem>();
        for(int i = 0; i < items.Length; i++)
        {
            if(items[i].check.isOn)
            {
                awardgunIndex = i;
                break;
            }
        }
        awardgunPanel.SetActive(false);
        AttackEnd(true);
    }

    /// <summary>
    /// Settles a finished raid: clears the player's units, hides the house, disables its map button
    /// and lists losses. On a win it rolls rewards into the save, and a loss that leaves no people
    /// calls GameOver. It ends by refreshing the bar, saving offline and showing the award panel.
    /// </summary>
    void AttackEnd(bool isWin)
    {
        isAttack = false;
        // Every Surv-tagged object is removed. Any that has an OnlineZombieRaid is first looked up
        // in zmbs by zombieID and given the halfway heal and level recompute, written back as a
        // one-decimal invariant string.
        GameObject[] defenders = GameObject.FindGameObjectsWithTag("Surv");
        for(int i = 0; i < defenders.Length; i++)
        {
            if(defenders[i].GetComponent<OnlineZombieRaid>())
            {
                OnlineZombieRaid myzombie = defenders[i].GetComponent<OnlineZombieRaid>();
                int myIndex = zfhdjson.zmbs.FindIndex(x => x.id == myzombie.zombieID);
                myzombie.zhealth += (OnlineHelpers.MakeFloat(zfhdjson.zmbs[myIndex].hp) - myzombie.zhealth) / 2;
                zfhdjson.zmbs[myIndex].hp = myzombie.zhealth.ToString("F1", CultureInfo.InvariantCulture.NumberFormat);
                zfhdjson.zmbs[myIndex].lvl = Mathf.Clamp(Mathf.RoundToInt((myzombie.zhealth - 50) / 25 + 1), 1, 100);
            }
            Destroy(defenders[i]);
        }
        // The house is only hidden; its list keeps it until the map is regenerated.
        if(!isOnline)
        {
            if(!isMilitary) destroyedHouses[currentHouse].SetActive(false);
            else militaryHouses[currentHouse].SetActive(false);
        }
        else onlineHouses[currentHouse].SetActive(false);

        // The button match needs houseID together with isOnline and isMilitary, since destroyed,
        // online and military houses all number from 0.
        foreach(Transform child in mapContent)
        {
            OnlineRaidHouse mapButton = child.GetComponent<OnlineRaidHouse>();
            if(mapButton && (mapButton.houseID == currentHouse && mapButton.isOnline == isOnline && mapButton.isMilitary == isMilitary))
            {
                mapButton.DisableEvent();
                break;
            }
        }
        DefaultSpeed();
        mapPanel.SetActive(true);

        // Both award lists are emptied before this raid's losses and gains are added.
        foreach(Transform child in lostContent) Destroy(child.gameObject);
        foreach(Transform child in foundContent) Destroy(child.gameObject);
        OnlineRaidAwardItem newitem = null;

        // The shown number is what was spent: 120 at the start and 95 now shows 25.
        if(startBullets != zfhdjson.blts)
        {
            newitem = Instantiate(awardPrefab, lostContent).GetComponent<OnlineRaidAwardItem>();
            newitem.count.text = Locale.GetDescription("eventbullets") + " (" + (startBullets - zfhdjson.blts).ToString() + ")";
            newitem.icon.sprite = bulletsIcon;
        }

        if(startMedkits != zfhdjson.meds)
        {
            newitem = Instantiate(awardPrefab, lostContent).GetComponent<OnlineRaidAwardItem>();
            newitem.count.text = Locale.GetDescription("eventmedkits") + " (" + (startMedkits - zfhdjson.meds).ToString() + ")";
            newitem.icon.sprite = medkitsIcon;
        }

        if(lostPeople.Count > 0)
        {
            for(int i = 0; i < lostPeople.Count; i++)
            {
                newitem = Instantiate(awardPrefab, lostContent).GetComponent<OnlineRaidAwardItem>();
                newitem.count.text = lostPeople[i].name + " (1)";
                newitem.icon.sprite = peopleData.head[lostPeople[i].skin];
            }
        }

        // With no people left, their guns are listed as lost and removed; otherwise the guns stay
        // in the save with the owner cleared, which makes ChangeOpen offer them as free guns.
        if(zfhdjson.ppl.Count == 0)
        {
            for(int i = 0; i < lostPeople.Count; i++)
            {
                int index = zfhdjson.guns.FindIndex(x => x.own == lostPeople[i].id);
                global::GunsData.GunType lostgun = zfhdjson.guns[index].gun;
                int indexg = gunsData.gunspecs.FindIndex(x => x.type == lostgun);
                newitem = Instantiate(awardPrefab, lostContent).GetComponent<OnlineRaidAwardItem>();
                newitem.count.text = Helpers.GetGunName(lostgun) + " (<color=" + OnlineHelpers.GunHPColor(zfhdjson.guns[index].hp) + ">" + Mathf.Clamp(zfhdjson.guns[index].hp, 0, 100) + "%</color>)";
                newitem.icon.sprite = gunsData.gunspecs[indexg].icon;
                zfhdjson.guns.RemoveAt(index);
            }
        }
        else
        {
            for(int i = 0; i < lostPeople.Count; i++)
            {
                zfhdjson.guns[zfhdjson.guns.FindIndex(x => x.own == lostPeople[i].id)].own = "";
            }
        }

        // Lost zombies are only listed here; this method does not remove them from zmbs.
        if(lostZombies.Count > 0)
        {
            for(int i = 0; i < lostZombies.Count; i++)
            {
                newitem = Instantiate(awardPrefab, lostContent).GetComponent<OnlineRaidAwardItem>();
                newitem.count.text = Locale.GetDescription("ozombie") + " (" + Locale.GetDescription("lvl") + " " + lostZombies[i].lvl + ")";
                newitem.icon.sprite = zombieData.head[lostZombies[i].skin];
            }
        }

        if(isWin)
        {
            int awardbullets = 0;
            int awardfood = 0;
            int awardwater = 0;
            int awardwood = 0;
            int awardstone = 0;
            int awardmetal = 0;
            int awardmedkits = 0;
            int awarddetails = 0;
            int awardtickets = 0;

            // Offline-scene rewards depend on totalEnemies (n). A destroyed house with n = 12
            // gives bullets 8..71, food, water and medkits 0..3 each, wood, stone and metal 1..5
            // each, and a 7% chance of a detail.
            if(!isOnline)
            {
                if(!isMilitary) //not online
                {
                    awardbullets = UnityEngine.Random.Range(Mathf.RoundToInt(totalEnemies / 1.5f), totalEnemies * 6);
                    awardfood = UnityEngine.Random.Range(0, Mathf.RoundToInt(totalEnemies / 3f));
                    awardwater = UnityEngine.Random.Range(0, Mathf.RoundToInt(totalEnemies / 3f));
                    awardwood = UnityEngine.Random.Range(1, Mathf.RoundToInt(totalEnemies / 2f));
                    awardstone = UnityEngine.Random.Range(1, Mathf.RoundToInt(totalEnemies / 2f));
                    awardmetal = UnityEngine.Random.Range(1, Mathf.RoundToInt(totalEnemies / 2f));
                    awardmedkits = UnityEngine.Random.Range(0, Mathf.RoundToInt(totalEnemies / 3f));
                    if(UnityEngine.Random.value <= 0.07f) awarddetails = 1;
                }
                else //military
                {
                    // Military with n = 20 gives bullets 200..479, medkits 10..19 and a 25% chance
                    // of a detail; round(20/6) = 3 guns (held to 1..7) at 75..99 health are added
                    // to the save unowned.
                    awardbullets = UnityEngine.Random.Range(totalEnemies * 10, totalEnemies * 24);
                    awardmedkits = UnityEngine.Random.Range(Mathf.RoundToInt(totalEnemies / 2f), totalEnemies);
                    if(UnityEngine.Random.value <= 0.25f) awarddetails = 1;
                    int guncount = Mathf.Clamp(Mathf.RoundToInt(totalEnemies / 6f), 1, 7);
                    for(int i = 0; i < guncount; i++)
                    {
                        global::GunsData.GunType awardgun = (global::GunsData.GunType)UnityEngine.Random.Range(0, Enum.GetNames(typeof(global::GunsData.GunType)).Length);
                        int gunhp = UnityEngine.Random.Range(75, 100);
                        OnlineRaidAwardItem newgun = Instantiate(awardPrefab, foundContent).GetComponent<OnlineRaidAwardItem>();
                        newgun.count.text = Helpers.GetGunName(awardgun) + " (<color=" + OnlineHelpers.GunHPColor(gunhp) + ">" + Mathf.Clamp(gunhp, 0, 100) + "%</color>)";
                        newgun.icon.sprite = gunsData.gunspecs[gunsData.gunspecs.FindIndex(x => x.type == awardgun)].icon;
                        zfhdjson.guns.Add(new OnlineJSON.OnlineGuns { gun = awardgun, own = "", hp = gunhp });
                    }
                }
            }
            else
            {
                // Online wins take between about 10% and 20% of each opponent resource, capped per
                // own person. Example: 400 bullets × 0.15 = 60, under the 100 cap for one person.
                float awardcoefficient = UnityEngine.Random.Range(0.101f, 0.201f);
                awardbullets = Mathf.Clamp(Mathf.RoundToInt(opponents[currentHouse].blts * awardcoefficient), 0, zfhdjson.ppl.Count * 100);
                awardfood = Mathf.Clamp(Mathf.RoundToInt(opponents[currentHouse].food * awardcoefficient), 0, zfhdjson.ppl.Count * 25);
                awardwater = Mathf.Clamp(Mathf.RoundToInt(opponents[currentHouse].wtr * awardcoefficient), 0, zfhdjson.ppl.Count * 25);
                awardwood = Mathf.Clamp(Mathf.RoundToInt(opponents[currentHouse].wood * awardcoefficient), 0, zfhdjson.ppl.Count * 30);
                awardstone = Mathf.Clamp(Mathf.RoundToInt(opponents[currentHouse].stn * awardcoefficient), 0, zfhdjson.ppl.Count * 30);
                awardmetal = Mathf.Clamp(Mathf.RoundToInt(opponents[currentHouse].mtl * awardcoefficient), 0, zfhdjson.ppl.Count * 30);
                awardmedkits = Mathf.Clamp(Mathf.RoundToInt(opponents[currentHouse].meds * awardcoefficient), 0, zfhdjson.ppl.Count * 10);
                // A copy of the chosen gun goes into the save unowned; the opponent's record is
                // not changed here.
                global::GunsData.GunType awardgun = opponents[currentHouse].guns[awardgunIndex].gun;
                newitem = Instantiate(awardPrefab, foundContent).GetComponent<OnlineRaidAwardItem>();
                newitem.count.text = Helpers.GetGunName(awardgun) + " (<color=" + OnlineHelpers.GunHPColor(opponents[currentHouse].guns[awardgunIndex].hp) + ">" + Mathf.Clamp(opponents[currentHouse].guns[awardgunIndex].hp, 0, 100) + "%</color>)";
                newitem.icon.sprite = gunsData.gunspecs[gunsData.gunspecs.FindIndex(x => x.type == awardgun)].icon;
                zfhdjson.guns.Add(new OnlineJSON.OnlineGuns { gun = awardgun, own = "", hp = opponents[currentHouse].guns[awardgunIndex].hp });
                if(UnityEngine.Random.value <= 0.07f) awarddetails = 1;
                // The rating rises by the square of the defender count: 6 defenders add 36.
                if(!offlineMode)
                    if(isOnline) myData.sc += Mathf.RoundToInt(Mathf.Pow(totalEnemies, 2));
            }
            // Any win has a 7% chance of one ticket.
            if(UnityEngine.Random.value <= 0.07f) awardtickets = 1;
            if(awardtickets > 0)
            {
                newitem = Instantiate(awardPrefab, foundContent).GetComponent<OnlineRaidAwardItem>();
                newitem.count.text = Locale.GetDescription("olottotic") + " (" + awardtickets.ToString() + ")";
                newitem.icon.sprite = ticketsIcon;
                zfhdjson.tic += awardtickets;
            }
            if(awarddetails > 0)
            {
                newitem = Instantiate(awardPrefab, foundContent).GetComponent<OnlineRaidAwardItem>();
                newitem.count.text = Locale.GetDescription("odetails") + " (" + awarddetails.ToString() + ")";
                newitem.icon.sprite = detailsIcon;
                zfhdjson.dtl += awarddetails;
            }
            // Each nonzero reward is both shown in the found list and added to the save.
            if(awardbullets > 0)
            {
                newitem = Instantiate(awardPrefab, foundContent).GetComponent<OnlineRaidAwardItem>();
                newitem.count.text = Locale.GetDescription("eventbullets") + " (" + awardbullets.ToString() + ")";
                newitem.icon.sprite = bulletsIcon;
                zfhdjson.blts += awardbullets;
            }
            if(awardfood > 0)
            {
                newitem = Instantiate(awardPrefab, foundContent).GetComponent<OnlineRaidAwardItem>();
                newitem.count.text = Locale.GetDescription("eventfood") + " (" + awardfood.ToString() + ")";
                newitem.icon.sprite = foodIcon;
                zfhdjson.food += awardfood;
            }
            if(awardwater > 0)
            {
                newitem = Instantiate(awardPrefab, foundContent).GetComponent<OnlineRaidAwardItem>();
                newitem.count.text = Locale.GetDescription("eventwater") + " (" + awardwater.ToString() + ")";
                newitem.icon.sprite = waterIcon;
                zfhdjson.wtr += awardwater;
            }
            if(awardwood > 0)
            {
                newitem = Instantiate(awardPrefab, foundContent).GetComponent<OnlineRaidAwardItem>();
                newitem.count.text = Locale.GetDescription("eventwood") + " (" + awardwood.ToString() + ")";
                newitem.icon.sprite = woodIcon;
                zfhdjson.wood += awardwood;
            }
            if(awardstone > 0)
            {
                newitem = Instantiate(awardPrefab, foundContent).GetComponent<OnlineRaidAwardItem>();
                newitem.count.text = Locale.GetDescription("eventstone") + " (" + awardstone.ToString() + ")";
                newitem.icon.sprite = stoneIcon;
                zfhdjson.stn += awardstone;
            }
            if(awardmetal > 0)
            {
                newitem = Instantiate(awardPrefab, foundContent).GetComponent<OnlineRaidAwardItem>();
                newitem.count.text = Locale.GetDescription("eventmetal") + " (" + awardmetal.ToString() + ")";
                newitem.icon.sprite = metalIcon;
                zfhdjson.mtl += awardmetal;
            }
            if(awardmedkits > 0)
            {
                newitem = Instantiate(awardPrefab, foundContent).GetComponent<OnlineRaidAwardItem>();
                newitem.count.text = Locale.GetDescription("eventmedkits") + " (" + awardmedkits.ToString() + ")";
                newitem.icon.sprite = medkitsIcon;
                zfhdjson.meds += awardmedkits;
            }
        }
        else if(zfhdjson.ppl.Count == 0) GameOver();

        LoadRes();
        if(offlineMode) json.Save();
        awardPanel.SetActive(true);
    }

    public void AwardOK()
    {
        sound.PlayOneShot(click);
        awardPanel.SetActive(false);
    }

    /// <summary>
    /// Leaves the current house. Outside a fight it only hides the house and returns to the map,
    /// leaving its button enabled. During a fight it stops every coroutine on this component,
    /// including any DelayedAttack and any rain fade in progress, and ends the raid as a loss.
    /// </summary>
    public void Runaway()
    {
        sound.PlayOneShot(click);

        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Surv");
        // Destroy is deferred to the end of the frame, so AttackEnd below still finds these
        // Surv-tagged objects and settles their zombies.
        foreach(GameObject enemy in enemies) Destroy(enemy);

        if(!isOnline)
        {
            if(!isMilitary) destroyedHouses[currentHouse].SetActive(false);
            else militaryHouses[currentHouse].SetActive(false);
        }
        else onlineHouses[currentHouse].SetActive(false);

        if(isAttack)
        {
            StopAllCoroutines();
            isDelayed = false;
            isAttack = false;
            AttackEnd(false);
            foreach(Transform child in mapContent)
            {
                OnlineRaidHouse mapButton = child.GetComponent<OnlineRaidHouse>();
                if(mapButton && (mapButton.houseID == currentHouse && mapButton.isOnline == isOnline && mapButton.isMilitary == isMilitary))
                {
                    mapButton.DisableEvent();
                    break;
                }
            }
            LoadRes();
        }
        mapPanel.SetActive(true);
        DefaultSpeed();
    }

    #endregion
    #region Catch Zombies
    /// <summary>
    /// Starts a catch at a zombie-catch event. It needs raid time, zgn above 0, and zmbs below zgn
    /// × 20 (zgn 2 allows 40). It then spawns 8 to 24 catchable zombies on the ground row, spends
    /// raid time, starts an empty catch list and enables the scope. isOnline is cleared so the
    /// button match in CloseCatchZombies works.
    /// </summary>
    public void CatchZombies(int houseID)
    {
        sound.PlayOneShot(click);
        if(zfhdjson.rdtm > 0)
        {
            if(zfhdjson.zgn > 0)
            {
                if(zfhdjson.zmbs.Count < zfhdjson.zgn * 20)
                {
                    currentHouse = houseID;
                    isOnline = false;
                    int quan = UnityEngine.Random.Range(8, 25);
                    for(int i = 0; i < quan; i++)
                    {
                        Vector3 pos = new Vector3(UnityEngine.Random.Range(-8.5f, 7.7f), UnityEngine.Random.Range(-3.83f, -3.92f), UnityEngine.Random.Range(2, 10));
                        ZombieCatch newzombie = Instantiate(zombiecatchPrefab, pos, Quaternion.identity).GetComponent<ZombieCatch>();
                        newzombie.raid = this;
                    }
                    zfhdjson.rdtm--;
                    catchedZombies = new List<OnlineJSON.OnlineZZ>();
                    scope.enabled = true;
                }
                else WarningOpen(Locale.GetDescription("ocatchnoplace"));
            }
            else WarningOpen(Locale.GetDescription("ocatchnozagon"));
        }
        else WarningOpen(Locale.GetDescription("ocatchnotime"));
    }

    /// <summary>
    /// Ends a catch: removes the remaining Enemy-tagged zombies and lists each caught one, keeping
    /// it only while zmbs is under the cap, so surplus catches are shown but not kept. It then
    /// disables the event's button, refreshes the bar and saves offline.
    /// </summary>
    public void CloseCatchZombies()
    {
        GameObject[] zombies = GameObject.FindGameObjectsWithTag("Enemy");
        foreach(GameObject zombie in zombies) Destroy(zombie);

        foreach(Transform child in lostContent) Destroy(child.gameObject);
        foreach(Transform child in foundContent) Destroy(child.gameObject);
        OnlineRaidAwardItem newitem = null;
        if(catchedZombies.Count > 0)
        {
            for(int i = 0; i < catchedZombies.Count; i++)
            {
                newitem = Instantiate(awardPrefab, foundContent).GetComponent<OnlineRaidAwardItem>();
                newitem.count.text = Locale.GetDescription("ozombie") + " (" + Locale.GetDescription("lvl") + " " + catchedZombies[i].lvl + ")";
                newitem.icon.sprite = zombieData.head[catchedZombies[i].skin];
                if(zfhdjson.zmbs.Count < zfhdjson.zgn * 20) zfhdjson.zmbs.Add(catchedZombies[i]);
            }
        }
        awardPanel.SetActive(true);
        foreach(Transform child in mapContent)
        {
            OnlineRaidHouse mapButton = child.GetComponent<OnlineRaidHouse>();
            // Matching houseID (10 and up) and isOnline is enough here, because catch IDs differ
            // from every house ID.
            if(mapButton && (mapButton.houseID == currentHouse && mapButton.isOnline == isOnline))
            {
                mapButton.DisableEvent();
                break;
            }
        }
        LoadRes();
        if(offlineMode) json.Save();
    }

    #endregion
    #region Trade

    /// <summary>
    /// Fills both sides of the trade panel. The player's side lists only resources above zero, free
    /// guns (empty owner) and details, and the trader's side lists traderItems; maxCount caps what
    /// a row can offer. The reply text is reset, and trading stays off until CalculateChange
    /// approves.
    /// </summary>
    public void ChangeOpen()
    {
        sound.PlayOneShot(click);
        foreach(Transform child in ourContent) Destroy(child.gameObject);
        ourList = new List<OnlineTradeItem>();
        if(zfhdjson.blts > 0)
        {
            OnlineTradeItem newitem = Instantiate(tradeBullets, ourContent).GetComponent<OnlineTradeItem>();
            newitem.maxCount = zfhdjson.blts;
            newitem.raid = this;
            ourList.Add(newitem);
        }
        if(zfhdjson.food > 0)
        {
            OnlineTradeItem newitem = Instantiate(tradeFood, ourContent).GetComponent<OnlineTradeItem>();
            newitem.maxCount = zfhdjson.food;
            newitem.raid = this;
            ourList.Add(newitem);
        }
        if(zfhdjson.wtr > 0)
        {
            OnlineTradeItem newitem = Instantiate(tradeWater, ourContent).GetComponent<OnlineTradeItem>();
            newitem.maxCount = zfhdjson.wtr;
            newitem.raid = this;
            ourList.Add(newitem);
        }
        if(zfhdjson.wood > 0)
        {
            OnlineTradeItem newitem = Instantiate(tradeWood, ourContent).GetComponent<OnlineTradeItem>();
            newitem.maxCount = zfhdjson.wood;
            newitem.raid = this;
            ourList.Add(newitem);
        }
        if(zfhdjson.stn > 0)
        {
            OnlineTradeItem newitem = Instantiate(tradeStone, ourContent).GetComponent<OnlineTradeItem>();
            newitem.maxCount = zfhdjson.stn;
            newitem.raid = this;
            ourList.Add(newitem);
        }
        if(zfhdjson.mtl > 0)
        {
            OnlineTradeItem newitem = Instantiate(tradeMetal, ourContent).GetComponent<OnlineTradeItem>();
            newitem.maxCount = zfhdjson.mtl;
            newitem.raid = this;
            ourList.Add(newitem);
        }
        if(zfhdjson.meds > 0)
        {
            OnlineTradeItem newitem = Instantiate(tradeMedkits, ourContent).GetComponent<OnlineTradeItem>();
            newitem.maxCount = zfhdjson.meds;
            newitem.raid = this;
            ourList.Add(newitem);
        }
        for(int i = 0; i < zfhdjson.guns.Count; i++)
        {
            if(zfhdjson.guns[i].own == "")
            {
                OnlineTradeItem newitem = Instantiate(tradeGun, ourContent).GetComponent<OnlineTradeItem>();
                newitem.itemType = Helpers.GetGunName(zfhdjson.guns[i].gun);
                newitem.itemHP = zfhdjson.guns[i].hp;
                newitem.maxCount = 1;
                newitem.raid = this;
                ourList.Add(newitem);
            }
        }
        if(zfhdjson.dtl > 0)
        {
            OnlineTradeItem newitem = Instantiate(tradeDetails, ourContent).GetComponent<OnlineTradeItem>();
            newitem.maxCount = zfhdjson.dtl;
            newitem.raid = this;
            ourList.Add(newitem);
        }

        foreach(Transform child in traderContent) Destroy(child.gameObject);
        traderList = new List<OnlineTradeItem>();
        // traderItems is created only during map generation when a trader event is drawn.
        if(traderItems.blts > 0)
        {
            OnlineTradeItem newitem = Instantiate(tradeBullets, traderContent).GetComponent<OnlineTradeItem>();
            newitem.maxCount = traderItems.blts;
            newitem.raid = this;
            traderList.Add(newitem);
        }
        if(traderItems.food > 0)
        {
            OnlineTradeItem newitem = Instantiate(tradeFood, traderContent).GetComponent<OnlineTradeItem>();
            newitem.maxCount = traderItems.food;
            newitem.raid = this;
            traderList.Add(newitem);
        }
        if(traderItems.wtr > 0)
        {
            OnlineTradeItem newitem = Instantiate(tradeWater, traderContent).GetComponent<OnlineTradeItem>();
            newitem.maxCount = traderItems.wtr;
            newitem.raid = this;
            traderList.Add(newitem);
        }
        if(traderItems.wood > 0)
        {
            OnlineTradeItem newitem = Instantiate(tradeWood, traderContent).GetComponent<OnlineTradeItem>();
            newitem.maxCount = traderItems.wood;
            newitem.raid = this;
            traderList.Add(newitem);
        }
        if(traderItems.stn > 0)
        {
            OnlineTradeItem newitem = Instantiate(tradeStone, traderContent).GetComponent<OnlineTradeItem>();
            newitem.maxCount = traderItems.stn;
            newitem.raid = this;
            traderList.Add(newitem);
        }
        if(traderItems.mtl > 0)
        {
            OnlineTradeItem newitem = Instantiate(tradeMetal, traderContent).GetComponent<OnlineTradeItem>();
            newitem.maxCount = traderItems.mtl;
            newitem.raid = this;
            traderList.Add(newitem);
        }
        if(traderItems.meds > 0)
        {
            OnlineTradeItem newitem = Instantiate(tradeMedkits, traderContent).GetComponent<OnlineTradeItem>();
            newitem.maxCount = traderItems.meds;
            newitem.raid = this;
            traderList.Add(newitem);
        }
        for(int i = 0; i < traderItems.guns.Count; i++)
        {
            OnlineTradeItem newitem = Instantiate(tradeGun, traderContent).GetComponent<OnlineTradeItem>();
            newitem.itemType = Helpers.GetGunName(traderItems.guns[i].gun);
            newitem.itemHP = traderItems.guns[i].hp;
            newitem.maxCount = 1;
            newitem.raid = this;
            traderList.Add(newitem);
        }
        if(traderItems.dtl > 0)
        {
            OnlineTradeItem newitem = Instantiate(tradeDetails, traderContent).GetComponent<OnlineTradeItem>();
            newitem.maxCount = traderItems.dtl;
            newitem.raid = this;
            traderList.Add(newitem);
        }
        tradeDecision.text = Locale.GetDescription("traderhello");
        tradeDecision.color = new Color(0.2f, 0.2f, 0.2f, 1.0f);
        tradeButton.enabled = false;
        changePanel.SetActive(true);
    }

    /// <summary>
    /// Prices both sides with OnlineHelpers.Price (second argument false for the player's goods,
    /// true for the trader's) and allows the trade when the offer is at least the request; offering
    /// 30 against 25 enables the button. One of four reply texts is picked at random. With nothing
    /// on either side the neutral message is shown and trading stays off.
    /// </summary>
    public void CalculateChange()
    {
        float total = 0;
        for(int i = 0; i < ourList.Count; i++)
            if(ourList[i].currentCount > 0) total += OnlineHelpers.Price(ourList[i].itemType, false, ourList[i].itemHP) * ourList[i].currentCount;
        float traderTotal = 0;
        for(int i = 0; i < traderList.Count; i++)
            if(traderList[i].currentCount > 0) traderTotal += OnlineHelpers.Price(traderList[i].itemType, true, traderList[i].itemHP) * traderList[i].currentCount;
        if(total >= traderTotal)
        {
            tradeDecision.text = Locale.GetDescription("tradergood" + UnityEngine.Random.Range(1, 5));
            tradeDecision.color = new Color(0.0f, 0.39f, 0.0f, 1.0f);
            tradeButton.enabled = true;
        }
        else
        {
            tradeDecision.text = Locale.GetDescription("traderbad" + UnityEngine.Random.Range(1, 5));
            tradeDecision.color = new Color(0.66f, 0.0f, 0.0f, 1.0f);
            tradeButton.enabled = false;
        }
        if(total == 0 && traderTotal == 0)
        {
            tradeDecision.text = Locale.GetDescription("traderempty");
            tradeDecision.color = new Color(0.2f, 0.2f, 0.2f, 1.0f);
            tradeButton.enabled = false;
        }
    }

    /// <summary>
    /// Moves the chosen amounts both ways between zfhdjson and traderItems, then saves offline,
    /// refreshes the bar and rebuilds the panel, which resets all counts. It does not compare
    /// totals itself; the button state set by CalculateChange is the only gate.
    /// </summary>
    public void MakeChange()
    {
        #region Take
        for(int i = 0; i < ourList.Count; i++)
        {
            if(ourList[i].currentCount > 0)
            {
                // Resource rows are matched by fixed type names; any other itemType is taken to be
                // a gun name.
                switch(ourList[i].itemType)
                {
                    case "Bullets":
                        zfhdjson.blts -= ourList[i].currentCount;
                        traderItems.blts += ourList[i].currentCount;
                        break;
                    case "Medkits":
                        zfhdjson.meds -= ourList[i].currentCount;
                        traderItems.meds += ourList[i].currentCount;
                        break;
                    case "Food":
                        zfhdjson.food -= ourList[i].currentCount;
                        traderItems.food += ourList[i].currentCount;
                        break;
                    case "Water":
                        zfhdjson.wtr -= ourList[i].currentCount;
                        traderItems.wtr += ourList[i].currentCount;
                        break;
                    case "Metal":
                        zfhdjson.mtl -= ourList[i].currentCount;
                        traderItems.mtl += ourList[i].currentCount;
                        break;
                    case "Wood":
                        zfhdjson.wood -= ourList[i].currentCount;
                        traderItems.wood += ourList[i].currentCount;
                        break;
                    case "Stone":
                        zfhdjson.stn -= ourList[i].currentCount;
                        traderItems.stn += ourList[i].currentCount;
                        break;
                    case "Details":
                        zfhdjson.dtl -= ourList[i].currentCount;
                        traderItems.dtl += ourList[i].currentCount;
                        break;
                    default:
                        // The first free gun of that type with the same health is removed, since a
                        // row carries only type and health.
                        for(int j = 0; j < zfhdjson.guns.Count; j++)
                        {
                            if(zfhdjson.guns[j].gun == Helpers.GetGunType(ourList[i].itemType) && zfhdjson.guns[j].own == "" && zfhdjson.guns[j].hp == ourList[i].itemHP)
                            {
                                zfhdjson.guns.RemoveAt(j);
                                break;
                            }
                        }
                        traderItems.guns.Add(new OnlineJSON.OnlineGuns { gun = Helpers.GetGunType(ourList[i].itemType), own = "", hp = ourList[i].itemHP });
                        break;
                }
            }
        }
        #endregion
        #region Add
        for(int i = 0; i < traderList.Count; i++)
        {
            if(traderList[i].currentCount > 0)
            {
                switch(traderList[i].itemType)
                {
                    case "Bullets":
                        zfhdjson.blts += traderList[i].currentCount;
                        traderItems.blts -= traderList[i].currentCount;
                        break;
                    case "Medkits":
                        zfhdjson.meds += traderList[i].currentCount;
                        traderItems.meds -= traderList[i].currentCount;
                        break;
                    case "Food":
                        zfhdjson.food += traderList[i].currentCount;
                        traderItems.food -= traderList[i].currentCount;
                        break;
                    case "Water":
                        zfhdjson.wtr += traderList[i].currentCount;
                        traderItems.wtr -= traderList[i].currentCount;
                        break;
                    case "Metal":
                        zfhdjson.mtl += traderList[i].currentCount;
                        traderItems.mtl -= traderList[i].currentCount;
                        break;
                    case "Wood":
                        zfhdjson.wood += traderList[i].currentCount;
                        traderItems.wood -= traderList[i].currentCount;
                        break;
                    case "Stone":
                        zfhdjson.stn += traderList[i].currentCount;
                        traderItems.stn -= traderList[i].currentCount;
                        break;
                    case "Details":
                        zfhdjson.dtl += traderList[i].currentCount;
                        traderItems.dtl -= traderList[i].currentCount;
                        break;
                    default:
                        // Trader guns are matched the same way, without an owner check, because
                        // trader guns are created unowned.
                        for(int j = 0; j < traderItems.guns.Count; j++)
                        {
                            if(traderItems.guns[j].gun == Helpers.GetGunType(traderList[i].itemType) && traderItems.guns[j].hp == traderList[i].itemHP)
                            {
                                traderItems.guns.RemoveAt(j);
                                break;
                            }
                        }
                        zfhdjson.guns.Add(new OnlineJSON.OnlineGuns { gun = Helpers.GetGunType(traderList[i].itemType), own = "", hp = traderList[i].itemHP });
                        break;
                }
            }
        }
        #endregion
        if(offlineMode) json.Save();
        LoadRes();
        ChangeOpen();
    }

    /// <summary>
    /// Closing also shows topPanel again.
    /// </summary>
    public void ChangeClose()
    {
        sound.PlayOneShot(click);
        changePanel.SetActive(false);
        topPanel.SetActive(true);
    }

    /// <summary>
    /// Shows stats for a gun found by name: range is distance / 10 and rate is 4 / firerate, so a
    /// firerate of 2 reads 2.00.
    /// </summary>
    public void GunInfoOpen(string gunname, int gunHP)
    {
        sound.PlayOneShot(click);
        int index = gunsData.gunspecs.FindIndex(x => x.type == Helpers.GetGunType(gunname));
        guninfoName.text = gunname + " (<color=" + OnlineHelpers.GunHPColor(gunHP) + ">" + Mathf.Clamp(gunHP, 0, 100) + "%</color>)";
        guninfoIcon.sprite = gunsData.gunspecs[index].icon;
        guninfoRange.text = Locale.GetDescription("range") + ": " + (gunsData.gunspecs[index].distance / 10.0f).ToString("F2");
        guninfoRate.text = Locale.GetDescription("rate") + ": " + (4.0f / gunsData.gunspecs[index].firerate).ToString("F2");
        guninfoClip.text = Locale.GetDescription("clip") + ": " + gunsData.gunspecs[index].clipsize;
        guninfoDamage.text = Locale.GetDescription("damage") + ": " + gunsData.gunspecs[index].damage;
        guninfoPanel.SetActive(true);
    }

    public void GunInfoClose()
    {
        sound.PlayOneShot(click);
        guninfoPanel.SetActive(false);
    }

    #endregion
    #region Gunner
    /// <summary>
    /// Lists every gun in the save, owned or not, in zfhdjson.guns order, so the dropdown value
    /// indexes that list directly; options[0] needs at least one gun. It then selects the first gun
    /// and shows the food on hand.
    /// </summary>
    public void OpenGunner()
    {
        sound.PlayOneShot(click);
        gunnerDrop.ClearOptions();
        List<Dropdown.OptionData> newgunopts = new List<Dropdown.OptionData>();
        for(int i = 0; i < zfhdjson.guns.Count; i++)
        {
            newgunopts.Add(new Dropdown.OptionData(Helpers.GetGunName(zfhdjson.guns[i].gun) + " (<color=" + OnlineHelpers.GunHPColor(zfhdjson.guns[i].hp) + ">" + Mathf.Clamp(zfhdjson.guns[i].hp, 0, 100) + "%</color>)"));
        }
        gunnerDrop.AddOptions(newgunopts);
        gunnerDrop.value = 0;
        gunnerDrop.captionText.text = gunnerDrop.options[gunnerDrop.value].text;
        GunnerChooseGun();
        totalFood.text = zfhdjson.food.ToString();
        gunnerPanel.SetActive(true);
    }

    public void CloseGunner()
    {
        sound.PlayOneShot(click);
        gunnerPanel.SetActive(false);
    }

    /// <summary>
    /// Shows the cost and the target health, enabling repair only when food covers the cost.
    /// </summary>
    public void GunnerCalculate()
    {
        sound.PlayOneShot(click);
        int calculatedvalue = GunnerRepairCost();
        gunnerCost.text = calculatedvalue.ToString();
        gunnerPercent.text = "<color=" + OnlineHelpers.GunHPColor(Mathf.RoundToInt(gunnerSlider.value)) + ">" + gunnerSlider.value.ToString() + "%</color>";
        if(zfhdjson.food >= calculatedvalue) gunnerButton.enabled = true;
        else gunnerButton.enabled = false;
    }
    /// <summary>
    /// Base cost per gun type (15 to 38), doubled, times the fraction of health gained, held to
    /// 1..1000. Example: AK47 base 30 becomes 60; raising 40% to 100% gives 0.6 × 60 = 36 food.
    /// Unlisted types and zero gain still cost 1.
    /// </summary>
    int GunnerRepairCost()
    {
        int cost = 0;
        switch(zfhdjson.guns[gunnerDrop.value].gun)
        {
            case global::GunsData.GunType.Makarov: cost = 15; break;
            case global::GunsData.GunType.Glock:
            case global::GunsData.GunType.Colt:
            case global::GunsData.GunType.SigSauer: cost = 17; break;
            case global::GunsData.GunType.DE: cost = 19; break;
            case global::GunsData.GunType.Ingram: cost = 23; break;
            case global::GunsData.GunType.MP5:
            case global::GunsData.GunType.AKS74:
            case global::GunsData.GunType.Zastava: cost = 27; break;
            case global::GunsData.GunType.AK47:
            case global::GunsData.GunType.M16: cost = 30; break;
            case global::GunsData.GunType.Dragunov:
            case global::GunsData.GunType.M21:
            case global::GunsData.GunType.Remington:
            case global::GunsData.GunType.Mosin:
            case global::GunsData.GunType.Tokarev: cost = 33; break;
            case global::GunsData.GunType.Ithaca:
            case global::GunsData.GunType.Mossberg:
            case global::GunsData.GunType.Winchester: cost = 38; break;
        }
        cost *= 2;

        cost = Mathf.Clamp(Mathf.RoundToInt((gunnerSlider.value - zfhdjson.guns[gunnerDrop.value].hp)/100 * cost), 1, 1000);

        return cost;
    }

    /// <summary>
    /// Needs raid time and enough food. It sets the gun's health to the rounded slider value,
    /// spends the food and one unit of raid time, then reopens the gunner panel, which selects the
    /// first gun again.
    /// </summary>
    public void GunnerRepair()
    {
        if(zfhdjson.rdtm > 0)
        {
            int calculatedvalue = GunnerRepairCost();
            if(zfhdjson.food >= calculatedvalue)
            {
                sound.PlayOneShot(repairClip);
                zfhdjson.guns[gunnerDrop.value].hp = Mathf.RoundToInt(gunnerSlider.value);
                zfhdjson.food -= calculatedvalue;
                zfhdjson.rdtm--;
                OpenGunner();
                LoadRes();
            }
        }else WarningOpen(Locale.GetDescription("ogunnernotime"));
    }

    /// <summary>
    /// The slider's minimum is the gun's current health (clamped to 0..100) and its value starts at
    /// 100, so the first cost shown is for a full repair.
    /// </summary>
    public void GunnerChooseGun()
    {
        gunnerPic.sprite = gunsData.gunspecs[gunsData.gunspecs.FindIndex(x => x.type == zfhdjson.guns[gunnerDrop.value].gun)].icon;
        gunnerSlider.minValue = Mathf.Clamp(zfhdjson.guns[gunnerDrop.value].hp, 0, 100);
        gunnerSlider.maxValue = 100;
        gunnerSlider.value = 100;
        GunnerCalculate();
    }
    #endregion
    #region GameOver

    /// <summary>
    /// Ends a run when no people are left: shows stats, records an offline score, cuts resources,
    /// and restarts the save with one new person and fresh trader stock.
    /// </summary>
    public void GameOver()
    {
        livedDays.text = Locale.GetDescription("dayslived") + ": " + zfhdjson.day;
        killedZombies.text = Locale.GetDescription("zkilled") + ": " + zfhdjson.kill;
        lostSurvs.text = Locale.GetDescription("pdied") + ": " + zfhdjson.lost;
        if(offlineMode)
        {
            // Score = day × (kill − lost): day 10, 50 kills and 5 lost give 450; it replaces the
            // stored best only if higher.
            int score = zfhdjson.day * zfhdjson.kill - zfhdjson.day * zfhdjson.lost;
            totalScore.text = Locale.GetDescription("totalscore") + ": " + score;
            json.LoadScore();
            if(score > json.offscore.score)
            {
                highscore.SetActive(true);
                json.offscore.score = score;
                json.offscore.highscore = true;
            }
            json.SaveScore();
        }
        // With safe above 0 each stock keeps 80% to just under 100%, otherwise 50% to just under
        // 100%: 100 bullets become 80..99 or 50..99. Integer Range with equal ends returns that
        // value, so an empty stock stays 0.
        if(zfhdjson.safe > 0)
        {
            zfhdjson.blts = UnityEngine.Random.Range(Mathf.RoundToInt(zfhdjson.blts * 0.8f), zfhdjson.blts);
            zfhdjson.food = UnityEngine.Random.Range(Mathf.RoundToInt(zfhdjson.food * 0.8f), zfhdjson.food);
            zfhdjson.wtr = UnityEngine.Random.Range(Mathf.RoundToInt(zfhdjson.wtr * 0.8f), zfhdjson.wtr);
            zfhdjson.wood = UnityEngine.Random.Range(Mathf.RoundToInt(zfhdjson.wood * 0.8f), zfhdjson.wood);
            zfhdjson.stn = UnityEngine.Random.Range(Mathf.RoundToInt(zfhdjson.stn * 0.8f), zfhdjson.stn);
            zfhdjson.mtl = UnityEngine.Random.Range(Mathf.RoundToInt(zfhdjson.mtl * 0.8f), zfhdjson.mtl);
            zfhdjson.meds = UnityEngine.Random.Range(Mathf.RoundToInt(zfhdjson.meds * 0.8f), zfhdjson.meds);
            zfhdjson.trp = UnityEngine.Random.Range(Mathf.RoundToInt(zfhdjson.trp * 0.8f), zfhdjson.trp);
            zfhdjson.fltr = UnityEngine.Random.Range(Mathf.RoundToInt(zfhdjson.fltr * 0.8f), zfhdjson.fltr);
            zfhdjson.tic = UnityEngine.Random.Range(Mathf.RoundToInt(zfhdjson.tic * 0.8f), zfhdjson.tic);
        }
        else
        {
            zfhdjson.blts = UnityEngine.Random.Range(Mathf.RoundToInt(zfhdjson.blts / 2f), zfhdjson.blts);
            zfhdjson.food = UnityEngine.Random.Range(Mathf.RoundToInt(zfhdjson.food / 2f), zfhdjson.food);
            zfhdjson.wtr = UnityEngine.Random.Range(Mathf.RoundToInt(zfhdjson.wtr / 2f), zfhdjson.wtr);
            zfhdjson.wood = UnityEngine.Random.Range(Mathf.RoundToInt(zfhdjson.wood / 2f), zfhdjson.wood);
            zfhdjson.stn = UnityEngine.Random.Range(Mathf.RoundToInt(zfhdjson.stn / 2f), zfhdjson.stn);
            zfhdjson.mtl = UnityEngine.Random.Range(Mathf.RoundToInt(zfhdjson.mtl / 2f), zfhdjson.mtl);
            zfhdjson.meds = UnityEngine.Random.Range(Mathf.RoundToInt(zfhdjson.meds / 2f), zfhdjson.meds);
            zfhdjson.trp = UnityEngine.Random.Range(Mathf.RoundToInt(zfhdjson.trp / 2f), zfhdjson.trp);
            zfhdjson.fltr = UnityEngine.Random.Range(Mathf.RoundToInt(zfhdjson.fltr / 2f), zfhdjson.fltr);
            zfhdjson.tic = UnityEngine.Random.Range(Mathf.RoundToInt(zfhdjson.tic / 2f), zfhdjson.tic);
        }
        zfhdjson.bb = 0;
        zfhdjson.bm = 0;

        // Floors after the cut: at least 10 bullets and 3 medkits.
        if(zfhdjson.blts < 10) zfhdjson.blts = 10;
        if(zfhdjson.meds < 3) zfhdjson.meds = 3;

        // Every gun is removed, then the new person gets one of three starting guns at full
        // health, owned by their new id.
        zfhdjson.guns.Clear();
        global::GunsData.GunType[] startgun = {global::GunsData.GunType.Makarov, global::GunsData.GunType.DE, global::GunsData.GunType.Glock};
        int newskin = UnityEngine.Random.Range(0, 50);
        int newgun = UnityEngine.Random.Range(0, 3);
        string newid = OnlineHelpers.GenerateShortID();
        // The new person starts with all stats at 0 and level 1, placed at x 5.01..6.51 and y -4.
        zfhdjson.ppl.Add(new OnlineJSON.OnlinePeople { name = Names.GenerateName(), skin = newskin, id = newid, posx = UnityEngine.Random.Range(5.01f, 6.51f).ToString("F3", CultureInfo.InvariantCulture.NumberFormat), posy = (-4.0f).ToString("F3", CultureInfo.InvariantCulture.NumberFormat), st = 0, hp = 0, lv = 0, lvl = 1, exp = 0.0f.ToString("F2", CultureInfo.InvariantCulture.NumberFormat) });
        zfhdjson.guns.Add(new OnlineJSON.OnlineGuns { gun = startgun[newgun], own = newid, hp = 100 });

        // Day, raid flags and kill and loss counts restart, and the home trader gets new stock.
        zfhdjson.day = 0;
        zfhdjson.raid = false;
        zfhdjson.isd = false;
        zfhdjson.trdr = new OnlineJSON.OnlineTrader();
        zfhdjson.trdr.blts = UnityEngine.Random.Range(5, 62);
        zfhdjson.trdr.food = UnityEngine.Random.Range(5, 31);
        zfhdjson.trdr.wtr = UnityEngine.Random.Range(5, 31);
        zfhdjson.trdr.wood = UnityEngine.Random.Range(5, 38);
        zfhdjson.trdr.stn = UnityEngine.Random.Range(5, 38);
        zfhdjson.trdr.mtl = UnityEngine.Random.Range(5, 38);
        zfhdjson.trdr.meds = UnityEngine.Random.Range(2, 16);
        zfhdjson.trdr.guns = new List<OnlineJSON.OnlineGuns>();
        int traderGuns = UnityEngine.Random.Range(0, 3);
        for(int i = 0; i < traderGuns; i++)
            zfhdjson.trdr.guns.Add(new OnlineJSON.OnlineGuns { gun = (global::GunsData.GunType)UnityEngine.Random.Range(0, Enum.GetNames(typeof(global::GunsData.GunType)).Length), own = "", hp = UnityEngine.Random.Range(0, 101) });
        if(UnityEngine.Random.value <= 0.03f) zfhdjson.trdr.dtl = 1;

        zfhdjson.kill = 0;
        zfhdjson.lost = 0;

        if(offlineMode) json.Save();

        gameoverPanel.SetActive(true);
    }

    /// <summary>
    /// Uploads the save, then the rating when myData has a nickname, waiting each frame for
    /// FirebaseZFHD to clear isWorking while the loading animation runs. On error the
    /// lost-connection panel is shown and the scene stays.
    /// </summary>
    IEnumerator DataSaveWithLoading()
    {
        uianim.SetTrigger("WaitStart");
        firebase.isWorking = true;
        firebase.CreateZFHDData(zfhdjson);
        while(firebase.isWorking) yield return new WaitForEndOfFrame();
        if(myData.nick != "")
        {
            firebase.SetMyRating(myData);
            while(firebase.isWorking) yield return new WaitForEndOfFrame();
        }
        uianim.SetTrigger("WaitStop");
        if(firebase.haveErrors)
        {
            lostConnectText.text = firebase.errorMessage;
            lostConnectPanel.SetActive(true);
        }
        else
        {
            // Half the time an ad is shown first, unless CheckNoAds reports ads are off.
            if(!loader.CheckNoAds()) if(UnityEngine.Random.value >= 0.5f) ads.ShowAds();
            SceneManager.LoadScene("Loading");
        }
    }

    /// <summary>
    /// Returns to the main menu without uploading, clearing the Loader's save.
    /// </summary>
    public void LostConnection()
    {
        sound.PlayOneShot(click);
        Time.timeScale = 1;
        loader.leveltype = Loader.LevelType.MM;
        loader.SetZFHDJSON(null);
        if(!loader.CheckNoAds()) if(UnityEngine.Random.value >= 0.5f) ads.ShowAds();
        SceneManager.LoadScene("Loading");
    }
    #endregion


    /// <summary>
    /// Online version of GenerateOfflineMap, with the same event draw, trader stock and local house
    /// types, but opponents come from Firebase. It fetches ohouses user records, then each user's
    /// save by key, builds their houses from that data, and creates the map buttons if no error was
    /// reported. With getRating true it also loads myData; each Firebase step waits until isWorking
    /// clears.
    /// </summary>
    IEnumerator GenerateOnlineMap(bool getRating)
    {
        #region Generate
        List<int> events = new List<int>();
        for(int i = 0; i < 3; i++) events.Add(0); //Destroyed House
        for(int i = 0; i < 3; i++) events.Add(1); //Player House
        for(int i = 0; i < 3; i++) events.Add(2); //Zombie Catch House

        if(UnityEngine.Random.value <= 0.15f) events.Add(3); //Trader
        if(UnityEngine.Random.value <= 0.6f) events.Add(4); //Gunner
        if(UnityEngine.Random.value <= 0.5f) events.Add(5); //Military House

        while(events.Count > 6)
            events.RemoveAt(UnityEngine.Random.Range(0, events.Count));

        events = events.OrderBy(i => UnityEngine.Random.value).ToList();

        int houses = 0, ohouses = 0, zhouses = 0, traders = 0, mhouses = 0;

        for(int i = 0; i < events.Count; i++)
        {
            switch(events[i])
            {
                case 0: houses += 1; break;
                case 1: ohouses += 1; break;
                case 2: zhouses += 1; break;
                case 3: traders += 1; break;
                case 5: mhouses += 1; break;
            }
        }
        if(traders > 0)
        {
            traderItems = new OnlineJSON.OnlineTrader();
            traderItems.blts = UnityEngine.Random.Range(10 * zfhdjson.day, 15 * zfhdjson.day + 50);
            traderItems.food = UnityEngine.Random.Range(8 * zfhdjson.day, 10 * zfhdjson.day + 25);
            traderItems.wtr = UnityEngine.Random.Range(8 * zfhdjson.day, 10 * zfhdjson.day + 25);
            traderItems.wood = UnityEngine.Random.Range(8 * zfhdjson.day, 10 * zfhdjson.day + 30);
            traderItems.stn = UnityEngine.Random.Range(8 * zfhdjson.day, 10 * zfhdjson.day + 30);
            traderItems.mtl = UnityEngine.Random.Range(8 * zfhdjson.day, 10 * zfhdjson.day + 30);
            traderItems.meds = UnityEngine.Random.Range(4 * zfhdjson.day, 6 * zfhdjson.day + 12);
            traderItems.guns = new List<OnlineJSON.OnlineGuns>();
            for(int j = 0, gunCount = UnityEngine.Random.Range(1, 4); j < gunCount; j++)
                traderItems.guns.Add(new OnlineJSON.OnlineGuns { gun = (global::GunsData.GunType)UnityEngine.Random.Range(0, Enum.GetNames(typeof(global::GunsData.GunType)).Length), own = "", hp = UnityEngine.Random.Range(60, 101) });
            if(UnityEngine.Random.value <= 0.05f) traderItems.dtl = 1;
        }
        if(destroyedHouses != null)
        {
            for(int i = 0; i < destroyedHouses.Count; i++) Destroy(destroyedHouses[i]);
            destroyedHouses.Clear();
        }
        destroyedHouses = new List<GameObject>();
        for(int i = 0; i < houses; i++) GenerateDestroyedHouse();

        if(militaryHouses != null)
        {
            for(int i = 0; i < militaryHouses.Count; i++) Destroy(militaryHouses[i]);
            militaryHouses.Clear();
        }
        militaryHouses = new List<GameObject>();
        for(int i = 0; i < mhouses; i++) GenerateMilitaryHouse();
        #endregion
        if(ohouses > 0)
        {
            #region Generate opponents
            if(onlineHouses != null)
            {
                for(int i = 0; i < onlineHouses.Count; i++) Destroy(onlineHouses[i]);
                onlineHouses.Clear();
                opponents.Clear();
                users.Clear();
                userIDs.Clear();
            }
            onlineHouses = new List<GameObject>();
            users = new List<OnlineJSON.OnlineUser>();
            userIDs = new List<string>();
            opponents = new List<OnlineJSON.ZFHDJSON>();

            uianim.SetTrigger("WaitStart");
            firebase.isWorking = true;
            // One request returns the user records; their keys are needed for the per-user save
            // requests below.
            firebase.GetEnemies(ohouses);
            while(firebase.isWorking) yield return new WaitForEndOfFrame();
            if(firebase.haveErrors)
            {
                lostConnectText.text = firebase.errorMessage;
                lostConnectPanel.SetActive(true);
            }
            else
            {
                foreach(DataSnapshot userdata in firebase.snapshot.Children)
                {
                    userIDs.Add(userdata.Key);
                    // Keys and records are added in the same order, keeping userIDs aligned with
                    // users.
                    users.Add(JsonUtility.FromJson<OnlineJSON.OnlineUser>(userdata.GetRawJsonValue()));
                }
                // Expects the snapshot to have given at least ohouses users.
                for(int i = 0; i < ohouses; i++)
                {
                    firebase.isWorking = true;
                    firebase.GetEnemiesZFHD(userIDs[i]);
                    while(firebase.isWorking) yield return new WaitForEndOfFrame();
                    // An error here shows the panel, but the loop goes on with the next user; no
                    // opponent is added for the failed one.
                    if(firebase.haveErrors)
                    {
                        lostConnectText.text = firebase.errorMessage;
                        lostConnectPanel.SetActive(true);
                    }
                    else opponents.Add(JsonUtility.FromJson<OnlineJSON.ZFHDJSON>(firebase.snapshot.GetRawJsonValue()));
                }
                if(!firebase.haveErrors)
                {
                    for(int i = 0; i < ohouses; i++)
                    {
                        for(int j = 0; j < opponents[i].guns.Count; j++)
                        {
                            // Guns stored with 0 health get a random 25..100 here, which is the
                            // value the award picker and reward later show.
                            if(opponents[i].guns[j].hp == 0) opponents[i].guns[j].hp = UnityEngine.Random.Range(25, 101);
                        }
                        for(int j = 0; j < onlinerooms.Length; j++) onlinerooms[j].gameObject.SetActive(false);
                        // Also bounded by onlinerooms.Length, since fetched rms is not limited
                        // otherwise.
                        for(int j = 0; j < opponents[i].rms && j < onlinerooms.Length; j++) onlinerooms[j].gameObject.SetActive(true);
                        if(opponents[i].tls == 1)
                        {
                            verstak.SetActive(true);
                        }
                        else
                        {
                            verstak.SetActive(false);
                        }
                        if(opponents[i].gen == 1)
                        {
                            generator.SetActive(true);
                        }
                        else
                        {
                            generator.SetActive(false);
                        }
                        GameObject newonlinehouse = Instantiate(onlineHouse);
                        for(int j = 0; j < opponents[i].ppl.Count; j++)
                        {
                            OnlineSurvRaid newsurv = Instantiate(survPrefab, newonlinehouse.transform).GetComponent<OnlineSurvRaid>();
                            newsurv.skin = opponents[i].ppl[j].skin;
                            newsurv.peopleID = opponents[i].ppl[j].id;
                            // A fetched person may own no gun; then guntype keeps the prefab's
                            // value.
                            int gunIndex = opponents[i].guns.FindIndex(z => z.own == newsurv.peopleID);
                            if(gunIndex >= 0) newsurv.guntype = opponents[i].guns[gunIndex].gun;
                            newsurv.ST = opponents[i].ppl[j].st;
                            newsurv.HP = opponents[i].ppl[j].hp;
                            newsurv.LV = opponents[i].ppl[j].lv;
                            newsurv.sortingID = j;
                            newsurv.raid = this;
                            newsurv.isDefender = true;
                            newsurv.zfhdjson = opponents[i];
                            newsurv.transform.position = new Vector3(OnlineHelpers.MakeFloat(opponents[i].ppl[j].posx), OnlineHelpers.MakeFloat(opponents[i].ppl[j].posy), -1.0f);
                            newsurv.transform.localScale *= 2;
                            newsurv.gameObject.SetActive(true);
                        }
                        for(int j = 0; j < opponents[i].fncs.Count; j++)
                        {
                            bool skip = false;
                            GameObject fenceinst = null;
                            switch(opponents[i].fncs[j].type)
                            {
                                case OnlineJSON.FenceType.Mina: fenceinst = minaPrefab; break;
                                case OnlineJSON.FenceType.Provoloka: fenceinst = provolokaPrefab; break;
                                case OnlineJSON.FenceType.WoodWall: fenceinst = woodwallPrefab; break;
                                case OnlineJSON.FenceType.StoneWall: fenceinst = stonewallPrefab; break;
                                case OnlineJSON.FenceType.MetalWall: fenceinst = metalwallPrefab; break;
                                case OnlineJSON.FenceType.ZhbWall: fenceinst = zhbwallPrefab; break;
                                case OnlineJSON.FenceType.ElectroWall: fenceinst = electrowallPrefab; break;
                                case OnlineJSON.FenceType.Koster: fenceinst = kosterPrefab; break;
                                case OnlineJSON.FenceType.Turret: fenceinst = turretPrefab; break;
                                // Fence types outside the known list are skipped instead of
                                // instantiated.
                                default: skip = true; break;
                            }
                            if(!skip)
                            {
                                OnlineFence newfence = Instantiate(fenceinst, newonlinehouse.transform).GetComponent<OnlineFence>();
                                newfence.health = OnlineHelpers.MakeFloat(opponents[i].fncs[j].hp);
                                newfence.damage = OnlineHelpers.MakeFloat(opponents[i].fncs[j].dmg);
                                newfence.transform.position = new Vector3(OnlineHelpers.MakeFloat(opponents[i].fncs[j].posx), OnlineHelpers.MakeFloat(opponents[i].fncs[j].posy), newfence.transform.position.z);
                                newfence.transform.localScale *= 2;
                                newfence.raid = this;
                                newfence.isOnline = true;
                                if(opponents[i].fncs[j].type == OnlineJSON.FenceType.ElectroWall || opponents[i].fncs[j].type == OnlineJSON.FenceType.Turret) newfence.generator = generator.GetComponent<OnlineGenerator>();
                                if(opponents[i].fncs[j].type == OnlineJSON.FenceType.Turret) newfence.SetZFHDJSON(opponents[i]);
                            }
                        }
                        onlineHouses.Add(newonlinehouse);
                    }
                }
            }
            #endregion
        }
        #region Create House Buttons
        // Buttons are rebuilt only without an error; on error the lost-connection panel is already
        // showing.
        if(!firebase.haveErrors)
        {
            foreach(Transform child in mapContent) Destroy(child.gameObject);
            int oh = 0;
            int m = 0;
            int z = 0;
            for(int i = 0; i < 6; i++)
            {
                int random = UnityEngine.Random.Range(0, 6);
                for(int j = 0; j < 6; j++)
                {
                    if(j == random)
                    {
                        switch(events[i])
                        {
                            case 0:
                                OnlineRaidHouse newhouse = Instantiate(housePrefab, mapContent).GetComponent<OnlineRaidHouse>();
                                newhouse.raid = this;
                                newhouse.houseID = oh;
                                oh++;
                                break;
                            case 1:
                                OnlineRaidHouse newonlinehouse = Instantiate(onlinehousePrefab, mapContent).GetComponent<OnlineRaidHouse>();
                                newonlinehouse.raid = this;
                                newonlinehouse.houseID = m;
                                // Fetched country indexes are range-checked, since they come from
                                // other players' records.
                                if(HasCountry(users[m].cntr)) newonlinehouse.flag.sprite = countriesData.countrydata[users[m].cntr].flag;
                                newonlinehouse.people.text = opponents[m].ppl.Count.ToString();
                                m++;
                                break;
                            case 2:
                                OnlineRaidHouse newzombiehouse = Instantiate(zombiecatchhousePrefab, mapContent).GetComponent<OnlineRaidHouse>();
                                newzombiehouse.raid = this;
                                newzombiehouse.houseID = z + 10;
                                z++;
                                break;
                            case 3:
                                OnlineRaidTrader newtrader = Instantiate(traderPrefab, mapContent).GetComponent<OnlineRaidTrader>();
                                newtrader.raid = this;
                                break;
                            case 4:
                                OnlineRaidTrader newgunner = Instantiate(gunnerPrefab, mapContent).GetComponent<OnlineRaidTrader>();
                                newgunner.raid = this;
                                break;
                            case 5:
                                OnlineRaidHouse newmhouse = Instantiate(mhousePrefab, mapContent).GetComponent<OnlineRaidHouse>();
                                newmhouse.raid = this;
                                newmhouse.isMilitary = true;
                                newmhouse.houseID = 0;
                                break;
                        }
                    }
                    else Instantiate(treePrefab[UnityEngine.Random.Range(0, treePrefab.Length)], mapContent);
                }
            }
        }
        #endregion

        #region Get my scores
        // Only the first build from Start asks for the rating; reloads keep the current myData.
        if(getRating)
        {
            firebase.isWorking = true;
            firebase.GetMyRating();
            while(firebase.isWorking) yield return new WaitForEndOfFrame();
            if(firebase.haveErrors)
            {
                lostConnectText.text = firebase.errorMessage;
                lostConnectPanel.SetActive(true);
            }
            else
            {
                myData = new OnlineJSON.OnlineUser();
                // The fetched record replaces the blank one just created.
                myData = JsonUtility.FromJson<OnlineJSON.OnlineUser>(firebase.snapshot.GetRawJsonValue());
            }
        }
        #endregion
        // Stops the loading animation; when no opponent was requested, it was not started in this
        // coroutine.
        uianim.SetTrigger("WaitStop");
    }

    /// <summary>
    /// Shares a screenshot with a text that includes the stored best offline score. On Android it
    /// captures the screen right away and sends it through an intent.
    /// </summary>
    public void DoShare()
    {
        sound.PlayOneShot(click);
        // iOS has no Android intents; its share captures the finished frame.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            StartCoroutine(iOSShare());
            return;
        }
        // The capture is written to persistentDataPath as shared.png, replacing the previous one.
        string imagePath = Path.Combine(Application.persistentDataPath, "shared.png");
        string url = "https://play.google.com/store/apps/details?id=com.norravo.zombieforesthd";
        Texture2D texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        texture.Apply();
        File.WriteAllBytes(imagePath, texture.EncodeToPNG());
        Destroy(texture);
        string shareText = Locale.GetDescription("sharetext") + " " + json.offscore.score.ToString() + ". " + Locale.GetDescription("sharejoin") + " " + url;
        AndroidShare(shareText, imagePath, url, "Zombie Forest HD");
    }

    /// <summary>
    /// Waits for the end of the frame so ReadPixels sees the finished image, then saves it and
    /// shares it with the score text.
    /// </summary>
    IEnumerator iOSShare()
    {
        yield return new WaitForEndOfFrame();
        string imagePath = Path.Combine(Application.persistentDataPath, "shared.png");
        string shareText = Locale.GetDescription("sharetext") + " " + json.offscore.score.ToString() + ". " + Locale.GetDescription("sharejoin");
        Texture2D texture = new Texture2D(Screen.width, Screen.height);
        texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        texture.Apply();
        File.WriteAllBytes(imagePath, texture.EncodeToPNG());
        Destroy(texture);
        NativeShare.Share(shareText, imagePath, null, "", "text/html", false, "Select sharing app");
    }

    public void AndroidShare(string shareText, string imagePath, string url, string subject = "")
    {
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        AndroidJavaObject uriObject = new AndroidJavaClass("android.net.Uri").CallStatic<AndroidJavaObject>("parse", "file://" + imagePath);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
        intentObject.Call<AndroidJavaObject>("setType", "image/png");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), shareText);
        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, subject);
        currentActivity.Call("startActivity", chooser);
    }

    public OnlineJSON.ZFHDJSON GetZFHDJSON() { return zfhdjson; }

    /// <summary>
    /// Bounds check used before indexing countrydata with a stored country value.
    /// </summary>
    private bool HasCountry(int index)
    {
        return index >= 0 && index < countriesData.countrydata.Count();
    }
}
