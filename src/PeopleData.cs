/*
 * Sprite arrays per body part; controllers pick arms by Body and legs by Legs.
 */
using UnityEngine;
[CreateAssetMenu(fileName = "PeopleData", menuName = "PeopleData")]
public class PeopleData : ScriptableObject
{
    public Sprite[] arm1;
    public Sprite[] arm2;
    public Sprite[] leg1;
    public Sprite[] leg2;
    public Sprite[] head;
    public Sprite[] body;
}
