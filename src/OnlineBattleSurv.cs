/*
 * Drives one fighter in an online battle, on the raiding side or the enemy side as chosen by
 * isEnemy. OnEnable builds the fighter's look, animator layer and gun stats from battle.peopleData
 * and battle.gunsData. SetPosition or SetPunchPosition start a walk that Update finishes, and the
 * fighter then sits or stands. While isFight is set, Update calls NewTargeting for a standing
 * fighter, which shoots, reloads or punches, and enemies also switch between Attack and Defend on
 * random timers. Ammunition (zfhdjson.bb), revives (zfhdjson.bm), gun wear and the people list all
 * live in the shared zfhdjson record, which shots, reloads, hits and Die change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OnlineBattleSurv : MonoBehaviour
{
    /// <summary>
    /// Picks the side: it sets the layer mask searched for targets, the facing on arrival, which
    /// particle system fires, and whether Attack and Defend come from buttons (player) or timers
    /// (enemy).
    /// </summary>
    public bool isEnemy;
    public OnlineBattleFence fence;
    public OnlineBattle battle;
    /// <summary>
    /// Shared battle record: bb is the ammunition pool every round draws from, bm the revive count
    /// TakeDamage spends, guns holds per-owner gun wear, and ppl the living people that Die removes
    /// from.
    /// </summary>
    public OnlineJSON.ZFHDJSON zfhdjson;
    /// <summary>
    /// Absolute scale read in OnEnable; facing is set by writing -currentScale (facing right) or
    /// +currentScale (facing left) into the x scale.
    /// </summary>
    private float currentScale;
    public bool onPosition;
    /// <summary>
    /// Set by Fight and cleared by Runaway and StopFight; Update only targets while it is true and
    /// no walk is running.
    /// </summary>
    private bool isFight;
    public Animator anim;
    public int skin;
    public string peopleID;
    public GunsData.GunType guntype;
    public SpriteRenderer head, body, arm1, arm2, leg1, leg2, gun, gunclip;
    public Transform firePoint, aim;
    /// <summary>
    /// HP raises health, ST raises punch damage and LV raises the chance to dodge, as used in
    /// OnEnable and TakeDamage.
    /// </summary>
    public int ST, HP, LV;
    public BoxCollider2D coll;
    private float handDamage;

    [Header("Canvas")]
    public GameObject canvas, attackButton, defendButton;
    public Slider hpSlider;

    [Header("Audio")]
    public AudioSource sound;
    public AudioClip shootClip, reloadClip, hitClip, deathClip, lockClip;

    #region Private
    private bool isShotgun;
    /// <summary>
    /// NewTargeting does nothing until Time.time passes timeToFire; shots push it by fireRate,
    /// punches by 0.5 to 1 s.
    /// </summary>
    private float fireRate, timeToFire;
    private float damage;
    private int clipsize;
    private float distance;
    /// <summary>
    /// reload blocks targeting until the reload sound ends; isSit starts true, so no targeting
    /// happens until Attack stands the fighter up; isStart makes the first SetPosition snap to the
    /// destination row.
    /// </summary>
    private bool reload, isStart = true, isSit = true;
    private int clip;
    private bool dead;
    /// <summary>
    /// Layer mask of the opposing side, used by every overlap and cast in this class.
    /// </summary>
    private int mask;
    private float rayDistance;
    private Transform myTransform;
    private RaycastHit2D desthit;
    private Vector2 destination;
    /// <summary>
    /// Also drives hpSlider.value, whose maximum is fixed in OnEnable.
    /// </summary>
    public float Health = 100;
    private bool isLeft = true;
    private bool isWalk;
    private Rigidbody2D myRB;
    /// <summary>
    /// Index into zfhdjson.guns of the gun owned by peopleID.
    /// </summary>
    private int gunIndex;
    #endregion
    private void OnEnable()
    {
        // Example: HP 3 gives 100 + 60 = 160 health and ST 5 gives 20 + 15 = 35 punch damage; a
        // revive in TakeDamage refills to this same value.
        Health = 100 + 20 * HP;
        handDamage = 20 + 3 * ST;
        hpSlider.minValue = 0;
        hpSlider.maxValue = Health;
        hpSlider.value = Health;
        // Player fighters search EnemyLayer and start facing right; enemies search RaidLayer and
        // are themselves put on layer 12 with the Enemy tag.
        if (!isEnemy)
        {
            mask = LayerMask.GetMask("EnemyLayer");
            isLeft = false;
            canvas.transform.localScale = new Vector3(-1, 1, 1);
        }
        else
        {
            mask = LayerMask.GetMask("RaidLayer");
            gameObject.layer = 12;
            gameObject.tag = "Enemy";
        }
        // All six body-part arrays are indexed by the same skin value, so skin must be valid in
        // each of them.
        head.sprite = battle.peopleData.head[skin];
        body.sprite = battle.peopleData.body[skin];
        arm1.sprite = battle.peopleData.arm1[skin];
        arm2.sprite = battle.peopleData.arm2[skin];
        leg1.sprite = battle.peopleData.leg1[skin];
        leg2.sprite = battle.peopleData.leg2[skin];
        // FindIndex gives -1 for a gun type absent from gunspecs, and the indexing below then
        // throws ArgumentOutOfRangeException.
        int specIndex = battle.gunsData.gunspecs.FindIndex(x => x.type == guntype);
        gun.sprite = battle.gunsData.gunspecs[specIndex].gunsprite;
        shootClip = battle.gunsData.gunspecs[specIndex].shot;
        reloadClip = battle.gunsData.gunspecs[specIndex].reload;
        // sound.clip is the reload sound, so the plain sound.Play calls in ReloadGun and GunLock
        // play it, while shots and hits use PlayOneShot.
        sound.clip = reloadClip;
        // The three pump guns fire as shotguns in NewTargeting and show a separate clip sprite;
        // every other gun hides it.
        if (guntype == GunsData.GunType.Ithaca || guntype == GunsData.GunType.Mossberg || guntype == GunsData.GunType.Winchester)
        {
            isShotgun = true;
            gunclip.sprite = battle.gunsData.gunspecs[specIndex].clipsprite;
            gunclip.gameObject.SetActive(true);
        }
        else
        {
            isShotgun = false;
            gunclip.gameObject.SetActive(false);
        }
        // Back-to-front stack starting at 141: arm2, leg2, leg1, body (144), gun, gunclip, arm1,
        // head (148); SetSortingOrder rebuilds the same stack from a depth-based base.
        arm2.sortingOrder = 141;
        leg2.sortingOrder = arm2.sortingOrder + 1;
        leg1.sortingOrder = arm2.sortingOrder + 2;
        body.sortingOrder = arm2.sortingOrder + 3;
        gun.sortingOrder = body.sortingOrder + 1;
        gunclip.sortingOrder = body.sortingOrder + 2;
        arm1.sortingOrder = body.sortingOrder + 3;
        head.sortingOrder = body.sortingOrder + 4;
        // animAlloc picks animator layer 1 to 6 for the gun's pose; an unlisted gun type keeps 0,
        // so the loop below zeroes all six layers and only the base layer plays.
        int animAlloc = 0;
        switch (guntype)
        {
            case GunsData.GunType.DE:
            case GunsData.GunType.Glock:
            case GunsData.GunType.Makarov:
            case GunsData.GunType.Colt:
            case GunsData.GunType.SigSauer:
                animAlloc = 1; break;
            case GunsData.GunType.Ingram:
                animAlloc = 2; break;
            case GunsData.GunType.Dragunov:
            case GunsData.GunType.M21:
            case GunsData.GunType.Remington:
            case GunsData.GunType.Mosin:
            case GunsData.GunType.Tokarev:
                // Long guns move the head down to just above the body, so gun, clip and front arm
                // draw over it.
                head.sortingOrder = body.sortingOrder + 1;
                gun.sortingOrder = body.sortingOrder + 2;
                gunclip.sortingOrder = body.sortingOrder + 3;
                arm1.sortingOrder = body.sortingOrder + 4;
                animAlloc = 3; break;
            case GunsData.GunType.AK47:
                animAlloc = 4; break;
            case GunsData.GunType.M16:
            case GunsData.GunType.MP5:
            case GunsData.GunType.AKS74:
            case GunsData.GunType.Zastava:
                animAlloc = 5; break;
            case GunsData.GunType.Ithaca:
            case GunsData.GunType.Mossberg:
            case GunsData.GunType.Winchester:
                animAlloc = 6; break;
        }
        // Exactly one of layers 1 to 6, the one chosen above, gets weight 1.
        for (int i = 1; i < 7; i++)
        {
            if (i != animAlloc)
            {
                anim.SetLayerWeight(i, 0);
            }
            else
            {
                anim.SetLayerWeight(i, 1);
            }
        }
        distance = 100;
        fireRate = battle.gunsData.gunspecs[specIndex].firerate;
        clipsize = battle.gunsData.gunspecs[specIndex].clipsize;
        damage = battle.gunsData.gunspecs[specIndex].damage;
        clip = clipsize;
        reload = false;
        StartPosition();
        myTransform = transform;
        myRB = GetComponent<Rigidbody2D>();
        currentScale = myTransform.localScale.y;
        // Horizontal gap from body to muzzle plus distance; a muzzle 0.5 units out gives a 100.5
        // search radius in NewTargeting.
        rayDistance = Mathf.Abs(myTransform.position.x - firePoint.position.x) + distance;
        // A gun whose hp is already -1 counts as broken from the start, so NewTargeting punches
        // instead of shooting.
        gunIndex = zfhdjson.guns.FindIndex(x => x.own == peopleID);
        if (zfhdjson.guns[gunIndex].hp == -1)
        {
            gunbroken = true;
        }
    }
    void Update()
    {
        if (!dead)
        {
            if (isWalk)
            {
                if ((Vector2)myTransform.position != destination)
                {
                    // Speed is 0.8 * 5 = 4 units per second; z is kept, so only x and y move.
                    myTransform.position = Vector3.MoveTowards(myTransform.position, new Vector3(destination.x, destination.y, myTransform.position.z), 0.8f * Time.deltaTime * 5);
                }
                else
                {
                    StopWalk();
                    // On arrival the player faces right and the enemy faces left, and the sprite
                    // stack is re-sorted for the new row.
                    if (!isEnemy)
                    {
                        myTransform.localScale = new Vector3(-currentScale, currentScale, currentScale);
                    }
                    else
                    {
                        myTransform.localScale = new Vector3(currentScale, currentScale, currentScale);
                    }
                    SetSortingOrder();
                    // With ammunition and a working gun the fighter takes cover by sitting
                    // (Defend); otherwise it stands (Attack) so NewTargeting can punch.
                    if (zfhdjson.bb > 0 && !gunbroken)
                    {
                        anim.ResetTrigger("Stand");
                        anim.SetTrigger("Sit");
                        onPosition = true;
                        Defend();
                    }
                    else
                    {
                        anim.ResetTrigger("Stand");
                        anim.ResetTrigger("Sit");
                        onPosition = true;
                        Attack();
                    }
                }
            }
            else if (isFight)
            {
                // A player fighter only targets while standing; sitting and standing come from the
                // canvas buttons through Attack and Defend.
                if (!isEnemy)
                {
                    if (!isSit)
                    {
                        NewTargeting();
                    }
                }
                else
                {
                    // An enemy alternates on timers: it stands until timetodefend and then sits,
                    // and sits until timetoattack and then stands; each switch sets the other
                    // timer 1.5 to 10 s ahead.
                    if (!isSit)
                    {
                        if (Time.time >= timetodefend)
                        {
                            Defend();
                        }
                        else
                        {
                            NewTargeting();
                        }
                    }
                    else
                    {
                        if (Time.time >= timetoattack)
                        {
                            Attack();
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Turns the world angle to a target into an angle relative to the facing, brings it into 0 to
    /// 360, and accepts only targets within 50 degrees of horizontal, pointing aim at them. Facing
    /// right with a target at 20 degrees: 360 - 20 = 340, f = 340 - 360 = -20, +360 = 340, which is
    /// at least 310, so it is accepted. Facing left with a target straight up (90): 180 + 90 = 270,
    /// which is rejected.
    /// </summary>
    bool GoodAngle(float eulerAngles)
    {
        if (isLeft)
        {
            eulerAngles = 180 + eulerAngles;
        }
        else
        {
            eulerAngles = 360 - eulerAngles;
        }
        float f = eulerAngles - (Mathf.CeilToInt(eulerAngles / 360) * 360);
        if (f < 0)
        {
            f += 360;
        }
        if (f >= 310 || f <= 50)
        {
            aim.localRotation = Quaternion.Euler(0, 0, eulerAngles);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Per call makes at most one shot, one shotgun blast, one reload or one punch, against the
    /// first collider in range that passes GoodAngle.
    /// </summary>
    void NewTargeting()
    {
        if (!dead)
        {
            if (Time.time > timeToFire)
            {
                if (!reload)
                {
                    // Targets are found by distance alone on the opposing mask; for a rifle or
                    // pistol no cast checks what lies between shooter and target.
                    Collider2D[] rayHits = Physics2D.OverlapCircleAll(myTransform.position, rayDistance, mask);
                    if (rayHits.Length != 0)
                    {
                        for (int i = 0; i < rayHits.Length; i++)
                        {
                            // Facing turns toward each collider tried, even one that then fails
                            // GoodAngle.
                            if (rayHits[i].transform.position.x <= myTransform.position.x)
                            {
                                myTransform.localScale = new Vector3(currentScale, currentScale, currentScale);
                                isLeft = true;
                            }
                            else
                            {
                                myTransform.localScale = new Vector3(-currentScale, currentScale, currentScale);
                                isLeft = false;
                            }
                            Vector3 dir = rayHits[i].transform.position - myTransform.position;
                            float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
                            if (GoodAngle(angle))
                            {
                                if (!isShotgun)
                                {
                                    if (zfhdjson.bb > 0 && !gunbroken)
                                    {
                                        if (clip > 0)
                                        {
                                            // The hit is applied directly to the chosen collider,
                                            // and the target's TakeDamage decides through its
                                            // fence or LV whether it lands.
                                            timeToFire = Time.time + fireRate;
                                            sound.PlayOneShot(shootClip);
                                            if (!isEnemy)
                                            {
                                                // A y rotation of 180 mirrors the muzzle particle
                                                // when facing right, so the aim's z angle points the
                                                // right way for both facings.
                                                battle.shotParticle_atk.transform.position = firePoint.position;
                                                if (isLeft)
                                                {
                                                    battle.shotParticle_atk.transform.rotation = Quaternion.Euler(0, 0, aim.localRotation.eulerAngles.z);
                                                }
                                                else
                                                {
                                                    battle.shotParticle_atk.transform.rotation = Quaternion.Euler(0, 180, aim.localRotation.eulerAngles.z);
                                                }
                                                battle.shotParticle_atk.Emit(1);
                                            }
                                            else
                                            {
                                                battle.shotParticle_def.transform.position = firePoint.position;
                                                if (isLeft)
                                                {
                                                    battle.shotParticle_def.transform.rotation = Quaternion.Euler(0, 0, aim.localRotation.eulerAngles.z);
                                                }
                                                else
                                                {
                                                    battle.shotParticle_def.transform.rotation = Quaternion.Euler(0, 180, aim.localRotation.eulerAngles.z);
                                                }
                                                battle.shotParticle_def.Emit(1);
                                            }
                                            rayHits[i].GetComponent<OnlineBattleSurv>().TakeDamage(damage, false, false);
                                            anim.SetTrigger("Shoot");
                                            // Each shot takes one round from the clip and one from
                                            // the shared pool; LoadRes is only called for the
                                            // player side.
                                            clip--;
                                            zfhdjson.bb--;
                                            if (!isEnemy)
                                            {
                                                battle.LoadRes();
                                            }
                                            GunAmortization();
                                            break;
                                        }
                                        else
                                        {
                                            // Empty clip: the fire timer is pushed as well, so the
                                            // reload begins a fresh cooldown.
                                            timeToFire = Time.time + fireRate;
                                            ReloadGun();
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // No ammunition or a broken gun: fall back to melee
                                        // against this target.
                                        Punch(rayHits[i].transform.position);
                                        break;
                                    }
                                }
                                else
                                {
                                    // fired keeps whether the clip had a round before the blast,
                                    // because clip is decremented next and the pellets use the
                                    // earlier state.
                                    bool fired = clip > 0;
                                    if (fired & zfhdjson.bb > 0 && !gunbroken)
                                    {
                                        sound.PlayOneShot(shootClip);
                                        anim.SetTrigger("Shoot");
                                        timeToFire = Time.time + fireRate;
                                        clip--;
                                        if (!isEnemy)
                                        {
                                            battle.shotParticle_atk.transform.position = firePoint.position;
                                            if (isLeft)
                                            {
                                                battle.shotParticle_atk.transform.rotation = Quaternion.Euler(0, 0, aim.localRotation.eulerAngles.z);
                                            }
                                            else
                                            {
                                                battle.shotParticle_atk.transform.rotation = Quaternion.Euler(0, 180, aim.localRotation.eulerAngles.z);
                                            }
                                            battle.shotParticle_atk.Emit(1);
                                        }
                                        else
                                        {
                                            battle.shotParticle_def.transform.position = firePoint.position;
                                            if (isLeft)
                                            {
                                                battle.shotParticle_def.transform.rotation = Quaternion.Euler(0, 0, aim.localRotation.eulerAngles.z);
                                            }
                                            else
                                            {
                                                battle.shotParticle_def.transform.rotation = Quaternion.Euler(0, 180, aim.localRotation.eulerAngles.z);
                                            }
                                            battle.shotParticle_def.Emit(1);
                                        }
                                    }
                                    // Four pellets are cast even when the blast above did not
                                    // fire. The first pellet that finds a target with the clip
                                    // empty before the blast starts a reload, and one with no
                                    // zfhdjson.bb or a broken gun starts a punch.
                                    for (int j = 0; j < 4; j++)
                                    {
                                        // Each pellet is a circle cast of radius 0.2 from the body
                                        // centre, along the muzzle's right axis turned by a random
                                        // angle within 10.1 degrees either way and flipped by the
                                        // sign of the x scale, reaching distance + 2; it only
                                        // hurts the first thing it touches.
                                        RaycastHit2D hit = Physics2D.CircleCast(myTransform.position, 0.2f, Quaternion.Euler(0, 0, Random.Range(-10.10f, 10.10f)) * firePoint.right * -1 * Mathf.Sign(myTransform.localScale.x), distance + 2, mask);
                                        if (hit.collider != null)
                                        {
                                            if (zfhdjson.bb > 0 && !gunbroken)
                                            {
                                                if (fired)
                                                {
                                                    hit.collider.GetComponent<OnlineBattleSurv>().TakeDamage(damage, false, false);
                                                    // Every pellet that hits draws one round from
                                                    // zfhdjson.bb and wears the gun, so one blast can
                                                    // spend up to four pool rounds while taking one from
                                                    // the clip.
                                                    zfhdjson.bb--;
                                                    if (!isEnemy)
                                                    {
                                                        battle.LoadRes();
                                                    }
                                                    GunAmortization();
                                                }
                                                else
                                                {
                                                    timeToFire = Time.time + fireRate;
                                                    ReloadGun();
                                                    goto m1;
                                                }
                                            }
                                            else
                                            {
                                                Punch(hit.transform.position);
                                                goto m1;
                                            }
                                        }
                                    }
                                    // A blast ends the scan whether or not any pellet hit.
                                    break;
                                }
                            }
                        }
                    }
                }
            // The goto lands here so reload and punch leave both loops. reload clears only after
            // the reload sound stops and no jam is running, and only once timeToFire has passed,
            // because the label sits inside that check.
            m1:;
                if (reload & !sound.isPlaying && !gunlocked)
                {
                    reload = false;
                }
            }
        }
    }
    /// <summary>
    /// Ends a walk; Update calls it on arrival, then sets the facing and the sit or stand pose.
    /// </summary>
    private void StopWalk()
    {
        isWalk = false;
        anim.ResetTrigger("Walk");
        anim.SetTrigger("Stop");
    }
    /// <summary>
    /// Hits only a body whose collider overlaps this fighter's own box; if none does, it walks
    /// toward punchHit, and since punching means no ammunition or a broken gun, arrival in Update
    /// calls Attack so the fighter stands for the next try.
    /// </summary>
    void Punch(Vector3 punchHit)
    {
        // A 0.5 s cooldown applies even when no one is in reach; a landed punch replaces it with a
        // random 0.5 to 1 s.
        timeToFire = Time.time + 0.5f;
        Collider2D hand = Physics2D.OverlapArea(coll.bounds.min, coll.bounds.max, mask);
        if (hand)
        {
            hand.gameObject.GetComponent<OnlineBattleSurv>().TakeDamage(handDamage, false, true);
            sound.PlayOneShot(battle.meleeHits[Random.Range(0, battle.meleeHits.Length)]);
            timeToFire = Time.time + Random.Range(0.5f, 1);
            anim.SetTrigger("Punch");
        }
        else
        {
            SetPunchPosition(punchHit);
        }
    }
    /// <summary>
    /// Called once for each round spent. Each call has a 10% chance to take one hp; reaching 0
    /// stores -1 in zfhdjson and breaks the gun. The jam chance is 0.1 - hp/1000: hp 100 never
    /// jams, and hp 40 jams on 6% of rounds.
    /// </summary>
    void GunAmortization()
    {
        // амортизация оружия
        if (zfhdjson.guns[gunIndex].hp != -1)
        {
            if (Random.value <= 0.1f)
            {
                zfhdjson.guns[gunIndex].hp--;
                if (zfhdjson.guns[gunIndex].hp <= 0)
                {
                    zfhdjson.guns[gunIndex].hp = -1;
                    gunbroken = true;
                }
            }
        }
        //заклинивание оружия
        if (!gunbroken && !gunlocked)
        {
            if (Random.value < (0.1f - (zfhdjson.guns[gunIndex].hp / 1000f)))
            {
                StartCoroutine(GunLock(zfhdjson.guns[gunIndex].hp));
            }
        }
    }
    /// <summary>
    /// gunlocked marks a running jam; gunbroken marks a gun with hp -1, set in OnEnable or by wear.
    /// </summary>
    bool gunlocked, gunbroken;
    /// <summary>
    /// Jam sequence: reload stays set, so NewTargeting does nothing until it ends. The cycle count
    /// is 10 - round(hp/10): hp 40 gives 6 cycles, while hp 100 gives none and the flags clear at
    /// once. Each cycle plays the reload sound, waits 0.31 to 0.51 s, then clicks lockClip with
    /// Shoot triggers 0.11 to 0.21 s apart. Sitting down ends the jam early.
    /// </summary>
    IEnumerator GunLock(int locks)
    {
        reload = gunlocked = true;
        anim.ResetTrigger("Shoot");
        anim.ResetTrigger("Reload");
        locks = 10 - (Mathf.RoundToInt(locks / 10f));
        for (int i = 0; i < locks; i++)
        {
            if (isSit) break;
            sound.Play();
            anim.SetTrigger("Reload");
            yield return new WaitForSeconds(Random.Range(0.31f, 0.51f));
            for (int j = 0; j < Random.Range(1, 5); j++)
            {
                sound.PlayOneShot(lockClip);
                anim.SetTrigger("Shoot");
                yield return new WaitForSeconds(Random.Range(0.11f, 0.21f));
            }
        }
        anim.ResetTrigger("Shoot");
        anim.ResetTrigger("Reload");
        gunlocked = false;
        reload = false;
    }
    /// <summary>
    /// Decides whether a hit lands, then applies it. A bullet against a sitting fighter with a
    /// fence lands 5% of the time and otherwise damages the fence. Without cover it lands with
    /// chance 1 - 0.05*LV: LV 4 gives 80%, and LV 20 or more means it never lands. Punches skip the
    /// fence and use the same LV roll. Explosions always land, but a sitting fighter's fence can
    /// still take the blast too.
    /// </summary>
    public void TakeDamage(float damageHit, bool isExplosion, bool isHand)
    {
        if (!dead)
        {
            bool hit = false;
            if (!isHand)
            {
                if (isSit & fence != null)
                {
                    if (Random.value >= 0.95f)
                    {
                        hit = true;
                    }
                    else
                    {
                        fence.TakeDamage(damageHit, myTransform.position.x);
                    }
                }
                else
                {
                    if (Random.value >= 0.05f * LV)
                    {
                        hit = true;
                    }
                }
            }
            if (isExplosion)
            {
                hit = true;
            }
            if (isHand && Random.value >= 0.05f * LV)
            {
                hit = true;
            }
            if (hit)
            {
                // The hit sound is played only when the source is silent.
                if (!sound.isPlaying)
                {
                    sound.PlayOneShot(hitClip);
                }
                Health -= damageHit;
                battle.bloodParticle.transform.position = myTransform.position;
                if (!isLeft)
                {
                    battle.bloodParticle.transform.rotation = Quaternion.Euler(0, 0, 0);
                }
                else
                {
                    battle.bloodParticle.transform.rotation = Quaternion.Euler(0, 180, 0);
                }
                battle.bloodParticle.Emit(Random.Range(5, 16));
                hpSlider.value = Health;
                // Only Health below 0 counts as down, so exactly 0 survives. With revives left a
                // 5% roll still kills; otherwise one revive is spent and health refills to 100 +
                // 20*HP.
                if (Health < 0)
                {
                    if (zfhdjson.bm > 0)
                    {
                        if(Random.value < 0.05f)
                        {
                            Die();
                        }
                        else
                        {
                            zfhdjson.bm--;
                            Health = 100 + (20 * HP);
                            hpSlider.value = Health;
                            if (!isEnemy)
                            {
                                battle.LoadRes();
                            }
                        }
                    }
                    else
                    {
                        Die();
                    }
                }
            }
        }
    }
    /// <summary>
    /// Runs once, guarded by dead; it stops animation layers, takes the fighter out of the shared
    /// record and schedules destruction.
    /// </summary>
    void Die()
    {
        if (!dead)
        {
            dead = true;
            sound.PlayOneShot(deathClip);
            aim.localRotation = Quaternion.identity;
            for (int i = 1; i < 7; i++)
            {
                anim.SetLayerWeight(i, 0);
            }
            anim.SetTrigger("Die");
            myRB.isKinematic = true;
            // The collider is moved 100 units up rather than disabled, which takes the body out of
            // the overlap and cast areas around the fighters.
            GetComponent<BoxCollider2D>().offset = new Vector2(0, 100f);
            if (!isEnemy)
            {
                // The player's record is added to lostPeople before ppl drops it; FindIndex must
                // find peopleID, or the indexing here and RemoveAt below throw.
                battle.lostPeople.Add(zfhdjson.ppl[zfhdjson.ppl.FindIndex(x => x.id == peopleID)]);
            }
            zfhdjson.lost++;
            zfhdjson.ppl.RemoveAt(zfhdjson.ppl.FindIndex(x => x.id == peopleID));
            canvas.SetActive(false);
            if (!isEnemy)
            {
                if (fence != null) fence.FreeFence();
                battle.DisableSelector(peopleID);
            }
            // Destroyed after 2 s, which leaves time for the Die animation.
            Destroy(gameObject, 2f);
        }
    }

    /// <summary>
    /// Refills the clip to clipsize at once; rounds leave zfhdjson.bb only when fired, so the
    /// reload itself costs nothing. reload stays set until the reload sound stops, at the m1 label.
    /// With an empty pool it clears reload and leaves the clip as it is, so NewTargeting punches
    /// next.
    /// </summary>
    void ReloadGun()
    {
        if (zfhdjson.bb > 0)
        {
            reload = true;
            if (!isEnemy)
            {
                battle.LoadRes();
            }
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
    /// Puts gun and head level and hangs the arms at -72.2 and -82.2 degrees.
    /// </summary>
    public void StartPosition()
    {
        gun.transform.rotation = Quaternion.Euler(0, 0, 0);
        arm1.transform.rotation = Quaternion.Euler(0, 0, -72.2f);
        arm2.transform.rotation = Quaternion.Euler(0, 0, -82.2f);
        head.transform.rotation = Quaternion.Euler(0, 0, 0);
    }
    /// <summary>
    /// The destination is raised 0.42 above newDest, and the fighter faces it. The first call
    /// teleports to the target row and sorts at once. Later calls re-sort before walking only when
    /// heading lower on screen, and Update re-sorts on arrival, so a fighter walking up keeps its
    /// front layering until it gets there.
    /// </summary>
    public void SetPosition(Vector2 newDest)
    {
        onPosition = false;
        destination = newDest + new Vector2(0, 0.42f);
        if (destination.x >= myTransform.position.x)
        {
            myTransform.localScale = new Vector3(-currentScale, currentScale, currentScale);
        }
        else
        {
            myTransform.localScale = new Vector3(currentScale, currentScale, currentScale);
        }
        if (isStart)
        {
            myTransform.position = new Vector3(myTransform.position.x, destination.y, myTransform.position.z);
            SetSortingOrder();
            isStart = false;
        }
        else
        {
            if (destination.y < myTransform.position.y)
            {
                SetSortingOrder();
            }
        }
        isWalk = true;
        anim.SetFloat("Speed", 5);
        anim.SetBool("isBattle", true);
        anim.ResetTrigger("Stop");
        anim.SetTrigger("Walk");
        aim.localRotation = Quaternion.identity;
    }
    /// <summary>
    /// Stops 0.8 of its own collider width short of the target, on the side it approaches from, at
    /// the target's y with no 0.42 offset. Unlike SetPosition it leaves onPosition alone and does
    /// not set isBattle.
    /// </summary>
    public void SetPunchPosition(Vector2 newDest)
    {
        if (newDest.x >= myTransform.position.x)
        {
            myTransform.localScale = new Vector3(-currentScale, currentScale, currentScale);
            destination = newDest - new Vector2(coll.bounds.size.x * 0.8f, 0);
        }
        else
        {
            myTransform.localScale = new Vector3(currentScale, currentScale, currentScale);
            destination = newDest + new Vector2(coll.bounds.size.x * 0.8f, 0);
        }
        if (destination.y < myTransform.position.y)
        {
            SetSortingOrder();
        }
        isWalk = true;
        anim.SetFloat("Speed", 5);
        anim.ResetTrigger("Stop");
        anim.SetTrigger("Walk");
        aim.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// Base order by destination y: below -4 gives 122, below -3 gives 62, below -2 gives 22,
    /// otherwise 0, so rows lower on screen draw over higher ones. Example: y -3.5 gives arm2 62,
    /// body 65, head 69. The long-gun reorder matches OnEnable.
    /// </summary>
    void SetSortingOrder()
    {
        int value = 0;
        if(destination.y < -4)
        {
            value = 122;
        }
        else if (destination.y < -3)
        {
            value = 62;
        }
        else if (destination.y < -2)
        {
            value = 22;
        }
        arm2.sortingOrder = value;
        leg2.sortingOrder = arm2.sortingOrder + 1;
        leg1.sortingOrder = arm2.sortingOrder + 2;
        body.sortingOrder = arm2.sortingOrder + 3;
        gun.sortingOrder = body.sortingOrder + 1;
        gunclip.sortingOrder = body.sortingOrder + 2;
        arm1.sortingOrder = body.sortingOrder + 3;
        head.sortingOrder = body.sortingOrder + 4;
        switch (guntype)
        {
            case GunsData.GunType.Dragunov:
            case GunsData.GunType.M21:
            case GunsData.GunType.Remington:
            case GunsData.GunType.Mosin:
            case GunsData.GunType.Tokarev:
                head.sortingOrder = body.sortingOrder + 1;
                gun.sortingOrder = body.sortingOrder + 2;
                gunclip.sortingOrder = body.sortingOrder + 3;
                arm1.sortingOrder = body.sortingOrder + 4; break;
        }
    }
    #region External
    /// <summary>
    /// Starts the fight: the player shows only the attack button, since isSit starts true; an enemy
    /// schedules its first stand-up 1.5 to 10 s ahead.
    /// </summary>
    public void Fight()
    {
        isFight = true;
        canvas.SetActive(true);
        if(!isEnemy)
        {
            attackButton.SetActive(true);
            defendButton.SetActive(false);
        }
        else
        {
            timetoattack = (Time.time + Random.Range(1.5f, 10f));
        }
    }

    /// <summary>
    /// The player walks to x = -20 on its own row; an enemy only stops fighting. Because
    /// SetPosition runs, arrival in Update still calls Defend or Attack.
    /// </summary>
    public void Runaway()
    {
        isFight = false;
        canvas.SetActive(false);
        if (!isEnemy)
        {
            anim.ResetTrigger("Shoot");
            anim.ResetTrigger("Reload");
            anim.ResetTrigger("Sit");
            anim.ResetTrigger("Stand");
            anim.ResetTrigger("Stop");
            SetPosition(new Vector2(-20, myTransform.position.y));
        }
    }
    /// <summary>
    /// Only stops targeting; the canvas stays up.
    /// </summary>
    public void StopFight()
    {
        isFight = false;
    }
    /// <summary>
    /// Read by Update for enemies only; Attack, Defend, Fight and DelayedAlert set them.
    /// </summary>
    float timetoattack, timetodefend;
    /// <summary>
    /// Stands up, so Update lets NewTargeting run. The player swaps buttons and an enemy picks when
    /// to sit back down; stale Shoot and Reload triggers are cleared first.
    /// </summary>
    public void Attack()
    {
        if(!isEnemy)
        {
            attackButton.SetActive(false);
            defendButton.SetActive(true);
        }
        else
        {
            timetodefend = (Time.time + Random.Range(1.5f, 10f));
        }
        anim.ResetTrigger("Shoot");
        anim.ResetTrigger("Reload");
        anim.SetTrigger("Stand");
        isSit = false;
    }
    /// <summary>
    /// Sits down, which stops targeting and makes bullets meet the fence in TakeDamage; it also
    /// ends a running GunLock early.
    /// </summary>
    public void Defend()
    {
        if (!isEnemy)
        {
            attackButton.SetActive(true);
            defendButton.SetActive(false);
        }
        else
        {
            timetoattack = (Time.time + Random.Range(1.5f, 10f));
        }
        anim.ResetTrigger("Shoot");
        anim.ResetTrigger("Reload");
        anim.SetTrigger("Sit");
        isSit = true;
    }
    #endregion
    #region Enemy
    /// <summary>
    /// Only enemies react, after a random delay.
    /// </summary>
    public void Alert()
    {
        if (isEnemy)
        {
            StartCoroutine(DelayedAlert());
        }
    }
    /// <summary>
    /// After 0.51 to 2.51 s, takes the first non-null unlocked fence in battle.enemyfences, locks
    /// it, links fence and fighter both ways and walks to the fence's selector. With no fence free,
    /// the enemy stands in the open and pushes timetodefend an hour ahead, so it keeps standing.
    /// </summary>
    IEnumerator DelayedAlert()
    {
        yield return new WaitForSeconds(Random.Range(0.51f, 2.51f));
        if (!dead)
        {
            bool b = false;
            for (int i = 0; i < battle.enemyfences.Count; i++)
            {
                if (battle.enemyfences[i] != null)
                {
                    if (!battle.enemyfences[i].isLocked)
                    {
                        fence = battle.enemyfences[i];
                        battle.enemyfences[i].LockFence();
                        battle.enemyfences[i].surv = this;
                        SetPosition(battle.enemyfences[i].selector.transform.position);
                        b = true;
                        break;
                    }
                }
            }
            if (!b)
            {
                anim.ResetTrigger("Shoot");
                anim.ResetTrigger("Reload");
                anim.SetTrigger("Stand");
                isSit = false;
                timetodefend = (Time.time + 3600);
            }
        }
    }
    #endregion
}
