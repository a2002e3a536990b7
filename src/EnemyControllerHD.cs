/*
 * Runs one zombie in the home-defence scene. It walks right at MoveSpeed toward x = 6.15 and
 * groans at random intervals; reaching that x opens the game-over panel with reason "Zombie".
 * Trigger contacts with survivors and blocks stop it and deal damage every 0.5 s. Pins hurt it and
 * lose health on their own delay without stopping it. CheckDead runs on every hit and every frame;
 * the first time zhealth reaches zero it starts Die, grants one random resource to the saved data
 * and refreshes homeHD's display.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyControllerHD : MonoBehaviour
{
    public HomeHD homeHD;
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
    /// <summary>
    /// Current contacts, set on trigger enter and cleared on exit; attack stays true while either
    /// Surv or Block is set.
    /// </summary>
    private SurvControllerHD Surv;
    private BlocksHD Block;
    private PinsHD Pins;
    private int loot;
    private int randdead;
    public bool dead;
    private bool attack;
    private bool pinattack;
    /// <summary>
    /// Next time a melee hit may land. One cooldown covers both targets, so with Surv and Block
    /// both set, each is hit in the same frame.
    /// </summary>
    private float timetoattack;
    /// <summary>
    /// Copied from the touched pins on contact and reused for every later pin tick.
    /// </summary>
    private float pinsdelay;
    private float timetopin;
    private float timetovoice;
    // Use this for Initialization
    void Start()
    {
        // Index 0 to 49 for every zombieData part list, shared so all parts come from the same
        // set.
        int randZombieSprite = Random.Range(0, 50);
        head.sprite = homeHD.zombieData.head[randZombieSprite];
        body.sprite = homeHD.zombieData.body[randZombieSprite];
        arm1.sprite = homeHD.zombieData.arm1[randZombieSprite];
        arm2.sprite = homeHD.zombieData.arm2[randZombieSprite];
        leg1.sprite = homeHD.zombieData.leg1[randZombieSprite];
        leg2.sprite = homeHD.zombieData.leg2[randZombieSprite];

        // First groan comes 2.51 to 10.51 s after spawn.
        timetovoice = Time.time + Random.Range(2.51f, 10.51f);
        myTransform = transform;
        // Integer range 1 to 3 picks one of three animation types.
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
                // Moves only along x toward 6.15 and keeps y and z. MoveTowards never overshoots,
                // so the x check below is met exactly.
                myTransform.position = Vector3.MoveTowards(myTransform.position, new Vector3(6.15f, myTransform.position.y, myTransform.position.z), MoveSpeed * Time.deltaTime);

                if (Time.time > timetovoice)
                {
                    timetovoice = Time.time + Random.Range(2.51f, 10.51f);
                    sound.PlayOneShot(homeHD.zombieVoices[Random.Range(0, homeHD.zombieVoices.Length)]);
                }
            }

            if (attack)
            {
                // The non-short-circuit & evaluates both sides; one Attack trigger then damages
                // whichever targets are set.
                if ((Surv != null || Block != null) & Time.time > timetoattack)
                {
                    anim.SetTrigger("Attack");
                    if (Surv != null)
                    {
                        Surv.TakeDamage(damage);
                    }
                    if (Block != null)
                    {
                        Block.TakeDamage(damage);
                    }
                    timetoattack = Time.time + 0.5f;
                }

                // Destroyed Unity objects compare equal to null, so the zombie resumes walking
                // once both targets are gone, even without a trigger exit.
                if (Surv == null & Block == null)
                {
                    attack = false;
                    anim.SetTrigger("Walk");
                }
            }

            // Pin damage repeats every pinsdelay seconds while in contact, and the zombie keeps
            // walking meanwhile.
            if (pinattack)
            {
                if (Time.time > timetopin)
                {
                    timetopin = Time.time + pinsdelay;
                    homeHD.bloodParticle.transform.position = myTransform.position;
                    homeHD.bloodParticle.Emit(Random.Range(5, 16));
                    // Mathf.RoundToInt rounds halves to even, so pinsdamage 2.5 costs 2 health and
                    // 3.5 costs 4.
                    zhealth -= Mathf.RoundToInt(Pins.pinsdamage);
                    Pins.curhealth -= damage;
                }
            }

            // Reaching the target x ends the game; the reason string selects the message
            // GameOverHD shows.
            if (myTransform.position.x >= 6.15f)
            {
                homeHD.gameoverPanel.GetComponent<GameOverHD>().reason = "Zombie";
                homeHD.gameoverPanel.SetActive(true);
            }

            // Catches health lost to pins, which never calls CheckDead itself.
            CheckDead();
        }
    }

    /// <summary>
    /// The dead flag makes loot and Die run once, even though both Update and TakeDamage call this.
    /// </summary>
    void CheckDead()
    {
        if (zhealth <= 0 && !dead)
        {
            // Integer range 1 to 8 yields 1 to 7, one case each, so every death grants exactly one
            // resource kind. The inner ranges also exclude their top, so bullets give 1 to 4 and
            // the others 1 to 2.
            loot = Random.Range(1, 8);
            dead = true;
            StartCoroutine(Die());
            
            switch (loot)
            {
                case 1:
                    homeHD.xml.zfhdxml.bullets += Random.Range(1, 5);
                    homeHD.bulletParticle.transform.position = myTransform.position;
                    homeHD.bulletParticle.Emit(1);
                    break;
                case 2:
                    homeHD.xml.zfhdxml.food += Random.Range(1, 3);
                    homeHD.foodParticle.transform.position = myTransform.position;
                    homeHD.foodParticle.Emit(1);
                    break;
                case 3:
                    homeHD.xml.zfhdxml.water += Random.Range(1, 3);
                    homeHD.waterParticle.transform.position = myTransform.position;
                    homeHD.waterParticle.Emit(1);
                    break;
                case 4:
                    homeHD.xml.zfhdxml.medkits += 1;
                    homeHD.medkitParticle.transform.position = myTransform.position;
                    homeHD.medkitParticle.Emit(1);
                    break;
                case 5:
                    homeHD.xml.zfhdxml.metal += Random.Range(1, 3);
                    homeHD.metalParticle.transform.position = myTransform.position;
                    homeHD.metalParticle.Emit(1);
                    break;
                case 6:
                    homeHD.xml.zfhdxml.wood += Random.Range(1, 3);
                    homeHD.woodParticle.transform.position = myTransform.position;
                    homeHD.woodParticle.Emit(1);
                    break;
                case 7:
                    homeHD.xml.zfhdxml.stone += Random.Range(1, 3);
                    homeHD.stoneParticle.transform.position = myTransform.position;
                    homeHD.stoneParticle.Emit(1);
                    break;
            }
            // Refreshes homeHD's resource display after the saved counts change.
            homeHD.LoadRes();
            MoveSpeed = 0;
        }
    }

    /// <summary>
    /// Called by name through Invoke in Die, 0.5 s after the death animation starts.
    /// </summary>
    void LateBodyDrop()
    {
        sound.PlayOneShot(homeHD.bodyFalls[Random.Range(0, homeHD.bodyFalls.Length)]);
    }

    /// <summary>
    /// zhealth can go negative. CheckDead runs at once, so loot and death follow the killing hit
    /// within the same call.
    /// </summary>
    public void TakeDamage(int damageHit)
    {
        if (!dead)
        {
            homeHD.bloodParticle.transform.position = myTransform.position;
            homeHD.bloodParticle.Emit(Random.Range(5, 16));
            zhealth -= damageHit;
            CheckDead();
        }
    }

    /// <summary>
    /// Survivor and block contacts set attack and strike at once if the shared cooldown allows. A
    /// pins contact damages both sides immediately and starts the pin timer.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other)
    {
        if (!dead)
        {

            if (other.gameObject.CompareTag("Surv"))
            {
                Surv = other.gameObject.GetComponent<SurvControllerHD>();
                attack = true;
                if (Time.time > timetoattack)
                {
                    anim.SetTrigger("Attack");
                    Surv.TakeDamage(damage);
                    timetoattack = Time.time + 0.5f;
                }
            }

            if (other.gameObject.CompareTag("Block"))
            {
                Block = other.gameObject.GetComponent<BlocksHD>();
                attack = true;
                if (Time.time > timetoattack)
                {
                    anim.SetTrigger("Attack");
                    sound.PlayOneShot(homeHD.zombieVoices[Random.Range(0, homeHD.zombieVoices.Length)]);
                    Block.TakeDamage(damage);
                    timetoattack = Time.time + 0.5f;
                }
            }

            if (other.gameObject.CompareTag("Pins"))
            {
                Pins = other.gameObject.GetComponent<PinsHD>();
                pinsdelay = Pins.pinsdelay;
                timetopin = Time.time + pinsdelay;
                sound.PlayOneShot(homeHD.zombieVoices[Random.Range(0, homeHD.zombieVoices.Length)]);
                homeHD.bloodParticle.transform.position = myTransform.position;
                homeHD.bloodParticle.Emit(Random.Range(5, 16));
                zhealth -= Mathf.RoundToInt(Pins.pinsdamage);
                Pins.curhealth -= damage;
                pinattack = true;
            }
        }
    }

    /// <summary>
    /// Runs even when dead. Leaving one melee target keeps the zombie attacking if the other is
    /// still set.
    /// </summary>
    void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Pins"))
        {
            pinattack = false;
        }

        if (other.gameObject.CompareTag("Surv"))
        {
            Surv = null;
            attack = Block != null;
            anim.ResetTrigger("Attack");
            anim.SetTrigger("Walk");
        }

        if (other.gameObject.CompareTag("Block"))
        {
            Block = null;
            attack = Surv != null;
            anim.ResetTrigger("Attack");
            anim.SetTrigger("Walk");
        }
    }

    /// <summary>
    /// Disables the collider, then advances the kill count and the wave slider at once. The object
    /// is destroyed two seconds later, after the death animation.
    /// </summary>
    IEnumerator Die()
    {
        GetComponent<BoxCollider2D>().enabled = false;
        anim.SetTrigger("Die");
        Invoke("LateBodyDrop", 0.5f);
        homeHD.xml.zfhdxml.killed++;
        homeHD.waveSlider.value += 1;
        yield return new WaitForSeconds(2.0f);
        Destroy(this.gameObject);
    }
}
