using System.Globalization;
using UnityEngine;

/// <summary>
/// Rules shared by the base, the raid, the battle and the bots generator: ids, number parsing of
/// the saves, experience levels, fence strength, gun condition colours and trade prices.
/// </summary>
public static class OnlineHelpers
{
    private const string idChars = "abcdefghijklmnopqrstuvwxyz0123456789";

    /// <summary>
    /// Eight random lower-case letters and digits: never empty, and long enough to serve as a
    /// password.
    /// </summary>
    public static string GenerateShortID()
    {
        char[] id = new char[8];
        for (int i = 0; i < id.Length; i++)
        {
            id[i] = idChars[Random.Range(0, idChars.Length)];
        }
        return new string(id);
    }

    /// <summary>
    /// Reads the invariant-culture numbers the saves write ("F1", "F2", "F3"); an empty or broken
    /// value reads as 0.
    /// </summary>
    public static float MakeFloat(string value)
    {
        float result;
        if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
        {
            return result;
        }
        return 0f;
    }

    /// <summary>
    /// Experience at which level + 1 begins: level 1 runs from 0 to GetExp(1), level n from
    /// GetExp(n - 1) to GetExp(n).
    /// </summary>
    public static float GetExp(int level)
    {
        if (level <= 0)
        {
            return 0f;
        }
        return 50f * level * (level + 1);
    }

    /// <summary>
    /// The level that an amount of experience gives: GetExp(n - 1) &lt;= exp &lt; GetExp(n) is level n.
    /// </summary>
    public static int GetLevel(float exp)
    {
        int level = 1;
        while (level < 1000 && exp >= GetExp(level))
        {
            level++;
        }
        return level;
    }

    public static float GetMaxHealth(OnlineJSON.FenceType type)
    {
        switch (type)
        {
            case OnlineJSON.FenceType.Mina:
                return 10f;
            case OnlineJSON.FenceType.Provoloka:
                return 100f;
            case OnlineJSON.FenceType.WoodWall:
                return 200f;
            case OnlineJSON.FenceType.StoneWall:
                return 400f;
            case OnlineJSON.FenceType.MetalWall:
                return 600f;
            case OnlineJSON.FenceType.ZhbWall:
                return 1000f;
            case OnlineJSON.FenceType.ElectroWall:
                return 300f;
            case OnlineJSON.FenceType.Koster:
                return 150f;
            case OnlineJSON.FenceType.Turret:
                return 250f;
        }
        return 100f;
    }

    /// <summary>
    /// What a fence does to a zombie that reaches it; plain walls only hold.
    /// </summary>
    public static float GetFenceDamage(OnlineJSON.FenceType type)
    {
        switch (type)
        {
            case OnlineJSON.FenceType.Mina:
                return 150f;
            case OnlineJSON.FenceType.Provoloka:
                return 5f;
            case OnlineJSON.FenceType.ElectroWall:
                return 10f;
            case OnlineJSON.FenceType.Koster:
                return 8f;
            case OnlineJSON.FenceType.Turret:
                return 20f;
        }
        return 0f;
    }

    /// <summary>
    /// A rich-text colour for a gun's condition: grey when broken (below 0), red when worn out,
    /// amber when used, green when good.
    /// </summary>
    public static string GunHPColor(int hp)
    {
        if (hp < 0)
        {
            return "#323232";
        }
        if (hp < 35)
        {
            return "#aa0000";
        }
        if (hp < 70)
        {
            return "#c88c00";
        }
        return "#006400";
    }

    /// <summary>
    /// The worth of one unit of an item in a deal: the trader's goods cost half as much again as
    /// ours, and a gun is worth its condition's share of its price (a tenth at the least).
    /// </summary>
    public static float Price(string itemType, bool traderSide, int itemHP)
    {
        float price;
        switch (itemType)
        {
            case "Bullets":
                price = 1f;
                break;
            case "Food":
            case "Water":
                price = 3f;
                break;
            case "Wood":
            case "Stone":
                price = 2f;
                break;
            case "Metal":
                price = 4f;
                break;
            case "Medkits":
                price = 10f;
                break;
            case "Details":
                price = 20f;
                break;
            default:
                price = GunPrice(Helpers.GetGunType(itemType)) * Mathf.Clamp(itemHP, 10, 100) / 100f;
                break;
        }
        if (traderSide)
        {
            price *= 1.5f;
        }
        return price;
    }

    private static float GunPrice(GunsData.GunType type)
    {
        switch (type)
        {
            case GunsData.GunType.Makarov:
            case GunsData.GunType.Tokarev:
                return 50f;
            case GunsData.GunType.Glock:
            case GunsData.GunType.Colt:
            case GunsData.GunType.SigSauer:
                return 70f;
            case GunsData.GunType.DE:
                return 100f;
            case GunsData.GunType.Ingram:
            case GunsData.GunType.MP5:
                return 130f;
            case GunsData.GunType.Ithaca:
            case GunsData.GunType.Mossberg:
            case GunsData.GunType.Remington:
            case GunsData.GunType.Winchester:
                return 160f;
            case GunsData.GunType.Mosin:
            case GunsData.GunType.Zastava:
                return 200f;
            case GunsData.GunType.AKS74:
            case GunsData.GunType.AK47:
            case GunsData.GunType.M16:
                return 240f;
            case GunsData.GunType.Dragunov:
            case GunsData.GunType.M21:
                return 300f;
        }
        return 100f;
    }
}
