/*
 * Drives one raid survivor each frame. FindTarget picks the nearest living enemy in gun range.
 * Without one, the survivor hits a blocking fence or, as an attacker, walks right; with one, it
 * faces and aims, then shoots, reloads or punches. Its fields must be filled before the object is
 * activated, because OnEnable reads raid, skin, guntype, isDefender, peopleID and zfhdjson.
 * Shooting, gun wear, medkits and death all change the shared owner data: bullets, guns, meds and
 * the people list. The dead flag stops Update and damage and makes other survivors ignore this
 * one.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// A survivor in a raid, from one inactive prefab for both sides: an attacker of the raiding
/// player (tag "Surv", RaidLayer) walks in from the left and fights the house's zombies and
/// defenders; a defender of the house (tag "Enemy", EnemyLayer) holds its place and fights the
/// attackers. Both shoot with their owner's bullets, punch without them, and set up in OnEnable
/// from the fields the raid fills in.
/// </summary>
public class OnlineSurvRaid : MonoBehaviour
{
    public Animator anim;
    public int skin;
    public string peopleID;
    public GunsData.GunType guntype;
    public SpriteRenderer head, body, arm1, arm2, leg1, leg2, gun, gunclip;
    public Transform firePoint, aim;
    public int ST, HP, LV;
    public int sortingID;
    public BoxCollider2D coll;
    public AudioSource sound;
    public AudioClip shootClip, reloadClip, hitClip, deathClip;
    public float Health = 100;

    [HideInInspector]
    public OnlineRaid raid;
    [HideInInspector]
    public bool isDefender;
    [HideInInspector]
    public bool isOnline;
    [HideInInspector]
    public OnlineJSON.ZFHDJSON zfhdjson;

    private float handDamage;
    private bool isShotgun;
    private float fireRate, timeToFire, damage, distance;
    private int clipsize, clip;
    private bool reload;
    private bool dead;
    private int mask;
    private Transform myTransform;
    private float currentScale;
    private bool gunbroken;
    private int gunIndex;
    private OnlineFence blockingFence;

    private void OnEnable()
    {
        myTransform = transform;
        currentScale = Mathf.Abs(myTransform.localScale.y);
        // Stats scale the survivor: HP 3 gives 160 health, and ST 5 gives 35 per punch.
        Health = 100 + 20f * HP;
        handDamage = 20 + 3f * ST;
        // Each side takes the other side's layer as its mask, so scans and punches find only
        // opponents.
        if (isDefender)
        {
            gameObject.tag = "Enemy";
            gameObject.layer = LayerMask.NameToLayer("EnemyLayer");
            mask = LayerMask.GetMask("RaidLayer");
        }
        else
        {
            gameObject.tag = "Surv";
            gameObject.layer = LayerMask.NameToLayer("RaidLayer");
            mask = LayerMask.GetMask("EnemyLayer");
        }
        head.sprite = raid.peopleData.head[skin];
        body.sprite = raid.peopleData.body[skin];
        arm1.sprite = raid.peopleData.arm1[skin];
        arm2.sprite = raid.peopleData.arm2[skin];
        leg1.sprite = raid.peopleData.leg1[skin];
        leg2.sprite = raid.peopleData.leg2[skin];
        // The gun's sprite, sounds and combat numbers all come from the spec entry that matches
        // guntype.
        int index = raid.gunsData.gunspecs.FindIndex(x => x.type == guntype);
        gun.sprite = raid.gunsData.gunspecs[index].gunsprite;
        shootClip = raid.gunsData.gunspecs[index].shot;
        reloadClip = raid.gunsData.gunspecs[index].reload;
        // The reload clip sits on the source itself, so ReloadGun can Play it and Update can wait
        // on isPlaying.
        sound.clip = reloadClip;
        // Only these three types fire pellets and show the clip sprite.
        isShotgun = guntype == GunsData.GunType.Ithaca || guntype == GunsData.GunType.Mossberg || guntype == GunsData.GunType.Winchester;
        gunclip.sprite = raid.gunsData.gunspecs[index].clipsprite;
        gunclip.gameObject.SetActive(isShotgun);
        // Each sortingID gets its own block of ten orders, so the parts of overlapping survivors
        // do not interleave: sortingID 2 runs from arm2 at 40 to head at 47.
        arm2.sortingOrder = 20 + sortingID * 10;
        leg2.sortingOrder = arm2.sortingOrder + 1;
        leg1.sortingOrder = arm2.sortingOrder + 2;
        body.sortingOrder = arm2.sortingOrder + 3;
        gun.sortingOrder = body.sortingOrder + 1;
        gunclip.sortingOrder = body.sortingOrder + 2;
        arm1.sortingOrder = body.sortingOrder + 3;
        head.sortingOrder = body.sortingOrder + 4;
        // The spec distance is divided by 50 to give world units, so 400 becomes a range of 8.
        distance = raid.gunsData.gunspecs[index].distance / 50f;
        fireRate = raid.gunsData.gunspecs[index].firerate;
        clipsize = raid.gunsData.gunspecs[index].clipsize;
        damage = raid.gunsData.gunspecs[index].damage;
        clip = clipsize;
        // gunIndex is -1 when the owner's guns list has no gun for this person, and wear is then
        // skipped. A gun already at -1 starts broken.
        gunIndex = zfhdjson.guns.FindIndex(x => x.own == peopleID);
        gunbroken = gunIndex != -1 && zfhdjson.guns[gunIndex].hp == -1;
        anim.SetTrigger(isDefender ? "Stand" : "Walk");
    }

    void Update()
    {
        if (dead)
        {
            return;
        }
        Collider2D target = FindTarget();
        if (target == null)
        {
            // Once the blocking fence is destroyed it compares equal to null, and the attacker
            // walks on.
            if (blockingFence != null)
            {
                HitFence();
            }
            else if (!isDefender)
            {
                // Attackers walk into the house until an enemy is in range.
                myTransform.localScale = new Vector3(-currentScale, currentScale, currentScale);
                // The walk runs at 0.8 units a second towards x 7.69, facing right through the
                // negative x scale.
                myTransform.position = Vector3.MoveTowards(myTransform.position, new Vector3(7.69f, myTransform.position.y, myTransform.position.z), 0.8f * Time.deltaTime);
            }
            return;
        }
        // timeToFire paces shots, reloads and punches alike.
        if (Time.time <= timeToFire)
        {
            return;
        }
        // During a reload nothing happens until the reload sound started by ReloadGun has stopped.
        if (reload)
        {
            if (!sound.isPlaying)
            {
                reload = false;
            }
            return;
        }
        bool isLeft = target.transform.position.x <= myTransform.position.x;
        // A positive x scale faces left; a negative one faces right.
        myTransform.localScale = new Vector3(isLeft ? currentScale : -currentScale, currentScale, currentScale);
        Vector2 dir = target.transform.position - myTransform.position;
        // The aim turns up or down towards the target on the side the survivor faces.
        aim.localRotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(dir.y, Mathf.Abs(dir.x)) * Mathf.Rad2Deg * (isLeft ? -1f : 1f));
        if (zfhdjson.blts <= 0 || gunbroken)
        {
            Punch(target);
        }
        else if (clip <= 0)
        {
            // An empty clip spends one fire interval starting the reload.
            timeToFire = Time.time + fireRate;
            ReloadGun();
        }
        else
        {
            timeToFire = Time.time + fireRate;
            sound.PlayOneShot(shootClip);
            anim.SetTrigger("Shoot");
            ParticleSystem shot = isDefender ? raid.shotParticle_def : raid.shotParticle_atk;
            shot.transform.position = firePoint.position;
            shot.Emit(1);
            // One blast uses one clip slot, however many pellets it fires.
            clip--;
            // A shotgun's blast hits with up to four pellets, each spending a bullet.
            int pellets = isShotgun ? Random.Range(1, 5) : 1;
            // Pellets stop when the bullets run out, so a shotgun that rolls 4 with 2 bullets left
            // hits twice.
            for (int i = 0; i < pellets && zfhdjson.blts > 0; i++)
            {
                Hit(target, damage);
                zfhdjson.blts--;
                GunAmortization();
            }
            if (!isDefender)
            {
                raid.LoadRes();
            }
        }
    }

    /// <summary>
    /// The nearest living enemy within the gun's range.
    /// </summary>
    private Collider2D FindTarget()
    {
        Collider2D[] colls = Physics2D.OverlapCircleAll(myTransform.position, distance, mask);
        Collider2D best = null;
        float bestDist = float.MaxValue;
        for (int i = 0; i < colls.Length; i++)
        {
            // Dead zombies, dead survivors and any collider that is neither are skipped.
            if (!Alive(colls[i].gameObject))
            {
                continue;
            }
            float d = Vector2.Distance(colls[i].transform.position, myTransform.position);
            if (d < bestDist)
            {
                best = colls[i];
                bestDist = d;
            }
        }
        return best;
    }

    private static bool Alive(GameObject other)
    {
        OnlineZombieRaid zombie = other.GetComponent<OnlineZombieRaid>();
        if (zombie != null)
        {
            return !zombie.dead;
        }
        OnlineSurvRaid surv = other.GetComponent<OnlineSurvRaid>();
        return surv != null && !surv.dead;
    }

    private void Hit(Collider2D target, float hit)
    {
        OnlineZombieRaid zombie = target.GetComponent<OnlineZombieRaid>();
        if (zombie != null)
        {
            // Zombies are told who hit them: the attacker's peopleID, or "FENCE" for a defender.
            zombie.TakeDamage(hit, isDefender ? "FENCE" : peopleID);
        }
        else
        {
            // Anything here that is not a zombie has passed Alive, so it carries an
            // OnlineSurvRaid.
            target.GetComponent<OnlineSurvRaid>().TakeDamage(hit);
        }
    }

    /// <summary>
    /// Lands on an enemy overlapping this survivor; otherwise an attacker closes in and a defender
    /// waits.
    /// </summary>
    private void Punch(Collider2D target)
    {
        // A punch reaches only what overlaps the survivor's own collider box on the enemy mask.
        Collider2D hand = Physics2D.OverlapArea(coll.bounds.min, coll.bounds.max, mask);
        if (hand && Alive(hand.gameObject))
        {
            timeToFire = Time.time + Random.Range(0.5f, 1f);
            Hit(hand, handDamage);
            sound.PlayOneShot(raid.meleeHits[Random.Range(0, raid.meleeHits.Length)]);
            anim.SetTrigger("Punch");
        }
        else if (!isDefender)
        {
            myTransform.position = Vector3.MoveTowards(myTransform.position, new Vector3(target.transform.position.x, myTransform.position.y, myTransform.position.z), 0.8f * Time.deltaTime);
        }
    }

    private void HitFence()
    {
        if (Time.time > timeToFire)
        {
            // Fence blows use the punch damage and the punch cooldown, whether or not the survivor
            // has bullets.
            timeToFire = Time.time + Random.Range(0.5f, 1f);
            blockingFence.TakeDamage(handDamage);
            anim.SetTrigger("Punch");
        }
    }

    void OnCollisionEnter2D(Collision2D other)
    {
        // Only attackers get blocked, and never by a mine.
        if (!isDefender && other.gameObject.CompareTag("Fence") && other.gameObject.GetComponent<OnlineFence>().fenceType != OnlineJSON.FenceType.Mina)
        {
            blockingFence = other.gameObject.GetComponent<OnlineFence>();
        }
    }

    void OnCollisionExit2D(Collision2D other)
    {
        // Only leaving the blocking fence clears it; the end of any other contact changes nothing.
        if (blockingFence != null && other.gameObject == blockingFence.gameObject)
        {
            blockingFence = null;
        }
    }

    private void GunAmortization()
    {
        // Each bullet has a 10% chance to cost the gun one point, about ten bullets per point. A
        // survivor with no gun entry, or a gun already at -1, is skipped.
        if (gunIndex != -1 && zfhdjson.guns[gunIndex].hp != -1 && Random.value <= 0.1f)
        {
            zfhdjson.guns[gunIndex].hp -= 1;
            if (zfhdjson.guns[gunIndex].hp <= 0)
            {
                // At 0 the gun is marked broken with -1 in the shared data, and the survivor
                // punches from its next attack on.
                zfhdjson.guns[gunIndex].hp = -1;
                gunbroken = true;
            }
        }
    }

    private void ReloadGun()
    {
        // The clip refills at once; Update then waits for the sound to finish.
        if (zfhdjson.blts > 0)
        {
            reload = true;
            clip = clipsize;
            sound.Play();
            anim.SetTrigger("Reload");
        }
    }

    /// <summary>
    /// Each LV gives a 5% chance to dodge; below zero health a medkit of the owner revives to
    /// full, and without one the survivor dies.
    /// </summary>
    public void TakeDamage(float damageHit)
    {
        // LV 4 gives a 20% dodge, and from LV 20 on every hit is dodged. Hits after death are
        // ignored.
        if (dead || Random.value < 0.05f * LV)
        {
            return;
        }
        // The hit sound is skipped while the source is busy, for example with a reload.
        if (!sound.isPlaying)
        {
            sound.PlayOneShot(hitClip);
        }
        raid.bloodParticle.transform.position = myTransform.position;
        raid.bloodParticle.Emit(Random.Range(5, 16));
        Health -= damageHit;
        // The check is strictly below zero, so a survivor left at exactly 0 lives on.
        if (Health < 0)
        {
            if (zfhdjson.meds > 0)
            {
                zfhdjson.meds--;
                // Revival restores the full amount from HP, using the same formula as OnEnable.
                Health = 100 + 20f * HP;
                if (!isDefender)
                {
                    raid.LoadRes();
                }
            }
            else
            {
                Die();
            }
        }
    }

    /// <summary>
    /// A dead attacker leaves the player's people for raid.lostPeople, which AttackEnd lists and
    /// whose guns it frees.
    /// </summary>
    private void Die()
    {
        dead = true;
        sound.PlayOneShot(deathClip);
        anim.SetTrigger("Die");
        // Shifting the collider 100 units up takes the body out of overlap scans and collisions at
        // its position.
        coll.offset = new Vector2(0, 100);
        gameObject.tag = "Untagged";
        if (!isDefender)
        {
            // Only an attacker found in the owner's people list is moved to lostPeople and counted
            // in lost.
            int index = zfhdjson.ppl.FindIndex(x => x.id == peopleID);
            if (index != -1)
            {
                raid.lostPeople.Add(zfhdjson.ppl[index]);
                zfhdjson.ppl.RemoveAt(index);
                zfhdjson.lost++;
            }
        }
        StartCoroutine(RemoveBody());
    }

    IEnumerator RemoveBody()
    {
        // The body stays for five seconds before the object is destroyed.
        yield return new WaitForSeconds(5f);
        Destroy(gameObject);
    }
}
