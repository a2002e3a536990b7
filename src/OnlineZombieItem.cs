using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A captured zombie in the pens list or in the feeding list; the feeding list reads zcheck.
/// </summary>
public class OnlineZombieItem : MonoBehaviour
{
    public Image zhead;
    public Slider zhealth;
    public Text zlvl;
    public Toggle zcheck;

    [HideInInspector]
    public OnlineHome home;
    [HideInInspector]
    public string zombieID;

    public void OpenZombieFeed()
    {
        home.OpenZombieFeed(zombieID);
    }
}
