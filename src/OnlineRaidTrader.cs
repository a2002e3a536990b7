/*
 * Button handlers that forward trade and gunner opening to the raid.
 */
using UnityEngine;

public class OnlineRaidTrader : MonoBehaviour
{
    public OnlineRaid raid;
    public void OpenTrade()
    {
        raid.ChangeOpen();
    }
    public void OpenGunner()
    {
        raid.OpenGunner();
    }
}
