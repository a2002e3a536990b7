/*
 * Runs an automatic shooter whose look and gun stats are loaded from homeHD each time it is
 * enabled. OnEnable dresses the body parts from the saved player choices, finds the spec for
 * guntype and scales its range, fire rate, clip size and damage by lvl. While isFight is set and
 * the shared bullet stock in homeHD.xml is above zero, Update finds enemies in range, aims at the
 * first one far enough to the left, and fires or reloads on a cooldown. Each shot lowers both the
 * clip and the shared stock, while a reload only refills the clip.
 */
using UnityEngine;

public class PlayerControllerHD : MonoBehaviour
{

    public HomeHD homeHD;

    public GunsData.GunType guntype;
    public int lvl;
    public Transform firePoint;
    public int Health;

    public Animator anim;
    public SpriteRenderer head;
    public SpriteRenderer body;
    public SpriteRenderer arm1;
    public SpriteRenderer arm2;
    public SpriteRenderer leg1;
    public SpriteRenderer leg2;
    public AudioSource sound;
    AudioClip shootClip;
    AudioClip reloadClip;
    public SpriteRenderer gun;
    public bool isFight;

    float fireRate;
    float timeToFire = 0;
    int damage;
    int clipsize;
    float distance;
    bool reload;
    int clip;
    Collider2D[] enemies;
    int mask;

    Transform myTransform;
    Transform enemyTransform;
    Transform gunTransform;
    Transform arm1Transform;
    Transform arm2Transform;
    Transform headTransform;

    void OnEnable()
    {
        mask = LayerMask.GetMask("EnemyLayer");
        head.sprite = homeHD.peopleData.head[homeHD.xml.zfhdxml.player.Head];
        body.sprite = homeHD.peopleData.body[homeHD.xml.zfhdxml.player.Body];
        // Both arms are indexed by Body, so they always match the chosen body.
        arm1.sprite = homeHD.peopleData.arm1[homeHD.xml.zfhdxml.player.Body];
        arm2.sprite = homeHD.peopleData.arm2[homeHD.xml.zfhdxml.player.Body];
        leg1.sprite = homeHD.peopleData.leg1[homeHD.xml.zfhdxml.player.Legs];
        leg2.sprite = homeHD.peopleData.leg2[homeHD.xml.zfhdxml.player.Legs];

        int gunindex = homeHD.gunsData.gunspecs.FindIndex(x => x.type == guntype);
        gun.sprite = homeHD.gunsData.gunspecs[gunindex].gunsprite;

        shootClip = homeHD.gunsData.gunspecs[gunindex].shot;
        reloadClip = homeHD.gunsData.gunspecs[gunindex].reload;
        sound.clip = reloadClip;

        // Each level above 1 adds 5% to the base, and the spec value is divided by 50 to give the
        // search radius: a distance of 500 at lvl 3 gives 10 + 10 × 0.1 = 11.
        distance = Mathf.Round((homeHD.gunsData.gunspecs[gunindex].distance / 50) + (homeHD.gunsData.gunspecs[gunindex].distance / 50) * 0.05f * (lvl - 1));
        // Fire rate is the delay between shots, so each level shortens it by 5%: 2 at lvl 5 gives
        // 1.6. The floor below keeps it at half a second or more.
        fireRate = homeHD.gunsData.gunspecs[gunindex].firerate - homeHD.gunsData.gunspecs[gunindex].firerate * 0.05f * (lvl - 1);
        if (fireRate < 0.5f)
        {
            fireRate = 0.5f;
        }
        // Rounded after scaling: 30 rounds at lvl 3 become 33.
        clipsize = Mathf.RoundToInt(homeHD.gunsData.gunspecs[gunindex].clipsize + homeHD.gunsData.gunspecs[gunindex].clipsize * 0.05f * (lvl - 1));
        damage = Mathf.RoundToInt(homeHD.gunsData.gunspecs[gunindex].damage + homeHD.gunsData.gunspecs[gunindex].damage * 0.05f * (lvl - 1));
        reload = false;
        clip = clipsize;        
        StartPosition();

        myTransform = transform;
        gunTransform = gun.transform;
        arm1Transform = arm1.transform;
        arm2Transform = arm2.transform;
        headTransform = head.transform;
    }


    void Update()
    {
        if (isFight && homeHD.xml.zfhdxml.bullets > 0)
        {
            if (Time.time > timeToFire)
            {
                if (!reload)
                {
                    // Only colliders on EnemyLayer within the scaled radius are returned; the loop
                    // acts on the first one that passes both position checks.
                    enemies = Physics2D.OverlapCircleAll(firePoint.position, distance, mask);

                    for (int i = 0; i < enemies.Length; i++)
                    {
                        enemyTransform = enemies[i].transform;                        

                        if (firePoint.position.x - enemyTransform.position.x <= distance && !reload)
                        {
                            Vector2 A = new Vector2(enemyTransform.position.x, enemyTransform.position.y);
                            Vector2 B = new Vector2(myTransform.position.x, myTransform.position.y);
                            Vector2 C = new Vector2(myTransform.position.x, enemyTransform.position.y);

                            // Same as B.x - A.x > 1: the enemy must be more than one unit to the
                            // left of the player.
                            if ((A.x - B.x) * (-1) > 1)
                            {
                                // B - C runs vertically from C to the player, so the unsigned
                                // angle measures how far the line to the enemy is from vertical.
                                // An enemy 3 left and 3 below gives 45, so the gun and head turn
                                // to 45 and the arms to 17.8 - 45 = -27.2 degrees.
                                Quaternion angle = Quaternion.Euler(new Vector3(0, 0, 90 - Vector2.Angle(B - A, B - C)));
                                Quaternion arm = Quaternion.Euler(new Vector3(0, 0, 17.8f - Vector2.Angle(B - A, B - C)));
                                gunTransform.rotation = angle;
                                arm1Transform.rotation = arm;
                                arm2Transform.rotation = arm;
                                headTransform.rotation = angle;

                                if (clip > 0)
                                {                                    
                                    // The cooldown restarts on every shot, and also on a reload
                                    // attempt in the branch below.
                                    timeToFire = Time.time + fireRate;
                                    sound.PlayOneShot(shootClip);
                                    homeHD.shotParticle.transform.position = firePoint.position;
                                    homeHD.shotParticle.transform.rotation = firePoint.rotation;
                                    homeHD.shotParticle.Emit(1);                                    
                                    anim.SetTrigger("Shoot");
                                    // Every collider found on EnemyLayer needs an
                                    // EnemyControllerHD for this call.
                                    enemies[i].GetComponent<EnemyControllerHD>().TakeDamage(damage);                                    
                                    clip -= 1;
                                    homeHD.xml.zfhdxml.bullets -= 1;
                                    // Called after every change to the shared bullet count.
                                    homeHD.LoadRes();
                                }
                                else
                                {
                                    timeToFire = Time.time + fireRate;
                                    ReloadGun();
                                }
                                // At most one enemy is aimed at or shot per frame.
                                break;
                            }
                        }
                        else if (reload && !sound.isPlaying)
                        {
                            reload = false;
                        }
                    }
                }
                else
                {
                    // sound.clip holds the reload clip, so a reload lasts until its playback ends.
                    if (!sound.isPlaying)
                    {
                        reload = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Refills the clip to full without taking from the shared stock, which only drops per shot.
    /// The Shoot trigger is cleared so that a pending shot animation does not play over Reload.
    /// </summary>
    void ReloadGun()
    {
        if (homeHD.xml.zfhdxml.bullets > 0)
        {
            reload = true;
            homeHD.LoadRes();
            clip = clipsize;
            sound.Play();            
            anim.ResetTrigger("Shoot");
            anim.SetTrigger("Reload");
        }
        else
        {
            reload = false;
        }
    }

    /// <summary>
    /// Rest pose, applied on every enable; the two arms sit ten degrees apart.
    /// </summary>
    public void StartPosition()
    {
        gun.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
        arm1.transform.rotation = Quaternion.Euler(new Vector3(0, 0, -72.2f));
        arm2.transform.rotation = Quaternion.Euler(new Vector3(0, 0, -82.2f));
        head.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
    }
}
