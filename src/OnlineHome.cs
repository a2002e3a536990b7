/*
 * Runs the home scene of a day and night survival loop around one save object, zfhdjson, which
 * comes from the loader, from Firebase through FirebaseZFHD, or from the local OnlineJSON store,
 * and which LateStart then turns into scene objects. By day Spawn releases a wave of zombies, and
 * Update polls the scene every two seconds until no Enemy or no Surv object is left, which leads
 * to NextNight or GameOver. NextNight settles food and water, may add a survivor, snapshots
 * fences, rolls new trader stock and a random event, and saves; NextDay then raises the day
 * counter, saves, and starts the next wave. The menu handlers for building, repair, trade, people,
 * zombies, battle, raid and lottery all edit zfhdjson directly and then refresh the resource
 * texts. Offline they save to the local store at once, while online many of them leave the change
 * in memory until a later DataSave or DataSaveWithLoading call writes it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Audio;
using Firebase.Database;

public class OnlineHome : MonoBehaviour
{
    public GameObject survPrefab;
    public GameObject zombiePrefab;
    public PeopleData peopleData;
    public ZombieData zombieData;
    public GunsData gunsData;
    public OnlineJSON json;
    public OnlineSwipe swipe;
    /// <summary>
    /// Chooses the storage path for the whole scene. When true, the local OnlineJSON store is
    /// loaded in Awake and written with json.Save; when false, FirebaseZFHD is used through the
    /// DataLoad, DataSave and DataSaveWithLoading coroutines.
    /// </summary>
    public bool offlineMode;

    /// <summary>
    /// Set in Awake from the object tagged Loader. It carries the save between scenes through
    /// GetZFHDJSON and SetZFHDJSON, and it holds leveltype, which tells the Loading scene where to
    /// go next.
    /// </summary>
    [HideInInspector]
    public Loader loader;
    /// <summary>
    /// Survivor components found by the last LoadPeople call. Spawn, NextNight, OpenMove and
    /// CloseMove loop over it, so it has to be refreshed whenever survivors are rebuilt, and
    /// LoadPeople does that at its end.
    /// </summary>
    OnlineSurv[] survs;

    [Header("BG")]
    public SpriteRenderer sky;
    public SpriteRenderer clouds1;
    public SpriteRenderer clouds2;
    public SpriteRenderer clouds3;

    [Header("UI")]
    public Animator uianim;
    public GameObject topPanel;
    public Text bulletsText;
    public Text foodText;
    public Text waterText;
    public Text woodText;
    public Text stoneText;
    public Text metalText;
    public Text medkitsText;
    public Text brainsText;
    public Image speedButtonIcon;
    public Sprite iconX1;
    public Sprite iconX2;
    public Sprite iconX4;
    public GameObject nextdayButton;
    public GameObject speedButton;
    public Text daysText;
    public GameObject deadPrefab;
    public Transform canvas;
    public Text newsurvName;
    public Text newsurvGun;
    public Image newsurvHead;
    public GameObject newsurvPanel;
    public GameObject warningPanel;
    public Text warningText;
    public GameObject resetaskPanel;
    public GameObject eventPanel;
    public Text eventInfo;
    public Button storeButton;
    public Slider waveSlider;

    [Header("Pause")]
    public GameObject pausePanel;
    public GameObject quitPanel;
    public AudioMixer sfxMixer;
    public AudioMixer musicMixer;
    public Slider sfxSlider;
    public Slider musicSlider;

    [Header("Move")]
    public GameObject movePanel;
    public Button moveButton;

    [Header("Repair")]
    public GameObject repairPanel;
    public Button repairButton;
    public GameObject repairaskPanel;
    public Button repairyesButton;
    public Text repaircostText;
    public AudioClip repairClip;

    [Header("Change")]
    public GameObject changePanel;
    public Button changeButton;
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
    /// <summary>
    /// Rows built by ChangeOpen for the player's side and the trader's side. CalculateChange prices
    /// them and MakeChange applies them, so both lists must come from the latest ChangeOpen, which
    /// MakeChange calls again after each trade.
    /// </summary>
    List<OnlineTradeItem> ourList;
    List<OnlineTradeItem> traderList;
    public Text tradeDecision;
    public Button tradeButton;
    public GameObject guninfoPanel;
    public Image guninfoIcon;
    public Text guninfoName;
    public Text guninfoRange;
    public Text guninfoRate;
    public Text guninfoClip;
    public Text guninfoDamage;

    [Header("Battle")]
    public Button battleButton;
    public GameObject battlePanel;
    public GameObject battlePeoplePanel;
    public GameObject battlePropsPanel;
    public Slider battleBulletsSlider;
    public Slider battleMedsSlider;
    public Text battleBulletsSliderCounter;
    public Text battleMedsSliderCounter;
    public Text battleBullets;
    public Text battleMeds;
    public Text battlePeople;
    public Transform battlePeopleContent;
    public GameObject battlePeoplePrefab;

    [Header("Raid")]
    public GameObject raidPanel;
    public Button raidButton;

    [Header("Build")]
    public Button buildButton;
    public GameObject buildPanel;
    public ScrollRect buildScroll;
    public Button buildroomButton;
    public Button buildzagonButton;
    public Button buildtrapButton;
    public Button buildfilterButton;
    public Button buildverstakButton;
    public Button buildbullets50Button;
    public Button buildbullets100Button;
    public Button buildminaButton;
    public Button buildprovolokaButton;
    public Button buildwoodwallButton;
    public Button buildstonewallButton;
    public Button buildmetalwallButton;
    public Button buildzhbwallButton;
    public Button buildgeneratorButton;
    public Button buildelectrowallButton;
    public Button buildkosterButton;
    public Button buildcarButton;
    public Button buildsafeButton;
    public Button buildgen2Button;
    public Button buildturretButton;
    public Text buildroomTitle;
    public Text buildzagonTitle;
    public Text buildverstakTitle;
    public Text buildtrapTitle;
    public Text buildfilterTitle;
    public Text buildgeneratorTitle;
    public Text buildcarTitle;
    public Text buildsafeTitle;
    public Text buildgen2Title;
    public Text roomcostStone;
    public Text roomcostMetal;
    public Text carcostDetails;
    public Text safecostDetails;
    public Text gen2costDetails;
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
    /// No code here activates rooms[0]. LoadRooms and BuildRoom switch on rooms[1] upward, and
    /// BuildRoom can reach index 7, so the array needs eight entries.
    /// </summary>
    public GameObject[] rooms;
    public BoxCollider2D roomCollider;
    /// <summary>
    /// BuildZagon allows zgn to grow to 2 at most, so only the first two entries are ever switched
    /// on.
    /// </summary>
    public GameObject[] zagons;
    public GameObject generator;
    public GameObject safe;
    public GameObject verstak;
    public ParticleSystem dust;
    public AudioClip buildClip;
    /// <summary>
    /// Working copy of rms. The room cost formulas and the index of the next room to show use it,
    /// and BuildRoom writes it back to rms after each build.
    /// </summary>
    int currentRooms = 1;

    [Header("People")]
    public Button peopleButton;
    public GameObject peoplePanel;
    public Text peopleName;
    public Image peopleAva;
    public Text peopleCounter;
    public Text peoplegunName;
    public Image peoplegunPic;
    public Text peoplegunRange;
    public Text peoplegunRate;
    public Text peoplegunClip;
    public Text peoplegunDamage;
    public Slider peopleST;
    public Slider peopleHP;
    public Slider peopleLV;
    public GameObject peopleSTplus;
    public GameObject peopleHPplus;
    public GameObject peopleLVplus;
    public Text peopleExp;
    public Slider peopleExpSlider;
    public GameObject peopleExpPoints;
    public Text peopleExpPointsCounter;
    public GameObject changegunPanel;
    public GameObject changegunItem;
    public Transform changegunContent;
    /// <summary>
    /// Index into ppl of the person shown in the people panel. PeopleOpen resets it to 0, and
    /// PeopleLeft and PeopleRight keep it within 0 to Count minus 1.
    /// </summary>
    int currentPeople;
    string changedgunID;

    [Header("Zombies")]
    public Button zombiesButton;
    public GameObject zombiesPanel;
    public GameObject zombieItem;
    public Transform zombieContent;
    public Text zombieCount;
    public GameObject zombiefeedPanel;
    public GameObject zombiefeedItem;
    public Transform zombiefeedContent;
    public GameObject zombieupgradePanel;
    public Slider zombieupgradeSlider;
    public Image zombieupgradeHead;
    public Text zombieupgradeLvl;
    public Text zombieupgradeExp;
    public Button zombieupgradeComplete;
    public AudioClip lvlupClip;
    public AudioClip feedClip;
    /// <summary>
    /// Id of the zombie that receives experience. OpenZombieFeed sets it and ZombieFeed reads it,
    /// so the feed list must be opened before ZombieFeed runs.
    /// </summary>
    string feededZID;

    [Header("Rating")]
    public CountriesData countriesData;
    public GameObject ratingPanel;
    public Button ratingButton;
    public GameObject ratingItem;
    public Transform ratingContent;
    public Text ratingMy;
    /// <summary>
    /// Stays null until the first successful GetRatings. After that RatingsOpen reuses the list for
    /// the life of this component and makes no new request.
    /// </summary>
    List<OnlineJSON.OnlineUser> ratingCache = null;
    OnlineJSON.OnlineUser ratingmyCache = null;

    [Header("Lottery")]
    public OnlineLottery lottery;
    public GameObject lotteryPanel;
    public GameObject lotteryWheelPanel;
    public Button lotteryButton;
    public Button lotteryPlayButton;
    public Text ticketsCount;
    public Text lotteryZtoticket;
    public GameObject lotteryWinPanel;
    public Image lotteryWinGunIcon;
    public Image lotteryWinResIcon;
    public Text lotteryWinGunName;
    public Text lotteryWinResCount;
    public Text lotteryLose;

    [Header("Award")]
    public GameObject awardButton;
    public Ads ads;
    public GameObject awardPanel;
    public GameObject awardaskPanel;
    public Text awardBullets;
    public Text awardFood;
    public Text awardWater;
    public Text awardWood;
    public Text awardStone;
    public Text awardMetal;
    public Text awardMedkits;

    [Header("GameOver")]
    public GameObject gameoverPanel;
    public Text livedDays;
    public Text killedZombies;
    public Text lostSurvs;
    public GameObject highscore;
    public Text totalScore;

    [Header("Firebase")]
    public GameObject lostConnectPanel;
    public Text lostConnectText;
    /// <summary>
    /// The single save object every handler reads and edits. The UI texts and the spawned objects
    /// are rebuilt from it, and it is what the save calls write.
    /// </summary>
    OnlineJSON.ZFHDJSON zfhdjson;
    /// <summary>
    /// Assigned only in online mode, because Awake fetches it only when offlineMode is false. The
    /// rating and Data coroutines use it, so they are reached only from online paths.
    /// </summary>
    FirebaseZFHD firebase;

    [Header("Audio")]
    public AudioSource sound;
    public AudioClip click;
    public AudioClip[] zombieVoices;
    public AudioClip[] bodyFalls;
    public AudioClip[] meleeHits;
    public AudioSource music;
    public AudioClip dayMusic;
    public AudioClip nightMusic;

    [Header("Particles")]
    public ParticleSystem shotParticle;
    public ParticleSystem bloodParticle;
    public ParticleSystem bulletParticle;
    public ParticleSystem foodParticle;
    public ParticleSystem woodParticle;
    public ParticleSystem metalParticle;
    public ParticleSystem stoneParticle;
    public ParticleSystem waterParticle;
    public ParticleSystem medkitParticle;
    public ParticleSystem stars;
    public ParticleSystem explosionParticle;
    public ParticleSystem microdust;
    public ParticleSystem smokepuffParticle;
    public GameObject firePrefab;

    [Header("Rain")]
    public ParticleSystem rain;
    public AudioSource rainSound;
    public AudioClip[] thunderClips;
    /// <summary>
    /// Set at the start of RainStart and RainStop rather than after the fade. This means the next
    /// Update already sees the new state and schedules the opposite toggle.
    /// </summary>
    bool isRain;
    bool isNight;
    /// <summary>
    /// Time.time at which Update next starts or stops rain. Because Time.time stops while timeScale
    /// is 0, the timer also stops during pause.
    /// </summary>
    float timetorain;
    /// <summary>
    /// Next thunder time. It is only checked while it rains at night, and RainStart sets it 10 to
    /// 25 seconds ahead.
    /// </summary>
    float timetothunder;

    /// <summary>
    /// Turned on by Spawn only after the last zombie of the wave has been created. Update turns it
    /// off when the wave ends in NextNight or GameOver, so each outcome runs once.
    /// </summary>
    bool zCheck;
    float timetocheck;
    /// <summary>
    /// Shared buffer for Update's two tag searches. It first holds Enemy objects and is then reused
    /// for Surv objects.
    /// </summary>
    GameObject[] enemies;

    /// <summary>
    /// Finds the loader, wires up Ads, and gets a save before anything is built. LateStart must not
    /// run until zfhdjson is set, which is why the online read path calls it only from DataLoad
    /// after the read succeeds.
    /// </summary>
    void Awake()
    {
        GameObject gmobj = GameObject.FindGameObjectWithTag("Loader");
        if (gmobj != null)
        {
            loader = GameObject.FindGameObjectWithTag("Loader").GetComponent<Loader>();
        }

        // The Ads component sits on the loader object. Setting ads.home gives it a reference back
        // to this scene controller.
        ads = loader.GetComponent<Ads>();
        ads.home = this;
        if (!offlineMode)
        {
            firebase = gmobj.GetComponent<FirebaseZFHD>();
            // If the loader already holds a save, it is used as it is, with no network read.
            // Otherwise DataLoad fetches it from Firebase and calls LateStart when the read ends.
            if (loader.GetZFHDJSON() != null)
            {
                zfhdjson = loader.GetZFHDJSON();
                LateStart();
            }
            else
            {
                StartCoroutine(DataLoad());
            }
        }
        else
        {
            // Offline the save is read from the local store synchronously, so LateStart can follow
            // at once.
            json.Load();
            zfhdjson = json.GetZFHDJSON();
            LateStart();
        }

        // The first rain toggle is scheduled 25 to 300 seconds after the scene loads.
        timetorain = Time.time + Random.Range(25f, 300f);
    }

    /// <summary>
    /// Normalizes the loaded save and then builds the scene from it. Gun hp values of 0 are
    /// replaced, held back battle stock is returned, and battle flags are cleared, all before the
    /// Load calls read the data. The day or night branch then picks the music, buttons and
    /// coroutine for the stored phase.
    /// </summary>
    void LateStart()
    {
        for(int i = 0; i < zfhdjson.guns.Count; i++)
        {
            // A gun hp of 0 is treated as unset and given a random value. Random.Range with ints
            // excludes its upper bound, so 65 to 101 yields 65 to 100.
            if(zfhdjson.guns[i].hp == 0)
            {
                zfhdjson.guns[i].hp = Random.Range(65, 101);
            }
        }
        if (zfhdjson.trdr != null)
        {
            // Trader guns are reset with the same rule, but over 0 to 100, so a trader gun can be
            // given 0 again.
            for (int i = 0; i < zfhdjson.trdr.guns.Count; i++)
            {
                if (zfhdjson.trdr.guns[i].hp == 0)
                {
                    zfhdjson.trdr.guns[i].hp = Random.Range(0, 101);
                }
            }
        }
        // GotoBattle moves the chosen amounts out of blts and meds into bb and bm. Here whatever
        // is left in bb and bm is added back and zeroed. Example: blts 180 and bb 120 become blts
        // 300 and bb 0.
        if(zfhdjson.bb > 0)
        {
            zfhdjson.blts += zfhdjson.bb;
            zfhdjson.bb = 0;
        }
        if (zfhdjson.bm > 0)
        {
            zfhdjson.meds += zfhdjson.bm;
            zfhdjson.bm = 0;
        }

        for (int i = 0; i < zfhdjson.ppl.Count; i++)
        {
            // The btl flags set by GotoBattle are cleared, so no person stays marked from an
            // earlier battle.
            if (zfhdjson.ppl[i].btl == 1)
            {
                zfhdjson.ppl[i].btl = 0;
            }
        }

        // LoadPeople indexes guns by owner, and LoadFences links fences to the generator that
        // LoadZagon may activate, so this order keeps the data each step reads ready beforehand.
        LoadRes();
        LoadRooms();
        LoadPeople();
        LoadZagon();
        LoadFences();

        // A save taken during the day resumes the wave: buttons are locked, the wave slider is
        // shown, and Spawn starts again from its first zombie.
        if (zfhdjson.isd)
        {
            music.clip = dayMusic;
            music.Play();
            ButtonsActivate(false);
            daysText.color = new Color(50f / 255f, 50f / 255f, 50f / 255f);
            nextdayButton.SetActive(false);
            waveSlider.gameObject.SetActive(true);
            daysText.text = Locale.GetDescription("day") + " " + zfhdjson.day;
            StartCoroutine(Spawn());
        }
        else
        {
            speedButton.SetActive(false);
            waveSlider.gameObject.SetActive(false);

            // At night the battle button is clickable only while btl is 1. NextNight and BuildCar
            // set that value, and GotoBattle clears it.
            if (zfhdjson.btl == 1)
            {
                battleButton.enabled = true;
            }
            else
            {
                battleButton.enabled = false;
            }

            daysText.color = new Color(255f / 255f, 255f / 255f, 255f / 255f);
            daysText.text = Locale.GetDescription("night") + " " + zfhdjson.day;
            StartCoroutine(NightSky());
        }
    }

    /// <summary>
    /// Runs two independent timers. The wave check runs every two seconds once zCheck is on, and
    /// the rain timer alternates between starting and stopping rain, adding thunder only while it
    /// rains at night.
    /// </summary>
    private void Update()
    {
        if(zCheck && Time.time > timetocheck)
        {
            enemies = GameObject.FindGameObjectsWithTag("Enemy");
            // The slider fills as zombies die. Example: day 4 gives a maxValue of 12, and 5
            // enemies left shows 7.
            waveSlider.value = waveSlider.maxValue - enemies.Length;
            // No Enemy objects left means the wave is over. zCheck is cleared first so the night
            // transition is not started again.
            if (enemies.Length == 0)
            {
                zCheck = false;
                NextNight();
            }
            // With no Surv object left the game is lost. Both checks run in the same pass, two
            // seconds apart from the previous pass.
            enemies = GameObject.FindGameObjectsWithTag("Surv");
            if (enemies.Length == 0)
            {
                zCheck = false;
                GameOver();
            }

            timetocheck = Time.time + 2f;
        }

        if (Time.time >= timetorain)
        {
            // Rain lasts 25 to 120 seconds, and a dry spell lasts 50 to 300 seconds before the
            // next shower.
            if (!isRain)
            {
                StartCoroutine(RainStart());
                timetorain = Time.time + Random.Range(25f, 120f);
            }
            else
            {
                StartCoroutine(RainStop());
                timetorain = Time.time + Random.Range(50f, 300f);
            }
        }

        if (isRain && isNight && Time.time >= timetothunder)
        {
            StartCoroutine(ThunderBlink());
            timetothunder = Time.time + Random.Range(5f, 25f);
        }
    }

    /// <summary>
    /// Flashes the sky grey for 0.10 to 0.15 seconds and then restores the colour captured before
    /// the flash, so the day or night tint returns. It then plays one random thunder clip.
    /// </summary>
    IEnumerator ThunderBlink()
    {
        Color color = sky.color;
        sky.color = new Color(0.5f, 0.5f, 0.5f, 1f);
        yield return new WaitForSeconds(Random.Range(0.1f, 0.15f));
        sky.color = color;
        rainSound.PlayOneShot(thunderClips[Random.Range(0, thunderClips.Length)]);
    }

    /// <summary>
    /// Starts the particles and fades rainSound in from 0. Thirty end-of-frame steps of 0.02 bring
    /// the volume to 0.6.
    /// </summary>
    IEnumerator RainStart()
    {
        isRain = true;
        rain.Play();
        timetothunder = Time.time + Random.Range(10f, 25f);

        rainSound.volume = 0f;
        rainSound.Play();
        for (int i = 0; i < 30; i++)
        {
            yield return new WaitForEndOfFrame();
            rainSound.volume += 0.02f;
        }
    }

    /// <summary>
    /// Fades out by the same thirty steps and then forces the volume to 0 and stops the audio, so
    /// the volume is exactly 0 even if it was not 0.6 when the fade began.
    /// </summary>
    IEnumerator RainStop()
    {
        isRain = false;

        for (int i = 0; i < 30; i++)
        {
            yield return new WaitForEndOfFrame();
            rainSound.volume -= 0.02f;
        }
        rainSound.volume = 0f;
        rainSound.Stop();

        rain.Stop();
    }

    /// <summary>
    /// Copies the resource counters into the top panel texts. It has to be called after every
    /// change to zfhdjson, because nothing else updates these texts.
    /// </summary>
    public void LoadRes()
    {
        bulletsText.text = zfhdjson.blts.ToString();
        foodText.text = zfhdjson.food.ToString();
        waterText.text = zfhdjson.wtr.ToString();
        woodText.text = zfhdjson.wood.ToString();
        stoneText.text = zfhdjson.stn.ToString();
        metalText.text = zfhdjson.mtl.ToString();
        medkitsText.text = zfhdjson.meds.ToString();
        // Shows people against capacity, where capacity is rms times 2. Example: 3 people with rms
        // 2 shows "3/4". NextNight uses the same capacity to decide whether a new survivor
        // arrives.
        brainsText.text = zfhdjson.ppl.Count + "/" + (zfhdjson.rms * 2).ToString();
    }

    /// <summary>
    /// Shows the room objects for rms and sizes roomCollider to match.
    /// </summary>
    private void LoadRooms()
    {
        currentRooms = zfhdjson.rms;
        // The loop starts at 1, so rms 3 activates rooms[1] and rooms[2].
        for(int i = 1; i < currentRooms; i++)
        {
            rooms[i].SetActive(true);
        }
        // The collider grows once per pair of rooms: each step raises the offset y by 1.5 and the
        // height by 3. Counts outside 1 to 8 match no case and leave the collider as it was.
        switch (currentRooms)
        {
            case 1:
            case 2:
                roomCollider.offset = new Vector2(-9.4f, 1f);
                roomCollider.size = new Vector2(27.5f, 5f);
                break;
            case 3:
            case 4:
                roomCollider.offset = new Vector2(-9.4f, 2.5f);
                roomCollider.size = new Vector2(27.5f, 8f);
                break;
            case 5:
            case 6:
                roomCollider.offset = new Vector2(-9.4f, 4f);
                roomCollider.size = new Vector2(27.5f, 11f);
                break;
            case 7:
            case 8:
                roomCollider.offset = new Vector2(-9.4f, 5.5f);
                roomCollider.size = new Vector2(27.5f, 14f);
                break;
        }
    }

    /// <summary>
    /// Spawns one survivor per ppl entry at the position stored as strings, with z set to -1.
    /// </summary>
    private void LoadPeople()
    {
        for (int i = 0; i < zfhdjson.ppl.Count; i++)
        {
            OnlineSurv surv = Instantiate(survPrefab, new Vector3(OnlineHelpers.MakeFloat(zfhdjson.ppl[i].posx), OnlineHelpers.MakeFloat(zfhdjson.ppl[i].posy), -1f), Quaternion.identity).GetComponent<OnlineSurv>();
            surv.skin = zfhdjson.ppl[i].skin;
            surv.peopleID = zfhdjson.ppl[i].id;
            // Every person must own exactly one gun entry. FindIndex returns -1 when no gun has
            // this owner id, and indexing guns with -1 throws.
            surv.guntype = zfhdjson.guns[zfhdjson.guns.FindIndex(x => x.own == surv.peopleID)].gun;
            surv.ST = zfhdjson.ppl[i].st;
            surv.HP = zfhdjson.ppl[i].hp;
            surv.LV = zfhdjson.ppl[i].lv;
            // sortingID is the list index, so it is renumbered every time the people are rebuilt.
            surv.sortingID = i;
            surv.home = this;
        }

        survs = null;
        // FindObjectsOfType returns only active objects, so survivors deactivated by ReloadPeople
        // are left out even though their Destroy has not happened yet.
        survs = FindObjectsOfType<OnlineSurv>();
    }

    /// <summary>
    /// Removes every survivor object and rebuilds all of them from ppl. Handlers call this after
    /// any change to people, guns or positions.
    /// </summary>
    private void ReloadPeople()
    {
        GameObject[] spawned = GameObject.FindGameObjectsWithTag("Surv");
        for (int i = 0; i < spawned.Length; i++)
        {
            // Destroy takes effect only at the end of the frame. Deactivating first keeps these
            // objects out of the FindObjectsOfType call that LoadPeople makes in the same frame.
            spawned[i].SetActive(false);
            Destroy(spawned[i]);
        }
        LoadPeople();
    }

    /// <summary>
    /// Recreates each stored fence from its type, position, hp and dmg. The stored values are
    /// strings parsed by MakeFloat.
    /// </summary>
    private void LoadFences()
    {
        for (int i = 0; i < zfhdjson.fncs.Count; i++)
        {
            GameObject toprefab = null;
            // Each FenceType that can appear in fncs needs a case here. Otherwise toprefab stays
            // null and Instantiate fails.
            switch (zfhdjson.fncs[i].type)
            {
                case OnlineJSON.FenceType.Mina:
                    toprefab = minaPrefab;
                    break;

                case OnlineJSON.FenceType.Provoloka:
                    toprefab = provolokaPrefab;
                    break;

                case OnlineJSON.FenceType.WoodWall:
                    toprefab = woodwallPrefab;
                    break;

                case OnlineJSON.FenceType.StoneWall:
                    toprefab = stonewallPrefab;
                    break;

                case OnlineJSON.FenceType.MetalWall:
                    toprefab = metalwallPrefab;
                    break;

                case OnlineJSON.FenceType.ZhbWall:
                    toprefab = zhbwallPrefab;
                    break;

                case OnlineJSON.FenceType.ElectroWall:
                    toprefab = electrowallPrefab;
                    break;

                case OnlineJSON.FenceType.Koster:
                    toprefab = kosterPrefab;
                    break;

                case OnlineJSON.FenceType.Turret:
                    toprefab = turretPrefab;
                    break;
            }

            OnlineFence fence = Instantiate(toprefab, new Vector3(OnlineHelpers.MakeFloat(zfhdjson.fncs[i].posx), OnlineHelpers.MakeFloat(zfhdjson.fncs[i].posy), -1f), Quaternion.identity).GetComponent<OnlineFence>();
            fence.health = OnlineHelpers.MakeFloat(zfhdjson.fncs[i].hp);
            fence.damage = OnlineHelpers.MakeFloat(zfhdjson.fncs[i].dmg);
            fence.home = this;
            // Only these two fence types get a reference to the generator component.
            if (zfhdjson.fncs[i].type == OnlineJSON.FenceType.ElectroWall || zfhdjson.fncs[i].type == OnlineJSON.FenceType.Turret)
                fence.generator = generator.GetComponent<OnlineGenerator>();
        }
    }

    /// <summary>
    /// Same deactivate-then-destroy pattern as ReloadPeople, so later FindObjectsOfType calls in
    /// the same frame see only the rebuilt fences.
    /// </summary>
    private void ReloadFences()
    {
        GameObject[] spawned = GameObject.FindGameObjectsWithTag("Fence");
        for (int i = 0; i < spawned.Length; i++)
        {
            spawned[i].SetActive(false);
            Destroy(spawned[i]);
        }
        LoadFences();
    }

    /// <summary>
    /// Shows the built structures that the save records. Enclosure objects for zgn are shown, the
    /// generator for gen above 0 (and upgraded again when gen is 2), and the objects for tls and
    /// safe when above 0.
    /// </summary>
    private void LoadZagon()
    {
        for (int i = 0; i < zfhdjson.zgn; i++)
        {
            zagons[i].SetActive(true);
        }
        if (zfhdjson.gen > 0)
        {
            generator.SetActive(true);
            if (zfhdjson.gen == 2)
            {
                generator.GetComponent<OnlineGenerator>().Upgrade();
            }
        }
        if (zfhdjson.tls > 0)
        {
            verstak.SetActive(true);
        }
        if (zfhdjson.safe > 0)
        {
            safe.SetActive(true);
        }
    }

    /// <summary>
    /// Releases a wave of 3 × day zombies one by one, each with 5 × day + 50 health. Example: day 5
    /// gives 15 zombies of 75 health. The delay between spawns is 0.51 to 1.91 seconds of scaled
    /// time, so higher speed settings shorten it.
    /// </summary>
    IEnumerator Spawn()
    {
        int zcount = 0;
        int zmax = 3 * zfhdjson.day;
        for(int i = 0; i < survs.Length; i++)
        {
            survs[i].isFight = true;
        }
        waveSlider.maxValue = zmax;
        waveSlider.value = 0;
        while (zcount < zmax)
        {
            Vector3 pos = new Vector3();
            pos.x = -20.5f;
            pos.y = Random.Range(-3.83f, -3.92f);
            // The int overload of Random.Range gives z from 2 to 9, so zombies fall on different
            // depth values.
            pos.z = Random.Range(2, 10);
            OnlineZombie zombie = Instantiate(zombiePrefab, pos, Quaternion.identity).GetComponent<OnlineZombie>();
            zombie.home = this;
            zombie.zhealth = 5 * zfhdjson.day + 50;
            zcount++;
            yield return new WaitForSeconds(Random.Range(0.51f, 1.91f));
        }
        // zCheck is set only after the last spawn. If it were set earlier, Update could see zero
        // enemies between spawns and end the wave early.
        zCheck = true;
    }

    /// <summary>
    /// Darkens the sky over 50 steps of 0.02 seconds. Each channel drops by 0.8 in total, and cloud
    /// alpha drops by the same amount. Buttons are hidden during the fade and shown again at its
    /// end. The change is relative to the current colours, so it only lines up if DaySky adds back
    /// the same 0.8.
    /// </summary>
    IEnumerator NightSky()
    {
        isNight = true;
        HideInterface(false);
        Color color = sky.color;
        Color cloudsColor = clouds1.color;
        for (int i = 1; i <= 50; i++)
        {
            color.r -= 0.8f / 50;
            color.g -= 0.8f / 50;
            color.b -= 0.8f / 50;
            cloudsColor.a -= 0.8f / 50;
            sky.color = color;
            clouds1.color = cloudsColor;
            clouds2.color = cloudsColor;
            clouds3.color = cloudsColor;
            yield return new WaitForSeconds(0.02f);
            // Night music, the stars and the next day button come in on the final step, once the
            // sky is fully dark.
            if (i == 50)
            {
                nextdayButton.SetActive(true);
                waveSlider.gameObject.SetActive(false);
                music.clip = nightMusic;
                music.Play();
                stars.Play();
                daysText.text = Locale.GetDescription("night") + " " + zfhdjson.day;
            }
        }
        HideInterface(true);
    }

    /// <summary>
    /// Exact inverse of NightSky's colour steps, which brings the sky back to its day colour. It
    /// switches to day music and clears the stars afterwards. Unlike NightSky it does not hide the
    /// buttons.
    /// </summary>
    IEnumerator DaySky()
    {
        isNight = false;
        Color color = sky.color;
        Color cloudsColor = clouds1.color;
        for (int i = 1; i <= 50; i++)
        {
            color.r += 0.8f / 50;
            color.g += 0.8f / 50;
            color.b += 0.8f / 50;
            cloudsColor.a += 0.8f / 50;
            sky.color = color;
            clouds1.color = cloudsColor;
            clouds2.color = cloudsColor;
            clouds3.color = cloudsColor;
            yield return new WaitForSeconds(0.02f);
        }
        music.clip = dayMusic;
        music.Play();
        stars.Stop();
        stars.Clear();
        daysText.text = Locale.GetDescription("day") + " " + zfhdjson.day;
    }

    /// <summary>
    /// Ends a won day and prepares the night. It sets food and water income and upkeep, may add a
    /// survivor, snapshots fence damage, rolls new trader stock, may run a random event, and then
    /// saves. The save comes after all of these, so everything the night changed is written
    /// together.
    /// </summary>
    private void NextNight()
    {
        for (int i = 0; i < survs.Length; i++)
        {
            survs[i].isFight = false;
        }
        // Resets speed to x1, so the night fade and the menus run at normal speed whatever was
        // chosen during the wave.
        DefaultSpeed();
        StartCoroutine(NightSky());
        ButtonsActivate(true);
        daysText.color = new Color(255f / 255f, 255f / 255f, 255f / 255f);
        daysText.text = Locale.GetDescription("night") + " " + zfhdjson.day;

        // The int Random.Range excludes its top, so income is 0 to 2 × trp inclusive. Example: trp
        // 3 gives 0 to 6 food. Water uses fltr the same way.
        zfhdjson.food += Random.Range(0, zfhdjson.trp * 2 + 1);
        zfhdjson.wtr += Random.Range(0, zfhdjson.fltr * 2 + 1);

        // Each person present at the start eats and drinks once. The upkeep is 2, or 1 if only 1
        // is left. With nothing left, there is an even chance that a random person dies. Example:
        // 3 people and 3 food give 3, then 1, then 0, then a coin flip for the third person. The
        // count never goes below 0.
        int brains = zfhdjson.ppl.Count;
        for (int i = 0; i < brains; i++)
        {
            // brains counts the people still to be handled after deaths, so a death shortens the
            // remaining upkeep and the check stops once no one is left.
            if (zfhdjson.food == 0 && brains != 0)
            {
                if (Random.Range(0, 2) == 1)
                {
                    brains--;
                    int deadID = Random.Range(0, zfhdjson.ppl.Count);
                    DeadSurv deadsurv = Instantiate(deadPrefab, canvas).GetComponent<DeadSurv>();
                    deadsurv.deadname.text = zfhdjson.ppl[deadID].name;
                    deadsurv.deadinfo.text = Locale.GetDescription("diedhunger");
                    deadsurv.deadpic.sprite = peopleData.head[zfhdjson.ppl[deadID].skin];
                    // The dead person's gun stays in guns but becomes unowned, so it shows up for
                    // trading and gun changes.
                    zfhdjson.guns[zfhdjson.guns.FindIndex(x => x.own == zfhdjson.ppl[deadID].id)].own = "";
                    zfhdjson.ppl.RemoveAt(deadID);
                    ReloadPeople();
                }
            }
            else if (zfhdjson.food == 1)
            {
                zfhdjson.food--;
            }
            else
            {
                zfhdjson.food -= 2;
            }

            if (zfhdjson.wtr == 0 && brains != 0)
            {
                if (Random.Range(0, 2) == 1)
                {
                    brains--;
                    int deadID = Random.Range(0, zfhdjson.ppl.Count);
                    DeadSurv deadsurv = Instantiate(deadPrefab, canvas).GetComponent<DeadSurv>();
                    deadsurv.deadname.text = zfhdjson.ppl[deadID].name;
                    deadsurv.deadinfo.text = Locale.GetDescription("diedthirst");
                    deadsurv.deadpic.sprite = peopleData.head[zfhdjson.ppl[deadID].skin];
                    zfhdjson.guns[zfhdjson.guns.FindIndex(x => x.own == zfhdjson.ppl[deadID].id)].own = "";
                    zfhdjson.ppl.RemoveAt(deadID);
                    ReloadPeople();
                }
            }
            else if (zfhdjson.wtr == 1)
            {
                zfhdjson.wtr--;
            }
            else
            {
                zfhdjson.wtr -= 2;
            }
        }

        // At most one newcomer arrives per night, and only while ppl is below the rms × 2
        // capacity.
        if (zfhdjson.rms * 2 > zfhdjson.ppl.Count)
        {
            string name = Names.GenerateName();

            GunsData.GunType[] guns = { GunsData.GunType.Makarov, GunsData.GunType.DE, GunsData.GunType.Glock, GunsData.GunType.Colt, GunsData.GunType.SigSauer };
            int skin = Random.Range(0, 50);
            int gun = Random.Range(0, guns.Length);
            string id = OnlineHelpers.GenerateShortID();
            // Positions and exp are stored as invariant-culture strings, so MakeFloat reads them
            // the same way on devices whose locale uses a comma as the decimal mark.
            zfhdjson.ppl.Add(new OnlineJSON.OnlinePeople { name = name, skin = skin, id = id, posx = Random.Range(5.01f, 6.51f).ToString("F3", CultureInfo.InvariantCulture.NumberFormat), posy = (-4f).ToString("F3", CultureInfo.InvariantCulture.NumberFormat), st = 0, hp = 0, lv = 0, lvl = 1, exp = 0f.ToString("F2", CultureInfo.InvariantCulture.NumberFormat) });
            // A newcomer gets one of five starter guns at 25 to 100 hp.
            zfhdjson.guns.Add(new OnlineJSON.OnlineGuns { gun = guns[gun], own = id, hp = Random.Range(25, 101) });
            ReloadPeople();
            newsurvName.text = name;
            newsurvGun.text = Locale.GetDescription("weapon") + ": " + Helpers.GetGunName(guns[gun]);
            newsurvHead.sprite = peopleData.head[skin];
            newsurvPanel.SetActive(true);
        }

        speedButton.SetActive(false);

        // fncs is rebuilt from the live fences so damage taken during the wave is saved. Turrets
        // are also returned to their start position.
        OnlineFence[] fences = FindObjectsOfType<OnlineFence>();
        zfhdjson.fncs.Clear();
        for (int i = 0; i < fences.Length; i++)
        {
            zfhdjson.fncs.Add(new OnlineJSON.OnlineFences { hp = fences[i].health.ToString("F1", CultureInfo.InvariantCulture.NumberFormat), dmg = fences[i].damage.ToString("F1", CultureInfo.InvariantCulture.NumberFormat), type = fences[i].fenceType, posx = fences[i].transform.position.x.ToString("F3", CultureInfo.InvariantCulture.NumberFormat), posy = fences[i].transform.position.y.ToString("F3", CultureInfo.InvariantCulture.NumberFormat) });
            if (fences[i].fenceType == OnlineJSON.FenceType.Turret)
            {
                fences[i].StartPosition();
            }
        }

        // raid is set and rdtm is set to 8 each night. With car above 0, rd2 and btl are set as
        // well, which gives a second raid and makes the battle button available.
        zfhdjson.isd = false;
        zfhdjson.raid = true;
        zfhdjson.rdtm = 8;
        if (zfhdjson.car > 0)
        {
            zfhdjson.rd2 = true;
            zfhdjson.btl = 1;
        }
        if(zfhdjson.btl == 1)
        {
            battleButton.enabled = true;
        }
        else
        {
            battleButton.enabled = false;
        }

        // The trader is replaced every night, so stock left over from the last night is lost.
        // Upper bounds are exclusive. Example: day 4 gives blts 20 to 97 and meds 8 to 27.
        zfhdjson.trdr = new OnlineJSON.OnlineTrader();
        zfhdjson.trdr.blts = Random.Range(5 * zfhdjson.day, 12 * zfhdjson.day + 50);
        zfhdjson.trdr.food = Random.Range(5 * zfhdjson.day, 6 * zfhdjson.day + 25);
        zfhdjson.trdr.wtr = Random.Range(5 * zfhdjson.day, 6 * zfhdjson.day + 25);
        zfhdjson.trdr.wood = Random.Range(5 * zfhdjson.day, 8 * zfhdjson.day + 30);
        zfhdjson.trdr.stn = Random.Range(5 * zfhdjson.day, 8 * zfhdjson.day + 30);
        zfhdjson.trdr.mtl = Random.Range(5 * zfhdjson.day, 8 * zfhdjson.day + 30);
        zfhdjson.trdr.meds = Random.Range(2 * zfhdjson.day, 4 * zfhdjson.day + 12);
        zfhdjson.trdr.guns = new List<OnlineJSON.OnlineGuns>();
        // Up to two guns of any type, at 0 to 100 hp. A single detail is added with a 3 percent
        // chance.
        int gcount = Random.Range(0, 3);
        for (int i = 0; i < gcount; i++)
        {
            zfhdjson.trdr.guns.Add(new OnlineJSON.OnlineGuns { gun = (GunsData.GunType)UnityEngine.Random.Range(0, System.Enum.GetNames(typeof(GunsData.GunType)).Length), own = "", hp = Random.Range(0, 101) });
        }
        if(UnityEngine.Random.value <= 0.03f)
        {
            zfhdjson.trdr.dtl = 1;
        }

        // One night in four, on average, gets a random event. It runs before the save, so what it
        // changes is saved too.
        if (Random.Range(0, 4) == 0)
            RandomEvent();

        if (!offlineMode)
        {
            StartCoroutine(DataSave());
        }
        else
        {
            json.Save();
        }
        // The award button appears once per night; AwardResult and NextDay hide it again.
        awardButton.SetActive(true);
        uianim.SetTrigger("Award");
        LoadRes();
    }

    /// <summary>
    /// Switches to day and starts the wave. The save happens while isd is true and day has already
    /// been raised, so a reload during the wave resumes that same day through LateStart.
    /// </summary>
    public void NextDay()
    {
        sound.PlayOneShot(click);
        speedButton.SetActive(true);
        awardButton.SetActive(false);
        zfhdjson.isd = true;
        zfhdjson.day++;
        StartCoroutine(DaySky());
        daysText.color = new Color(50f / 255f, 50f / 255f, 50f / 255f);
        nextdayButton.SetActive(false);
        waveSlider.gameObject.SetActive(true);
        daysText.text = Locale.GetDescription("day") + " " + zfhdjson.day;
        ButtonsActivate(false);

        if (!offlineMode)
        {
            StartCoroutine(DataSave());
        }
        else
        {
            json.Save();
        }
        StartCoroutine(Spawn());
    }

    public void CloseNewSurv()
    {
        sound.PlayOneShot(click);
        newsurvPanel.SetActive(false);
    }

    /// <summary>
    /// Moving mode hides the top panel and lets each survivor and each fence be dragged until
    /// CloseMove runs.
    /// </summary>
    public void OpenMove()
    {
        CloseAllPanels();

        sound.PlayOneShot(click);
        topPanel.SetActive(false);
        movePanel.SetActive(true);
        for (int i = 0; i < survs.Length; i++)
        {
            survs[i].EnableMove();
        }
        OnlineFence[] fences = FindObjectsOfType<OnlineFence>();
        for (int i = 0; i < fences.Length; i++)
        {
            fences[i].EnableMove();
        }
    }

    /// <summary>
    /// Writes the dragged positions back into ppl and fncs as invariant-culture strings and then
    /// rebuilds both from the data. Online the new positions are only kept in memory until the next
    /// save call.
    /// </summary>
    public void CloseMove()
    {
        sound.PlayOneShot(click);
        topPanel.SetActive(true);
        movePanel.SetActive(false);
        for (int i = 0; i < survs.Length; i++)
        {
            survs[i].DisableMove();

            // People are matched by peopleID rather than by index, because survs order comes from
            // FindObjectsOfType and not from ppl.
            int id = zfhdjson.ppl.FindIndex(x => x.id == survs[i].peopleID);
            OnlineJSON.OnlinePeople tmp = zfhdjson.ppl[id];
            tmp.posx = survs[i].transform.position.x.ToString("F3", CultureInfo.InvariantCulture.NumberFormat);
            zfhdjson.ppl[id] = tmp;
            tmp = zfhdjson.ppl[id];
            tmp.posy = survs[i].transform.position.y.ToString("F3", CultureInfo.InvariantCulture.NumberFormat);
            zfhdjson.ppl[id] = tmp;
        }
        OnlineFence[] fences = FindObjectsOfType<OnlineFence>();
        zfhdjson.fncs.Clear();
        for (int i = 0; i < fences.Length; i++)
        {
            fences[i].DisableMove();
            zfhdjson.fncs.Add(new OnlineJSON.OnlineFences { hp = fences[i].health.ToString("F1", CultureInfo.InvariantCulture.NumberFormat), dmg = fences[i].damage.ToString("F1", CultureInfo.InvariantCulture.NumberFormat), type = fences[i].fenceType, posx = fences[i].transform.position.x.ToString("F3", CultureInfo.InvariantCulture.NumberFormat), posy = fences[i].transform.position.y.ToString("F3", CultureInfo.InvariantCulture.NumberFormat) });
        }

        if (offlineMode)
        {
            json.Save();
        }
        ReloadPeople();
        ReloadFences();
    }

    /// <summary>
    /// Closes the main menu panels before another one opens. ratingPanel and ratingButton may be
    /// left unassigned in the scene, so they are checked for null.
    /// </summary>
    public void CloseAllPanels()
    {
        buildPanel.SetActive(false);
        movePanel.SetActive(false);
        repairPanel.SetActive(false);
        peoplePanel.SetActive(false);
        zombiesPanel.SetActive(false);
        changePanel.SetActive(false);
        raidPanel.SetActive(false);
        if (ratingPanel != null)
            ratingPanel.SetActive(false);
    }

    /// <summary>
    /// Changes only the Button component's enabled flag, so the buttons stay visible but ignore
    /// clicks. HideInterface is the method that shows and hides them.
    /// </summary>
    void ButtonsActivate(bool isEnabled)
    {
        buildButton.enabled = isEnabled;
        repairButton.enabled = isEnabled;
        moveButton.enabled = isEnabled;
        peopleButton.enabled = isEnabled;
        zombiesButton.enabled = isEnabled;
        changeButton.enabled = isEnabled;
        raidButton.enabled = isEnabled;
        storeButton.enabled = isEnabled;
        battleButton.enabled = isEnabled;
        lotteryButton.enabled = isEnabled;
        if (ratingButton != null)
            ratingButton.enabled = isEnabled;
    }

    /// <summary>
    /// Cycles the speed through x1, x2, x4 and back to x1. It also sets every active AudioSource's
    /// pitch to the new scale, so sound keeps pace with the game. At timeScale 0, during pause, no
    /// case matches and nothing changes.
    /// </summary>
    public void ChangeSpeed()
    {
        switch ((int)Time.timeScale)
        {
            case 1:
                sound.PlayOneShot(click);
                Time.timeScale = 2;
                speedButtonIcon.sprite = iconX2;
                AudioSource[] audios;
                audios = FindObjectsOfType<AudioSource>();
                foreach (AudioSource audio in audios)
                    audio.pitch = Time.timeScale;
                break;

            case 2:
                sound.PlayOneShot(click);
                Time.timeScale = 4;
                speedButtonIcon.sprite = iconX4;
                audios = FindObjectsOfType<AudioSource>();
                foreach (AudioSource audio in audios)
                    audio.pitch = Time.timeScale;
                break;

            case 4:
                sound.PlayOneShot(click);
                Time.timeScale = 1;
                speedButtonIcon.sprite = iconX1;
                audios = FindObjectsOfType<AudioSource>();
                foreach (AudioSource audio in audios)
                    audio.pitch = Time.timeScale;
                break;
        }
    }

    /// <summary>
    /// Resets speed to x1 together with the icon and the audio pitch. NextNight and PauseClose call
    /// it.
    /// </summary>
    public void DefaultSpeed()
    {
        Time.timeScale = 1;
        speedButtonIcon.sprite = iconX1;
        AudioSource[] audios;
        audios = FindObjectsOfType<AudioSource>();
        foreach (AudioSource audio in audios)
            audio.pitch = Time.timeScale;
    }

    /// <summary>
    /// timeScale 0 freezes Time.time, the scaled WaitForSeconds delays and physics. The sliders
    /// start from the stored PlayerPrefs values, which are 0 if they were never saved.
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
    /// Always resumes at x1, because DefaultSpeed follows, so a x2 or x4 choice made before pausing
    /// is dropped. The slider values are stored for the next PauseOpen.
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
    /// Maps a 0 to 1 slider to decibels as 20 × log10(v²), which equals 40 × log10(v). Example: 0.5
    /// gives about -12 dB and 1 gives 0 dB. At 0, log10 is negative infinity, so -80 is used as the
    /// floor.
    /// </summary>
    public void VolumeMusic()
    {
        float vol = 20f * Mathf.Log10(musicSlider.value * musicSlider.value);
        if (float.IsInfinity(vol))
        {
            vol = -80;
        }
        musicMixer.SetFloat("Vol", vol);
    }

    public void VolumeSFX()
    {
        float vol = 20f * Mathf.Log10(sfxSlider.value * sfxSlider.value);
        if (float.IsInfinity(vol))
        {
            vol = -80;
        }
        sfxMixer.SetFloat("Vol", vol);
    }

    public void QuitOpen()
    {
        sound.PlayOneShot(click);
        quitPanel.SetActive(true);
    }

    /// <summary>
    /// Online, the loader's save is cleared, so the next home load reads fresh from Firebase, and
    /// the scene changes only after the save succeeds. Offline, the save already lives on disk, and
    /// an ad has an even chance of showing unless no-ads is set.
    /// </summary>
    public void QuitYes()
    {
        sound.PlayOneShot(click);
        Time.timeScale = 1;
        loader.leveltype = Loader.LevelType.MM;
        if (!offlineMode)
        {
            loader.SetZFHDJSON(null);
            StartCoroutine(DataSaveWithLoading());
        }
        else
        {
            if (!loader.CheckNoAds() && Random.value >= 0.5f)
            {
                ads.ShowAds();
            }
            SceneManager.LoadScene("Loading");
        }
    }

    public void QuitNo()
    {
        sound.PlayOneShot(click);
        quitPanel.SetActive(false);
    }

    /// <summary>
    /// Sets each build button's enabled flag from the current stock and shows the cost and count
    /// texts. Most Build handlers subtract their costs without rechecking them, so they rely on
    /// this refresh after each change.
    /// </summary>
    public void RefreshBuild()
    {
        // The room cost rises with each room: stone is 48 + 8 × (currentRooms - 1) and metal is 24
        // + 4 × (currentRooms - 1). Example: with 3 rooms the next one costs 64 stone and 40
        // metal.
        roomcostMetal.text = (24 + (currentRooms - 1) * 4).ToString();
        roomcostStone.text = (48 + (currentRooms - 1) * 8).ToString();
        if (zfhdjson.stn >= (48 + (currentRooms - 1) * 8) && zfhdjson.mtl >= (24 + (currentRooms - 1) * 4))
            buildroomButton.enabled = true;
        else
            buildroomButton.enabled = false;

        if (zfhdjson.wood >= 6 && zfhdjson.mtl >= 30)
            buildzagonButton.enabled = true;
        else
            buildzagonButton.enabled = false;

        if (zfhdjson.food >= 2 && zfhdjson.mtl >= 4)
            buildtrapButton.enabled = true;
        else
            buildtrapButton.enabled = false;

        if (zfhdjson.wood >= 2 && zfhdjson.mtl >= 3)
            buildfilterButton.enabled = true;
        else
            buildfilterButton.enabled = false;

        if (zfhdjson.wood >= 6 && zfhdjson.mtl >= 14)
            buildverstakButton.enabled = true;
        else
            buildverstakButton.enabled = false;

        if (zfhdjson.blts >= 20 && zfhdjson.mtl >= 20)
            buildminaButton.enabled = true;
        else
            buildminaButton.enabled = false;

        if (zfhdjson.wood >= 8 && zfhdjson.mtl >= 12)
            buildprovolokaButton.enabled = true;
        else
            buildprovolokaButton.enabled = false;

        if (zfhdjson.wood >= 12 && zfhdjson.stn >= 2)
            buildkosterButton.enabled = true;
        else
            buildkosterButton.enabled = false;

        if (zfhdjson.wood >= 36 && zfhdjson.mtl >= 4)
            buildwoodwallButton.enabled = true;
        else
            buildwoodwallButton.enabled = false;

        if (zfhdjson.stn >= 36 && zfhdjson.mtl >= 4)
            buildstonewallButton.enabled = true;
        else
            buildstonewallButton.enabled = false;

        if (zfhdjson.mtl >= 36 && zfhdjson.wood >= 4)
            buildmetalwallButton.enabled = true;
        else
            buildmetalwallButton.enabled = false;

        if (zfhdjson.mtl >= 36 && zfhdjson.stn >= 36)
            buildzhbwallButton.enabled = true;
        else
            buildzhbwallButton.enabled = false;

        // These fences also need gen above 0, and the turret further down needs it as well.
        if (zfhdjson.wood >= 8 && zfhdjson.mtl >= 18 && zfhdjson.gen > 0)
            buildelectrowallButton.enabled = true;
        else
            buildelectrowallButton.enabled = false;

        if (zfhdjson.wood >= 6 && zfhdjson.mtl >= 18)
            buildgeneratorButton.enabled = true;
        else
            buildgeneratorButton.enabled = false;

        // The car and the safe can each be built once. The detail texts show the stock against the
        // cost, for example "10/24".
        if (zfhdjson.dtl >= 24 && zfhdjson.car < 1)
            buildcarButton.enabled = true;
        else
            buildcarButton.enabled = false;
        carcostDetails.text = zfhdjson.dtl + "/" + 24;

        if (zfhdjson.dtl >= 36 && zfhdjson.safe < 1)
            buildsafeButton.enabled = true;
        else
            buildsafeButton.enabled = false;
        safecostDetails.text = zfhdjson.dtl + "/" + 36;

        if (zfhdjson.dtl >= 12 && zfhdjson.gen < 2)
            buildgen2Button.enabled = true;
        else
            buildgen2Button.enabled = false;
        gen2costDetails.text = zfhdjson.dtl + "/" + 12;

        if (zfhdjson.mtl >= 30 && zfhdjson.dtl >= 2 && zfhdjson.gen > 0)
            buildturretButton.enabled = true;
        else
            buildturretButton.enabled = false;

        if (zfhdjson.mtl >= 25 && zfhdjson.wood >= 6)
        {
            buildbullets50Button.enabled = true;
        }
        else
        {
            buildbullets50Button.enabled = false;
        }

        if (zfhdjson.mtl >= 50 && zfhdjson.wood >= 10)
        {
            buildbullets100Button.enabled = true;
        }
        else
        {
            buildbullets100Button.enabled = false;
        }

        buildroomTitle.text = Locale.GetDescription("oroom") + " (" + zfhdjson.rms + ")";
        buildzagonTitle.text = Locale.GetDescription("ozagon") + " (" + zfhdjson.zgn + ")";
        buildgeneratorTitle.text = Locale.GetDescription("ogenerator") + " (" + zfhdjson.gen + ")";
        buildverstakTitle.text = Locale.GetDescription("tools") + " (" + zfhdjson.tls + ")";
        buildtrapTitle.text = Locale.GetDescription("trap") + " (" + zfhdjson.trp + ")";
        buildfilterTitle.text = Locale.GetDescription("filter") + " (" + zfhdjson.fltr + ")";
        buildsafeTitle.text = Locale.GetDescription("osafe") + " (" + zfhdjson.safe + ")";
        buildcarTitle.text = Locale.GetDescription("ocar") + " (" + zfhdjson.car + ")";
        // The gen2 count is 0 while gen is 0 or 1, and 1 once gen is 2.
        buildgen2Title.text = Locale.GetDescription("ogen2") + " (" + Mathf.Clamp(zfhdjson.gen - 1, 0, 1) + ")";
    }

    public void BuildOpen()
    {
        sound.PlayOneShot(click);
        CloseAllPanels();
        buildPanel.SetActive(true);
        RefreshBuild();
    }

    public void BuildClose()
    {
        sound.PlayOneShot(click);
        buildPanel.SetActive(false);
    }

    public void BuildLeft()
    {
        sound.PlayOneShot(click);
        // Moves the scroll by a fixed share of its length, computed from the child count. Example:
        // 10 children give 10 × 400 + 9 × 40 - 840 = 3520, so each press moves 880 / 3520 = 0.25
        // and four presses cross the whole range.
        float buildstep = 880f / ((buildScroll.content.childCount * 400) + ((buildScroll.content.childCount - 1) * 40) - 840);
        buildScroll.horizontalNormalizedPosition -= buildstep;
    }

    public void BuildRight()
    {
        sound.PlayOneShot(click);
        float buildstep = 880f / ((buildScroll.content.childCount * 400) + ((buildScroll.content.childCount - 1) * 40) - 840);
        buildScroll.horizontalNormalizedPosition += buildstep;
    }

    /// <summary>
    /// Built once: the guard on gen below 1 blocks a repeat, and the cost is 6 wood and 18 mtl.
    /// </summary>
    public void BuildGenerator()
    {
        if (zfhdjson.gen < 1)
        {
            zfhdjson.wood -= 6;
            zfhdjson.mtl -= 18;
            sound.PlayOneShot(buildClip);
            microdust.transform.position = generator.transform.position;
            microdust.Play();
            generator.SetActive(true);
            LoadRes();
            zfhdjson.gen++;
            if (offlineMode)
            {
                json.Save();
            }
            RefreshBuild();
        }
    }

    /// <summary>
    /// Costs 12 dtl and sets gen straight to 2 while activating the generator. A gen of 0 therefore
    /// jumps to 2 without the first build.
    /// </summary>
    public void BuildGenerator2()
    {
        if (zfhdjson.gen < 2)
        {
            zfhdjson.dtl -= 12;
            sound.PlayOneShot(buildClip);
            microdust.transform.position = generator.transform.position;
            microdust.Play();
            generator.SetActive(true);
            generator.GetComponent<OnlineGenerator>().Upgrade();
            LoadRes();
            zfhdjson.gen = 2;
            if (offlineMode)
            {
                json.Save();
            }
            RefreshBuild();
        }
    }

    /// <summary>
    /// Building the car sets rd2 and btl at once, so the second raid and the battle become
    /// available on the same night.
    /// </summary>
    public void BuildCar()
    {
        if (zfhdjson.car < 1)
        {
            zfhdjson.dtl -= 24;
            sound.PlayOneShot(buildClip);
            zfhdjson.car++;
            zfhdjson.rd2 = true;
            zfhdjson.btl = 1;
            if (offlineMode)
            {
                json.Save();
            }
            RefreshBuild();
            battleButton.enabled = true;
        }
    }

    /// <summary>
    /// safe above 0 changes GameOver's loss, so stocks keep at least 80 percent instead of 50
    /// percent.
    /// </summary>
    public void BuildSafe()
    {
        if (zfhdjson.safe < 1)
        {
            zfhdjson.dtl -= 36;
            sound.PlayOneShot(buildClip);
            dust.transform.position = safe.transform.position;
            dust.Play();
            safe.SetActive(true);
            zfhdjson.safe++;
            if (offlineMode)
            {
                json.Save();
            }
            RefreshBuild();
        }
    }

    /// <summary>
    /// fenceIndex is cast to FenceType, so the buttons must pass the enum's int value. Each case
    /// charges the cost that RefreshBuild checks and stores a new fence at full health near x 0.
    /// ReloadFences then spawns it together with the others from fncs.
    /// </summary>
    public void BuildFence(int fenceIndex)
    {
        sound.PlayOneShot(click);
        switch ((OnlineJSON.FenceType)fenceIndex)
        {
            case OnlineJSON.FenceType.Mina:
                zfhdjson.blts -= 20;
                zfhdjson.mtl -= 20;
                zfhdjson.fncs.Add(new OnlineJSON.OnlineFences { hp = OnlineHelpers.GetMaxHealth(OnlineJSON.FenceType.Mina).ToString("F1", CultureInfo.InvariantCulture.NumberFormat), dmg = OnlineHelpers.GetFenceDamage(OnlineJSON.FenceType.Mina).ToString("F1", CultureInfo.InvariantCulture.NumberFormat), type = OnlineJSON.FenceType.Mina, posx = 0.ToString("F3", CultureInfo.InvariantCulture.NumberFormat), posy = (-4.3f).ToString("F3", CultureInfo.InvariantCulture.NumberFormat) });
                break;
            case OnlineJSON.FenceType.Provoloka:
                zfhdjson.wood -= 8;
                zfhdjson.mtl -= 12;
                // The Provoloka entry is placed at y -4.1 instead of -4.3.
                zfhdjson.fncs.Add(new OnlineJSON.OnlineFences { hp = OnlineHelpers.GetMaxHealth(OnlineJSON.FenceType.Provoloka).ToString("F1", CultureInfo.InvariantCulture.NumberFormat), dmg = OnlineHelpers.GetFenceDamage(OnlineJSON.FenceType.Provoloka).ToString("F1", CultureInfo.InvariantCulture.NumberFormat), type = OnlineJSON.FenceType.Provoloka, posx = 0.ToString("F3", CultureInfo.InvariantCulture.NumberFormat), posy = (-4.1f).ToString("F3", CultureInfo.InvariantCulture.NumberFormat) });
                break;
            case OnlineJSON.FenceType.WoodWall:
                zfhdjson.wood -= 36;
                zfhdjson.mtl -= 4;
                zfhdjson.fncs.Add(new OnlineJSON.OnlineFences { hp = OnlineHelpers.GetMaxHealth(OnlineJSON.FenceType.WoodWall).ToString("F1", CultureInfo.InvariantCulture.NumberFormat), dmg = OnlineHelpers.GetFenceDamage(OnlineJSON.FenceType.WoodWall).ToString("F1", CultureInfo.InvariantCulture.NumberFormat), type = OnlineJSON.FenceType.WoodWall, posx = 0.ToString("F3", CultureInfo.InvariantCulture.NumberFormat), posy = (-4.3f).ToString("F3", CultureInfo.InvariantCulture.NumberFormat) });
                break;
            case OnlineJSON.FenceType.StoneWall:
                zfhdjson.stn -= 36;
                zfhdjson.mtl -= 4;
                zfhdjson.fncs.Add(new OnlineJSON.OnlineFences { hp = OnlineHelpers.GetMaxHealth(OnlineJSON.FenceType.StoneWall).ToString("F1", CultureInfo.InvariantCulture.NumberFormat), dmg = OnlineHelpers.GetFenceDamage(OnlineJSON.FenceType.StoneWall).ToString("F1", CultureInfo.InvariantCulture.NumberFormat), type = OnlineJSON.FenceType.StoneWall, posx = 0.ToString("F3", CultureInfo.InvariantCulture.NumberFormat), posy = (-4.3f).ToString("F3", CultureInfo.InvariantCulture.NumberFormat) });
                break;
            case OnlineJSON.FenceType.MetalWall:
                zfhdjson.mtl -= 36;
                zfhdjson.wood -= 4;
                zfhdjson.fncs.Add(new OnlineJSON.OnlineFences { hp = OnlineHelpers.GetMaxHealth(OnlineJSON.FenceType.MetalWall).ToString("F1", CultureInfo.InvariantCulture.NumberFormat), dmg = OnlineHelpers.GetFenceDamage(OnlineJSON.FenceType.MetalWall).ToString("F1", CultureInfo.InvariantCulture.NumberFormat), type = OnlineJSON.FenceType.MetalWall, posx = 0.ToString("F3", CultureInfo.InvariantCulture.NumberFormat), posy = (-4.3f).ToString("F3", CultureInfo.InvariantCulture.NumberFormat) });
                break;
            case OnlineJSON.FenceType.ZhbWall:
                zfhdjson.mtl -= 36;
                zfhdjson.stn -= 36;
                zfhdjson.fncs.Add(new OnlineJSON.OnlineFences { hp = OnlineHelpers.GetMaxHealth(OnlineJSON.FenceType.ZhbWall).ToString("F1", CultureInfo.InvariantCulture.NumberFormat), dmg = OnlineHelpers.GetFenceDamage(OnlineJSON.FenceType.ZhbWall).ToString("F1", CultureInfo.InvariantCulture.NumberFormat), type = OnlineJSON.FenceType.ZhbWall, posx = 0.ToString("F3", CultureInfo.InvariantCulture.NumberFormat), posy = (-4.3f).ToString("F3", CultureInfo.InvariantCulture.NumberFormat) });
                break;
            case OnlineJSON.FenceType.ElectroWall:
                zfhdjson.wood -= 8;
                zfhdjson.mtl -= 18;
                zfhdjson.fncs.Add(new OnlineJSON.OnlineFences { hp = OnlineHelpers.GetMaxHealth(OnlineJSON.FenceType.ElectroWall).ToString("F1", CultureInfo.InvariantCulture.NumberFormat), dmg = OnlineHelpers.GetFenceDamage(OnlineJSON.FenceType.ElectroWall).ToString("F1", CultureInfo.InvariantCulture.NumberFormat), type = OnlineJSON.FenceType.ElectroWall, posx = 0.ToString("F3", CultureInfo.InvariantCulture.NumberFormat), posy = (-4.3f).ToString("F3", CultureInfo.InvariantCulture.NumberFormat) });
                break;
            case OnlineJSON.FenceType.Koster:
                zfhdjson.wood -= 12;
                zfhdjson.stn -= 2;
                zfhdjson.fncs.Add(new OnlineJSON.OnlineFences { hp = OnlineHelpers.GetMaxHealth(OnlineJSON.FenceType.Koster).ToString("F1", CultureInfo.InvariantCulture.NumberFormat), dmg = OnlineHelpers.GetFenceDamage(OnlineJSON.FenceType.Koster).ToString("F1", CultureInfo.InvariantCulture.NumberFormat), type = OnlineJSON.FenceType.Koster, posx = 0.ToString("F3", CultureInfo.InvariantCulture.NumberFormat), posy = (-4.3f).ToString("F3", CultureInfo.InvariantCulture.NumberFormat) });
                break;
            case OnlineJSON.FenceType.Turret:
                zfhdjson.dtl -= 2;
                zfhdjson.mtl -= 30;
                zfhdjson.fncs.Add(new OnlineJSON.OnlineFences { hp = OnlineHelpers.GetMaxHealth(OnlineJSON.FenceType.Turret).ToString("F1", CultureInfo.InvariantCulture.NumberFormat), dmg = OnlineHelpers.GetFenceDamage(OnlineJSON.FenceType.Turret).ToString("F1", CultureInfo.InvariantCulture.NumberFormat), type = OnlineJSON.FenceType.Turret, posx = 0.ToString("F3", CultureInfo.InvariantCulture.NumberFormat), posy = (-4.3f).ToString("F3", CultureInfo.InvariantCulture.NumberFormat) });
                break;
        }
        sound.PlayOneShot(buildClip);
        microdust.transform.position = new Vector3(0f, -4.3f, 0f);
        microdust.Play();
        if (offlineMode)
        {
            json.Save();
        }
        LoadRes();
        RefreshBuild();
        ReloadFences();
    }

    /// <summary>
    /// Room count is capped at 8 by the rms guard, which accepts up to 7. The cost uses
    /// currentRooms before the increment, so it matches the price RefreshBuild showed.
    /// </summary>
    public void BuildRoom()
    {
        if (zfhdjson.rms <= 7)
        {
            zfhdjson.stn -= (48 + (currentRooms - 1) * 8);
            zfhdjson.mtl -= (24 + (currentRooms - 1) * 4);
            sound.PlayOneShot(buildClip);
            // rooms[currentRooms] is the next hidden room, because rooms 0 to currentRooms - 1 are
            // already shown.
            dust.transform.position = rooms[currentRooms].transform.position;
            dust.Play();
            rooms[currentRooms].SetActive(true);
            currentRooms++;
            switch (currentRooms)
            {
                case 1:
                case 2:
                    roomCollider.offset = new Vector2(-9.4f, 1f);
                    roomCollider.size = new Vector2(27.5f, 5f);
                    break;
                case 3:
                case 4:
                    roomCollider.offset = new Vector2(-9.4f, 2.5f);
                    roomCollider.size = new Vector2(27.5f, 8f);
                    break;
                case 5:
                case 6:
                    roomCollider.offset = new Vector2(-9.4f, 4f);
                    roomCollider.size = new Vector2(27.5f, 11f);
                    break;
                case 7:
                case 8:
                    roomCollider.offset = new Vector2(-9.4f, 5.5f);
                    roomCollider.size = new Vector2(27.5f, 14f);
                    break;
            }
            zfhdjson.rms = currentRooms;
            if (offlineMode)
            {
                json.Save();
            }
            LoadRes();
            RefreshBuild();
        }
    }

    /// <summary>
    /// At most two enclosures. The next one is zagons[zgn], and zgn is increased after it is shown.
    /// </summary>
    public void BuildZagon()
    {
        if (zfhdjson.zgn <= 1)
        {
            zfhdjson.wood -= 6;
            zfhdjson.mtl -= 30;
            sound.PlayOneShot(buildClip);
            dust.transform.position = zagons[zfhdjson.zgn].transform.position;
            dust.Play();
            zagons[zfhdjson.zgn].SetActive(true);
            LoadRes();
            zfhdjson.zgn++;
            if (offlineMode)
            {
                json.Save();
            }
            RefreshBuild();
        }
    }

    /// <summary>
    /// Built once, and only with rms of at least 2. Each failed condition shows its own warning.
    /// </summary>
    public void BuildVerstak()
    {
        sound.PlayOneShot(click);
        if (zfhdjson.tls < 1)
        {
            if (zfhdjson.rms >= 2)
            {
                zfhdjson.wood -= 6;
                zfhdjson.mtl -= 14;
                zfhdjson.tls++;
                if (offlineMode)
                {
                    json.Save();
                }

                sound.PlayOneShot(buildClip);
                microdust.transform.position = verstak.transform.position;
                microdust.Play();
                verstak.SetActive(true);
                LoadRes();
                RefreshBuild();
            }
            else
            {
                WarningOpen(Locale.GetDescription("otoolsroom"));
            }
        }
        else
        {
            WarningOpen(Locale.GetDescription("toolsone"));
        }
    }

    /// <summary>
    /// Each build adds 1 to trp, and NextNight's food income goes up to 2 × trp, so every build
    /// raises the maximum by 2. No cap is applied.
    /// </summary>
    public void BuildTrap()
    {
        sound.PlayOneShot(click);
        zfhdjson.food -= 2;
        zfhdjson.mtl -= 4;
        zfhdjson.trp += 1;
        if (offlineMode)
        {
            json.Save();
        }
        LoadRes();
        RefreshBuild();
    }

    /// <summary>
    /// Same pattern as BuildTrap: each build adds 1 to fltr, and that raises the maximum water
    /// income by 2.
    /// </summary>
    public void BuildFilter()
    {
        sound.PlayOneShot(click);
        zfhdjson.wood -= 2;
        zfhdjson.mtl -= 3;
        zfhdjson.fltr += 1;
        if (offlineMode)
        {
            json.Save();
        }
        LoadRes();
        RefreshBuild();
    }

    /// <summary>
    /// Needs tls equal to 1. This handler shows a warning instead of building when it is not.
    /// </summary>
    public void BuildBullets50()
    {
        sound.PlayOneShot(click);
        if (zfhdjson.tls == 1)
        {
            zfhdjson.wood -= 6;
            zfhdjson.mtl -= 25;
            zfhdjson.blts += 50;
            if (offlineMode)
            {
                json.Save();
            }
            LoadRes();
            RefreshBuild();
        }
        else
        {
            WarningOpen(Locale.GetDescription("toolsneed"));
        }
    }

    public void BuildBullets100()
    {
        sound.PlayOneShot(click);
        if (zfhdjson.tls == 1)
        {
            zfhdjson.wood -= 10;
            zfhdjson.mtl -= 50;
            zfhdjson.blts += 100;
            if (offlineMode)
            {
                json.Save();
            }
            LoadRes();
            RefreshBuild();
        }
        else
        {
            WarningOpen(Locale.GetDescription("toolsneed"));
        }
    }

    /// <summary>
    /// Plays no click, because the calling handler has already played one.
    /// </summary>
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
    /// Rebuilds the list from zmbs on every open. The health bar maximum is 50 + (lvl - 1) × 25, so
    /// level 3 gives 100. The count text compares the total against zgn × 20.
    /// </summary>
    public void ZombiesOpen()
    {
        sound.PlayOneShot(click);
        CloseAllPanels();
        foreach (Transform child in zombieContent)
        {
            Destroy(child.gameObject);
        }
        for (int i = 0; i < zfhdjson.zmbs.Count; i++)
        {
            OnlineZombieItem item = Instantiate(zombieItem, zombieContent).GetComponent<OnlineZombieItem>();
            item.zhead.sprite = zombieData.head[zfhdjson.zmbs[i].skin];
            item.zhealth.minValue = 0;
            item.zhealth.maxValue = 50 + (zfhdjson.zmbs[i].lvl - 1) * 25;
            item.zhealth.value = OnlineHelpers.MakeFloat(zfhdjson.zmbs[i].hp);
            item.zlvl.text = Locale.GetDescription("lvl") + " " + zfhdjson.zmbs[i].lvl;
            item.zombieID = zfhdjson.zmbs[i].id;
            item.home = this;
        }
        zombieCount.text = zfhdjson.zmbs.Count + "/" + (zfhdjson.zgn * 20).ToString();
        zombiesPanel.SetActive(true);
    }

    public void ZombiesClose()
    {
        sound.PlayOneShot(click);
        zombiesPanel.SetActive(false);
    }

    /// <summary>
    /// Lists every zombie except the target as a feed candidate and remembers the target's id for
    /// ZombieFeed.
    /// </summary>
    public void OpenZombieFeed(string zID)
    {
        sound.PlayOneShot(click);
        foreach (Transform child in zombiefeedContent)
        {
            Destroy(child.gameObject);
        }
        for (int i = 0; i < zfhdjson.zmbs.Count; i++)
        {
            if (zID != zfhdjson.zmbs[i].id)
            {
                OnlineZombieItem item = Instantiate(zombiefeedItem, zombiefeedContent).GetComponent<OnlineZombieItem>();
                item.zhead.sprite = zombieData.head[zfhdjson.zmbs[i].skin];
                item.zhealth.minValue = 0;
                item.zhealth.maxValue = 50 + (zfhdjson.zmbs[i].lvl - 1) * 25;
                item.zhealth.value = OnlineHelpers.MakeFloat(zfhdjson.zmbs[i].hp);
                item.zlvl.text = Locale.GetDescription("lvl") + " " + zfhdjson.zmbs[i].lvl;
                item.zombieID = zfhdjson.zmbs[i].id;
                item.home = this;
            }
        }
        zombiefeedPanel.SetActive(true);
        feededZID = zID;
    }

    public void CloseZombieFeed()
    {
        sound.PlayOneShot(click);
        zombiefeedPanel.SetActive(false);
    }

    /// <summary>
    /// Consumes the ticked zombies and adds their value as experience to the zombie stored in
    /// feededZID, then starts the level-up animation. A candidate with the same skin gives (lvl -
    /// 1) × 100 + exp × 4, any other gives (lvl - 1) × 25 + exp. Example: a level 3 candidate with
    /// exp 20 gives 280 if the skin matches and 70 if it does not.
    /// </summary>
    public void ZombieFeed()
    {
        sound.PlayOneShot(feedClip);
        int itemscount = 0;
        float expRate = 0;
        int zskin = zfhdjson.zmbs[zfhdjson.zmbs.FindIndex(x => x.id == feededZID)].skin;
        foreach (Transform child in zombiefeedContent)
        {
            OnlineZombieItem tempitem = child.GetComponent<OnlineZombieItem>();
            if (tempitem.zcheck.isOn)
            {
                itemscount++;
                // Indexes are searched again by id on each pass, because RemoveAt shifts the later
                // entries.
                int id = zfhdjson.zmbs.FindIndex(x => x.id == tempitem.zombieID);
                if (zfhdjson.zmbs[id].skin == zskin)
                {
                    expRate += (zfhdjson.zmbs[id].lvl - 1) * 100 + (OnlineHelpers.MakeFloat(zfhdjson.zmbs[id].exp) * 4);
                }
                else
                {
                    expRate += (zfhdjson.zmbs[id].lvl - 1) * 25 + OnlineHelpers.MakeFloat(zfhdjson.zmbs[id].exp);
                }
                zfhdjson.zmbs.RemoveAt(id);
            }
        }

        if (itemscount > 0)
        {
            zombiesPanel.SetActive(false);
            zombiefeedPanel.SetActive(false);

            // The target's index is found after the removals, because they may have moved it.
            int zID = zfhdjson.zmbs.FindIndex(x => x.id == feededZID);
            zombieupgradeSlider.minValue = 0;
            zombieupgradeSlider.maxValue = 100;
            zombieupgradeSlider.value = OnlineHelpers.MakeFloat(zfhdjson.zmbs[zID].exp) % 100;
            zombieupgradeHead.sprite = zombieData.head[zfhdjson.zmbs[zID].skin];
            zombieupgradeLvl.text = Locale.GetDescription("lvl") + " " + zfhdjson.zmbs[zID].lvl;
            zombieupgradeExp.text = Mathf.RoundToInt(expRate).ToString();
            zombieupgradeComplete.enabled = false;
            zombieupgradePanel.SetActive(true);
            // The coroutine receives the level and exp from before the gain, so it can animate
            // from the old values while the save below already holds the new ones.
            StartCoroutine(ZombieUpgrade(Mathf.RoundToInt(expRate), zfhdjson.zmbs[zID].lvl, Mathf.RoundToInt(OnlineHelpers.MakeFloat(zfhdjson.zmbs[zID].exp))));
            // exp absorbs the gain, and each whole 100 becomes a level, capped at 100. Health
            // refills to the new maximum. Example: level 2 with exp 50 plus 280 gives 330, which
            // becomes level 5 with exp 30 and hp 150.
            zfhdjson.zmbs[zID].exp = (OnlineHelpers.MakeFloat(zfhdjson.zmbs[zID].exp) + expRate).ToString("F1", CultureInfo.InvariantCulture.NumberFormat);
            zfhdjson.zmbs[zID].lvl += Mathf.FloorToInt(OnlineHelpers.MakeFloat(zfhdjson.zmbs[zID].exp) / 100f);
            zfhdjson.zmbs[zID].lvl = Mathf.Clamp(zfhdjson.zmbs[zID].lvl, 1, 100);
            zfhdjson.zmbs[zID].exp = (OnlineHelpers.MakeFloat(zfhdjson.zmbs[zID].exp) % 100).ToString("F1", CultureInfo.InvariantCulture.NumberFormat);
            zfhdjson.zmbs[zID].hp = (50 + (zfhdjson.zmbs[zID].lvl - 1) * 25).ToString("F1", CultureInfo.InvariantCulture.NumberFormat);
            if (offlineMode)
            {
                json.Save();
            }
        }
    }

    /// <summary>
    /// Deactivating and then reactivating each built enclosure object makes its components receive
    /// their disable and enable callbacks again after zmbs has changed.
    /// </summary>
    public void CloseZombieUpgrade()
    {
        sound.PlayOneShot(click);
        zombieupgradePanel.SetActive(false);
        for (int i = 0; i < zfhdjson.zgn; i++)
        {
            zagons[i].SetActive(false);
        }
        for (int i = 0; i < zfhdjson.zgn; i++)
        {
            zagons[i].SetActive(true);
        }
    }

    /// <summary>
    /// Feeds tExp into the slider a frame at a time, in steps of 5 while at least 5 remain and the
    /// bar is at 95 or below, and otherwise in steps of 1. Example: bar 90 and tExp 20 go to 95 and
    /// then 100, which triggers a level up; the bar resets to 0 and 10 points remain to add.
    /// </summary>
    IEnumerator ZombieUpgrade(int tExp, int zLvl, int zExp)
    {
        while (tExp > 0)
        {
            yield return new WaitForEndOfFrame();
            if (tExp >= 5 && zombieupgradeSlider.value <= 95)
            {
                tExp -= 5;
                zombieupgradeSlider.value += 5;
            }
            else
            {
                tExp--;
                zombieupgradeSlider.value++;
            }

            zombieupgradeExp.text = tExp.ToString();
            // A full bar pauses for two frames, then resets to 0 and shows the next level, so
            // several levels can play in a row.
            if (zombieupgradeSlider.value >= zombieupgradeSlider.maxValue)
            {
                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
                zLvl++;
                zombieupgradeSlider.minValue = 0;
                zombieupgradeSlider.maxValue = 100;
                zombieupgradeSlider.value = 0;
                zombieupgradeLvl.text = Locale.GetDescription("lvl") + " " + zLvl;
                sound.PlayOneShot(lvlupClip);
                uianim.SetTrigger("zUpgrade");
            }
        }
        zombieupgradeComplete.enabled = true;
    }

    /// <summary>
    /// Passing true shows these objects and passing false hides them, because the flag is handed
    /// straight to SetActive.
    /// </summary>
    public void HideInterface(bool isHided)
    {
        buildButton.gameObject.SetActive(isHided);
        repairButton.gameObject.SetActive(isHided);
        moveButton.gameObject.SetActive(isHided);
        peopleButton.gameObject.SetActive(isHided);
        zombiesButton.gameObject.SetActive(isHided);
        changeButton.gameObject.SetActive(isHided);
        raidButton.gameObject.SetActive(isHided);
        storeButton.gameObject.SetActive(isHided);
        battleButton.gameObject.SetActive(isHided);
        lotteryButton.gameObject.SetActive(isHided);
        if (ratingButton != null)
            ratingButton.gameObject.SetActive(isHided);
        daysText.gameObject.SetActive(isHided);
        nextdayButton.gameObject.SetActive(isHided);
    }

    /// <summary>
    /// Hides the buttons and puts each fence into repair mode, so its repair control can call
    /// RepairFence.
    /// </summary>
    public void OpenRepair()
    {
        CloseAllPanels();

        sound.PlayOneShot(click);
        HideInterface(false);
        repairPanel.SetActive(true);
        OnlineFence[] fences = FindObjectsOfType<OnlineFence>();
        for (int i = 0; i < fences.Length; i++)
        {
            fences[i].EnableRepair();
        }
    }

    /// <summary>
    /// Leaves repair mode, snapshots the fence health into fncs, and rebuilds the fences from it.
    /// Online the snapshot stays in memory until the next save.
    /// </summary>
    public void CloseRepair()
    {
        sound.PlayOneShot(click);
        HideInterface(true);
        repairPanel.SetActive(false);
        OnlineFence[] fences = FindObjectsOfType<OnlineFence>();
        zfhdjson.fncs.Clear();
        for (int i = 0; i < fences.Length; i++)
        {
            fences[i].DisableRepair();
            zfhdjson.fncs.Add(new OnlineJSON.OnlineFences { hp = fences[i].health.ToString("F1", CultureInfo.InvariantCulture.NumberFormat), dmg = fences[i].damage.ToString("F1", CultureInfo.InvariantCulture.NumberFormat), type = fences[i].fenceType, posx = fences[i].transform.position.x.ToString("F3", CultureInfo.InvariantCulture.NumberFormat), posy = fences[i].transform.position.y.ToString("F3", CultureInfo.InvariantCulture.NumberFormat) });
        }
        if (offlineMode)
        {
            json.Save();
        }
        ReloadFences();
    }

    /// <summary>
    /// Prices the repair as the missing share of health times a base cost, rounded up and never
    /// below 1. The bases are 36 for the walls, 30 for the turret, 18 for the electro wall, and 12
    /// for Provoloka and Koster. Example: a WoodWall at 50 of 200 health costs ceil(36 × 0.75) = 27
    /// wood. A Mina has no case here, so its cost stays 0.
    /// </summary>
    public void RepairFence(OnlineFence repaired)
    {
        sound.PlayOneShot(click);
        int tempcost = 0;
        float health = repaired.health;
        float maxhealth = OnlineHelpers.GetMaxHealth(repaired.fenceType);
        switch (repaired.fenceType)
        {
            case OnlineJSON.FenceType.Provoloka:
                tempcost = Mathf.CeilToInt((12f * ((maxhealth - health) / maxhealth)));
                if (tempcost < 1)
                    tempcost = 1;
                repaircostText.text = Locale.GetDescription("orepaircost") + " " + tempcost + " " + Locale.GetDescription("ometalunits") + Locale.GetDescription("orepairask");
                if (zfhdjson.mtl >= tempcost)
                    repairyesButton.enabled = true;
                else
                    repairyesButton.enabled = false;
                break;
            case OnlineJSON.FenceType.WoodWall:
                tempcost = Mathf.CeilToInt((36f * ((maxhealth - health) / maxhealth)));
                if (tempcost < 1)
                    tempcost = 1;
                repaircostText.text = Locale.GetDescription("orepaircost") + " " + tempcost + " " + Locale.GetDescription("owoodunits") + Locale.GetDescription("orepairask");
                if (zfhdjson.wood >= tempcost)
                    repairyesButton.enabled = true;
                else
                    repairyesButton.enabled = false;
                break;
            case OnlineJSON.FenceType.StoneWall:
                tempcost = Mathf.CeilToInt((36f * ((maxhealth - health) / maxhealth)));
                if (tempcost < 1)
                    tempcost = 1;
                repaircostText.text = Locale.GetDescription("orepaircost") + " " + tempcost + " " + Locale.GetDescription("ostoneunits") + Locale.GetDescription("orepairask");
                if (zfhdjson.stn >= tempcost)
                    repairyesButton.enabled = true;
                else
                    repairyesButton.enabled = false;
                break;
            case OnlineJSON.FenceType.MetalWall:
                tempcost = Mathf.CeilToInt((36f * ((maxhealth - health) / maxhealth)));
                if (tempcost < 1)
                    tempcost = 1;
                repaircostText.text = Locale.GetDescription("orepaircost") + " " + tempcost + " " + Locale.GetDescription("ometalunits") + Locale.GetDescription("orepairask");
                if (zfhdjson.mtl >= tempcost)
                    repairyesButton.enabled = true;
                else
                    repairyesButton.enabled = false;
                break;
            case OnlineJSON.FenceType.ZhbWall:
                tempcost = Mathf.CeilToInt((36f * ((maxhealth - health) / maxhealth)));
                if (tempcost < 1)
                    tempcost = 1;
                repaircostText.text = Locale.GetDescription("orepaircost") + " " + tempcost + " " + Locale.GetDescription("ometalunits") + Locale.GetDescription("orepairask");
                if (zfhdjson.mtl >= tempcost)
                    repairyesButton.enabled = true;
                else
                    repairyesButton.enabled = false;
                break;
            case OnlineJSON.FenceType.ElectroWall:
                tempcost = Mathf.CeilToInt((18f * ((maxhealth - health) / maxhealth)));
                if (tempcost < 1)
                    tempcost = 1;
                repaircostText.text = Locale.GetDescription("orepaircost") + " " + tempcost + " " + Locale.GetDescription("ometalunits") + Locale.GetDescription("orepairask");
                if (zfhdjson.mtl >= tempcost)
                    repairyesButton.enabled = true;
                else
                    repairyesButton.enabled = false;
                break;
            case OnlineJSON.FenceType.Koster:
                tempcost = Mathf.CeilToInt((12f * ((maxhealth - health) / maxhealth)));
                if (tempcost < 1)
                    tempcost = 1;
                repaircostText.text = Locale.GetDescription("orepaircost") + " " + tempcost + " " + Locale.GetDescription("owoodunits") + Locale.GetDescription("orepairask");
                if (zfhdjson.wood >= tempcost)
                    repairyesButton.enabled = true;
                else
                    repairyesButton.enabled = false;
                break;
            case OnlineJSON.FenceType.Turret:
                tempcost = Mathf.CeilToInt((30f * ((maxhealth - health) / maxhealth)));
                if (tempcost < 1)
                    tempcost = 1;
                repaircostText.text = Locale.GetDescription("orepaircost") + " " + tempcost + " " + Locale.GetDescription("ometalunits") + Locale.GetDescription("orepairask");
                if (zfhdjson.mtl >= tempcost)
                    repairyesButton.enabled = true;
                else
                    repairyesButton.enabled = false;
                break;
        }
        // Old listeners are cleared so the yes button repairs only the fence asked about last. The
        // lambda captures that fence and its cost.
        repairyesButton.onClick.RemoveAllListeners();
        repairyesButton.onClick.AddListener(() => RepairYes(repaired, tempcost));
        repairaskPanel.SetActive(true);
    }

    /// <summary>
    /// Charges the same resource that RepairFence priced for this type, restores full health, and
    /// resaves every fence's current state into fncs.
    /// </summary>
    public void RepairYes(OnlineFence repaired, int cost)
    {
        sound.PlayOneShot(repairClip);
        switch (repaired.fenceType)
        {
            case OnlineJSON.FenceType.Provoloka:
                zfhdjson.mtl -= cost;
                break;
            case OnlineJSON.FenceType.WoodWall:
                zfhdjson.wood -= cost;
                break;
            case OnlineJSON.FenceType.StoneWall:
                zfhdjson.stn -= cost;
                break;
            case OnlineJSON.FenceType.MetalWall:
                zfhdjson.mtl -= cost;
                break;
            case OnlineJSON.FenceType.ZhbWall:
                zfhdjson.mtl -= cost;
                break;
            case OnlineJSON.FenceType.ElectroWall:
                zfhdjson.mtl -= cost;
                break;
            case OnlineJSON.FenceType.Koster:
                zfhdjson.wood -= cost;
                break;
            case OnlineJSON.FenceType.Turret:
                zfhdjson.mtl -= cost;
                break;
        }
        repaired.health = OnlineHelpers.GetMaxHealth(repaired.fenceType);
        repaired.repairSlider.value = repaired.repairSlider.maxValue;
        repaired.repairButton.SetActive(false);
        OnlineFence[] fences = FindObjectsOfType<OnlineFence>();
        zfhdjson.fncs.Clear();
        for (int i = 0; i < fences.Length; i++)
        {
            zfhdjson.fncs.Add(new OnlineJSON.OnlineFences { hp = fences[i].health.ToString("F1", CultureInfo.InvariantCulture.NumberFormat), dmg = fences[i].damage.ToString("F1", CultureInfo.InvariantCulture.NumberFormat), type = fences[i].fenceType, posx = fences[i].transform.position.x.ToString("F3", CultureInfo.InvariantCulture.NumberFormat), posy = fences[i].transform.position.y.ToString("F3", CultureInfo.InvariantCulture.NumberFormat) });
        }
        if (offlineMode)
        {
            json.Save();
        }
        LoadRes();
        repairaskPanel.SetActive(false);
    }

    public void RepairNo()
    {
        sound.PlayOneShot(click);
        repairaskPanel.SetActive(false);
    }

    /// <summary>
    /// Opens only when at least one person exists, and always starts at the first entry.
    /// </summary>
    public void PeopleOpen()
    {
        sound.PlayOneShot(click);
        if (zfhdjson.ppl.Count > 0)
        {
            CloseAllPanels();

            currentPeople = 0;
            LoadPeopleData();
            peoplePanel.SetActive(true);
        }
    }

    /// <summary>
    /// Rebuilds the survivors so stat and gun changes made in the panel reach the scene objects.
    /// </summary>
    public void PeopleClose()
    {
        sound.PlayOneShot(click);
        peoplePanel.SetActive(false);
        ReloadPeople();
    }

    public void PeopleLeft()
    {
        sound.PlayOneShot(click);
        if (currentPeople > 0)
        {
            currentPeople--;
            LoadPeopleData();
        }
    }

    public void PeopleRight()
    {
        sound.PlayOneShot(click);
        if (currentPeople < zfhdjson.ppl.Count - 1)
        {
            currentPeople++;
            LoadPeopleData();
        }
    }

    /// <summary>
    /// Fills the panel for ppl[currentPeople]. The gap between the level implied by exp and the
    /// stored lvl is shown as unspent points, and each stat upgrade raises lvl by one, which spends
    /// one point.
    /// </summary>
    public void LoadPeopleData()
    {
        peopleName.text = zfhdjson.ppl[currentPeople].name + " (" + Locale.GetDescription("lvl") + zfhdjson.ppl[currentPeople].lvl + ")";
        peopleAva.sprite = peopleData.head[zfhdjson.ppl[currentPeople].skin];
        peopleCounter.text = (currentPeople + 1).ToString() + "/" + zfhdjson.ppl.Count;
        peopleST.value = zfhdjson.ppl[currentPeople].st;
        peopleHP.value = zfhdjson.ppl[currentPeople].hp;
        peopleLV.value = zfhdjson.ppl[currentPeople].lv;

        int currLvl = zfhdjson.ppl[currentPeople].lvl;
        float currExp = OnlineHelpers.MakeFloat(zfhdjson.ppl[currentPeople].exp);
        int correctLvl = OnlineHelpers.GetLevel(currExp);
        float prevExp = OnlineHelpers.GetExp(currLvl - 1);
        float nextExp = OnlineHelpers.GetExp(currLvl);
        // The bar runs from the exp needed for the current level to the exp needed for the next
        // one, both taken from GetExp.
        peopleExpSlider.minValue = prevExp;
        peopleExpSlider.maxValue = nextExp;
        peopleExpSlider.value = currExp;
        peopleExp.text = currExp + "/" + nextExp;

        // The plus buttons appear only while points are pending. They are the only gate on the
        // Upgrade methods, which check just the cap of 10.
        if (correctLvl - currLvl > 0)
        {
            peopleExpPoints.SetActive(true);
            peopleSTplus.SetActive(true);
            peopleHPplus.SetActive(true);
            peopleLVplus.SetActive(true);
            peopleExpPointsCounter.text = (correctLvl - currLvl).ToString();
            uianim.ResetTrigger("LvlUpHide");
            uianim.SetTrigger("LvlUpShow");
        }
        else
        {
            peopleExpPoints.SetActive(false);
            peopleSTplus.SetActive(false);
            peopleHPplus.SetActive(false);
            peopleLVplus.SetActive(false);
            uianim.SetTrigger("LvlUpHide");
        }

        // The person's gun is found by owner id. The spec list is then searched by gun type for
        // the icon and the stats.
        int gunid = zfhdjson.guns.FindIndex(x => x.own == zfhdjson.ppl[currentPeople].id);
        GunsData.GunType gunType = zfhdjson.guns[gunid].gun;
        int specid = gunsData.gunspecs.FindIndex(x => x.type == gunType);
        peoplegunName.text = Helpers.GetGunName(gunType) + " (<color=" + OnlineHelpers.GunHPColor(zfhdjson.guns[gunid].hp) + ">" + Mathf.Clamp(zfhdjson.guns[gunid].hp, 0, 100) + "%</color>)";
        peoplegunPic.sprite = gunsData.gunspecs[specid].icon;
        // Range is shown as distance / 10 and rate as 4 / firerate. Example: distance 75 shows
        // 7.50, and firerate 0.5 shows 8.00.
        peoplegunRange.text = Locale.GetDescription("range") + ": " + (gunsData.gunspecs[specid].distance / 10f).ToString("F2");
        peoplegunRate.text = Locale.GetDescription("rate") + ": " + (4f / gunsData.gunspecs[specid].firerate).ToString("F2");
        peoplegunClip.text = Locale.GetDescription("clip") + ": " + gunsData.gunspecs[specid].clipsize;
        peoplegunDamage.text = Locale.GetDescription("damage") + ": " + gunsData.gunspecs[specid].damage;
    }

    /// <summary>
    /// Raises the stat and lvl together, up to a stat value of 10. The same rule applies in
    /// UpgradeHP and UpgradeLV.
    /// </summary>
    public void UpgradeST()
    {
        sound.PlayOneShot(click);
        if (zfhdjson.ppl[currentPeople].st < 10)
        {
            zfhdjson.ppl[currentPeople].lvl++;
            zfhdjson.ppl[currentPeople].st++;
            if (offlineMode)
            {
                json.Save();
            }

            LoadPeopleData();
        }
    }

    public void UpgradeHP()
    {
        sound.PlayOneShot(click);
        if (zfhdjson.ppl[currentPeople].hp < 10)
        {
            zfhdjson.ppl[currentPeople].lvl++;
            zfhdjson.ppl[currentPeople].hp++;
            if (offlineMode)
            {
                json.Save();
            }

            LoadPeopleData();
        }
    }

    public void UpgradeLV()
    {
        sound.PlayOneShot(click);
        if (zfhdjson.ppl[currentPeople].lv < 10)
        {
            zfhdjson.ppl[currentPeople].lvl++;
            zfhdjson.ppl[currentPeople].lv++;
            if (offlineMode)
            {
                json.Save();
            }

            LoadPeopleData();
        }
    }

    /// <summary>
    /// Lists every gun the current person does not own. Guns owned by other people show the owner's
    /// name, and guns whose own is "" show "---". gunIndex is the gun's position in guns, which
    /// ChangeGun uses.
    /// </summary>
    public void ChangeGunOpen()
    {
        sound.PlayOneShot(click);
        foreach (Transform child in changegunContent)
        {
            Destroy(child.gameObject);
        }
        for (int i = 0; i < zfhdjson.guns.Count; i++)
        {
            if (zfhdjson.guns[i].own != zfhdjson.ppl[currentPeople].id)
            {
                OnlineGunItem item = Instantiate(changegunItem, changegunContent).GetComponent<OnlineGunItem>();
                item.gunIcon.sprite = gunsData.gunspecs[gunsData.gunspecs.FindIndex(x => x.type == zfhdjson.guns[i].gun)].icon;
                item.gunName.text = Helpers.GetGunName(zfhdjson.guns[i].gun) + " (<color=" + OnlineHelpers.GunHPColor(zfhdjson.guns[i].hp) + ">" + Mathf.Clamp(zfhdjson.guns[i].hp, 0, 100) + "%</color>)";
                if (zfhdjson.guns[i].own == "")
                {
                    item.gunOwner.text = "---";
                }
                else
                {
                    item.gunOwner.text = zfhdjson.ppl[zfhdjson.ppl.FindIndex(x => x.id == zfhdjson.guns[i].own)].name;
                }
                item.gunIndex = i;
                item.home = this;
            }
        }
        changegunPanel.SetActive(true);
    }

    public void ChangeGunClose()
    {
        sound.PlayOneShot(click);
        changegunPanel.SetActive(false);
    }

    /// <summary>
    /// Swaps the owner fields of the current person's gun and the chosen gun. If the chosen gun was
    /// unowned, the old gun becomes unowned; if it belonged to someone else, the two people trade
    /// guns.
    /// </summary>
    public void ChangeGun(int gunIndex)
    {
        int id1 = zfhdjson.guns.FindIndex(x => x.own == zfhdjson.ppl[currentPeople].id), id2 = gunIndex;
        string own = zfhdjson.guns[id1].own;
        zfhdjson.guns[id1].own = zfhdjson.guns[id2].own;
        zfhdjson.guns[id2].own = own;
        LoadPeopleData();
        ReloadPeople();
        ChangeGunClose();
        if (offlineMode)
        {
            json.Save();
        }
    }

    /// <summary>
    /// The first raid uses raid, which NextNight sets. A second raid needs car above 0 and rd2, and
    /// otherwise a warning is shown.
    /// </summary>
    public void RaidOpen()
    {
        sound.PlayOneShot(click);
        if (zfhdjson.raid)
        {
            CloseAllPanels();
            raidPanel.SetActive(true);
        }
        else if (zfhdjson.car > 0 && zfhdjson.rd2)
        {
            CloseAllPanels();
            raidPanel.SetActive(true);
        }
        else
        {
            WarningOpen(Locale.GetDescription("oraidwas"));
        }
    }

    /// <summary>
    /// Uses the first raid if it is still available, and otherwise the second one, which also sets
    /// rdtm to 6 instead of the 8 set each night.
    /// </summary>
    public void RaidYes()
    {
        sound.PlayOneShot(click);
        if (zfhdjson.raid)
        {
            zfhdjson.raid = false;
        }
        else if (zfhdjson.car > 0 && zfhdjson.rd2)
        {
            zfhdjson.rd2 = false;
            zfhdjson.rdtm = 6;
        }
        if (!offlineMode)
        {
            // The save goes to the loader so the raid scene starts from this state, and the scene
            // changes only after the online write succeeds.
            loader.leveltype = Loader.LevelType.OnlineRaid;
            loader.SetZFHDJSON(zfhdjson);
            StartCoroutine(DataSaveWithLoading());
        }
        else
        {
            loader.leveltype = Loader.LevelType.OfflineRaid;
            json.Save();
            if (!loader.CheckNoAds() && Random.value >= 0.5f)
            {
                ads.ShowAds();
            }
            SceneManager.LoadScene("Loading");
        }
    }

    public void RaidNo()
    {
        sound.PlayOneShot(click);
        raidPanel.SetActive(false);
    }

    /// <summary>
    /// Builds both trade lists from scratch. Only stocks above 0 get a row, and each row's maxCount
    /// caps how much can be offered. On the player's side only unowned guns are offered, so guns in
    /// use can't be traded.
    /// </summary>
    public void ChangeOpen()
    {
        sound.PlayOneShot(click);
        CloseAllPanels();
        topPanel.SetActive(false);
        foreach (Transform child in ourContent)
        {
            Destroy(child.gameObject);
        }
        ourList = new List<OnlineTradeItem>();
        OnlineTradeItem titem;
        if (zfhdjson.blts > 0)
        {
            titem = Instantiate(tradeBullets, ourContent).GetComponent<OnlineTradeItem>();
            titem.maxCount = zfhdjson.blts;
            titem.home = this;
            ourList.Add(titem);
        }
        if (zfhdjson.food > 0)
        {
            titem = Instantiate(tradeFood, ourContent).GetComponent<OnlineTradeItem>();
            titem.maxCount = zfhdjson.food;
            titem.home = this;
            ourList.Add(titem);
        }
        if (zfhdjson.wtr > 0)
        {
            titem = Instantiate(tradeWater, ourContent).GetComponent<OnlineTradeItem>();
            titem.maxCount = zfhdjson.wtr;
            titem.home = this;
            ourList.Add(titem);
        }
        if (zfhdjson.wood > 0)
        {
            titem = Instantiate(tradeWood, ourContent).GetComponent<OnlineTradeItem>();
            titem.maxCount = zfhdjson.wood;
            titem.home = this;
            ourList.Add(titem);
        }
        if (zfhdjson.stn > 0)
        {
            titem = Instantiate(tradeStone, ourContent).GetComponent<OnlineTradeItem>();
            titem.maxCount = zfhdjson.stn;
            titem.home = this;
            ourList.Add(titem);
        }
        if (zfhdjson.mtl > 0)
        {
            titem = Instantiate(tradeMetal, ourContent).GetComponent<OnlineTradeItem>();
            titem.maxCount = zfhdjson.mtl;
            titem.home = this;
            ourList.Add(titem);
        }
        if (zfhdjson.meds > 0)
        {
            titem = Instantiate(tradeMedkits, ourContent).GetComponent<OnlineTradeItem>();
            titem.maxCount = zfhdjson.meds;
            titem.home = this;
            ourList.Add(titem);
        }
        for (int i = 0; i < zfhdjson.guns.Count; i++)
        {
            if (zfhdjson.guns[i].own == "")
            {
                titem = Instantiate(tradeGun, ourContent).GetComponent<OnlineTradeItem>();
                titem.itemType = Helpers.GetGunName(zfhdjson.guns[i].gun);
                titem.itemHP = zfhdjson.guns[i].hp;
                titem.maxCount = 1;
                titem.home = this;
                ourList.Add(titem);
            }
        }
        if(zfhdjson.dtl > 0)
        {
            titem = Instantiate(tradeDetails, ourContent).GetComponent<OnlineTradeItem>();
            titem.maxCount = zfhdjson.dtl;
            titem.home = this;
            ourList.Add(titem);
        }

        foreach (Transform child in traderContent)
        {
            Destroy(child.gameObject);
        }
        traderList = new List<OnlineTradeItem>();
        if (zfhdjson.trdr.blts > 0)
        {
            titem = Instantiate(tradeBullets, traderContent).GetComponent<OnlineTradeItem>();
            titem.maxCount = zfhdjson.trdr.blts;
            titem.home = this;
            traderList.Add(titem);
        }
        if (zfhdjson.trdr.food > 0)
        {
            titem = Instantiate(tradeFood, traderContent).GetComponent<OnlineTradeItem>();
            titem.maxCount = zfhdjson.trdr.food;
            titem.home = this;
            traderList.Add(titem);
        }
        if (zfhdjson.trdr.wtr > 0)
        {
            titem = Instantiate(tradeWater, traderContent).GetComponent<OnlineTradeItem>();
            titem.maxCount = zfhdjson.trdr.wtr;
            titem.home = this;
            traderList.Add(titem);
        }
        if (zfhdjson.trdr.wood > 0)
        {
            titem = Instantiate(tradeWood, traderContent).GetComponent<OnlineTradeItem>();
            titem.maxCount = zfhdjson.trdr.wood;
            titem.home = this;
            traderList.Add(titem);
        }
        if (zfhdjson.trdr.stn > 0)
        {
            titem = Instantiate(tradeStone, traderContent).GetComponent<OnlineTradeItem>();
            titem.maxCount = zfhdjson.trdr.stn;
            titem.home = this;
            traderList.Add(titem);
        }
        if (zfhdjson.trdr.mtl > 0)
        {
            titem = Instantiate(tradeMetal, traderContent).GetComponent<OnlineTradeItem>();
            titem.maxCount = zfhdjson.trdr.mtl;
            titem.home = this;
            traderList.Add(titem);
        }
        if (zfhdjson.trdr.meds > 0)
        {
            titem = Instantiate(tradeMedkits, traderContent).GetComponent<OnlineTradeItem>();
            titem.maxCount = zfhdjson.trdr.meds;
            titem.home = this;
            traderList.Add(titem);
        }
        // Every trader gun gets its own row with a count of 1, because guns differ by hp.
        for (int i = 0; i < zfhdjson.trdr.guns.Count; i++)
        {
            titem = Instantiate(tradeGun, traderContent).GetComponent<OnlineTradeItem>();
            titem.itemType = Helpers.GetGunName(zfhdjson.trdr.guns[i].gun);
            titem.itemHP = zfhdjson.trdr.guns[i].hp;
            titem.maxCount = 1;
            titem.home = this;
            traderList.Add(titem);
        }
        if(zfhdjson.trdr.dtl > 0)
        {
            titem = Instantiate(tradeDetails, traderContent).GetComponent<OnlineTradeItem>();
            titem.maxCount = zfhdjson.trdr.dtl;
            titem.home = this;
            traderList.Add(titem);
        }

        tradeDecision.text = Locale.GetDescription("traderhello");
        tradeDecision.color = new Color(50f / 255f, 50f / 255f, 50f / 255f, 1f);
        tradeButton.enabled = false;
        changePanel.SetActive(true);
    }

    /// <summary>
    /// Sums Price(itemType, trader side, hp) × count for each side and allows the trade when the
    /// player's offer is worth at least the trader's. Example: an offer of 30 against 25 is
    /// accepted. Random.Range(1, 5) picks one of four reply texts. With nothing selected on either
    /// side, a neutral text is shown and the button stays off.
    /// </summary>
    public void CalculateChange()
    {
        float ourValue = 0;
        for (int i = 0; i < ourList.Count; i++)
        {
            if (ourList[i].currentCount > 0)
            {
                ourValue += OnlineHelpers.Price(ourList[i].itemType, false, ourList[i].itemHP) * ourList[i].currentCount;
            }
        }

        float traderValue = 0;
        for (int i = 0; i < traderList.Count; i++)
        {
            if (traderList[i].currentCount > 0)
            {
                traderValue += OnlineHelpers.Price(traderList[i].itemType, true, traderList[i].itemHP) * traderList[i].currentCount;
            }
        }

        if (ourValue >= traderValue)
        {
            tradeDecision.text = Locale.GetDescription("tradergood" + Random.Range(1, 5));
            tradeDecision.color = new Color(0f, 100f / 255f, 0f, 1f);
            tradeButton.enabled = true;
        }
        else
        {
            tradeDecision.text = Locale.GetDescription("traderbad" + Random.Range(1, 5));
            tradeDecision.color = new Color(170f / 255f, 0f, 0f, 1f);
            tradeButton.enabled = false;
        }
        if (ourValue == 0 && traderValue == 0)
        {
            tradeDecision.text = Locale.GetDescription("traderempty");
            tradeDecision.color = new Color(50f / 255f, 50f / 255f, 50f / 255f, 1f);
            tradeButton.enabled = false;
        }
    }

    /// <summary>
    /// Moves each selected amount between zfhdjson and trdr according to its itemType. Any itemType
    /// not listed is treated as a gun name. Afterwards ChangeOpen rebuilds both lists, so their
    /// maxCounts match the new stock.
    /// </summary>
    public void MakeChange()
    {
        for (int i = 0; i < ourList.Count; i++)
        {
            if (ourList[i].currentCount > 0)
            {
                switch (ourList[i].itemType)
                {
                    case "Bullets":
                        zfhdjson.blts -= ourList[i].currentCount;
                        zfhdjson.trdr.blts += ourList[i].currentCount;
                        break;
                    case "Medkits":
                        zfhdjson.meds -= ourList[i].currentCount;
                        zfhdjson.trdr.meds += ourList[i].currentCount;
                        break;
                    case "Food":
                        zfhdjson.food -= ourList[i].currentCount;
                        zfhdjson.trdr.food += ourList[i].currentCount;
                        break;
                    case "Water":
                        zfhdjson.wtr -= ourList[i].currentCount;
                        zfhdjson.trdr.wtr += ourList[i].currentCount;
                        break;
                    case "Metal":
                        zfhdjson.mtl -= ourList[i].currentCount;
                        zfhdjson.trdr.mtl += ourList[i].currentCount;
                        break;
                    case "Wood":
                        zfhdjson.wood -= ourList[i].currentCount;
                        zfhdjson.trdr.wood += ourList[i].currentCount;
                        break;
                    case "Stone":
                        zfhdjson.stn -= ourList[i].currentCount;
                        zfhdjson.trdr.stn += ourList[i].currentCount;
                        break;
                    case "Details":
                        zfhdjson.dtl -= ourList[i].currentCount;
                        zfhdjson.trdr.dtl += ourList[i].currentCount;
                        break;
                    default:
                        // Removes the first unowned gun with the same type and hp as the row,
                        // because rows carry only name and hp and not an index.
                        for (int j = 0; j < zfhdjson.guns.Count; j++)
                        {
                            if (zfhdjson.guns[j].gun == Helpers.GetGunType(ourList[i].itemType) && zfhdjson.guns[j].own == "" && zfhdjson.guns[j].hp == ourList[i].itemHP)
                            {
                                zfhdjson.guns.RemoveAt(j);
                                break;
                            }
                        }
                        zfhdjson.trdr.guns.Add(new OnlineJSON.OnlineGuns { gun = Helpers.GetGunType(ourList[i].itemType), own = "", hp = ourList[i].itemHP });
                        break;
                }
            }
        }
        for (int i = 0; i < traderList.Count; i++)
        {
            if (traderList[i].currentCount > 0)
            {
                switch (traderList[i].itemType)
                {
                    case "Bullets":
                        zfhdjson.blts += traderList[i].currentCount;
                        zfhdjson.trdr.blts -= traderList[i].currentCount;
                        break;
                    case "Medkits":
                        zfhdjson.meds += traderList[i].currentCount;
                        zfhdjson.trdr.meds -= traderList[i].currentCount;
                        break;
                    case "Food":
                        zfhdjson.food += traderList[i].currentCount;
                        zfhdjson.trdr.food -= traderList[i].currentCount;
                        break;
                    case "Water":
                        zfhdjson.wtr += traderList[i].currentCount;
                        zfhdjson.trdr.wtr -= traderList[i].currentCount;
                        break;
                    case "Metal":
                        zfhdjson.mtl += traderList[i].currentCount;
                        zfhdjson.trdr.mtl -= traderList[i].currentCount;
                        break;
                    case "Wood":
                        zfhdjson.wood += traderList[i].currentCount;
                        zfhdjson.trdr.wood -= traderList[i].currentCount;
                        break;
                    case "Stone":
                        zfhdjson.stn += traderList[i].currentCount;
                        zfhdjson.trdr.stn -= traderList[i].currentCount;
                        break;
                    case "Details":
                        zfhdjson.dtl += traderList[i].currentCount;
                        zfhdjson.trdr.dtl -= traderList[i].currentCount;
                        break;
                    default:
                        // Trader guns are matched the same way by type and hp, and each one bought
                        // joins guns unowned.
                        for (int j = 0; j < zfhdjson.trdr.guns.Count; j++)
                        {
                            if (zfhdjson.trdr.guns[j].gun == Helpers.GetGunType(traderList[i].itemType) && zfhdjson.trdr.guns[j].hp == traderList[i].itemHP)
                            {
                                zfhdjson.trdr.guns.RemoveAt(j);
                                break;
                            }
                        }
                        zfhdjson.guns.Add(new OnlineJSON.OnlineGuns { gun = Helpers.GetGunType(traderList[i].itemType), own = "", hp = traderList[i].itemHP });
                        break;
                }
            }
        }

        if (offlineMode)
        {
            json.Save();
        }
        LoadRes();
        ReloadPeople();
        ChangeOpen();
    }

    public void ChangeClose()
    {
        sound.PlayOneShot(click);
        changePanel.SetActive(false);
        topPanel.SetActive(true);
    }

    /// <summary>
    /// Looks the spec up from the gun's display name through GetGunType and shows the same stat
    /// formulas as LoadPeopleData.
    /// </summary>
    public void GunInfoOpen(string gunname, int gunHP)
    {
        sound.PlayOneShot(click);
        int id = gunsData.gunspecs.FindIndex(x => x.type == Helpers.GetGunType(gunname));
        guninfoName.text = gunname + " (<color=" + OnlineHelpers.GunHPColor(gunHP) + ">" + Mathf.Clamp(gunHP, 0, 100) + "%</color>)";
        guninfoIcon.sprite = gunsData.gunspecs[id].icon;
        guninfoRange.text = Locale.GetDescription("range") + ": " + (gunsData.gunspecs[id].distance / 10f).ToString("F2");
        guninfoRate.text = Locale.GetDescription("rate") + ": " + (4f / gunsData.gunspecs[id].firerate).ToString("F2");
        guninfoClip.text = Locale.GetDescription("clip") + ": " + gunsData.gunspecs[id].clipsize;
        guninfoDamage.text = Locale.GetDescription("damage") + ": " + gunsData.gunspecs[id].damage;
        guninfoPanel.SetActive(true);
    }

    public void GunInfoClose()
    {
        sound.PlayOneShot(click);
        guninfoPanel.SetActive(false);
    }

    /// <summary>
    /// Gives one random bundle of resources scaled by day. zclamp is day / 5, rounded and kept
    /// between 1 and 50. Example: day 12 gives 2.4, so 2, which means blts 10 to 99, meds 0 to 3,
    /// and food and water 0 to 5. The award button is hidden so only one award is given per night.
    /// </summary>
    public void AwardResult()
    {
        int zclamp = Mathf.RoundToInt(Mathf.Clamp(zfhdjson.day / 5f, 1, 50));

        int blts = Random.Range(10, 50 * zclamp);
        int meds = Random.Range(0, 2 * zclamp);
        int food = Random.Range(0, 3 * zclamp);
        int wtr = Random.Range(0, 3 * zclamp);
        int wood = Random.Range(0, 6 * zclamp);
        int stn = Random.Range(0, 6 * zclamp);
        int mtl = Random.Range(0, 6 * zclamp);
        
        zfhdjson.blts += blts;
        zfhdjson.food += food;
        zfhdjson.wtr += wtr;
        zfhdjson.wood += wood;
        zfhdjson.stn += stn;
        zfhdjson.mtl += mtl;
        zfhdjson.meds += meds;

        if (offlineMode)
        {
            json.Save();
        }
        LoadRes();

        awardBullets.text = blts.ToString();
        awardFood.text = food.ToString();
        awardWater.text = wtr.ToString();
        awardWood.text = wood.ToString();
        awardStone.text = stn.ToString();
        awardMetal.text = mtl.ToString();
        awardMedkits.text = meds.ToString();
        awardPanel.SetActive(true);
        awardButton.SetActive(false);
    }

    public void AwardOpen()
    {
        sound.PlayOneShot(click);
        awardaskPanel.SetActive(true);
    }

    public void AwardNo()
    {
        sound.PlayOneShot(click);
        awardaskPanel.SetActive(false);
    }

    /// <summary>
    /// Shows a rewarded ad only if one is ready, and otherwise shows a warning.
    /// </summary>
    public void AwardYes()
    {
        sound.PlayOneShot(click);
        awardaskPanel.SetActive(false);
        if (ads.HaveReward())
            ads.ShowReward();
        else
        {
            WarningOpen(Locale.GetDescription("nohaveads"));
        }
    }

    public void AwardClose()
    {
        sound.PlayOneShot(click);
        awardPanel.SetActive(false);
    }

    /// <summary>
    /// After the first successful load, the cached list is shown without any network call.
    /// </summary>
    public void RatingsOpen()
    {
        sound.PlayOneShot(click);
        if (ratingCache != null)
        {
            ratingPanel.SetActive(true);
            return;
        }
        StartCoroutine(GetRatings());
    }

    public void RatingsClose()
    {
        sound.PlayOneShot(click);
        ratingPanel.SetActive(false);
    }

    /// <summary>
    /// Runs two Firebase reads one after the other, first the list and then the player's own entry,
    /// polling isWorking each frame. isWorking is set before each call, so the loop waits for that
    /// request. The second read is skipped if the first failed, and the panel opens only when both
    /// succeeded.
    /// </summary>
    IEnumerator GetRatings()
    {
        uianim.SetTrigger("WaitStart");
        firebase.isWorking = true;
        firebase.GetRatings();
        while (firebase.isWorking)
        {
            yield return new WaitForEndOfFrame();
        }
        if (firebase.haveErrors)
        {
            lostConnectText.text = firebase.errorMessage;
            lostConnectPanel.SetActive(true);
        }
        else
        {
            ratingCache = new List<OnlineJSON.OnlineUser>();
            foreach (DataSnapshot child in firebase.snapshot.Children)
            {
                ratingCache.Add(JsonUtility.FromJson<OnlineJSON.OnlineUser>(child.GetRawJsonValue()));
            }
        }
        if (!firebase.haveErrors)
        {
            firebase.isWorking = true;
            firebase.GetMyRating();
            while (firebase.isWorking)
            {
                yield return new WaitForEndOfFrame();
            }
            if (firebase.haveErrors)
            {
                lostConnectText.text = firebase.errorMessage;
                lostConnectPanel.SetActive(true);
            }
            else
            {
                ratingmyCache = new OnlineJSON.OnlineUser();
                ratingmyCache = JsonUtility.FromJson<OnlineJSON.OnlineUser>(firebase.snapshot.GetRawJsonValue());
            }
        }
        uianim.SetTrigger("WaitStop");
        if (!firebase.haveErrors)
        {
            foreach (Transform child in ratingContent)
            {
                Destroy(child.gameObject);
            }
            // The ranking list arrives with the best entry last. Walking backwards lets place =
            // Count - i give the last entry place 1.
            for (int i = ratingCache.Count - 1; i >= 0; i--)
            {
                OnlineRatingItem item = Instantiate(ratingItem, ratingContent).GetComponent<OnlineRatingItem>();
                item.place.text = (ratingCache.Count - i).ToString() + ".";
                item.flag.sprite = countriesData.countrydata[ratingCache[i].cntr].flag;
                item.nick.text = ratingCache[i].nick;
                item.rating.text = ratingCache[i].sc.ToString();
                // The player's row is highlighted only when nick, sc and cntr all match the
                // separately fetched entry.
                if (ratingCache[i].nick == ratingmyCache.nick && ratingCache[i].sc == ratingmyCache.sc && ratingCache[i].cntr == ratingmyCache.cntr)
                {
                    item.BG.color = Color.yellow;
                }
            }
            ratingMy.text = Locale.GetDescription("omyscore") + " " + ratingmyCache.sc.ToString();
            ratingPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Shows the run's totals, scores the run offline, and resets zfhdjson for a new run while
    /// keeping part of the stock. Online the reset save is written only by GameOverOK.
    /// </summary>
    public void GameOver()
    {
        livedDays.text = Locale.GetDescription("dayslived") + ": " + zfhdjson.day;
        killedZombies.text = Locale.GetDescription("zkilled") + ": " + zfhdjson.kill;
        lostSurvs.text = Locale.GetDescription("pdied") + ": " + zfhdjson.lost;
        if (offlineMode)
        {
            // Score is day × (kill - lost). Example: day 10, kill 50 and lost 3 give 470. It
            // replaces the stored offline best only when higher.
            int score = zfhdjson.day * zfhdjson.kill - zfhdjson.day * zfhdjson.lost;
            totalScore.text = Locale.GetDescription("totalscore") + ": " + score;
            json.LoadScore();
            if (score > json.offscore.score)
            {
                highscore.SetActive(true);
                json.offscore.score = score;
                json.offscore.highscore = true;
            }
            json.SaveScore();
        }

        // Stocks shrink to a random amount. With safe built the result is at least 80 percent of
        // the old value, and without it at least 50 percent. The int upper bound is exclusive.
        // Example: blts 100 becomes 80 to 99 with safe and 50 to 99 without it.
        if (zfhdjson.safe > 0)
        {
            zfhdjson.blts = Random.Range(Mathf.RoundToInt(zfhdjson.blts * 0.8f), zfhdjson.blts);
            zfhdjson.food = Random.Range(Mathf.RoundToInt(zfhdjson.food * 0.8f), zfhdjson.food);
            zfhdjson.wtr = Random.Range(Mathf.RoundToInt(zfhdjson.wtr * 0.8f), zfhdjson.wtr);
            zfhdjson.wood = Random.Range(Mathf.RoundToInt(zfhdjson.wood * 0.8f), zfhdjson.wood);
            zfhdjson.stn = Random.Range(Mathf.RoundToInt(zfhdjson.stn * 0.8f), zfhdjson.stn);
            zfhdjson.mtl = Random.Range(Mathf.RoundToInt(zfhdjson.mtl * 0.8f), zfhdjson.mtl);
            zfhdjson.meds = Random.Range(Mathf.RoundToInt(zfhdjson.meds * 0.8f), zfhdjson.meds);
            zfhdjson.trp = Random.Range(Mathf.RoundToInt(zfhdjson.trp * 0.8f), zfhdjson.trp);
            zfhdjson.fltr = Random.Range(Mathf.RoundToInt(zfhdjson.fltr * 0.8f), zfhdjson.fltr);
            zfhdjson.tic = Random.Range(Mathf.RoundToInt(zfhdjson.tic * 0.8f), zfhdjson.tic);
        }
        else
        {
            zfhdjson.blts = Random.Range(Mathf.RoundToInt(zfhdjson.blts / 2f), zfhdjson.blts);
            zfhdjson.food = Random.Range(Mathf.RoundToInt(zfhdjson.food / 2f), zfhdjson.food);
            zfhdjson.wtr = Random.Range(Mathf.RoundToInt(zfhdjson.wtr / 2f), zfhdjson.wtr);
            zfhdjson.wood = Random.Range(Mathf.RoundToInt(zfhdjson.wood / 2f), zfhdjson.wood);
            zfhdjson.stn = Random.Range(Mathf.RoundToInt(zfhdjson.stn / 2f), zfhdjson.stn);
            zfhdjson.mtl = Random.Range(Mathf.RoundToInt(zfhdjson.mtl / 2f), zfhdjson.mtl);
            zfhdjson.meds = Random.Range(Mathf.RoundToInt(zfhdjson.meds / 2f), zfhdjson.meds);
            zfhdjson.trp = Random.Range(Mathf.RoundToInt(zfhdjson.trp / 2f), zfhdjson.trp);
            zfhdjson.fltr = Random.Range(Mathf.RoundToInt(zfhdjson.fltr / 2f), zfhdjson.fltr);
            zfhdjson.tic = Random.Range(Mathf.RoundToInt(zfhdjson.tic / 2f), zfhdjson.tic);
        }
        zfhdjson.bb = 0;
        zfhdjson.bm = 0;
        // After the cut, blts and meds are raised to at least 10 and 3.
        if (zfhdjson.blts < 10)
        {
            zfhdjson.blts = 10;
        }
        if (zfhdjson.meds < 3)
        {
            zfhdjson.meds = 3;
        }

        // All guns are removed, and one new person is added with a starter gun at 100 hp.
        zfhdjson.guns.Clear();
        GunsData.GunType[] guns = { GunsData.GunType.Makarov, GunsData.GunType.DE, GunsData.GunType.Glock, GunsData.GunType.Colt, GunsData.GunType.SigSauer };
        int skin = Random.Range(0, 50);
        int gun = Random.Range(0, guns.Length);
        string id = OnlineHelpers.GenerateShortID();
        zfhdjson.ppl.Add(new OnlineJSON.OnlinePeople { name = Names.GenerateName(), skin = skin, id = id, posx = Random.Range(5.01f, 6.51f).ToString("F3", CultureInfo.InvariantCulture.NumberFormat), posy = (-4f).ToString("F3", CultureInfo.InvariantCulture.NumberFormat), st = 0, hp = 0, lv = 0, lvl = 1, exp = 0f.ToString("F2", CultureInfo.InvariantCulture.NumberFormat) });
        zfhdjson.guns.Add(new OnlineJSON.OnlineGuns { gun = guns[gun], own = id, hp = 100 });
        // day 0 with isd false reloads the home at night, so the first NextDay starts day 1.
        zfhdjson.day = 0;
        zfhdjson.raid = false;
        zfhdjson.isd = false;

        // These ranges match NextNight's trader formulas at day 1, such as 5 to 61 blts and 2 to
        // 15 meds.
        zfhdjson.trdr = new OnlineJSON.OnlineTrader();
        zfhdjson.trdr.blts = Random.Range(5, 62);
        zfhdjson.trdr.food = Random.Range(5, 31);
        zfhdjson.trdr.wtr = Random.Range(5, 31);
        zfhdjson.trdr.wood = Random.Range(5, 38);
        zfhdjson.trdr.stn = Random.Range(5, 38);
        zfhdjson.trdr.mtl = Random.Range(5, 38);
        zfhdjson.trdr.meds = Random.Range(2, 16);
        zfhdjson.trdr.guns = new List<OnlineJSON.OnlineGuns>();
        int gcount = Random.Range(0, 3);
        for (int i = 0; i < gcount; i++)
        {
            zfhdjson.trdr.guns.Add(new OnlineJSON.OnlineGuns { gun = (GunsData.GunType)UnityEngine.Random.Range(0, System.Enum.GetNames(typeof(GunsData.GunType)).Length), own = "", hp = Random.Range(0, 101) });
        }
        if (UnityEngine.Random.value <= 0.03f)
        {
            zfhdjson.trdr.dtl = 1;
        }

        zfhdjson.kill = 0;
        zfhdjson.lost = 0;
        if (offlineMode)
        {
            json.Save();
        }
        gameoverPanel.SetActive(true);
    }

    /// <summary>
    /// Online, the reset save travels through the loader and is written before the home scene
    /// reloads. Offline, GameOver has already saved it to disk.
    /// </summary>
    public void GameOverOK()
    {
        sound.PlayOneShot(click);
        if (!offlineMode)
        {
            loader.leveltype = Loader.LevelType.OnlineHome;
            loader.SetZFHDJSON(zfhdjson);
            StartCoroutine(DataSaveWithLoading());
        }
        else
        {
            loader.leveltype = Loader.LevelType.OfflineHome;
            SceneManager.LoadScene("Loading");
        }
    }

    /// <summary>
    /// The save is parsed only once the read has succeeded.
    /// </summary>
    IEnumerator DataLoad()
    {
        // The loop relies on FirebaseZFHD clearing isWorking when its request ends, and then on
        // haveErrors, errorMessage and snapshot describing the result.
        uianim.SetTrigger("WaitStart");
        firebase.isWorking = true;
        firebase.GetZFHDData();
        while (firebase.isWorking)
        {
            yield return new WaitForEndOfFrame();
        }

        uianim.SetTrigger("WaitStop");
        if (firebase.haveErrors)
        {
            lostConnectText.text = firebase.errorMessage;
            lostConnectPanel.SetActive(true);
        }
        else
        {
            zfhdjson = JsonUtility.FromJson<OnlineJSON.ZFHDJSON>(firebase.snapshot.GetRawJsonValue());
            LateStart();
        }
    }

    /// <summary>
    /// Writes the whole zfhdjson to Firebase and keeps the scene running. A failure only opens the
    /// lost-connection panel.
    /// </summary>
    IEnumerator DataSave()
    {
        uianim.SetTrigger("WaitStart");
        firebase.isWorking = true;
        firebase.CreateZFHDData(zfhdjson);
        while (firebase.isWorking)
        {
            yield return new WaitForEndOfFrame();
        }
        uianim.SetTrigger("WaitStop");
        if (firebase.haveErrors)
        {
            lostConnectText.text = firebase.errorMessage;
            lostConnectPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Same write as DataSave, but the scene changes only after success, so the target scene never
    /// starts from an unsaved state.
    /// </summary>
    IEnumerator DataSaveWithLoading()
    {
        uianim.SetTrigger("WaitStart");
        firebase.isWorking = true;
        firebase.CreateZFHDData(zfhdjson);
        while (firebase.isWorking)
        {
            yield return new WaitForEndOfFrame();
        }
        uianim.SetTrigger("WaitStop");
        if (firebase.haveErrors)
        {
            lostConnectText.text = firebase.errorMessage;
            lostConnectPanel.SetActive(true);
        }
        else
        {
            if (!loader.CheckNoAds() && Random.value >= 0.5f)
            {
                ads.ShowAds();
            }
            SceneManager.LoadScene("Loading");
        }
    }

    /// <summary>
    /// Restores timeScale in case the game was paused, drops the loader's save, and returns to the
    /// main menu through the Loading scene.
    /// </summary>
    public void LostConnection()
    {
        sound.PlayOneShot(click);
        Time.timeScale = 1;
        loader.leveltype = Loader.LevelType.MM;
        loader.SetZFHDJSON(null);
        if (!loader.CheckNoAds() && Random.value >= 0.5f)
        {
            ads.ShowAds();
        }
        SceneManager.LoadScene("Loading");
    }

    /// <summary>
    /// Captures the screen to a PNG in persistentDataPath and shares it with a text that includes
    /// the offline best score.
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
        string fileSavePath = Path.Combine(Application.persistentDataPath, "shared.png");
        string androidshareLink = "https://play.google.com/store/apps/details?id=com.example.zombieforesthd";

        // On this path the pixels are read right away, without waiting for the end of the frame.
        Texture2D screenTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        screenTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenTexture.Apply();
        File.WriteAllBytes(fileSavePath, screenTexture.EncodeToPNG());
        Destroy(screenTexture);

        string shareMessage = Locale.GetDescription("sharetext") + " " + json.offscore.score + ". " + Locale.GetDescription("sharejoin") + " " + androidshareLink;
        AndroidShare(shareMessage, fileSavePath, androidshareLink, "Zombie Forest HD");
    }

    /// <summary>
    /// Waits for the end of the frame, so the captured image holds the fully rendered frame before
    /// ReadPixels copies it.
    /// </summary>
    IEnumerator iOSShare()
    {
        yield return new WaitForEndOfFrame();

        string fileSavePath = Path.Combine(Application.persistentDataPath, "shared.png");

        string shareMessage = Locale.GetDescription("sharetext") + " " + json.offscore.score + ". " + Locale.GetDescription("sharejoin");
        
        Texture2D screenTexture = new Texture2D(Screen.width, Screen.height);
        screenTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenTexture.Apply();

        File.WriteAllBytes(fileSavePath, screenTexture.EncodeToPNG());
        Destroy(screenTexture);
        NativeShare.Share(shareMessage, fileSavePath, null, "", "text/html", false, "Select sharing app");
    }

    /// <summary>
    /// Builds an Android ACTION_SEND intent with the image as a file URI stream, the png type, and
    /// the text as EXTRA_TEXT. It wraps the intent in a chooser titled subject and starts the
    /// chooser from Unity's current activity.
    /// </summary>
    public void AndroidShare(string shareText, string imagePath, string url, string subject = "")
    {
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
        AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + imagePath);

        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
        intentObject.Call<AndroidJavaObject>("setType", "image/png");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), shareText);

        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, subject);
        currentActivity.Call("startActivity", chooser);
    }

    public void ResetProgress()
    {
        sound.PlayOneShot(click);
        resetaskPanel.SetActive(true);
    }

    public void ResetProgressNo()
    {
        sound.PlayOneShot(click);
        resetaskPanel.SetActive(false);
    }

    /// <summary>
    /// Rewrites the save to its starting state: day 1 with isd true, starting stock, one room, and
    /// one person holding a full Makarov. Because isd is true, the next home load begins with the
    /// day 1 wave. The loader's save is cleared, so that load reads this reset state from Firebase.
    /// </summary>
    public void ResetProgressYesOnline()
    {
        sound.PlayOneShot(click);
        zfhdjson.isd = true;
        zfhdjson.day = 1;
        zfhdjson.blts = 200;
        zfhdjson.food = 10;
        zfhdjson.wtr = 10;
        zfhdjson.wood = 10;
        zfhdjson.stn = 10;
        zfhdjson.mtl = 10;
        zfhdjson.meds = 10;
        zfhdjson.car = 0;
        zfhdjson.safe = 0;
        zfhdjson.dtl = 0;
        zfhdjson.rd2 = false;
        zfhdjson.btl = 0;
        zfhdjson.bb = 0;
        zfhdjson.bm = 0;
        zfhdjson.tls = 0;
        zfhdjson.trp = 0;
        zfhdjson.fltr = 0;
        zfhdjson.zgn = 0;
        zfhdjson.gen = 0;
        zfhdjson.rms = 1;
        zfhdjson.kill = 0;
        zfhdjson.lost = 0;
        zfhdjson.ppl = new List<OnlineJSON.OnlinePeople>();
        zfhdjson.guns = new List<OnlineJSON.OnlineGuns>();
        zfhdjson.zmbs = new List<OnlineJSON.OnlineZZ>();
        zfhdjson.fncs = new List<OnlineJSON.OnlineFences>();

        string id1 = OnlineHelpers.GenerateShortID();
        zfhdjson.ppl.Add(new OnlineJSON.OnlinePeople { name = Names.GenerateName(), skin = UnityEngine.Random.Range(0, 50), id = id1, posx = 5.7.ToString("F3", CultureInfo.InvariantCulture.NumberFormat), posy = (-3.8).ToString("F3", CultureInfo.InvariantCulture.NumberFormat), st = 0, hp = 0, lv = 0, lvl = 1, exp = 0f.ToString("F2", CultureInfo.InvariantCulture.NumberFormat) });
        zfhdjson.guns.Add(new OnlineJSON.OnlineGuns { gun = GunsData.GunType.Makarov, own = id1, hp = 100 });

        loader.leveltype = Loader.LevelType.MM;
        loader.SetZFHDJSON(null);
        StartCoroutine(DataSaveWithLoading());
    }

    /// <summary>
    /// Deletes the local file, from persistentDataPath on mobile and from dataPath elsewhere, so
    /// the next offline load finds no save. The game then returns to the main menu.
    /// </summary>
    public void ResetProgressYesOffline()
    {
        sound.PlayOneShot(click);
        string path = "";
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            path = Application.persistentDataPath + "/";
        }
        else
        {
            path = Application.dataPath + "/";
        }
        if (File.Exists(path + "zfhd.data"))
        {
            File.Delete(path + "zfhd.data");
        }

        loader.leveltype = Loader.LevelType.MM;
        loader.SetZFHDJSON(null);
        if (!loader.CheckNoAds() && Random.value >= 0.5f)
        {
            ads.ShowAds();
        }
        SceneManager.LoadScene("Loading");
    }

    /// <summary>
    /// Picks one event and applies it only when its conditions hold. Until day 7, only ids 0 to 4
    /// come up, and those events all add something. The panel is shown only when eventReady stays
    /// true. A case that fails its check changes nothing.
    /// </summary>
    public void RandomEvent()
    {
        int eventid = 0;
        bool eventReady = true;
        string nick1 = "";
        string nick2 = "";
        string allevent = "";
        int dresult = 0;
        if (zfhdjson.day > 7)
        {
            eventid = Random.Range(0, 13);
        }
        else
        {
            eventid = Random.Range(0, 5);
        }

        switch (eventid)
        {
            case 0:
                dresult = Random.Range(2, 40);
                zfhdjson.food += dresult;
                allevent = Locale.GetDescription("event1") + Locale.GetDescription("eventfood") + ": +" + dresult;
                break;

            case 1:
                switch (Random.Range(1, 8))
                {
                    case 1:
                        // The gain is 1 up to half the stock, using integer division and an
                        // exclusive top. Example: blts 80 gives 1 to 39.
                        dresult = Random.Range(1, Mathf.RoundToInt(zfhdjson.blts / 2));
                        zfhdjson.blts += dresult;
                        allevent = Locale.GetDescription("event2") + Locale.GetDescription("eventbullets") + ": +" + dresult;
                        break;

                    case 2:
                        dresult = Random.Range(1, Mathf.RoundToInt(zfhdjson.food / 2));
                        zfhdjson.food += dresult;
                        allevent = Locale.GetDescription("event2") + Locale.GetDescription("eventfood") + ": +" + dresult;
                        break;

                    case 3:
                        dresult = Random.Range(1, Mathf.RoundToInt(zfhdjson.wtr / 2));
                        zfhdjson.wtr += dresult;
                        allevent = Locale.GetDescription("event2") + Locale.GetDescription("eventwater") + ": +" + dresult;
                        break;

                    case 4:
                        dresult = Random.Range(1, Mathf.RoundToInt(zfhdjson.wood / 2));
                        zfhdjson.wood += dresult;
                        allevent = Locale.GetDescription("event2") + Locale.GetDescription("eventwood") + ": +" + dresult;
                        break;

                    case 5:
                        dresult = Random.Range(1, Mathf.RoundToInt(zfhdjson.stn / 2));
                        zfhdjson.stn += dresult;
                        allevent = Locale.GetDescription("event2") + Locale.GetDescription("eventstone") + ": +" + dresult;
                        break;

                    case 6:
                        dresult = Random.Range(1, Mathf.RoundToInt(zfhdjson.mtl / 2));
                        zfhdjson.mtl += dresult;
                        allevent = Locale.GetDescription("event2") + Locale.GetDescription("eventmetal") + ": +" + dresult;
                        break;

                    case 7:
                        dresult = Random.Range(1, Mathf.RoundToInt(zfhdjson.meds / 2));
                        zfhdjson.meds += dresult;
                        allevent = Locale.GetDescription("event2") + Locale.GetDescription("eventmedkits") + ": +" + dresult;
                        break;
                }
                break;

            case 2:
                switch (Random.Range(1, 8))
                {
                    case 1:
                        dresult = Random.Range(1, Mathf.RoundToInt(zfhdjson.blts / 2));
                        zfhdjson.blts += dresult;
                        allevent = Locale.GetDescription("event3") + Locale.GetDescription("eventbullets") + ": +" + dresult;
                        break;

                    case 2:
                        dresult = Random.Range(1, Mathf.RoundToInt(zfhdjson.food / 2));
                        zfhdjson.food += dresult;
                        allevent = Locale.GetDescription("event3") + Locale.GetDescription("eventfood") + ": +" + dresult;
                        break;

                    case 3:
                        dresult = Random.Range(1, Mathf.RoundToInt(zfhdjson.wtr / 2));
                        zfhdjson.wtr += dresult;
                        allevent = Locale.GetDescription("event3") + Locale.GetDescription("eventwater") + ": +" + dresult;
                        break;

                    case 4:
                        dresult = Random.Range(1, Mathf.RoundToInt(zfhdjson.wood / 2));
                        zfhdjson.wood += dresult;
                        allevent = Locale.GetDescription("event3") + Locale.GetDescription("eventwood") + ": +" + dresult;
                        break;

                    case 5:
                        dresult = Random.Range(1, Mathf.RoundToInt(zfhdjson.stn / 2));
                        zfhdjson.stn += dresult;
                        allevent = Locale.GetDescription("event3") + Locale.GetDescription("eventstone") + ": +" + dresult;
                        break;

                    case 6:
                        dresult = Random.Range(1, Mathf.RoundToInt(zfhdjson.mtl / 2));
                        zfhdjson.mtl += dresult;
                        allevent = Locale.GetDescription("event3") + Locale.GetDescription("eventmetal") + ": +" + dresult;
                        break;

                    case 7:
                        dresult = Random.Range(1, Mathf.RoundToInt(zfhdjson.meds / 2));
                        zfhdjson.meds += dresult;
                        allevent = Locale.GetDescription("event3") + Locale.GetDescription("eventmedkits") + ": +" + dresult;
                        break;
                }
                break;

            case 3:
                // A found gun joins guns unowned with a random hp from 0 to 100, and a random
                // person's name goes into the text.
                if (zfhdjson.ppl.Count > 0)
                {
                    nick1 = zfhdjson.ppl[Random.Range(0, zfhdjson.ppl.Count)].name;
                    GunsData.GunType newgun = (GunsData.GunType)UnityEngine.Random.Range(0, System.Enum.GetNames(typeof(GunsData.GunType)).Length);
                    int th = Random.Range(0, 101);
                    allevent = nick1 + " " + Locale.GetDescription("event4") + "+ " + Helpers.GetGunName(newgun) + " (<color=" + OnlineHelpers.GunHPColor(th) + ">" + Mathf.Clamp(th, 0, 100) + "%</color>)";
                    zfhdjson.guns.Add(new OnlineJSON.OnlineGuns { gun = newgun, own = "", hp = th });
                }
                else
                {
                    eventReady = false;
                }
                break;

            case 4:
                if (zfhdjson.ppl.Count > 0)
                {
                    nick1 = zfhdjson.ppl[Random.Range(0, zfhdjson.ppl.Count)].name;
                    GunsData.GunType newgun = (GunsData.GunType)UnityEngine.Random.Range(0, System.Enum.GetNames(typeof(GunsData.GunType)).Length);
                    int th = Random.Range(0, 101);
                    allevent = nick1 + " " + Locale.GetDescription("event5") + Helpers.GetGunName(newgun) + " (<color=" + OnlineHelpers.GunHPColor(th) + ">" + Mathf.Clamp(th, 0, 100) + "%</color>)";
                    zfhdjson.guns.Add(new OnlineJSON.OnlineGuns { gun = newgun, own = "", hp = th });
                }
                else
                {
                    eventReady = false;
                }
                break;

            case 5:
                if (zfhdjson.food > 0)
                {
                    // Loses 1 up to food - 1.
                    dresult = Random.Range(1, zfhdjson.food);
                    zfhdjson.food -= dresult;
                    allevent = Locale.GetDescription("event7") + Locale.GetDescription("eventfood") + ": -" + dresult;
                }
                else
                {
                    eventReady = false;
                }
                break;

            case 6:
                if (zfhdjson.blts > 0)
                {
                    dresult = Random.Range(1, Mathf.RoundToInt(zfhdjson.blts / 2));
                    zfhdjson.blts -= dresult;
                    allevent = Locale.GetDescription("event8") + Locale.GetDescription("eventbullets") + ": -" + dresult;
                }
                else
                {
                    eventReady = false;
                }
                break;

            case 7:
                switch (Random.Range(1, 8))
                {
                    case 1:
                        if (zfhdjson.blts > 0)
                        {
                            dresult = Random.Range(1, Mathf.RoundToInt(zfhdjson.blts / 2));
                            zfhdjson.blts -= dresult;
                            allevent = Locale.GetDescription("event9") + Locale.GetDescription("eventbullets") + ": -" + dresult;
                        }
                        else
                        {
                            eventReady = false;
                        }
                        break;

                    case 2:
                        if (zfhdjson.food > 0)
                        {
                            dresult = Random.Range(1, Mathf.RoundToInt(zfhdjson.food / 2));
                            zfhdjson.food -= dresult;
                            allevent = Locale.GetDescription("event9") + Locale.GetDescription("eventfood") + ": -" + dresult;
                        }
                        else
                        {
                            eventReady = false;
                        }
                        break;

                    case 3:
                        if (zfhdjson.wtr > 0)
                        {
                            dresult = Random.Range(1, Mathf.RoundToInt(zfhdjson.wtr / 2));
                            zfhdjson.wtr -= dresult;
                            allevent = Locale.GetDescription("event9") + Locale.GetDescription("eventwater") + ": -" + dresult;
                        }
                        else
                        {
                            eventReady = false;
                        }
                        break;

                    case 4:
                        if (zfhdjson.wood > 0)
                        {
                            dresult = Random.Range(1, Mathf.RoundToInt(zfhdjson.wood / 2));
                            zfhdjson.wood -= dresult;
                            allevent = Locale.GetDescription("event9") + Locale.GetDescription("eventwood") + ": -" + dresult;
                        }
                        else
                        {
                            eventReady = false;
                        }
                        break;

                    case 5:
                        if (zfhdjson.stn > 0)
                        {
                            dresult = Random.Range(1, Mathf.RoundToInt(zfhdjson.stn / 2));
                            zfhdjson.stn -= dresult;
                            allevent = Locale.GetDescription("event9") + Locale.GetDescription("eventstone") + ": -" + dresult;
                        }
                        else
                        {
                            eventReady = false;
                        }
                        break;

                    case 6:
                        if (zfhdjson.mtl > 0)
                        {
                            dresult = Random.Range(1, Mathf.RoundToInt(zfhdjson.mtl / 2));
                            zfhdjson.mtl -= dresult;
                            allevent = Locale.GetDescription("event9") + Locale.GetDescription("eventmetal") + ": -" + dresult;
                        }
                        else
                        {
                            eventReady = false;
                        }
                        break;

                    case 7:
                        if (zfhdjson.meds > 0)
                        {
                            dresult = Random.Range(1, Mathf.RoundToInt(zfhdjson.meds / 2));
                            zfhdjson.meds -= dresult;
                            allevent = Locale.GetDescription("event9") + Locale.GetDescription("eventmedkits") + ": -" + dresult;
                        }
                        else
                        {
                            eventReady = false;
                        }
                        break;
                }
                break;

            case 8:
                // Needs at least two people, so this event never removes the last person. The
                // victim's gun stays but becomes unowned, and lost goes up by 1.
                if (zfhdjson.ppl.Count > 1)
                {
                    int deadID = Random.Range(0, zfhdjson.ppl.Count);
                    nick1 = zfhdjson.ppl[deadID].name;
                    allevent = nick1 + " " + Locale.GetDescription("event10") + Locale.GetDescription("eventpeople") + ": -1";
                    zfhdjson.guns[zfhdjson.guns.FindIndex(x => x.own == zfhdjson.ppl[deadID].id)].own = "";
                    zfhdjson.ppl.RemoveAt(deadID);
                    zfhdjson.lost += 1;
                    ReloadPeople();
                }
                else
                {
                    eventReady = false;
                }
                break;

            case 9:
                // Needs at least three people. The redraw loop makes the two picks different. The
                // second person is removed by id, because removing the first shifts the indexes.
                if (zfhdjson.ppl.Count > 2)
                {
                    int deadID = Random.Range(0, zfhdjson.ppl.Count);
                    int deadID2 = Random.Range(0, zfhdjson.ppl.Count);
                    while (deadID == deadID2)
                    {
                        deadID2 = Random.Range(0, zfhdjson.ppl.Count);
                    }
                    nick1 = zfhdjson.ppl[deadID].name;
                    nick2 = zfhdjson.ppl[deadID2].name;
                    allevent = nick1 + " " + Locale.GetDescription("event11") + " " + nick2 + ".\r\n" + Locale.GetDescription("eventpeople") + ": -2";
                    zfhdjson.guns[zfhdjson.guns.FindIndex(x => x.own == zfhdjson.ppl[deadID].id)].own = "";
                    zfhdjson.guns[zfhdjson.guns.FindIndex(x => x.own == zfhdjson.ppl[deadID2].id)].own = "";
                    string secondID = zfhdjson.ppl[deadID2].id;
                    zfhdjson.ppl.RemoveAt(deadID);
                    zfhdjson.ppl.RemoveAt(zfhdjson.ppl.FindIndex(x => x.id == secondID));
                    zfhdjson.lost += 2;
                    ReloadPeople();
                }
                else
                {
                    eventReady = false;
                }
                break;

            case 10:
                // The person leaves with their gun, which is deleted from guns rather than left
                // unowned. Up to a quarter of blts, food and wtr go too. lost is not changed by
                // this event.
                if (zfhdjson.ppl.Count > 1)
                {
                    int deadID = Random.Range(0, zfhdjson.ppl.Count);
                    nick1 = zfhdjson.ppl[deadID].name;
                    dresult = Random.Range(0, Mathf.RoundToInt(zfhdjson.blts / 4));
                    int dresult2 = Random.Range(0, Mathf.RoundToInt(zfhdjson.food / 4));
                    int dresult3 = Random.Range(0, Mathf.RoundToInt(zfhdjson.wtr / 4));
                    zfhdjson.blts -= dresult;
                    zfhdjson.food -= dresult2;
                    zfhdjson.wtr -= dresult3;
                    allevent = nick1 + " " + Locale.GetDescription("event12") + Locale.GetDescription("eventpeople") + ": -1, " + Locale.GetDescription("eventguns") + ": -1, " + Locale.GetDescription("eventbullets") + ": -" + dresult + ", " + Locale.GetDescription("eventfood") + ": -" + dresult2 + ", " + Locale.GetDescription("eventwater") + ": -" + dresult3;
                    zfhdjson.guns.RemoveAt(zfhdjson.guns.FindIndex(x => x.own == zfhdjson.ppl[deadID].id));
                    zfhdjson.ppl.RemoveAt(deadID);
                    ReloadPeople();
                }
                else
                {
                    eventReady = false;
                }
                break;

            case 11:
                if (zfhdjson.zgn > 0)
                {
                    if (zfhdjson.zmbs.Count > 0)
                    {
                        int deadID = Random.Range(0, zfhdjson.ppl.Count);
                        // Removes 1 up to Count - 1 zombies at random. Example: 5 zombies lose 1
                        // to 4. The enclosure objects are then toggled so they receive their
                        // disable and enable callbacks again.
                        int zToRemove = Random.Range(1, zfhdjson.zmbs.Count);
                        nick1 = zfhdjson.ppl[deadID].name;
                        allevent = nick1 + " " + Locale.GetDescription("oevent1") + Locale.GetDescription("ozombie") + ": -" + zToRemove;
                        for (int removecount = 0; removecount < zToRemove; removecount++)
                        {
                            zfhdjson.zmbs.RemoveAt(Random.Range(0, zfhdjson.zmbs.Count));
                        }
                        for (int i = 0; i < zfhdjson.zgn; i++)
                        {
                            zagons[i].SetActive(false);
                        }
                        for (int i = 0; i < zfhdjson.zgn; i++)
                        {
                            zagons[i].SetActive(true);
                        }
                    }
                    else
                    {
                        eventReady = false;
                    }
                }
                else
                {
                    eventReady = false;
                }
                break;

            case 12:
                if (zfhdjson.zgn > 0)
                {
                    if (zfhdjson.ppl.Count > 1)
                    {
                        int deadID = Random.Range(0, zfhdjson.ppl.Count);
                        nick1 = zfhdjson.ppl[deadID].name;
                        allevent = nick1 + " " + Locale.GetDescription("oevent2") + Locale.GetDescription("eventpeople") + ": -1";
                        zfhdjson.guns[zfhdjson.guns.FindIndex(x => x.own == zfhdjson.ppl[deadID].id)].own = "";
                        zfhdjson.ppl.RemoveAt(deadID);
                        zfhdjson.lost += 1;
                        ReloadPeople();
                    }
                    else
                    {
                        eventReady = false;
                    }
                }
                else
                {
                    eventReady = false;
                }
                break;
        }

        if (eventReady)
        {
            eventInfo.text = allevent;
            eventPanel.SetActive(true);
        }
    }

    public void EventClose()
    {
        sound.PlayOneShot(click);
        eventPanel.SetActive(false);
    }

    public OnlineJSON.ZFHDJSON GetZFHDJSON()
    {
        return zfhdjson;
    }

    /// <summary>
    /// Adds the amount tied to a known product id; unknown ids add nothing. It saves in both modes,
    /// so the result of the purchase is written at once.
    /// </summary>
    public void BuyProduct(string productID)
    {
        switch (productID)
        {
            case "zfhd.bullets500":
                zfhdjson.blts += 500;
                break;

            case "zfhd.bullets1000":
                zfhdjson.blts += 1000;
                break;

            case "zfhd.bullets2000":
                zfhdjson.blts += 2000;
                break;

            case "zfhd.details10":
                zfhdjson.dtl += 10;
                break;

            case "zfhd.details25":
                zfhdjson.dtl += 25;
                break;

            case "zfhd.details50":
                zfhdjson.dtl += 50;
                break;
        }
        LoadRes();
        if (!offlineMode)
        {
            StartCoroutine(DataSave());
        }
        else
        {
            json.Save();
        }
    }

    /// <summary>
    /// Resets the battle setup: no bullets, no meds and no people chosen, with the counter at
    /// "0/5".
    /// </summary>
    public void OpenBattle()
    {
        sound.PlayOneShot(click);

        battleBullets.text = "0";
        battleMeds.text = "0";
        battleBulletsSlider.value = 0f;
        battleMedsSlider.value = 0f;

        foreach (Transform child in battlePeopleContent)
        {
            Destroy(child.gameObject);
        }
        battlePeople.text = "0/5";

        battlePanel.SetActive(true);
    }

    public void CloseBattle()
    {
        sound.PlayOneShot(click);
        battlePanel.SetActive(false);
    }

    /// <summary>
    /// Starts a battle only with bullets above 0, meds above 0 and at least one person ticked. The
    /// chosen bullets and meds are moved out of blts and meds into bb and bm, and LateStart adds
    /// back whatever remains in them. Example: blts 300 with 120 chosen gives blts 180 and bb 120.
    /// </summary>
    public void GotoBattle()
    {
        sound.PlayOneShot(click);
        if (battleBulletsSlider.value > 0)
        {
            if (battleMedsSlider.value > 0)
            {
                int inBrigade = 0;
                OnlineRaidItem[] items = battlePeopleContent.GetComponentsInChildren<OnlineRaidItem>();
                for (int i = 0; i < items.Length; i++)
                {
                    if (items[i].check.isOn)
                    {
                        inBrigade++;
                        // Items are created one per ppl entry in list order by OpenBattlePeople,
                        // so the item index is used as the ppl index.
                        zfhdjson.ppl[i].btl = 1;
                    }
                }

                if (inBrigade > 0)
                {
                    // btl is cleared, so only one battle can be started until NextNight or
                    // BuildCar sets btl again.
                    zfhdjson.btl = 0;

                    zfhdjson.bb = (int)battleBulletsSlider.value;
                    zfhdjson.blts -= zfhdjson.bb;
                    zfhdjson.bm = (int)battleMedsSlider.value;
                    zfhdjson.meds -= zfhdjson.bm;

                    if (!offlineMode)
                    {
                        loader.leveltype = Loader.LevelType.OnlineBattle;
                        loader.SetOnline();
                        loader.SetZFHDJSON(zfhdjson);
                        StartCoroutine(DataSaveWithLoading());
                    }
                    else
                    {
                        // Offline still loads the battle level, with the loader switched to
                        // offline storage.
                        loader.leveltype = Loader.LevelType.OnlineBattle;
                        loader.SetOffline();
                        json.Save();
                        if (!loader.CheckNoAds() && Random.value >= 0.5f)
                        {
                            ads.ShowAds();
                        }
                        SceneManager.LoadScene("Loading");
                    }
                }
                else
                {
                    WarningOpen(Locale.GetDescription("brigadeno"));
                }
            }
            else
            {
                WarningOpen(Locale.GetDescription("obnomeds"));
            }
        }
        else
        {
            WarningOpen(Locale.GetDescription("obnobullets"));
        }
    }

    /// <summary>
    /// The sliders can go up to the whole current stock of blts and meds.
    /// </summary>
    public void OpenBattleProps()
    {
        sound.PlayOneShot(click);
        battleBulletsSlider.minValue = 0;
        battleBulletsSlider.maxValue = zfhdjson.blts;
        battleBulletsSliderCounter.text = battleBulletsSlider.value.ToString();

        battleMedsSlider.minValue = 0;
        battleMedsSlider.maxValue = zfhdjson.meds;
        battleMedsSliderCounter.text = battleMedsSlider.value.ToString();

        battlePropsPanel.SetActive(true);
    }

    public void BattleBulletsChange()
    {
        sound.PlayOneShot(click);
        battleBulletsSliderCounter.text = battleBulletsSlider.value.ToString();
    }

    public void BattleMedkitsChange()
    {
        sound.PlayOneShot(click);
        battleMedsSliderCounter.text = battleMedsSlider.value.ToString();
    }

    public void CloseBattleProps()
    {
        sound.PlayOneShot(click);
        battleBullets.text = battleBulletsSlider.value.ToString();
        battleMeds.text = battleMedsSlider.value.ToString();
        battlePropsPanel.SetActive(false);
    }

    public void OpenBattlePeople()
    {
        sound.PlayOneShot(click);
        foreach (Transform child in battlePeopleContent)
        {
            Destroy(child.gameObject);
        }
        for (int i = 0; i < zfhdjson.ppl.Count; i++)
        {
            OnlineRaidItem item = Instantiate(battlePeoplePrefab, battlePeopleContent).GetComponent<OnlineRaidItem>();
            item.peopleHead.sprite = peopleData.head[zfhdjson.ppl[i].skin];
            item.peopleName.text = zfhdjson.ppl[i].name;
            int gunid = zfhdjson.guns.FindIndex(x => x.own == zfhdjson.ppl[i].id);
            GunsData.GunType attackergun = zfhdjson.guns[gunid].gun;
            int specid = gunsData.gunspecs.FindIndex(x => x.type == attackergun);
            item.gunName.text = Helpers.GetGunName(attackergun) + " (<color=" + OnlineHelpers.GunHPColor(zfhdjson.guns[gunid].hp) + ">" + Mathf.Clamp(zfhdjson.guns[gunid].hp, 0, 100) + "%</color>)";
            item.gunPic.sprite = gunsData.gunspecs[specid].icon;
        }
        battlePeoplePanel.SetActive(true);
    }

    /// <summary>
    /// The brigade limit of five is enforced here. With more than five ticked, the panel stays open
    /// and a warning is shown.
    /// </summary>
    public void CloseBattlePeople()
    {
        sound.PlayOneShot(click);
        int inBrigade = 0;
        OnlineRaidItem[] items = battlePeopleContent.GetComponentsInChildren<OnlineRaidItem>();
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i].check.isOn)
            {
                inBrigade++;
            }
        }
        if (inBrigade <= 5)
        {
            battlePeople.text = inBrigade + "/5";
            battlePeoplePanel.SetActive(false);
        }
        else
        {
            WarningOpen(Locale.GetDescription("brigadetoobig"));
        }
    }

    /// <summary>
    /// May tick more than five people, and CloseBattlePeople then refuses to close until some are
    /// unticked.
    /// </summary>
    public void ChooseAllBattlePeople()
    {
        sound.PlayOneShot(click);
        foreach (Transform child in battlePeopleContent)
        {
            child.GetComponent<OnlineRaidItem>().check.isOn = true;
        }
    }

    /// <summary>
    /// Turns each full 100 of ticz into a ticket and keeps the remainder. Example: ticz 250 gives 2
    /// tickets and leaves 50, so the text shows 50 more needed.
    /// </summary>
    public void OpenLottery()
    {
        sound.PlayOneShot(click);
        if (zfhdjson.ticz >= 100)
        {
            zfhdjson.tic += (zfhdjson.ticz / 100);
            zfhdjson.ticz = zfhdjson.ticz % 100;
        }
        ticketsCount.text = zfhdjson.tic.ToString();
        if (zfhdjson.tic <= 0)
            lotteryPlayButton.enabled = false;
        else
            lotteryPlayButton.enabled = true;

        lotteryZtoticket.text = Locale.GetDescription("olottozmb") + "\n" + (100 - zfhdjson.ticz).ToString() + " " + Locale.GetDescription("ozombie");

        lotteryPanel.SetActive(true);
    }

    public void CloseLottery()
    {
        sound.PlayOneShot(click);
        lotteryPanel.SetActive(false);
    }

    /// <summary>
    /// Spends one ticket before the wheel panel opens.
    /// </summary>
    public void PlayLottery()
    {
        sound.PlayOneShot(click);
        if (zfhdjson.tic > 0)
        {
            zfhdjson.tic--;
            lotteryPanel.SetActive(false);
            lotteryWheelPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Shows the prize named by prizeName and adds it to zfhdjson. resIcons is indexed in a fixed
    /// order, from 0 for bullets up to 6 for medkits. A gun prize is always added unowned at 100
    /// hp. It saves in both modes, so the prize is written at once.
    /// </summary>
    public void OpenLotteryWin(string prizeName, int prizeCount, GunsData.GunType prizeGun)
    {
        lotteryWheelPanel.SetActive(false);
        switch (prizeName)
        {
            case "Empty":
                lotteryWinGunIcon.gameObject.SetActive(false);
                lotteryWinGunName.gameObject.SetActive(false);
                lotteryWinResIcon.gameObject.SetActive(false);
                lotteryWinResCount.gameObject.SetActive(false);
                lotteryLose.gameObject.SetActive(true);
                break;

            case "Details":
                lotteryWinGunIcon.gameObject.SetActive(false);
                lotteryWinGunName.gameObject.SetActive(false);
                lotteryWinResIcon.sprite = lottery.detailsIcon;
                lotteryWinResIcon.gameObject.SetActive(true);
                lotteryWinResCount.text = prizeCount.ToString();
                lotteryWinResCount.gameObject.SetActive(true);
                lotteryLose.gameObject.SetActive(false);
                zfhdjson.dtl += prizeCount;
                break;

            case "Gun":
                lotteryWinGunIcon.sprite = gunsData.gunspecs[gunsData.gunspecs.FindIndex(x => x.type == prizeGun)].icon;
                lotteryWinGunIcon.gameObject.SetActive(true);
                lotteryWinGunName.text = Helpers.GetGunName(prizeGun) + " (<color=" + OnlineHelpers.GunHPColor(100) + ">100%</color>)";
                lotteryWinGunName.gameObject.SetActive(true);
                lotteryWinResIcon.gameObject.SetActive(false);
                lotteryWinResCount.gameObject.SetActive(false);
                lotteryLose.gameObject.SetActive(false);
                zfhdjson.guns.Add(new OnlineJSON.OnlineGuns { gun = prizeGun, own = "", hp = 100 });
                break;

            case "Bullets":
                lotteryWinGunIcon.gameObject.SetActive(false);
                lotteryWinGunName.gameObject.SetActive(false);
                lotteryWinResIcon.sprite = lottery.resIcons[0];
                lotteryWinResIcon.gameObject.SetActive(true);
                lotteryWinResCount.text = prizeCount.ToString();
                lotteryWinResCount.gameObject.SetActive(true);
                lotteryLose.gameObject.SetActive(false);
                zfhdjson.blts += prizeCount;
                break;

            case "Food":
                lotteryWinGunIcon.gameObject.SetActive(false);
                lotteryWinGunName.gameObject.SetActive(false);
                lotteryWinResIcon.sprite = lottery.resIcons[1];
                lotteryWinResIcon.gameObject.SetActive(true);
                lotteryWinResCount.text = prizeCount.ToString();
                lotteryWinResCount.gameObject.SetActive(true);
                lotteryLose.gameObject.SetActive(false);
                zfhdjson.food += prizeCount;
                break;

            case "Water":
                lotteryWinGunIcon.gameObject.SetActive(false);
                lotteryWinGunName.gameObject.SetActive(false);
                lotteryWinResIcon.sprite = lottery.resIcons[2];
                lotteryWinResIcon.gameObject.SetActive(true);
                lotteryWinResCount.text = prizeCount.ToString();
                lotteryWinResCount.gameObject.SetActive(true);
                lotteryLose.gameObject.SetActive(false);
                zfhdjson.wtr += prizeCount;
                break;

            case "Wood":
                lotteryWinGunIcon.gameObject.SetActive(false);
                lotteryWinGunName.gameObject.SetActive(false);
                lotteryWinResIcon.sprite = lottery.resIcons[3];
                lotteryWinResIcon.gameObject.SetActive(true);
                lotteryWinResCount.text = prizeCount.ToString();
                lotteryWinResCount.gameObject.SetActive(true);
                lotteryLose.gameObject.SetActive(false);
                zfhdjson.wood += prizeCount;
                break;

            case "Stone":
                lotteryWinGunIcon.gameObject.SetActive(false);
                lotteryWinGunName.gameObject.SetActive(false);
                lotteryWinResIcon.sprite = lottery.resIcons[4];
                lotteryWinResIcon.gameObject.SetActive(true);
                lotteryWinResCount.text = prizeCount.ToString();
                lotteryWinResCount.gameObject.SetActive(true);
                lotteryLose.gameObject.SetActive(false);
                zfhdjson.stn += prizeCount;
                break;

            case "Metal":
                lotteryWinGunIcon.gameObject.SetActive(false);
                lotteryWinGunName.gameObject.SetActive(false);
                lotteryWinResIcon.sprite = lottery.resIcons[5];
                lotteryWinResIcon.gameObject.SetActive(true);
                lotteryWinResCount.text = prizeCount.ToString();
                lotteryWinResCount.gameObject.SetActive(true);
                lotteryLose.gameObject.SetActive(false);
                zfhdjson.mtl += prizeCount;
                break;

            case "Medkits":
                lotteryWinGunIcon.gameObject.SetActive(false);
                lotteryWinGunName.gameObject.SetActive(false);
                lotteryWinResIcon.sprite = lottery.resIcons[6];
                lotteryWinResIcon.gameObject.SetActive(true);
                lotteryWinResCount.text = prizeCount.ToString();
                lotteryWinResCount.gameObject.SetActive(true);
                lotteryLose.gameObject.SetActive(false);
                zfhdjson.meds += prizeCount;
                break;

            case "Tickets":
                lotteryWinGunIcon.gameObject.SetActive(false);
                lotteryWinGunName.gameObject.SetActive(false);
                lotteryWinResIcon.sprite = lottery.ticketsIcon;
                lotteryWinResIcon.gameObject.SetActive(true);
                lotteryWinResCount.text = prizeCount.ToString();
                lotteryWinResCount.gameObject.SetActive(true);
                lotteryLose.gameObject.SetActive(false);
                zfhdjson.tic += prizeCount;
                break;
        }
        LoadRes();
        if (!offlineMode)
        {
            StartCoroutine(DataSave());
        }
        else
        {
            json.Save();
        }
        lotteryWinPanel.SetActive(true);
    }

    /// <summary>
    /// Reopens the lottery, so the ticket count and play button reflect the ticket just spent or
    /// won.
    /// </summary>
    public void CloseLotteryWin()
    {
        lotteryWinPanel.SetActive(false);
        OpenLottery();
    }
}
