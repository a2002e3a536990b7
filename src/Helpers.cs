/*
 * Static helpers that build a random 32-character hex identifier and convert between gun display
 * names and GunsData.GunType values. The two conversion switches mirror each other over the same
 * nineteen pairs, so a name from GetGunName converts back to the same type in GetGunType. No state
 * is shared: each method uses only its argument or Unity's random generator.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class Helpers : MonoBehaviour {



    /// <summary>
    /// Builds the ID from 16 random bytes, each written as two uppercase hex digits, so the result
    /// is always 32 characters long.
    /// </summary>
    public static string GenerateUniqueID()
    {
        string uniqueID = "";
        byte[] result = new byte[16];


        // Create a random number and append its hex equivilant
        for (int i = 0; i < 16; i++)
        {
            // Unity's integer Range excludes its upper bound, so each value falls between 0 and
            // 255 and fits in a byte without wrapping.
            result[i] = (byte)UnityEngine.Random.Range(0, 256);
            // The "X" format drops leading zeros, so PadLeft keeps every byte at two digits: 10
            // formats as "A" and becomes "0A", which keeps the total length fixed.
            uniqueID += result[i].ToString("X").PadLeft(2, '0');
        }



        return uniqueID;
    }

    public static GunsData.GunType GetGunType(string gunName)
    {
        // Any name not listed below returns this AK47 start value, because the switch has no
        // default case.
        GunsData.GunType type = GunsData.GunType.AK47;

        // Matching is exact and case-sensitive, so "ak-47", "AK47" or "Glock " with a trailing
        // space all fall through and get AK47.
        switch(gunName)
        {
            case "AK-47":
                type = GunsData.GunType.AK47;
                break;
            case "Desert Eagle":
                type = GunsData.GunType.DE;
                break;
            case "Dragunov":
                type = GunsData.GunType.Dragunov;
                break;
            case "Glock":
                type = GunsData.GunType.Glock;
                break;
            case "Ingram":
                type = GunsData.GunType.Ingram;
                break;
            case "Ithaca":
                type = GunsData.GunType.Ithaca;
                break;
            case "M16":
                type = GunsData.GunType.M16;
                break;
            case "M21":
                type = GunsData.GunType.M21;
                break;
            case "Makarov":
                type = GunsData.GunType.Makarov;
                break;
            case "Mossberg":
                type = GunsData.GunType.Mossberg;
                break;
            case "MP5":
                type = GunsData.GunType.MP5;
                break;
            case "Remington":
                type = GunsData.GunType.Remington;
                break;
            case "Winchester":
                type = GunsData.GunType.Winchester;
                break;
            case "AKS-74":
                type = GunsData.GunType.AKS74;
                break;
            case "Zastava":
                type = GunsData.GunType.Zastava;
                break;
            case "Colt":
                type = GunsData.GunType.Colt;
                break;
			case "Sig Sauer":
				type = GunsData.GunType.SigSauer;
				break;
			case "Mosin":
				type = GunsData.GunType.Mosin;
				break;
			case "Tokarev":
				type = GunsData.GunType.Tokarev;
				break;

        }


        return type;
    }


    public static string GetGunName(GunsData.GunType type)
    {
        // A type with no case below returns this empty string.
        string gunName = "";

        // Each case mirrors one in GetGunType, so a display name must be changed in both switches
        // for the round trip to keep giving back the same type.
        switch (type)
        {
            case GunsData.GunType.AK47:
                gunName = "AK-47";
                break;
            case GunsData.GunType.DE:
                gunName = "Desert Eagle";
                break;
            case GunsData.GunType.Dragunov:
                gunName = "Dragunov";
                break;
            case GunsData.GunType.Glock:
                gunName = "Glock";
                break;
            case GunsData.GunType.Ingram:
                gunName = "Ingram";
                break;
            case GunsData.GunType.Ithaca:
                gunName = "Ithaca";
                break;
            case GunsData.GunType.M16:
                gunName = "M16";
                break;
            case GunsData.GunType.M21:
                gunName = "M21";
                break;
            case GunsData.GunType.Makarov:
                gunName = "Makarov";
                break;
            case GunsData.GunType.Mossberg:
                gunName = "Mossberg";
                break;
            case GunsData.GunType.MP5:
                gunName = "MP5";
                break;
            case GunsData.GunType.Remington:
                gunName = "Remington";
                break;
            case GunsData.GunType.Winchester:
                gunName = "Winchester";
                break;
            case GunsData.GunType.AKS74:
                gunName = "AKS-74";
                break;
            case GunsData.GunType.Zastava:
                gunName = "Zastava";
                break;
            case GunsData.GunType.Colt:
                gunName = "Colt";
                break;
		case GunsData.GunType.SigSauer:
				gunName = "Sig Sauer";
				break;
			case GunsData.GunType.Mosin:
				gunName = "Mosin";
				break;
		case GunsData.GunType.Tokarev:
				gunName = "Tokarev";
				break;  

        }


        return gunName;
    }
}
