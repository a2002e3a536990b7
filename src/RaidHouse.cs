/*
 * Each house rolls a category once on Start and shows its icon, with the sprite chosen by kind and
 * the tint by the G/Y/R suffix. A click disables the button, swaps in a white cross icon and
 * passes the category to RaidHD.GoRaid.
 */
using UnityEngine;
using UnityEngine.UI;

public class RaidHouse : MonoBehaviour
{

    public RaidHD raidHD;
    public HouseType houseType;

    public Image icon;
    public Button button;

    void Start()
    {
        // Random.value is at least 0.3 about 70% of the time. Random.Range with ints excludes the
        // upper bound, so this branch yields only 0–2, the three Unknown values. Guns and People
        // houses can come only from the other branch, which yields 0–8.
        if (Random.value >= 0.3f)
        {
            houseType = (HouseType)Random.Range(0, 3);
        }
        else
        {
            houseType = (HouseType)Random.Range(0, 9);
        }
        // Suffix G, Y, R maps to a green, yellow or red tint on the sprite chosen by the prefix.
        switch (houseType)
        {
            case HouseType.UnknownG:
                icon.sprite = raidHD.unknownIcon;
                icon.color = Color.green;
                break;
            case HouseType.UnknownY:
                icon.sprite = raidHD.unknownIcon;
                icon.color = Color.yellow;
                break;
            case HouseType.UnknownR:
                icon.sprite = raidHD.unknownIcon;
                icon.color = Color.red;
                break;
            case HouseType.GunsG:
                icon.sprite = raidHD.gunsIcon;
                icon.color = Color.green;
                break;
            case HouseType.GunsY:
                icon.sprite = raidHD.gunsIcon;
                icon.color = Color.yellow;
                break;
            case HouseType.GunsR:
                icon.sprite = raidHD.gunsIcon;
                icon.color = Color.red;
                break;
            case HouseType.PeopleG:
                icon.sprite = raidHD.peopleIcon;
                icon.color = Color.green;
                break;
            case HouseType.PeopleY:
                icon.sprite = raidHD.peopleIcon;
                icon.color = Color.yellow;
                break;
            case HouseType.PeopleR:
                icon.sprite = raidHD.peopleIcon;
                icon.color = Color.red;
                break;
        }
    }

    public void InDaHouse()
    {
        // The button is disabled first so a second click cannot start another raid on the same
        // house.
        button.enabled = false;
        icon.sprite = raidHD.crossIcon;
        icon.color = Color.white;
        raidHD.GoRaid(houseType);
    }

    /// <summary>
    /// Order matters: Start relies on the three Unknown values being 0–2, and on nine values in
    /// all.
    /// </summary>
    public enum HouseType
    {
        UnknownG,
        UnknownY,
        UnknownR,
        GunsG,
        GunsY,
        GunsR,
        PeopleG,
        PeopleY,
        PeopleR
    }
}
