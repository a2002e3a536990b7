/*
 * Drives one zombie in an online raid from spawn to removal, acting as a defender or an attacker
 * according to isDefender. OnEnable picks the sprites, layer mask, speed and idle pose, then calls
 * CheckDestination, which casts sideways for people and, for attackers only, doors, and sets
 * destination and facing. Update walks toward destination.x, starts Lift at a door, hits the
 * current Surv or Fence while collisions keep one set, ticks fire damage and calls CheckDead.
 * TakeDamage and fire ticks lower zhealth, and CheckDead starts Die once; Die records the kill or
 * loss in the ZFHDJSON data and destroys the object after two seconds.
 */
using System.Collections;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class OnlineZombieRaid : MonoBehaviour
{
    /// <summary>
    /// When true, the zombie scans RaidLayer, may start standing still, patrols between minX and
    /// maxX, and its death adds to kill counts. When false, it scans EnemyLayer and doors and shows
    /// a health bar.
    /// </summary>
    public bool isDefender;
    public bool isMilitary;
    /// <summary>
    /// Patrol bounds a defender walks between when CheckDestination finds no target.
    /// </summary>
    public float minX;
    public float maxX;
    /// <summary>
    /// Index into the raid.zombieData sprite arrays for an attacker; defenders pick their own index
    /// in OnEnable.
    /// </summary>
    public int skin;
    /// <summary>
    /// Die looks this id up in the zmbs list to move that entry to raid.lostZombies.
    /// </summary>
    public string zombieID;
    /// <summary>
    /// Scale taken in OnEnable; facing is set by writing it back with a negative x to face right
    /// and a positive x to face left.
    /// </summary>
    private float currentScale;
    /// <summary>
    /// While set, Update does not move the defender and rescans every frame instead. Finding a
    /// target or taking damage clears it.
    /// </summary>
    private bool isStoyak;
    public OnlineRaid raid;
    public Animator anim;
    public SpriteRenderer head;
    public SpriteRenderer body;
    public SpriteRenderer arm1;
    public SpriteRenderer arm2;
    public SpriteRenderer leg1;
    public SpriteRenderer leg2;
    public AudioSource sound;
    public GameObject healthCanvas;
    public Image healthBar;
    /// <summary>
    /// An attacker's starting health, used as the denominator of the health bar fill.
    /// </summary>
    private float maxhealth;
    private Transform myTransform;
    /// <summary>
    /// Current melee targets, set by collisions and cleared on exit; Update also ends the attack
    /// once both read as null.
    /// </summary>
    private OnlineSurvRaid Surv;
    private OnlineFence Fence;
    private int randdead;
    public bool dead;
    private bool attack;
    private float timetoattack;
    private float timetovoice;
    private Vector2 destination;
    private float rayDistance;
    private int peopleMask;
    private int doorMask;
    private RaycastHit2D hit;
    private bool targetDoor;
    /// <summary>
    /// Set by Lift for its whole run so that Update skips all logic, including starting another
    /// Lift.
    /// </summary>
    private bool inLift;
    private bool isFired;
    private float timetofire;
    /// <summary>
    /// Burn ticks still to come after the first fire hit.
    /// </summary>
    private int fireCount;
    private float fireDamage;
    /// <summary>
    /// Source of the last hit; "FENCE" marks fire and earns no experience in Die.
    /// </summary>
    private string killerID;
    [HideInInspector] 
    public GameObject fire;
    /// <summary>
    /// Raid data fetched in OnEnable; Die updates its counters and its people and zombie lists.
    /// </summary>
    private OnlineJSON.ZFHDJSON zfhdjson;
    /// <summary>
    /// OnEnable overwrites this, so the inspector value does not survive enabling.
    /// </summary>
    public float MoveSpeed = 0.1f;
    /// <summary>
    /// For attackers, this value at enable time becomes maxhealth.
    /// </summary>
    public float zhealth = 100f;
    public float damage = 50f;

    private void OnEnable()
    {
        zfhdjson = raid.GetZFHDJSON();
        float num;
        if (isDefender)
        {
            // Random.Range with ints excludes the upper bound, so a defender gets skin 0 to 49;
            // military defenders draw from the fixed list instead.
            int randomInt = Random.Range(0, 50);
            if (isMilitary)
            {
                int[] array = new int[6] { 2, 6, 17, 19, 21, 25 };
                randomInt = array[Random.Range(0, array.Length)];
            }
            head.sprite = raid.zombieData.head[randomInt];
            body.sprite = raid.zombieData.body[randomInt];
            arm1.sprite = raid.zombieData.arm1[randomInt];
            arm2.sprite = raid.zombieData.arm2[randomInt];
            leg1.sprite = raid.zombieData.leg1[randomInt];
            leg2.sprite = raid.zombieData.leg2[randomInt];
            // Defenders look for targets on RaidLayer and attackers on EnemyLayer.
            peopleMask = LayerMask.GetMask("RaidLayer");
        }
        else
        {
            head.sprite = raid.zombieData.head[skin];
            body.sprite = raid.zombieData.body[skin];
            arm1.sprite = raid.zombieData.arm1[skin];
            arm2.sprite = raid.zombieData.arm2[skin];
            leg1.sprite = raid.zombieData.leg1[skin];
            leg2.sprite = raid.zombieData.leg2[skin];
            peopleMask = LayerMask.GetMask("EnemyLayer");
            // Attackers move to layer 16 and take the "Surv" tag, which is the tag defenders check
            // in OnCollisionEnter2D.
            gameObject.layer = 16;
            gameObject.tag = "Surv";
        }
        // Attackers first speak within 0.51 to 2.51 seconds, and defenders within 5.51 to 21.51.
        if (!isDefender)
        {
            timetovoice = Time.time + Random.Range(0.51f, 2.51f);
        }
        else
        {
            timetovoice = Time.time + Random.Range(5.51f, 21.51f);
        }
        myTransform = transform;
        // Parts stack from the rounded z; for z = 2, arm2 gets 20, leg2 21, leg1 22, body 23, arm1
        // 24 and head 25, so zombies whose rounded z differs do not interleave parts.
        arm2.sortingOrder = Mathf.RoundToInt(transform.position.z) * 10;
        leg2.sortingOrder = arm2.sortingOrder + 1;
        leg1.sortingOrder = arm2.sortingOrder + 2;
        body.sortingOrder = arm2.sortingOrder + 3;
        arm1.sortingOrder = arm2.sortingOrder + 4;
        head.sortingOrder = arm2.sortingOrder + 5;
        doorMask = LayerMask.GetMask("DoorLayer");
        destination = new Vector3(0f, 0f, 0f);
        // currentScale must be read before CheckDestination, which flips the scale sign using it.
        currentScale = myTransform.localScale.y;
        CheckDestination();
        // One factor drives both walk speed and animation speed; for num = 1.2, MoveSpeed is 0.72
        // units per second and the walk animation plays 1.2 times as fast.
        num = Random.Range(0.99f, 1.31f);
        MoveSpeed = 0.6f * num;
        anim.SetFloat("Speed", num);
        if (isDefender)
        {
            // About two thirds of defenders start standing still.
            if (Random.value > 0.33f)
            {
                isStoyak = true;
            }
        }
        else
        {
            healthCanvas.SetActive(true);
            maxhealth = zhealth;
        }
        // Every CircleCast in CheckDestination reaches 100 units in each direction.
        rayDistance = 100f;
        // Walking zombies get a random Type from 1 to 3; standing ones get 1 or 3 and no Walk
        // trigger.
        if (!isStoyak)
        {
            anim.SetTrigger("Walk");
            anim.SetInteger("Type", Random.Range(1, 4));
        }
        else if (Random.value >= 0.5f)
        {
            anim.SetInteger("Type", 1);
        }
        else
        {
            anim.SetInteger("Type", 3);
        }
    }

    private void Update()
    {
        // Nothing runs while dying or riding a lift, including attacks and fire ticks.
        if (dead || inLift)
        {
            return;
        }
        if (!attack)
        {
            // The exact comparison works because MoveTowards lands exactly on the target x once it
            // is within one step.
            if (myTransform.position.x != destination.x)
            {
                if (!isStoyak)
                {
                    // Only x changes and y and z are kept, so the zombie stays on its floor and
                    // keeps its draw order.
                    myTransform.position = Vector3.MoveTowards(myTransform.position, new Vector3(destination.x, myTransform.position.y, myTransform.position.z), MoveSpeed * Time.deltaTime);
                }
                else
                {
                    // A standing defender keeps looking for a target.
                    CheckDestination();
                }
                if (Time.time > timetovoice)
                {
                    timetovoice = Time.time + Random.Range(5.51f, 21.51f);
                    sound.PlayOneShot(raid.zombieVoices[Random.Range(0, raid.zombieVoices.Length)]);
                }
            }
            else if (targetDoor)
            {
                // Lift sets inLift before its first yield, so later frames return early and no
                // second Lift starts.
                StartCoroutine(Lift());
            }
            else
            {
                // The zombie has reached a destination that is not a door, so a new target is
                // chosen.
                CheckDestination();
            }
        }
        // While in contact, this repeats a hit every 0.5 seconds after the first hit dealt in
        // OnCollisionEnter2D.
        if (attack && (Surv != null || Fence != null) && Time.time > timetoattack)
        {
            anim.SetTrigger("Attack");
            if (Surv != null)
            {
                Surv.TakeDamage(damage);
            }
            if (Fence != null)
            {
                Fence.TakeDamage(damage);
            }
            timetoattack = Time.time + 0.5f;
        }
        // A destroyed target compares equal to null in Unity, so this ends the attack when the
        // target disappears without an exit event.
        if (attack && Surv == null && Fence == null)
        {
            attack = false;
            anim.SetTrigger("Walk");
        }
        // Fire deals fireDamage once per second with killer "FENCE" until fireCount runs out, then
        // the flame object is destroyed.
        if (isFired && Time.time > timetofire)
        {
            TakeDamage(fireDamage, "FENCE");
            fireCount--;
            if (fireCount <= 0)
            {
                isFired = false;
                Object.Destroy(fire);
            }
            else
            {
                timetofire = Time.time + 1f;
            }
        }
        // Running every frame lets fire damage applied above also trigger death.
        CheckDead();
    }

    /// <summary>
    /// Casts a circle of radius 0.2 right and then left for people; the first direction that hits
    /// sets destination, clears targetDoor and turns the zombie that way. Attackers that find
    /// nobody try doors the same way and set targetDoor; failing that, they head right at their own
    /// height. Defenders that find nobody patrol between minX and maxX.
    /// </summary>
    public void CheckDestination()
    {
        bool rayc = false;
        hit = Physics2D.CircleCast(myTransform.position, 0.2f, Vector3.right, rayDistance, peopleMask);
        if (hit.collider != null)
        {
            // destination is a Vector2, so the hit object's z is dropped; Update uses its x for
            // walking and Lift uses its y.
            destination = hit.collider.transform.position;
            rayc = true;
            targetDoor = false;
            myTransform.localScale = new Vector3(0f - currentScale, currentScale, currentScale);
        }
        if (!rayc)
        {
            hit = Physics2D.CircleCast(myTransform.position, 0.2f, Vector3.left, rayDistance, peopleMask);
            if (hit.collider != null)
            {
                destination = hit.collider.transform.position;
                rayc = true;
                targetDoor = false;
                myTransform.localScale = new Vector3(currentScale, currentScale, currentScale);
            }
        }
        if (!isDefender)
        {
            if (!rayc)
            {
                hit = Physics2D.CircleCast(myTransform.position, 0.2f, Vector3.right, rayDistance, doorMask);
                if (hit.collider != null)
                {
                    destination = hit.collider.transform.position;
                    rayc = true;
                    targetDoor = true;
                    myTransform.localScale = new Vector3(0f - currentScale, currentScale, currentScale);
                }
            }
            if (!rayc)
            {
                hit = Physics2D.CircleCast(myTransform.position, 0.2f, Vector3.left, rayDistance, doorMask);
                if (hit.collider != null)
                {
                    destination = hit.collider.transform.position;
                    rayc = true;
                    targetDoor = true;
                    myTransform.localScale = new Vector3(currentScale, currentScale, currentScale);
                }
            }
            // With no people or doors in reach, attackers walk right toward x = 7.69 on their
            // current height.
            if (!rayc)
            {
                destination = new Vector2(7.69f, myTransform.position.y);
                rayc = true;
                targetDoor = false;
                myTransform.localScale = new Vector3(0f - currentScale, currentScale, currentScale);
            }
        }
        if (!isDefender)
        {
            return;
        }
        if (!rayc)
        {
            // A defender goes to minX unless it is already exactly there, in which case it goes to
            // maxX; when it reaches maxX, it goes back to minX.
            if (myTransform.position.x != minX)
            {
                destination.x = minX;
                myTransform.localScale = new Vector3(currentScale, currentScale, currentScale);
            }
            else
            {
                destination.x = maxX;
                myTransform.localScale = new Vector3(0f - currentScale, currentScale, currentScale);
            }
        }
        else if (isStoyak)
        {
            isStoyak = false;
            anim.SetTrigger("Walk");
        }
    }

    /// <summary>
    /// Hides the zombie for half a second, moves it up to the door's y plus 1.4, then shows it
    /// again and picks a new target from its new height.
    /// </summary>
    private IEnumerator Lift()
    {
        inLift = true;
        yield return new WaitForEndOfFrame();
        // Disabling the collider stops collisions during the ride.
        GetComponent<BoxCollider2D>().enabled = false;
        // White with zero alpha hides every part, and the restore below also resets any tint to
        // white.
        Color hideColor = Color.white;
        hideColor.a = 0f;
        head.color = hideColor;
        body.color = hideColor;
        arm1.color = hideColor;
        arm2.color = hideColor;
        leg1.color = hideColor;
        leg2.color = hideColor;
        myTransform.position = new Vector3(myTransform.position.x, destination.y + 1.4f, myTransform.position.z);
        yield return new WaitForSeconds(0.5f);
        hideColor.a = 1f;
        head.color = hideColor;
        body.color = hideColor;
        arm1.color = hideColor;
        arm2.color = hideColor;
        leg1.color = hideColor;
        leg2.color = hideColor;
        inLift = false;
        CheckDestination();
        GetComponent<BoxCollider2D>().enabled = true;
    }

    private void CheckDead()
    {
        // dead is set before Die starts, so Die runs only once.
        if (!(zhealth <= 0f) || dead)
        {
            return;
        }
        dead = true;
        StartCoroutine(Die());
        MoveSpeed = 0f;
    }

    /// <summary>
    /// Die invokes this by name half a second after the death animation starts.
    /// </summary>
    private void LateBodyDrop()
    {
        sound.PlayOneShot(raid.bodyFalls[Random.Range(0, raid.bodyFalls.Length)]);
    }

    /// <summary>
    /// The first call deals damageHit at once and schedules 3 to 10 more ticks of the same damage
    /// one second apart; calls made while already burning are ignored. For damageHit 10 and
    /// fireCount 4, the zombie takes 10 now and 40 over the next four seconds.
    /// </summary>
    public void Fired(float damageHit)
    {
        if (!isFired)
        {
            TakeDamage(damageHit, "FENCE");
            fireDamage = damageHit;
            fireCount = Random.Range(3, 11);
            timetofire = Time.time + 1f;
            isFired = true;
            // Draws the flame above the head, the highest body part.
            fire.GetComponent<ParticleSystemRenderer>().sortingOrder = head.sortingOrder + 1;
        }
    }

    public void TakeDamage(float damageHit, string kID)
    {
        // Hits are ignored once dead. Any hit wakes a standing defender, records kID for Die and
        // sprays 5 to 15 blood particles before lowering health.
        if (dead)
        {
            return;
        }
        if (isStoyak)
        {
            isStoyak = false;
            anim.SetTrigger("Walk");
        }
        killerID = kID;
        raid.bloodParticle.transform.position = myTransform.position;
        // Blood points the way the zombie faces: a negative x scale (facing right) keeps rotation
        // 0, otherwise it turns 180 degrees about y.
        if (myTransform.localScale.x < 0f)
        {
            raid.bloodParticle.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
        }
        else
        {
            raid.bloodParticle.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        }
        raid.bloodParticle.Emit(Random.Range(5, 16));
        zhealth -= damageHit;
        CheckDead();
        // For an attacker with maxhealth 100 and 40 health left, the bar fills to 0.4.
        if (!isDefender)
        {
            healthBar.fillAmount = zhealth / maxhealth;
        }
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        if (dead)
        {
            return;
        }
        // Attackers engage objects tagged Enemy through OnlineSurvRaid, or fences whose fenceType
        // is not 0; defenders engage objects tagged Surv. Contact hits at once if the 0.5 second
        // cooldown has passed and sets attack so that Update keeps hitting.
        if (!isDefender)
        {
            if (other.gameObject.CompareTag("Enemy"))
            {
                Surv = other.gameObject.GetComponent<OnlineSurvRaid>();
                attack = true;
                if (Time.time > timetoattack)
                {
                    anim.SetTrigger("Attack");
                    Surv.TakeDamage(damage);
                    timetoattack = Time.time + 0.5f;
                }
            }
            else if (other.gameObject.CompareTag("Fence") && other.gameObject.GetComponent<OnlineFence>().fenceType != 0)
            {
                Fence = other.gameObject.GetComponent<OnlineFence>();
                attack = true;
                if (Time.time > timetoattack)
                {
                    anim.SetTrigger("Attack");
                    Fence.TakeDamage(damage);
                    timetoattack = Time.time + 0.5f;
                }
            }
        }
        else if (other.gameObject.CompareTag("Surv"))
        {
            Surv = other.gameObject.GetComponent<OnlineSurvRaid>();
            attack = true;
            if (Time.time > timetoattack)
            {
                anim.SetTrigger("Attack");
                Surv.TakeDamage(damage);
                timetoattack = Time.time + 0.5f;
            }
        }
    }

    private void OnCollisionExit2D(Collision2D other)
    {
        // Leaving the same kinds of object clears the target, and resetting Attack drops a queued
        // trigger so that Walk follows.
        if (!isDefender)
        {
            if (other.gameObject.CompareTag("Enemy"))
            {
                Surv = null;
                attack = false;
                anim.ResetTrigger("Attack");
                anim.SetTrigger("Walk");
            }
            else if (other.gameObject.CompareTag("Fence") && other.gameObject.GetComponent<OnlineFence>().fenceType != 0)
            {
                Fence = null;
                attack = false;
                anim.ResetTrigger("Attack");
                anim.SetTrigger("Walk");
            }
        }
        else if (other.gameObject.CompareTag("Surv"))
        {
            Surv = null;
            attack = false;
            anim.ResetTrigger("Attack");
            anim.SetTrigger("Walk");
        }
    }

    private IEnumerator Die()
    {
        // A burning zombie turns black, its flame is removed and 15 to 30 smoke particles are
        // emitted.
        if (isFired)
        {
            head.color = Color.black;
            arm1.color = Color.black;
            arm2.color = Color.black;
            body.color = Color.black;
            leg1.color = Color.black;
            leg2.color = Color.black;
            fire.SetActive(value: false);
            Object.Destroy(fire);
            raid.smokepuffParticle.transform.position = myTransform.position;
            raid.smokepuffParticle.Emit(Random.Range(15, 31));
        }
        // With the collider off, the body stops colliding and no longer turns up in other zombies'
        // CircleCasts.
        GetComponent<BoxCollider2D>().enabled = false;
        anim.SetTrigger("Die");
        Invoke("LateBodyDrop", 0.5f);
        // A defender's death adds to kill and ticz. A player kill also adds 15 to that person's
        // exp string, written with two decimals in invariant culture; "30.00" becomes "45.00".
        if (isDefender)
        {
            zfhdjson.kill++;
            zfhdjson.ticz++;
            if (killerID != "FENCE")
            {
                int num = zfhdjson.ppl.FindIndex((OnlineJSON.OnlinePeople x) => x.id == killerID);
                if (num != -1)
                {
                    zfhdjson.ppl[num].exp = (OnlineHelpers.MakeFloat(zfhdjson.ppl[num].exp) + 15f).ToString("F2", CultureInfo.InvariantCulture.NumberFormat);
                }
            }
        }
        else
        {
            // An attacker's record, found by zombieID, moves from zmbs to raid.lostZombies and its
            // health bar is hidden.
            int num2 = zfhdjson.zmbs.FindIndex((OnlineJSON.OnlineZZ x) => x.id == zombieID);
            raid.lostZombies.Add(zfhdjson.zmbs[num2]);
            zfhdjson.zmbs.RemoveAt(num2);
            healthCanvas.SetActive(false);
        }
        // The body stays for two seconds, covering the death animation and the body-drop sound,
        // before the object is destroyed.
        yield return new WaitForSeconds(2f);
        Object.Destroy(gameObject);
    }
}
