/*
 * Runs a generator that starts on scene load and, unless upgraded or in raid mode, breaks down at
 * a random time 30 to 145 seconds later. A breakdown stops the sound, animation and smoke and
 * shows the canvas. GeneratorStart hides the canvas and, with roughly even odds, either restarts
 * the generator with a fresh stop time or puffs smoke and shows the canvas again. Upgrade swaps
 * the sprite and stops further breakdowns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OnlineGenerator : MonoBehaviour
{
    public Animator anim;
    public AudioSource sound;
    public AudioClip engineStop, goodStart, badStart;
    public bool isWorking;

    public bool isRaid;
    bool isUpgraded;

    public SpriteRenderer sr;
    public Sprite gen2;

    public ParticleSystem smoke, smokeStop;
    public GameObject canvas;

    private float timetostop;

    void Start ()
    {
        isWorking = true;
        sound.Play();
        anim.SetTrigger("Start");

        smoke.Play();
        if (!isUpgraded && !isRaid)
        {
            // The stop time is only scheduled here when neither flag is set, so an unscheduled
            // generator never breaks down.
            timetostop = Time.time + Random.Range(30f, 145f);
        }
    }

    void Update()
    {
        if (!isRaid)
        {
            if (!isUpgraded)
            {
                if (isWorking)
                {
                    // Clearing isWorking makes this breakdown run once per start rather than every
                    // frame.
                    if (Time.time >= timetostop)
                    {
                        isWorking = false;
                        sound.Stop();
                        sound.PlayOneShot(engineStop);
                        anim.SetTrigger("Stop");

                        smoke.Stop();
                        smokeStop.Emit(Random.Range(20, 50));
                        canvas.SetActive(true);
                    }
                }
            }
        }
    }

    public void Upgrade ()
    {
        isUpgraded = true;
        sr.sprite = gen2;
    }

    public void GeneratorStart ()
    {
        canvas.SetActive(false);

        // Random.value includes both 0 and 1, so this branch is taken slightly more than half the
        // time.
        if (Random.value <= 0.5f)
        {
            StartCoroutine(GoodStart());
        }
        else
        {
            StartCoroutine(BadStart());
        }
    }

    IEnumerator GoodStart ()
    {
        sound.PlayOneShot(goodStart);
        
        yield return new WaitForSeconds(1.6f);
        sound.Play();
        smoke.Play();
        anim.SetTrigger("Start");
        isWorking = true;
        // A restart rolls a new deadline from the current time, for example 40 seconds from now.
        timetostop = Time.time + Random.Range(30f, 145f);
    }

    IEnumerator BadStart ()
    {
        sound.PlayOneShot(badStart);
        yield return new WaitForSeconds(0.5f);
        smokeStop.Emit(Random.Range(20, 50));
        canvas.SetActive(true);
    }
}
