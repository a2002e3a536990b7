/*
 * Runs one placed fence, at the base or in a raid: collisions with zombies fill a touching list or
 * set off a mine, Update deals timed damage to that list or fires the turret, and TakeDamage from
 * zombies or survivors breaks the fence. Whether home or raid is set decides which zombies count,
 * which layer the turret scans and whose particles are used. The owner's ZFHDJSON supplies the
 * turret's bullets and loses one per shot. In move mode the fence neither hurts nor reacts, and it
 * can be dragged along x.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A fence at the base or in an opponent's house. Walls only hold; wire, electro wall and fire
/// hurt the zombies that touch them, a mine blows up under the first one, and a turret shoots
/// them with its owner's bullets. The electro wall and the turret work only while their generator
/// runs. Zombies break a fence by bringing its health to 0.
/// </summary>
public class OnlineFence : MonoBehaviour
{
    public OnlineJSON.FenceType fenceType;
    public Slider repairSlider;
    public GameObject repairButton;
    public Transform aim;
    public float range = 8f;
    public AudioSource sound;
    public AudioClip hitClip, breakClip, shotClip;

    [HideInInspector]
    public float health, damage;
    [HideInInspector]
    public OnlineHome home;
    [HideInInspector]
    public OnlineRaid raid;
    [HideInInspector]
    public bool isOnline;
    [HideInInspector]
    public OnlineGenerator generator;

    private OnlineJSON.ZFHDJSON zfhdjson;
    private readonly List<GameObject> touching = new List<GameObject>();
    private float timetohit;
    private bool isMoveMode, dragging;
    private float dragDistance;
    private bool broken;

    void Start()
    {
        // The button stays hidden until EnableRepair shows it; a click hands this fence to
        // home.RepairFence.
        repairButton.GetComponent<Button>().onClick.AddListener(() => home.RepairFence(this));
        repairSlider.gameObject.SetActive(false);
        repairButton.SetActive(false);
        // Data given through SetZFHDJSON before Start is kept; at home, without it, the home's own
        // data is used.
        if (home != null && zfhdjson == null)
        {
            zfhdjson = home.GetZFHDJSON();
        }
    }

    /// <summary>
    /// A raid's turret shoots with the bullets of the player whose house it guards.
    /// </summary>
    public void SetZFHDJSON(OnlineJSON.ZFHDJSON ownerData)
    {
        zfhdjson = ownerData;
    }

    private bool Powered()
    {
        // All three must hold: a generator is assigned, its object is active and it reports
        // working. Otherwise electro walls and turrets stay idle.
        return generator != null && generator.gameObject.activeInHierarchy && generator.isWorking;
    }

    /// <summary>
    /// At home the wave's zombies; in a raid the attacking zombies, not the house's own.
    /// </summary>
    private bool IsZombie(GameObject other)
    {
        if (home != null)
        {
            OnlineZombie zombie = other.GetComponent<OnlineZombie>();
            return zombie != null && !zombie.dead;
        }
        OnlineZombieRaid raidZombie = other.GetComponent<OnlineZombieRaid>();
        return raidZombie != null && !raidZombie.isDefender && !raidZombie.dead;
    }

    private void Hurt(GameObject other, float hit)
    {
        OnlineZombie zombie = other.GetComponent<OnlineZombie>();
        OnlineZombieRaid raidZombie = other.GetComponent<OnlineZombieRaid>();
        // Fire is set only once: a zombie that already carries a fire object gets no new one and
        // no further damage from this fire, whatever the hit.
        if (fenceType == OnlineJSON.FenceType.Koster)
        {
            GameObject firePrefab = home != null ? home.firePrefab : raid.firePrefab;
            if (zombie != null && zombie.fire == null)
            {
                zombie.fire = Instantiate(firePrefab, other.transform);
                zombie.Fired(hit);
            }
            if (raidZombie != null && raidZombie.fire == null)
            {
                raidZombie.fire = Instantiate(firePrefab, other.transform);
                raidZombie.Fired(hit);
            }
            return;
        }
        // Every other type deals its damage directly, with "FENCE" as the source.
        if (zombie != null)
        {
            zombie.TakeDamage(hit, "FENCE");
        }
        if (raidZombie != null)
        {
            raidZombie.TakeDamage(hit, "FENCE");
        }
    }

    void OnCollisionEnter2D(Collision2D other)
    {
        // Contacts are ignored while the fence is broken or being moved, and so are dead zombies
        // and, in a raid, defenders.
        if (broken || isMoveMode || !IsZombie(other.gameObject))
        {
            return;
        }
        // A mine goes off at the first live zombie and never puts it on the touching list.
        if (fenceType == OnlineJSON.FenceType.Mina)
        {
            Explode();
            return;
        }
        // Each zombie is listed once, so repeated contacts do not multiply the damage.
        if (!touching.Contains(other.gameObject))
        {
            touching.Add(other.gameObject);
        }
    }

    void OnCollisionExit2D(Collision2D other)
    {
        touching.Remove(other.gameObject);
    }

    /// <summary>
    /// The mine hurts every zombie within 1.5 units and is gone.
    /// </summary>
    private void Explode()
    {
        // The fence is marked broken first, so collisions and Update for the rest of this frame
        // skip it until Destroy takes effect.
        broken = true;
        ParticleSystem explosion = home != null ? home.explosionParticle : raid.explosionParticle;
        explosion.transform.position = transform.position;
        explosion.Emit(30);
        sound.PlayOneShot(breakClip);
        // No layer mask is used here, so IsZombie alone picks the victims: with damage at 150,
        // every live zombie within 1.5 units loses 150 once.
        Collider2D[] hits = Physics2D.OverlapCircleAll(transform.position, 1.5f);
        for (int i = 0; i < hits.Length; i++)
        {
            if (IsZombie(hits[i].gameObject))
            {
                Hurt(hits[i].gameObject, damage);
            }
        }
        health = 0;
        Destroy(gameObject);
    }

    void Update()
    {
        // Dragging runs before the early return, so a fence in move mode follows the pointer. Only
        // x changes, read from the pointer ray at the distance stored in OnMouseDown.
        if (dragging)
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            Vector3 rayPoint = ray.GetPoint(dragDistance);
            transform.position = new Vector3(rayPoint.x, transform.position.y, transform.position.z);
        }
        // timetohit spaces out damage ticks and shots. Walls and mines have no case below and do
        // nothing here.
        if (broken || isMoveMode || Time.time < timetohit)
        {
            return;
        }
        switch (fenceType)
        {
            case OnlineJSON.FenceType.Provoloka:
            case OnlineJSON.FenceType.Koster:
                HurtTouching();
                break;
            case OnlineJSON.FenceType.ElectroWall:
                if (Powered())
                {
                    HurtTouching();
                }
                break;
            case OnlineJSON.FenceType.Turret:
                if (Powered())
                {
                    Shoot();
                }
                break;
        }
    }

    private void HurtTouching()
    {
        // Destroyed objects and zombies that died or no longer count are dropped before the damage
        // is dealt.
        touching.RemoveAll(x => x == null || !IsZombie(x));
        for (int i = 0; i < touching.Count; i++)
        {
            Hurt(touching[i], damage);
        }
        // The next tick comes a second later even when nothing touches the fence. With damage 5,
        // each touching zombie loses 5 a second.
        timetohit = Time.time + 1f;
    }

    /// <summary>
    /// Twice a second at the nearest zombie within range, a bullet a shot; at home the attacking
    /// raid's survivors are no target, in a raid they are.
    /// </summary>
    private void Shoot()
    {
        // Without bullets timetohit is not advanced, so this check repeats every frame until
        // bullets arrive.
        if (zfhdjson == null || zfhdjson.blts <= 0)
        {
            return;
        }
        // The layer scanned depends on where the fence stands. The target is the closest hit that
        // passes the test below.
        int mask = home != null ? LayerMask.GetMask("EnemyLayer") : LayerMask.GetMask("RaidLayer");
        Collider2D[] hits = Physics2D.OverlapCircleAll(transform.position, range, mask);
        Collider2D target = null;
        for (int i = 0; i < hits.Length; i++)
        {
            bool isTarget = IsZombie(hits[i].gameObject) || (home == null && hits[i].GetComponent<OnlineSurvRaid>() != null);
            if (isTarget && (target == null || Vector2.Distance(hits[i].transform.position, transform.position) < Vector2.Distance(target.transform.position, transform.position)))
            {
                target = hits[i];
            }
        }
        if (target == null)
        {
            return;
        }
        Vector2 dir = target.transform.position - transform.position;
        // The gun turns in world space to the target's angle: a target 3 to the right and 3 up
        // gives 45 degrees.
        aim.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg);
        sound.PlayOneShot(shotClip);
        OnlineSurvRaid surv = target.GetComponent<OnlineSurvRaid>();
        // Survivors go through their own TakeDamage, with its dodge and medkit rules; zombies go
        // through Hurt.
        if (surv != null)
        {
            surv.TakeDamage(damage);
        }
        else
        {
            Hurt(target.gameObject, damage);
        }
        // Each shot takes one bullet from the shared owner data; at home, LoadRes is called after
        // it.
        zfhdjson.blts--;
        if (home != null)
        {
            home.LoadRes();
        }
        timetohit = Time.time + 0.5f;
    }

    public void TakeDamage(float damageHit)
    {
        if (broken)
        {
            return;
        }
        health -= damageHit;
        sound.PlayOneShot(hitClip);
        // The slider changes only while the repair view is open; EnableRepair reloads it from
        // health when the view opens.
        if (repairSlider.gameObject.activeSelf)
        {
            repairSlider.value = health;
        }
        if (health <= 0f)
        {
            // broken stops a second break from hits that arrive before the object is gone.
            broken = true;
            ParticleSystem smoke = home != null ? home.smokepuffParticle : raid.smokepuffParticle;
            smoke.transform.position = transform.position;
            smoke.Emit(Random.Range(15, 31));
            // Untagging comes first, so tag checks in the rest of this frame, before Destroy
            // completes, no longer see a fence.
            gameObject.tag = "Untagged";
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// The turret's gun back to its resting angle.
    /// </summary>
    public void StartPosition()
    {
        aim.localRotation = Quaternion.identity;
    }

    public void EnableMove()
    {
        isMoveMode = true;
    }

    public void DisableMove()
    {
        isMoveMode = false;
        // Leaving move mode also ends any drag in progress and turns the home's swipe back on.
        dragging = false;
        if (home != null)
        {
            home.swipe.enabled = true;
        }
    }

    void OnMouseDown()
    {
        if (isMoveMode)
        {
            // The camera distance is kept so Update can project the pointer ray to the fence's
            // depth.
            dragDistance = Vector3.Distance(transform.position, Camera.main.transform.position);
            dragging = true;
            // Swipe stays off for the whole drag.
            home.swipe.enabled = false;
        }
    }

    void OnMouseUp()
    {
        if (dragging)
        {
            dragging = false;
            home.swipe.enabled = true;
            ParticleSystem dust = home.microdust;
            dust.transform.position = transform.position;
            dust.Play();
        }
    }

    /// <summary>
    /// Shows the health; the repair button only on a damaged fence (mines are not repaired).
    /// </summary>
    public void EnableRepair()
    {
        float maxhealth = OnlineHelpers.GetMaxHealth(fenceType);
        repairSlider.minValue = 0;
        repairSlider.maxValue = maxhealth;
        repairSlider.value = health;
        repairSlider.gameObject.SetActive(true);
        // A wood wall at 150 of 200 shows the button; at 200, or for any mine, the button stays
        // hidden.
        repairButton.SetActive(health < maxhealth && fenceType != OnlineJSON.FenceType.Mina);
    }

    public void DisableRepair()
    {
        repairSlider.gameObject.SetActive(false);
        repairButton.SetActive(false);
    }
}
