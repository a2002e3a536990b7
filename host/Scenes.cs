using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scene table: for each scene the few lines that build its root objects (components, prefabs,
/// array lengths, tags, layers, initial active states, data assets). Unset references are filled
/// with blank objects by the engine stand-in (AutoFill); only what that can't give is set here.
/// </summary>
public static partial class Scenes
{
    /// <summary>Methods whose button the scene leaves out: (component, method).</summary>
    static readonly List<(Component, string)> leftOut = new List<(Component, string)>();

    public static bool LeftOut(Component target, string method) { return leftOut.Contains((target, method)); }

    public static void Register()
    {
        leftOut.Clear();
        Runtime.RegisterTags("Loader", "Surv", "Enemy", "Fence", "Block", "Pins", "Mebel", "Blood", "Zagon");
        Runtime.RegisterAsset(Load<GunsData>("GunsData.json", FillGuns));
        Runtime.RegisterAsset(Load<CountriesData>("CountriesData.json", c => c.countrydata.ForEach(d => d.flag = Blank(d.code))));
        Runtime.RegisterAsset(SpriteSet<PeopleData>());
        Runtime.RegisterAsset(SpriteSet<ZombieData>());
        Scene("Promo", Promo);
        Scene("MainMenu", MainMenu);
        Scene("Loading", Loading);
        Scene("OfflineHome", () => Home(true));
        Scene("OnlineHome", () => Home(false));
        Scene("OfflineRaid", () => Raid(true));
        Scene("OnlineRaid", () => Raid(false));
        Scene("OnlineBattle", Battle);
        Scene("BotsGenerator", Bots);
        Scene("Scene1", Home1);
        Scene("Raid", Raid1);
        Scene("Battle", Battle1);
    }

    // ---------- helpers ----------

    /// <summary>A scene of the table: its builder, then every game component dressed as a scene holds it.</summary>
    static void Scene(string name, Action build)
    {
        Runtime.RegisterScene(name, () =>
        {
            build();
            foreach (GameObject g in Runtime.AllObjects())
                foreach (MonoBehaviour c in g.GetComponents<MonoBehaviour>().Where(c => c.GetType().Assembly == typeof(Loader).Assembly))
                    Dress(c);
        });
    }

    static string AssetPath(string file) { return Path.Combine(AppContext.BaseDirectory, "assets", file); }

    static T Load<T>(string file, Action<T> fill) where T : ScriptableObject
    {
        T asset = ScriptableObject.CreateInstance<T>();
        asset.name = typeof(T).Name;
        JsonUtility.FromJsonOverwrite(File.ReadAllText(AssetPath(file)), asset);
        fill(asset);
        return asset;
    }

    static void FillGuns(GunsData data)
    {
        foreach (GunsData.GunSpecs g in data.gunspecs)
        {
            string n = g.type.ToString();
            g.icon = Blank(n + "Icon"); g.gunsprite = Blank(n); g.clipsprite = Blank(n + "Clip");
            g.shot = new AudioClip { name = n + "Shot" }; g.reload = new AudioClip { name = n + "Reload" };
        }
    }

    public static Sprite Blank(string name) { return new Sprite { name = name }; }
    static Sprite[] Sprites(string name, int count) { return Enumerable.Range(0, count).Select(i => Blank(name + i)).ToArray(); }

    /// <summary>PeopleData and ZombieData: 50 blank sprites for each body part.</summary>
    static T SpriteSet<T>() where T : ScriptableObject
    {
        T set = ScriptableObject.CreateInstance<T>();
        set.name = typeof(T).Name;
        foreach (var f in typeof(T).GetFields().Where(f => f.FieldType == typeof(Sprite[]))) f.SetValue(set, Sprites(f.Name, 50));
        return set;
    }

    public static GameObject Obj(string name, params Type[] components)
    {
        GameObject g = new GameObject(name);
        foreach (Type t in components) g.AddComponent(t);
        return g;
    }

    public static GameObject Prefab(string name, string tag, params Type[] components)
    {
        GameObject g = Runtime.Prefab(name);
        g.tag = tag;
        foreach (Type t in components) g.AddComponent(t);
        return g;
    }

    /// <summary>A button whose onClick calls target's public method, with its argument if it takes one, as set in the scene (a prefab's copy calls its own copy of the target).</summary>
    public static Button Wire(Button button, Component target, string method, string arg = null)
    {
        button.onClick.AddPersistentListener(target, method, arg);
        return button;
    }

    /// <summary>A button that the code shows and hides as an object, wired to the method its click calls.</summary>
    static Button Wire(GameObject button, Component target, string method)
    {
        return Wire(button.GetComponent<Button>() ?? button.AddComponent<Button>(), target, method);
    }

    /// <summary>The scene's buttons whose click calls target's method (with that argument, where the button gives one).</summary>
    public static List<Button> WiredTo(Component target, string method, string arg)
    {
        return Runtime.SceneObjects().SelectMany(g => g.GetComponents<Button>()).Where(b => Enumerable.Range(0, b.onClick.GetPersistentEventCount())
            .Select(b.onClick.GetPersistentCall).Any(p => p.target == target && p.method == method && (p.argument == null || p.argument == arg))).ToList();
    }

    public static void Message(Component c, string method) { Runtime.Call(c, method); }

    // ---------- scenes ----------

    /// <summary>MainMenu's persistent object: tag "Loader", kept across scenes, with the consent panel of the ads.</summary>
    public static void LoaderObject()
    {
        GameObject g = Obj("Loader", typeof(Loader), typeof(Ads), typeof(FirebaseZFHD));
        g.tag = "Loader";
        UnityEngine.Object.DontDestroyOnLoad(g);
        Ads ads = g.GetComponent<Ads>();
        ads.gdprPanel = Child(ads, "gdprPanel", null);
        foreach (string answer in new[] { "true", "false" })
            Wire(Child(ads, "gdpr" + answer, typeof(Button)).GetComponent<Button>(), ads, "SetGDPR", answer).transform.SetParent(ads.gdprPanel.transform, false);
        Text consent = new GameObject("gdprText", typeof(Text)).GetComponent<Text>();
        consent.text = "gdpr";
        consent.transform.SetParent(ads.gdprPanel.transform, false);
    }

    /// <summary>The menu; the Loader object is made here once, and kept when the menu comes back.</summary>
    static void MainMenu()
    {
        if (GameObject.FindGameObjectWithTag("Loader") == null) LoaderObject();
        MainMenu menu = Obj("MainMenu", typeof(MainMenu)).GetComponent<MainMenu>();
        Dress(menu);
        foreach (string method in new[] { "PlayCampaign", "PlayOffline", "PlayOnline", "LogOut", "NickOK" })
            Wire(Child(menu, method + "Button", typeof(Button)).GetComponent<Button>(), menu, method);
        menu.countryDrop.transform.SetParent(menu.nickPanel.transform, false);
        menu.transform.Find("NickOKButton").SetParent(menu.nickPanel.transform, false);
    }

    /// <summary>Zombies walk in from the left, one by one; parallax layers scroll behind them.</summary>
    static void Promo()
    {
        Promo promo = Obj("Promo", typeof(Promo)).GetComponent<Promo>();
        promo.zmax = 10;
        promo.zombiePrefabs = Enumerable.Range(0, 3).Select(i =>
        {
            GameObject z = Prefab("Zombie" + i, "Enemy", typeof(PromoController));
            z.layer = 12;
            return z;
        }).ToArray();
        for (int i = 0; i < 3; i++)
        {
            Parallax layer = Obj("Parallax" + i, typeof(Parallax)).GetComponent<Parallax>();
            layer.scrollSpeed = 0.5f * (i + 1);
            layer.tileSizeZ = 20f;
            layer.transform.position = new Vector3(0, 0, 10 - i);
        }
    }
}
