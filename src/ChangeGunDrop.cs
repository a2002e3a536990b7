/*
 * On start, if the dropdown shows option 7, the toggle is made non-interactable when the gun entry
 * at this object's sibling index minus one has any owner.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeGunDrop : MonoBehaviour {
	public Dropdown ourDrop;
	public Toggle toggle;
	public XML xml;
	void Start () {
		if (ourDrop.value == 7) {
			if (xml.zfhdxml.guns [this.transform.GetSiblingIndex () - 1].Owner != "") {
				toggle.interactable = false;
			}
		}
	}
}
