/*
 * Runs one raid encounter. Start loads the save, derives a difficulty level from lifetime kills,
 * spawns a survivor for the player and for each person marked inRaid, spawns a random enemy group,
 * and then opens either the friendly panel (gun trade) or the hostile panel (pay a toll). UI
 * buttons drive the rest: StartFight puts every unit into fight mode and turns on battleCheck,
 * ShowResults settles the outcome, and GoHome or GotoMain leave through the Loading scene. The
 * raid bullet and medkit counts in xml.zfhdxml are shared state that most steps read, change and
 * save. enemybullets and enemymeds hold the enemy's stock, which a win hands over.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BattleHD : MonoBehaviour {
	public XML xml;
	public Ads ads;
	public PeopleData peopleData;
	public GunsData gunsData;
	public BattleCheck battleCheck;
	public GameObject[] survPrefabs;
	public GameObject[] enemyPrefabs;
	/// <summary>
	/// ShowResults reads this list but nothing in this class adds to it. Entries are printed
	/// comma-separated under the people heading.
	/// </summary>
	[HideInInspector] public List<string> deadsurvs = new List<string>();
	[HideInInspector] public List<string> foundguns = new List<string>();
	/// <summary>
	/// LoadChange picks from these names. A name needs a gunspec whose type matches
	/// Helpers.GetGunType, or the icon lookup indexes -1 and throws. A name missing from the price
	/// switch gets pricemod 0 and a free trade.
	/// </summary>
	private string[] GunsArray = new string[] {"Makarov","Glock","Ingram","Desert Eagle","AK-47","M16","MP5","Dragunov","Remington","M21","Ithaca","Winchester","Mossberg","AKS-74","Zastava","Colt","Sig Sauer","Mosin","Tokarev"};


	[HideInInspector] public Loader loader;

	[Header ("UI")]
	public GameObject friendsPanel;
	public GameObject enemiesPanel;
	public GameObject resultsPanel;
	public GameObject changePanel;
	public GameObject warningPanel;
	public Text medstext;
	public Text bulletstext;
	public Text requestbullets;
	public Text requestmeds;
	public Text lpeople;
	public Text lguns;
	public Text lbullets;
	public Text lmeds;
	public Text fguns;
	public Text fbullets;
	public Text fmeds;
	public Text chbullets;
	public Text chmeds;
	public Text chheader;
	public Text warningtext;
	public Image gunpic;
	public Button changebutton;
	[Header ("GameOver")]
	public GameObject gameoverPanel;
	public Text killed;
	public Text days;
	public Text dead;
	public Text score;
	public Text highscore;

	int ikilled;
	int idead;
	int idays;
	int iscore;

	[Header ("Particles")]
	public ParticleSystem shotParticleSurv;
	public ParticleSystem bloodParticleSurv;
	public ParticleSystem shotParticleEnemy;
	public ParticleSystem bloodParticleEnemy;

	[Header ("Audio")]
	public AudioSource sound;
	public AudioClip click;
	string[] temp, names, guns, lvls;
	string ename,egun,egunlvl, eskin,changegun;

	[HideInInspector] public int gamelvl;
	[HideInInspector] public int enemybullets;
	[HideInInspector] public int enemymeds;
	/// <summary>
	/// startbullets and startmeds are captured once in Start, so ShowResults can report how much
	/// was spent since the raid began.
	/// </summary>
	int startbullets, startmeds, enemycount, peoplecount;
	int price;
	/// <summary>
	/// Once the offer is built, it stays fixed for the scene, so reopening the trade panel shows
	/// the same gun and price.
	/// </summary>
	bool changeloaded;

	/// <summary>
	/// xml.Load must run before anything reads zfhdxml. LoadStatus must run after it because the
	/// toll amounts are taken from the loaded raid stock.
	/// </summary>
	void Start () {
		xml.Load();
		if (GameObject.FindGameObjectWithTag("Loader") != null) {
			loader = GameObject.FindGameObjectWithTag("Loader").GetComponent<Loader>();
		}
		ads = loader.GetComponent<Ads>();
		// Difficulty is log2 of lifetime kills. For 300 kills, log2 is about 8.23, the floor is 8,
		// and gamelvl is 3. For 200 kills it gives 7 and gamelvl 2. At 128 kills or fewer,
		// including 0 where the log is negative infinity, gamelvl is 1.
		float kills = (float) Mathf.Log((float)xml.zfhdxml.totalkilled, 2);
		if (kills > 7) {
			gamelvl = (int) (Mathf.FloorToInt(kills)-5);
		} else {
			gamelvl = 1;
		}
		startbullets = xml.zfhdxml.raidbullets;
		startmeds = xml.zfhdxml.raidmedkits;
		LoadPeople();
		LoadEnemies();
		LoadStatus();
		LoadResources();
        
	}

	public void LoadResources() {
		bulletstext.text = (xml.zfhdxml.raidbullets).ToString();
		medstext.text = (xml.zfhdxml.raidmedkits).ToString();
	}

	/// <summary>
	/// Counts units still marked inRaid. If any remain, they go to the Home level carrying the raid
	/// stock. If none remain, the stock has no carrier, so it is zeroed and play returns to the
	/// main menu.
	/// </summary>
	public void GoHome() {
		sound.PlayOneShot(click);
        int entities = 0;
        if (xml.zfhdxml.player.inRaid)
        {
            entities++;
        }
		for (int i = 0; i < xml.zfhdxml.people.Count; i++) {
            if (xml.zfhdxml.people[i].inRaid)
            {
                entities++;
            }
        }
        if (entities > 0)
        {
            loader.leveltype = Loader.LevelType.Home;
        }
        else
        {
            xml.zfhdxml.raidbullets = 0;
            xml.zfhdxml.raidmedkits = 0;
            loader.leveltype = Loader.LevelType.MM;
        }
		GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
		GameObject[] survs = GameObject.FindGameObjectsWithTag("Surv");
		for (int i = 0; i < enemies.Length; i++) {
			enemies[i].SetActive(false);
		}
		for (int i = 0; i < survs.Length; i++) {
			survs[i].SetActive(false);
		}
		// GameOver sets timeScale to 0, so it is restored here before the next scene loads.
		Time.timeScale = 1;

		if (!xml.zfhdxml.noads) {
			ads.ShowAds();
		}
		SceneManager.LoadScene("Loading");
	}

	/// <summary>
	/// Each spawned unit gets the gun whose Owner equals its ID. A person in the raid with no owned
	/// gun makes FindIndex return -1, and the guns index then throws. Only the player is flagged
	/// isPlayer, and only the others get peopleIndex.
	/// </summary>
	public void LoadPeople() {
		Vector3 pos = new Vector3(0f, 0f, 0f);
		
		// rndM chooses both the prefab and one of three vertical bands. Survivors spawn at
		// positive x, and enemies in LoadEnemies spawn at negative x.
		int rndM = UnityEngine.Random.Range (0, 3);
		if (xml.zfhdxml.player.inRaid) {
			int gun = xml.zfhdxml.guns.FindIndex(x => x.Owner == xml.zfhdxml.player.ID);
			pos.x = UnityEngine.Random.Range(0.31f, 1.91f);
			switch (rndM) {
			case 0:
				pos.y = UnityEngine.Random.Range(-3.61f, -3.75f);
				break;
			case 1:
				pos.y = UnityEngine.Random.Range(-3.85f, -3.99f);
				break;
			case 2:
				pos.y = UnityEngine.Random.Range(-4.14f, -4.28f);
				break;
			}
			// z copies y, which ties depth to the row the unit stands in.
			pos.z = pos.y;
            
			SurvControllerBattleHD script = Instantiate(survPrefabs[rndM], pos, Quaternion.identity).GetComponent<SurvControllerBattleHD>();
			script.guntype = xml.zfhdxml.guns[gun].Gun;
			script.lvl = xml.zfhdxml.guns[gun].Lvl;
			script.peopleID = xml.zfhdxml.player.ID;
			script.isPlayer = true;
			script.Health = 100;
			script.battleHD = this;
			script.gameObject.SetActive(true);

        }

		for (int i = 0; i < xml.zfhdxml.people.Count; i++) {
			if (xml.zfhdxml.people[i].inRaid) {
				int gun = xml.zfhdxml.guns.FindIndex(x => x.Owner == xml.zfhdxml.people[i].ID);
				rndM = UnityEngine.Random.Range (0, 3);
				pos.x = UnityEngine.Random.Range(0.31f, 1.91f);
				switch (rndM) {
				case 0:
					pos.y = UnityEngine.Random.Range(-3.61f, -3.75f);
					break;
				case 1:
					pos.y = UnityEngine.Random.Range(-3.85f, -3.99f);
					break;
				case 2:
					pos.y = UnityEngine.Random.Range(-4.14f, -4.28f);
					break;
				}
				pos.z = pos.y;
                
				SurvControllerBattleHD script = Instantiate (survPrefabs [rndM], pos, Quaternion.identity).GetComponent<SurvControllerBattleHD>();
				script.guntype = xml.zfhdxml.guns[gun].Gun;
				script.lvl = xml.zfhdxml.guns[gun].Lvl;
				script.peopleID = xml.zfhdxml.people[i].ID;
				script.peopleIndex = i;
				script.Health = 100;
				script.battleHD = this;
				script.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// The enemy count grows with the party size. Random.Range on ints excludes its upper bound, so
	/// 2 survivors give 2 to 5 enemies, and 0 survivors give 2 or 3. The enemy stock is 150 to 499
	/// bullets and 10 to 39 medkits.
	/// </summary>
	public void LoadEnemies() {
		peoplecount = 0;
		if (xml.zfhdxml.player.inRaid) {
			peoplecount++;
		}
		for (int i = 0; i < xml.zfhdxml.people.Count; i++) {
			if (xml.zfhdxml.people[i].inRaid) {
				peoplecount++;
			}
		}
		enemycount = UnityEngine.Random.Range(2, peoplecount + 4);
		enemybullets = UnityEngine.Random.Range(150, 500);
		enemymeds = UnityEngine.Random.Range(10, 40);

		Vector3 pos = new Vector3(0f, 0f, 0f);

		int rndM = UnityEngine.Random.Range (0, 3);

		for (int i = 0; i < enemycount; i++) {
			rndM = UnityEngine.Random.Range (0, 3);
			pos.x = UnityEngine.Random.Range(-0.31f, -1.91f);
			switch (rndM) {
			case 0:
				pos.y = UnityEngine.Random.Range(-3.61f, -3.75f);
				break;
			case 1:
				pos.y = UnityEngine.Random.Range(-3.85f, -3.99f);
				break;
			case 2:
				pos.y = UnityEngine.Random.Range(-4.14f, -4.28f);
				break;
			}
			pos.z = pos.y;
			EnemyControllerBattleHD script = Instantiate (enemyPrefabs [rndM], pos, Quaternion.identity).GetComponent<EnemyControllerBattleHD>();
			script.battleHD = this;
			script.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Both encounter panels are hidden before fighting. Every unit present is switched into fight
	/// mode before battleCheck starts watching for an outcome.
	/// </summary>
	public void StartFight() {
		sound.PlayOneShot(click);
		friendsPanel.SetActive(false);
		enemiesPanel.SetActive(false);
        EnemyControllerBattleHD[] enemies = FindObjectsOfType<EnemyControllerBattleHD>();
        SurvControllerBattleHD[] survs = FindObjectsOfType<SurvControllerBattleHD>();
		for (int i = 0; i < enemies.Length; i++) {
			enemies [i].isFight = true;
		}
		for (int i = 0; i < survs.Length; i++) {
			survs [i].isFight = true;
		}
		battleCheck.checkon = true;
	}

	public void LoadStatus() {
        // With integer arguments this returns 0 or 1, so the friendly and hostile encounters are
        // equally likely.
        int rnd = UnityEngine.Random.Range (0, 2);
		if (rnd == 0) {
			LoadFriendsStatus();
		} else {
			LoadEnemiesStatus();
		}
	}

	public void LoadFriendsStatus() {
		friendsPanel.SetActive(true);
	}

	public void LoadEnemiesStatus() {
		// Integer division makes RoundToInt a no-op, and the upper bound is exclusive. With 100
		// bullets the demand is 50 to 99. With 0 or 1 bullet it is 0. The demand therefore never
		// exceeds the stock, which keeps Pay from going negative.
		requestbullets.text = UnityEngine.Random.Range(Mathf.RoundToInt(xml.zfhdxml.raidbullets/2), xml.zfhdxml.raidbullets).ToString();
		requestmeds.text = UnityEngine.Random.Range(Mathf.RoundToInt(xml.zfhdxml.raidmedkits/2), xml.zfhdxml.raidmedkits).ToString();
		enemiesPanel.SetActive(true);
	}

	/// <summary>
	/// Deducts the demanded amounts shown on the panel, saves, and leaves the raid.
	/// </summary>
	public void Pay() {
		sound.PlayOneShot(click);
		xml.zfhdxml.raidbullets -= System.Int32.Parse(requestbullets.text);
		xml.zfhdxml.raidmedkits -= System.Int32.Parse(requestmeds.text);
		LoadResources();
		xml.Save(); 
		GoHome();
	}

	/// <summary>
	/// status must be "win", "lose" or "draw". Any other value only stops battleCheck, saves and
	/// shows the panel with stale text. The l-prefixed texts report losses and the f-prefixed texts
	/// report finds.
	/// </summary>
	public void ShowResults(string status) {
        Time.timeScale = 1;
		battleCheck.checkon = false;
		battleCheck.enabled = false;
        if (status == "win") {
			// Loss equals starting stock minus current stock. Starting with 200 and ending with
			// 140 shows 60 lost.
			lbullets.text = (startbullets-xml.zfhdxml.raidbullets).ToString();
			lmeds.text = (startmeds-xml.zfhdxml.raidmedkits).ToString();
			lguns.text = Locale.GetDescription("eventguns")+": ---";
			if (deadsurvs.Count > 0) {
				lpeople.text  = Locale.GetDescription("eventpeople")+": "+deadsurvs[0];
				for (int i = 1; i < deadsurvs.Count; i++) {
					lpeople.text += (", "+deadsurvs[i]);
				}
			} else {
				lpeople.text  = Locale.GetDescription("eventpeople")+": ---";
			}
            fbullets.text = enemybullets.ToString();
			fmeds.text = enemymeds.ToString();
            if (foundguns.Count > 0)
            {
				fguns.text = Locale.GetDescription("eventguns")+": "+foundguns[0]+" "+Locale.GetDescription("lvl")+" "+gamelvl;
				// Found guns are saved at the current gamelvl with Owner "RAID", the same marker
				// the lose branch lists as lost.
				xml.zfhdxml.guns.Add(new Guns () { Gun = Helpers.GetGunType(foundguns[0]), Lvl = gamelvl, Owner="RAID" });
                for (int i = 1; i < foundguns.Count; i++)
                {
					fguns.text += (", "+foundguns[i]+" "+Locale.GetDescription("lvl")+" "+gamelvl);
					xml.zfhdxml.guns.Add(new Guns () { Gun = Helpers.GetGunType(foundguns[i]), Lvl = gamelvl, Owner="RAID" });
				}
            }
            else
            {
				fguns.text  = Locale.GetDescription("eventguns")+": ---";
            }
			// On a win the enemy stock joins the raid stock and the pool is then emptied.
			xml.zfhdxml.raidbullets += enemybullets;
            xml.zfhdxml.raidmedkits += enemymeds;
            LoadResources();
			enemybullets = 0;
			enemymeds = 0;
		} else if (status == "lose") {
			// On a loss the whole starting stock is reported as lost, whatever was spent.
			lbullets.text = startbullets.ToString();
			lmeds.text = startmeds.ToString();
			lguns.text = "";
            for (int i = 0; i < xml.zfhdxml.guns.Count; i++)
            {
                if (xml.zfhdxml.guns[i].Owner == "RAID")
                {
					if (lguns.text == "") {
						lguns.text  = Locale.GetDescription("eventguns")+": "+Helpers.GetGunName(xml.zfhdxml.guns[i].Gun)+" "+Locale.GetDescription("lvl")+" "+xml.zfhdxml.guns[i].Lvl;
					} else {
						lguns.text  += (", "+Helpers.GetGunName(xml.zfhdxml.guns[i].Gun)+" "+Locale.GetDescription("lvl")+" "+xml.zfhdxml.guns[i].Lvl);
					}
                }
            }
			if (lguns.text == "") {
				lguns.text  = Locale.GetDescription("eventguns")+": ---";
			}
            if (deadsurvs.Count != 0)
            {
                lpeople.text = Locale.GetDescription("eventpeople")+": "+deadsurvs[0];
                for (int i = 1; i < deadsurvs.Count; i++)
                {
                    lpeople.text += ", " + deadsurvs[i];
                }
            }
            else
            {
				lpeople.text  = Locale.GetDescription("eventpeople")+": ---";
            }
			fbullets.text = "0";
			fmeds.text = "0";
			fguns.text  = Locale.GetDescription("eventguns")+": ---";
            // On a loss the survivors' remaining stock moves into the enemy pool and the raid
            // stock becomes 0.
            enemybullets += xml.zfhdxml.raidbullets;
            enemymeds += xml.zfhdxml.raidmedkits;
			xml.zfhdxml.raidbullets = 0;
			xml.zfhdxml.raidmedkits = 0;
			LoadResources();
		} else if (status == "draw") {
			// A draw reports losses the same way as a win but adds no bullets, medkits or guns to
			// the save.
			lbullets.text = (startbullets-xml.zfhdxml.raidbullets).ToString();
			lmeds.text = (startmeds-xml.zfhdxml.raidmedkits).ToString();
			lguns.text = Locale.GetDescription("eventguns")+": ---";
			if (deadsurvs.Count > 0) {
				lpeople.text  = Locale.GetDescription("eventpeople")+": "+deadsurvs[0];
				for (int i = 1; i < deadsurvs.Count; i++) {
					lpeople.text += (", "+deadsurvs[i]);
				}
			} else {
				lpeople.text  = Locale.GetDescription("eventpeople")+": ---";
			}
			fbullets.text = "0";
			fmeds.text = "0";
            if (foundguns.Count > 0)
            {
				
				fguns.text = Locale.GetDescription("eventguns")+": "+foundguns[0]+" "+Locale.GetDescription("lvl")+" "+gamelvl;
                for (int i = 1; i < foundguns.Count; i++)
                {
					fguns.text += (", "+foundguns[i]+" "+Locale.GetDescription("lvl")+" "+gamelvl);
				}
            }
            else
            {
				fguns.text  = Locale.GetDescription("eventguns")+": ---";
            }
		}
		xml.Save();
		resultsPanel.SetActive(true);
	}

	/// <summary>
	/// Builds the trade offer once per scene. The price is round(pricemod × 30 × gamelvl); an AK-47
	/// at gamelvl 2 costs 2 × 30 × 2 = 120.
	/// </summary>
	public void LoadChange() {
		sound.PlayOneShot(click);
		if (!changeloaded) {
			
			changegun = GunsArray[UnityEngine.Random.Range(0,GunsArray.Length)];
			gunpic.sprite = gunsData.gunspecs [gunsData.gunspecs.FindIndex(x => x.type.Equals (Helpers.GetGunType(changegun)))].icon;
			float pricemod = 0f;
			switch (changegun) {
				case "Dragunov": case "M21": case "Remington": case "Mosin": case "Tokarev": pricemod = 2.2f; break;
				case "AK-47": case "M16": pricemod = 2f; break;
				// Only some cases set the icon scale. The other cases keep the image's existing
				// scale.
				case "MP5": case "AKS-74": case "Zastava": pricemod = 1.9f; gunpic.rectTransform.localScale = new Vector3(0.8f,0.8f,1); break;
				case "Makarov": pricemod = 1f; gunpic.rectTransform.localScale = new Vector3(0.5f,0.5f,1); break;
				case "Glock": case "Colt": case "Sig Sauer": pricemod = 1.1f; gunpic.rectTransform.localScale = new Vector3(0.5f,0.5f,1); break;
				case "Desert Eagle": pricemod = 1.2f; gunpic.rectTransform.localScale = new Vector3(0.5f,0.5f,1); break;
				case "Ingram": pricemod = 1.5f; gunpic.rectTransform.localScale = new Vector3(0.7f,0.7f,1); break;
				case "Winchester": case "Mossberg": case "Ithaca": pricemod = 2.5f; break;
				default: break;
			}
			chheader.text = Locale.GetDescription("meetchange1")+"\n"+changegun+" "+Locale.GetDescription("lvl")+" "+gamelvl.ToString();
			price = Mathf.RoundToInt(pricemod * 30 * gamelvl);
			// Bullets pay first and medkits cover the rest. With a price of 120 and 80 bullets,
			// the offer is 80 bullets and 40 medkits. Holding exactly the price in bullets also
			// takes the else path and yields price bullets and 0 medkits.
			if (xml.zfhdxml.raidbullets > price) {
				chbullets.text = price.ToString();
				chmeds.text = "0";
			} else {
				chbullets.text = xml.zfhdxml.raidbullets.ToString();
				chmeds.text = (price-xml.zfhdxml.raidbullets).ToString();
			}
			changeloaded = true;
		}
		changePanel.SetActive(true);
		friendsPanel.SetActive(false);
	}

	/// <summary>
	/// Re-reads the offer from the panel text and accepts only if both stocks cover it. The payment
	/// goes into the enemy pool, so a later win returns it. Disabling changebutton limits the scene
	/// to one trade.
	/// </summary>
	public void ChangeYes() {
		sound.PlayOneShot(click);
		if (xml.zfhdxml.raidbullets >= System.Int32.Parse(chbullets.text) && xml.zfhdxml.raidmedkits >= System.Int32.Parse(chmeds.text)) {
			xml.zfhdxml.raidbullets -= System.Int32.Parse(chbullets.text);
			xml.zfhdxml.raidmedkits -= System.Int32.Parse(chmeds.text);
			enemybullets += System.Int32.Parse(chbullets.text);
			enemymeds += System.Int32.Parse(chmeds.text);
			LoadResources();
			xml.zfhdxml.guns.Add(new Guns () { Gun = Helpers.GetGunType(changegun), Lvl = gamelvl, Owner="RAID" });
			xml.Save();
			changePanel.SetActive(false);
			friendsPanel.SetActive(true);
			changebutton.enabled = false;
		} else {
			warningtext.text = Locale.GetDescription("badchange");
			warningPanel.SetActive(true);
			friendsPanel.SetActive(false);
		}
	}

	public void ChangeNo() {
		sound.PlayOneShot(click);
		changePanel.SetActive(false);
		friendsPanel.SetActive(true);
	}

	public void WarningOk() {
		sound.PlayOneShot(click);
		warningPanel.SetActive(false);
		friendsPanel.SetActive(true);
	}

	/// <summary>
	/// Freezes the game and scores days × (killed − dead). For example, 10 days, 50 killed and 5
	/// dead give 450. A score equal to the high score also counts as new. totalkilled feeds the
	/// gamelvl formula in later raids.
	/// </summary>
	public void GameOver() {
		Time.timeScale = 0;
		ikilled = xml.zfhdxml.killed;
		idead = xml.zfhdxml.dead;
		idays = xml.zfhdxml.day;
		iscore = (idays*ikilled)-(idays*idead);

		killed.text = Locale.GetDescription("zkilled")+": "+ikilled.ToString();
		dead.text = Locale.GetDescription("pdied")+": "+idead.ToString();
		days.text = Locale.GetDescription("dayslived")+": "+idays.ToString();
		score.text = Locale.GetDescription("totalscore")+": "+iscore.ToString();
		if (iscore >= xml.zfhdxml.highscore) {
			xml.zfhdxml.highscore = iscore;
			highscore.enabled = true;
			xml.zfhdxml.newhighscore = true;
		} else {
			highscore.enabled = false;
		}
		xml.zfhdxml.totaldays += idays;
		xml.zfhdxml.totalkilled += ikilled;
		xml.zfhdxml.totaldead += idead;
		xml.GameOverData();
		gameoverPanel.SetActive(true);

	}

	/// <summary>
	/// Restores timeScale, which GameOver set to 0, before loading the menu.
	/// </summary>
	public void GotoMain() {
		Time.timeScale = 1;
		sound.PlayOneShot(click);
		loader.leveltype = Loader.LevelType.MM;
		if (!xml.zfhdxml.noads) {
			ads.ShowAds();
		}
		SceneManager.LoadScene("Loading");
	}

    /// <summary>
    /// iscore is set only in GameOver, so share text shows 0 if GameOver has not run. The non-iOS
    /// path captures the screen at once, writes shared.png under persistentDataPath, and passes it
    /// to AndroidShare.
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
        string imagePath = Path.Combine(Application.persistentDataPath, "shared.png");

		string mylink = "https://play.google.com/store/apps/details?id=com.norravo.zombieforesthd";

		Texture2D screenTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		screenTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		screenTexture.Apply();

        File.WriteAllBytes(imagePath, screenTexture.EncodeToPNG());

        // Texture2D holds native memory that is not garbage collected, so it is destroyed once the
        // PNG bytes are written.
        Destroy(screenTexture);

		string longinfotext= Locale.GetDescription("sharetext")+" "+iscore.ToString()+". "+Locale.GetDescription("sharejoin")+" "+mylink;

		AndroidShare(longinfotext, imagePath, mylink, "Zombie Forest HD");
    }

    IEnumerator iOSShare()
    {
        yield return new WaitForEndOfFrame();
        string imageSource = Path.Combine(Application.persistentDataPath, "shared.png");

        // Unlike the Android text, this text carries no link.
        string sndtxt = Locale.GetDescription("sharetext") + " " + iscore.ToString() + ". " + Locale.GetDescription("sharejoin");

		Texture2D screenTexture = new Texture2D(Screen.width, Screen.height);
        screenTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenTexture.Apply();

        File.WriteAllBytes(imageSource, screenTexture.EncodeToPNG());

        Destroy(screenTexture);

        NativeShare.Share(sndtxt, imageSource, null, "", "text/html", false, "Select sharing app");
    }
    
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
}
