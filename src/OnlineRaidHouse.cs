/*
 * A clickable house on the raid map. InDaHouse routes a click by its flags: isCatch goes to
 * CatchZombies, otherwise isOnline picks ShowOnlineHouse or ShowHouse with isMilitary.
 * DisableEvent turns the button off and marks the house.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnlineRaidHouse : MonoBehaviour
{
    public OnlineRaid raid;
    public bool isOnline, isCatch, isMilitary;
    public int houseID;
    public Image icon;
    public Image flag;
    public Button button;
    public Text people;
    public void InDaHouse()
    {
        // isCatch is checked first, so it wins over isOnline.
        if(!isCatch)
        {
            if(!isOnline)
            {
                raid.ShowHouse(houseID, isMilitary);
            }
            else
            {
                raid.ShowOnlineHouse(houseID);
            }
        }
        else
        {
            raid.CatchZombies(houseID);
        }
    }
    public void DisableEvent()
    {
        button.enabled = false;
        // Online houses reveal their icon; other houses get the raid's cross sprite.
        if (isOnline)
        {
            icon.gameObject.SetActive(true);
        }
        else
        {
            icon.sprite = raid.crossIcon;
        }
    }
}
