/*
 * Drives the home screen's menus. Most button handlers play the click sound, read or change the
 * shared save data in xml.zfhdxml, call xml.Save, and then ask homeHD to reload resources or
 * scenery so the change is shown. Opening a main panel first hides the others through
 * CloseAllPanels, then rebuilds that panel's rows from the current save data. RefreshBuild,
 * ChangeCalculate and LoadGunsAttr decide which action buttons can be pressed, and the handlers
 * that spend resources rely on those rules instead of checking again. A raid is planned over
 * several calls that share the raidbullets and raidmedkits counters and the inRaid flags, and
 * nothing is taken from stock until RaidStart commits the plan and requests the Loading scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;

public class UI : MonoBehaviour
{
    /// <summary>
    /// Holds the save data in zfhdxml. Every handler here reads and writes that object and persists
    /// it with xml.Save.
    /// </summary>
    public XML xml;
    /// <summary>
    /// Plays the click clip through PlayOneShot, so quick clicks overlap instead of cutting each
    /// other off.
    /// </summary>
    public AudioSource sound;
    public AudioClip click;

    /// <summary>
    /// Home scene controller. It reloads resources, blocks, pins, player and people after changes,
    /// and it provides the head sprites, gun specs, game level and loader that this class reads.
    /// </summary>
    public HomeHD homeHD;

    //Build panel
    [Header("Build")]
    public GameObject buildPanel;
    /// <summary>
    /// Build buttons one to twelve call Build1 to Build12. RefreshBuild enables each one only while
    /// its cost can be paid.
    /// </summary>
    public Button build1Button;
    public Button build2Button;
    public Button build3Button;
    public Button build4Button;
    public Button build5Button;
    public Button build6Button;
    public Button build7Button;
    public Button build8Button;
    public Button build9Button;
    public Button build10Button;
    public Button build11Button;
    public Button build12Button;
    /// <summary>
    /// Titles for the first four builds. RefreshBuild appends the current count to each.
    /// </summary>
    public Text build1Title;
    public Text build2Title;
    public Text build3Title;
    public Text build4Title;
    public ScrollRect buildScroll;

    //Guns panel
    [Header("Guns")]
    public GameObject gunsPanel;
    /// <summary>
    /// Lists every gun in save order, so its value is an index into xml.zfhdxml.guns.
    /// </summary>
    public Dropdown gunsDrop;
    /// <summary>
    /// The fields ending in 1 show the selected gun at its current level, and the fields ending in
    /// 2 show it at the next level.
    /// </summary>
    public Image gunsPic1;
    public Image gunsPic2;
    public Text gunsLvl1;
    public Text gunsLvl2;
    public Text gunsRange1;
    public Text gunsRange2;
    public Text gunsClip1;
    public Text gunsClip2;
    public Text gunsDamage1;
    public Text gunsDamage2;
    public Text gunsRate1;
    public Text gunsRate2;
    /// <summary>
    /// Upgrade cost texts. UpgradeGun parses them back, so they must hold the cost of the gun that
    /// is selected.
    /// </summary>
    public Text gunsWood;
    public Text gunsMetal;
    public Button gunsUpgrade;

    //Change panel
    [Header("Change")]
    public GameObject changePanel;
    /// <summary>
    /// ourDrop option 7 is guns. Options 0 to 6 are the seven resources, in the same order as
    /// otherDrop.
    /// </summary>
    public Dropdown ourDrop;
    /// <summary>
    /// Holds amounts as text from 5 to 500 for resources. When guns are offered, it holds one entry
    /// per gun in save order.
    /// </summary>
    public Dropdown ourcountDrop;
    public Dropdown otherDrop;
    /// <summary>
    /// Shows the amount received. MakeChange parses this text back, so ChangeCalculate must have
    /// run for the current choices.
    /// </summary>
    public Text changeCount;
    public Button changemakeButton;

    //Raid panel
    [Header("Raid")]
    public GameObject raidPanel;
    /// <summary>
    /// Squad picker panel. Its rows live under raidchooseContent, while the rows for the chosen
    /// squad live under raidContent.
    /// </summary>
    public GameObject raidchoosePanel;

    public Text raidMaxPeople;

    public Text raidMedkits;
    public Text raidBullets;
    /// <summary>
    /// Raid durations of 2, 4 and 6 hours. RaidStart takes the first one that is on.
    /// </summary>
    public Toggle raidH2;
    public Toggle raidH4;
    public Toggle raidH6;

    /// <summary>
    /// Holds one row per squad member. RaidStart uses its child count as the squad size and as the
    /// number of actions to spend.
    /// </summary>
    public Transform raidContent;
    public Transform raidchooseContent;
    /// <summary>
    /// raidItem1 rows summarise the chosen squad. raidItem2 rows carry the checkbox used in the
    /// picker.
    /// </summary>
    public GameObject raidItem1;
    public GameObject raidItem2;

    /// <summary>
    /// Supplies planned for the next raid. The plus and minus handlers keep them between zero and
    /// current stock, and they are only taken from stock in RaidStart.
    /// </summary>
    private int raidbullets;
    private int raidmedkits;

    //Pause panel
    [Header("Pause")]
    public GameObject pausePanel;
    public GameObject quitPanel;
    /// <summary>
    /// Each mixer is driven through its exposed parameter named Vol. VolumeMusic and VolumeSFX set
    /// it in decibels.
    /// </summary>
    public AudioMixer sfxMixer;
    public AudioMixer musicMixer;
    public Slider sfxSlider;
    public Slider musicSlider;

    //Warning panel
    [Header("Warning")]
    public GameObject warningPanel;
    public Text warningText;

    //New surv panel
    [Header("New Surv")]
    public GameObject newsurvPanel;
    public Image newsurvHead;
    public Text newsurvName;
    public Text newsurvGun;

    //Survs panel
    [Header("Survs")]
    public GameObject survsPanel;
    /// <summary>
    /// Gun swap list for one survivor, filled by SurvChangeGunOpen.
    /// </summary>
    public GameObject gunschangePanel;
    /// <summary>
    /// Prefabs for survivor and gun rows. Each instance gets a reference back to this UI.
    /// </summary>
    public GameObject survItem;
    public GameObject gunItem;
    public Transform survContent;
    public Transform gunschangeContent;

    //Ads
    [Header("Award")]
    public Ads ads;
    /// <summary>
    /// awardaskPanel asks before an ad is shown. awardPanel shows what AwardResult granted.
    /// </summary>
    public GameObject awardPanel;
    public GameObject awardaskPanel;
    /// <summary>
    /// Hidden by AwardResult once an award has been granted.
    /// </summary>
    public GameObject awardButton;
    public Text awardBullets;
    public Text awardFood;
    public Text awardWater;
    public Text awardWood;
    public Text awardStone;
    public Text awardMetal;
    public Text awardMedkits;

    //buildPanel
    public void CloseAllPanels()
    {
        // Hides the five main panels so the caller can show exactly one. The pause, warning,
        // picker, swap and award panels keep their state.
        buildPanel.SetActive(false);
        survsPanel.SetActive(false);
        gunsPanel.SetActive(false);
        changePanel.SetActive(false);
        raidPanel.SetActive(false);
    }

    /// <summary>
    /// Enables each build button when an action remains and stock covers that build's cost. These
    /// thresholds must match what Build1 to Build12 subtract, because those methods do not check
    /// again. For example, one action with wood 12 and metal 4 enables build 1, while wood 11
    /// disables it. With no actions left, every button is disabled.
    /// </summary>
    public void RefreshBuild()
    {
        if (xml.zfhdxml.actions > 0)
        {
            if (xml.zfhdxml.wood >= 12 && xml.zfhdxml.metal >= 4) build1Button.enabled = true;
            else build1Button.enabled = false;

            if (xml.zfhdxml.wood >= 6 && xml.zfhdxml.metal >= 14) build2Button.enabled = true;
            else build2Button.enabled = false;

            if (xml.zfhdxml.food >= 2 && xml.zfhdxml.metal >= 4) build3Button.enabled = true;
            else build3Button.enabled = false;

            if (xml.zfhdxml.wood >= 2 && xml.zfhdxml.metal >= 3) build4Button.enabled = true;
            else build4Button.enabled = false;

            if (xml.zfhdxml.wood >= 36 && xml.zfhdxml.metal >= 4) build5Button.enabled = true;
            else build5Button.enabled = false;

            if (xml.zfhdxml.stone >= 36 && xml.zfhdxml.metal >= 4) build6Button.enabled = true;
            else build6Button.enabled = false;

            if (xml.zfhdxml.metal >= 36 && xml.zfhdxml.wood >= 4) build7Button.enabled = true;
            else build7Button.enabled = false;

            if (xml.zfhdxml.metal >= 12 && xml.zfhdxml.wood >= 3) build8Button.enabled = true;
            else build8Button.enabled = false;

            if (xml.zfhdxml.metal >= 24 && xml.zfhdxml.wood >= 6) build9Button.enabled = true;
            else build9Button.enabled = false;

            if (xml.zfhdxml.metal >= 48 && xml.zfhdxml.wood >= 8) build10Button.enabled = true;
            else build10Button.enabled = false;

            if (xml.zfhdxml.metal >= 25 && xml.zfhdxml.wood >= 6) build11Button.enabled = true;
            else build11Button.enabled = false;

            if (xml.zfhdxml.metal >= 50 && xml.zfhdxml.wood >= 10) build12Button.enabled = true;
            else build12Button.enabled = false;
        } else
        {
            build1Button.enabled = false;
            build2Button.enabled = false;
            build3Button.enabled = false;
            build4Button.enabled = false;
            build5Button.enabled = false;
            build6Button.enabled = false;
            build7Button.enabled = false;
            build8Button.enabled = false;
            build9Button.enabled = false;
            build10Button.enabled = false;
            build11Button.enabled = false;
            build12Button.enabled = false;
        }

        // The bed title shows the stored count plus three, so two stored beds read (5). The other
        // three titles show their raw counts.
        build1Title.text = Locale.GetDescription("bed") + " (" + (xml.zfhdxml.beds+3).ToString() + ")";
        build2Title.text = Locale.GetDescription("tools") + " (" + xml.zfhdxml.tools + ")";
        build3Title.text = Locale.GetDescription("trap") + " (" + xml.zfhdxml.traps + ")";
        build4Title.text = Locale.GetDescription("filter") + " (" + xml.zfhdxml.filters + ")";
    }

    public void BuildOpen()
    {
        // The panel is refreshed after it is shown, so its buttons and titles match the current
        // stock.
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

        // Steps the build list by 0.2015 of its normalized width, so a position of 0.5 becomes
        // 0.2985. At or below 0.1 nothing moves.
        if (buildScroll.horizontalNormalizedPosition > 0.1f)
        {
            buildScroll.horizontalNormalizedPosition = buildScroll.horizontalNormalizedPosition-0.2015f;
        }
    }

    public void BuildRight()
    {
        sound.PlayOneShot(click);

        // Mirror of BuildLeft: 0.5 becomes 0.7015, and at or above 0.9 nothing moves.
        if (buildScroll.horizontalNormalizedPosition < 0.9f)
        {
            buildScroll.horizontalNormalizedPosition = buildScroll.horizontalNormalizedPosition+0.2015f;
        }
    }

    public void Build1()
    {
        // Builds a bed for 12 wood, 4 metal and one action. After saving, LoadRes updates the
        // resource display and RefreshBuild checks every button against the reduced stock, so a
        // second bed can be refused at once.
        sound.PlayOneShot(click);
        xml.zfhdxml.wood = xml.zfhdxml.wood-12;
        xml.zfhdxml.metal = xml.zfhdxml.metal-4;
        xml.zfhdxml.actions--;
        xml.zfhdxml.beds = xml.zfhdxml.beds+1;
        xml.Save();
        homeHD.LoadRes();
        RefreshBuild();
    }

    public void Build2()
    {
        sound.PlayOneShot(click);

        // Tools are only built while none exist, which keeps the count at one or less. A second
        // attempt only shows a warning and spends nothing.
        if (xml.zfhdxml.tools < 1)
        {
            xml.zfhdxml.wood = xml.zfhdxml.wood-6;
            xml.zfhdxml.metal = xml.zfhdxml.metal-14;
            xml.zfhdxml.actions--;
            xml.zfhdxml.tools = xml.zfhdxml.tools+1;
            xml.Save();
            homeHD.LoadRes();
            RefreshBuild();
        }
        else WarningOpen(Locale.GetDescription("toolsone"));
    }

    public void Build3()
    {
        sound.PlayOneShot(click);
        // The trap is paid with food instead of wood: 2 food and 4 metal.
        xml.zfhdxml.food = xml.zfhdxml.food - 2;
        xml.zfhdxml.metal = xml.zfhdxml.metal - 4;
        xml.zfhdxml.actions--;
        xml.zfhdxml.traps = xml.zfhdxml.traps + 1;
        xml.Save();
        homeHD.LoadRes();
        RefreshBuild();
    }

    public void Build4()
    {
        sound.PlayOneShot(click);
        // The filter costs 2 wood, 3 metal and one action.
        xml.zfhdxml.wood = xml.zfhdxml.wood - 2;
        xml.zfhdxml.metal = xml.zfhdxml.metal - 3;
        xml.zfhdxml.actions--;
        xml.zfhdxml.filters = xml.zfhdxml.filters + 1;
        xml.Save();
        homeHD.LoadRes();
        RefreshBuild();
    }

    public void Build5()
    {
        sound.PlayOneShot(click);
        xml.zfhdxml.wood = xml.zfhdxml.wood - 36;
        xml.zfhdxml.metal = xml.zfhdxml.metal - 4;
        xml.zfhdxml.actions--;
        // Wooden blocks replace whatever block type was set, and health is reset to 600.
        // ReLoadBlocks redraws them, and stone (1200) and iron (1800) follow the same pattern.
        xml.zfhdxml.blocksType = BlocksHD.BlocksType.Wood;
        xml.zfhdxml.blocksHealth = 600f;
        xml.Save();
        homeHD.LoadRes();
        homeHD.ReLoadBlocks();
        RefreshBuild();
    }

    public void Build6()
    {
        sound.PlayOneShot(click);
        xml.zfhdxml.stone = xml.zfhdxml.stone - 36;
        xml.zfhdxml.metal = xml.zfhdxml.metal - 4;
        xml.zfhdxml.actions--;
        // Stone blocks cost 36 stone and 4 metal and replace any earlier type.
        xml.zfhdxml.blocksType = BlocksHD.BlocksType.Stone;
        xml.zfhdxml.blocksHealth = 1200f;
        xml.Save();
        homeHD.LoadRes();
        homeHD.ReLoadBlocks();
        RefreshBuild();
    }

    public void Build7()
    {
        sound.PlayOneShot(click);
        xml.zfhdxml.wood = xml.zfhdxml.wood - 4;
        xml.zfhdxml.metal = xml.zfhdxml.metal - 36;
        xml.zfhdxml.actions--;
        // Iron blocks mostly cost metal, 36 of it, plus 4 wood.
        xml.zfhdxml.blocksType = BlocksHD.BlocksType.Iron;
        xml.zfhdxml.blocksHealth = 1800f;
        xml.Save();
        homeHD.LoadRes();
        homeHD.ReLoadBlocks();
        RefreshBuild();
    }

    public void Build8()
    {
        sound.PlayOneShot(click);
        xml.zfhdxml.wood = xml.zfhdxml.wood - 3;
        xml.zfhdxml.metal = xml.zfhdxml.metal - 12;
        xml.zfhdxml.actions--;
        // Pins work like blocks: short 600, long 1200 and circular 1800 health, each replacing the
        // previous type, and ReLoadPins redraws them.
        xml.zfhdxml.pinsType = PinsHD.PinsType.Short;
        xml.zfhdxml.pinsHealth = 600f;
        xml.Save();
        homeHD.LoadRes();
        homeHD.ReLoadPins();
        RefreshBuild();
    }

    public void Build9()
    {
        sound.PlayOneShot(click);
        xml.zfhdxml.wood = xml.zfhdxml.wood - 6;
        xml.zfhdxml.metal = xml.zfhdxml.metal - 24;
        xml.zfhdxml.actions--;
        xml.zfhdxml.pinsType = PinsHD.PinsType.Long;
        xml.zfhdxml.pinsHealth = 1200f;
        xml.Save();
        homeHD.LoadRes();
        homeHD.ReLoadPins();
        RefreshBuild();
    }

    public void Build10()
    {
        sound.PlayOneShot(click);
        xml.zfhdxml.wood = xml.zfhdxml.wood - 8;
        xml.zfhdxml.metal = xml.zfhdxml.metal - 48;
        xml.zfhdxml.actions--;
        xml.zfhdxml.pinsType = PinsHD.PinsType.Circular;
        xml.zfhdxml.pinsHealth = 1800f;
        xml.Save();
        homeHD.LoadRes();
        homeHD.ReLoadPins();
        RefreshBuild();
    }

    public void Build11()
    {
        sound.PlayOneShot(click);

        // Ammunition needs the single tools item. This build turns 6 wood and 25 metal into 50
        // bullets, and Build12 turns 10 wood and 50 metal into 100.
        if (xml.zfhdxml.tools == 1)
        {
            xml.zfhdxml.wood = xml.zfhdxml.wood - 6;
            xml.zfhdxml.metal = xml.zfhdxml.metal - 25;
            xml.zfhdxml.actions--;
            xml.zfhdxml.bullets = xml.zfhdxml.bullets + 50;
            xml.Save();
            homeHD.LoadRes();
            RefreshBuild();
        }
        else WarningOpen(Locale.GetDescription("toolsneed"));
    }

    public void Build12()
    {
        sound.PlayOneShot(click);

        if (xml.zfhdxml.tools == 1)
        {
            xml.zfhdxml.wood = xml.zfhdxml.wood - 10;
            xml.zfhdxml.metal = xml.zfhdxml.metal - 50;
            xml.zfhdxml.actions--;
            xml.zfhdxml.bullets = xml.zfhdxml.bullets + 100;
            xml.Save();
            homeHD.LoadRes();
            RefreshBuild();
        }
        else WarningOpen(Locale.GetDescription("toolsneed"));
    }

    //raidPanel
    public void RaidOpen()
    {
        // Starts a fresh plan. The summary rows are destroyed, every inRaid flag is cleared, the
        // supply counters and their texts return to zero, and the 2 hour option is selected, so
        // nothing from an earlier plan survives.
        sound.PlayOneShot(click);
        CloseAllPanels();
        foreach (Transform child in raidContent)
        {
            GameObject.Destroy(child.gameObject);
        }

        //PlayerHD
        xml.zfhdxml.player.inRaid = false;

        //Survs
        for (int i = 0; i < xml.zfhdxml.people.Count; i++)
        {
            xml.zfhdxml.people[i].inRaid = false;
        }

        raidPanel.SetActive(true);

        raidBullets.text = "0";
        raidMedkits.text = "0";
        raidbullets = 0;
        raidmedkits = 0;

        raidH2.isOn = true;
    }

    public void RaidClose()
    {
        sound.PlayOneShot(click);
        raidPanel.SetActive(false);
    }

    public void RaidChooseOpen()
    {
        sound.PlayOneShot(click);

        // The limit shown is the remaining action count, because each squad member costs one
        // action when the raid starts.
        raidMaxPeople.text = Locale.GetDescription("chooseupto") + " " + xml.zfhdxml.actions + " " + Locale.GetDescription("survivorscount");

        // The player's row is created first and the survivors follow in list order. MakeRaidChoose
        // relies on this order to map checkboxes back to people.
        GameObject newItem2player = Instantiate(raidItem2, raidchooseContent);
        RaidItem2HD newSurvItem2player = newItem2player.GetComponent<RaidItem2HD>();

        // Each row shows the gun whose Owner equals that member's ID, found with FindIndex.
        int gunsindex2 = xml.zfhdxml.guns.FindIndex(x => x.Owner == xml.zfhdxml.player.ID);
        newSurvItem2player.gunname.text = Helpers.GetGunName(xml.zfhdxml.guns[gunsindex2].Gun);
        newSurvItem2player.gunlvl.text = xml.zfhdxml.guns[gunsindex2].Lvl.ToString();
        newSurvItem2player.gunowner.text = xml.zfhdxml.player.Name;

        for (int i = 0; i < xml.zfhdxml.people.Count; i++)
        {
            GameObject newItem2 = Instantiate(raidItem2, raidchooseContent);
            RaidItem2HD newSurvItem2 = newItem2.GetComponent<RaidItem2HD>();

            int gunsindex = xml.zfhdxml.guns.FindIndex(x => x.Owner == xml.zfhdxml.people[i].ID);
            newSurvItem2.gunname.text = Helpers.GetGunName(xml.zfhdxml.guns[gunsindex].Gun);
            newSurvItem2.gunlvl.text = xml.zfhdxml.guns[gunsindex].Lvl.ToString();
            newSurvItem2.gunowner.text = xml.zfhdxml.people[i].Name;            
        }

        // Rows are not cleared here. RaidChooseClose destroys them, so each opening must be
        // followed by a close before the next opening.
        raidchoosePanel.SetActive(true);
    }

    public void RaidChooseClose()
    {
        sound.PlayOneShot(click);

        foreach (Transform child in raidchooseContent)
        {
            GameObject.Destroy(child.gameObject);
        }

        raidchoosePanel.SetActive(false);
    }

    public void MakeRaidChoose()
    {
        sound.PlayOneShot(click);

        // Flags are cleared first, so only the boxes ticked right now count.
        xml.zfhdxml.player.inRaid = false;
        for (int i = 0; i < xml.zfhdxml.people.Count; i++)
        {
            xml.zfhdxml.people[i].inRaid = false;
        }

        // indexc starts at -1, so the first child, the player's row, sets the player's flag. Each
        // later child k maps to people[k - 1]; for example, the third child sets people[1]. kol
        // counts the ticked rows.
        int indexc = -1;
        int kol = 0;
        foreach (Transform child in raidchooseContent)
        {
            if (indexc == -1)
            {
                if (child.GetComponent<RaidItem2HD>().survcheck.isOn == true)
                {
                    xml.zfhdxml.player.inRaid = true;
                    kol++;
                }
            }
            else
            {
                if (child.GetComponent<RaidItem2HD>().survcheck.isOn == true)
                {
                    xml.zfhdxml.people[indexc].inRaid = true;
                    kol++;
                }
            }
            
            indexc++;
        }

        // Each raid member costs one action. A squad larger than the remaining actions is
        // rejected: its flags and the old summary are cleared, so the plan starts empty.
        if (kol <= xml.zfhdxml.actions)
        {
            // Closing the picker destroys its rows. The summary under raidContent is then rebuilt
            // from the flags, with the player first and survivors in list order.
            RaidChooseClose();

            foreach (Transform child in raidContent)
            {
                GameObject.Destroy(child.gameObject);
            }
            if (xml.zfhdxml.player.inRaid)
            {
                GameObject newItemplayer = Instantiate(raidItem1, raidContent);
                RaidItem1HD newSurvItemplayer = newItemplayer.GetComponent<RaidItem1HD>();

                int gunsindexp = xml.zfhdxml.guns.FindIndex(x => x.Owner == xml.zfhdxml.player.ID);
                newSurvItemplayer.gunname.text = Helpers.GetGunName(xml.zfhdxml.guns[gunsindexp].Gun);
                newSurvItemplayer.gunlvl.text = xml.zfhdxml.guns[gunsindexp].Lvl.ToString();
                newSurvItemplayer.gunowner.text = xml.zfhdxml.player.Name;
            }

            for (int i = 0; i < xml.zfhdxml.people.Count; i++)
            {
                if (xml.zfhdxml.people[i].inRaid == true)
                {
                    GameObject newItem = Instantiate(raidItem1, raidContent);
                    RaidItem1HD newSurvItem = newItem.GetComponent<RaidItem1HD>();

                    int gunsindex = xml.zfhdxml.guns.FindIndex(x => x.Owner == xml.zfhdxml.people[i].ID);
                    newSurvItem.gunname.text = Helpers.GetGunName(xml.zfhdxml.guns[gunsindex].Gun);
                    newSurvItem.gunlvl.text = xml.zfhdxml.guns[gunsindex].Lvl.ToString();
                    newSurvItem.gunowner.text = xml.zfhdxml.people[i].Name;
                }
            }
        }
        else
        {
            xml.zfhdxml.player.inRaid = false;
            for (int i = 0; i < xml.zfhdxml.people.Count; i++)
            {
                xml.zfhdxml.people[i].inRaid = false;
            }
            foreach (Transform child in raidContent)
            {
                GameObject.Destroy(child.gameObject);
            }
            WarningOpen(Locale.GetDescription("brigadetoobig"));
        }
    }

    public void RaidStart()
    {
        sound.PlayOneShot(click);
        // Hours come from the first toggle that is on. With none on, the value stays 0.
        int raidstarttime = 0;
        if (raidH2.isOn == true)
        {
            raidstarttime = 2;
        }
        else if (raidH4.isOn == true)
        {
            raidstarttime = 4;
        }
        else if (raidH6.isOn == true)
        {
            raidstarttime = 6;
        }

        // The checks run in this order and stop at the first failure: some supplies, where bullets
        // or medkits alone are enough, then at least one squad row, then enough remaining raid
        // time. For example, raidmaxtime 5 with 6 hours chosen shows a warning, and with 4 hours
        // it drops to 1.
        if (raidbullets == 0 && raidmedkits == 0)
        {
            WarningOpen(Locale.GetDescription("raidbulletsno"));
        }
        else if (raidContent.childCount == 0)
        {
            WarningOpen(Locale.GetDescription("brigadeno"));
        }
        else if (xml.zfhdxml.raidmaxtime < raidstarttime)
        {
            WarningOpen(Locale.GetDescription("raidmaxtime") + " " + xml.zfhdxml.raidmaxtime);
        }
        else
        {
            //RaidStats
            xml.zfhdxml.raidmaxtime = xml.zfhdxml.raidmaxtime-raidstarttime;
            // Only now are supplies taken from stock and one action spent per squad row. The save
            // is written before the level type is set and the scene is changed.
            xml.zfhdxml.raidcurrenttime = raidstarttime;
            xml.zfhdxml.raidbullets = raidbullets;
            xml.zfhdxml.raidmedkits = raidmedkits;
            xml.zfhdxml.bullets = xml.zfhdxml.bullets - raidbullets;
            xml.zfhdxml.medkits = xml.zfhdxml.medkits - raidmedkits;
            xml.zfhdxml.actions = xml.zfhdxml.actions - raidContent.childCount;
            
            xml.Save();
            homeHD.loader.leveltype = Loader.LevelType.Raid;

            // ads.ShowAds is skipped when noads is set.
            if (!xml.zfhdxml.noads)
            {
                ads.ShowAds();
            }

            SceneManager.LoadScene("Loading");
        }
    }

    public void BulletsPlus()
    {
        sound.PlayOneShot(click);
        // Adds one only while the plan stays within stock. With 15 bullets in stock and 15
        // planned, nothing changes.
        if (raidbullets + 1 <= xml.zfhdxml.bullets)
        {
            raidbullets++;
            raidBullets.text = raidbullets.ToString();
        }
    }

    public void BulletsMinus()
    {
        sound.PlayOneShot(click);
        // Stops at zero, so the plan never goes negative.
        if (raidbullets != 0)
        {
            raidbullets--;
            raidBullets.text = raidbullets.ToString();
        }
    }

    public void MedsPlus()
    {
        sound.PlayOneShot(click);
        // Same rule as BulletsPlus, checked against medkit stock.
        if (raidmedkits + 1 <= xml.zfhdxml.medkits)
        {
            raidmedkits++;
            raidMedkits.text = raidmedkits.ToString();
        }
    }

    public void MedsMinus()
    {
        sound.PlayOneShot(click);
        if (raidmedkits != 0)
        {
            raidmedkits--;
            raidMedkits.text = raidmedkits.ToString();
        }
    }

    public void BulletsPlus10()
    {
        sound.PlayOneShot(click);
        // When ten more would exceed stock, it falls back to a single step, so 8 planned with 15
        // in stock becomes 9, not 15. The fallback plays the click again through BulletsPlus.
        if (raidbullets + 10 <= xml.zfhdxml.bullets)
        {
            raidbullets = raidbullets + 10;
            raidBullets.text = raidbullets.ToString();
        } else
        {
            BulletsPlus();
        }
    }

    public void BulletsMinus10()
    {
        sound.PlayOneShot(click);
        // Below ten it steps down by one, so 7 becomes 6.
        if (raidbullets-10 >= 0)
        {
            raidbullets = raidbullets - 10;
            raidBullets.text = raidbullets.ToString();
        } else
        {
            BulletsMinus();
        }
    }

    public void MedsPlus10()
    {
        sound.PlayOneShot(click);
        // Same fallback rules as the bullet versions, checked against medkit stock.
        if (raidmedkits + 10 <= xml.zfhdxml.medkits)
        {
            raidmedkits = raidmedkits + 10;
            raidMedkits.text = raidmedkits.ToString();
        } else
        {
            MedsPlus();
        }
    }

    public void MedsMinus10()
    {
        sound.PlayOneShot(click);
        if (raidmedkits - 10 >= 0)
        {
            raidmedkits = raidmedkits - 10;
            raidMedkits.text = raidmedkits.ToString();
        } else
        {
            MedsMinus();
        }
    }

    //pausePanel
    public void PauseOpen()
    {
        sound.PlayOneShot(click);
        // A timeScale of 0 freezes scaled time while the menu is open. PauseClose and QuitYes set
        // it back to 1.
        Time.timeScale = 0;
        // The sliders start from the saved PlayerPrefs values, and GetFloat returns 0 for a key
        // that was never saved.
        musicSlider.value = PlayerPrefs.GetFloat("MusicVol");
        sfxSlider.value = PlayerPrefs.GetFloat("SFXVol");
        pausePanel.SetActive(true);        
    }

    public void PauseClose()
    {        
        sound.PlayOneShot(click);
        Time.timeScale = 1;
        homeHD.DefaultSpeed();
        // Slider values are written back and persisted with PlayerPrefs.Save, so the next
        // PauseOpen reads what was set here.
        PlayerPrefs.SetFloat("MusicVol", musicSlider.value);
        PlayerPrefs.SetFloat("SFXVol", sfxSlider.value);
        PlayerPrefs.Save();
        pausePanel.SetActive(false);
    }

    public void VolumeMusic()
    {
        // Maps the linear slider to decibels as 20 * log10(v * v), which equals 40 * log10(v). A
        // value of 1 gives 0 dB, 0.5 gives about -12 dB and 0.1 gives -40 dB.
        float vol = 20 * Mathf.Log10(musicSlider.value * musicSlider.value);
        // Log10 of 0 is negative infinity, so a slider at 0 is sent as -80 dB instead.
        if (float.IsInfinity(vol))
        {
            vol = -80;
        }
        musicMixer.SetFloat("Vol", vol);
    }

    public void VolumeSFX()
    {
        // Same curve as VolumeMusic, applied to the effects mixer.
        float vol = 20 * Mathf.Log10(sfxSlider.value * sfxSlider.value);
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

    public void QuitYes()
    {
        sound.PlayOneShot(click);
        // timeScale is global and carries into the loaded scene, so the 0 set by PauseOpen is
        // undone before leaving.
        Time.timeScale = 1;
        // The MM level type is set on the loader before Loading is requested, and ShowAds is
        // skipped when noads is set.
        homeHD.loader.leveltype = Loader.LevelType.MM;

        if (!xml.zfhdxml.noads)
            {
                ads.ShowAds();
            }

            SceneManager.LoadScene("Loading");
    }

    public void QuitNo()
    {
        sound.PlayOneShot(click);
        quitPanel.SetActive(false);
    }

    //newsurvPanel
    public void NewSurvOpen(int newheadID, string newName, string newGun)
    {
        // Shows a survivor's name, gun and head, where newheadID indexes homeHD.peopleData.head.
        // This method plays no click sound.
        newsurvName.text = newName;
        newsurvGun.text = newGun;
        newsurvHead.sprite = homeHD.peopleData.head[newheadID];
        newsurvPanel.SetActive(true);
    }

    public void NewSurvOK()
    {
        sound.PlayOneShot(click);
        newsurvPanel.SetActive(false);
    }

    //survsPanel
    public void SurvsOpen()
    {
        // Rebuilds the survivor list. Old rows are destroyed, then one row is made for the player
        // and one for each survivor, each showing name, head icon and owned gun with its level.
        sound.PlayOneShot(click);
        CloseAllPanels();
        survsPanel.SetActive(true);
        foreach (Transform child in survContent)
        {
            GameObject.Destroy(child.gameObject);
        }

        GameObject newItemP = Instantiate(survItem, survContent);
        SurvItemHD newSurvItemP = newItemP.GetComponent<SurvItemHD>();
        newSurvItemP.survname.text = xml.zfhdxml.player.Name;
        int gunsindex = xml.zfhdxml.guns.FindIndex(x => x.Owner == xml.zfhdxml.player.ID);
        // The gun text is the name, a space, the localized lvl label and the level, with no space
        // between label and number.
        newSurvItemP.gun.text = Helpers.GetGunName(xml.zfhdxml.guns[gunsindex].Gun) + " " + Locale.GetDescription("lvl") + xml.zfhdxml.guns[gunsindex].Lvl.ToString();
        newSurvItemP.headicon.sprite = homeHD.peopleData.head[xml.zfhdxml.player.Head];
        // Each row keeps a reference to this UI and the member's ID.
        newSurvItemP.ui = this;
        newSurvItemP.survID = xml.zfhdxml.player.ID;
        newItemP.transform.localScale = new Vector3(1f, 1f, 1f);

        for (int i = 0; i < xml.zfhdxml.people.Count; i++)
        {

            GameObject newItem = Instantiate(survItem, survContent);
            SurvItemHD newSurvItem = newItem.GetComponent<SurvItemHD>();

            newSurvItem.survname.text = xml.zfhdxml.people[i].Name;
            int gunindex = xml.zfhdxml.guns.FindIndex(x => x.Owner == xml.zfhdxml.people[i].ID);
            newSurvItem.gun.text = Helpers.GetGunName(xml.zfhdxml.guns[gunindex].Gun) + " " + Locale.GetDescription("lvl") + xml.zfhdxml.guns[gunindex].Lvl.ToString();
            newSurvItem.headicon.sprite = homeHD.peopleData.head[xml.zfhdxml.people[i].Head];
            newSurvItem.ui = this;
            newSurvItem.survID = xml.zfhdxml.people[i].ID;
            newItem.transform.localScale = new Vector3(1, 1, 1);
        }
    }

    public void SurvsClose()
    {
        sound.PlayOneShot(click);
        survsPanel.SetActive(false);
        
        foreach (Transform child in survContent)
        {
            GameObject.Destroy(child.gameObject);
        }
    }

    public void SurvChangeGunOpen(string survID)
    {
        sound.PlayOneShot(click);

        // Lists every gun in save order as a swap candidate for the member survID, after
        // destroying the old rows.
        foreach (Transform child in gunschangeContent)
        {
            GameObject.Destroy(child.gameObject);
        }

        // For the player, the row of the player's own gun is disabled. Swapping is enabled only
        // for guns of the types Dragunov, M21, Remington, Mosin and Tokarev, whoever holds them,
        // and every other row is disabled.
        if (survID == xml.zfhdxml.player.ID)
        {
            for (int i = 0; i < xml.zfhdxml.guns.Count; i++)
            {

                GameObject newItem = Instantiate(gunItem, gunschangeContent);
                GunItemHD newGunItem = newItem.GetComponent<GunItemHD>();


                newGunItem.gunname.text = Helpers.GetGunName(xml.zfhdxml.guns[i].Gun);
                newGunItem.gunlvl.text = xml.zfhdxml.guns[i].Lvl.ToString();

                // An empty Owner means nobody holds the gun, shown as ---. Any other owner is the
                // player or a survivor looked up by ID.
                if (xml.zfhdxml.guns[i].Owner == "")
                {
                    newGunItem.gunowner.text = "---";
                } else if (xml.zfhdxml.guns[i].Owner == xml.zfhdxml.player.ID)
                {
                    newGunItem.gunowner.text = xml.zfhdxml.player.Name;
                } else
                {
                    newGunItem.gunowner.text = xml.zfhdxml.people[xml.zfhdxml.people.FindIndex(x => x.ID == xml.zfhdxml.guns[i].Owner)].Name;
                }

                // The row carries what SurvChangeGun needs: the member choosing, the gun's current
                // owner, the index of the chooser's current gun and the index of this gun.
                newGunItem.owner1 = survID;
                newGunItem.owner2 = xml.zfhdxml.guns[i].Owner;
                newGunItem.index1 = xml.zfhdxml.guns.FindIndex(x => x.Owner == survID);
                newGunItem.index2 = i;

                if (xml.zfhdxml.guns[i].Owner == xml.zfhdxml.player.ID)
                {
                    newGunItem.cgbutton.enabled = false;
                }
                else
                {
                    if (
                        xml.zfhdxml.guns[i].Gun == GunsData.GunType.Dragunov ||
                        xml.zfhdxml.guns[i].Gun == GunsData.GunType.M21 ||
                        xml.zfhdxml.guns[i].Gun == GunsData.GunType.Remington ||
                        xml.zfhdxml.guns[i].Gun == GunsData.GunType.Mosin ||
                        xml.zfhdxml.guns[i].Gun == GunsData.GunType.Tokarev
                        )
                    {
                        newGunItem.cgbutton.enabled = true;
                    }
                    else
                    {
                        newGunItem.cgbutton.enabled = false;
                    }
                }

                newGunItem.ui = this;
            }
        } else
        {
            for (int i = 0; i < xml.zfhdxml.guns.Count; i++)
            {

                GameObject newItem = Instantiate(gunItem, gunschangeContent);
                GunItemHD newGunItem = newItem.GetComponent<GunItemHD>();


                newGunItem.gunname.text = Helpers.GetGunName(xml.zfhdxml.guns[i].Gun);
                newGunItem.gunlvl.text = xml.zfhdxml.guns[i].Lvl.ToString();

                if (xml.zfhdxml.guns[i].Owner == "")
                {
                    newGunItem.gunowner.text = "---";
                }
                else if (xml.zfhdxml.guns[i].Owner == xml.zfhdxml.player.ID)
                {
                    newGunItem.gunowner.text = xml.zfhdxml.player.Name;
                }
                else
                {
                    newGunItem.gunowner.text = xml.zfhdxml.people[xml.zfhdxml.people.FindIndex(x => x.ID == xml.zfhdxml.guns[i].Owner)].Name;
                }

                newGunItem.owner1 = survID;
                newGunItem.owner2 = xml.zfhdxml.guns[i].Owner;
                newGunItem.index1 = xml.zfhdxml.guns.FindIndex(x => x.Owner == survID);
                newGunItem.index2 = i;

                // For a survivor, only the row of the player's gun has its button set. It is
                // enabled when the survivor's current gun is one of those five types, and other
                // rows keep the prefab's button state.
                if (xml.zfhdxml.guns[i].Owner == xml.zfhdxml.player.ID)
                {
                    GunsData.GunType peoplegun = xml.zfhdxml.guns[xml.zfhdxml.guns.FindIndex(x => x.Owner == survID)].Gun;
                    switch (peoplegun)
                    {
                        case GunsData.GunType.Dragunov:
                        case GunsData.GunType.M21:
                        case GunsData.GunType.Remington:
                        case GunsData.GunType.Mosin:
                        case GunsData.GunType.Tokarev:
                            newGunItem.cgbutton.enabled = true;
                            break;
                        default:
                            newGunItem.cgbutton.enabled = false;
                            break;
                    }
                }

                newGunItem.ui = this;
            }
        }

        gunschangePanel.SetActive(true);
    }

    public void SurvChangeGun(string owner1, string owner2, int index1, int index2)
    {
        // Swaps ownership: the chooser's gun at index1 goes to owner2, and the gun at index2 goes
        // to owner1. For example, survivor A holds gun 0 and picks gun 3 held by B, so gun 0
        // becomes B's and gun 3 becomes A's. If gun 3 had no owner, gun 0 becomes unowned.
        xml.zfhdxml.guns[index1].Owner = owner2;
        xml.zfhdxml.guns[index2].Owner = owner1;
        xml.Save();
        // Player and people are reloaded after the save, so homeHD picks up the new ownership.
        homeHD.ReloadPlayer();
        homeHD.ReloadPeople();
        gunschangePanel.SetActive(false);

        // SurvsOpen clears the survivor list and builds it again with the swapped guns.
        SurvsOpen();
    }

    public void SurvChangeGunClose()
    {
        // This method plays no click itself; SurvsOpen plays one while it rebuilds the list.
        gunschangePanel.SetActive(false);

        SurvsOpen();
    }

    //changePanel
    public void ChangeOpen()
    {
        // ChangeClear resets all three dropdowns before the panel is shown. ChangeCalculate then
        // fills the amount and the button for the default trade of 5 food for food.
        sound.PlayOneShot(click);
        CloseAllPanels();
        ChangeClear();
        changePanel.SetActive(true);
        ChangeCalculate();
    }

    public void ChangeClose()
    {
        sound.PlayOneShot(click);
        changePanel.SetActive(false);
    }

    public void ChangeOnChange()
    {
        // Runs when the offered item changes. For guns (option 7), the amount list becomes one
        // entry per gun in save order, so ourcountDrop.value is a gun index. Otherwise the fixed
        // amounts 5 to 500 return. Either way the first entry is selected, the caption is set by
        // hand and the trade is recalculated.
        if (ourDrop.value == 7)
        {
            ourcountDrop.options.Clear();
            for (int i = 0; i < xml.zfhdxml.guns.Count; i++)
            {
                string gunname = Helpers.GetGunName(xml.zfhdxml.guns[i].Gun);
                ourcountDrop.options.Add(new Dropdown.OptionData(gunname + " " + Locale.GetDescription("lvl") + " " + xml.zfhdxml.guns[i].Lvl));
            }
            ourcountDrop.value = 0;
            ourcountDrop.captionText.text = ourcountDrop.options[ourcountDrop.value].text;
        } else
        {
            ourcountDrop.options.Clear();
            ourcountDrop.options.Add(new Dropdown.OptionData("5"));
            ourcountDrop.options.Add(new Dropdown.OptionData("10"));
            ourcountDrop.options.Add(new Dropdown.OptionData("20"));
            ourcountDrop.options.Add(new Dropdown.OptionData("30"));
            ourcountDrop.options.Add(new Dropdown.OptionData("50"));
            ourcountDrop.options.Add(new Dropdown.OptionData("100"));
            ourcountDrop.options.Add(new Dropdown.OptionData("200"));
            ourcountDrop.options.Add(new Dropdown.OptionData("500"));
            ourcountDrop.value = 0;
            ourcountDrop.captionText.text = ourcountDrop.options[ourcountDrop.value].text;
        }        

        ChangeCalculate();
    }

    public void ChangeCalculate()
    {

        // a is the rate of what is offered and b the rate of what is wanted. Food, water, medkits
        // and bullets rate 0.5, while wood, stone and metal rate 0.3.
        float a = 0f;
        float b = 0f;
        bool changemakeButtonOn = true;

        switch (otherDrop.value)
        {
            case 0: b = 0.5f; break; //Food
            case 1: b = 0.5f; break; //Water
            case 2: b = 0.3f; break; //Wood
            case 3: b = 0.3f; break; //Stone
            case 4: b = 0.3f; break; //Metal
            case 5: b = 0.5f; break; //Meds
            case 6: b = 0.5f; break; //Bullets
        }

        if (ourDrop.value != 7)
        {
            switch (ourDrop.value)
            {
                case 0: a = 0.5f; break; //Food
                case 1: a = 0.5f; break; //Water
                case 2: a = 0.3f; break; //Wood
                case 3: a = 0.3f; break; //Stone
                case 4: a = 0.3f; break; //Metal
                case 5: a = 0.5f; break; //Meds
                case 6: a = 0.5f; break; //Bullets
            }
            
            // Resource offers are allowed only when stock covers the chosen amount n.
            switch (ourDrop.value)
            {
                case 0: if (xml.zfhdxml.food < int.Parse(ourcountDrop.options[ourcountDrop.value].text)) changemakeButtonOn = false; break;
                case 1: if (xml.zfhdxml.water < int.Parse(ourcountDrop.options[ourcountDrop.value].text)) changemakeButtonOn = false; break;
                case 2: if (xml.zfhdxml.wood < int.Parse(ourcountDrop.options[ourcountDrop.value].text)) changemakeButtonOn = false; break;
                case 3: if (xml.zfhdxml.stone < int.Parse(ourcountDrop.options[ourcountDrop.value].text)) changemakeButtonOn = false; break;
                case 4: if (xml.zfhdxml.metal < int.Parse(ourcountDrop.options[ourcountDrop.value].text)) changemakeButtonOn = false; break;
                case 5: if (xml.zfhdxml.medkits < int.Parse(ourcountDrop.options[ourcountDrop.value].text)) changemakeButtonOn = false; break;
                case 6: if (xml.zfhdxml.bullets < int.Parse(ourcountDrop.options[ourcountDrop.value].text)) changemakeButtonOn = false; break;
            }

            if (changemakeButtonOn)
            {
                changemakeButton.enabled = true;
            }
            else
            {
                changemakeButton.enabled = false;
            }

            // Amount received is round((a - b + 0.5) * n). Offering 10 food for wood gives (0.5 -
            // 0.3 + 0.5) * 10 = 7, offering 10 wood for food gives 0.3 * 10 = 3, and items with
            // equal rates trade at half, 10 for 5.
            changeCount.text = Mathf.Round((a - b + 0.5f) * int.Parse(ourcountDrop.options[ourcountDrop.value].text)).ToString();
        } else
        {
            // A gun's value a is its type factor times its level times 0.5, and n is always 30.
            // For example, an AK47 at level 2 gives a = 2, and asking for food (b = 0.5) yields (2
            // - 0.5 + 0.5) * 30 = 60.
            switch (xml.zfhdxml.guns[ourcountDrop.value].Gun)
                                {
                    case GunsData.GunType.Makarov: a = 1f * xml.zfhdxml.guns[ourcountDrop.value].Lvl * 0.5f; break; //Makarov      
                    case GunsData.GunType.Glock: a = 1.1f * xml.zfhdxml.guns[ourcountDrop.value].Lvl * 0.5f; break; //Glock
                    case GunsData.GunType.SigSauer: a = 1.1f * xml.zfhdxml.guns[ourcountDrop.value].Lvl * 0.5f; break; //SigSauer
                    case GunsData.GunType.Colt: a = 1.1f * xml.zfhdxml.guns[ourcountDrop.value].Lvl * 0.5f; break; //Colt
                    case GunsData.GunType.DE: a = 1.2f * xml.zfhdxml.guns[ourcountDrop.value].Lvl * 0.5f; break; //DE
                    case GunsData.GunType.AK47: a = 2f * xml.zfhdxml.guns[ourcountDrop.value].Lvl * 0.5f; break; //AK47
                    case GunsData.GunType.M16: a = 2f * xml.zfhdxml.guns[ourcountDrop.value].Lvl * 0.5f; break; //M16
                    case GunsData.GunType.MP5: a = 1.9f * xml.zfhdxml.guns[ourcountDrop.value].Lvl * 0.5f; break; //MP5
                    case GunsData.GunType.AKS74: a = 1.9f * xml.zfhdxml.guns[ourcountDrop.value].Lvl * 0.5f; break; //AKS
                    case GunsData.GunType.Ingram: a = 1.5f * xml.zfhdxml.guns[ourcountDrop.value].Lvl * 0.5f; break; //Ingram
                    case GunsData.GunType.Dragunov: a = 2.2f * xml.zfhdxml.guns[ourcountDrop.value].Lvl * 0.5f; break; //Dragunov
                    case GunsData.GunType.M21: a = 2.2f * xml.zfhdxml.guns[ourcountDrop.value].Lvl * 0.5f; break; //M21
                    case GunsData.GunType.Mosin: a = 2.2f * xml.zfhdxml.guns[ourcountDrop.value].Lvl * 0.5f; break; //Mosin
                    case GunsData.GunType.Remington: a = 2.2f * xml.zfhdxml.guns[ourcountDrop.value].Lvl * 0.5f; break; //Remington
                    case GunsData.GunType.Tokarev: a = 2.2f * xml.zfhdxml.guns[ourcountDrop.value].Lvl * 0.5f; break; //Tokarev
                    case GunsData.GunType.Winchester: a = 2.5f * xml.zfhdxml.guns[ourcountDrop.value].Lvl * 0.5f; break; //winchester
                    case GunsData.GunType.Mossberg: a = 2.5f * xml.zfhdxml.guns[ourcountDrop.value].Lvl * 0.5f; break; //Mossberg
                    case GunsData.GunType.Ithaca: a = 2.5f * xml.zfhdxml.guns[ourcountDrop.value].Lvl * 0.5f; break; //Ithaca
                    case GunsData.GunType.Zastava: a = 1.9f * xml.zfhdxml.guns[ourcountDrop.value].Lvl * 0.5f; break; //Zastava
                }

            changeCount.text = Mathf.Round((a - b + 0.5f) * 30f).ToString();

            // Only a gun with no owner can be traded away.
            if (xml.zfhdxml.guns[ourcountDrop.value].Owner != "")
            {
                changemakeButton.enabled = false;
            }
            else
            {
                changemakeButton.enabled = true;
            }
        }
        // With no actions left, the button is disabled whatever was chosen.
        if (xml.zfhdxml.actions == 0)
        {
            changemakeButton.enabled = false;
        }
    }

    public void ChangeClear()
    {
        // ourDrop gets the seven resources plus guns as option 7, while otherDrop gets only the
        // seven resources, so indexes 0 to 6 mean the same item in both. Captions are set directly
        // next to each value.
        ourDrop.options.Clear();
        ourDrop.options.Add(new Dropdown.OptionData(Locale.GetDescription("eventfood")));
        ourDrop.options.Add(new Dropdown.OptionData(Locale.GetDescription("eventwater")));
        ourDrop.options.Add(new Dropdown.OptionData(Locale.GetDescription("eventwood")));
        ourDrop.options.Add(new Dropdown.OptionData(Locale.GetDescription("eventstone")));
        ourDrop.options.Add(new Dropdown.OptionData(Locale.GetDescription("eventmetal")));
        ourDrop.options.Add(new Dropdown.OptionData(Locale.GetDescription("eventmedkits")));
        ourDrop.options.Add(new Dropdown.OptionData(Locale.GetDescription("eventbullets")));
        ourDrop.options.Add(new Dropdown.OptionData(Locale.GetDescription("eventguns")));
        ourDrop.value = 0;
        ourDrop.captionText.text = ourDrop.options[ourDrop.value].text;

        ourcountDrop.options.Clear();
        ourcountDrop.options.Add(new Dropdown.OptionData("5"));
        ourcountDrop.options.Add(new Dropdown.OptionData("10"));
        ourcountDrop.options.Add(new Dropdown.OptionData("20"));
        ourcountDrop.options.Add(new Dropdown.OptionData("30"));
        ourcountDrop.options.Add(new Dropdown.OptionData("50"));
        ourcountDrop.options.Add(new Dropdown.OptionData("100"));
        ourcountDrop.options.Add(new Dropdown.OptionData("200"));
        ourcountDrop.options.Add(new Dropdown.OptionData("500"));
        ourcountDrop.value = 0;
        ourcountDrop.captionText.text = ourcountDrop.options[ourcountDrop.value].text;

        otherDrop.options.Clear();
        otherDrop.options.Add(new Dropdown.OptionData(Locale.GetDescription("eventfood")));
        otherDrop.options.Add(new Dropdown.OptionData(Locale.GetDescription("eventwater")));
        otherDrop.options.Add(new Dropdown.OptionData(Locale.GetDescription("eventwood")));
        otherDrop.options.Add(new Dropdown.OptionData(Locale.GetDescription("eventstone")));
        otherDrop.options.Add(new Dropdown.OptionData(Locale.GetDescription("eventmetal")));
        otherDrop.options.Add(new Dropdown.OptionData(Locale.GetDescription("eventmedkits")));
        otherDrop.options.Add(new Dropdown.OptionData(Locale.GetDescription("eventbullets")));
        otherDrop.value = 0;
        otherDrop.captionText.text = otherDrop.options[otherDrop.value].text;
    }

    public void MakeChange()
    {
        sound.PlayOneShot(click);

        // Takes the offered amount, or removes the gun at the selected index, then adds the amount
        // ChangeCalculate last wrote into changeCount. The figure on screen is therefore exactly
        // what is received.
        if (ourDrop.value != 7)
        {
            switch (ourDrop.value)
            {
                case 0: xml.zfhdxml.food = xml.zfhdxml.food - int.Parse(ourcountDrop.options[ourcountDrop.value].text); break; //Food      
                case 1: xml.zfhdxml.water = xml.zfhdxml.water - int.Parse(ourcountDrop.options[ourcountDrop.value].text); break; //Water
                case 2: xml.zfhdxml.wood = xml.zfhdxml.wood - int.Parse(ourcountDrop.options[ourcountDrop.value].text); break; //Wood
                case 3: xml.zfhdxml.stone = xml.zfhdxml.stone - int.Parse(ourcountDrop.options[ourcountDrop.value].text); break; //Stone
                case 4: xml.zfhdxml.metal = xml.zfhdxml.metal - int.Parse(ourcountDrop.options[ourcountDrop.value].text); break; //Metal
                case 5: xml.zfhdxml.medkits = xml.zfhdxml.medkits - int.Parse(ourcountDrop.options[ourcountDrop.value].text); break; //Meds
                case 6: xml.zfhdxml.bullets = xml.zfhdxml.bullets - int.Parse(ourcountDrop.options[ourcountDrop.value].text); break; //Bullets
            }
        } else
        {
            // Removing the gun shifts later indexes down by one, which is why the gun list is
            // rebuilt below.
            xml.zfhdxml.guns.RemoveAt(ourcountDrop.value);
        }

        switch (otherDrop.value)
        {
            case 0: xml.zfhdxml.food = xml.zfhdxml.food + int.Parse(changeCount.text); break; //Food
            case 1: xml.zfhdxml.water = xml.zfhdxml.water + int.Parse(changeCount.text); break; //Water
            case 2: xml.zfhdxml.wood = xml.zfhdxml.wood + int.Parse(changeCount.text); break; //Wood
            case 3: xml.zfhdxml.stone = xml.zfhdxml.stone + int.Parse(changeCount.text); break; //Stone
            case 4: xml.zfhdxml.metal = xml.zfhdxml.metal + int.Parse(changeCount.text); break; //Metal
            case 5: xml.zfhdxml.medkits = xml.zfhdxml.medkits + int.Parse(changeCount.text); break; //Meds
            case 6: xml.zfhdxml.bullets = xml.zfhdxml.bullets + int.Parse(changeCount.text); break; //Bullets
        }

        // The action is spent before ChangeCalculate runs, so the last one disables the button.
        xml.zfhdxml.actions--;

        // ChangeOnChange refills the gun list after the removal and recalculates. The following
        // ChangeCalculate then sets the button for the new stock and action count.
        if (ourDrop.value == 7)
        {
            ChangeOnChange();
        }

        ChangeCalculate();

        xml.Save();
        homeHD.LoadRes();
    }

    //gunsPanel
    public void GunsOpen()
    {
        // LoadGuns fills the list and both stat columns before the panel is shown.
        sound.PlayOneShot(click);
        CloseAllPanels();
        LoadGuns();
        gunsPanel.SetActive(true);
    }

    public void GunsClose()
    {
        sound.PlayOneShot(click);
        gunsPanel.SetActive(false);
    }

    public void LoadGuns()
    {
        // Rebuilds the gun list in save order, each entry being the name, the lvl label and the
        // level, then shows stats for the selected entry.
        gunsDrop.options.Clear();

        for (int i = 0; i < xml.zfhdxml.guns.Count; i++)
        {
            string gunname = Helpers.GetGunName(xml.zfhdxml.guns[i].Gun);
            gunsDrop.options.Add(new Dropdown.OptionData(gunname + " " + Locale.GetDescription("lvl") + " " + xml.zfhdxml.guns[i].Lvl));
        }

        // The current gunsDrop.value is kept across the rebuild unless the list got shorter than it.
        gunsDrop.value = Mathf.Min(gunsDrop.value, gunsDrop.options.Count - 1);
        gunsDrop.captionText.text = gunsDrop.options[gunsDrop.value].text;
        LoadGunsAttr(Helpers.GetGunName(xml.zfhdxml.guns[gunsDrop.value].Gun), xml.zfhdxml.guns[gunsDrop.value].Lvl);
    }

    public void LoadGunsAttr(string gunname, int gunlvl)
    {
        gunsLvl1.text = Locale.GetDescription("level") + ": " + gunlvl.ToString();
        gunsLvl2.text = Locale.GetDescription("level") + ": " + (gunlvl + 1).ToString();

        gunsPic1.rectTransform.localScale = new Vector3(1f, 1f, 1f);
        gunsPic2.rectTransform.localScale = new Vector3(1f, 1f, 1f);

        // The display name is turned back into a gun type to find its spec in homeHD.gunsData.
        int index = homeHD.gunsData.gunspecs.FindIndex(x => x.type == Helpers.GetGunType(gunname));

        gunsPic1.sprite = homeHD.gunsData.gunspecs[index].icon;
        gunsPic2.sprite = gunsPic1.sprite;

        // Every stat grows by 5% of its base per level above 1. For example, base damage 20 at
        // level 3 shows 20 + 20 * 0.05 * 2 = 22, and 23 at the next level. Range is shown as
        // distance / 10 and rate as 4 / firerate.
        gunsRange1.text = Locale.GetDescription("range") + ": " + Mathf.Round(homeHD.gunsData.gunspecs[index].distance / 10f + homeHD.gunsData.gunspecs[index].distance / 10f * 0.05f * (gunlvl - 1)).ToString();
        gunsRate1.text = Locale.GetDescription("rate") + ": " + Mathf.Round(4f / homeHD.gunsData.gunspecs[index].firerate + 4f / homeHD.gunsData.gunspecs[index].firerate * 0.05f * (gunlvl - 1)).ToString();
        gunsClip1.text = Locale.GetDescription("clip") + ": " + Mathf.Round(homeHD.gunsData.gunspecs[index].clipsize + homeHD.gunsData.gunspecs[index].clipsize * 0.05f * (gunlvl - 1)).ToString();
        gunsDamage1.text = Locale.GetDescription("damage") + ": " + Mathf.Round(homeHD.gunsData.gunspecs[index].damage + homeHD.gunsData.gunspecs[index].damage * 0.05f * (gunlvl - 1)).ToString();
        gunsRange2.text = Locale.GetDescription("range") + ": " + Mathf.Round(homeHD.gunsData.gunspecs[index].distance / 10f + homeHD.gunsData.gunspecs[index].distance / 10f * 0.05f * gunlvl).ToString();
        gunsRate2.text = Locale.GetDescription("rate") + ": " + Mathf.Round(4f / homeHD.gunsData.gunspecs[index].firerate + 4f / homeHD.gunsData.gunspecs[index].firerate * 0.05f * gunlvl).ToString();
        gunsClip2.text = Locale.GetDescription("clip") + ": " + Mathf.Round(homeHD.gunsData.gunspecs[index].clipsize + homeHD.gunsData.gunspecs[index].clipsize * 0.05f * gunlvl).ToString();
        gunsDamage2.text = Locale.GetDescription("damage") + ": " + Mathf.Round(homeHD.gunsData.gunspecs[index].damage + homeHD.gunsData.gunspecs[index].damage * 0.05f * gunlvl).ToString();

        // Matches display names, so these strings must equal what Helpers.GetGunName returns. The
        // Dragunov, MP5 and Winchester groups cost 8 + 4 * level wood and 10 + 5 * level metal,
        // which is 16 and 20 at level 2. The Makarov group costs 3 + 1.5 * level and 4 + 2 * level
        // (6 and 8 at level 2), and Ingram costs 4 + 2 * level and 6 + 3 * level. Some groups also
        // shrink both pictures.
        switch (gunname)
        {
            case "Dragunov":
            case "M21":
            case "Remington":
            case "Mosin":
            case "Tokarev":
            case "AK-47":
            case "M16":
                gunsWood.text = Mathf.Round(8 + 4 * gunlvl).ToString();
                gunsMetal.text = Mathf.Round(10 + 5 * gunlvl).ToString();
                break;
            case "MP5":
            case "AKS-74":
            case "Zastava":
                gunsPic1.rectTransform.localScale = new Vector3(0.8f, 0.8f, 1f);
                gunsPic2.rectTransform.localScale = new Vector3(0.8f, 0.8f, 1f);
                gunsWood.text = Mathf.Round(8 + 4 * gunlvl).ToString();
                gunsMetal.text = Mathf.Round(10 + 5 * gunlvl).ToString();
                break;
            case "Makarov":
            case "Glock":
            case "Desert Eagle":
            case "Colt":
            case "Sig Sauer":
                gunsPic1.rectTransform.localScale = new Vector3(0.5f, 0.5f, 1f);
                gunsPic2.rectTransform.localScale = new Vector3(0.5f, 0.5f, 1f);
                gunsWood.text = Mathf.Round(3 + 1.5f * gunlvl).ToString();
                gunsMetal.text = Mathf.Round(4 + 2 * gunlvl).ToString();
                break;
            case "Ingram":
                gunsPic1.rectTransform.localScale = new Vector3(0.7f, 0.7f, 1f);
                gunsPic2.rectTransform.localScale = new Vector3(0.7f, 0.7f, 1f);
                gunsWood.text = Mathf.Round(4 + 2 * gunlvl).ToString();
                gunsMetal.text = Mathf.Round(6 + 3 * gunlvl).ToString();
                break;
            case "Winchester":
            case "Mossberg":
            case "Ithaca":
                gunsWood.text = Mathf.Round(8 + 4 * gunlvl).ToString();
                gunsMetal.text = Mathf.Round(10 + 5 * gunlvl).ToString();
                break;
        }

        // An upgrade needs an action plus stock of at least the costs just written, parsed back
        // from the texts.
        if (xml.zfhdxml.actions > 0)
        {
            if (xml.zfhdxml.wood >= int.Parse(gunsWood.text) && xml.zfhdxml.metal >= int.Parse(gunsMetal.text))
            {
                gunsUpgrade.enabled = true;
            }
            else
                gunsUpgrade.enabled = false;
        }
        else
        {
            gunsUpgrade.enabled = false;
        }
    }

    public void ChangeGun()
    {
        // Refreshes both columns for the newly selected gun without rebuilding the list.
        LoadGunsAttr(Helpers.GetGunName(xml.zfhdxml.guns[gunsDrop.value].Gun), xml.zfhdxml.guns[gunsDrop.value].Lvl);
    }

    public void UpgradeGun()
    {
        sound.PlayOneShot(click);

        // Costs are parsed from the texts LoadGunsAttr wrote for this gun. The button state set
        // there is the only affordability check.
        xml.zfhdxml.wood = xml.zfhdxml.wood - int.Parse(gunsWood.text);
        xml.zfhdxml.metal = xml.zfhdxml.metal - int.Parse(gunsMetal.text);
        xml.zfhdxml.actions--;

        xml.zfhdxml.guns[gunsDrop.value].Lvl = xml.zfhdxml.guns[gunsDrop.value].Lvl + 1;

        // ach4complete is set once any upgrade brings a gun to level 10, and it is never cleared
        // here.
        if (!xml.zfhdxml.ach4complete)
        {
            if (xml.zfhdxml.guns[gunsDrop.value].Lvl >= 10)
            {
                xml.zfhdxml.ach4complete = true;
            }
        }

        xml.Save();
        homeHD.LoadRes();

        // LoadGuns rebuilds the options, so the selection is stored and restored around it. The
        // caption then shows the entry with the new level.
        int dropvalue = gunsDrop.value;
        LoadGuns();
        gunsDrop.value = dropvalue;
        gunsDrop.captionText.text = gunsDrop.options[dropvalue].text;
    }

    //Ads
    public void AwardResult()
    {
        // Random.Range with ints excludes its maximum. At game level 1 this grants 10 to 49
        // bullets, 0 to 1 medkits, 0 to 2 food and water, and 0 to 5 wood, stone and metal, and
        // each maximum scales with the level.
        int gamelvl = homeHD.gamelvl;

        int rbullets = Random.Range(10, 50 * gamelvl);
        int rmedkits = Random.Range(0, 2 * gamelvl);
        int rfood = Random.Range(0, 3 * gamelvl);
        int rwater = Random.Range(0, 3 * gamelvl);
        int rwood = Random.Range(0, 6 * gamelvl);
        int rstone = Random.Range(0, 6 * gamelvl);
        int rmetal = Random.Range(0, 6 * gamelvl);

        xml.zfhdxml.bullets = xml.zfhdxml.bullets + rbullets;
        xml.zfhdxml.food = xml.zfhdxml.food + rfood;
        xml.zfhdxml.water = xml.zfhdxml.water + rwater;
        xml.zfhdxml.wood = xml.zfhdxml.wood + rwood;
        xml.zfhdxml.stone = xml.zfhdxml.stone + rstone;
        xml.zfhdxml.metal = xml.zfhdxml.metal + rmetal;
        xml.zfhdxml.medkits = xml.zfhdxml.medkits + rmedkits;

        xml.Save();
        homeHD.LoadRes();

        // The panel shows exactly the amounts that were added and saved.
        awardBullets.text = rbullets.ToString();
        awardFood.text = rfood.ToString();
        awardWater.text = rwater.ToString();
        awardWood.text = rwood.ToString();
        awardStone.text = rstone.ToString();
        awardMetal.text = rmetal.ToString();
        awardMedkits.text = rmedkits.ToString();

        awardPanel.SetActive(true);
        // The award button is hidden once this award has been granted.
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

    public void AwardYes()
    {
        sound.PlayOneShot(click);
        awardaskPanel.SetActive(false);

        // The rewarded ad is shown only when ads.HaveReward reports one is available. Otherwise a
        // warning appears instead.
        if (!ads.HaveReward())
        {
            WarningOpen(Locale.GetDescription("nohaveads"));
        }
        else
        {
            ads.ShowReward();
        }
    }

    public void AwardClose()
    {
        sound.PlayOneShot(click);
        awardPanel.SetActive(false);
    }

    public void WarningOpen(string message)
    {
        // Shared warning for refusals. Every caller here has already played the click, so none is
        // played again.
        warningText.text = message;
        warningPanel.SetActive(true);
    }

    public void WarningClose()
    {
        sound.PlayOneShot(click);
        warningPanel.SetActive(false);
    }
}
