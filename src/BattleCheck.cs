/*
 * Every two seconds, while checkon is set, counts living enemies and survivors in the scene and
 * reports win, lose or draw to battleHD.
 */
using UnityEngine;

public class BattleCheck : MonoBehaviour {
	public bool checkon;
	public BattleHD battleHD;

	private float timetocheck;
	private EnemyControllerBattleHD[] enemies;
	private SurvControllerBattleHD[] survs;
	private int aliveEnemies;
	private int aliveSurvs;

	void Update () {
		if (Time.time > timetocheck) {
			timetocheck = Time.time + 2f;
			if (checkon) {
				aliveEnemies = 0;
				aliveSurvs = 0;
				EnemyControllerBattleHD[] enemies = FindObjectsOfType<EnemyControllerBattleHD> ();
				SurvControllerBattleHD[] survs = FindObjectsOfType<SurvControllerBattleHD> ();
				for (int i = 0; i < enemies.Length; i++) {
					if (!enemies [i].dead)
						aliveEnemies++;
				}
				for (int i = 0; i < survs.Length; i++) {
					if (!survs [i].dead)
						aliveSurvs++;
				}
				if (aliveEnemies == 0) {
					battleHD.ShowResults ("win");
				}
				if (aliveSurvs == 0) {
					battleHD.ShowResults ("lose");
				}
				// A draw is reported when both the raid and the enemies have zero bullets, tested
				// separately from win and lose.
				if (battleHD.xml.zfhdxml.raidbullets == 0 && battleHD.enemybullets == 0) {
					battleHD.ShowResults ("draw");
				}
			}
		}
	}
}
