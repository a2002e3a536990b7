/*
 * Holds one lottery slot's icons, count label and rolled prize.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnlineLotteryItem : MonoBehaviour
{
    public Image gunIcon;
    public Image resIcon;
    public Text resCount;
    public string prize;
    public GunsData.GunType guntype;
}
