/*
 * Keeps the game's save state and an offline score in two DES-encrypted JSON files. Awake picks
 * the file paths, so it must run before Load, Save, LoadScore or SaveScore. Load decrypts and
 * parses the save into the ZFHDJSON instance that GetZFHDJSON and SetZFHDJSON share. When no save
 * file exists, FirstRun fills in starting values, writes them and reads them back. Save serializes
 * the current instance with JsonUtility and encrypts it with the same key and IV, and the score
 * file follows the same pattern with its own key string.
 */
using System.Collections.Generic;
using UnityEngine;

using System.Xml.Serialization;

using System.IO;
using System.Security.Cryptography;
using System.Text;

using System.Globalization;

public class OnlineJSON : MonoBehaviour
{
    ZFHDJSON zfhdjson;

    private string filePath;
    /// <summary>
    /// On Android and iOS the persistent data folder is used and elsewhere the application data
    /// folder; scorefilePath is set here too, so the score methods also depend on Awake having run.
    /// </summary>
    private void Awake()
    {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            filePath = Application.persistentDataPath + "/zfhd.data";
            scorefilePath = Application.persistentDataPath + "/res.data";
        }
        else
        {
            filePath = Application.dataPath + "/zfhd.data";
            scorefilePath = Application.dataPath + "/res.data";
        }
    }
    public void Load()
    {
        // Starts from a fresh object so FirstRun can write into it when no save exists; a
        // successful read replaces it entirely.
        zfhdjson = new ZFHDJSON();

        if (File.Exists(filePath))
        {
            string strKeyIV = "SAVE_KEY";

            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            // One ASCII string supplies both key and IV, so it must stay 8 characters for DES, and
            // Save must use the identical string or this decryptor cannot read its output.
            des.Key = Encoding.ASCII.GetBytes(strKeyIV);
            des.IV = Encoding.ASCII.GetBytes(strKeyIV);

            ICryptoTransform encTransform = des.CreateDecryptor();

            using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                using (var cryptStream = new CryptoStream(fileStream, encTransform, CryptoStreamMode.Read))
                {
                    using (var reader = new StreamReader(cryptStream))
                    {
                        string content = reader.ReadToEnd();

                        // Fields missing from the stored JSON keep their default values, so they
                        // load as zero, false or null.
                        zfhdjson = JsonUtility.FromJson<ZFHDJSON>(content);
                    }
                }
            }
        }
        else
        {
            // новая игра
            FirstRun();
        }
    }

    public void Save()
    {
        string strKeyIV = "SAVE_KEY";

        DESCryptoServiceProvider des = new DESCryptoServiceProvider();
        des.Key = Encoding.ASCII.GetBytes(strKeyIV);
        des.IV = Encoding.ASCII.GetBytes(strKeyIV);

        ICryptoTransform encTransform = des.CreateEncryptor();

        // FileMode.Create truncates any previous save; the nested usings dispose writer, then
        // crypto stream, then file, which flushes the final encrypted block before the file
        // closes.
        using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
        {
            using (var cryptStream = new CryptoStream(fileStream, encTransform, CryptoStreamMode.Write))
            {
                using (var writer = new StreamWriter(cryptStream))
                {
                    writer.Write(JsonUtility.ToJson(zfhdjson));
                }
            }
        }
    }

    /// <summary>
    /// Called only from Load when no save file exists, after Load created an empty ZFHDJSON; fields
    /// not set here, such as raid, kill and lost, stay at their defaults.
    /// </summary>
    private void FirstRun()
    {
        // данные базы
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
        zfhdjson.tls = 0;
        zfhdjson.trp = 0;
        zfhdjson.fltr = 0;
        zfhdjson.zgn = 0;
        zfhdjson.gen = 0;
        zfhdjson.rms = 1;

        // A fresh ZFHDJSON leaves these lists null, so they are created here; zmbs and fncs start
        // empty.
        zfhdjson.ppl = new List<OnlinePeople>();
        zfhdjson.guns = new List<OnlineGuns>();
        zfhdjson.zmbs = new List<OnlineZZ>();
        zfhdjson.fncs = new List<OnlineFences>();

        // The same ID names the starting person and the owner of the starting gun, which links the
        // two.
        string newid = OnlineHelpers.GenerateShortID();

        // для юзера
        zfhdjson.ppl.Add(new OnlinePeople
        {
            name = Names.GenerateName(),
            skin = Random.Range(0, 50),
            id = newid,
            posx = 5.7f.ToString("F3", CultureInfo.InvariantCulture.NumberFormat),
            posy = (-3.8f).ToString("F3", CultureInfo.InvariantCulture.NumberFormat),
            st = 0,
            hp = 0,
            lv = 0,
            lvl = 1,
            exp = 0f.ToString("F2", CultureInfo.InvariantCulture.NumberFormat)
        });

        zfhdjson.guns.Add(new OnlineGuns
        {
            gun = GunsData.GunType.Makarov,
            own = newid,
            hp = 100
        });

        // Writes the starting data to disk, then calls Load again, which now finds the file and
        // replaces zfhdjson with the decrypted copy, so memory and disk start out identical.
        Save();
        Load();
    }

    /// <summary>
    /// Root of the save file; JsonUtility writes its public fields, including the nested lists and
    /// the trader, as one JSON document.
    /// </summary>
    public class ZFHDJSON
    {
        public int day; // день

        public bool isd; // начат ли день

        public bool raid; // совершен ли налет
        public int blts; // патроны
        public int food; // еда
        public int wtr; // вода
        public int wood; // дерево
        public int stn; // камень
        public int mtl; // металл
        public int meds; // аптечки
        public int rdtm; // таймер игры
        public int car; // колеса
        public int safe; // сейф-замок
        public int dtl; // детали
        public bool rd2; // хитокс пройден или нет

        public int btl; // таймер битвы последующий

        public int bb; // показатель ез-шлагбаумы
        public int bm; // показатель ез-минометы

        public int tls; // инструменты
        public int trp; // ловушки
        public int fltr; // фильтры
        public int zgn; // зажигательные смеси
        public int gen; // генераторы

        public int rms; // комнаты

        public int kill; // сколько убито зомби
        public int lost; // сколько потеряно людей

        public int tic; // билетики для человека
        public int ticz; // билетики для зомби

        [SerializeField]
        public List<OnlinePeople> ppl;

        [SerializeField]
        public List<OnlineGuns> guns;

        [SerializeField]
        public List<OnlineZZ> zmbs;

        [SerializeField]
        public List<OnlineFences> fncs;

        public OnlineTrader trdr;
    }

    [System.Serializable]
    public class OnlinePeople
    {
        public string name; // имя человека

        public int skin;
        public string id;
        /// <summary>
        /// Coordinates and exp are kept as strings; FirstRun writes them with invariant culture,
        /// e.g. 5.7f as "5.700" and -3.8f as "-3.800", so the separator is a dot on any device
        /// locale.
        /// </summary>
        public string posx;
        public string posy;

        public int st; // состояние человека, тип
        public int hp; // здоровье человека
        public int lv; // на каком уровне человек
        public int lvl; // на каком этаже человек
        public string exp; // апгрейды

        public int btl; // таймер битвы
    }

    [System.Serializable]
    public class OnlineGuns
    {
        public GunsData.GunType gun; // тип оружия

        /// <summary>
        /// Holds the id of the OnlinePeople entry carrying this gun, as FirstRun sets for the
        /// starting Makarov.
        /// </summary>
        public string own;
        public int hp; // прочность оружия
    }

    [System.Serializable]
    public class OnlineZZ
    {
        public int skin;
        public string id;
        public string hp;
        public string exp;
        public int lvl;
    }

    [System.Serializable]
    public class OnlineFences
    {
        public string hp;
        public string dmg;
        public FenceType type;

        public string posx;
        public string posy;
    }

    /// <summary>
    /// JsonUtility stores enums as integers, so reordering or inserting members would change what
    /// existing saves decode to; Mina is 0 and Turret 8.
    /// </summary>
    [System.Serializable]
    public enum FenceType
    {
        Mina, //  0
        Provoloka,
        WoodWall,
        StoneWall,
        MetalWall,
        ZhbWall,
        ElectroWall,
        Koster,
        Turret //  8
    }


    /*
     * 
     * ТОРГОВЫЙ КОРАБЛЬ
     * 
     */

    [System.Serializable]
    public class OnlineTrader
    {
        public int blts; // патроны
        public int food; // еда
        public int wtr; // вода
        public int wood; // дерево
        public int stn; // камень
        public int mtl; // металл
        public int meds; // аптечки
        public int dtl; // детали

        public List<OnlineGuns> guns;
    }


    /*
     * 
     * УСТАРЕВШИЙ
     * для входа
     * 
     */

    [System.Serializable]
    public class OfflineUser
    {
        public string nick; // ник
        public string login; // емейл
        public string pass; // хеш
        public int country; // страна
    }

    public class OfflineUserList
    {
        public List<OfflineUser> users;
    }

    [System.Serializable]
    public class OnlineUser
    {
        public string nick; // ник
        public int cntr; // страна
        public string indx;
        public int sc; // рекорд лучшее количество убиства зомби
    }

    public class OfflineScore
    {
        public int score;
        public bool highscore;
    }


    // общедоступное для скриптов место

    // 1. ZFHDJSON
    public ZFHDJSON GetZFHDJSON()
    {
        // Returns the live instance rather than a copy, so callers changing it change what the
        // next Save writes.
        return zfhdjson;
    }
    public void SetZFHDJSON(ZFHDJSON newjson)
    {
        zfhdjson = newjson;
    }




    /*
     * ДЛЯ СОХРАНЕНИЯ ОФФЛАЙН РЕКОРДА В ФАЙЛ
     */

    public OfflineScore offscore;

    private string scorefilePath;

    /// <summary>
    /// Uses the same decrypt-and-parse path as Load, with the score file and its own key string; a
    /// fresh OfflineScore has score 0 and highscore false.
    /// </summary>
    public void LoadScore()
    {
        offscore = new OfflineScore();

        if (File.Exists(scorefilePath))
        {
            string strKeyIV = "SCOR_KEY";

            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            des.Key = Encoding.ASCII.GetBytes(strKeyIV);
            des.IV = Encoding.ASCII.GetBytes(strKeyIV);

            ICryptoTransform encTransform = des.CreateDecryptor();

            using (var fileStream = new FileStream(scorefilePath, FileMode.Open, FileAccess.Read))
            {
                using (var cryptStream = new CryptoStream(fileStream, encTransform, CryptoStreamMode.Read))
                {
                    using (var reader = new StreamReader(cryptStream))
                    {
                        string content = reader.ReadToEnd();

                        offscore = JsonUtility.FromJson<OfflineScore>(content);
                    }
                }
            }
        }
        else
        {
            // Writes the just-created default score and then reloads it, so the file exists from
            // now on and offscore comes from disk.
            SaveScore();
            LoadScore();
        }
    }

    public void SaveScore()
    {
        string strKeyIV = "SCOR_KEY";

        DESCryptoServiceProvider des = new DESCryptoServiceProvider();
        des.Key = Encoding.ASCII.GetBytes(strKeyIV);
        des.IV = Encoding.ASCII.GetBytes(strKeyIV);

        ICryptoTransform encTransform = des.CreateEncryptor();

        using (var fileStream = new FileStream(scorefilePath, FileMode.Create, FileAccess.Write))
        {
            using (var cryptStream = new CryptoStream(fileStream, encTransform, CryptoStreamMode.Write))
            {
                using (var writer = new StreamWriter(cryptStream))
                {
                    writer.Write(JsonUtility.ToJson(offscore));
                }
            }
        }
    }
}
