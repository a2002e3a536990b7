/*
 * Row in a gun list whose ChangeGun passes its gunIndex to the assigned OnlineHome.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnlineGunItem : MonoBehaviour
{
    public Image gunIcon;
    public Text gunName, gunOwner;

    [HideInInspector]
    public OnlineHome home;
    [HideInInspector]
    public int gunIndex;

    public void ChangeGun ()
    {
        home.ChangeGun(gunIndex);
    }
}
