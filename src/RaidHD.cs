/*
 * Runs the raid scene. Start loads the saved data, works out a difficulty level and lays out a map
 * of trees with one house in each run of six tiles. GoRaid takes a RaidHouse.HouseType, builds a
 * random room, spawns zombies and survivors, and rolls that house's loot. RunAway closes the room:
 * if no Enemy-tagged objects remain it banks the loot, otherwise it reports nothing found, and in
 * both cases it rebuilds the roster and returns to the map. Resources gathered wait in the total
 * fields until GoHome adds them to the saved stock, while GameOver scores the run and DoShare
 * shares a screenshot with that score.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;

/// <summary>
/// All game state is read from and written to xml.zfhdxml directly, and xml.Save is called after
/// GoHome changes stock and at the end of RunAway.
/// </summary>
public class RaidHD : MonoBehaviour
{
    public XML xml;
    public Ads ads;
    public PeopleData peopleData;
    public ZombieData zombieData;
    public GunsData gunsData;
    public RoomCheck roomcheck;

    [HideInInspector]
    public Loader loader;

    [Header("Fight")]
    public GameObject survPrefab;
    public GameObject zombiePrefab;
    public ParticleSystem shotParticle;
    public ParticleSystem bloodParticle;
    public GameObject[] mebeldown;
    public GameObject[] mebeltop;
    public SpriteRenderer floor;
    public SpriteRenderer wall;
    public Sprite[] floorSprites;
    public Sprite[] wallSprites;

    [Header("Map")]
    public GameObject mapPanel;
    public GameObject[] treePrefab;
    public GameObject housePrefab;
    public Transform mapContent;
    public Sprite unknownIcon;
    public Sprite gunsIcon;
    public Sprite peopleIcon;
    public Sprite crossIcon;
    
    [Header("GameOver")]
    public GameObject gameoverPanel;
    public Text killed;
    public Text days;
    public Text dead;
    public Text score;
    public Text highscore;
    /// <summary>
    /// Filled only by GameOver. iscore is reused by both share paths, so the shared text shows 0 if
    /// GameOver has not run.
    /// </summary>
    int ikilled, idead, idays, iscore;

    [Header("Audio")]
    public AudioSource sound;
    public AudioClip click;
    public AudioClip door;
    public AudioClip[] zombieVoices;
    public AudioClip[] bodyFalls;

    [Header("UI")]
    public GameObject fightPanel;

    [Header("UI")]
    public GameObject warningPanel;

    [Header("UI")]
    public GameObject completePanel;
    /// <summary>
    /// Beds left for recruits. People houses roll a survivor only while this is above zero, and
    /// RunAway lowers it by one for each recruit.
    /// </summary>
    int freebeds;
    public Text timetext, bulletstext, medstext;
    public Text fbullets, ffood, fwater, fwood, fstone, fmetal, fmeds, fguns, fpeople;
    public Text lbullets, lmeds, lguns, lpeople;
    public RectTransform content;
    public GameObject raidtile;
    /// <summary>
    /// Names shown comma-joined in the results panel. GoRaid clears the list on each room entry.
    /// </summary>
    List<string> deadsurvs = new List<string>();
    GameObject[] enemies;
    string[] temp, names, guns, lvls, heads;
    /// <summary>
    /// Gun names a reward can roll. RunAway turns the chosen name back into a gun type with
    /// Helpers.GetGunType.
    /// </summary>
    string[] GunsArray = new string[] { "Makarov", "Glock", "Ingram", "Desert Eagle", "AK-47", "M16", "MP5", "Dragunov", "Remington", "M21", "Ithaca", "Winchester", "Mossberg", "AKS-74", "Zastava", "Colt", "Sig Sauer", "Mosin", "Tokarev"};
    /// <summary>
    /// mebelid is a scratch index that each furniture slot in GenerateRoom reuses.
    /// </summary>
    int rowscount, mebelid;
    int awardsurvskin;
    /// <summary>
    /// startbullets and startmeds are snapshots taken at room entry. RunAway subtracts the current
    /// stock from them to report what the room used.
    /// </summary>
    int awardgunlvl, startbullets, startmeds;
    /// <summary>
    /// Rolled by GoRaid for each room and paid out only if RunAway finds the room cleared.
    /// </summary>
    int awardbullets, awardfood, awardwater, awardstone, awardwood, awardmetal, awardmeds;
    /// <summary>
    /// The total fields add up over every cleared room of this raid and reach the saved stock only
    /// in GoHome.
    /// </summary>
    int totalfood, totalwater, totalwood, totalstone, totalmetal,  gamelvl;
    /// <summary>
    /// An empty string means no reward of that kind. GoRaid resets both fields before the switch.
    /// </summary>
    string awardsurvname, awardgun;

    void Start()
    {
        // Must come first, since everything below reads xml.zfhdxml.
        xml.Load();
        // Example: 512 lifetime kills give log2 = 9, so gamelvl = 9 - 5 = 4. Any total up to 128
        // gives a log of 7 or less, so gamelvl is 1; at 129 kills floor(7.01) - 5 gives 2.
        float lvl = Mathf.Log(xml.zfhdxml.totalkilled, 2);
        if (lvl > 7) {
            gamelvl = Mathf.FloorToInt(lvl) - 5;
        } else {
            gamelvl = 1;
        }
        
        LoadResources();

        // Example: 3 beds and 4 people give 3 + 2 - 4 = 1 free bed.
        freebeds = xml.zfhdxml.beds + 2 - xml.zfhdxml.people.Count;

        if (GameObject.FindGameObjectWithTag("Loader") != null)
        {
            loader = GameObject.FindGameObjectWithTag("Loader").GetComponent<Loader>();
        }

        // Ads is taken from the same object as the loader, not from the inspector field.
        ads = loader.GetComponent<Ads>();

        // Loot and raid totals start at zero for each scene load.
        awardbullets = 0;
        awardfood = 0;
        awardmeds = 0;
        awardmetal = 0;
        awardwater = 0;
        awardwood = 0;
        awardstone = 0;
        totalfood = 0;
        totalmetal = 0;
        totalwater = 0;
        totalwood = 0;
        totalstone = 0;

        ClearList();
        LoadList();

        // Random.Range with ints excludes the max, so ran is 0..5. This places 36 tiles in order,
        // and each run of six holds exactly one house at that position, with trees filling the
        // rest. Each house gets a reference back to this controller.
        for (int i = 0; i < 6; i++) {
            int ran = UnityEngine.Random.Range(0, 6);
            for (int j = 0; j < 6; j++) {
                if (j == ran) {
                    GameObject house = Instantiate(housePrefab, mapContent);
                    house.GetComponent<RaidHouse>().raidHD = this;
                } else {
                    Instantiate(treePrefab[UnityEngine.Random.Range(0, treePrefab.Length)], mapContent);
                }
            }
        }
    }

    public void LoadResources()
    {
        // Copies raid time, bullets and medkits into the HUD. RunAway later parses bulletstext and
        // medstext, so these must be refreshed after each stock change.
        timetext.text = xml.zfhdxml.raidcurrenttime.ToString();
        bulletstext.text = xml.zfhdxml.raidbullets.ToString();
        medstext.text = xml.zfhdxml.raidmedkits.ToString();
    }

    public void ClearList()
    {
        // Destroy takes effect at the end of the frame. Destroying while looping over the children
        // is therefore fine, and a LoadList right after adds new tiles alongside the old ones for
        // that one frame.
        foreach (Transform child in content)
        {
            Destroy(child.gameObject);
        }
    }

    public void LoadList() {

        // The player's tile comes first, then each person flagged inRaid in list order.
        if (xml.zfhdxml.player.inRaid) {
            SurvItemHD surv = Instantiate(raidtile, content).GetComponent<SurvItemHD>();
            surv.survname.text = xml.zfhdxml.player.Name;
            // Guns are matched to a survivor by Owner equal to the survivor's ID, and the first
            // match is used.
            int ind = xml.zfhdxml.guns.FindIndex(x => x.Owner == xml.zfhdxml.player.ID);
            surv.gun.text = Helpers.GetGunName(xml.zfhdxml.guns[ind].Gun) + " " + Locale.GetDescription("lvl") + xml.zfhdxml.guns[ind].Lvl.ToString();
            surv.headicon.sprite = peopleData.head[xml.zfhdxml.player.Head];
        }

        for (int i = 0; i < xml.zfhdxml.people.Count; i++) {
            if (xml.zfhdxml.people[i].inRaid) {
                SurvItemHD surv = Instantiate(raidtile, content).GetComponent<SurvItemHD>();
                surv.survname.text = xml.zfhdxml.people[i].Name;
                int ind = xml.zfhdxml.guns.FindIndex(x => x.Owner == xml.zfhdxml.people[i].ID);
                surv.gun.text = Helpers.GetGunName(xml.zfhdxml.guns[ind].Gun) + " " + Locale.GetDescription("lvl") + xml.zfhdxml.guns[ind].Lvl.ToString();
                surv.headicon.sprite = peopleData.head[xml.zfhdxml.people[i].Head];
            }
        }
    }

    public void GoHome() {
        // Counts the player plus every person still flagged inRaid.
        int ppl = 0;

        if (xml.zfhdxml.player.inRaid) {
            ppl++;
        }

        for (int i = 0; i < xml.zfhdxml.people.Count; i++) {
            if (xml.zfhdxml.people[i].inRaid) {
                ppl++;
            }
        }

        // Gathered resources are banked only when someone is left to carry them home. Raid bullets
        // and medkits are not touched here because RunAway already added them.
        if (ppl > 0) {
            xml.zfhdxml.food += totalfood;
            xml.zfhdxml.water += totalwater;
            xml.zfhdxml.wood += totalwood;
            xml.zfhdxml.stone += totalstone;
            xml.zfhdxml.metal += totalmetal;
            xml.Save();
            // The int range gives 0..3, so one trip in four leads to the Meet level.
            int rand = UnityEngine.Random.Range(0, 4);
            if (rand == 0) {
                loader.leveltype = Loader.LevelType.Meet;
            } else {
                loader.leveltype = Loader.LevelType.Home;
            }
            
        } else {
            // With nobody left in the raid, the next scene is MM.
            loader.leveltype = Loader.LevelType.MM;
        }

        if (!xml.zfhdxml.noads) {
            ads.ShowAds();
        }

        SceneManager.LoadScene("Loading");
    }

    public void RunAway() {
        sound.PlayOneShot(click);
        // Switches off room checking for the room being left.
        roomcheck.checkon = false;
        roomcheck.enabled = false;

        int ppl = 0;

        if (xml.zfhdxml.player.inRaid) {
            ppl++;
        }

        for (int i = 0; i < xml.zfhdxml.people.Count; i++) {
            if (xml.zfhdxml.people[i].inRaid) {
                ppl++;
            }
        }

        // Whether any Enemy-tagged object remains decides whether this room's rolled loot is paid
        // out.
        enemies = GameObject.FindGameObjectsWithTag("Enemy");
        if (enemies.Length == 0) {
            // Used bullets are the entry snapshot minus the current stock. For example, 30 at
            // entry and 22 now reports 8.
            lbullets.text = (startbullets - xml.zfhdxml.raidbullets).ToString();
            lmeds.text = (startmeds - xml.zfhdxml.raidmedkits).ToString();
            fbullets.text = awardbullets.ToString();
            fmeds.text = awardmeds.ToString();
            fwater.text = awardwater.ToString();
            ffood.text = awardfood.ToString();  
            fwood.text = awardwood.ToString(); 
            fstone.text = awardstone.ToString();      
            fmetal.text = awardmetal.ToString();
            // Bullets and medkits go straight into the raid stock. The other resources wait in the
            // totals below.
            xml.zfhdxml.raidbullets += awardbullets;
            xml.zfhdxml.raidmedkits += awardmeds;
            LoadResources();

            fguns.text = Locale.GetDescription("eventguns") + ": ---";
            // A rolled survivor joins flagged inRaid, so the LoadList below lists them and they
            // fight in the next room. Their gun is owned by their new ID, and awardsurvskin sets
            // head, body and legs alike.
            if (awardsurvname != "") {
                fpeople.text = Locale.GetDescription("eventpeople") + ": " + awardsurvname;
                fguns.text = Locale.GetDescription("eventguns") + ": " + awardgun + " " + Locale.GetDescription("lvl") + " " + awardgunlvl;
                string ID = Helpers.GenerateUniqueID();
                xml.zfhdxml.people.Add(new People { Name = awardsurvname, Head = awardsurvskin, Body = awardsurvskin, Legs = awardsurvskin, Health = 100, ID = ID, isPlayer = false, inRaid = true });
                xml.zfhdxml.guns.Add(new Guns { Gun = Helpers.GetGunType(awardgun), Lvl = awardgunlvl, Owner = ID });
                freebeds--;
            } else {
                // A gun with no survivor to carry it is stored with the owner "RAID".
                if (awardgun != "") {
                    fguns.text = Locale.GetDescription("eventguns") + ": " + awardgun + " " + Locale.GetDescription("lvl") + " " + awardgunlvl;
                    xml.zfhdxml.guns.Add(new Guns { Gun = Helpers.GetGunType(awardgun), Lvl = awardgunlvl, Owner = "RAID" }); 
                }
                fpeople.text = Locale.GetDescription("eventpeople") + ": ---";
            }

            // Joins the names with commas, e.g. "A, B, C".
            if (deadsurvs.Count != 0) {
                lpeople.text = Locale.GetDescription("eventpeople") + ": " + deadsurvs[0];
                for (int i = 1; i < deadsurvs.Count; i++) {
                    lpeople.text += (", " + deadsurvs[i]);
                } 
            } else {
                lpeople.text = Locale.GetDescription("eventpeople") + ": ---";
            }

            totalfood += awardfood;
            totalmetal += awardmetal;
            totalwater += awardwater;
            totalwood += awardwood;
            totalstone += awardstone;
        } else {
            // The room was left with enemies remaining, so nothing is paid out. If no one is left,
            // the raid stocks are zeroed and the whole starting amount is reported as used.
            if (ppl <= 0) {
                xml.zfhdxml.raidbullets = 0;
                xml.zfhdxml.raidmedkits = 0;
                lbullets.text = startbullets.ToString();
                lmeds.text = startmeds.ToString();
            } else {
                // Uses the HUD text, which LoadResources last wrote from the raid stock.
                lbullets.text = (startbullets - int.Parse(bulletstext.text)).ToString();
                lmeds.text = (startmeds - int.Parse(medstext.text)).ToString();
            }

            fbullets.text = "0";
            fmeds.text = "0";
            fwater.text = "0";
            ffood.text = "0";  
            fwood.text = "0"; 
            fstone.text = "0";      
            fmetal.text = "0";
            
            fpeople.text = Locale.GetDescription("eventpeople") + ": ---";
            fguns.text = Locale.GetDescription("eventguns") + ": ---";

            if (deadsurvs.Count != 0) {
                lpeople.text = Locale.GetDescription("eventpeople") + ": " + deadsurvs[0];
                for (int i = 1; i < deadsurvs.Count; i++) {
                    lpeople.text += (", " + deadsurvs[i]);
                } 
            } else {
                lpeople.text = Locale.GetDescription("eventpeople") + ": ---";
            }
        }

        // With no survivors left, lists every gun whose owner is "RAID".
        if (ppl <= 0) {
            lguns.text = "";
            for (int i = 0; i < xml.zfhdxml.guns.Count; i++) {
                if (xml.zfhdxml.guns[i].Owner == "RAID") {
                    if (lguns.text == "") {
                        lguns.text = Locale.GetDescription("eventguns") + ": " + Helpers.GetGunName(xml.zfhdxml.guns[i].Gun) + " " + Locale.GetDescription("lvl") + " " + xml.zfhdxml.guns[i].Lvl;
                    } else {
                        lguns.text += ", " + Helpers.GetGunName(xml.zfhdxml.guns[i].Gun) + " " + Locale.GetDescription("lvl") + " " + xml.zfhdxml.guns[i].Lvl;        
                    }
                }                                
            }
        } else {
            lguns.text = Locale.GetDescription("eventguns") + ": ---";
        }

        // The order here matters: show the results, clear the room, rebuild the roster so a
        // recruit appears, refresh the HUD, return to the map, then save.
        completePanel.SetActive(true);
        ClearRoom();
        ClearList();
        LoadList();
        LoadResources();
        mapPanel.SetActive(true);
        fightPanel.SetActive(false);
        xml.Save();
    }

    public void GoRaid(RaidHouse.HouseType htype) {
        // Each room entry costs one unit of raid time, taken at the end of this branch. At 0 only
        // the warning panel appears.
        if (xml.zfhdxml.raidcurrenttime > 0) {
            sound.PlayOneShot(door);
            roomcheck.enabled = true;  
            roomcheck.checkon = true;    
            GenerateRoom();
            // The snapshots are taken before the fight so RunAway can work out usage.
            startbullets = xml.zfhdxml.raidbullets;
            startmeds = xml.zfhdxml.raidmedkits;
            deadsurvs.Clear();
            // Cleared first so that RunAway sees a reward only if a case below sets one.
            awardsurvname = "";
            awardgun = "";
            // The three tiers of each kind spawn 5..9, 15..29 or 30..39 zombies, since the max is
            // excluded. Zombie health is 50 + 5 per day for unknown houses and 70 + 5 per day for
            // the others, so on day 4 it is 70 or 90. The bullet cap shrinks with gamelvl: at
            // gamelvl 4, the first tier rolls 0..15.
            switch (htype) {
                case RaidHouse.HouseType.UnknownG:
                    Spawn(UnityEngine.Random.Range(5, 10), 50 + xml.zfhdxml.day * 5);
                    awardbullets = UnityEngine.Random.Range(0, 20 - gamelvl);
                    awardfood = UnityEngine.Random.Range(0, 3);
                    awardwater = UnityEngine.Random.Range(0, 3);
                    awardwood = UnityEngine.Random.Range(4, 10);
                    awardstone = UnityEngine.Random.Range(4, 10);
                    awardmetal = UnityEngine.Random.Range(4, 10);
                    awardmeds = UnityEngine.Random.Range(0, 2);
                break;
                case RaidHouse.HouseType.UnknownY:
                    Spawn(UnityEngine.Random.Range(15, 30), 50 + xml.zfhdxml.day * 5);
                    awardbullets = UnityEngine.Random.Range(0, 30 - gamelvl);
                    awardfood = UnityEngine.Random.Range(0, 4);
                    awardwater = UnityEngine.Random.Range(0, 4);
                    awardwood = UnityEngine.Random.Range(8, 15);
                    awardstone = UnityEngine.Random.Range(8, 15);
                    awardmetal = UnityEngine.Random.Range(8, 15);
                    awardmeds = UnityEngine.Random.Range(0, 2);
                break;
                case RaidHouse.HouseType.UnknownR:
                    Spawn(UnityEngine.Random.Range(30, 40), 50 + xml.zfhdxml.day * 5);
                    awardbullets = UnityEngine.Random.Range(0, 40 - gamelvl);
                    awardfood = UnityEngine.Random.Range(0, 8);
                    awardwater = UnityEngine.Random.Range(0, 8);
                    awardwood = UnityEngine.Random.Range(12, 25);
                    awardstone = UnityEngine.Random.Range(12, 25);
                    awardmetal = UnityEngine.Random.Range(12, 25);
                    awardmeds = UnityEngine.Random.Range(0, 2);
                break;
                // PEOPLE
                case RaidHouse.HouseType.PeopleG:
                    Spawn(UnityEngine.Random.Range(5, 10), 70 + xml.zfhdxml.day * 5);
                    awardbullets = UnityEngine.Random.Range(0, 20 - gamelvl);
                    awardfood = UnityEngine.Random.Range(0, 3);
                    awardwater = UnityEngine.Random.Range(0, 3);
                    awardwood = UnityEngine.Random.Range(4, 10);
                    awardstone = UnityEngine.Random.Range(4, 10);
                    awardmetal = UnityEngine.Random.Range(4, 10);
                    awardmeds = UnityEngine.Random.Range(0, 2); 
                    // A survivor is offered only while a bed is free. Skin is 0..49, and gun level
                    // is gamelvl..gamelvl+2.
                    if (freebeds > 0) {
                        awardsurvname = Names.GenerateName();
                        awardsurvskin = UnityEngine.Random.Range(0, 50);
                        awardgun = GunsArray[UnityEngine.Random.Range(0, GunsArray.Length)];
                        awardgunlvl = UnityEngine.Random.Range(gamelvl, gamelvl + 3);
                    }            
                break;
                case RaidHouse.HouseType.PeopleY:
                    Spawn(UnityEngine.Random.Range(15, 30), 70 + xml.zfhdxml.day * 5);
                    awardbullets = UnityEngine.Random.Range(0, 30 - gamelvl);
                    awardfood = UnityEngine.Random.Range(0, 4);
                    awardwater = UnityEngine.Random.Range(0, 4);
                    awardwood = UnityEngine.Random.Range(8, 15);
                    awardstone = UnityEngine.Random.Range(8, 15);
                    awardmetal = UnityEngine.Random.Range(8, 15);
                    awardmeds = UnityEngine.Random.Range(0, 2);      
                    if (freebeds > 0) {
                        awardsurvname = Names.GenerateName();
                        awardsurvskin = UnityEngine.Random.Range(0, 50);
                        awardgun = GunsArray[UnityEngine.Random.Range(0, GunsArray.Length)];
                        awardgunlvl = UnityEngine.Random.Range(gamelvl, gamelvl + 3);
                    }           
                break;
                case RaidHouse.HouseType.PeopleR:
                    Spawn(UnityEngine.Random.Range(30, 40), 70 + xml.zfhdxml.day * 5);
                    awardbullets = UnityEngine.Random.Range(0, 40 - gamelvl);
                    awardfood = UnityEngine.Random.Range(0, 8);
                    awardwater = UnityEngine.Random.Range(0, 8);
                    awardwood = UnityEngine.Random.Range(12, 25);
                    awardstone = UnityEngine.Random.Range(12, 25);
                    awardmetal = UnityEngine.Random.Range(12, 25);
                    awardmeds = UnityEngine.Random.Range(0, 2);  
                    if (freebeds > 0) {
                        awardsurvname = Names.GenerateName();
                        awardsurvskin = UnityEngine.Random.Range(0, 50);
                        awardgun = GunsArray[UnityEngine.Random.Range(0, GunsArray.Length)];        
                        awardgunlvl = UnityEngine.Random.Range(gamelvl, gamelvl + 3);
                    }     
                break;
                //GUNS
                case RaidHouse.HouseType.GunsG:
                    Spawn(UnityEngine.Random.Range(5, 10), 70 + xml.zfhdxml.day * 5);
                    awardbullets = UnityEngine.Random.Range(0, 20 - gamelvl);
                    awardfood = UnityEngine.Random.Range(0, 3);
                    awardwater = UnityEngine.Random.Range(0, 3);
                    awardwood = UnityEngine.Random.Range(4, 10);
                    awardstone = UnityEngine.Random.Range(4, 10);
                    awardmetal = UnityEngine.Random.Range(4, 10);
                    awardmeds = UnityEngine.Random.Range(0, 2); 
                    awardgun = GunsArray[UnityEngine.Random.Range(0, GunsArray.Length)];            
                    awardgunlvl = UnityEngine.Random.Range(gamelvl, gamelvl + 3);                 
                break;
                case RaidHouse.HouseType.GunsY:
                    Spawn(UnityEngine.Random.Range(15, 30), 70 + xml.zfhdxml.day * 5);
                    awardbullets = UnityEngine.Random.Range(0, 30 - gamelvl);
                    awardfood = UnityEngine.Random.Range(0, 4);
                    awardwater = UnityEngine.Random.Range(0, 4);
                    awardwood = UnityEngine.Random.Range(8, 15);
                    awardstone = UnityEngine.Random.Range(8, 15);
                    awardmetal = UnityEngine.Random.Range(8, 15);
                    awardmeds = UnityEngine.Random.Range(0, 2);      
                    awardgun = GunsArray[UnityEngine.Random.Range(0, GunsArray.Length)];            
                    awardgunlvl = UnityEngine.Random.Range(gamelvl, gamelvl + 3);                  
                break;
                case RaidHouse.HouseType.GunsR:
                    Spawn(UnityEngine.Random.Range(30, 40), 70 + xml.zfhdxml.day * 5);
                    awardbullets = UnityEngine.Random.Range(0, 40 - gamelvl);
                    awardfood = UnityEngine.Random.Range(0, 8);
                    awardwater = UnityEngine.Random.Range(0, 8);
                    awardwood = UnityEngine.Random.Range(12, 25);
                    awardstone = UnityEngine.Random.Range(12, 25);
                    awardmetal = UnityEngine.Random.Range(12, 25);
                    awardmeds = UnityEngine.Random.Range(0, 2);  
                    awardgun = GunsArray[UnityEngine.Random.Range(0, GunsArray.Length)];           
                    awardgunlvl = UnityEngine.Random.Range(gamelvl, gamelvl + 3);                  
                break;
            }

            // Replaces the survivor objects with fresh ones at full health before showing the
            // fight.
            ReloadPeople();
            mapPanel.SetActive(false);
            fightPanel.SetActive(true);
            xml.zfhdxml.raidcurrenttime--;
        } else {
            sound.PlayOneShot(click);
            warningPanel.SetActive(true);
        }
        
    }

    public void GenerateRoom() {
        // Floor and wall sprites are picked at random, independently of each other.
        floor.sprite = floorSprites[UnityEngine.Random.Range(0, floorSprites.Length)];
        wall.sprite = wallSprites[UnityEngine.Random.Range(0, wallSprites.Length)];
        // Each of the four lower slots has a 50% chance of a random mebeldown prefab, placed at a
        // random x within its own range from left to right. The prefab's y, z and rotation are
        // kept.
        if (UnityEngine.Random.Range(0, 2) == 1) {
            mebelid = UnityEngine.Random.Range(0, mebeldown.Length);
            Instantiate(mebeldown[mebelid], new Vector3(UnityEngine.Random.Range(-7.55f, -5.55f), mebeldown[mebelid].transform.position.y, mebeldown[mebelid].transform.position.z), mebeldown[mebelid].transform.rotation);
        }
        if (UnityEngine.Random.Range(0, 2) == 1) {
            mebelid = UnityEngine.Random.Range(0, mebeldown.Length);
            Instantiate(mebeldown[mebelid], new Vector3(UnityEngine.Random.Range(-4.55f, -2.55f), mebeldown[mebelid].transform.position.y, mebeldown[mebelid].transform.position.z), mebeldown[mebelid].transform.rotation);
        }
        if (UnityEngine.Random.Range(0, 2) == 1) {
            mebelid = UnityEngine.Random.Range(0, mebeldown.Length);
            Instantiate(mebeldown[mebelid], new Vector3(UnityEngine.Random.Range(-1.55f, 0.55f), mebeldown[mebelid].transform.position.y, mebeldown[mebelid].transform.position.z), mebeldown[mebelid].transform.rotation);
        }
        if (UnityEngine.Random.Range(0, 2) == 1) {
            mebelid = UnityEngine.Random.Range(0, mebeldown.Length);
            Instantiate(mebeldown[mebelid], new Vector3(UnityEngine.Random.Range(1.55f, 4.61f), mebeldown[mebelid].transform.position.y, mebeldown[mebelid].transform.position.z), mebeldown[mebelid].transform.rotation);
        }

        // Three upper slots work the same way, using mebeltop prefabs.
        if (UnityEngine.Random.Range(0, 2) == 1) {
            mebelid = UnityEngine.Random.Range(0, mebeltop.Length);
            Instantiate(mebeltop[mebelid], new Vector3(UnityEngine.Random.Range(-2.55f, -1.55f), mebeltop[mebelid].transform.position.y, mebeltop[mebelid].transform.position.z), mebeltop[mebelid].transform.rotation);
        }
        if (UnityEngine.Random.Range(0, 2) == 1) {
            mebelid = UnityEngine.Random.Range(0, mebeltop.Length);
            Instantiate(mebeltop[mebelid], new Vector3(UnityEngine.Random.Range(0.55f, 1.55f), mebeltop[mebelid].transform.position.y, mebeltop[mebelid].transform.position.z), mebeltop[mebelid].transform.rotation);
        }
        if (UnityEngine.Random.Range(0, 2) == 1) {
            mebelid = UnityEngine.Random.Range(0, mebeltop.Length);
            Instantiate(mebeltop[mebelid], new Vector3(UnityEngine.Random.Range(4.61f, 6.99f), mebeltop[mebelid].transform.position.y, mebeltop[mebelid].transform.position.z), mebeltop[mebelid].transform.rotation);
        }
    }

    public void ClearRoom() {
        // Removes objects by tag: furniture (Mebel), survivors, zombies and blood.
        GameObject[] mebel_objs = GameObject.FindGameObjectsWithTag("Mebel");
        for (int i = 0; i < mebel_objs.Length; i++) {
            Destroy(mebel_objs[i]);
        }
        GameObject[] surv_objs = GameObject.FindGameObjectsWithTag("Surv");
        for (int i = 0; i < surv_objs.Length; i++) {
            Destroy(surv_objs[i]);
        }
        GameObject[] enemy_objs = GameObject.FindGameObjectsWithTag("Enemy");
        for (int i = 0; i < enemy_objs.Length; i++) {
            Destroy(enemy_objs[i]);
        }
        GameObject[] blood_objs = GameObject.FindGameObjectsWithTag("Blood");
        for (int i = 0; i < blood_objs.Length; i++) {
            Destroy(blood_objs[i]);
        }
    }

    public void LoadPeople() {
        // dx is a 1-based slot number, and the player, if in the raid, takes slot 1.
        int dx = 1;
        if (xml.zfhdxml.player.inRaid) {
            int ind = xml.zfhdxml.guns.FindIndex(x => x.Owner == xml.zfhdxml.player.ID);
            // Each slot gets a 0.2-high band lower than the one before. Slot 1 is -2.61..-2.41,
            // slot 2 is -2.81..-2.61, and from slot 6 on the clamp pins y to -3.41.
            float y = Mathf.Clamp(UnityEngine.Random.Range((-2.41f - 0.2f * dx), (-2.41f - 0.2f * (dx - 1))), -3.41f, -2.41f);
            // Survivors stand at x 4.71..7.71, while Spawn puts zombies at -7.71..0.01. The slot
            // number is used as z.
            SurvControllerRaidHD surv = Instantiate(survPrefab, new Vector3(UnityEngine.Random.Range(4.71f, 7.71f), y, dx), Quaternion.identity).GetComponent<SurvControllerRaidHD>();
            surv.guntype = xml.zfhdxml.guns[ind].Gun;
            surv.lvl = xml.zfhdxml.guns[ind].Lvl;
            surv.peopleID = xml.zfhdxml.player.ID;
            // Only the player's object gets isPlayer. Only other survivors get peopleIndex.
            surv.isPlayer = true;
            // Every survivor starts a room at 100 health, whatever the saved Health is.
            surv.Health = 100;
            surv.raidHD = this;
            surv.gameObject.SetActive(true);
            dx++;
        }

        for (int i = 0; i < xml.zfhdxml.people.Count; i++) {
            if (xml.zfhdxml.people[i].inRaid) {
                int ind = xml.zfhdxml.guns.FindIndex(x => x.Owner == xml.zfhdxml.people[i].ID);
                float y = Mathf.Clamp(UnityEngine.Random.Range((-2.41f - 0.2f * dx), (-2.41f - 0.2f * (dx - 1))), -3.41f, -2.41f);
                SurvControllerRaidHD surv = Instantiate(survPrefab, new Vector3(UnityEngine.Random.Range(4.71f, 7.71f), y, dx), Quaternion.identity).GetComponent<SurvControllerRaidHD>();
                surv.guntype = xml.zfhdxml.guns[ind].Gun;
                surv.lvl = xml.zfhdxml.guns[ind].Lvl;
                surv.peopleID = xml.zfhdxml.people[i].ID;
                surv.peopleIndex = i;
                surv.Health = 100;
                surv.raidHD = this;
                surv.gameObject.SetActive(true);
                dx++;
            }
        }
    }

    public void ReloadPeople() {
        // Destroy is deferred, but the array is filled before LoadPeople runs, so the new
        // survivors are not in it.
        GameObject[] surv_objs = GameObject.FindGameObjectsWithTag("Surv");
        for (int i = 0; i < surv_objs.Length; i++) {
            Destroy(surv_objs[i]);
        }
        LoadPeople();
    }

    public void Spawn(int zcount, int zhealth) {
        for (int i = 0; i < zcount; i++) {
            // The same random value sets both y and z, so depth follows height.
            float y = UnityEngine.Random.Range(-3.41f, -2.41f);
            EnemyControllerRaidHD zombie = Instantiate(zombiePrefab, new Vector3(UnityEngine.Random.Range(-7.71f, 0.01f), y, y), Quaternion.identity).GetComponent<EnemyControllerRaidHD>();
            zombie.raidHD = this;
            zombie.zhealth = zhealth;
        }
    }

    public void CloseRaidResults() {
        sound.PlayOneShot(click);
        completePanel.SetActive(false);
    }

    public void GameOver() {
        // Sets timeScale to 0, which stops time-based updates behind the panel.
        Time.timeScale = 0;

        ikilled = xml.zfhdxml.killed;
        idead = xml.zfhdxml.dead;
        idays = xml.zfhdxml.day;
        // Equals days × (killed − dead). For example, 10 days, 40 kills and 5 dead give 350.
        iscore = idays*ikilled - idays*idead;

        killed.text = Locale.GetDescription("zkilled") + ": " + ikilled.ToString();
        dead.text = Locale.GetDescription("pdied") + ": " + idead.ToString();
        days.text = Locale.GetDescription("dayslived") + ": " + idays.ToString();
        score.text = Locale.GetDescription("totalscore") + ": " + iscore.ToString();
        
        // The comparison is >=, so a tie also counts as a new high score and sets the flag.
        if (iscore >= xml.zfhdxml.highscore) {
            xml.zfhdxml.highscore = iscore;
            highscore.enabled = true;
            xml.zfhdxml.newhighscore = true;
        } else {
            highscore.enabled = false;
        }
        
        // Lifetime totals; totalkilled drives gamelvl in the next Start.
        xml.zfhdxml.totaldays += idays;
        xml.zfhdxml.totalkilled += ikilled;
        xml.zfhdxml.totaldead += idead;
        
        xml.GameOverData();
        gameoverPanel.SetActive(true);
    }

    public void GotoMain() {
        // Also sets timeScale to 0, as GameOver does, before loading MM through the Loading scene.
        Time.timeScale = 0;
        sound.PlayOneShot(click);
        loader.leveltype = Loader.LevelType.MM;
        SceneManager.LoadScene("Loading");
    }

    public void DoShare() {
        sound.PlayOneShot(click);
        // iOS has no Android intents; its share captures the finished frame.
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            StartCoroutine(iOSShare());
            return;
        }
        
        // The same file is overwritten on every share.
        string path = Path.Combine(Application.persistentDataPath, "shared.png");
        string link = "https://play.google.com/store/apps/details?id=" + "com.norravo.zombieforesthd";
        // Reads the whole screen into an RGB24 texture and saves it as PNG. The texture is
        // destroyed once written.
        Texture2D normalTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        normalTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        normalTexture.Apply();
        File.WriteAllBytes(path, normalTexture.EncodeToPNG());
        Destroy(normalTexture);
        // The message combines the localized text, the score from GameOver and a store link.
        string text = Locale.GetDescription("sharetext") + " " + iscore.ToString() + ". " + Locale.GetDescription("sharejoin") + " " + link;
        AndroidShare(text, path, link, "Zombie Forest HD");
        
    }

    IEnumerator iOSShare()
    {
        yield return new WaitForEndOfFrame();
        string path = Path.Combine(Application.persistentDataPath, "shared.png");
        string text = Locale.GetDescription("sharetext") + " " + iscore.ToString() + ". " + Locale.GetDescription("sharejoin");
        // This path uses the default texture format, unlike the RGB24 one above.
        Texture2D normalTexture = new Texture2D(Screen.width, Screen.height);
        normalTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        normalTexture.Apply();
        File.WriteAllBytes(path, normalTexture.EncodeToPNG());
        Destroy(normalTexture);
        // Passes the text and saved image path to NativeShare.Share.
        NativeShare.Share(text, path, null, "", "text/html", false, "Select sharing app" );
    }


    public void AndroidShare(string shareText, string imagePath, string url, string subject = "")
    {
         // Builds an ACTION_SEND intent through Unity's Java bridge.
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
         // Wraps the intent in a chooser titled with subject and starts it from Unity's current
         // activity.
         AndroidJavaObject shareObject = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, subject);
         currentActivity.Call("startActivity", shareObject);
    }
}
