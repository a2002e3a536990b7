/*
 * Gives a spawned zombie a random look and walk animation, then moves it right toward x 16.15 at
 * MoveSpeed.
 */
using UnityEngine;

public class PromoController : MonoBehaviour {
	public float MoveSpeed = 0.5f;
	public Promo promo;
	public Animator anim;
	public SpriteRenderer head, body, arm1, arm2, leg1, leg2;

	Transform myTransform;
	
	void Start () {
		// promo is set by the spawner right after Instantiate, before Start runs; rnd is 0 to 49,
		// so each zombieData part array needs 50 entries.
		int rnd = Random.Range (0, 50);
		head.sprite = promo.zombieData.head [rnd];
		body.sprite = promo.zombieData.body [rnd];
		arm1.sprite = promo.zombieData.arm1 [rnd];
		arm2.sprite = promo.zombieData.arm2 [rnd];
		leg1.sprite = promo.zombieData.leg1 [rnd];
		leg2.sprite = promo.zombieData.leg2 [rnd];
		myTransform = transform;
		anim.SetInteger ("Type", Random.Range (1, 4));
		anim.SetTrigger ("Walk");
	}
	
	void Update () {
		myTransform.position = Vector3.MoveTowards (myTransform.position, new Vector3(16.15f, myTransform.position.y, myTransform.position.z), MoveSpeed * Time.deltaTime);
	}
}
