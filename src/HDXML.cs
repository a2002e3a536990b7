/*
 * Saves and loads game progress as a DES-encrypted XML file, and also provides a dictionary keyed
 * on two levels. The XML component builds one XmlSerializer in Awake and keeps the live state in
 * zfhdxml. Save writes that object to disk. Load replaces it with what it reads back, or calls
 * ReloadData when no file exists. ReloadData and GameOverData each reset fields and then call
 * Save, so the file matches the reset state. Desktop players store the file under dataPath, while
 * Android and iOS use persistentDataPath.
 */
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Security.Cryptography;
using UnityEngine;
using System.Text;

/// <summary>
/// The root and field element names form the file's tags, so renaming one stops existing saves from
/// filling that field, which then keeps its default.
/// </summary>
[XmlRoot("ZFHD")]
public class ZFHDXML
{
	[XmlElement]
	public bool noads;

	[XmlElement]
	public bool ach1complete;
	[XmlElement]
	public bool ach2complete;
	[XmlElement]
	public bool ach3complete;
	[XmlElement]
	public bool ach4complete;
    [XmlElement]
    public bool ach5complete;

	[XmlElement]
	public bool ach1sent;
	[XmlElement]
	public bool ach2sent;
	[XmlElement]
	public bool ach3sent;
	[XmlElement]
	public bool ach4sent;
    [XmlElement]
    public bool ach5sent;

    [XmlElement]
	public bool isDay;

	[XmlElement]
	public bool newhighscore;

	[XmlElement]
	public int day;

	[XmlElement]
	public int totalkilled;
	[XmlElement]
	public int totaldays;
	[XmlElement]
	public int totaldead;
	[XmlElement]
	public int highscore;

	[XmlElement]
	public int killed;
	[XmlElement]
	public int dead;
	[XmlElement]
	public int actions;
	[XmlElement]
	public int raidmaxtime;
	[XmlElement]
	public int raidcurrenttime;

	[XmlElement]
	public int bullets;
	[XmlElement]
	public int food;
	[XmlElement]
	public int water;
	[XmlElement]
	public int wood;
	[XmlElement]
	public int stone;
	[XmlElement]
	public int metal;
	[XmlElement]
	public int medkits;
	[XmlElement]
	public int beds;
	[XmlElement]
	public int tools;
	[XmlElement]
	public int traps;
	[XmlElement]
	public int filters;

	[XmlElement]
	public BlocksHD.BlocksType blocksType;
	[XmlElement]
	public float blocksHealth;
	[XmlElement]
	public PinsHD.PinsType pinsType;
	[XmlElement]
	public float pinsHealth;

    [XmlElement]
    public int raidmedkits;
    [XmlElement]
    public int raidbullets;

    [XmlElement]
	public People player;

	[XmlArray]
	public List<People> people;

	[XmlArray]
	public List<Guns> guns;

    /// <summary>
    /// XmlSerializer needs a public parameterless constructor to build the object while
    /// deserializing.
    /// </summary>
    public ZFHDXML()
	{

	}

}

/// <summary>
/// XmlSerializer writes these public fields as child elements by default, with no attributes
/// needed.
/// </summary>
public class People
{
	public string Name;

	public int Head;
	public int Body;
	public int Legs;

	public int Health;

	public string ID;
	public bool isPlayer;
	public bool inRaid;
}

public class Guns
{
	public GunsData.GunType Gun;
	public int Lvl;
	public string Owner;
}

public class XML : MonoBehaviour
{
	/// <summary>
	/// Load assigns a new object to this field, so any caller holding the earlier reference keeps
	/// stale data.
	/// </summary>
	public ZFHDXML zfhdxml;

	[HideInInspector]
	public bool isLoaded;

	public bool firstRun;

	private XmlSerializer xml;

	/// <summary>
	/// Save and Load depend on the serializer created here, so they must not run before Awake.
	/// </summary>
	void Awake()
	{
		xml = new XmlSerializer(typeof(ZFHDXML));
		zfhdxml = new ZFHDXML();
    }

    public void Save()
	{
		string secFileName = "progress.zfhd";
        string secKey = "5mlns";
        string secKey1 = "USD";
        secKey += secKey1;

        // The same bytes serve as both Key and IV, and Load builds them the same way; changing the
        // strings in only one method makes existing files undecryptable.
        DESCryptoServiceProvider des = new DESCryptoServiceProvider();
        des.Key = Encoding.ASCII.GetBytes(secKey);
        des.IV = Encoding.ASCII.GetBytes(secKey);

        ICryptoTransform trans = des.CreateEncryptor();

        if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer)
        {
            // FileMode.Create truncates any existing save, so the new contents fully replace the
            // old ones.
            using (FileStream stream = new FileStream(Application.dataPath + "/" + secFileName, FileMode.Create, FileAccess.Write))
            {
                // The CryptoStream is disposed inside the FileStream's using block, which writes
                // the final padded block before the file closes; reversing the nesting would leave
                // a truncated file.
                using (CryptoStream cryptoStream = new CryptoStream(stream, trans, CryptoStreamMode.Write))
                {
                    xml.Serialize(cryptoStream, zfhdxml);
                }
            }
		} else
		{
            using (FileStream stream = new FileStream(Application.persistentDataPath + "/" + secFileName, FileMode.Create, FileAccess.Write))
            {
                using (CryptoStream cryptoStream = new CryptoStream(stream, trans, CryptoStreamMode.Write))
                {
                    xml.Serialize(cryptoStream, zfhdxml);
                }
            }
        }
    }

    public void Load()
    {
        string secFileName = "progress.zfhd";
        string secKey = "5mlns";
        string secKey1 = "USD";
        secKey += secKey1;

        DESCryptoServiceProvider des = new DESCryptoServiceProvider();
        des.Key = Encoding.ASCII.GetBytes(secKey);
        des.IV = Encoding.ASCII.GetBytes(secKey);

        ICryptoTransform trans = des.CreateDecryptor();

        // This branch must choose the same folder as Save, or a saved file will never be found
        // here.
        if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer)
        {
            if (File.Exists(Application.dataPath + "/" + secFileName))
            {
                using (FileStream stream = new FileStream(Application.dataPath + "/" + secFileName, FileMode.Open, FileAccess.Read))
                {
                    using (CryptoStream cryptoStream = new CryptoStream(stream, trans, CryptoStreamMode.Read))
                    {
                        zfhdxml = xml.Deserialize(cryptoStream) as ZFHDXML;
                    }
                }
            } else
            {
                ReloadData();
            }
        }
        else
        {
            if (File.Exists(Application.persistentDataPath + "/" + secFileName))
            {
                using (FileStream stream = new FileStream(Application.persistentDataPath + "/" + secFileName, FileMode.Open, FileAccess.Read))
                {
                    using (CryptoStream cryptoStream = new CryptoStream(stream, trans, CryptoStreamMode.Read))
                    {
                        zfhdxml = xml.Deserialize(cryptoStream) as ZFHDXML;
                    }
                }
            }
            else
            {
                ReloadData();
            }
        }
    }
	
	public void ReloadData()
	{
		// Only this reset sets firstRun; GameOverData leaves it unchanged.
		firstRun = true;
		zfhdxml = new ZFHDXML();

		zfhdxml.noads = false;

		zfhdxml.ach1complete = false;
		zfhdxml.ach2complete = false;
		zfhdxml.ach3complete = false;
		zfhdxml.ach4complete = false;
        zfhdxml.ach5complete = false;

		zfhdxml.ach1sent = false;
		zfhdxml.ach2sent = false;
		zfhdxml.ach3sent = false;
		zfhdxml.ach4sent = false;
        zfhdxml.ach5sent = false;

        zfhdxml.isDay = true;
		// Fields not assigned here, such as killed, totals, highscore, beds and tools, keep their
		// default values from the fresh object.
		zfhdxml.actions = 1;
		zfhdxml.day = 1;

		zfhdxml.raidmaxtime = 6;

	    zfhdxml.pinsType = PinsHD.PinsType.Short;
		zfhdxml.pinsHealth = 600;
		zfhdxml.blocksType = BlocksHD.BlocksType.Wood;
		zfhdxml.blocksHealth = 600;

		zfhdxml.bullets = 200;
        zfhdxml.food = 10;
        zfhdxml.water = 10;
        zfhdxml.wood = 10;
        zfhdxml.stone = 10;
        zfhdxml.metal = 10;
        zfhdxml.medkits = 10;

		zfhdxml.player = new People();
		zfhdxml.people = new List<People>();
		zfhdxml.guns = new List<Guns>();

		// Save followed by Load round-trips the data, so zfhdxml ends up as the deserialized copy
		// of what was just written.
		Save();
        Load();

    } 
	
	public void GameOverData()
	{ 
		// Resets per-run values to the same starting amounts as ReloadData. noads, achievement
		// flags, totals, highscore and newhighscore carry over. Unlike ReloadData, this does not
		// call Load afterwards.
		zfhdxml.isDay = true;
		zfhdxml.killed = 0;
		zfhdxml.dead = 0;
		zfhdxml.actions = 1;
		zfhdxml.day = 1;

		zfhdxml.raidmaxtime = 6;

	    zfhdxml.pinsType = PinsHD.PinsType.Short;
		zfhdxml.pinsHealth = 600;
		zfhdxml.blocksType = BlocksHD.BlocksType.Wood;
		zfhdxml.blocksHealth = 600;

		zfhdxml.bullets = 200;
		zfhdxml.food = 10;
		zfhdxml.water = 10;
		zfhdxml.wood = 10;
		zfhdxml.stone = 10;
		zfhdxml.metal = 10;
		zfhdxml.medkits = 10;

		zfhdxml.beds = 0;
		zfhdxml.tools = 0;
		zfhdxml.traps = 0;
		zfhdxml.filters = 0;
		zfhdxml.raidmedkits = 0;
        zfhdxml.raidbullets = 0;

        zfhdxml.player = new People();
		zfhdxml.people = new List<People>();
		zfhdxml.guns = new List<Guns>();
		Save();
	} 
}

/// <summary>
/// Maps an outer key to an inner dictionary, so a value is addressed by two keys.
/// </summary>
public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1, Dictionary<T2, T3>>
{
	/// <summary>
	/// The getter creates the inner dictionary on a miss, so on an empty map d[a][b] = v adds an
	/// empty dictionary for a and then stores v under b. Because this uses new rather than
	/// override, code holding a plain Dictionary reference still gets the base indexer, which
	/// throws on a missing key.
	/// </summary>
	public new Dictionary<T2, T3> this[T1 key]
	{
		get
		{
			if (!base.ContainsKey(key))
			{
				base.Add(key, new Dictionary<T2, T3>());
			}
			Dictionary<T2, T3> temp;
			base.TryGetValue(key, out temp);
			return temp;
		}
	}

	/// <summary>
	/// Unlike the indexer, this lookup never adds entries. It returns false when key1 is absent and
	/// otherwise checks key2 in the inner dictionary.
	/// </summary>
	public bool ContainsKey(T1 key1, T2 key2)
	{
		Dictionary<T2, T3> temp;
		base.TryGetValue(key1, out temp);
		if (temp == null)
		{
			return false;
		}
		return temp.ContainsKey(key2);
	}
}
