/*
 * Runs one survivor defending home. OnEnable dresses the figure from the saved person at
 * peopleIndex, and derives range, fire interval, clip size and damage from GunsData scaled by lvl.
 * It also weights the animator layer for the gun family. While isFight is set, Update casts
 * leftward on EnemyLayer, shoots EnemyControllerHD targets from the home bullet stock and reloads
 * when the clip runs dry. TakeDamage spends a home medkit to reset Health to 100 or calls Die,
 * which removes the person from the saved list and counts the death. homeHD, guntype, lvl,
 * peopleIndex and peopleID must be set before the object is enabled.
 */
using UnityEngine;

public class SurvControllerHD : MonoBehaviour
{
    public HomeHD homeHD;

    public GunsData.GunType guntype;
    public int lvl;
    public Transform firePoint;

    /// <summary>
    /// Sprites come from peopleIndex, while Die finds the record to remove by peopleID.
    /// </summary>
    public int peopleIndex;
    public string peopleID;

    public int Health;

    public Animator anim;
    public SpriteRenderer head;
    public SpriteRenderer body;
    public SpriteRenderer arm1;
    public SpriteRenderer arm2;
    public SpriteRenderer leg1;
    public SpriteRenderer leg2;

    public AudioSource sound;
    public AudioClip hitClip;
    private AudioClip shootClip;
    private AudioClip reloadClip;

    public SpriteRenderer gun;
    public SpriteRenderer gunclip;

    public bool isFight;
    private float fireRate;
    /// <summary>
    /// Time.time after which Update may act again; shots and reloads both push it forward by
    /// fireRate.
    /// </summary>
    private float timeToFire;
    private int damage;
    private int clipsize;
    private float distance;

    /// <summary>
    /// True from ReloadGun until Update sees that the reload sound has stopped.
    /// </summary>
    private bool reload;
    private int clip;
    /// <summary>
    /// Set only by Die; once true, Update and TakeDamage do nothing.
    /// </summary>
    private bool dead;
    private bool isShotgun;

    private int mask;
    private Vector3 rayPoint;

    private void OnEnable()
    {
        mask = LayerMask.GetMask("EnemyLayer");

        head.sprite = homeHD.peopleData.head[homeHD.xml.zfhdxml.people[peopleIndex].Head];
        body.sprite = homeHD.peopleData.body[homeHD.xml.zfhdxml.people[peopleIndex].Body];
        // Arms are indexed with the Body value, so each arm array needs an entry for every Body
        // value in use.
        arm1.sprite = homeHD.peopleData.arm1[homeHD.xml.zfhdxml.people[peopleIndex].Body];
        arm2.sprite = homeHD.peopleData.arm2[homeHD.xml.zfhdxml.people[peopleIndex].Body];
        leg1.sprite = homeHD.peopleData.leg1[homeHD.xml.zfhdxml.people[peopleIndex].Legs];
        leg2.sprite = homeHD.peopleData.leg2[homeHD.xml.zfhdxml.people[peopleIndex].Legs];

        // Returns -1 if GunsData has no entry for guntype, and the indexers below then throw.
        int gd_id = homeHD.gunsData.gunspecs.FindIndex(x => x.type == guntype);

        gun.sprite = homeHD.gunsData.gunspecs[gd_id].gunsprite;
        shootClip = homeHD.gunsData.gunspecs[gd_id].shot;
        reloadClip = homeHD.gunsData.gunspecs[gd_id].reload;

        // The reload clip becomes the main clip, so sound.Play in ReloadGun plays it.
        sound.clip = reloadClip;
        // Ithaca, Mossberg and Winchester count as shotguns: they show the clip sprite and fire
        // pellets.
        if (guntype == GunsData.GunType.Ithaca || guntype == GunsData.GunType.Mossberg || guntype == GunsData.GunType.Winchester)
        {
            isShotgun = true;
            gunclip.sprite = homeHD.gunsData.gunspecs[gd_id].clipsprite;
            gunclip.gameObject.SetActive(true);
        }
        else
        {
            isShotgun = false;
            gunclip.gameObject.SetActive(false);
        }

        // Range is the spec divided by 50, plus 5% per level above 1, rounded to a whole number: a
        // spec of 300 at lvl 3 gives 6 + 6*0.1 = 6.6, which rounds to 7. A spec of 20 at lvl 1
        // gives 0.4, which rounds to 0, leaving only the 0.5 extra in the casts.
        distance = Mathf.Round(homeHD.gunsData.gunspecs[gd_id].distance/50 + homeHD.gunsData.gunspecs[gd_id].distance/50*0.05f*(lvl-1));
        // Base 1.0 at lvl 5 gives 1.0 - 0.2 = 0.8 s between shots.
        fireRate = homeHD.gunsData.gunspecs[gd_id].firerate - homeHD.gunsData.gunspecs[gd_id].firerate*0.05f*(lvl-1);
        // Automatic types may drop to 0.1 s; all others are floored at 0.5 s, so a base of 0.6 at
        // lvl 5 (0.48) becomes 0.5.
        switch (guntype)
        {
            case GunsData.GunType.AK47:
            case GunsData.GunType.Ingram:
            case GunsData.GunType.M16:
            case GunsData.GunType.MP5:
            case GunsData.GunType.AKS74:
            case GunsData.GunType.Zastava:
                if (fireRate < 0.1f) fireRate = 0.1f;//АК/Инграм/М16/МП5 - минимум 0.1 сек/Патрон
                break;
            default:
                if (fireRate < 0.5f) fireRate = 0.5f;//Остальное - минимум 0.5 сек/Патрон
                break;
        }

        // Default stacking above body is gun, clip, arm1, then head. The rifle case below puts the
        // head under the gun.
        gun.sortingOrder = body.sortingOrder + 1;
        gunclip.sortingOrder = body.sortingOrder + 2;
        arm1.sortingOrder = body.sortingOrder + 3;
        head.sortingOrder = body.sortingOrder + 4;

        // aid picks animator layer 1–6 for the gun family. Every current GunType has a case, so 0
        // remains only for a type added without one.
        int aid = 0;
        switch (guntype)
        {
            case GunsData.GunType.DE:
            case GunsData.GunType.Glock:
            case GunsData.GunType.Makarov:
            case GunsData.GunType.Colt:
            case GunsData.GunType.SigSauer:
                aid = 1;
                break;
            case GunsData.GunType.Ingram:
                aid = 2;
                break;
            case GunsData.GunType.Dragunov:
            case GunsData.GunType.M21:
            case GunsData.GunType.Remington:
            case GunsData.GunType.Mosin:
            case GunsData.GunType.Tokarev:
                head.sortingOrder = body.sortingOrder + 1;
                gun.sortingOrder = body.sortingOrder + 2;
                gunclip.sortingOrder = body.sortingOrder + 3;
                arm1.sortingOrder = body.sortingOrder + 4;
                aid = 3;
                break;
            case GunsData.GunType.AK47:
                aid = 4;
                break;
            case GunsData.GunType.M16:
            case GunsData.GunType.MP5:
            case GunsData.GunType.AKS74:
            case GunsData.GunType.Zastava:
                aid = 5;
                break;
            case GunsData.GunType.Ithaca:
            case GunsData.GunType.Mossberg:
            case GunsData.GunType.Winchester:
                aid = 6;
                break;
        }
        // Exactly one layer in 1–6 gets full weight; layer 0 is left alone.
        for (int i = 1; i < 7; i++)
        {
            if (i != aid)
            {
                anim.SetLayerWeight(i, 0);
            }
            else
            {
                anim.SetLayerWeight(i, 1);
            }
        }
        // Clip size and damage each grow 5% per level above 1 and are rounded: clipsize 30 at lvl
        // 3 becomes 33.
        clipsize = Mathf.RoundToInt(homeHD.gunsData.gunspecs[gd_id].clipsize + homeHD.gunsData.gunspecs[gd_id].clipsize*0.05f*(lvl-1));
        damage = Mathf.RoundToInt(homeHD.gunsData.gunspecs[gd_id].damage + homeHD.gunsData.gunspecs[gd_id].damage*0.05f*(lvl-1));
        reload = false;
        clip = clipsize;
        StartPosition();
        // Fixed at enable time, half a unit right of firePoint, and reused by every cast.
        rayPoint = firePoint.position + new Vector3(0.5f, 0, 0);
    }

    private void Update()
    {
        if (isFight && !dead)
        {
            if (Time.time > timeToFire)
            {
                if (!reload)
                {
                    if (!isShotgun)
                    {
                        // Single shots cast a 0.2-radius circle. The extra 0.5 offsets rayPoint's
                        // shift, so the reach ends distance units left of firePoint.
                        RaycastHit2D hit = Physics2D.CircleCast(rayPoint, 0.2f, Vector2.left, distance+0.5f, mask);
                        // Needs a target in reach and at least one bullet in the home stock.
                        if (hit.collider != null && homeHD.xml.zfhdxml.bullets > 0)
                        {
                            if (clip > 0)
                            {
                                timeToFire = Time.time + fireRate;
                                sound.PlayOneShot(shootClip);
                                homeHD.shotParticle.transform.position = firePoint.position;
                                homeHD.shotParticle.transform.rotation = firePoint.rotation;
                                homeHD.shotParticle.Emit(1);
                                hit.collider.GetComponent<EnemyControllerHD>().TakeDamage(damage);
                                anim.SetTrigger("Shoot");
                                clip--;
                                // Each hit spends one home bullet besides the clip round, and
                                // LoadRes runs after the change.
                                homeHD.xml.zfhdxml.bullets-=1;
                                homeHD.LoadRes();
                            }
                            else
                            {
                                // An empty clip spends this turn reloading, delayed by one
                                // fireRate.
                                timeToFire = Time.time + fireRate;
                                ReloadGun();
                            }

                        }
                    }
                    else
                    {
                        RaycastHit2D hit1 = Physics2D.CircleCast(rayPoint, 0.2f, Vector2.left, distance+0.5f, mask);
                        if (hit1.collider != null && homeHD.xml.zfhdxml.bullets > 0)
                        {
                            // Marks whether a shell was used; the clip drops by one per shot, not
                            // per pellet.
                            bool fired = clip > 0;
                            if (fired)
                            {
                                sound.PlayOneShot(shootClip);
                                anim.SetTrigger("Shoot");
                                timeToFire = Time.time + fireRate;
                                clip -= 1;
                                homeHD.shotParticle.transform.position = firePoint.position;
                                homeHD.shotParticle.transform.rotation = firePoint.rotation;
                                homeHD.shotParticle.Emit(1);
                            }
                            
                            // Four pellets, each within ±10.1° of straight left. Every pellet that
                            // hits deals full damage and spends one home bullet.
                            for (int i = 0; i < 4; i++)
                            {
                                RaycastHit2D hit = Physics2D.CircleCast(rayPoint, 0.2f, Quaternion.Euler(0, 0, Random.Range(-10.1f, 10.1f)) * Vector2.left, distance+0.5f, mask);
                                if (hit.collider != null && homeHD.xml.zfhdxml.bullets > 0)
                                {
                                    if (fired)
                                    {
                                        hit.collider.GetComponent<EnemyControllerHD>().TakeDamage(damage);
                                        homeHD.xml.zfhdxml.bullets -= 1;
                                        homeHD.LoadRes();
                                    }
                                    else
                                    {
                                        // With an empty clip, the first pellet that would hit
                                        // starts the reload and stops the loop. If none hits, the
                                        // check repeats next frame.
                                        timeToFire = Time.time + fireRate;
                                        ReloadGun();
                                        break;
                                    }
                                }
                            }
                            
                        }
                    }
                }
                // Clears reload once the reload sound ends; this is only checked after timeToFire
                // has passed.
                if ((reload) & (!sound.isPlaying))
                {
                    reload = false;
                }
            }
        }
    }

    /// <summary>
    /// Ignored once dead, and no blood is emitted here. The hit sound is skipped if the source is
    /// already playing.
    /// </summary>
    public void TakeDamage(int damageHit)
    {
        if (!dead)
        {
            if (!sound.isPlaying)
            {
                sound.PlayOneShot(hitClip);
            }
            Health -= damageHit;
            // Only a value below zero counts. A home medkit resets Health to 100; otherwise Die
            // runs.
            if (Health <0)
            {
                if (homeHD.xml.zfhdxml.medkits>0)
                {
                    homeHD.xml.zfhdxml.medkits -= 1;
                    Health = 100;
                    homeHD.LoadRes();
                }
                else
                {
                    Die();
                }
            }
        }
    }

    /// <summary>
    /// Refills the clip at once and starts the reload sound, which holds off firing until it stops.
    /// With no home bullets, nothing is refilled.
    /// </summary>
    private void ReloadGun()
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
    /// Zeroes every gun layer and plays Die. The collider stays enabled but is shifted 10 units
    /// down.
    /// </summary>
    private void Die()
    {
        dead = true;
        for (int i = 1; i < 7; i++)
        {
            anim.SetLayerWeight(i, 0);
        }
        anim.SetTrigger("Die");
        GetComponent<BoxCollider2D>().offset = new Vector2(0, -10f);
        // Throws if no person has this ID, because FindIndex then returns -1. The guns list is not
        // changed here.
        homeHD.xml.zfhdxml.people.RemoveAt(homeHD.xml.zfhdxml.people.FindIndex(x => x.ID == peopleID));
        homeHD.xml.zfhdxml.dead += 1;
    }

    /// <summary>
    /// Puts gun and head upright and the arms at fixed rest angles.
    /// </summary>
    public void StartPosition()
    {
        gun.transform.rotation = Quaternion.Euler(0, 0, 0);
        arm1.transform.rotation = Quaternion.Euler(0, 0, -72.2f);
        arm2.transform.rotation = Quaternion.Euler(0, 0, -82.2f);
        head.transform.rotation = Quaternion.Euler(0, 0, 0);
    }
}
