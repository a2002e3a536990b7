using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Same fields as RaidItem1HD plus a toggle per row.
/// </summary>
public class RaidItem2HD : MonoBehaviour
{

    //Храним информацию о лутковом оружии в объекте #жесть
    public Text gunname;
    public Text gunlvl;
    public Text gunowner;
    public Toggle survcheck;
}
