/*
 * Runs the game at triple speed and spawns zombie prefabs at the left edge, each on one of three
 * lanes, until zcount reaches zmax.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Promo : MonoBehaviour {
	public ZombieData zombieData;
	public int zmax;
	public float delay = 0.2f;
	public GameObject[] zombiePrefabs;

	private int zcount;
	private bool isSpawning = true;
	
	void Start () {
		Time.timeScale = 3f;
	}

	void Update () {
		if (isSpawning) {
			// Each frame before zmax is reached, SpawnEnemy is scheduled after delay seconds;
			// every spawn calls CancelInvoke to clear pending calls.
			if (zcount != zmax) {
				InvokeRepeating ("SpawnEnemy", delay, 10f);
			}
			else {
				isSpawning = false;
			}
		}
	}

	void SpawnEnemy() {
		Vector3 myPos = new Vector3 ();
		// rnd picks both lane height and prefab, so zombiePrefabs needs three entries.
		int rnd = Random.Range (0, 3);
		myPos.x = -12f;
		switch (rnd) {
		case 0:
			myPos.y = Random.Range (-3.61f, -3.75f);
			break;
		case 1:
			myPos.y = Random.Range (-3.85f, -3.99f);
			break;
		case 2:
			myPos.y = Random.Range (-4.14f, -4.28f);
			break;
		}
		GameObject myEnemy = Instantiate (zombiePrefabs [rnd], myPos, Quaternion.identity) as GameObject;
		myEnemy.GetComponent<PromoController> ().promo = this;
		zcount++;
		CancelInvoke ();
	}
}
