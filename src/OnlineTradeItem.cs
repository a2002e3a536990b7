using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of a trade list, at home or at the raid's trader. itemType is set on the resource
/// prefabs ("Bullets", "Food", ...) and to the gun's name on gun rows; currentCount is what the
/// player picked, from 0 to maxCount.
/// </summary>
public class OnlineTradeItem : MonoBehaviour
{
    public string itemType;
    public Text count;
    public Text itemName;

    [HideInInspector]
    public OnlineHome home;
    [HideInInspector]
    public OnlineRaid raid;
    [HideInInspector]
    public int maxCount;
    [HideInInspector]
    public int itemHP;
    [HideInInspector]
    public int currentCount;

    void Start()
    {
        // A gun row names the gun with its condition; resource rows keep their own label.
        if (Helpers.GetGunName(Helpers.GetGunType(itemType)) == itemType)
        {
            itemName.text = itemType + " (<color=" + OnlineHelpers.GunHPColor(itemHP) + ">" + Mathf.Clamp(itemHP, 0, 100) + "%</color>)";
        }
        ShowCount();
    }

    public void Plus()
    {
        SetCount(currentCount + 1);
    }

    public void Minus()
    {
        SetCount(currentCount - 1);
    }

    public void Plus10()
    {
        SetCount(currentCount + 10);
    }

    public void Minus10()
    {
        SetCount(currentCount - 10);
    }

    public void GunInfo()
    {
        if (home != null)
        {
            home.GunInfoOpen(itemType, itemHP);
        }
        else
        {
            raid.GunInfoOpen(itemType, itemHP);
        }
    }

    private void SetCount(int newCount)
    {
        currentCount = Mathf.Clamp(newCount, 0, maxCount);
        ShowCount();
        if (home != null)
        {
            home.CalculateChange();
        }
        else
        {
            raid.CalculateChange();
        }
    }

    private void ShowCount()
    {
        count.text = currentCount + "/" + maxCount;
    }
}
