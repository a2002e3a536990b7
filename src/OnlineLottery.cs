/*
 * Fills ten lottery slots with random prizes each time the object is enabled, starts the wheel
 * animation when TakeSpin gets a swipe speed, and slows it in Update until it nearly stops. At the
 * stop the animator is frozen and the slot nearest winPoint is passed to home.OpenLotteryWin with
 * its prize name, count and gun type. DoTook plays the tick sound, and its pitch rises with the
 * current speed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OnlineLottery : MonoBehaviour
{
    public OnlineHome home;
    public bool isSpin;
    public AudioSource sound;
    public AudioClip took;
    public Animator anim;
    public Transform winPoint;
    public OnlineLotteryItem[] items;
    
    public Sprite detailsIcon;
    public Sprite ticketsIcon;
    public Sprite[] resIcons;

    string[] resNames = { "Bullets", "Food", "Water", "Wood", "Stone", "Metal", "Medkits" };

    private bool wasSpin;

    void OnEnable() // enable чтобы не было тикания при опенгайджект
    {
        wasSpin = false;

        anim.SetTrigger("StopRoll");
        // Pool of 11 prize codes: 0 (empty) twice, 1 (gun) twice, 2 (details) once, 3 (resource)
        // five times and 4 (tickets) once, so resources are the most likely slot content.
        List<int> possItems = new List<int>();
        // воззможные предметы случайны
        for (int i = 0; i < 2; i++) // empty
        {
            possItems.Add(0);
        }
        for (int i = 0; i < 2; i++) // gun
        {
            possItems.Add(1);
        }
        possItems.Add(2); // detail
        for (int i = 0; i < 5; i++) // res
        {
            possItems.Add(3);
        }
        possItems.Add(4);

        // перемешали
        for(int i = 0; i < possItems.Count; i++)
        {
            int temp = possItems[i];
            int rnd = Random.Range(i, possItems.Count);
            possItems[i] = possItems[rnd];
            possItems[rnd] = temp;
        }

        // With 11 entries this removes exactly one at random and leaves ten, so items needs at
        // least ten slots.
        while(possItems.Count > 10)
        {
            possItems.RemoveAt(Random.Range(0, possItems.Count));
        }

        // расстановка иконок и значений в 10 позициях
        for(int i = 0; i < possItems.Count; i++)
        {
            switch(possItems[i])
            {
                case 0:
                    items[i].prize = "Empty";
                    items[i].gunIcon.gameObject.SetActive(false);
                    items[i].resIcon.gameObject.SetActive(false);
                    items[i].resCount.gameObject.SetActive(false);
                    break;
                case 1:
                    items[i].prize = "Gun";
                    // Picks a gun type by index over the enum's value count, then shows the icon
                    // of the gunsData spec with that type.
                    items[i].guntype = (GunsData.GunType)Random.Range(0, System.Enum.GetValues(typeof(GunsData.GunType)).Length);
                    items[i].gunIcon.sprite = home.gunsData.gunspecs[home.gunsData.gunspecs.FindIndex(x => x.type == items[i].guntype)].icon;
                    items[i].gunIcon.gameObject.SetActive(true);
                    items[i].resIcon.gameObject.SetActive(false);
                    items[i].resCount.gameObject.SetActive(false);
                    break;
                case 2:
                    items[i].prize = "Details";
                    items[i].gunIcon.gameObject.SetActive(false);
                    items[i].resIcon.sprite = detailsIcon;
                    items[i].resIcon.gameObject.SetActive(true);
                    // Integer Random.Range excludes the upper bound, so details and tickets give 1
                    // to 3.
                    items[i].resCount.text = Random.Range(1, 4).ToString();
                    items[i].resCount.gameObject.SetActive(true);
                    break;
                case 3:
                    // resNames and resIcons share the index r, so resIcons must list its icons in
                    // the same order as the names.
                    int r = Random.Range(0, resNames.Length);
                    items[i].prize = resNames[r];
                    items[i].resIcon.sprite = resIcons[r];
                    items[i].resCount.text = (Random.Range(1, 11) * 5).ToString();
                    items[i].resIcon.gameObject.SetActive(true);
                    items[i].resCount.gameObject.SetActive(true);
                    items[i].gunIcon.gameObject.SetActive(false);
                    break;
                case 4:
                    items[i].prize = "Tickets";
                    items[i].gunIcon.gameObject.SetActive(false);
                    items[i].resIcon.sprite = ticketsIcon;
                    items[i].resIcon.gameObject.SetActive(true);
                    items[i].resCount.text = Random.Range(1, 4).ToString();
                    items[i].resCount.gameObject.SetActive(true);
                    break;
            }
        }
    }

    private float speed;

    void Update()
    {
        if (isSpin)
        {
            // SmoothStep with t = 2·deltaTime moves speed only a little toward 0 each frame: at 60
            // fps t≈0.033 smooths to about 0.003, so speed drops roughly 0.3% per frame and the
            // slowdown depends on frame rate.
            speed = Mathf.SmoothStep(speed, 0f, 2f * Time.deltaTime);
            anim.SetFloat("Speed", speed); 

            if(speed <= 0.01f)
            {
                speed = 0f;
                isSpin = false;
                anim.enabled = false;
                // 10000 is the starting bound for the nearest search; <= lets a later slot win a
                // tie, and the gunIcon position stands for each slot's place even when that icon
                // is hidden.
                float prev = 10000f;
                int prevpos = 0;
                for(int i = 0; i < items.Length; i++)
                {
                    if(Vector2.Distance(items[i].gunIcon.transform.position, winPoint.position) <= prev)
                    {
                        prev = Vector2.Distance(items[i].gunIcon.transform.position, winPoint.position);
                        prevpos = i;
                    }
                }
                home.OpenLotteryWin(items[prevpos].prize, int.Parse(items[prevpos].resCount.text), items[prevpos].guntype);
            }
        }
    }

    public void TakeSpin(float spinSpeed)
    {
        // Swipes during a spin are ignored until Update has stopped the wheel.
        if(!isSpin)
        {
            wasSpin = true;
            speed = spinSpeed;
            anim.SetFloat("Speed", spinSpeed);

            // Clears any pending StopRoll trigger left from OnEnable before starting the roll.
            anim.ResetTrigger("StopRoll");
            anim.SetTrigger("StartRoll");
            isSpin = true;
            anim.enabled = true;
        }
    }

    public void DoTook()
    {
        // Pitch is 1 at rest and reaches the 1.5 cap at speed 3.33; speed 2 gives about 1.30.
        sound.pitch = Mathf.Clamp(1f + speed / 6.66f, 1f, 1.5f);
        sound.PlayOneShot(took);
    }
}
