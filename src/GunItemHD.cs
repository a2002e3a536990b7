/*
 * Holds the labels and the two owner/index pairs for one gun entry; its button handler passes both
 * pairs to ui.SurvChangeGun.
 */
using UnityEngine;
using UnityEngine.UI;

public class GunItemHD : MonoBehaviour {

	public Text gunname;
	public Text gunlvl;
	public Text gunowner;
	[HideInInspector]
	public int index1, index2;
	[HideInInspector]
	public string owner1, owner2;
	public Button cgbutton;
	[HideInInspector]
	public UI ui;

	public void GunChangeButton() {
		ui.SurvChangeGun(owner1,owner2,index1,index2);
	}
}
