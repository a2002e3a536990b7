/*
 * UI text slots for a gun's name, level and owner.
 */
using UnityEngine;
using UnityEngine.UI;

public class RaidItem1HD : MonoBehaviour
{
    public Text gunname;
    public Text gunlvl;
    public Text gunowner;
}
