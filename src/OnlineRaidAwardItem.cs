/*
 * UI row for a raid award; GunInfo passes its stored gunname and gunHP to the raid's GunInfoOpen.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnlineRaidAwardItem : MonoBehaviour
{
    public Image icon;
    public Text count;
    public Toggle check;

    public OnlineRaid raid;
    [HideInInspector]
    public string gunname;
    [HideInInspector]
    public int gunHP;
    public void GunInfo()
    {
        raid.GunInfoOpen(gunname, gunHP);
    }
}
