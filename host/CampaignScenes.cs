/*
 * Builds the three campaign scenes. Each creates a save object holding XML and a controller, and
 * uses trigger colliders from Trigger rather than Body's solid boxes. Home1 links the home
 * controller and the UI both ways and fills the gun row prefab itself so its button can be wired.
 * It hands the UI the home's award button before dressing it, then wires the home's buttons to the
 * UI's panel openers. Raid1 and Battle1 make their fighter prefabs, dress their controller with
 * four-element arrays and use Into for widgets whose names match no panel.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The offline campaign's scenes: Scene1 (home), Raid and Battle.</summary>
public static partial class Scenes
{
    /// <summary>
    /// This works like Body, except the collider is a trigger and a Rigidbody2D is added only when
    /// body is true. Zombie prefabs get one; survivors, pins and blocks don't.
    /// </summary>
    static GameObject Trigger(GameObject g, string tag, int layer, float scale, Vector2 size, bool body)
    {
        g.tag = tag;
        g.layer = layer;
        g.transform.localScale = new Vector3(scale, scale, scale);
        BoxCollider2D box = g.AddComponent<BoxCollider2D>();
        box.size = size;
        box.isTrigger = true;
        if (body) g.AddComponent<Rigidbody2D>();
        return g;
    }

    /// <summary>Objects named BulletsPlus, BulletsMinus, MedsPlus, MedsMinus: the held buttons of the raid's supplies.</summary>
    static void HeldButtons(UI ui)
    {
        foreach (string name in new[] { "BulletsPlus", "BulletsMinus", "MedsPlus", "MedsMinus" })
        {
            // Each button goes under the raid panel holding a PlusMinus that points at the UI.
            GameObject b = new GameObject(name, typeof(Button), typeof(PlusMinus));
            b.transform.SetParent(ui.raidPanel.transform, false);
            b.GetComponent<PlusMinus>().ui = ui;
        }
    }

    /// <summary>Home by day and night: the player on the roof, three survivor places, pins and blocks, the wave.</summary>
    static void Home1()
    {
        Obj("Save", typeof(XML));
        MainCamera();
        HomeHD home = Obj("HomeHD", typeof(HomeHD), typeof(AudioSource)).GetComponent<HomeHD>();
        UI ui = Obj("UI", typeof(UI)).GetComponent<UI>();
        // The home and the UI hold each other.
        home.ui = ui;
        ui.homeHD = home;
        // Pins (1 × 1.5) and blocks (1 × 2) are full-scale trigger areas on layer 0 that start
        // inactive.
        home.pins = Trigger(Obj("pins", typeof(PinsHD)), "Pins", 0, 1f, new Vector2(1f, 1.5f), false);
        home.pins.transform.position = new Vector3(-4f, -4f, 0);
        home.pins.SetActive(false);
        home.blocks = Trigger(Obj("blocks", typeof(BlocksHD)), "Block", 0, 1f, new Vector2(1f, 2f), false);
        home.blocks.transform.position = new Vector3(0f, -3.9f, 0);
        home.blocks.SetActive(false);
        home.survs = Enumerable.Range(0, 3).Select(i =>
        {
            GameObject s = Trigger(Obj("surv" + i, typeof(SurvControllerHD)), "Surv", 10, 0.2f, new Vector2(4f, 8f), false);
            // Survivor i stands at x = 3 + 0.8i, giving 3, 3.8 and 4.6, on the blocks' line at y =
            // -3.9.
            s.transform.position = new Vector3(3f + 0.8f * i, -3.9f, 0);
            s.SetActive(false);
            return s.GetComponent<SurvControllerHD>();
        }).ToArray();
        GameObject player = Obj("player", typeof(PlayerControllerHD));
        player.transform.position = new Vector3(5f, -1.5f, 0);
        player.SetActive(false);
        home.player = player.GetComponent<PlayerControllerHD>();
        // These are three zombie prefabs with triggers and bodies, each given a move speed of 0.5.
        home.zombiePrefabs = Enumerable.Range(0, 3).Select(i => Trigger(Prefab("Zombie" + i, "Enemy", typeof(EnemyControllerHD)), "Enemy", 12, 0.2f, new Vector2(4f, 8f), true)).ToArray();
        foreach (GameObject z in home.zombiePrefabs) z.GetComponent<EnemyControllerHD>().MoveSpeed = 0.5f;
        home.deadPrefab = Prefab("deadPrefab", "Untagged", typeof(DeadSurv));
        // Child with a component gives an active object, so the game-over panel is switched off
        // explicitly.
        home.gameoverPanel = Child(home, "gameoverPanel", typeof(GameOverHD));
        home.gameoverPanel.SetActive(false);
        ui.survItem = Prefab("survItem", "Untagged", typeof(SurvItemHD));
        GunItemHD gunItem = Prefab("gunItem", "Untagged", typeof(GunItemHD)).GetComponent<GunItemHD>();
        // The gun row is filled here so its cgbutton exists before it is wired to the row's own
        // method.
        AutoFill.Fill(gunItem);
        // A row can be swapped only where the code enables it (for a survivor, the player's gun's row).
        Wire(gunItem.cgbutton, gunItem, "GunChangeButton").enabled = false;
        ui.gunItem = gunItem.gameObject;
        ui.raidItem1 = Prefab("raidItem1", "Untagged", typeof(RaidItem1HD));
        ui.raidItem2 = Prefab("raidItem2", "Untagged", typeof(RaidItem2HD));
        // The home's empty arrays get three elements.
        Dress(home, 3);
        // The award button is one object of the home and the UI: the home shows it at night, the UI's award hides it.
        ui.awardButton = home.awardButton;
        // The award button was set just above, so the UI's fill finds that field already set.
        Dress(ui);
        Wire(home.nextdayButton, home, "NextDay");
        Wire(home.speedButton, home, "ChangeSpeed").gameObject.SetActive(true);
        Wire(home.awardButton, ui, "AwardOpen");
        // This comes after Dress(ui), which provides the raid panel the held buttons go under.
        HeldButtons(ui);
        // The home's buttons open the UI's panels.
        Wire(home.buildButton, ui, "BuildOpen");
        Wire(home.survsButton, ui, "SurvsOpen");
        Wire(home.gunsButton, ui, "GunsOpen");
        Wire(home.changeButton, ui, "ChangeOpen");
        Wire(home.raidButton, ui, "RaidOpen");
        // This wires build1Button to Build1 through build12Button to Build12; a missing one is
        // recorded in leftOut.
        for (int i = 1; i <= 12; i++) WireButtons(ui, "build" + i + "Button", "Build" + i);
        // The first dropdown calls ChangeOnChange; the count and other dropdowns call only
        // ChangeCalculate.
        ui.ourDrop.onValueChanged.AddListener(v => ui.ChangeOnChange());
        ui.ourcountDrop.onValueChanged.AddListener(v => ui.ChangeCalculate());
        ui.otherDrop.onValueChanged.AddListener(v => ui.ChangeCalculate());
        ui.gunsDrop.onValueChanged.AddListener(v => ui.ChangeGun());
        ui.musicSlider.onValueChanged.AddListener(v => ui.VolumeMusic());
        ui.sfxSlider.onValueChanged.AddListener(v => ui.VolumeSFX());
        // The hour toggles share one group on the raid panel, so only one is on at a time.
        ToggleGroup hours = ui.raidPanel.AddComponent<ToggleGroup>();
        foreach (Toggle t in new[] { ui.raidH2, ui.raidH4, ui.raidH6 }) t.group = hours;
        WireButtons(ui, "changemakeButton", "MakeChange", "gunsUpgrade", "UpgradeGun");
    }

    /// <summary>The raid: a map of houses; inside one, the survivors and the house's zombies.</summary>
    static void Raid1()
    {
        Obj("Save", typeof(XML));
        MainCamera();
        RaidHD raid = Obj("RaidHD", typeof(RaidHD), typeof(RoomCheck), typeof(AudioSource)).GetComponent<RaidHD>();
        raid.survPrefab = Trigger(Prefab("Survivor", "Surv", typeof(SurvControllerRaidHD)), "Surv", 10, 0.2f, new Vector2(4f, 8f), false);
        // Fighters' prefabs are inactive: the code sets up each copy, then activates it.
        raid.survPrefab.SetActive(false);
        // The zombie prefab gets a trigger with a body and a move speed of 0.5, and unlike the
        // survivor it stays active.
        raid.zombiePrefab = Trigger(Prefab("Zombie", "Enemy", typeof(EnemyControllerRaidHD)), "Enemy", 12, 0.2f, new Vector2(4f, 8f), true);
        raid.zombiePrefab.GetComponent<EnemyControllerRaidHD>().MoveSpeed = 0.5f;
        raid.housePrefab = Prefab("housePrefab", "Untagged", typeof(RaidHouse), typeof(Button));
        // Each house copy's button calls InDaHouse on that copy's own RaidHouse.
        Wire(raid.housePrefab.GetComponent<Button>(), raid.housePrefab.GetComponent<RaidHouse>(), "InDaHouse");
        raid.raidtile = Prefab("raidtile", "Untagged", typeof(SurvItemHD));
        // There are four bottom and four top prefabs tagged Mebel, with no components.
        raid.mebeldown = Enumerable.Range(0, 4).Select(i => Prefab("mebeldown" + i, "Mebel")).ToArray();
        raid.mebeltop = Enumerable.Range(0, 4).Select(i => Prefab("mebeltop" + i, "Mebel")).ToArray();
        // The raid's empty arrays get four elements each.
        Dress(raid, 4);
        raid.mapPanel.SetActive(true);
        Into(raid.completePanel, raid.fbullets, raid.ffood, raid.fwater, raid.fwood, raid.fstone, raid.fmetal, raid.fmeds, raid.fguns, raid.fpeople, raid.lbullets, raid.lmeds, raid.lguns, raid.lpeople);
        Into(raid.gameoverPanel, raid.killed, raid.days, raid.dead, raid.score, raid.highscore);
    }

    /// <summary>The meeting with another group: both sides' fighters and the end check.</summary>
    static void Battle1()
    {
        Obj("Save", typeof(XML));
        MainCamera();
        BattleHD battle = Obj("BattleHD", typeof(BattleHD), typeof(BattleCheck), typeof(AudioSource)).GetComponent<BattleHD>();
        // Three survivor and three enemy prefabs get non-trigger box colliders; survivors go on
        // layer 10, enemies on 12, and all start inactive.
        battle.survPrefabs = Enumerable.Range(0, 3).Select(i => Prefab("Survivor" + i, "Surv", typeof(SurvControllerBattleHD), typeof(BoxCollider2D))).ToArray();
        battle.enemyPrefabs = Enumerable.Range(0, 3).Select(i => Prefab("Enemy" + i, "Enemy", typeof(EnemyControllerBattleHD), typeof(BoxCollider2D))).ToArray();
        foreach (GameObject e in battle.enemyPrefabs) e.layer = 12;
        foreach (GameObject s in battle.survPrefabs) s.layer = 10;
        foreach (GameObject g in battle.survPrefabs.Concat(battle.enemyPrefabs)) g.SetActive(false);
        // It is made before Dress as a direct child, so Dress counts it as a panel and moves
        // widgets named with its gameover prefix into it.
        battle.gameoverPanel = Child(battle, "gameoverPanel", null);
        Dress(battle, 4);
        Into(battle.resultsPanel, battle.lpeople, battle.lguns, battle.lbullets, battle.lmeds, battle.fguns, battle.fbullets, battle.fmeds);
        Into(battle.gameoverPanel, battle.killed, battle.days, battle.dead, battle.score, battle.highscore);
        Into(battle.enemiesPanel, battle.requestbullets, battle.requestmeds);
        Into(battle.changePanel, battle.chbullets, battle.chmeds, battle.chheader, battle.gunpic);
        // Each panel's buttons: the friends trade (changebutton), the others pay; both may fight.
        battle.changebutton.transform.SetParent(battle.friendsPanel.transform, false);
        Wire(battle.changebutton, battle, "LoadChange");
        // StartFight and GoHome appear twice, so each gets two separately made buttons of the same
        // name, one per panel. Every button is made under the battle, wired, then moved into its
        // panel.
        foreach (var (panel, method) in new[] { (battle.friendsPanel, "StartFight"), (battle.friendsPanel, "GoHome"), (battle.enemiesPanel, "StartFight"),
            (battle.enemiesPanel, "Pay"), (battle.changePanel, "ChangeYes"), (battle.changePanel, "ChangeNo"), (battle.warningPanel, "WarningOk"),
            (battle.resultsPanel, "GoHome"), (battle.gameoverPanel, "GotoMain"), (battle.gameoverPanel, "DoShare") })
            Wire(Child(battle, method + "Button", typeof(Button)).GetComponent<Button>(), battle, method).transform.SetParent(panel.transform, false);
    }
}
