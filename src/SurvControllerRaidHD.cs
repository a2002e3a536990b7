/*
 * Runs one survivor, or the player, during a raid. On enable it picks sprites from the shared
 * raidHD data, scales the gun spec's stats by lvl and turns on one animator layer. Each frame it
 * casts left for enemies on EnemyLayer, then fires, reloads or waits on the timeToFire timer.
 * Every shot or pellet hit takes one from the shared raidbullets count and calls LoadResources.
 * Lethal damage uses a medkit first; otherwise Die removes the person's record or, for the player,
 * calls GameOver.
 */
using UnityEngine;
using System;
using System.Collections;

public class SurvControllerRaidHD : MonoBehaviour {

	public RaidHD raidHD;

		public GunsData.GunType guntype;
		public int lvl;

		public Transform firePoint;


		public int peopleIndex;
		public string peopleID;

	public int Health;

	public Animator anim;

	public Light flashLight;

	public SpriteRenderer head;
	public SpriteRenderer body;
	public SpriteRenderer arm1;
	public SpriteRenderer arm2;
	public SpriteRenderer leg1;
	public SpriteRenderer leg2;
	public AudioSource sound;
	public AudioClip hitClip;
	AudioClip shootClip;
	AudioClip reloadClip;
	public SpriteRenderer gun;
	public SpriteRenderer gunclip;
	public bool isPlayer;

	float fireRate;
	float timeToFire;
	int damage;
	int clipsize;
	float distance;
	bool reload;
	int clip;
	bool dead;

	bool isShotgun;

	int mask;

	Vector3 rayPoint;

	void OnEnable () {
		mask = LayerMask.GetMask ("EnemyLayer");
		if (!isPlayer) {
			// Both arm sprites take the Body index rather than an index of their own.
			head.sprite = raidHD.peopleData.head [raidHD.xml.zfhdxml.people [peopleIndex].Head];
			body.sprite = raidHD.peopleData.body [raidHD.xml.zfhdxml.people [peopleIndex].Body];
			arm1.sprite = raidHD.peopleData.arm1 [raidHD.xml.zfhdxml.people [peopleIndex].Body];
			arm2.sprite = raidHD.peopleData.arm2 [raidHD.xml.zfhdxml.people [peopleIndex].Body];
			leg1.sprite = raidHD.peopleData.leg1 [raidHD.xml.zfhdxml.people [peopleIndex].Legs];
			leg2.sprite = raidHD.peopleData.leg2 [raidHD.xml.zfhdxml.people [peopleIndex].Legs];
		} else {
			head.sprite = raidHD.peopleData.head [raidHD.xml.zfhdxml.player.Head];
			body.sprite = raidHD.peopleData.body [raidHD.xml.zfhdxml.player.Body];
			arm1.sprite = raidHD.peopleData.arm1 [raidHD.xml.zfhdxml.player.Body];
			arm2.sprite = raidHD.peopleData.arm2 [raidHD.xml.zfhdxml.player.Body];
			leg1.sprite = raidHD.peopleData.leg1 [raidHD.xml.zfhdxml.player.Legs];
			leg2.sprite = raidHD.peopleData.leg2 [raidHD.xml.zfhdxml.player.Legs];
		}

		// Every later stat lookup reuses this index, so gunspecs needs an entry whose type equals
		// guntype.
		int gunIndex = raidHD.gunsData.gunspecs.FindIndex(x => x.type == guntype);

		gun.sprite = raidHD.gunsData.gunspecs [gunIndex].gunsprite;
		shootClip = raidHD.gunsData.gunspecs [gunIndex].shot;
		reloadClip = raidHD.gunsData.gunspecs [gunIndex].reload;

		// The reload clip stays as sound.clip so ReloadGun's sound.Play uses it, while shot and
		// hit sounds go through PlayOneShot; a reload ends once this clip stops playing.
		sound.clip = reloadClip;

		if (guntype == GunsData.GunType.Ithaca || guntype == GunsData.GunType.Mossberg || guntype == GunsData.GunType.Winchester) {
			isShotgun = true;
			gunclip.sprite = raidHD.gunsData.gunspecs [gunIndex].clipsprite;
			gunclip.gameObject.SetActive (true);
		} else {
			isShotgun = false;
			gunclip.gameObject.SetActive (false);
		}

		// Spec distance is divided by 50, then grows 5% for each level above 1 and is rounded:
		// distance 500 at lvl 3 gives 10 + 10*0.05*2 = 11.
		distance = Mathf.Round(raidHD.gunsData.gunspecs[gunIndex].distance/50f + raidHD.gunsData.gunspecs[gunIndex].distance/50f*0.05f*(lvl-1));

		// fireRate is the delay in seconds between shots and drops 5% per level: firerate 1.0 at
		// lvl 5 gives 1.0 - 0.2 = 0.8, before the floor below.
		fireRate =raidHD.gunsData.gunspecs[gunIndex].firerate - raidHD.gunsData.gunspecs[gunIndex].firerate * 0.05f * (lvl - 1);
		switch (guntype) {
		case GunsData.GunType.AK47:
		case GunsData.GunType.Ingram:
		case GunsData.GunType.M16:
		case GunsData.GunType.MP5:
		case GunsData.GunType.AKS74:
		case GunsData.GunType.Zastava:
			// Automatic types may go down to 0.1 s; every other type stops at 0.5 s.
			if (fireRate < 0.1f)
				fireRate = 0.1f;
			break;
		default:
			if (fireRate < 0.5f)
				fireRate = 0.5f;
			break;
		}


		// Each depth step gets ten sorting slots, and parts stack from arm2 up to head: z = 2
		// gives arm2 20, leg2 21, leg1 22, body 23, gun 24, gunclip 25, arm1 26, head 27.
		arm2.sortingOrder = Mathf.RoundToInt (transform.position.z) * 10;
		leg2.sortingOrder = arm2.sortingOrder + 1;
		leg1.sortingOrder = arm2.sortingOrder + 2;
		body.sortingOrder = arm2.sortingOrder + 3;
		gun.sortingOrder = body.sortingOrder + 1;
		gunclip.sortingOrder = body.sortingOrder + 2;
		arm1.sortingOrder = body.sortingOrder + 3;
		head.sortingOrder = body.sortingOrder + 4;

		// A type not listed below keeps 0, so the loop leaves layers 1 to 6 all at weight 0.
		int animIndex = 0;

		switch (guntype) {
		case GunsData.GunType.DE:
		case GunsData.GunType.Glock:
		case GunsData.GunType.Makarov:
		case GunsData.GunType.Colt:
		case GunsData.GunType.SigSauer:
			animIndex = 1;
			break;
		case GunsData.GunType.Ingram:
			animIndex = 2;
			break;
		case GunsData.GunType.Dragunov:
		case GunsData.GunType.M21:
		case GunsData.GunType.Remington:
		case GunsData.GunType.Mosin:
		case GunsData.GunType.Tokarev:
			// For these rifles the head moves down under the gun, clip and front arm.
			head.sortingOrder = body.sortingOrder + 1;
			gun.sortingOrder = body.sortingOrder + 2;
			gunclip.sortingOrder = body.sortingOrder + 3;
			arm1.sortingOrder = body.sortingOrder + 4;
			animIndex = 3;
			break;
		case GunsData.GunType.AK47:
			animIndex = 4;
			break;
		case GunsData.GunType.M16:
		case GunsData.GunType.MP5:
		case GunsData.GunType.AKS74:
		case GunsData.GunType.Zastava:
			animIndex = 5;
			break;
		case GunsData.GunType.Ithaca:
		case GunsData.GunType.Mossberg:
		case GunsData.GunType.Winchester:
			animIndex = 6;
			break;
		}

		// Layers 1 to 6 match animIndex values, and at most one of them gets weight 1.
		for (int i = 1; i < 7; i++) {
			if (i != animIndex)
				anim.SetLayerWeight (i, 0);
			else
				anim.SetLayerWeight (i, 1);
		}

		// Clip size and damage also gain 5% per level and are rounded: clipsize 30 at lvl 3 gives
		// 30 + 3 = 33.
		clipsize = Mathf.RoundToInt(raidHD.gunsData.gunspecs[gunIndex].clipsize + raidHD.gunsData.gunspecs[gunIndex].clipsize*0.05f*(lvl-1));

		damage = Mathf.RoundToInt(raidHD.gunsData.gunspecs[gunIndex].damage + raidHD.gunsData.gunspecs[gunIndex].damage*0.05f*(lvl-1));

		reload = false;
		clip = clipsize;
	

		StartPosition ();

		// rayPoint is set only here, 0.5 to the right of firePoint, so the leftward cast of
		// distance + 0.5 reaches about distance past firePoint.
		rayPoint = firePoint.position + new Vector3 (0.5f,0,0);
	}
	

	void Update () {

		if (!dead) {

			// The timer gates both firing and the check that ends a reload below.
			if (Time.time > timeToFire) {

				if (!reload) {

					if (!isShotgun) {

						RaycastHit2D hit = Physics2D.CircleCast (rayPoint, 0.2f, Vector3.left, distance + 0.5f, mask);

						// A shot needs a target in range and at least one shared bullet; with an
						// empty clip, the shot's turn starts a reload after the same delay.
						if (hit.collider != null && raidHD.xml.zfhdxml.raidbullets > 0){
						if (clip > 0) {
								timeToFire = Time.time + fireRate;

								sound.PlayOneShot (shootClip);
								StartCoroutine (Flash ());
								raidHD.shotParticle.transform.position = firePoint.position;
								raidHD.shotParticle.transform.rotation = firePoint.rotation;
								raidHD.shotParticle.Emit (1);
								// The hit collider must carry an EnemyControllerRaidHD.
								hit.collider.GetComponent<EnemyControllerRaidHD> ().TakeDamage (damage);
								anim.SetTrigger ("Shoot");
								clip--;
								raidHD.xml.zfhdxml.raidbullets-=1;
								raidHD.LoadResources ();
							} else {
								
								timeToFire = Time.time + fireRate;
								ReloadGun ();
							}
						}
					} else {


						RaycastHit2D hit = Physics2D.CircleCast (rayPoint, 0.2f, Vector3.left, distance + 0.5f, mask);
						if (hit.collider != null && raidHD.xml.zfhdxml.raidbullets > 0) {

							// The central cast only decides whether the gun fires; the four spread
							// casts within ±10.1° each deal damage and use one bullet, so one shot
							// can take up to four bullets.
							bool fired = clip > 0;
							if (fired) {
								sound.PlayOneShot (shootClip);
								anim.SetTrigger ("Shoot");
								timeToFire = Time.time + fireRate;
								clip--;
								raidHD.shotParticle.transform.position = firePoint.position;
								raidHD.shotParticle.transform.rotation = firePoint.rotation;
								raidHD.shotParticle.Emit (1);
							}

								for (int i = 0; i < 4; i++) {
									RaycastHit2D hit2 = Physics2D.CircleCast (rayPoint, 0.2f, (Quaternion.Euler (0, 0, UnityEngine.Random.Range (-10.1f, 10.1f)) * Vector3.left), distance + 0.5f, mask);
									if (hit2.collider != null && raidHD.xml.zfhdxml.raidbullets > 0) {
										// A pull on an empty clip starts a reload at the first
										// pellet that hits and drops the rest of the pellets.
										if (fired) {
											hit2.collider.GetComponent<EnemyControllerRaidHD> ().TakeDamage (damage);
											raidHD.xml.zfhdxml.raidbullets-=1;
											raidHD.LoadResources ();
										} else {
											timeToFire = Time.time + fireRate;
											ReloadGun ();
											break;
										}
									}
								}
						
						}

					}
				}

				// The reload flag clears only after the reload sound has finished and the timer
				// has passed.
				if (reload && !sound.isPlaying) {
					reload = false;
				}
			}
		}
	}

	IEnumerator Flash(){
		flashLight.enabled = true;

		yield return new WaitForSeconds (0.2f);
		flashLight.enabled = false;
	}

	public void TakeDamage(int damageHit){

		// The hit sound is skipped while another sound, such as the reload, is playing.
		if (!dead) {
			if (!sound.isPlaying)
				sound.PlayOneShot (hitClip);
			Health -= damageHit;

			// The test is strictly below zero, so a survivor left at exactly 0 health keeps
			// fighting; a medkit restores 100.
			if (Health < 0) {
				if (raidHD.xml.zfhdxml.raidmedkits > 0) {
					raidHD.xml.zfhdxml.raidmedkits -=1;
					Health = 100;
					raidHD.LoadResources ();
				} else						
					Die ();
			}

		}

	}
		

	void ReloadGun(){

		// The clip refills at once, but the reload flag blocks firing until the sound ends; with
		// no bullets the clip stays empty and later frames try again.
		if (raidHD.xml.zfhdxml.raidbullets > 0) {
			reload = true;
			raidHD.LoadResources ();
			clip = clipsize;
			sound.Play ();
			anim.ResetTrigger ("Shoot");
			anim.SetTrigger ("Reload");
		} else
			reload = false;
	}

	void Die(){

		dead = true;

		// Clearing layers 1 to 6 lets the Die trigger play on the base layer.
		for (int i = 1; i < 7; i++) {
			anim.SetLayerWeight (i, 0);
		}

		anim.SetTrigger ("Die");
		// The collider is shifted 10 units down, away from the body's sprite.
		GetComponent<BoxCollider2D> ().offset = new Vector2 (0, -10f);

		if (!isPlayer) {
			raidHD.xml.zfhdxml.dead++;

			// The survivor's record is removed by ID, and the gun owned by that ID is given the
			// owner "RAID".
			raidHD.xml.zfhdxml.people.RemoveAt(raidHD.xml.zfhdxml.people.FindIndex(x=>x.ID==peopleID));

			raidHD.xml.zfhdxml.guns[raidHD.xml.zfhdxml.guns.FindIndex(x=>x.Owner==peopleID)].Owner="RAID";

		} else {
			raidHD.GameOver ();
		}
	}

		/// <summary>
		/// Puts gun, arms and head back to fixed rest angles; OnEnable calls it.
		/// </summary>
		public void StartPosition(){

			gun.transform.rotation = Quaternion.Euler (0f, 0f, 0f);
			arm1.transform.rotation = Quaternion.Euler (0f, 0f, -72.2f);
			arm2.transform.rotation = Quaternion.Euler (0f, 0f, -82.2f);			
			head.transform.rotation = Quaternion.Euler (0f,0f,0f);
		}

}
