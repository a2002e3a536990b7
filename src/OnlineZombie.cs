using System.Collections;
using System.Globalization;
using UnityEngine;

/// <summary>
/// A zombie of the base's day wave: walks in from the left, attacks the survivors and fences it
/// runs into, and when it dies counts a kill and gives its killer 15 experience.
/// </summary>
public class OnlineZombie : MonoBehaviour
{
    [HideInInspector]
    public OnlineHome home;
    public float MoveSpeed = 0.6f;
    public float zhealth = 100f;
    public float damage = 50f;
    public Animator anim;
    public SpriteRenderer head, body, arm1, arm2, leg1, leg2;
    public AudioSource sound;
    [HideInInspector]
    public GameObject fire;
    public bool dead;
    private Transform myTransform;
    private OnlineSurv Surv;
    private OnlineFence Fence;
    private bool attack;
    private float timetoattack;
    private float timetovoice;
    private bool isFired;
    private float timetofire;
    private int fireCount;
    private float fireDamage;
    private string killerID;

    void Start()
    {
        int skin = Random.Range(0, 50);
        head.sprite = home.zombieData.head[skin];
        body.sprite = home.zombieData.body[skin];
        arm1.sprite = home.zombieData.arm1[skin];
        arm2.sprite = home.zombieData.arm2[skin];
        leg1.sprite = home.zombieData.leg1[skin];
        leg2.sprite = home.zombieData.leg2[skin];
        myTransform = transform;
        // Sorting follows depth as in the raid: ten orders per z unit.
        arm2.sortingOrder = Mathf.RoundToInt(myTransform.position.z) * 10;
        leg2.sortingOrder = arm2.sortingOrder + 1;
        leg1.sortingOrder = arm2.sortingOrder + 2;
        body.sortingOrder = arm2.sortingOrder + 3;
        arm1.sortingOrder = arm2.sortingOrder + 4;
        head.sortingOrder = arm2.sortingOrder + 5;
        float num = Random.Range(0.99f, 1.31f);
        MoveSpeed = 0.6f * num;
        anim.SetFloat("Speed", num);
        anim.SetInteger("Type", Random.Range(1, 4));
        anim.SetTrigger("Walk");
        timetovoice = Time.time + Random.Range(2.51f, 10.51f);
    }

    void Update()
    {
        if (dead)
        {
            return;
        }
        if (!attack)
        {
            // Walks right from the spawn at x -20.5 until something stops it.
            myTransform.position = Vector3.MoveTowards(myTransform.position, new Vector3(20f, myTransform.position.y, myTransform.position.z), MoveSpeed * Time.deltaTime);
            if (Time.time > timetovoice)
            {
                timetovoice = Time.time + Random.Range(2.51f, 10.51f);
                sound.PlayOneShot(home.zombieVoices[Random.Range(0, home.zombieVoices.Length)]);
            }
        }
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
        // The target was destroyed without an exit callback: walk on.
        if (attack && Surv == null && Fence == null)
        {
            attack = false;
            anim.SetTrigger("Walk");
        }
        if (isFired && Time.time > timetofire)
        {
            TakeDamage(fireDamage, "FENCE");
            fireCount--;
            if (fireCount <= 0)
            {
                isFired = false;
                Destroy(fire);
            }
            else
            {
                timetofire = Time.time + 1f;
            }
        }
    }

    /// <summary>
    /// Burns for 3 to 10 seconds, fireDamage a second; a burning zombie ignores new fire.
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
        }
    }

    /// <summary>
    /// killerID is a survivor's peopleID, or "FENCE" for damage that gives nobody experience.
    /// </summary>
    public void TakeDamage(float damageHit, string kID)
    {
        if (dead)
        {
            return;
        }
        killerID = kID;
        home.bloodParticle.transform.position = myTransform.position;
        home.bloodParticle.Emit(Random.Range(5, 16));
        zhealth -= damageHit;
        if (zhealth <= 0f)
        {
            dead = true;
            StartCoroutine(Die());
        }
    }

    void OnCollisionEnter2D(Collision2D other)
    {
        if (dead)
        {
            return;
        }
        if (other.gameObject.CompareTag("Surv"))
        {
            Surv = other.gameObject.GetComponent<OnlineSurv>();
            attack = true;
        }
        else if (other.gameObject.CompareTag("Fence") && other.gameObject.GetComponent<OnlineFence>().fenceType != OnlineJSON.FenceType.Mina)
        {
            Fence = other.gameObject.GetComponent<OnlineFence>();
            attack = true;
        }
    }

    void OnCollisionExit2D(Collision2D other)
    {
        if (other.gameObject.CompareTag("Surv") || other.gameObject.CompareTag("Fence"))
        {
            Surv = null;
            Fence = null;
            attack = false;
            anim.ResetTrigger("Attack");
            anim.SetTrigger("Walk");
        }
    }

    /// <summary>
    /// Nothing else counts the wave's kills at home: the kill and the killer's experience are
    /// written to the base here, and the body goes after 2 seconds.
    /// </summary>
    IEnumerator Die()
    {
        if (isFired)
        {
            Destroy(fire);
            home.smokepuffParticle.transform.position = myTransform.position;
            home.smokepuffParticle.Emit(Random.Range(15, 31));
        }
        GetComponent<BoxCollider2D>().enabled = false;
        anim.SetTrigger("Die");
        sound.PlayOneShot(home.bodyFalls[Random.Range(0, home.bodyFalls.Length)]);
        gameObject.tag = "Untagged";
        OnlineJSON.ZFHDJSON zfhdjson = home.GetZFHDJSON();
        zfhdjson.kill++;
        int num = zfhdjson.ppl.FindIndex(x => x.id == killerID);
        if (num != -1)
        {
            zfhdjson.ppl[num].exp = (OnlineHelpers.MakeFloat(zfhdjson.ppl[num].exp) + 15f).ToString("F2", CultureInfo.InvariantCulture.NumberFormat);
        }
        yield return new WaitForSeconds(2f);
        Destroy(gameObject);
    }
}
