/*
 * Drives one armed human opponent in a battle scene. On enable it picks a random look and gun,
 * scales fire rate, clip size and damage by the battle's game level, and turns on the animator
 * layer that matches the gun's grip. While isFight is set and it is alive, Update casts a circle
 * to the right on the survivor layer and, on a hit, either fires or reloads. Every shot draws from
 * the shared battleHD.enemybullets pool. TakeDamage lowers Health and spends the shared enemymeds
 * to reset it, until Die marks it dead, counts the kill and records the gun.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class EnemyControllerBattleHD : MonoBehaviour
{
    public BattleHD battleHD;
    private GunsData.GunType guntype;
    private int lvl;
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
    public AudioClip hitClip;
    private AudioClip shootClip;
    private AudioClip reloadClip;
    public SpriteRenderer gun;
    public SpriteRenderer gunclip;
    public bool isFight;
    private float fireRate;
    /// <summary>
    /// Earliest Time.time at which Update may act again; each shot or reload pushes it fireRate
    /// seconds ahead.
    /// </summary>
    private float timeToFire;
    private int damage;
    private int clipsize;
    private float distance;
    /// <summary>
    /// True from ReloadGun until the audio source stops playing; while it is set, Update fires
    /// nothing.
    /// </summary>
    private bool reload;
    private int clip;
    [HideInInspector]
    public bool dead;
    /// <summary>
    /// Selects the narrow cast plus four-pellet spread in Update instead of the single wide cast.
    /// </summary>
    private bool isShotgun;
    /// <summary>
    /// Layer mask for SurvLayer, so every cast in Update can only hit colliders on that layer.
    /// </summary>
    private int mask;
    /// <summary>
    /// Cast origin half a unit left of firePoint. It is captured once in OnEnable and does not
    /// follow later movement of firePoint.
    /// </summary>
    private Vector3 rayPoint;

    void OnEnable()
    {
        mask = LayerMask.GetMask("SurvLayer");
        // Integer Random.Range excludes the upper bound, so the index is 0 to 49 and every
        // peopleData part list needs at least 50 entries; sharing one index keeps all body parts
        // from the same set.
        int randPeopleSprite = Random.Range(0, 50);
        head.sprite = battleHD.peopleData.head[randPeopleSprite];
        body.sprite = battleHD.peopleData.body[randPeopleSprite];
        arm1.sprite = battleHD.peopleData.arm1[randPeopleSprite];
        arm2.sprite = battleHD.peopleData.arm2[randPeopleSprite];
        leg1.sprite = battleHD.peopleData.leg1[randPeopleSprite];
        leg2.sprite = battleHD.peopleData.leg2[randPeopleSprite];

        Health = 100;
        lvl = battleHD.gamelvl;

        // The int range spans the count of member names, so it maps onto real members only when
        // their values run from 0 without gaps.
        guntype = (GunsData.GunType)Random.Range(0, System.Enum.GetNames(typeof(GunsData.GunType)).Length);

        // FindIndex returns -1 when no spec has this type, and the indexing below would then
        // throw, so gunspecs needs an entry for every gun type.
        var gunindex = battleHD.gunsData.gunspecs.FindIndex(x => x.type == guntype);
        gun.sprite = battleHD.gunsData.gunspecs[gunindex].gunsprite;
        shootClip = battleHD.gunsData.gunspecs[gunindex].shot;
        reloadClip = battleHD.gunsData.gunspecs[gunindex].reload;
        // The reload sound becomes the source's default clip, so sound.Play in ReloadGun plays it,
        // and Update ends the reload when it stops.
        sound.clip = reloadClip;
        if (guntype == GunsData.GunType.Ithaca || guntype == GunsData.GunType.Mossberg || guntype == GunsData.GunType.Winchester)
        {
            isShotgun = true;
            gunclip.sprite = battleHD.gunsData.gunspecs[gunindex].clipsprite;
            gunclip.gameObject.SetActive(true);
        }
        else
        {
            isShotgun = false;
            gunclip.gameObject.SetActive(false);
        }

        distance = 100f;
        // The fire delay shrinks by 5% of the base per level above 1. For example, a base of 1.0
        // at level 5 gives 1.0 - 1.0*0.05*4 = 0.8 s.
        fireRate = battleHD.gunsData.gunspecs[gunindex].firerate - battleHD.gunsData.gunspecs[gunindex].firerate * 0.05f * (lvl - 1);

        // Floors the delay at 0.1 s for the listed automatic types and at 0.5 s for all others. At
        // level 21 the formula reaches zero and the floor takes over.
        switch (guntype)
        {
            case GunsData.GunType.AK47:
            case GunsData.GunType.Ingram:
            case GunsData.GunType.M16:
            case GunsData.GunType.MP5:
            case GunsData.GunType.AKS74:
            case GunsData.GunType.Zastava:
                if (fireRate < 0.1f)
                {
                    fireRate = 0.1f;
                }
                break;
            default:
                if (fireRate < 0.5f)
                {
                    fireRate = 0.5f;
                }
                break;
        }

        // Default draw order puts gun, clip, near arm and head in front of the body, in that
        // order.
        gun.sortingOrder = body.sortingOrder + 1;
        gunclip.sortingOrder = body.sortingOrder + 2;
        arm1.sortingOrder = body.sortingOrder + 3;
        head.sortingOrder = body.sortingOrder + 4;

        // gstate selects the animator layer, 1 to 6, for the gun's grip. A type not listed leaves
        // 0, and the loop below then switches every layer from 1 to 6 off.
        int gstate = 0;
        switch (guntype)
        {
            case GunsData.GunType.Glock:
            case GunsData.GunType.DE:
            case GunsData.GunType.Makarov:
            case GunsData.GunType.Colt:
            case GunsData.GunType.SigSauer:
                gstate = 1;
                break;
            case GunsData.GunType.Ingram:
                gstate = 2;
                break;
            case GunsData.GunType.M21:
            case GunsData.GunType.Dragunov:
            case GunsData.GunType.Remington:
            case GunsData.GunType.Mosin:
            case GunsData.GunType.Tokarev:
                // Long guns reorder the sprites so the head is drawn behind the gun, clip and arm.
                head.sortingOrder = body.sortingOrder + 1;
                gun.sortingOrder = body.sortingOrder + 2;
                gunclip.sortingOrder = body.sortingOrder + 3;
                arm1.sortingOrder = body.sortingOrder + 4;
                gstate = 3;
                break;
            case GunsData.GunType.AK47:
                gstate = 4;
                break;
            case GunsData.GunType.AKS74:
            case GunsData.GunType.Zastava:
            case GunsData.GunType.M16:
            case GunsData.GunType.MP5:
                gstate = 5;
                break;
            case GunsData.GunType.Ithaca:
            case GunsData.GunType.Mossberg:
            case GunsData.GunType.Winchester:
                gstate = 6;
                break;
        }

        // Layer 0 is left untouched; at most one of layers 1 to 6 gets full weight.
        for (int i = 1; i < 7; i++)
        {
            if (i == gstate)
            {
                anim.SetLayerWeight(i, 1);
            }
            else
            {
                anim.SetLayerWeight(i, 0);
            }
        }

        // Clip size and damage grow by 5% of base per level above 1, then round. For example, a
        // base clip of 30 at level 3 gives 30 + 30*0.05*2 = 33.
        clipsize = Mathf.RoundToInt(battleHD.gunsData.gunspecs[gunindex].clipsize + battleHD.gunsData.gunspecs[gunindex].clipsize * 0.05f * (lvl - 1));
        damage = Mathf.RoundToInt(battleHD.gunsData.gunspecs[gunindex].damage + battleHD.gunsData.gunspecs[gunindex].damage * 0.05f * (lvl - 1));
        reload = false;
        clip = clipsize;

        StartPosition();
        // Taken after the pose reset; every cast in Update starts from this stored point.
        rayPoint = firePoint.position + new Vector3(-0.5f, 0, 0);
    }

    void Update()
    {
        // Nothing happens until the battle sets isFight and the delay from the last shot or reload
        // has passed.
        if (isFight && !dead && Time.time > timeToFire)
        {
            if (!reload)
            {
                if (!isShotgun)
                {
                    // Radius-1 cast to the right. Firing needs both a survivor hit and at least
                    // one bullet left in the shared pool.
                    RaycastHit2D hitlong = Physics2D.CircleCast(rayPoint, 1, Vector2.right, distance + 0.5f, mask);
                    if (hitlong.collider != null && battleHD.enemybullets > 0)
                    {
                        if (clip > 0)
                        {
                            timeToFire = Time.time + fireRate;
                            sound.PlayOneShot(shootClip);
                            battleHD.shotParticleEnemy.transform.position = firePoint.position;
                            battleHD.shotParticleEnemy.transform.rotation = firePoint.rotation;
                            battleHD.shotParticleEnemy.Emit(1);
                            // The hit collider needs a SurvControllerBattleHD component, since its
                            // TakeDamage is called directly.
                            hitlong.collider.GetComponent<SurvControllerBattleHD>().TakeDamage(damage);
                            anim.SetTrigger("Shoot");
                            clip--;
                            battleHD.enemybullets -= 1;
                        }
                        else
                        {
                            // An empty clip spends this turn on a reload, and the next action
                            // waits another fireRate.
                            timeToFire = Time.time + fireRate;
                            ReloadGun();
                        }
                    }
                }
                else
                {
                    // A narrow centre cast decides whether to act. Sound, particle and one clip
                    // round are spent once per shot, however many pellets land.
                    RaycastHit2D hit = Physics2D.CircleCast(rayPoint, 0.2f, Vector2.right, distance + 0.5f, mask);
                    if (hit.collider != null && battleHD.enemybullets > 0)
                    {
                        bool fired = clip > 0;
                        if (fired)
                        {
                            sound.PlayOneShot(shootClip);
                            anim.SetTrigger("Shoot");
                            timeToFire = Time.time + fireRate;
                            clip--;
                            battleHD.shotParticleEnemy.transform.position = firePoint.position;
                            battleHD.shotParticleEnemy.transform.rotation = firePoint.rotation;
                            battleHD.shotParticleEnemy.Emit(1);
                        }

                        // Four pellet casts at random angles within about ±10 degrees. Each hit
                        // deals full damage and takes one bullet from the shared pool, so one shot
                        // can cost up to four. With an empty clip, the first pellet hit starts the
                        // reload and ends the loop.
                        for (int i = 0; i < 4; i++)
                        {
                            RaycastHit2D hit2 = Physics2D.CircleCast(rayPoint, 0.2f, Quaternion.Euler(0, 0, Random.Range(-10.1f, 10.1f)) * Vector3.right, distance + 0.5f, mask);
                            if (hit2.collider != null && battleHD.enemybullets > 0)
                            {
                                if (fired)
                                {
                                    hit2.collider.GetComponent<SurvControllerBattleHD>().TakeDamage(damage);
                                    battleHD.enemybullets -= 1;
                                }
                                else
                                {
                                    timeToFire = Time.time + fireRate;
                                    ReloadGun();
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            if (reload)
            {
                if (!sound.isPlaying)
                {
                    reload = false;
                }
            }
        }
    }

    /// <summary>
    /// Health has to fall below zero, not merely to zero: at 100, a hit of 100 leaves 0 and it
    /// survives.
    /// </summary>
    public void TakeDamage(int damageHit)
    {
        if (!dead)
        {
            battleHD.bloodParticleSurv.transform.position = transform.position;
            battleHD.bloodParticleSurv.Emit(Random.Range(5, 16));
            // The hit sound is skipped while the source is playing, for example during the reload
            // sound.
            if (!sound.isPlaying)
            {
                sound.PlayOneShot(hitClip);
            }
            Health -= damageHit;

            if (Health < 0)
            {
                // Each med from the shared enemymeds pool resets Health to 100; with none left it
                // dies.
                if (battleHD.enemymeds > 0)
                {
                    battleHD.enemymeds--;
                    Health = 100;
                }
                else
                {
                    Die();
                }
            }
        }
    }

    /// <summary>
    /// Refills the clip at once and starts the reload sound and animation. With the shared pool
    /// empty it only clears reload, and the enemybullets checks in Update then keep it from firing.
    /// </summary>
    void ReloadGun()
    {
        if (battleHD.enemybullets > 0)
        {
            reload = true;
            clip = clipsize;
            sound.Play();
            // Clearing a pending Shoot trigger stops it from playing after the reload animation.
            anim.ResetTrigger("Shoot");
            anim.SetTrigger("Reload");
        }
        else reload = false;
    }

    /// <summary>
    /// Zeroes layers 1 to 6 so the Die animation plays on the base layer and disables its
    /// BoxCollider2D. It then adds to the saved kill count and appends the gun's name to
    /// battleHD.foundguns.
    /// </summary>
    void Die()
    {
        dead = true;
        for (int i = 1; i < 7; i++)
        {
            anim.SetLayerWeight(i, 0);
        }
        anim.SetTrigger("Die");
        GetComponent<BoxCollider2D>().enabled = false;
        battleHD.xml.zfhdxml.killed++;
        battleHD.foundguns.Add(Helpers.GetGunName(guntype));
    }

    /// <summary>
    /// Resets the gun, arms and head to the fixed idle rotations; OnEnable calls it before taking
    /// the cast origin.
    /// </summary>
    public void StartPosition()
    {
        gun.transform.rotation = Quaternion.Euler(0, 0, 0);
        arm1.transform.rotation = Quaternion.Euler(0, 0, -72.2f);
        arm2.transform.rotation = Quaternion.Euler(0, 0, -82.2f);
        head.transform.rotation = Quaternion.Euler(0, 0, 0);
    }
}
