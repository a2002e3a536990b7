/*
 * Every two seconds, while checkon is set, counts objects tagged Enemy and Surv. If either count
 * is zero, calls RunAway on the RaidHD component of this same object.
 */
using UnityEngine;

public class RoomCheck : MonoBehaviour
{

    public bool checkon;
    private float timetocheck;
    private GameObject[] enemies;
    private GameObject[] survs;

	void Start ()
    {
		
	}
	
	void Update ()
    {
        if (Time.time > timetocheck)
        {
            // The next check time is set before the checkon test, so the two-second cadence
            // continues while checking is off.
            timetocheck = Time.time + 2;
            if (checkon)
            {
                //Выходим, если в комнате нет врагов
                enemies = GameObject.FindGameObjectsWithTag("Enemy");
                survs = GameObject.FindGameObjectsWithTag("Surv");
                if (enemies.Length == 0 || survs.Length == 0)
                {
                    // Needs a RaidHD on this GameObject; GetComponent returns null otherwise.
                    gameObject.GetComponent<RaidHD>().RunAway();
                }
            }
        }
	}
}
