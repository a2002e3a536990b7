using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A zombie pen of the base. Each time it is turned on it rebuilds its zombies from the base's
/// list: pen i holds the captured zombies from i * 20, 20 a pen, each walking between the pen's
/// bounds in its own skin.
/// </summary>
public class OnlineZagon : MonoBehaviour
{
    public OnlineHome home;
    public GameObject zombiePrefab;
    public float leftBound;
    public float rightBound;

    private List<GameObject> shown = new List<GameObject>();

    private void OnEnable()
    {
        foreach (GameObject zombie in shown)
        {
            Destroy(zombie);
        }
        shown.Clear();

        OnlineJSON.ZFHDJSON zfhdjson = home.GetZFHDJSON();
        int first = System.Array.IndexOf(home.zagons, gameObject) * 20;
        for (int i = first; i < zfhdjson.zmbs.Count && i < first + 20; i++)
        {
            Vector3 place = new Vector3(Random.Range(leftBound, rightBound), transform.position.y, transform.position.z);
            ZagonZombie zombie = Instantiate(zombiePrefab, place, Quaternion.identity, transform).GetComponent<ZagonZombie>();
            int skin = zfhdjson.zmbs[i].skin;
            zombie.head.sprite = home.zombieData.head[skin];
            zombie.body.sprite = home.zombieData.body[skin];
            zombie.arm1.sprite = home.zombieData.arm1[skin];
            zombie.arm2.sprite = home.zombieData.arm2[skin];
            zombie.leg1.sprite = home.zombieData.leg1[skin];
            zombie.leg2.sprite = home.zombieData.leg2[skin];
            zombie.leftBound = leftBound;
            zombie.rightBound = rightBound;
            shown.Add(zombie.gameObject);
        }
    }
}
