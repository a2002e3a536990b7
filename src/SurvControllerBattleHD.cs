/*
 * Runs one survivor, or the player, in a raid battle. OnEnable dresses the figure from saved data,
 * reads the gun's specs from GunsData, scales them by lvl and weights the animator layer for the
 * gun family. While isFight is set, Update casts leftward on EnemyLayer and fires at what it
 * finds; each hit spends a bullet from the shared raid stock, and an empty clip triggers
 * ReloadGun. TakeDamage uses a raid medkit to reset Health or calls Die. A non-player's death
 * removes the saved person and sets their gun's owner to "RAID"; the player's death calls
 * GameOver. battleHD, guntype, lvl, peopleIndex and peopleID must be set before the object is
 * enabled.
 */
using UnityEngine;

public class SurvControllerBattleHD : MonoBehaviour
{

    public BattleHD battleHD;
    public GunsData.GunType guntype;
    public int lvl;
    public Transform firePoint;

    /// <summary>
    /// peopleIndex picks sprites in OnEnable, while Die finds the record to remove by peopleID.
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

    /// <summary>
    /// The player takes its looks from xml.zfhdxml.player, and on death calls GameOver instead of
    /// editing the people and guns lists.
    /// </summary>
    public bool isPlayer;
    public bool isFight;
    private float fireRate;
    /// <summary>
    /// Time.time after which Update may act again; both shots and reloads push it forward by
    /// fireRate.
    /// </summary>
    private float timeToFire;
    private int damage;
    private int clipsize;
    private float distance;

    /// <summary>
    /// Stays true after ReloadGun until Update sees that the reload sound has stopped.
    /// </summary>
    private bool reload;
    private int clip;
    /// <summary>
    /// Set only by Die; once true, Update and TakeDamage do nothing.
    /// </summary>
    [HideInInspector]
    public bool dead;
    private bool isShotgun;

    private int mask;
    private Vector3 rayPoint;


    private void OnEnable()
    {
        // Every cast in Update hits only colliders on this layer.
        mask = LayerMask.GetMask("EnemyLayer");
        if (!isPlayer)
        {
            head.sprite = battleHD.peopleData.head[battleHD.xml.zfhdxml.people[peopleIndex].Head];
            body.sprite = battleHD.peopleData.body[battleHD.xml.zfhdxml.people[peopleIndex].Body];
            // Arms are indexed with the Body value, so each arm array needs an entry for every
            // Body value in use.
            arm1.sprite = battleHD.peopleData.arm1[battleHD.xml.zfhdxml.people[peopleIndex].Body];
            arm2.sprite = battleHD.peopleData.arm2[battleHD.xml.zfhdxml.people[peopleIndex].Body];
            leg1.sprite = battleHD.peopleData.leg1[battleHD.xml.zfhdxml.people[peopleIndex].Legs];
            leg2.sprite = battleHD.peopleData.leg2[battleHD.xml.zfhdxml.people[peopleIndex].Legs];
        }
        else
        {
            head.sprite = battleHD.peopleData.head[battleHD.xml.zfhdxml.player.Head];
            body.sprite = battleHD.peopleData.body[battleHD.xml.zfhdxml.player.Body];
            arm1.sprite = battleHD.peopleData.arm1[battleHD.xml.zfhdxml.player.Body];
            arm2.sprite = battleHD.peopleData.arm2[battleHD.xml.zfhdxml.player.Body];
            leg1.sprite = battleHD.peopleData.leg1[battleHD.xml.zfhdxml.player.Legs];
            leg2.sprite = battleHD.peopleData.leg2[battleHD.xml.zfhdxml.player.Legs];
        }

        // Returns -1 if GunsData has no entry for guntype, and the indexers below then throw.
        int gd_id = battleHD.gunsData.gunspecs.FindIndex(x => x.type == guntype);

        gun.sprite = battleHD.gunsData.gunspecs[gd_id].gunsprite;
        shootClip = battleHD.gunsData.gunspecs[gd_id].shot;
        reloadClip = battleHD.gunsData.gunspecs[gd_id].reload;

        // The reload clip becomes the source's main clip, so sound.Play in ReloadGun plays it.
        // Shots use PlayOneShot with their own clip.
        sound.clip = reloadClip;
        // Ithaca, Mossberg and Winchester count as shotguns: they show the clip sprite and fire
        // pellets in Update.
        if (guntype == GunsData.GunType.Ithaca || guntype == GunsData.GunType.Mossberg || guntype == GunsData.GunType.Winchester)
        {
            isShotgun = true;
            gunclip.sprite = battleHD.gunsData.gunspecs[gd_id].clipsprite;
            gunclip.gameObject.SetActive(true);
        }
        else
        {
            isShotgun = false;
            gunclip.gameObject.SetActive(false);
        }

        // In battle the range is fixed and ignores the gun's distance spec.
        distance = 100;
        // Each level above 1 removes 5% of the base interval: base 1.0 at lvl 5 gives 1.0 -
        // 1.0*0.05*4 = 0.8 s. A high enough level drives this toward zero or below, which the
        // clamp below catches.
        fireRate = battleHD.gunsData.gunspecs[gd_id].firerate - battleHD.gunsData.gunspecs[gd_id].firerate*0.05f*(lvl-1);

        // Automatic types may fire as fast as 0.1 s per shot; all others are floored at 0.5 s.
        // Example: a base of 0.6 at lvl 5 gives 0.48, which is raised to 0.5.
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
        
        // Default stacking above body is gun, clip, arm1, then head. The rifle case below reorders
        // these so the head sits under the gun.
        gun.sortingOrder = body.sortingOrder + 1;
        gunclip.sortingOrder = body.sortingOrder + 2;
        arm1.sortingOrder = body.sortingOrder + 3;
        head.sortingOrder = body.sortingOrder + 4;
        // aid picks one animator layer, 1–6, per gun family. Every current GunType has a case, so
        // aid stays 0 only for a type added without one, which leaves all six layers at zero
        // weight.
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
        // Exactly one layer in 1–6 gets full weight; layer 0 is never touched.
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
        // Clip size and damage grow 5% per level above 1, then round: clipsize 30 at lvl 3 gives
        // 30 + 30*0.05*2 = 33, and damage 25 at lvl 4 gives 28.75, which rounds to 29.
        clipsize = Mathf.RoundToInt(battleHD.gunsData.gunspecs[gd_id].clipsize + battleHD.gunsData.gunspecs[gd_id].clipsize*0.05f*(lvl-1));
        damage = Mathf.RoundToInt(battleHD.gunsData.gunspecs[gd_id].damage + battleHD.gunsData.gunspecs[gd_id].damage*0.05f*(lvl-1));
        reload = false;
        clip = clipsize;
        StartPosition();
        // Computed once, half a unit right of firePoint; every cast in Update reuses it, so later
        // movement of the survivor does not shift the casts.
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
                        // Single-shot guns cast a radius-1 circle to the left. Because rayPoint
                        // sits 0.5 right of firePoint, the extra 0.5 makes the reach end distance
                        // units left of firePoint.
                        RaycastHit2D hit = Physics2D.CircleCast(rayPoint, 1f, Vector2.left, distance+0.5f, mask);
                        // Firing needs a target in reach and at least one bullet in the shared
                        // raid stock.
                        if (hit.collider != null && battleHD.xml.zfhdxml.raidbullets > 0)
                        {
                            if (clip > 0)
                            {
                                timeToFire = Time.time + fireRate;
                                sound.PlayOneShot(shootClip);
                                battleHD.shotParticleSurv.transform.position = firePoint.position;
                                battleHD.shotParticleSurv.transform.rotation = firePoint.rotation;
                                battleHD.shotParticleSurv.Emit(1);
                                hit.collider.GetComponent<EnemyControllerBattleHD>().TakeDamage(damage);
                                anim.SetTrigger("Shoot");
                                clip--;
                                // Each hit also spends one bullet from the raid stock, separate
                                // from the clip count, and LoadResources runs after the change.
                                battleHD.xml.zfhdxml.raidbullets -= 1;
                                battleHD.LoadResources();
                            }
                            else
                            {
                                // An empty clip spends this turn reloading, and the next action
                                // waits one more fireRate.
                                timeToFire = Time.time + fireRate;
                                ReloadGun();
                            }
                        }
                    }
                    else
                    {
                        // Shotguns first check straight ahead with a narrow radius-0.2 cast.
                        RaycastHit2D hit1 = Physics2D.CircleCast(rayPoint, 0.2f, Vector2.left, distance+0.5f, mask);
                        if (hit1.collider != null && battleHD.xml.zfhdxml.raidbullets > 0)
                        {
                            // fired records whether a shell was used. The clip drops by one per
                            // shot, however many pellets hit.
                            bool fired = clip > 0;
                            if (fired)
                            {
                                sound.PlayOneShot(shootClip);
                                anim.SetTrigger("Shoot");
                                timeToFire = Time.time + fireRate;
                                clip -= 1;
                                battleHD.shotParticleSurv.transform.position = firePoint.position;
                                battleHD.shotParticleSurv.transform.rotation = firePoint.rotation;
                                battleHD.shotParticleSurv.Emit(1);
                            }
                            // Four pellets, each cast within ±10.1° of straight left. Each pellet
                            // that hits deals full damage and spends one raid bullet, so one shot
                            // can use up to four bullets.
                            for (int i = 0; i < 4; i++)
                            {
                                RaycastHit2D hit = Physics2D.CircleCast(rayPoint, 0.2f, Quaternion.Euler(0, 0, Random.Range(-10.1f, 10.1f)) * Vector2.left, distance+0.5f, mask);
                                if (hit.collider != null && battleHD.xml.zfhdxml.raidbullets > 0)
                                {
                                    if (fired)
                                    {
                                        hit.collider.GetComponent<EnemyControllerBattleHD>().TakeDamage(damage);
                                        battleHD.xml.zfhdxml.raidbullets -= 1;
                                        battleHD.LoadResources();
                                    }
                                    else
                                    {
                                        // With an empty clip, the first pellet that would hit
                                        // starts the reload and ends the loop. If none hits,
                                        // timeToFire is unchanged and the check repeats next
                                        // frame.
                                        timeToFire = Time.time + fireRate;
                                        ReloadGun();
                                        break;
                                    }
                                }
                            }                            
                        }              
                    }
                }
                // Clears reload once the reload sound has stopped; this is checked only after
                // timeToFire has passed.
                if ((reload) & (!sound.isPlaying))
                {
                    reload = false;
                }
            }
        }
    }

    /// <summary>
    /// Ignored once dead. The hit sound is skipped while the source is already playing, but blood
    /// and damage still apply.
    /// </summary>
    public void TakeDamage(int damageHit)
    {
        if (!dead)
        {
            if (!sound.isPlaying)
            {
                sound.PlayOneShot(hitClip);
            }
            battleHD.bloodParticleEnemy.transform.position = transform.position;
            battleHD.bloodParticleEnemy.Emit(Random.Range(5, 16));
            Health -= damageHit;
            // Only a value below zero counts, so Health landing exactly on 0 survives. A raid
            // medkit, if any is left, resets Health to 100; otherwise Die runs.
            if (Health <0)
            {
                if (battleHD.xml.zfhdxml.raidmedkits>0)
                {
                    battleHD.xml.zfhdxml.raidmedkits -= 1;
                    Health = 100;
                    battleHD.LoadResources();
                }
                else
                {
                    Die();
                }
            }
        }
    }

    /// <summary>
    /// Refills the clip at once and plays the reload sound, and reload then blocks firing until the
    /// sound ends. With no raid bullets, the clip stays empty and reload stays false.
    /// </summary>
    private void ReloadGun()
    {
        if (battleHD.xml.zfhdxml.raidbullets > 0)
        {
            reload = true;
            battleHD.LoadResources();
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
    /// Zeroes every gun layer so the Die animation plays without a weapon pose, and turns off the
    /// collider this survivor is hit through.
    /// </summary>
    private void Die()
    {
        dead = true;
        for (int i = 1; i < 7; i++)
        {
            anim.SetLayerWeight(i, 0);
        }
        anim.SetTrigger("Die");
        GetComponent<BoxCollider2D>().enabled = false;
        if (!isPlayer)
        {
            battleHD.xml.zfhdxml.dead += 1;
            // FindIndex gives -1 if no person has this ID or no gun has this owner, and RemoveAt
            // or the indexer then throws. Only the first gun with a matching owner is changed.
            battleHD.xml.zfhdxml.people.RemoveAt(battleHD.xml.zfhdxml.people.FindIndex(x => x.ID == peopleID));
            battleHD.xml.zfhdxml.guns[battleHD.xml.zfhdxml.guns.FindIndex(x => x.Owner == peopleID)].Owner = "RAID";
        }
        else
        {
            battleHD.GameOver();
        }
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
