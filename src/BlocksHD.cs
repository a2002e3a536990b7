/*
 * Tracks a barrier's health and shows three sprites that switch to more damaged art as health
 * drops. Thresholds at 400 and 200 are multiplied by the material factor: 1 for wood, 2 for stone,
 * 3 for iron. TakeDamage only lowers curhealth and plays a sound, while Update polls the value
 * each frame to swap sprites. At zero, Update records blocksHealth 0 in the save data and
 * deactivates the object a few frames later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BlocksHD : MonoBehaviour {

	public enum BlocksType {Wood,Stone,Iron}
	public BlocksType blocksType;
	public float curhealth = 600;
	private float lasthealth;
	private int koeff;
	private Sprite[] blocksSprite = new Sprite[3];
	public SpriteRenderer block1;
	public SpriteRenderer block2;
	public SpriteRenderer block3;
	public Sprite[] blocksWood;
	public Sprite[] blocksStone;
	public Sprite[] blocksIron;
	public AudioSource sound;
	public AudioClip[] hitClips;
	public XML xml;

	/// <summary>
	/// Picks the starting look from current health. For stone (factor 2) with 500 health, 500/400 =
	/// 1.25, which gives state 1.
	/// </summary>
	void OnEnable() {
		lasthealth = curhealth;
		switch (blocksType) {
			case BlocksType.Wood: {koeff = 1; blocksSprite = blocksWood; break; } 
			case BlocksType.Stone: {koeff = 2; blocksSprite = blocksStone; break; } 
			case BlocksType.Iron: {koeff = 3; blocksSprite = blocksIron; break; }
		}
		if ((curhealth/(200*koeff))<1) {BlockState(2);}
		else if ((curhealth/(200*koeff))<2) {BlockState(1);}
		else {BlockState(0);}
	}

	/// <summary>
	/// A sprite change happens only when health falls across a threshold since the last change, and
	/// lasthealth records the health at that change.
	/// </summary>
	void Update () {
		if (curhealth <= 0) {
			xml.zfhdxml.blocksHealth=0;
			StartCoroutine(Disabler());
		} else if (curhealth < lasthealth && lasthealth >= 400*koeff && curhealth < 400*koeff && curhealth >= 200*koeff) {
			lasthealth = curhealth;
			BlockState(1);
		} else if (curhealth < lasthealth && lasthealth >= 200*koeff && curhealth < 200*koeff) {
			lasthealth = curhealth;
			BlockState(2);
		}
	}

	public void TakeDamage (int damageHit) {
		// A new hit sound starts only if none is playing, so rapid hits do not stack clips.
		if (!sound.isPlaying) {
			sound.PlayOneShot(hitClips[UnityEngine.Random.Range(0,hitClips.Length)]);
		}
		this.curhealth -= damageHit;
	}

	private void BlockState(int state) {
		block1.sprite = blocksSprite[state];
		block2.sprite = blocksSprite[state];
		block3.sprite = blocksSprite[state];
	}

	IEnumerator Disabler() {
		// The collider is moved 10 units down at once, but the object stays active for six more
		// end-of-frame waits before it is deactivated.
		GetComponent<BoxCollider2D>().offset = new Vector2(0,-10f);
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		gameObject.SetActive(false);
	}
}
