/*
 * Spawns a wandering zombie with a random skin, level, health and experience. It walks to random x
 * positions between leftBound and rightBound with pauses of 0.51 to 5.51 seconds and groans every
 * 5.51 to 21.51 seconds. A single TakeDamage call kills it and adds its stats as a new entry to
 * raid.catchedZombies.
 */
using System.Globalization;
using UnityEngine;

public class ZombieCatch : MonoBehaviour
{
    private void Start()
    {
        skin = Random.Range(0, 50);
        head.sprite = raid.zombieData.head[skin];
        body.sprite = raid.zombieData.body[skin];
        arm1.sprite = raid.zombieData.arm1[skin];
        arm2.sprite = raid.zombieData.arm2[skin];
        leg1.sprite = raid.zombieData.leg1[skin];
        leg2.sprite = raid.zombieData.leg2[skin];
        timetovoice = Time.time + Random.Range(5.51f, 21.51f);
        // The level is 1 to 3, except for about 10 percent of zombies, which get 4 or 5, since
        // integer Random.Range excludes the upper bound.
        lvl = Random.Range(1, 4);
        if (Random.value > 0.9f)
        {
            lvl = Random.Range(4, 6);
        }
        // Health is an integer from 15 up to 49 + lvl * 25; for lvl 2, that is 15 to 99.
        health = Random.Range(15, 50 + lvl * 25);
        exp = Random.Range(0, 100);
        // Each level above 1 adds 25 percent speed; lvl 3 gives a factor of 1.5, so MoveSpeed is
        // 0.9 and the animation plays 1.5 times as fast.
        float num = 1f + (float)(lvl - 1) * 0.25f;
        MoveSpeed = 0.6f * num;
        anim.SetFloat("Speed", num);
        anim.SetInteger("Type", Random.Range(1, 4));
        timetomove = Time.time + Random.Range(0.51f, 5.51f);
        myTransform = transform;
        destinationX = Random.Range(leftBound, rightBound);
        if (destinationX > myTransform.position.x)
        {
            myTransform.localScale = new Vector3(-0.2f, 0.2f, 0.2f);
        }
        else
        {
            myTransform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
        }
    }

    private void Update()
    {
        if (dead)
        {
            return;
        }
        // Waiting, walking and choosing the next x follow the same cycle as a background zombie,
        // but at MoveSpeed.
        if (Time.time >= timetomove)
        {
            if (!moving)
            {
                moving = true;
                anim.SetTrigger("Walk");
            }
            if (myTransform.position.x != destinationX)
            {
                myTransform.position = Vector3.MoveTowards(myTransform.position,
                    new Vector3(destinationX, myTransform.position.y,
                        myTransform.position.z), MoveSpeed * Time.deltaTime);
            }
            else
            {
                moving = false;
                anim.SetTrigger("Stop");
                timetomove = Time.time + Random.Range(0.51f, 5.51f);
                destinationX = Random.Range(leftBound, rightBound);
                if (destinationX > myTransform.position.x)
                {
                    myTransform.localScale = new Vector3(-0.2f, 0.2f, 0.2f);
                }
                else
                {
                    myTransform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
                }
            }
        }

        // The voice timer runs whether or not the zombie is walking.
        if (Time.time > timetovoice)
        {
            timetovoice = Time.time + Random.Range(5.51f, 21.51f);
            sound.PlayOneShot(raid.zombieVoices[Random.Range(0, raid.zombieVoices.Length)]);
        }
    }

    private void LateBodyDrop()
    {
        sound.PlayOneShot(raid.bodyFalls[Random.Range(0, raid.bodyFalls.Length)]);
    }

    public void TakeDamage()
    {
        // Only the first call acts: it disables the collider, plays the death animation, and
        // schedules the body-drop sound half a second later.
        if (!dead)
        {
            dead = true;
            raid.bloodParticle.transform.position = myTransform.position;
            raid.bloodParticle.Emit(Random.Range(5, 16));
            GetComponent<BoxCollider2D>().enabled = false;
            anim.SetTrigger("Die");
            Invoke("LateBodyDrop", 0.5f);
            // hp and exp are stored as one-decimal invariant strings, so 42 becomes "42.0", under
            // a freshly generated short id.
            raid.catchedZombies.Add(new OnlineJSON.OnlineZZ
            {
                skin = skin,
                lvl = lvl,
                hp = health.ToString("F1", CultureInfo.InvariantCulture.NumberFormat),
                id = OnlineHelpers.GenerateShortID(),
                exp = exp.ToString("F1", CultureInfo.InvariantCulture.NumberFormat)
            });
        }
    }

    public OnlineRaid raid;

    public Animator anim;

    public SpriteRenderer head;

    public SpriteRenderer body;

    public SpriteRenderer arm1;

    public SpriteRenderer arm2;

    public SpriteRenderer leg1;

    public SpriteRenderer leg2;

    public AudioSource sound;

    public float leftBound = -16.01f;

    public float rightBound = 20.01f;

    public bool dead;

    private float timetovoice;

    private Transform myTransform;

    private float timetomove;

    private float destinationX;

    private bool moving;

    private int skin;

    private int lvl;

    private float MoveSpeed = 0.1f;

    private float health;

    private float exp;
}
