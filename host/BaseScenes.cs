/*
 * Builds the base mode's scenes in code. Most builders first make the camera and the scene's
 * controller and hand the controller its prefabs. Then they call Dress, and only after that wire
 * buttons, sliders and dropdowns, since Dress's fill sets the fields those calls read. Dress moves
 * each auto-filled widget into the panel its name starts with and gives empty arrays blank
 * elements. The scene table's wrapper dresses every game component once more after the builder
 * returns. WireButtons adds to the shared leftOut list any button that a scene leaves without a
 * Button.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The base mode's scenes: Loading, OfflineHome/OnlineHome and OfflineRaid/OnlineRaid.</summary>
public static partial class Scenes
{
    /// <summary>
    /// The Loading scene is a single object holding its Loading component.
    /// </summary>
    static void Loading()
    {
        Obj("Loading", typeof(Loading));
    }

    // ---------- what every scene of the base mode holds ----------

    static Camera MainCamera()
    {
        Camera cam = Obj("Main Camera", typeof(Camera)).GetComponent<Camera>();
        // The MainCamera tag lets Unity's Camera.main find it. The camera sits ten units back on
        // z, so objects placed at z = 0 lie in front of it.
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);
        return cam;
    }

    /// <summary>
    /// Fills the component's unset references now, then puts each auto-filled widget under the
    /// panel whose name starts as the widget's does (warningText under warningPanel), so a hidden
    /// panel hides its texts; then gives its empty arrays blank elements.
    /// </summary>
    static void Dress(Component c, int arrayLength = 16)
    {
        // Filling first means the panel and widget fields read below already hold the objects this
        // pass moves.
        AutoFill.Fill(c);
        var fields = c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public);
        // Candidate panels are GameObject fields named somethingPanel whose object is a direct
        // child of the component, each keyed by its name minus the five letters of Panel. Longest
        // prefix first: a widget named lotteryWinText would match lotteryWinPanel (prefix of 10
        // letters) before lotteryPanel (7).
        var panels = fields.Where(f => f.FieldType == typeof(GameObject) && f.Name.EndsWith("Panel"))
            .Select(f => (prefix: f.Name.Substring(0, f.Name.Length - 5), panel: (GameObject)f.GetValue(c)))
            .Where(p => p.panel != null && p.panel.transform.parent == c.transform).OrderByDescending(p => p.prefix.Length).ToList();
        foreach (FieldInfo f in fields)
        {
            // The field's object, whether it is held as a component or as a GameObject; any other
            // field type gives null and is skipped.
            Transform t = (f.GetValue(c) as Component)?.transform ?? (f.GetValue(c) as GameObject)?.transform;
            // Only widgets still directly under the component and named exactly as their field are
            // moved. Objects the builder placed or named otherwise stay put. A second Dress moves
            // nothing more, because moved widgets are no longer direct children.
            if (t == null || t.parent != c.transform || t.gameObject.name != f.Name || f.Name.EndsWith("Panel")) continue;
            // The button named as its panel (repairButton for repairPanel) opens it, so it stays outside.
            var home = panels.FirstOrDefault(p => f.Name.StartsWith(p.prefix) && p.prefix.Length > 0 && f.Name != p.prefix + "Button");
            // With no matching panel the default tuple's panel is null, so the widget stays under
            // the component.
            if (home.panel != null) t.SetParent(home.panel.transform, false);
        }
        // A null array counts as empty. Arrays that already hold elements, such as the rooms and
        // pens the builders set, are kept as they are.
        foreach (FieldInfo f in fields.Where(f => f.FieldType.IsArray && ((Array)f.GetValue(c) ?? Array.Empty<object>()).Length == 0))
        {
            Type e = f.FieldType.GetElementType();
            Array a = Array.CreateInstance(e, arrayLength);
            for (int i = 0; i < arrayLength; i++)
            {
                // Sprites and audio clips become named blanks. GameObjects become inactive
                // children, except in fields whose name contains prefab in any case, which get
                // active empty children. Component types get an active child holding that
                // component. Any other type gets no element made. Example: a Sprite[] field named
                // icons gets icons0 to icons15.
                object item = e == typeof(Sprite) ? Blank(f.Name + i)
                    : e == typeof(AudioClip) ? new AudioClip { name = f.Name + i }
                    : e == typeof(GameObject) ? (object)Child(c, f.Name + i, f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) < 0 ? null : typeof(Transform))
                    : typeof(Component).IsAssignableFrom(e) ? Child(c, f.Name + i, e).GetComponent(e) : null;
                a.SetValue(item, i);
            }
            f.SetValue(c, a);
        }
    }

    /// <summary>An inactive child object (a room, a pen, a panel), or an active one holding a component.</summary>
    static GameObject Child(Component parent, string name, Type component)
    {
        GameObject g = new GameObject(name);
        g.transform.SetParent(parent.transform, false);
        // Null gives an inactive empty object. Transform gives an active one with nothing added,
        // since every GameObject already has one. Any other type is added as a component.
        if (component == null) g.SetActive(false);
        else if (component != typeof(Transform)) g.AddComponent(component);
        return g;
    }

    /// <summary>Widgets whose names don't tell their panel, put in it.</summary>
    static void Into(GameObject panel, params Component[] widgets)
    {
        // With worldPositionStays false each widget keeps its local position, now as an offset
        // inside the panel.
        foreach (Component w in widgets) w.transform.SetParent(panel.transform, false);
    }

    /// <summary>Buttons of the scene wired to the controller's methods: ("tradeButton", "MakeChange"); one the scene leaves out can't be pressed.</summary>
    static void WireButtons(Component c, params string[] pairs)
    {
        // The pairs run field name, then method name. A field holding no Button is recorded in
        // leftOut rather than wired, so Scenes.LeftOut can report that method as having no button.
        for (int i = 0; i < pairs.Length; i += 2)
        {
            if (c.GetType().GetField(pairs[i]).GetValue(c) is Button b) Wire(b, c, pairs[i + 1]);
            else leftOut.Add((c, pairs[i + 1]));
        }
    }

    /// <summary>
    /// Example: scale 0.2 with a 4 × 8 box gives a collider of 0.8 × 1.6 world units, plus a
    /// Rigidbody2D that the campaign's Trigger adds only on request.
    /// </summary>
    static GameObject Body(GameObject g, string tag, int layer, float scale, Vector2 size)
    {
        g.tag = tag;
        g.layer = layer;
        g.transform.localScale = new Vector3(scale, scale, scale);
        g.AddComponent<BoxCollider2D>().size = size;
        g.AddComponent<Rigidbody2D>();
        return g;
    }

    /// <summary>
    /// The row prefab is named trade plus the item type and holds OnlineTradeItem with that type,
    /// plus two child buttons, PlusButton and MinusButton, each with OnlinePlusMinus.
    /// </summary>
    static GameObject TradeRow(string itemType)
    {
        GameObject row = Prefab("trade" + itemType, "Untagged", typeof(OnlineTradeItem));
        row.GetComponent<OnlineTradeItem>().itemType = itemType;
        foreach (string button in new[] { "PlusButton", "MinusButton" })
        {
            GameObject b = new GameObject(button, typeof(Button), typeof(OnlinePlusMinus));
            b.transform.SetParent(row.transform, false);
        }
        return row;
    }

    static void TradeRows(Component c)
    {
        // The field name uses the item's word, but the Gun row gets an empty item type. So Food
        // fills tradeFood with a row typed Food, while Gun fills tradeGun with a prefab named just
        // trade.
        foreach (string item in new[] { "Bullets", "Food", "Water", "Wood", "Stone", "Metal", "Medkits", "Gun", "Details" })
            c.GetType().GetField("trade" + item).SetValue(c, TradeRow(item == "Gun" ? "" : item));
    }

    /// <summary>
    /// The prefab is named after its fence type plus Prefab and tagged Fence, with a 1 × 1.5
    /// collider. It also has a repairButton child, which the OnlineFence holds as its repair
    /// button.
    /// </summary>
    static GameObject FencePrefab(OnlineJSON.FenceType type)
    {
        GameObject g = Prefab(type + "Prefab", "Fence", typeof(OnlineFence), typeof(BoxCollider2D));
        g.GetComponent<BoxCollider2D>().size = new Vector2(1f, 1.5f);
        OnlineFence fence = g.GetComponent<OnlineFence>();
        fence.fenceType = type;
        GameObject button = new GameObject("repairButton", typeof(Button));
        button.transform.SetParent(g.transform, false);
        fence.repairButton = button;
        return g;
    }

    static void Fences(Component c)
    {
        // This makes one prefab per FenceType value, stored in the field named as the lowercased
        // value plus Prefab: Turret goes into turretPrefab. The component therefore needs such a
        // public field for every value.
        foreach (OnlineJSON.FenceType t in Enum.GetValues(typeof(OnlineJSON.FenceType)))
            c.GetType().GetField(t.ToString().ToLowerInvariant() + "Prefab").SetValue(c, FencePrefab(t));
    }

    static GameObject FirePrefab()
    {
        // Each call makes a separate untagged prefab holding a ParticleSystem and its renderer.
        return Prefab("firePrefab", "Untagged", typeof(ParticleSystem), typeof(ParticleSystemRenderer));
    }

    static GameObject Generator(bool isRaid)
    {
        GameObject g = Obj("generator", typeof(OnlineGenerator));
        // The generator starts inactive; the caller passes false for the home and true for the
        // raid.
        g.GetComponent<OnlineGenerator>().isRaid = isRaid;
        g.SetActive(false);
        return g;
    }

    /// <summary>The camera's pan over the base or the raid's map.</summary>
    static OnlineSwipe Swipe(Camera cam)
    {
        OnlineSwipe swipe = Obj("Swipe", typeof(OnlineSwipe)).GetComponent<OnlineSwipe>();
        // The swipe drives the camera's transform, bounded in x from -15 to 10.
        swipe.cam = cam.transform;
        swipe.minX = -15f;
        swipe.maxX = 10f;
        return swipe;
    }

    // ---------- scenes ----------

    /// <summary>The base: survivors in rooms, the wave's zombies, fences, pens, generator, trade and lottery.</summary>
    static void Home(bool offline)
    {
        Camera cam = MainCamera();
        // The save's object wakes first, so its paths are set when the controller loads.
        Obj("Save", typeof(OnlineJSON));
        GameObject main = Obj("OnlineHome", typeof(OnlineHome), typeof(AudioSource));
        OnlineHome home = main.GetComponent<OnlineHome>();
        home.offlineMode = offline;
        home.swipe = Swipe(cam);
        // Survivors go on layer 10 here but on 16 in the raid and battle; zombies are on 12 in all
        // three.
        home.survPrefab = Body(Prefab("Survivor", "Surv", typeof(OnlineSurv)), "Surv", 10, 0.2f, new Vector2(4f, 8f));
        home.zombiePrefab = Body(Prefab("Zombie", "Enemy", typeof(OnlineZombie)), "Enemy", 12, 0.2f, new Vector2(4f, 8f));
        home.deadPrefab = Prefab("deadPrefab", "Untagged", typeof(DeadSurv));
        home.changegunItem = Prefab("changegunItem", "Untagged", typeof(OnlineGunItem), typeof(Button));
        home.zombieItem = Prefab("zombieItem", "Untagged", typeof(OnlineZombieItem), typeof(Button));
        home.zombiefeedItem = Prefab("zombiefeedItem", "Untagged", typeof(OnlineZombieItem));
        home.ratingItem = Prefab("ratingItem", "Untagged", typeof(OnlineRatingItem));
        home.battlePeoplePrefab = Prefab("battlePeoplePrefab", "Untagged", typeof(OnlineRaidItem));
        home.firePrefab = FirePrefab();
        // These are set before Dress, so Dress's fill finds the trade rows, fence prefabs and
        // generator already in place.
        TradeRows(home);
        Fences(home);
        home.generator = Generator(false);
        // The room collider is a trigger, so it reports overlaps without blocking movement.
        BoxCollider2D room = Obj("roomCollider", typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();
        room.isTrigger = true;
        // The rooms' area: its offset and size grow upwards with the rooms built.
        room.transform.position = new Vector3(13f, -5f, 0);
        home.roomCollider = room;
        // There are eight rooms as inactive children, with only room0 switched on. Dress keeps
        // this array because it is not empty.
        home.rooms = Enumerable.Range(0, 8).Select(i => Child(home, "room" + i, null)).ToArray();
        home.rooms[0].SetActive(true);
        // The pens, right of the house, each showing its captured zombies.
        GameObject captive = Prefab("ZagonZombie", "Zagon", typeof(ZagonZombie));
        home.zagons = Enumerable.Range(0, 2).Select(i =>
        {
            GameObject g = Child(home, "zagon" + i, null);
            // Pen i sits at x = 18 + 4i with bounds 1.5 either side: pen 0 at 18 (16.5 to 19.5),
            // pen 1 at 22 (20.5 to 23.5).
            g.transform.position = new Vector3(18f + 4f * i, -4f, 0);
            OnlineZagon pen = g.AddComponent<OnlineZagon>();
            pen.zombiePrefab = captive;
            pen.leftBound = 16.5f + 4f * i;
            pen.rightBound = 19.5f + 4f * i;
            return g;
        }).ToArray();
        // Offline there are no ratings, so no rating button.
        if (offline) AutoFill.LeaveUnset(home, "ratingButton");
        // Dress runs after LeaveUnset and before every Wire call below, because those calls read
        // the buttons and panels Dress fills. Offline, ratingButton reaches WireButtons without a
        // Button and lands in leftOut.
        Dress(home);
        Wire(home.nextdayButton, home, "NextDay");
        // Wire returns the button, so the speed button is switched on in the same step.
        Wire(home.speedButton, home, "ChangeSpeed").gameObject.SetActive(true);
        Wire(home.awardButton, home, "AwardOpen");
        home.topPanel.SetActive(true);
        // Into handles widgets whose names match no panel prefix; for example, lotteryLose doesn't
        // start with lotteryWin.
        Into(home.lotteryWinPanel, home.lotteryLose);
        Into(home.peopleExpPoints, home.peopleExpPointsCounter);
        Into(home.zombiesPanel, home.zombieContent, home.zombieCount);
        Into(home.gameoverPanel, home.livedDays, home.killedZombies, home.lostSurvs, home.highscore.transform, home.totalScore);
        Into(home.changePanel, home.tradeDecision);
        Into(home.buildPanel, home.roomcostStone, home.roomcostMetal, home.carcostDetails, home.safecostDetails, home.gen2costDetails);
        Into(home.lotteryPanel, home.ticketsCount);
        // The brigade's list outlives its panel: GotoBattle reads it after the panel closes.
        home.battlePeopleContent.SetParent(home.battlePanel.transform, false);
        // The wheel's controller lives on the wheel panel and holds the home, and the home holds
        // it back.
        OnlineLottery lottery = home.lotteryWheelPanel.AddComponent<OnlineLottery>();
        home.lottery = lottery;
        lottery.home = home;
        // The wheel has eleven items as active children holding OnlineLotteryItem, plus a Spin
        // child that is given its lottery.
        lottery.items = Enumerable.Range(0, 11).Select(i => Child(lottery, "lotteryItem" + i, typeof(OnlineLotteryItem)).GetComponent<OnlineLotteryItem>()).ToArray();
        Child(lottery, "Spin", typeof(OnlineLotterySpin)).GetComponent<OnlineLotterySpin>().lottery = lottery;
        // This gives the lottery's still empty arrays seven elements. Items is already set, so it
        // keeps its eleven.
        Dress(lottery, 7);
        // The wheel: its items round a circle, the win point at the top; an item's count reads 0 until it holds one.
        for (int i = 0; i < lottery.items.Length; i++)
        {
            // Angles start at π/2 and step 2π/11. Item 0 sits at (0, 1) and item 1 at about
            // (-0.54, 0.84), so the items run anticlockwise from the top with item 0 just under
            // the win point at (0, 1.2).
            float a = Mathf.PI / 2 + i * 2 * Mathf.PI / lottery.items.Length;
            // Each item is filled here so its gunIcon and resCount exist before they are set.
            AutoFill.Fill(lottery.items[i]);
            lottery.items[i].gunIcon.transform.position = new Vector3(Mathf.Cos(a), Mathf.Sin(a), 0);
            lottery.items[i].resCount.text = "0";
        }
        lottery.winPoint.position = new Vector3(0, 1.2f, 0);
        foreach (string stat in new[] { "ST", "HP", "LV" })
        {
            // For ST, HP and LV it reads the GameObject field peopleSTplus (and so on) and adds a
            // child button, UpgradeST, wired to the home's method of the same name.
            GameObject plus = (GameObject)typeof(OnlineHome).GetField("people" + stat + "plus").GetValue(home);
            GameObject b = new GameObject("Upgrade" + stat, typeof(Button));
            b.transform.SetParent(plus.transform, false);
            Wire(b.GetComponent<Button>(), home, "Upgrade" + stat);
        }
        // Each listener drops the slider's value and calls a parameterless method on the home.
        home.battleBulletsSlider.onValueChanged.AddListener(v => home.BattleBulletsChange());
        home.battleMedsSlider.onValueChanged.AddListener(v => home.BattleMedkitsChange());
        home.musicSlider.onValueChanged.AddListener(v => home.VolumeMusic());
        home.sfxSlider.onValueChanged.AddListener(v => home.VolumeSFX());
        // Any listed field that holds no Button, such as ratingButton offline, is recorded in
        // leftOut instead of wired.
        WireButtons(home, "tradeButton", "MakeChange", "battleButton", "OpenBattle", "buildButton", "BuildOpen",
            "moveButton", "OpenMove", "repairButton", "OpenRepair", "changeButton", "ChangeOpen", "raidButton", "RaidOpen",
            "peopleButton", "PeopleOpen", "zombiesButton", "ZombiesOpen", "ratingButton", "RatingsOpen",
            "lotteryButton", "OpenLottery", "lotteryPlayButton", "PlayLottery", "zombieupgradeComplete", "CloseZombieUpgrade",
            "buildroomButton", "BuildRoom", "buildzagonButton", "BuildZagon", "buildtrapButton", "BuildTrap",
            "buildfilterButton", "BuildFilter", "buildverstakButton", "BuildVerstak", "buildbullets50Button", "BuildBullets50",
            "buildbullets100Button", "BuildBullets100", "buildgeneratorButton", "BuildGenerator", "buildcarButton", "BuildCar",
            "buildsafeButton", "BuildSafe", "buildgen2Button", "BuildGenerator2");
        // BuildFence receives the name's index as text: mina sends "0" and turret sends "8".
        // Reordering this array changes the argument each button sends.
        string[] fences = { "mina", "provoloka", "woodwall", "stonewall", "metalwall", "zhbwall", "electrowall", "koster", "turret" };
        for (int i = 0; i < fences.Length; i++) Wire((Button)typeof(OnlineHome).GetField("build" + fences[i] + "Button").GetValue(home), home, "BuildFence", i.ToString());
    }

    /// <summary>The raid's map: houses with their zombies, opponents' houses, the zombie hunt, trader and gunner.</summary>
    static void Raid(bool offline)
    {
        Camera cam = MainCamera();
        Obj("Save", typeof(OnlineJSON));
        GameObject main = Obj("OnlineRaid", typeof(OnlineRaid), typeof(AudioSource));
        OnlineRaid raid = main.GetComponent<OnlineRaid>();
        raid.offlineMode = offline;
        raid.swipe = Swipe(cam);
        // Fighter and zombie prefabs are made inactive here, while the zombie-catch prefab stays
        // active. Raid survivors go on layer 16.
        GameObject surv = Body(Prefab("Survivor", "Surv", typeof(OnlineSurvRaid)), "Surv", 16, 0.2f, new Vector2(4f, 8f));
        surv.SetActive(false);
        raid.survPrefab = surv;
        GameObject zombie = Body(Prefab("Zombie", "Enemy", typeof(OnlineZombieRaid)), "Enemy", 12, 0.2f, new Vector2(4f, 8f));
        zombie.SetActive(false);
        raid.zombiePrefab = zombie;
        raid.zombiecatchPrefab = Body(Prefab("ZombieCatch", "Enemy", typeof(ZombieCatch)), "Enemy", 12, 0.2f, new Vector2(4f, 8f));
        raid.firePrefab = FirePrefab();
        // The four house prefabs share OnlineRaidHouse and a Button. Only the online one gets
        // isOnline and only the catch one gets isCatch; housePrefab and mhousePrefab set neither.
        raid.housePrefab = Prefab("housePrefab", "Untagged", typeof(OnlineRaidHouse), typeof(Button));
        raid.mhousePrefab = Prefab("mhousePrefab", "Untagged", typeof(OnlineRaidHouse), typeof(Button));
        raid.onlinehousePrefab = Prefab("onlinehousePrefab", "Untagged", typeof(OnlineRaidHouse), typeof(Button));
        raid.onlinehousePrefab.GetComponent<OnlineRaidHouse>().isOnline = true;
        raid.zombiecatchhousePrefab = Prefab("zombiecatchhousePrefab", "Untagged", typeof(OnlineRaidHouse), typeof(Button));
        raid.zombiecatchhousePrefab.GetComponent<OnlineRaidHouse>().isCatch = true;
        // The trader and gunner prefabs both use OnlineRaidTrader.
        raid.traderPrefab = Prefab("traderPrefab", "Untagged", typeof(OnlineRaidTrader), typeof(Button));
        raid.gunnerPrefab = Prefab("gunnerPrefab", "Untagged", typeof(OnlineRaidTrader), typeof(Button));
        raid.attackPrefab = Prefab("attackPrefab", "Untagged", typeof(OnlineRaidItem));
        raid.awardPrefab = Prefab("awardPrefab", "Untagged", typeof(OnlineRaidAwardItem));
        raid.awardgunPrefab = Prefab("awardgunPrefab", "Untagged", typeof(OnlineRaidAwardItem));
        TradeRows(raid);
        Fences(raid);
        raid.generator = Generator(true);
        // The scope's component starts disabled.
        raid.scope = Obj("Scope", typeof(Scope)).GetComponent<Scope>();
        raid.scope.enabled = false;
        Dress(raid);
        // The panels switched on here exist only once Dress has filled them.
        raid.mapPanel.SetActive(true);
        raid.topPanel.SetActive(true);
        // Only these three buttons are wired here; a missing one is recorded in leftOut.
        WireButtons(raid, "tradeButton", "MakeChange", "attackButton", "AttackOpen", "gunnerButton", "GunnerRepair");
        raid.gunnerDrop.onValueChanged.AddListener(v => raid.GunnerChooseGun());
        raid.gunnerSlider.onValueChanged.AddListener(v => raid.GunnerCalculate());
        raid.musicSlider.onValueChanged.AddListener(v => raid.VolumeMusic());
        raid.sfxSlider.onValueChanged.AddListener(v => raid.VolumeSFX());
    }

    /// <summary>The online battle: the brigade's and the enemy's cover, the fighters' prefab, the orders.</summary>
    static void Battle()
    {
        // The camera is made but not kept, since the battle is given no swipe.
        MainCamera();
        Obj("Save", typeof(OnlineJSON));
        OnlineBattle battle = Obj("OnlineBattle", typeof(OnlineBattle), typeof(AudioSource)).GetComponent<OnlineBattle>();
        GameObject surv = Body(Prefab("Fighter", "Surv", typeof(OnlineBattleSurv)), "Surv", 16, 0.2f, new Vector2(4f, 8f));
        surv.SetActive(false);
        battle.survPrefab = surv;
        battle.selectorPrefab = Prefab("selectorPrefab", "Untagged", typeof(Button), typeof(Text));
        // There are five covers a side, 0.9 apart. Ours stand at x = -6, -5.1, -4.2, -3.3 and
        // -2.4, and the enemy's are mirrored from 6 down to 2.4, so the nearest pair stands 4.8
        // apart.
        battle.ourfences = Enumerable.Range(0, 5).Select(i => Cover(battle, "ourfence" + i, -6f + i * 0.9f)).ToList();
        battle.enemyfences = Enumerable.Range(0, 5).Select(i => Cover(battle, "enemyfence" + i, 6f - i * 0.9f)).ToList();
        Dress(battle);
        WireButtons(battle, "fightButton", "StartFight", "runawayButton", "Runaway");
    }

    static OnlineBattleFence Cover(OnlineBattle battle, string name, float x)
    {
        // The cover is tagged Fence at height -4.2. Its selector is an active button child placed
        // 0.3 above it.
        GameObject g = Obj(name, typeof(OnlineBattleFence), typeof(BoxCollider2D));
        g.tag = "Fence";
        g.transform.position = new Vector3(x, -4.2f, 0);
        OnlineBattleFence fence = g.GetComponent<OnlineBattleFence>();
        fence.selector = Child(fence, "selector", typeof(Button));
        fence.selector.transform.localPosition = new Vector3(0, 0.3f, 0);
        return fence;
    }

    /// <summary>The bots generator: a base to fill with people, resources, buildings and fences, then save as a player.</summary>
    static void Bots()
    {
        MainCamera();
        BotsGenerator gen = Obj("BotsGenerator", typeof(BotsGenerator)).GetComponent<BotsGenerator>();
        // Scale and collider are set by hand rather than through Body. So the bot survivor has no
        // Rigidbody2D, keeps the Surv tag from Prefab and stays on the default layer.
        gen.survPrefab = Prefab("BotSurvivor", "Surv", typeof(BotsSurv), typeof(BoxCollider2D));
        gen.survPrefab.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
        gen.survPrefab.GetComponent<BoxCollider2D>().size = new Vector2(4f, 8f);
        foreach (OnlineJSON.FenceType t in Enum.GetValues(typeof(OnlineJSON.FenceType)))
        {
            // Turret is skipped, so the bots generator gets no turret prefab.
            if (t == OnlineJSON.FenceType.Turret) continue;
            GameObject f = Prefab(t + "Prefab", "Fence", typeof(BotsFence), typeof(BoxCollider2D));
            f.GetComponent<BotsFence>().fenceType = t;
            typeof(BotsGenerator).GetField(t.ToString().ToLowerInvariant() + "Prefab").SetValue(gen, f);
        }
        // These are the same eight rooms and room trigger as in Home, with only room0 active.
        gen.rooms = Enumerable.Range(0, 8).Select(i => Child(gen, "room" + i, null)).ToArray();
        gen.rooms[0].SetActive(true);
        BoxCollider2D room = Obj("roomCollider", typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();
        room.isTrigger = true;
        room.transform.position = new Vector3(13f, -5f, 0);
        gen.roomCollider = room;
        Dress(gen);
        gen.topPanel.SetActive(true);
        // One toggle group for both language toggles lets only one be on at a time; ruToggle
        // starts on.
        ToggleGroup languages = gen.playerPanel.AddComponent<ToggleGroup>();
        gen.ruToggle.group = languages;
        gen.enToggle.group = languages;
        gen.ruToggle.isOn = true;
    }
}
