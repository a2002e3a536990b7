/*
 * Runs one zombie in the raid scene. It walks right toward x = 6.15 at MoveSpeed and groans at
 * random intervals, until a survivor trigger stops it. While in contact it hits that survivor for
 * damage every 0.5 s. Update notices zhealth at or below zero and starts Die, which counts the
 * kill and destroys the object two seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyControllerRaidHD : MonoBehaviour
{
    public RaidHD raidHD;
    public float MoveSpeed = 0.1f;
    public float zhealth = 100f;
    public int damage = 50;
    public Animator anim;
    public SpriteRenderer head;
    public SpriteRenderer body;
    public SpriteRenderer arm1;
    public SpriteRenderer arm2;
    public SpriteRenderer leg1;
    public SpriteRenderer leg2;
    public AudioSource sound;
    private Transform myTransform;
    private SurvControllerRaidHD Surv;
    public bool dead;
    private bool attack;
    private float timetoattack;
    private float timetovoice;
    // Use this for Initialization
    void Start()
    {
        // Index 0 to 49, shared by all zombieData part lists so the parts match.
        int randZombieSprite = Random.Range(0, 50);
        head.sprite = raidHD.zombieData.head[randZombieSprite];
        body.sprite = raidHD.zombieData.body[randZombieSprite];
        arm1.sprite = raidHD.zombieData.arm1[randZombieSprite];
        arm2.sprite = raidHD.zombieData.arm2[randZombieSprite];
        leg1.sprite = raidHD.zombieData.leg1[randZombieSprite];
        leg2.sprite = raidHD.zombieData.leg2[randZombieSprite];

        timetovoice = Time.time + Random.Range(2.51f, 10.51f);
        myTransform = transform;
        anim.SetInteger("Type", Random.Range(1, 4));
        anim.SetTrigger("Walk");
    }

    // Update is called once per frame
    void Update()
    {
        if (!dead)
        {
            if (!attack)
            {
                // Moves along x only and stops exactly at 6.15, since MoveTowards never
                // overshoots.
                myTransform.position = Vector3.MoveTowards(myTransform.position, new Vector3(6.15f, myTransform.position.y, myTransform.position.z), MoveSpeed * Time.deltaTime);

                if (Time.time > timetovoice)
                {
                    timetovoice = Time.time + Random.Range(2.51f, 10.51f);
                    sound.PlayOneShot(raidHD.zombieVoices[Random.Range(0, raidHD.zombieVoices.Length)]);
                }
            }

            if (attack)
            {
                // Unity objects compare equal to null once destroyed, so a survivor destroyed
                // mid-contact is not hit again.
                if (Surv != null & Time.time > timetoattack)
                {
                    anim.SetTrigger("Attack");
                    if (Surv != null)
                    {
                        Surv.TakeDamage(damage);
                    }
                    timetoattack = Time.time + 0.5f;
                }

                // Resumes walking when the target is gone, even without a trigger exit.
                if (Surv == null)
                {
                    attack = false;
                    anim.SetTrigger("Walk");
                }
            }

            // Death is checked only here, so it follows the killing hit on the next frame; setting
            // dead first keeps Die from starting twice.
            if (zhealth <= 0)
            {
                dead = true;
                StartCoroutine(Die());
                MoveSpeed = 0;
            }
        }
    }

    void LateBodyDrop()
    {
        sound.PlayOneShot(raidHD.bodyFalls[Random.Range(0, raidHD.bodyFalls.Length)]);
    }

    /// <summary>
    /// Only lowers zhealth and shows blood; Update decides death.
    /// </summary>
    public void TakeDamage(int damageHit)
    {
        if (!dead)
        {
            raidHD.bloodParticle.transform.position = myTransform.position;
            raidHD.bloodParticle.Emit(Random.Range(5, 16));
            zhealth -= damageHit;
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (!dead)
        {
            if (other.gameObject.CompareTag("Surv"))
            {
                Surv = other.gameObject.GetComponent<SurvControllerRaidHD>();
                attack = true;
                if (Time.time > timetoattack)
                {
                    anim.SetTrigger("Attack");
                    Surv.TakeDamage(damage);
                    timetoattack = Time.time + 0.5f;
                }
            }
        }
    }

    /// <summary>
    /// Clears the target and walks again, even if the zombie is already dead.
    /// </summary>
    void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Surv"))
        {
            Surv = null;
            attack = false;
            anim.SetTrigger("Walk");
        }
    }

    /// <summary>
    /// Disables the collider, plays the death animation and queues the body-fall sound. The saved
    /// kill count rises at once, and the object is destroyed after two seconds.
    /// </summary>
    IEnumerator Die()
    {
        GetComponent<BoxCollider2D>().enabled = false;
        anim.SetTrigger("Die");
        Invoke("LateBodyDrop", 0.5f);
        raidHD.xml.zfhdxml.killed++;
        yield return new WaitForSeconds(2.0f);
        Destroy(this.gameObject);
    }
}
