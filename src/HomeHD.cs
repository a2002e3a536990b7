/*
 * Runs the home base scene of a day and night loop, working on the single save object xml.zfhdxml.
 * On load it settles what a finished raid left behind, then rebuilds the resource counters, the
 * player, the survivor slots, the wall and the pins from the save. By day, Spawn arms a zombie
 * wave. Update releases that wave one enemy at a time through SpawnEnemy, then polls until no
 * Enemy-tagged object is left and calls NextNight. NextNight stores the wall and pin health,
 * harvests and consumes food and water, may kill or add survivors, resets actions, saves and
 * sometimes fires RandomEvent. The NextDay button then advances the day, saves and starts the next
 * wave.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.UI;

/// <summary>
/// Needs survs to have a slot for each survivor LoadPeople fills, which is at most three. Needs
/// zombiePrefabs to have at least three entries, because SpawnEnemy indexes it by lane number 0 to
/// 2.
/// </summary>
public class HomeHD : MonoBehaviour {
    /// <summary>
    /// Holds zfhdxml, which every method here reads and writes. Awake loads it before any other
    /// code in this class touches it.
    /// </summary>
    public XML xml;
    public GameObject pins;
    public GameObject blocks;
    public SpriteRenderer sky;
    public SpriteRenderer clouds1;
    public SpriteRenderer clouds2;
    public ParticleSystem stars;
    /// <summary>
    /// Scene slots for survivors. Slot i shows people[i], and only the first three entries of
    /// people ever get a slot.
    /// </summary>
    public SurvControllerHD[] survs;
    public PlayerControllerHD player;
    public PeopleData peopleData;
    public ZombieData zombieData;
    public GunsData gunsData;
    /// <summary>
    /// Difficulty level derived in Awake from lifetime kills. It sets the level of every new
    /// survivor's gun and the upper bound of random gun levels in RandomEvent.
    /// </summary>
    [HideInInspector]
    public int gamelvl;
    [HideInInspector]
    public Loader loader;

    /// <summary>
    /// Earliest Time.time at which Update may check whether the wave is over. Starting at 5 means
    /// no check runs in the first five seconds, and each check pushes the next one 2 seconds later.
    /// </summary>
    private float checkTimer = 5f;

    [Header ("Particles")]
    public ParticleSystem shotParticle;
    public ParticleSystem bulletParticle;
    public ParticleSystem foodParticle;
    public ParticleSystem waterParticle;
    public ParticleSystem medkitParticle;
    public ParticleSystem metalParticle;
    public ParticleSystem woodParticle;
    public ParticleSystem stoneParticle;
    public ParticleSystem bloodParticle;
	
    [Header ("UI")]
    public UI ui;
    public Transform canvas;
    public Button buildButton;
    public Button survsButton;
    public Button gunsButton;
    public Button changeButton;
    public Button raidButton;
    public Text bulletsText;
    public Text foodText;
    public Text waterText;
    public Text woodText;
    public Text stoneText;
    public Text metalText;
    public Text medkitsText;
    public Text brainsText;
    public Text daysText;
    public Text infoText;
    public Text eventInfo;
    public GameObject nextdayButton;
    public GameObject speedButton;
    public GameObject awardButton;
    public Image speedButtonIcon;
    public Sprite iconX1;
    public Sprite iconX2;
    public Sprite iconX4;
    public GameObject eventPanel;
    public GameObject deadPrefab;
    public GameObject gameoverPanel;
    
    [Header ("Audio")]
    public AudioSource music;
    public AudioSource sound;    
    public AudioClip click;
    public AudioClip nightMusic;
    public AudioClip dayMusic;
    public AudioClip[] zombieVoices;
    public AudioClip[] bodyFalls;

    [Header ("Spawn")]
    private int zmax;
    /// <summary>
    /// Health given to every zombie of the current wave, copied onto each one in SpawnEnemy.
    /// </summary>
    private float zhealth;
    /// <summary>
    /// True from Spawn until zcount reaches zmax. While it is true, Update keeps arming SpawnEnemy.
    /// </summary>
    private bool isSpawning = false;
    /// <summary>
    /// True once the whole wave has been released. Update then polls for Enemy-tagged objects and
    /// ends the day when none are left.
    /// </summary>
    private bool run = false;
    private int zcount;
    /// <summary>
    /// Last result of the Enemy tag search, refreshed on each poll.
    /// </summary>
    private GameObject[] enemies;
    public Slider waveSlider;
    /// <summary>
    /// Indexed by the same random lane number that picks the spawn height, so each prefab always
    /// walks its own lane.
    /// </summary>
    public GameObject[] zombiePrefabs;

    private void Awake ()
    {
        // Must run first, because the fame level below and everything in Start read the loaded
        // save.
        xml.Load ();
        
        // Base-2 log of lifetime kills. With 1000 kills it is about 9.97, so gamelvl = 9 - 5 = 4.
        // With 129 to 255 kills it gives 2, and 256 kills give 3. With 128 or fewer kills (log 7
        // or less, including minus infinity at zero kills) gamelvl stays 1.
        var fameLvl = Mathf.Log (xml.zfhdxml.totalkilled, 2);
        if (fameLvl > 7)
            gamelvl = Mathf.FloorToInt(fameLvl) - 5;
        else gamelvl = 1;

        // The Loader is looked up by tag on another object, so it is not set in the Inspector.
        if (GameObject.FindGameObjectWithTag ("Loader") != null)
            loader = GameObject.FindGameObjectWithTag ("Loader").GetComponent<Loader>();

        // Links the ads component and the UI both ways, so each can call the other.
        ui.ads = loader.GetComponent<Ads>();
        ui.ads.ui = ui;
    }

    private void Start ()
    {
        // A first run, or the first home after a game over, has no player yet: one joins with a
        // pistol, as a survivor joins at night.
        if (string.IsNullOrEmpty (xml.zfhdxml.player.ID)) {
            int head = Random.Range (0, 50);
            xml.zfhdxml.player = new People () { Name = Names.GenerateName (), Head = head, Body = head, Legs = head, Health = 100, ID = Helpers.GenerateUniqueID (), isPlayer = true, inRaid = false };
            xml.zfhdxml.guns.Add (new Guns () { Gun = GunsData.GunType.Makarov, Lvl = gamelvl, Owner = xml.zfhdxml.player.ID });
        }
        // Counts everyone, player included, who is still marked as away on a raid when this scene
        // loads.
        int inraid = 0;
        if (xml.zfhdxml.player.inRaid)
            inraid++;
        for (int i = 0; i < xml.zfhdxml.people.Count; i++) {
            if (xml.zfhdxml.people[i].inRaid)
                inraid++;
        }

        // If anyone was on a raid, the guns tagged RAID go to the shared pool with an empty owner.
        // If nobody was, leftover RAID guns are deleted.
        if (inraid != 0)
        {
            for (int i = 0; i < xml.zfhdxml.guns.Count; i++)
            {
                if (xml.zfhdxml.guns[i].Owner == "RAID") xml.zfhdxml.guns[i].Owner = "";
            }
        }
        else
        {
            // FindIndex runs again after each RemoveAt because removing an item shifts the later
            // indices. The loop ends when no RAID gun is left.
            int index = xml.zfhdxml.guns.FindIndex(x => x.Owner == "RAID");
            while (index != -1)
            {
                xml.zfhdxml.guns.RemoveAt(index);
                index = xml.zfhdxml.guns.FindIndex(x => x.Owner == "RAID");
            }
        }

        // From here on nobody counts as away. The raid's carried bullets and medkits are merged
        // into the home stock and zeroed, so a later load cannot add them a second time.
        xml.zfhdxml.player.inRaid = false;
        for (int i = 0; i < xml.zfhdxml.people.Count; i++) xml.zfhdxml.people[i].inRaid = false;
        xml.zfhdxml.bullets += xml.zfhdxml.raidbullets;
        xml.zfhdxml.medkits += xml.zfhdxml.raidmedkits;
        xml.zfhdxml.raidbullets = 0;
        xml.zfhdxml.raidmedkits = 0;
        xml.zfhdxml.raidcurrenttime = 0;
        // Saving before anything is shown keeps the save in step with the settled raid, even if
        // the scene is left at once.
        xml.Save ();

        // These loads fill the counters and activate the player, the survivor slots, the wall and
        // the pins from the data just saved.
        LoadRes ();
        LoadPlayer ();
        LoadPeople ();
        LoadBlocks ();
        LoadPins ();
        // isDay comes from the save, so a game resumed in daytime goes straight back into a wave.
        if (xml.zfhdxml.isDay)
        {
            music.clip = dayMusic;
            music.Play ();

            // Building, survivor, gun, change and raid actions are blocked for the whole day.
            // NextNight enables them again.
            buildButton.enabled = false;
            survsButton.enabled = false;
            gunsButton.enabled = false;
            changeButton.enabled = false;
            raidButton.enabled = false;
            daysText.color = new Color (50 / 255f, 50 / 255f, 50 / 255f);
            infoText.color = new Color (50 / 255f, 50 / 255f, 50 / 255f);
            nextdayButton.gameObject.SetActive (false);
            infoText.enabled = false;
            daysText.text = Locale.GetDescription("day")+" "+xml.zfhdxml.day;
            // A resumed day starts a fresh wave sized by the saved day number.
            Spawn();
        }
        else
        {
            // The speed control only exists during a wave. NextDay shows it and NextNight hides
            // it.
            speedButton.SetActive (false);
            daysText.color = new Color (1, 1, 1);
            infoText.color = new Color (1, 1, 1);
            daysText.text = Locale.GetDescription("night")+" "+xml.zfhdxml.day;
            infoText.text = Locale.GetDescription("freepeople")+" "+xml.zfhdxml.actions;
            infoText.enabled = true;
            // The coroutine fades to night and only shows the next-day button once the fade is
            // done.
            StartCoroutine (NightSky());
        }
    }
    private void Update() {
        
        // Update drives the wave in two phases: first it releases zombies until zcount equals
        // zmax, then it polls for the end of the wave.
        if(isSpawning){
            if(zcount != zmax){
                // A new repeating call is armed on every frame. SpawnEnemy's CancelInvoke drops
                // all pending calls, so in practice one zombie arrives about one second after the
                // previous spawn, and the 10-second repeat never fires.
                InvokeRepeating ("SpawnEnemy", 1f, 10f);
            }else{
                // zcount rises by exactly one per spawn from 0, so it reaches zmax exactly and the
                // spawning phase ends here.
                isSpawning = false;
                run = true;
            }
        }
        
        // Searching by tag happens at most every 2 seconds, not on every frame.
        if(run && Time.time > checkTimer){
            enemies = GameObject.FindGameObjectsWithTag ("Enemy");
            if(enemies.Length == 0){
                
                // Clearing run before NextNight makes the end of the wave fire only once.
                run = false;
                NextNight();
            }
            checkTimer = Time.time + 2f;
        }
    }
    public void LoadRes () {
        bulletsText.text = xml.zfhdxml.bullets.ToString ();
        foodText.text = xml.zfhdxml.food.ToString ();
        waterText.text = xml.zfhdxml.water.ToString ();
        woodText.text = xml.zfhdxml.wood.ToString ();
        stoneText.text = xml.zfhdxml.stone.ToString ();
        metalText.text = xml.zfhdxml.metal.ToString ();
        medkitsText.text = xml.zfhdxml.medkits.ToString ();
        // Shown as people housed over capacity. The +1 counts the player, and the capacity is beds
        // + 3, so with 2 beds and 3 survivors it reads 4/5.
        brainsText.text = (xml.zfhdxml.people.Count+1).ToString () + "/" + (xml.zfhdxml.beds + 3).ToString ();
        // Actions left tonight. NextNight sets this to one per person, player included.
        infoText.text = Locale.GetDescription("freepeople")+" "+xml.zfhdxml.actions;
    }

    public void LoadPeople () {
        int count = 0;
        for (int i = 0; i < xml.zfhdxml.people.Count; i++) {
            // Expects each listed person to own a gun in guns; the first one whose Owner matches
            // their ID is used.
            int guntype = xml.zfhdxml.guns.FindIndex (x => x.Owner == xml.zfhdxml.people[i].ID);
            survs[i].guntype = xml.zfhdxml.guns[guntype].Gun;
            survs[i].lvl = xml.zfhdxml.guns[guntype].Lvl;
            survs[i].peopleID = xml.zfhdxml.people[i].ID;
            // Lets the slot find its person again in the people list.
            survs[i].peopleIndex = i;
            // Every load resets a survivor's on-screen health to 100, regardless of the saved
            // Health.
            survs[i].Health = 100;
            survs[i].gameObject.SetActive (true);
            count++;
            // Stops after three people, so any survivors beyond the third are kept in the save but
            // not shown.
            if (count == 3) break;
        }
    }

    public void ReloadPeople () {
        // Hiding every slot first means slots left over after a death stay hidden once LoadPeople
        // refills the others.
        for (int i = 0; i < survs.Length; i++) {
            survs[i].gameObject.SetActive (false);
        }
        
        LoadPeople ();
    }

    public void LoadBlocks () {
        BlocksHD cur = blocks.GetComponent<BlocksHD>();
        cur.blocksType = xml.zfhdxml.blocksType ;
        cur.curhealth = xml.zfhdxml.blocksHealth;
        
        // Load only activates the wall when it has health left and never deactivates it.
        // ReLoadBlocks hides it first, so a destroyed wall stays hidden.
        if(cur.curhealth > 0){
            blocks.SetActive(true);
        }
    }
    public void ReLoadBlocks () {
        // Hiding first lets LoadBlocks decide again from the saved health.
        blocks.SetActive (false);
        LoadBlocks();
    }
    public void LoadPins () {
        PinsHD cur = pins.GetComponent<PinsHD>();
        cur.pinsType = xml.zfhdxml.pinsType;
        cur.curhealth = xml.zfhdxml.pinsHealth;
        
        // Same rule as the wall: activated only when health is above 0. ReLoadPins hides it first.
        if(cur.curhealth > 0){
            pins.SetActive(true);
        }
    }
    public void ReLoadPins () {
        pins.SetActive (false);
        LoadPins();
    }
    public void Spawn () 
    {   
        // Wave size: day 1 has 4 zombies, later days have 5 per day, so day 2 has 10 and day 6 has
        // 30.
        if(xml.zfhdxml.day == 1){
            zmax = 4;
        }else{ 
            zmax = 5*xml.zfhdxml.day;
        }

        // Every zombie gets 10 health per day plus 50: 60 on day 1, 100 on day 5.
        zhealth = 10*xml.zfhdxml.day+50;
        zcount = 0;
        // The slider is scaled to the wave size and reset before any zombie appears.
        waveSlider.maxValue = zmax;
        waveSlider.value = 0;
        // Hands over to Update, which releases the zombies one by one.
        isSpawning = true;

        // Puts the player and all survivor slots, active or not, into fighting mode until
        // NextNight clears it.
        player.isFight = true;
        for (int i = 0; i < survs.Length; i++){
            survs[i].isFight = true;
        }
    }

    private void SpawnEnemy ()
    {
        Vector3 spawnPosition = new Vector3();
        
        // The integer Range gives 0, 1 or 2. That picks both the lane height and the prefab.
        int r = Random.Range(0, 3);
        spawnPosition.x = -12f;
        switch (r)
        {
            case 0:
                // Each lane has its own narrow band of height, and the three bands do not overlap.
                spawnPosition.y = Random.Range(-3.61f, -3.75f);
                break;
            case 1:
                spawnPosition.y = Random.Range(-3.85f, -3.99f);
                break;
            case 2:
                spawnPosition.y = Random.Range(-4.14f, -4.28f);
                break;
        }
        EnemyControllerHD zombie = Instantiate(zombiePrefabs[r], spawnPosition, Quaternion.identity).GetComponent<EnemyControllerHD>();
        // Each zombie gets a link back to this component and the wave's health before it acts.
        zombie.homeHD = this;
        zombie.zhealth = zhealth;
        // Update compares this count with zmax to end the spawning phase.
        zcount++;
        // Cancels every pending call, including the ones Update armed on frames since the last
        // spawn. Update arms a new one on the next frame.
        CancelInvoke();
    }

    public void LoadPlayer () {
        // Like survivors, the player's gun is found by matching Owner to the player's ID. It must
        // exist in guns.
        int guntype = xml.zfhdxml.guns.FindIndex (x => x.Owner == xml.zfhdxml.player.ID);
        player.guntype = xml.zfhdxml.guns[guntype].Gun;
        player.lvl = xml.zfhdxml.guns[guntype].Lvl;
        player.gameObject.SetActive (true);
    }

    public void ReloadPlayer () {
        // Hiding and reloading picks up any gun change made during the night.
        player.gameObject.SetActive (false);
        LoadPlayer ();
    }

    private IEnumerator NightSky ()
    {
        // Darkens the sky by 0.016 per channel and fades the clouds' alpha by the same step. Over
        // 50 steps of 0.02 s that is 0.8 in total over about one second of scaled time.
        var color = sky.color;
        var cloudsColor = clouds1.color;
        for (int i = 1; i <= 50; i++) {
            color.r -= 0.016f;
            color.g -= 0.016f;
            color.b -= 0.016f;
            cloudsColor.a -= 0.016f;
            sky.color = color;
            clouds1.color = cloudsColor;
            clouds2.color = cloudsColor;
            yield return new WaitForSeconds (0.02f);
            // Runs after the last wait, so the button, music, stars and label change only once the
            // fade has finished.
            if (i == 50) {
                nextdayButton.SetActive (true);
                music.clip = nightMusic;
                music.Play ();
                stars.Play ();
                daysText.text = Locale.GetDescription("night")+" "+xml.zfhdxml.day;
            }
        }
    }

    private IEnumerator DaySky ()
    {
        // Exact mirror of NightSky: it adds back the same 0.8 per channel and alpha, so
        // alternating the two returns the colours to where they started.
        var color = sky.color;
        var cloudsColor = clouds1.color;
        for (int i = 1; i <= 50; i++) {
            color.r += 0.016f;
            color.g += 0.016f;
            color.b += 0.016f;
            cloudsColor.a += 0.016f;
            sky.color = color;
            clouds1.color = cloudsColor;
            clouds2.color = cloudsColor;
            yield return new WaitForSeconds (0.02f);
        }
        // The day music and label switch only after the brightening is finished, and the stars are
        // stopped and cleared.
        music.clip = dayMusic;
        music.Play ();
        stars.Stop ();
        stars.Clear ();
        daysText.text = Locale.GetDescription("day")+" "+xml.zfhdxml.day;
    }

    private void NextNight () {
        // Stops combat for the player and all survivor slots now that the wave is over.
        player.isFight = false;
        for (int i = 0; i < survs.Length; i++)
        {
            survs[i].isFight = false;
        }
        
        player.StartPosition();
        // Resets time to normal before the fade starts. WaitForSeconds uses scaled time, so this
        // keeps the night fade from being sped up.
        DefaultSpeed ();
        StartCoroutine (NightSky ());
        buildButton.enabled = true;
        survsButton.enabled = true;
        gunsButton.enabled = true;
        changeButton.enabled = true;
        raidButton.enabled = true;
        // Wall and pin health is written back only while they are still active. A wall that was
        // never active keeps its saved value.
        if(blocks.activeSelf){
            xml.zfhdxml.blocksHealth = blocks.GetComponent<BlocksHD>().curhealth;
        }
        if(pins.activeSelf){
            xml.zfhdxml.pinsHealth = pins.GetComponent<PinsHD>().curhealth;
        }
        daysText.color = new Color (1, 1, 1);
        infoText.color = new Color (1, 1, 1);
        daysText.text = Locale.GetDescription("night")+" "+xml.zfhdxml.day;
        infoText.text = Locale.GetDescription("freepeople")+" "+xml.zfhdxml.actions;
        infoText.enabled = true;
        // The integer Range excludes its upper bound, so 3 traps give 0 to 6 food and no traps
        // give 0. Filters add water the same way.
        xml.zfhdxml.food += Random.Range (0, xml.zfhdxml.traps * 2 + 1);
        xml.zfhdxml.water += Random.Range (0, xml.zfhdxml.filters * 2 + 1);
        // count includes the player. Each iteration is one mouth: it eats 2 food and 2 water, or 1
        // if only 1 is left. When a stock is at 0, each remaining mouth has a 50% chance to kill a
        // random survivor, and with only the player left the game is over. count shrinks as people
        // die, which also shortens the loop.
        int count = xml.zfhdxml.people.Count + 1;
        // Worked example: food 3, two survivors plus the player, so count is 3. The first mouth
        // eats 2 (leaving 1), the second eats 1 (leaving 0), and the third hits 0 with count 3, so
        // it rolls the 50% death.
        for (int i = 0; i < count; i++) {
            // With bools, & evaluates both sides but gives the same result as &&.
            if (xml.zfhdxml.food == 0 & count != 1) {
                var rnd = Random.Range (0, 2);
                if (rnd == 1) {
                    count--;
                    // deadID is drawn only from people, so the player never dies of hunger here.
                    int deadID = Random.Range (0, xml.zfhdxml.people.Count);

                    // Each death puts a card with the person's name, cause and head sprite on the
                    // canvas.
                    var obj = Instantiate (deadPrefab, canvas);
                    DeadSurv deadSurv = obj.GetComponent<DeadSurv> ();
                    deadSurv.deadname.text = xml.zfhdxml.people[deadID].Name;
                    deadSurv.deadinfo.text = Locale.GetDescription("diedhunger");
                    deadSurv.deadpic.sprite = peopleData.head[xml.zfhdxml.people[deadID].Head];


                    xml.zfhdxml.dead++;
                    // The gun is released to the pool before RemoveAt, because the lookup reads
                    // people[deadID].
                    int guntype = xml.zfhdxml.guns.FindIndex (x => x.Owner == xml.zfhdxml.people[deadID].ID);
                    xml.zfhdxml.guns[guntype].Owner = "";
                    xml.zfhdxml.people.RemoveAt (deadID); 
                } 
            } else {
                // Reached when there is food, or when only the player is left. With 1 left it
                // takes that last unit; with 0 and only the player, the game is over.
                if (xml.zfhdxml.food == 1) {
                    xml.zfhdxml.food = xml.zfhdxml.food - 1;
                } else if (xml.zfhdxml.food == 0 & count == 1) {
                    gameoverPanel.GetComponent<GameOverHD> ().reason = "Food";
                    gameoverPanel.SetActive (true);
                } else {
                    xml.zfhdxml.food = xml.zfhdxml.food - 2;
                }
            }
            // Uses count after this mouth's hunger step, so a death from hunger can leave count at
            // 1 and send the water check to the game-over branch.
            if (xml.zfhdxml.water == 0 & count != 1) {
                var rnd = Random.Range (0, 2);
                if (rnd == 1) {
                    count--;
                    int deadID = Random.Range (0, xml.zfhdxml.people.Count);

                    var obj = Instantiate (deadPrefab, canvas);
                    DeadSurv deadSurv = obj.GetComponent<DeadSurv> ();
                    deadSurv.deadname.text = xml.zfhdxml.people[deadID].Name;
                    deadSurv.deadinfo.text = Locale.GetDescription("diedthirst");
                    deadSurv.deadpic.sprite = peopleData.head[xml.zfhdxml.people[deadID].Head];
                    
                    xml.zfhdxml.dead++;
                    int guntype = xml.zfhdxml.guns.FindIndex (x => x.Owner == xml.zfhdxml.people[deadID].ID);
                    xml.zfhdxml.guns[guntype].Owner = "";
                    xml.zfhdxml.people.RemoveAt (deadID); 
                } 
                   
            } else {
                if(xml.zfhdxml.water == 1){
                    xml.zfhdxml.water = xml.zfhdxml.water - 1;
                 }else if(xml.zfhdxml.water == 0 &count == 1){
                    gameoverPanel.GetComponent<GameOverHD> ().reason = "Water";
                    gameoverPanel.SetActive(true);
                }else{
                    xml.zfhdxml.water = xml.zfhdxml.water - 2; 
                }
            }
        }
        // One newcomer arrives each night while there is a free bed. With 2 beds the capacity is
        // 5, so with three survivors plus the player (4) someone joins.
        if (xml.zfhdxml.beds + 3 > xml.zfhdxml.people.Count + 1) {
            string name = Names.GenerateName ();
            // The newcomer's gun is one of these five, picked by the integer Range from 0 to 4, at
            // level gamelvl.
            GunsData.GunType[] array = new GunsData.GunType[] { GunsData.GunType.Makarov, GunsData.GunType.DE, GunsData.GunType.Glock, GunsData.GunType.Colt, GunsData.GunType.SigSauer };
            int head = Random.Range (0, 50);
            int rnd = Random.Range (0, 5);
            string id = Helpers.GenerateUniqueID ();
            People people = new People () {
                Name = name,
                Head = head,
                Body = head,
                Legs = head,
                Health = 100,
                ID = id,
                isPlayer = false,
                inRaid = false
            };

            Guns guns = new Guns () {
                Gun = array[rnd],
                Lvl = gamelvl,
                Owner = id
            };
            xml.zfhdxml.people.Add (people);
            xml.zfhdxml.guns.Add (guns);
            // Shows the newcomer's head, name and weapon name.
            ui.NewSurvOpen (head, name, Locale.GetDescription("weapon")+": "+Helpers.GetGunName (array[rnd]));
        }
        speedButton.SetActive (false);
        awardButton.SetActive(true);
        xml.zfhdxml.isDay = false;
        xml.zfhdxml.raidmaxtime = 6;
        // Each person, player included, gets one action for the night, counted after tonight's
        // deaths and arrivals.
        xml.zfhdxml.actions = (xml.zfhdxml.people.Count + 1);

        // Achievement 3 is marked complete once a night is reached on day 30 or later, and it is
        // never cleared here.
        if (!xml.zfhdxml.ach3complete && xml.zfhdxml.day >= 30) xml.zfhdxml.ach3complete = true;
        // The night's results are saved before the survivor slots are rebuilt and before any
        // event. A used RandomEvent saves again.
        xml.Save ();
        ReloadPeople ();
        // The integer Range gives 0 to 3, so an event is tried on one night in four.
        if(UnityEngine.Random.Range(0, 4) == 0){
            RandomEvent();
        }
        // Refreshes every counter last, so the displayed values include any changes made by the
        // event.
        LoadRes();
    }
    public void NextDay () {
        // Starts the next day from the night screen. The day number is raised before Spawn, so the
        // wave is sized for the new day.
        sound.PlayOneShot (click);
        speedButton.SetActive (true);
        awardButton.SetActive(false);
        xml.zfhdxml.isDay = true;
        xml.zfhdxml.day = xml.zfhdxml.day + 1;
        // The slots and player are reloaded so survivors come back at full health, with any guns
        // changed during the night.
        ReloadPeople ();
        ReloadPlayer ();
        StartCoroutine (DaySky ());
        daysText.color = new Color (50 / 255f, 50 / 255f, 50 / 255f);
        infoText.color = new Color (50 / 255f, 50 / 255f, 50 / 255f);
        nextdayButton.gameObject.SetActive (false);
        infoText.enabled = false;
        daysText.text = Locale.GetDescription("day")+" "+xml.zfhdxml.day;
        buildButton.enabled = false;
        survsButton.enabled = false;
        gunsButton.enabled = false;
        changeButton.enabled = false;
        raidButton.enabled = false;
        // Saved with isDay true, so a game closed mid-wave resumes in daytime and Start spawns a
        // fresh wave.
        xml.Save ();
        Spawn ();
    }
    
    public void RandomEvent(){
        int random = 0;
        bool canBeUsed = true;
        
        string t_name1 = "";
        string t_name2 = "";
        string t_str = "";

        // Until day 7, only events 0 to 5 can be drawn; from day 8 on, all events 0 to 12 can. If
        // a drawn event cannot apply, nothing happens and no other event is tried.
        if(xml.zfhdxml.day > 7){
            random = Random.Range(0, 13);
        }else{
            random = Random.Range(0, 6);
        }
        switch(random){
            case 0:
                // Фри человек
                if(xml.zfhdxml.people.Count > 0){
                    t_name1 = xml.zfhdxml.people[Random.Range(0, xml.zfhdxml.people.Count)].Name;
                    t_str = t_name1+" "+Locale.GetDescription("event0")+Locale.GetDescription("eventfreepeople")+": +"+xml.zfhdxml.people.Count;
                    xml.zfhdxml.actions += xml.zfhdxml.people.Count;
                }else{
                    canBeUsed = false;
                }
            break;
            case 1:
                // Finds 2 to 39 food.
                int _food = Random.Range(2, 40);
                xml.zfhdxml.food += _food;
                foodText.text = xml.zfhdxml.food.ToString();
                t_str = Locale.GetDescription("event1") + Locale.GetDescription("eventfood")+": +"+_food;
            break;
            case 2 : 
                // Picks one of seven resources, 1 to 7, and adds a random share of its current
                // stock.
                int _case2id = Random.Range(1, 8);
                switch (_case2id)
                {
                    case 1 :
                    // Патроны
                        int _case2bullets = Random.Range(1, Mathf.RoundToInt(xml.zfhdxml.bullets/2));
                        xml.zfhdxml.bullets += _case2bullets;
                        bulletsText.text = xml.zfhdxml.bullets.ToString();
                        t_str = Locale.GetDescription("event2")+Locale.GetDescription("eventbullets")+": +"+_case2bullets;
                    break;
                    case 2 : 
                    // еда
                        int _case2food = Random.Range(1, Mathf.RoundToInt(xml.zfhdxml.food/2));
                        xml.zfhdxml.food += _case2food;
                        foodText.text = xml.zfhdxml.food.ToString();
                        t_str = Locale.GetDescription("event2")+Locale.GetDescription("eventfood")+": +"+_case2food;
                    break;
                    case 3 :
                    // вода
                        int _case2water = Random.Range(1, Mathf.RoundToInt(xml.zfhdxml.water/2));
                        xml.zfhdxml.water += _case2water;
                        waterText.text = xml.zfhdxml.water.ToString();
                        t_str = Locale.GetDescription("event2")+Locale.GetDescription("eventwater")+": +"+_case2water;
                    break;
                    case 4 : 
                    // дерево
                        int _case2wood = Random.Range(1, Mathf.RoundToInt(xml.zfhdxml.wood/2));
                        xml.zfhdxml.wood += _case2wood;
                        woodText.text = xml.zfhdxml.wood.ToString();
                        t_str = Locale.GetDescription("event2")+Locale.GetDescription("eventwood")+": +"+_case2wood;
                    break;
                    case 5 :
                    // камень
                        int _case2stone = Random.Range(1, Mathf.RoundToInt(xml.zfhdxml.stone/2));
                        xml.zfhdxml.stone += _case2stone;
                        stoneText.text = xml.zfhdxml.stone.ToString();
                        t_str = Locale.GetDescription("event2")+Locale.GetDescription("eventstone")+": +"+_case2stone;
                    break;
                    case 6 :
                    // металл
                        int _case2metal = Random.Range(1, Mathf.RoundToInt(xml.zfhdxml.metal/2));
                        xml.zfhdxml.metal += _case2metal;
                        metalText.text = xml.zfhdxml.metal.ToString();
                        t_str = Locale.GetDescription("event2")+Locale.GetDescription("eventmetal")+": +"+_case2metal;
                    break;
                    case 7 :
                    // аптечки
                        int _case2medkits = Random.Range(1, Mathf.RoundToInt(xml.zfhdxml.medkits/2));
                        xml.zfhdxml.medkits += _case2medkits;
                        medkitsText.text = xml.zfhdxml.medkits.ToString();
                        t_str = Locale.GetDescription("event2")+Locale.GetDescription("eventmedkits")+": +"+_case2medkits;
                    break;
                }
                // Refreshes all counters after the single resource change.
                LoadRes();
            break;
            case 3 :
                // Same gain rules as event 2; only the message text differs.
                int _case3id = Random.Range(1, 8);
                switch (_case3id)
                {
                    case 1 :
                    // Патроны
                        int _case2bullets = Random.Range(1, Mathf.RoundToInt(xml.zfhdxml.bullets/2));
                        xml.zfhdxml.bullets += _case2bullets;
                        bulletsText.text = xml.zfhdxml.bullets.ToString();
                        t_str = Locale.GetDescription("event3")+Locale.GetDescription("eventbullets")+": +"+_case2bullets;
                    break;
                    case 2 : 
                    // еда
                        int _case2food = Random.Range(1, Mathf.RoundToInt(xml.zfhdxml.food/2));
                        xml.zfhdxml.food += _case2food;
                        foodText.text = xml.zfhdxml.food.ToString();
                        t_str = Locale.GetDescription("event3")+Locale.GetDescription("eventfood")+": +"+_case2food;
                    break;
                    case 3 :
                    // вода
                        int _case2water = Random.Range(1, Mathf.RoundToInt(xml.zfhdxml.water/2));
                        xml.zfhdxml.water += _case2water;
                        waterText.text = xml.zfhdxml.water.ToString();
                        t_str = Locale.GetDescription("event3")+Locale.GetDescription("eventwater")+": +"+_case2water;
                    break;
                    case 4 : 
                    // дерево
                        int _case2wood = Random.Range(1, Mathf.RoundToInt(xml.zfhdxml.wood/2));
                        xml.zfhdxml.wood += _case2wood;
                        woodText.text = xml.zfhdxml.wood.ToString();
                        t_str = Locale.GetDescription("event3")+Locale.GetDescription("eventwood")+": +"+_case2wood;
                    break;
                    case 5 :
                    // камень
                        int _case2stone = Random.Range(1, Mathf.RoundToInt(xml.zfhdxml.stone/2));
                        xml.zfhdxml.stone += _case2stone;
                        stoneText.text = xml.zfhdxml.stone.ToString();
                        t_str = Locale.GetDescription("event3")+Locale.GetDescription("eventstone")+": +"+_case2stone;
                    break;
                    case 6 :
                    // металл
                        int _case2metal = Random.Range(1, Mathf.RoundToInt(xml.zfhdxml.metal/2));
                        xml.zfhdxml.metal += _case2metal;
                        metalText.text = xml.zfhdxml.metal.ToString();
                        t_str = Locale.GetDescription("event3")+Locale.GetDescription("eventmetal")+": +"+_case2metal;
                    break;
                    case 7 :
                    // аптечки
                        int _case2medkits = Random.Range(1, Mathf.RoundToInt(xml.zfhdxml.medkits/2));
                        xml.zfhdxml.medkits += _case2medkits;
                        medkitsText.text = xml.zfhdxml.medkits.ToString();
                        t_str = Locale.GetDescription("event3")+Locale.GetDescription("eventmedkits")+": +"+_case2medkits;
                    break;
                }
                LoadRes();
            break;
            case 9 :
                // Loss version of events 2 and 3. It removes a random share, up to about half, of
                // one resource and only applies when that stock is above 0.
                int _case9id = Random.Range(1, 8);
                switch (_case9id)
                {
                    case 1 :
                    // Патроны
                        if(xml.zfhdxml.bullets > 0){
                            int bulsets = Random.Range(1, Mathf.RoundToInt(xml.zfhdxml.bullets/2));
                            xml.zfhdxml.bullets -= bulsets;
                            bulletsText.text = xml.zfhdxml.bullets.ToString();
                            t_str = Locale.GetDescription("event9")+Locale.GetDescription("eventbullets")+": -"+bulsets;
                        }else{
                            canBeUsed = false;
                        }
                    break;
                    case 2 : 
                    // еда
                        if(xml.zfhdxml.food > 0){
                            int donotsets = Random.Range(1, Mathf.RoundToInt(xml.zfhdxml.food/2));
                            xml.zfhdxml.food -= donotsets;
                            foodText.text = xml.zfhdxml.food.ToString();
                            t_str = Locale.GetDescription("event9")+Locale.GetDescription("eventfood")+": -"+donotsets;
                        }else{
                            canBeUsed = false;
                        }
                    break;
                    case 3 :
                    // вода
                        if(xml.zfhdxml.water > 0){
                            int owater = Random.Range(1, Mathf.RoundToInt(xml.zfhdxml.water/2));
                            xml.zfhdxml.water -= owater;
                            waterText.text = xml.zfhdxml.water.ToString();
                            t_str = Locale.GetDescription("event9")+Locale.GetDescription("eventwater")+": -"+owater;
                        }else{
                            canBeUsed = false;
                        }
                    break;
                    case 4 : 
                    // дерево
                        if(xml.zfhdxml.wood > 0){
                            int owood = Random.Range(1, Mathf.RoundToInt(xml.zfhdxml.wood/2));
                            xml.zfhdxml.wood -= owood;
                            woodText.text = xml.zfhdxml.wood.ToString();
                            t_str = Locale.GetDescription("event9")+Locale.GetDescription("eventwood")+": -"+owood;
                        }else{
                            canBeUsed = false;
                        }
                    break;
                    case 5 :
                    // камень
                        if(xml.zfhdxml.stone > 0){
                            int ostone = Random.Range(1, Mathf.RoundToInt(xml.zfhdxml.stone/2));
                            xml.zfhdxml.stone -= ostone;
                            stoneText.text = xml.zfhdxml.stone.ToString();
                            t_str = Locale.GetDescription("event9")+Locale.GetDescription("eventstone")+": -"+ostone;
                        }else{
                            canBeUsed = false;
                        }
                    break;
                    case 6 :
                    // металл
                        if(xml.zfhdxml.metal > 0){
                            int ometal = Random.Range(1, Mathf.RoundToInt(xml.zfhdxml.metal/2));
                            xml.zfhdxml.metal -= ometal;
                            metalText.text = xml.zfhdxml.metal.ToString();
                            t_str = Locale.GetDescription("event9")+Locale.GetDescription("eventmetal")+": -"+ometal;
                        }else{
                            canBeUsed = false;
                        }
                    break;
                    case 7 :
                    // аптечки
                        if(xml.zfhdxml.medkits > 0){
                            int omedkits = Random.Range(1, Mathf.RoundToInt(xml.zfhdxml.medkits/2));
                            xml.zfhdxml.medkits -= omedkits;
                            medkitsText.text = xml.zfhdxml.medkits.ToString();
                            t_str = Locale.GetDescription("event9")+Locale.GetDescription("eventmedkits")+": -"+omedkits;
                        }else{
                            canBeUsed = false;
                        }
                    break;
                }
                LoadRes();
            break;
            // случайная пушка
            case 4:
                if(xml.zfhdxml.people.Count > 0){
                    t_name1 = xml.zfhdxml.people[Random.Range(0, xml.zfhdxml.people.Count)].Name;
                    // Any value of GunType can be drawn, not only the five pistols given to
                    // newcomers.
                    var rndguntype = (GunsData.GunType)(Random.Range(0, Enum.GetNames(typeof (GunsData.GunType)).Length));
                    // The level is 1 up to gamelvl + 2. At gamelvl 1 that is 1 to 3.
                    int _rndlvl = Random.Range(1, gamelvl + 3);
                    t_str = t_name1+" "+Locale.GetDescription("event4")+"+ "+Helpers.GetGunName(rndguntype)+" "+Locale.GetDescription("lvl")+" "+_rndlvl;
                    // The found gun goes into the shared pool with no owner. The named survivor
                    // only appears in the message.
                    xml.zfhdxml.guns.Add(new Guns (){
                        Gun = rndguntype,
                        Lvl = _rndlvl,
                        Owner = ""
                    });
                }else{
                    canBeUsed = false;
                }
            break;
            case 5:
                if(xml.zfhdxml.people.Count > 0){
                    t_name1 = xml.zfhdxml.people[Random.Range(0, xml.zfhdxml.people.Count)].Name;
                    var rndguntype = (GunsData.GunType)(Random.Range(0, Enum.GetNames(typeof (GunsData.GunType)).Length));
                    int _rndlvl = Random.Range(1, gamelvl + 3);
                    t_str = t_name1+" "+Locale.GetDescription("event5")+Helpers.GetGunName(rndguntype)+" "+Locale.GetDescription("lvl")+" "+_rndlvl;
                    xml.zfhdxml.guns.Add(new Guns (){
                        Gun = rndguntype,
                        Lvl = _rndlvl,
                        Owner = ""
                    });
                }else{
                    canBeUsed = false;
                }
            break;
            case 6:
                // All of tonight's remaining actions are lost. The message shows the survivor
                // count, not the actions that were lost.
                t_str = Locale.GetDescription("event6")+Locale.GetDescription("eventfreepeople")+": -"+xml.zfhdxml.people.Count;
                xml.zfhdxml.actions = 0;
            break;
            case 7:
                if(xml.zfhdxml.food > 0){
                    // Takes 1 up to food - 1. With only 1 food, Range(1, 1) returns 1, which
                    // empties the stock.
                    int _onefood = Random.Range(1, xml.zfhdxml.food);
                    xml.zfhdxml.food -= _onefood;
                    foodText.text = xml.zfhdxml.food.ToString();
                    t_str = Locale.GetDescription("event7")+Locale.GetDescription("eventfood")+": -"+_onefood;
                }else{
                    canBeUsed = false;
                }
            break;
            // патроны
            case 8:
                if(xml.zfhdxml.bullets > 0){
                    // Takes a random share of up to about half the bullets, using the same halving
                    // as the resource events.
                    int _onebullet = Random.Range(1, Mathf.RoundToInt(xml.zfhdxml.bullets/2));
                    xml.zfhdxml.bullets -= _onebullet;
                    bulletsText.text = xml.zfhdxml.bullets.ToString();
                    t_str = Locale.GetDescription("event8")+Locale.GetDescription("eventbullets")+": -"+_onebullet;
                }else{
                    canBeUsed = false;
                }
            break;
            // Убили
            case 10:
                if(xml.zfhdxml.people.Count > 0){
                    int deadID = Random.Range(0, xml.zfhdxml.people.Count);
                    t_name1 = xml.zfhdxml.people[deadID].Name;
                    t_str = t_name1+" "+Locale.GetDescription("event10")+Locale.GetDescription("eventpeople")+": -1";
                    // The dead person's gun is released to the pool before removal, while
                    // people[deadID] is still valid.
                    int guntype = xml.zfhdxml.guns.FindIndex (x => x.Owner == xml.zfhdxml.people[deadID].ID);
                    xml.zfhdxml.guns[guntype].Owner = "";
                    xml.zfhdxml.people.RemoveAt (deadID);
                    xml.zfhdxml.dead++;
                    // One fewer person, so one fewer action tonight.
                    xml.zfhdxml.actions -= 1;
                    // Rebuilds the slots so the dead person's slot disappears at once.
                    ReloadPeople ();
                    brainsText.text = (xml.zfhdxml.people.Count+1).ToString () + "/" + (xml.zfhdxml.beds + 3).ToString ();
                }else{
                    canBeUsed = false;
                }
            break;
            // Двух убили
            case 11:
                // Needs two survivors, because two different people must be drawn.
                if(xml.zfhdxml.people.Count > 1){
                    int deadID = Random.Range(0, xml.zfhdxml.people.Count);
                    int deadID2 = Random.Range(0, xml.zfhdxml.people.Count);
                    t_name1 = xml.zfhdxml.people[deadID].Name;
                    t_name2 = xml.zfhdxml.people[deadID2].Name;

                    // Draws again until the second name differs from the first, so the same person
                    // is not killed twice.
                    while (t_name1 == t_name2)
                    {
                        deadID2 = Random.Range(0, xml.zfhdxml.people.Count);
                        t_name2 = xml.zfhdxml.people[deadID2].Name;
                    }

                    t_str = t_name1+" "+Locale.GetDescription("event11")+" "+t_name2+".\r\n"+Locale.GetDescription("eventpeople")+": -2";

                    int banggun = xml.zfhdxml.guns.FindIndex (x => x.Owner == xml.zfhdxml.people[deadID].ID);
                    xml.zfhdxml.guns[banggun].Owner = "";

                    int bbangg = xml.zfhdxml.guns.FindIndex (x => x.Owner == xml.zfhdxml.people[deadID2].ID);
                    xml.zfhdxml.guns[bbangg].Owner = "";
                    // The second person's ID is kept because the first RemoveAt shifts indices,
                    // which can make deadID2 point at someone else.
                    string secondID = xml.zfhdxml.people[deadID2].ID;

                    xml.zfhdxml.people.RemoveAt (deadID);
                    xml.zfhdxml.people.RemoveAt (xml.zfhdxml.people.FindIndex (x => x.ID == secondID));    

                    xml.zfhdxml.dead += 2;
                    xml.zfhdxml.actions -= 2;
                    ReloadPeople ();
                    brainsText.text = (xml.zfhdxml.people.Count+1).ToString () + "/" + (xml.zfhdxml.beds + 3).ToString ();
                }else{
                    canBeUsed = false;
                }
            break;
            case 12:
                if(xml.zfhdxml.people.Count > 0){
                    int deadID = Random.Range(0, xml.zfhdxml.people.Count);
                    t_name1 = xml.zfhdxml.people[deadID].Name;

                    // Range excludes its upper bound, so with 40 food the loss is 0 to 9. Bullets
                    // and water follow the same quarter rule, and with fewer than 8 of a stock the
                    // loss is 0.
                    int dbullets = Random.Range(0, Mathf.RoundToInt(xml.zfhdxml.bullets/4));
                    int dfood = Random.Range(0, Mathf.RoundToInt(xml.zfhdxml.food/4));
                    int dwater = Random.Range(0, Mathf.RoundToInt(xml.zfhdxml.water/4));

                    xml.zfhdxml.bullets -= dbullets;
                    xml.zfhdxml.food -= dfood;
                    xml.zfhdxml.water -= dwater;
                    bulletsText.text = xml.zfhdxml.bullets.ToString();
                    foodText.text = xml.zfhdxml.food.ToString(); 
                    waterText.text = xml.zfhdxml.water.ToString();

                    t_str = t_name1+" "+Locale.GetDescription("event12")+Locale.GetDescription("eventpeople")+": -1\r\n"+Locale.GetDescription("eventguns")+": -1\r\n"+Locale.GetDescription("eventbullets")+": -"+dbullets+"\r\n"+Locale.GetDescription("eventfood")+": -"+dfood+"\r\n"+Locale.GetDescription("eventwater")+": -"+dwater;

                    // This person's gun is removed from guns entirely instead of going to the
                    // pool. Unlike events 10 and 11, the dead count is not raised.
                    xml.zfhdxml.guns.RemoveAt(xml.zfhdxml.guns.FindIndex(x=>x.Owner == xml.zfhdxml.people[deadID].ID));
                    xml.zfhdxml.people.RemoveAt (deadID);
                    xml.zfhdxml.actions -= 1;
                    ReloadPeople ();
                    brainsText.text = (xml.zfhdxml.people.Count+1).ToString () + "/" + (xml.zfhdxml.beds + 3).ToString ();
                }else{
                    canBeUsed = false;
                }
            break;
        }
        // An event that could not apply changes nothing, skips the save and shows no panel.
        if(canBeUsed){
            xml.Save();
            eventInfo.text = t_str;
            eventPanel.SetActive(true);
        }
    }

    public void EventClose () {
        sound.PlayOneShot (click);
        eventPanel.SetActive(false);
    }
    public void ChangeSpeed () {
        // The cast truncates the time scale. Only 1, 2 and 4 lead anywhere: 1 goes to 2, 2 goes to
        // 4, and 4 goes back to 1.
        int time = (int)Time.timeScale;
        switch (time) {
            case 1:
                sound.PlayOneShot (click);
                Time.timeScale = 2;
                speedButtonIcon.sprite = iconX2;
                // Every active AudioSource gets a pitch equal to the time scale, so sound keeps
                // pace with the faster game.
                foreach (var item in FindObjectsOfType<AudioSource>()) {
                    item.pitch = Time.timeScale;
                }
                break;
            case 2:
                sound.PlayOneShot (click);
                Time.timeScale = 4;
                speedButtonIcon.sprite = iconX4;
                foreach (var item in FindObjectsOfType<AudioSource>()) {
                    item.pitch = Time.timeScale;
                }
                break;
            // A scale of 3, or any value not listed, leaves the speed and icon unchanged.
            case 3:
                break;
            case 4:
                sound.PlayOneShot (click);
                Time.timeScale = 1;
                speedButtonIcon.sprite = iconX1;
                foreach (var item in FindObjectsOfType<AudioSource>()) {
                    item.pitch = Time.timeScale;
                }
                break;
        }

    }

    public void DefaultSpeed () {
        // Called from NextNight, so every night starts at normal speed with the x1 icon and normal
        // audio pitch.
        Time.timeScale = 1;
        speedButtonIcon.sprite = iconX1;
        foreach (var item in FindObjectsOfType<AudioSource>()) {
            item.pitch = Time.timeScale;
        }
    }

}
