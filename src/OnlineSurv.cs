/*
 * Controls one survivor in a home scene. Start builds its look, sorting order, animation layer and
 * weapon stats from home data, and finds this survivor's gun entry in the ZFHDJSON record. Each
 * frame Update drags the survivor while it is held in move mode, then NewTargeting picks the first
 * unobstructed enemy in range at an allowed angle and shoots, reloads or punches. Shots spend
 * bullets from the record and wear the gun through GunAmortization, which may break it or start a
 * GunLock jam. TakeDamage spends meds to revive or calls Die, which removes the person from the
 * record; Start must run first because it sets zfhdjson and gunIndex.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OnlineSurv : MonoBehaviour
{
    public OnlineHome home;
    public Animator anim;
    public int skin;
    public string peopleID;
    public GunsData.GunType guntype;
    public SpriteRenderer head, body, arm1, arm2, leg1, leg2, gun, gunclip;
    public Rigidbody2D myRB;
    /// <summary>
    /// firePoint is where shots and the muzzle effect start; aim is the part GoodAngle rotates
    /// toward a target.
    /// </summary>
    public Transform firePoint, aim;
    public bool isFight;
    public int sortingID;
    public int ST, HP, LV;
    public GameObject radar;
    public BoxCollider2D coll;
    /// <summary>
    /// Melee damage per punch, set in Start to 20 plus 3 per ST point, so ST 5 gives 35.
    /// </summary>
    private float handDamage;
    [Header("Audio")]
    public AudioSource sound;
    public AudioClip takeClip, dropClip, bodydropClip, shootClip, reloadClip, hitClip, deathClip, lockClip;
    private bool isMoveMode;
    private bool dragging;
    /// <summary>
    /// Distance from the camera to the survivor when the drag began; Update projects the mouse ray
    /// this far to place it.
    /// </summary>
    private float dragDistance;
    private bool isShotgun;
    /// <summary>
    /// fireRate is the number of seconds between actions; NewTargeting does nothing until Time.time
    /// passes timeToFire.
    /// </summary>
    private float fireRate, timeToFire, damage;
    private int clipsize;
    /// <summary>
    /// Weapon range in world units: the gun spec distance divided by 50, so 250 becomes 5.
    /// </summary>
    private float distance;
    /// <summary>
    /// True while a reload or a jam is playing; NewTargeting skips firing until it clears.
    /// </summary>
    private bool reload;
    /// <summary>
    /// Rounds left in the current clip, refilled to clipsize by ReloadGun.
    /// </summary>
    private int clip;
    private Vector3 dragPoint;
    private bool dead;
    /// <summary>
    /// Layer masks set in Start: enemies to target, and rooms that block line of sight.
    /// </summary>
    private int mask, roomMask;
    /// <summary>
    /// Search radius for enemies: the horizontal offset from body to firePoint plus the weapon
    /// range.
    /// </summary>
    private float rayDistance;
    private Transform myTransform;
    /// <summary>
    /// The default of 100 is overwritten in Start with 100 plus 20 per HP point.
    /// </summary>
    public float Health = 100;
    /// <summary>
    /// Record taken from home in Start; bullets, meds, guns and people are changed on it, most
    /// changes followed by home.LoadRes.
    /// </summary>
    private OnlineJSON.ZFHDJSON zfhdjson;
    /// <summary>
    /// gunlocked is true during a GunLock jam; gunbroken is set once the gun's hp is -1, after
    /// which the survivor only punches.
    /// </summary>
    private bool gunlocked, gunbroken;
    /// <summary>
    /// Position of this survivor's gun in zfhdjson.guns, matched by own == peopleID.
    /// </summary>
    private int gunIndex;
    private void Start()
    {
        // HP 2 gives 140 health.
        Health = 100 + 20f*HP;
        handDamage = 20 + 3f * ST;
        mask = LayerMask.GetMask("EnemyLayer");
        roomMask = LayerMask.GetMask("RoomsLayer");
        // One skin index selects every body-part sprite, so all parts come from the same set.
        head.sprite = home.peopleData.head[skin];
        body.sprite = home.peopleData.body[skin];
        arm1.sprite = home.peopleData.arm1[skin];
        arm2.sprite = home.peopleData.arm2[skin];
        leg1.sprite = home.peopleData.leg1[skin];
        leg2.sprite = home.peopleData.leg2[skin];
        // The spec for guntype; the same index supplies the sprite, sounds and stats below.
        var index = home.gunsData.gunspecs.FindIndex(x => x.type == guntype);
        gun.sprite = home.gunsData.gunspecs[index].gunsprite;
        shootClip = home.gunsData.gunspecs[index].shot;
        reloadClip = home.gunsData.gunspecs[index].reload;
        // reloadClip becomes the source's main clip, so sound.Play in ReloadGun and GunLock plays
        // it, while shots use PlayOneShot.
        sound.clip = reloadClip;
        // Only these three types are shotguns: they show a clip sprite and use the pellet casts in
        // NewTargeting.
        if (guntype == GunsData.GunType.Ithaca || guntype == GunsData.GunType.Mossberg || guntype == GunsData.GunType.Winchester)
        {
            isShotgun = true;
            gunclip.sprite = home.gunsData.gunspecs[index].clipsprite;
            gunclip.gameObject.SetActive(true);
        }
        else
        {
            isShotgun = false;
            gunclip.gameObject.SetActive(false);
        }
        // Each survivor gets a band of 10 sorting orders from sortingID; sortingID 1 puts arm2 at
        // 30, body at 33 and head at 37.
        arm2.sortingOrder = 20 + sortingID * 10;
        leg2.sortingOrder = arm2.sortingOrder + 1;
        leg1.sortingOrder = arm2.sortingOrder + 2;
        body.sortingOrder = arm2.sortingOrder + 3;
        gun.sortingOrder = body.sortingOrder + 1;
        gunclip.sortingOrder = body.sortingOrder + 2;
        arm1.sortingOrder = body.sortingOrder + 3;
        head.sortingOrder = body.sortingOrder + 4;
        // animID picks which of animator layers 1 to 6 carries the weapon pose; a type not listed
        // keeps 0, leaving all six layers off.
        int animID = 0;
        switch (guntype)
        {
            case GunsData.GunType.DE:
            case GunsData.GunType.Glock:
            case GunsData.GunType.Makarov:
            case GunsData.GunType.Colt:
            case GunsData.GunType.SigSauer:
                animID = 1;
                break;
            case GunsData.GunType.Ingram:
                animID = 2;
                break;
            case GunsData.GunType.Dragunov:
            case GunsData.GunType.M21:
            case GunsData.GunType.Remington:
            case GunsData.GunType.Mosin:
            case GunsData.GunType.Tokarev:
                // For these rifles the head moves behind the gun and front arm: with body 33, head
                // 34, gun 35, clip 36, arm1 37.
                head.sortingOrder = body.sortingOrder + 1;
                gun.sortingOrder = body.sortingOrder + 2;
                gunclip.sortingOrder = body.sortingOrder + 3;
                arm1.sortingOrder = body.sortingOrder + 4;
                animID = 3;
                break;
            case GunsData.GunType.AK47:
                animID = 4;
                break;
            case GunsData.GunType.M16:
            case GunsData.GunType.MP5:
            case GunsData.GunType.AKS74:
            case GunsData.GunType.Zastava:
                animID = 5;
                break;
            case GunsData.GunType.Ithaca:
            case GunsData.GunType.Mossberg:
            case GunsData.GunType.Winchester:
                animID = 6;
                break;
        }
        // Only the layer equal to animID gets weight 1; layer 0 is left untouched.
        for (int i = 1; i <= 6; i++)
        {
            if (i != animID)
            {
                anim.SetLayerWeight(i, 0);
            }
            else
            {
                anim.SetLayerWeight(i, 1f);
            }
        }
        distance = home.gunsData.gunspecs[index].distance / 50f;
        fireRate = home.gunsData.gunspecs[index].firerate;
        clipsize = home.gunsData.gunspecs[index].clipsize;
        damage = home.gunsData.gunspecs[index].damage;
        // The survivor starts with a full clip and no reload running.
        clip = clipsize;
        reload = false;
        StartPosition();
        myTransform = transform;
        // Measured after StartPosition, so the fire point is in its rest pose.
        rayDistance = Mathf.Abs((myTransform.position - firePoint.position).x) + distance;
        zfhdjson = home.GetZFHDJSON();
        // A stored hp of -1 marks the gun as already broken.
        gunIndex = zfhdjson.guns.FindIndex(x => x.own == peopleID);
        if(zfhdjson.guns[gunIndex].hp==-1)
        {
            gunbroken = true;
        }
        // Physics moves the survivor freely for 60 frames before the x lock applies.
        StartCoroutine(RBlockX());
    }
    /// <summary>
    /// Waits 60 end-of-frame yields, then freezes x position and rotation so the survivor moves
    /// only vertically; OnMouseDown lifts the x lock and OnMouseUp starts this again after a drop.
    /// </summary>
    IEnumerator RBlockX()
    {
        for(int i=0;i<60;i++)
        {
            yield return new WaitForEndOfFrame();
        }
        myRB.constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezeRotation;
    }
    /// <summary>
    /// In move mode, picks the survivor up: the body turns kinematic, a radar sized to weapon range
    /// appears at the fire point, and only rotation stays frozen while dragging.
    /// </summary>
    void OnMouseDown()
    {
        if (isMoveMode)
        {
            myRB.isKinematic = true;
            dragDistance = Vector3.Distance(myTransform.position, Camera.main.transform.position);
            dragging = true;
            sound.PlayOneShot(takeClip);
            anim.SetTrigger("Take");
            radar.SetActive(true);
            SetRadar();
            myRB.constraints = RigidbodyConstraints2D.FreezeRotation;
        }
    }
    /// <summary>
    /// Drops the survivor only if a drag began; physics resumes and the x lock returns after 60
    /// frames.
    /// </summary>
    void OnMouseUp()
    {
        if (isMoveMode && dragging)
        {
            dragging = false;
            myRB.isKinematic = false;
            sound.PlayOneShot(dropClip);
            anim.ResetTrigger("Take");
            anim.SetTrigger("Drop");
            radar.SetActive(false);
            StartCoroutine(RBlockX());
        }
    }
    private void SetRadar()
    {
        // Scale grows with range plus 0.5: range 5 gives 27.5 by 55 by 27.5.
        radar.transform.localScale = new Vector3((distance + 0.5f) * 5, (distance + 0.5f) * 10, (distance + 0.5f) * 5);
        radar.transform.position = firePoint.position;
    }
    // Update is called once per frame
    void Update()
    {
        // The mouse ray is cut at the pick-up depth and clamped to the room collider's bounds; the
        // x limits are the bounds times 1.05 and 0.95, so bounds of -10 and 10 give -10.5 and 9.5.
        if (dragging)
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            Vector3 rayPoint = ray.GetPoint(dragDistance);
            rayPoint.z = myTransform.position.z;
            myTransform.position = new Vector3(Mathf.Clamp(rayPoint.x, home.roomCollider.bounds.min.x * 1.05f, home.roomCollider.bounds.max.x * 0.95f), Mathf.Clamp(rayPoint.y, home.roomCollider.bounds.min.y, home.roomCollider.bounds.max.y), transform.position.z);
        }
        // Targeting runs every frame, even while the survivor is being dragged.
        NewTargeting();
    }
    /// <summary>
    /// Facing flag set in NewTargeting; the survivor starts facing left.
    /// </summary>
    bool isLeft = true;
    /// <summary>
    /// Turns the target's world angle into the aim's local angle for the current facing, accepts it
    /// only within 50 degrees of straight ahead, and rotates the aim only when it is accepted.
    /// </summary>
    private bool GoodAngle(float eulerAngles)
    {
        if (isLeft)
        {
            // Facing left, a target straight left at 180 maps to 360, which is straight ahead;
            // facing right, the angle is negated because the sprite is mirrored.
            eulerAngles = 180f + eulerAngles;
        }
        else
        {
            eulerAngles = 360f - eulerAngles;
        }
        // Wraps into 0 to 360: 315 minus ceil(315/360)*360 gives -45, and adding 360 gives 315,
        // which passes; an exact multiple of 360 gives 0.
        float angle = eulerAngles - Mathf.CeilToInt(eulerAngles / 360f) * 360f;
        if (angle < 0f)
        {
            angle += 360f;
        }
        if (angle >= 310f || angle <= 50f)
        {
            aim.localRotation = Quaternion.Euler(0f, 0f, eulerAngles);
            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// Does nothing when dead, outside a fight, or before timeToFire. Among enemies within
    /// rayDistance it takes the first with a clear line that also passes GoodAngle, faces it, acts
    /// once and stops scanning.
    /// </summary>
    void NewTargeting()
    {
        if (!dead && isFight)
        {
            if (Time.time > timeToFire)
            {
                if (!reload)
                {
                    var colls = Physics2D.OverlapCircleAll(myTransform.position, rayDistance, mask);
                    if (colls.Length != 0)
                    {
                        for (int i = 0; i < colls.Length; i++)
                        {
                            // A room-layer hit before the enemy means a wall is between them, so
                            // that enemy is skipped.
                            if (!Physics2D.Raycast(myTransform.position, colls[i].transform.position - myTransform.position, Vector2.Distance(myTransform.position, colls[i].transform.position), roomMask))
                            {
                                // A scale of 0.2 faces left and -0.2 mirrors the survivor to face
                                // right; isLeft also sets the muzzle effect flip.
                                if (colls[i].transform.position.x <= myTransform.position.x)
                                {
                                    myTransform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
                                    isLeft = true;
                                }
                                else
                                {
                                    myTransform.localScale = new Vector3(-0.2f, 0.2f, 0.2f);
                                    isLeft = false;
                                }
                                Vector2 dir = colls[i].transform.position - myTransform.position;
                                float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
                                if (GoodAngle(angle))
                                {
                                    // Non-shotgun: each shot damages the chosen enemy directly,
                                    // with no hit test.
                                    if (!isShotgun)
                                    {
                                        // With no bullets or a broken gun, the survivor punches
                                        // instead.
                                        if (zfhdjson.blts > 0 && !gunbroken)
                                        {
                                            if (clip > 0)
                                            {
                                                // Each shot costs one clip round and one bullet from
                                                // the record, then may wear the gun.
                                                timeToFire = Time.time + fireRate;
                                                sound.PlayOneShot(shootClip);
                                                home.shotParticle.transform.position = firePoint.position;
                                                home.shotParticle.transform.rotation = firePoint.rotation;
                                                if (isLeft)
                                                {
                                                    home.shotParticle.transform.localScale = Vector3.one;
                                                }
                                                else
                                                {
                                                    home.shotParticle.transform.localScale = new Vector3(-1, 1, 1);
                                                }
                                                home.shotParticle.Emit(1);
                                                colls[i].GetComponent<OnlineZombie>().TakeDamage(damage, peopleID);
                                                anim.SetTrigger("Shoot");
                                                clip--;
                                                zfhdjson.blts--;
                                                home.LoadRes();
                                                GunAmortization();
                                            }
                                            else
                                            {
                                                // An empty clip costs one fire interval and starts a
                                                // reload.
                                                timeToFire = Time.time + fireRate;
                                                ReloadGun();
                                            }
                                        }
                                        else
                                        {
                                            Punch();
                                        }
                                    }
                                    else
                                    {
                                        // Shotgun: fired records whether the clip had a round; the
                                        // sound, muzzle effect and clip decrement happen once per
                                        // blast, before the pellets.
                                        bool fired = clip > 0;
                                        if (fired & zfhdjson.blts > 0 && !gunbroken)
                                        {
                                            sound.PlayOneShot(shootClip);
                                            anim.SetTrigger("Shoot");
                                            timeToFire = Time.time + fireRate;
                                            clip--;
                                            home.shotParticle.transform.position = firePoint.position;
                                            home.shotParticle.transform.rotation = firePoint.rotation;
                                            if (isLeft)
                                            {
                                                home.shotParticle.transform.localScale = Vector3.one;
                                            }
                                            else
                                            {
                                                home.shotParticle.transform.localScale = new Vector3(-1, 1, 1);
                                            }
                                            home.shotParticle.Emit(1);
                                        }
                                        // Four pellet casts, each a 0.2-radius circle turned up to
                                        // about 10 degrees off the barrel, with direction flipped
                                        // by facing, reaching distance + 2. Each pellet that hits
                                        // deals full damage and costs one bullet, so one blast can
                                        // spend up to four.
                                        for (int raynum = 0; raynum < 4; raynum++)
                                        {
                                            var ray = Physics2D.CircleCast(myTransform.position, 0.2f, Quaternion.Euler(0f, 0f, Random.Range(-10.1f, 10.1f)) * firePoint.right * -1f * Mathf.Sign(myTransform.localScale.x), distance + 2, mask);
                                            if (ray.collider != null)
                                            {
                                                if (zfhdjson.blts > 0 && !gunbroken)
                                                {
                                                    // With an empty clip, the first pellet that reaches
                                                    // an enemy starts a reload instead; pellets that
                                                    // miss do nothing.
                                                    if (fired)
                                                    {
                                                        ray.collider.GetComponent<OnlineZombie>().TakeDamage(damage, peopleID);
                                                        zfhdjson.blts--;
                                                        home.LoadRes();
                                                        GunAmortization();
                                                    }
                                                    else
                                                    {
                                                        timeToFire = Time.time + fireRate;
                                                        ReloadGun();
                                                        break;
                                                    }
                                                }
                                                else
                                                {
                                                    Punch();
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    // Only one enemy is handled per frame, whatever the action.
                                    break;
                                }
                            }
                        }

                    }
                }
                // A normal reload ends once its sound stops and timeToFire has passed; a jam ends
                // only when GunLock finishes.
                if (reload && !sound.isPlaying && !gunlocked)
                {
                    reload = false;
                }
            }
        }
    }
    /// <summary>
    /// Hits one enemy overlapping the survivor's own box collider; if none overlaps, nothing
    /// happens and timeToFire is unchanged. A hit delays the next action by a random 0.1 to 1
    /// second and plays a random melee clip.
    /// </summary>
    void Punch()
    {
        Collider2D ray = Physics2D.OverlapArea(coll.bounds.min, coll.bounds.max, mask);
        if (ray)
        {
            timeToFire = Time.time + Random.Range(0.1f, 1f);
            ray.gameObject.GetComponent<OnlineZombie>().TakeDamage(handDamage, peopleID);
            sound.PlayOneShot(home.meleeHits[Random.Range(0, home.meleeHits.Length)]);
            anim.SetTrigger("Punch");
        }
    }
    /// <summary>
    /// Runs after each bullet spent. With a 10% chance the gun loses 1 hp, and reaching 0 stores -1
    /// and breaks it. An unbroken gun then jams with chance 0.1 - hp/1000: hp 40 gives 6%, and hp
    /// 100 or more never jams.
    /// </summary>
    void GunAmortization()
    {
        if(zfhdjson.guns[gunIndex].hp!=-1)
        {
            if(Random.value<=0.1f)
            {
                zfhdjson.guns[gunIndex].hp-=1;
                if(zfhdjson.guns[gunIndex].hp<=0)
                {
                    zfhdjson.guns[gunIndex].hp = -1;
                    gunbroken = true;
                }
            }
        }
        if(!gunbroken && !gunlocked && Random.value<0.1f-(zfhdjson.guns[gunIndex].hp/1000f))
        {
            StartCoroutine(GunLock(zfhdjson.guns[gunIndex].hp));
        }
    }
    /// <summary>
    /// Plays a jam. reload and gunlocked block firing and the end-of-reload check until it
    /// finishes; the clip is not refilled.
    /// </summary>
    IEnumerator GunLock(int locks)
    {
        reload = true;
        gunlocked = true;
        anim.ResetTrigger("Shoot");
        anim.ResetTrigger("Reload");
        // Rounds = 10 - round(hp/10), so hp 40 gives 6 rounds, each with a reload sound and a 0.31
        // to 0.51 second wait.
        locks = 10 - Mathf.RoundToInt(locks / 10f);
        for (int i = 0; i<locks;i++)
        {
            sound.Play();
            anim.SetTrigger("Reload");
            yield return new WaitForSeconds(Random.Range(0.31f, 0.51f));
            // The click count is rolled again from 1 to 4 at every loop check, so it varies.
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
    /// A thud plays on any collision, but only while move mode is on.
    /// </summary>
    void OnCollisionEnter2D(Collision2D collision)
    {
        if (isMoveMode)
        {
            sound.PlayOneShot(bodydropClip);
        }
    }
    /// <summary>
    /// home.swipe stays disabled while survivors can be dragged; DisableMove turns it back on.
    /// </summary>
    public void EnableMove()
    {
        isMoveMode = true;
        home.swipe.enabled = false;
    }
    public void DisableMove()
    {
        isMoveMode = false;
        home.swipe.enabled = true;
    }
    /// <summary>
    /// Each hit is ignored with chance 0.05 * LV, so LV 4 dodges 20%. When health drops below zero,
    /// one med usually restores full health; with a 5% chance the survivor dies instead if day is
    /// above 1. With no meds left it dies.
    /// </summary>
    public void TakeDamage(float damageHit)
    {
        if(!dead && Random.value>=0.05f*LV)
        {
            if(!sound.isPlaying)
            {
                sound.PlayOneShot(hitClip);
            }
            Health -= damageHit;
            // Health of exactly 0 does not count as down; it must go below 0.
            if(Health<0)
            {
                if(zfhdjson.meds>0)
                {
                    if(Random.value<0.05f)
                    {
                        // On day 1 the 5% roll still revives, so a survivor can die with meds left
                        // only on later days.
                        if (zfhdjson.day > 1)
                        {
                            Die();
                        }
                        else
                        {
                            zfhdjson.meds -= 1;
                            Health = 100 + 20f * HP;
                            home.LoadRes();
                        }
                    }
                    else
                    {
                        zfhdjson.meds -= 1;
                        Health = 100 + 20f * HP;
                        home.LoadRes();
                    }
                }
                else
                {
                    Die();
                }
            }
        }
    }
    /// <summary>
    /// Marks the survivor dead, clears the aim and weapon layers, plays the death animation, makes
    /// the body kinematic and shifts its collider 100 units up. The record counts a loss, removes
    /// the person by id and frees the gun by clearing its owner; the object is destroyed after 5
    /// seconds.
    /// </summary>
    private void Die()
    {
        dead = true;
        sound.PlayOneShot(deathClip);
        aim.localRotation = Quaternion.identity;
        for (int i = 1; i <= 6; i++)
        {
            anim.SetLayerWeight(i, 0);
        }
        anim.SetTrigger("Die");
        myRB.isKinematic = true;
        GetComponent<BoxCollider2D>().offset = new Vector2(0, 100);
        zfhdjson.lost += 1;
        zfhdjson.ppl.RemoveAt(zfhdjson.ppl.FindIndex(x => x.id == peopleID));
        var gunIndex = zfhdjson.guns.FindIndex(x => x.own == peopleID);
        zfhdjson.guns[gunIndex].own = "";
        Destroy(gameObject, 5f);
    }
    /// <summary>
    /// Refills the clip to clipsize at once without taking bullets from the reserve; reload stays
    /// true until the reload sound ends, as checked in NewTargeting. With no bullets left, no
    /// reload starts.
    /// </summary>
    private void ReloadGun()
    {
        if (zfhdjson.blts > 0)
        {
            reload = true;
            home.LoadRes();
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
    /// Resets the gun, arms and head to fixed rest rotations in world space; Start calls it before
    /// measuring rayDistance.
    /// </summary>
    public void StartPosition()
    {
        gun.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
        arm1.transform.rotation = Quaternion.Euler(0f, 0f, -72.2f);
        arm2.transform.rotation = Quaternion.Euler(0f, 0f, -82.2f);
        head.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
    }
}
