/*
 * Asset holding sprite arrays for zombie heads, bodies, arms and legs.
 */
using UnityEngine;
[CreateAssetMenu(fileName = "ZombieData", menuName = "ZombieData")]
public class ZombieData : ScriptableObject
{
    public Sprite[] arm1;
    public Sprite[] arm2;
    public Sprite[] leg1;
    public Sprite[] leg2;
    public Sprite[] head;
    public Sprite[] body;
}
