/*
 * List entry for one survivor; ChangeGun forwards its survID to ui.SurvChangeGunOpen.
 */
using UnityEngine;
using UnityEngine.UI;

public class SurvItemHD : MonoBehaviour {

	public Image headicon;
	public Text survname;
	public Text gun;

	public UI ui;

	[HideInInspector]
	public string survID;

	public void ChangeGun(){
		ui.SurvChangeGunOpen (survID);
	}



}
