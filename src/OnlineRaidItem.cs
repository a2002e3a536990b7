/*
 * UI references for one raid person row: head, gun, names, toggle.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnlineRaidItem : MonoBehaviour
{
    public Image peopleHead, gunPic;
    public Text peopleName, gunName;
    public Toggle check;
}
