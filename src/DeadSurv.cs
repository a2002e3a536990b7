/*
 * Holds a dead survivor's name, info and picture; SurvOK destroys the whole object.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeadSurv : MonoBehaviour {

	public Text deadname;
	public Text deadinfo;
	public Image deadpic;

	public void SurvOK() {
		Destroy(this.gameObject);
	}
}
