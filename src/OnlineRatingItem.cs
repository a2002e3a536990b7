/*
 * UI references for one rating row: background, flag, place, nick, rating.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnlineRatingItem : MonoBehaviour
{
    public Image BG, flag;
    public Text place, nick, rating;
}
