/*
 * Builds a battle from the player's base record. Each person with btl 1 is spawned on the left
 * with a selector button and takes our fences in order while fences last. A random enemy group is
 * spawned on the right. Pressing a fighter's selector picks him, and pressing a fence's selector
 * moves the pick there. StartFight sets every fighter going. Update checks every two seconds
 * whether either side is gone. End then settles bullets, medkits and guns, and saves the record on
 * the device or in the database, before GoHome loads the Loading scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The online battle: the brigade sent by OnlineHome.GotoBattle (people with btl 1, bullets bb,
/// medkits bm) takes cover against an enemy group behind its own fences. The fight runs until one
/// side is down or the brigade runs away; the base is then saved and the player goes home, where
/// LateStart gives back what is left in bb and bm.
/// </summary>
public class OnlineBattle : MonoBehaviour
{
    public OnlineJSON json;
    public PeopleData peopleData;
    public GunsData gunsData;
    public GameObject survPrefab;
    public List<OnlineBattleFence> ourfences;
    public List<OnlineBattleFence> enemyfences;
    public GameObject selectorPrefab;
    public Transform selectorContent;
    public ParticleSystem shotParticle_atk, shotParticle_def, bloodParticle;
    public AudioClip[] meleeHits;
    public Text bulletsText, medkitsText;
    public Button fightButton, runawayButton;
    public GameObject resultPanel;
    public Text resultText, lostText;
    public GameObject lostConnectPanel;
    public Text lostConnectText;
    public AudioSource sound;
    public AudioClip click;

    /// <summary>
    /// End frees the gun each listed person owned and names them on the result panel; the list is
    /// made empty at Start.
    /// </summary>
    [HideInInspector]
    public List<OnlineJSON.OnlinePeople> lostPeople;

    private Loader loader;
    private FirebaseZFHD firebase;
    private bool offlineMode;
    /// <summary>
    /// zfhdjson is the player's record, changed in place and saved when the battle ends; enemyjson
    /// is the generated enemy group.
    /// </summary>
    private OnlineJSON.ZFHDJSON zfhdjson, enemyjson;
    private List<OnlineBattleSurv> ours = new List<OnlineBattleSurv>();
    private List<OnlineBattleSurv> enemies = new List<OnlineBattleSurv>();
    private Dictionary<string, GameObject> selectors = new Dictionary<string, GameObject>();
    private bool isFight;
    /// <summary>
    /// Time of the next end-of-fight check; checks come two seconds apart.
    /// </summary>
    private float timetocheck;
    private OnlineBattleSurv picked;

    void Start()
    {
        GameObject gmobj = GameObject.FindGameObjectWithTag("Loader");
        loader = gmobj.GetComponent<Loader>();
        firebase = gmobj.GetComponent<FirebaseZFHD>();
        // Offline, the record is read from the device save; online, it is the one the Loader
        // holds.
        offlineMode = loader.CheckOffline();
        if (offlineMode)
        {
            json.Load();
            zfhdjson = json.GetZFHDJSON();
        }
        else
        {
            zfhdjson = loader.GetZFHDJSON();
        }
        lostPeople = new List<OnlineJSON.OnlinePeople>();

        int brigade = 0;
        for (int i = 0; i < zfhdjson.ppl.Count; i++)
        {
            if (zfhdjson.ppl[i].btl == 1)
            {
                OnlineJSON.OnlinePeople man = zfhdjson.ppl[i];
                // Our people line up leftwards from x = -12, one unit apart: the third fighter
                // spawns at -14 before taking cover.
                OnlineBattleSurv surv = Spawn(man, zfhdjson, false, new Vector3(-12f - brigade, -3.8f, -1f));
                ours.Add(surv);
                GameObject selector = Instantiate(selectorPrefab, selectorContent);
                selector.GetComponentInChildren<Text>().text = man.name;
                // The lambda captures this iteration's surv, so each button picks its own fighter.
                selector.GetComponent<Button>().onClick.AddListener(() => Pick(surv));
                selectors.Add(man.id, selector);
                // Fighters beyond the number of our fences stay where they spawned, without cover.
                if (brigade < ourfences.Count)
                {
                    TakeCover(surv, ourfences[brigade]);
                }
                brigade++;
            }
        }
        foreach (OnlineBattleFence fence in ourfences)
        {
            // Each fence's own button sends the picked fighter to that fence.
            fence.selector.GetComponent<Button>().onClick.AddListener(() => MoveTo(fence));
        }
        // The enemy count is derived from the brigade size.
        enemyjson = Enemies(brigade);
        for (int i = 0; i < enemyjson.ppl.Count; i++)
        {
            OnlineBattleSurv enemy = Spawn(enemyjson.ppl[i], enemyjson, true, new Vector3(12f + i, -3.8f, -1f));
            enemies.Add(enemy);
            enemy.Alert();
        }
        LoadRes();
    }

    OnlineBattleSurv Spawn(OnlineJSON.OnlinePeople man, OnlineJSON.ZFHDJSON owner, bool isEnemy, Vector3 position)
    {
        OnlineBattleSurv surv = Instantiate(survPrefab, position, Quaternion.identity).GetComponent<OnlineBattleSurv>();
        surv.skin = man.skin;
        surv.peopleID = man.id;
        // The fighter's gun is the first guns entry whose own matches his id.
        surv.guntype = owner.guns[owner.guns.FindIndex(x => x.own == man.id)].gun;
        surv.ST = man.st;
        surv.HP = man.hp;
        surv.LV = man.lv;
        surv.isEnemy = isEnemy;
        surv.battle = this;
        surv.zfhdjson = owner;
        surv.gameObject.SetActive(true);
        return surv;
    }

    void TakeCover(OnlineBattleSurv surv, OnlineBattleFence fence)
    {
        surv.fence = fence;
        fence.LockFence();
        fence.surv = surv;
        surv.SetPosition(fence.selector.transform.position);
    }

    void Pick(OnlineBattleSurv surv)
    {
        sound.PlayOneShot(click);
        picked = surv;
    }

    /// <summary>
    /// The picked fighter leaves his cover for the free one pressed.
    /// </summary>
    void MoveTo(OnlineBattleFence fence)
    {
        sound.PlayOneShot(click);
        if (picked == null)
        {
            return;
        }
        if (picked.fence != null)
        {
            picked.fence.FreeFence();
        }
        TakeCover(picked, fence);
    }

    /// <summary>
    /// The other group: about as many fighters as the brigade, with guns, bullets and medkits of
    /// their own.
    /// </summary>
    OnlineJSON.ZFHDJSON Enemies(int brigade)
    {
        OnlineJSON.ZFHDJSON enemy = new OnlineJSON.ZFHDJSON();
        enemy.ppl = new List<OnlineJSON.OnlinePeople>();
        enemy.guns = new List<OnlineJSON.OnlineGuns>();
        enemy.bb = Random.Range(50, 200);
        enemy.bm = Random.Range(0, 5);
        // Integer Range excludes its top, so a brigade of 3 gives 2 to 4 enemies. The clamp keeps
        // the count within 1 to 5, so a brigade of 0 still faces one enemy.
        int count = Mathf.Clamp(Random.Range(brigade - 1, brigade + 2), 1, 5);
        for (int i = 0; i < count; i++)
        {
            string id = OnlineHelpers.GenerateShortID();
            enemy.ppl.Add(new OnlineJSON.OnlinePeople { name = Names.GenerateName(), skin = Random.Range(0, 50), id = id, st = Random.Range(0, 4), hp = Random.Range(0, 4), lv = Random.Range(0, 4), lvl = 1 });
            // Gun hp falls between 30 and 100, since Range excludes 101.
            enemy.guns.Add(new OnlineJSON.OnlineGuns { gun = (GunsData.GunType)Random.Range(0, System.Enum.GetValues(typeof(GunsData.GunType)).Length), own = id, hp = Random.Range(30, 101) });
        }
        return enemy;
    }

    public void LoadRes()
    {
        bulletsText.text = zfhdjson.bb.ToString();
        medkitsText.text = zfhdjson.bm.ToString();
    }

    /// <summary>
    /// The dead fighter can no longer be picked.
    /// </summary>
    public void DisableSelector(string peopleID)
    {
        GameObject selector;
        if (selectors.TryGetValue(peopleID, out selector))
        {
            selector.SetActive(false);
        }
        if (picked != null && picked.peopleID == peopleID)
        {
            picked = null;
        }
    }

    public void StartFight()
    {
        sound.PlayOneShot(click);
        // Disabling the button component stops further presses, so the fight cannot be started
        // twice.
        fightButton.enabled = false;
        isFight = true;
        // The first end check comes two seconds after the fight starts.
        timetocheck = Time.time + 2f;
        foreach (OnlineBattleSurv surv in ours)
        {
            if (surv != null)
            {
                surv.Fight();
            }
        }
        foreach (OnlineBattleSurv enemy in enemies)
        {
            if (enemy != null)
            {
                enemy.Fight();
            }
        }
    }

    public void Runaway()
    {
        sound.PlayOneShot(click);
        foreach (OnlineBattleSurv surv in ours)
        {
            if (surv != null)
            {
                surv.Runaway();
            }
        }
        // Running away ends the battle at once as a loss.
        End(false);
    }

    void Update()
    {
        if (isFight && Time.time > timetocheck)
        {
            timetocheck = Time.time + 2f;
            // The dead leave the brigade's and the enemies' people lists.
            if (enemyjson.ppl.Count == 0)
            {
                End(true);
            }
            else if (ours.TrueForAll(x => x == null || !zfhdjson.ppl.Exists(p => p.id == x.peopleID)))
            {
                // It is a loss when every one of ours is destroyed or no longer in the record's
                // people list.
                End(false);
            }
        }
    }

    /// <summary>
    /// A win takes what the enemy had left; the lost give up their guns as at the raid, and the
    /// base is saved with what is left of bb and bm.
    /// </summary>
    void End(bool isWin)
    {
        // Clearing isFight keeps Update from calling End a second time.
        isFight = false;
        runawayButton.enabled = false;
        foreach (OnlineBattleSurv surv in ours)
        {
            if (surv != null)
            {
                surv.StopFight();
            }
        }
        foreach (OnlineBattleSurv enemy in enemies)
        {
            if (enemy != null)
            {
                enemy.StopFight();
            }
        }
        if (isWin)
        {
            // Only a win adds the enemy's remaining bullets and medkits to ours; in every case the
            // record keeps whatever bb and bm are left.
            zfhdjson.bb += enemyjson.bb;
            zfhdjson.bm += enemyjson.bm;
        }
        string lost = "";
        for (int i = 0; i < lostPeople.Count; i++)
        {
            int gun = zfhdjson.guns.FindIndex(x => x.own == lostPeople[i].id);
            if (gun != -1)
            {
                // The gun stays in the record with no owner.
                zfhdjson.guns[gun].own = "";
            }
            // Names are joined by commas, so two lost people give "A, B".
            lost += (i > 0 ? ", " : "") + lostPeople[i].name;
        }
        resultText.text = Locale.GetDescription(isWin ? "obattlewin" : "obattlelose");
        lostText.text = lost;
        resultPanel.SetActive(true);
        LoadRes();
        if (offlineMode)
        {
            json.SetZFHDJSON(zfhdjson);
            json.Save();
        }
        else
        {
            // Online, the save runs as a coroutine while the result panel is already showing; a
            // failure opens the lost-connection panel.
            StartCoroutine(DataSave());
        }
    }

    IEnumerator DataSave()
    {
        // isWorking is set before the call and polled each frame until the database work clears
        // it.
        firebase.isWorking = true;
        firebase.CreateZFHDData(zfhdjson);
        while (firebase.isWorking)
        {
            yield return new WaitForEndOfFrame();
        }
        if (firebase.haveErrors)
        {
            lostConnectText.text = firebase.errorMessage;
            lostConnectPanel.SetActive(true);
        }
    }

    public void GoHome()
    {
        sound.PlayOneShot(click);
        if (offlineMode)
        {
            loader.leveltype = Loader.LevelType.OfflineHome;
            // Offline, the device save carries the record, so the Loader's copy is cleared;
            // online, the changed record is handed on through the Loader.
            loader.SetZFHDJSON(null);
        }
        else
        {
            loader.leveltype = Loader.LevelType.OnlineHome;
            loader.SetZFHDJSON(zfhdjson);
        }
        SceneManager.LoadScene("Loading");
    }
}
