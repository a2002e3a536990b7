/*
 * Drives a set of three pin sprites whose type sets their look, damage and delay each time the
 * object is enabled. Once curhealth reaches zero, the object takes itself out of play. OnEnable
 * picks sprites and a multiplier from pinsType and derives the stats from that multiplier. Update
 * watches curhealth and spins Circular pins. At zero health it zeroes the saved pins health in xml
 * and starts Disabler, which moves the collider away before deactivating the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PinsHD : MonoBehaviour
{
    public enum PinsType
    {
        Short,
        Long,
        Circular
    }
    public PinsType pinsType;
    public float pinsdamage;
    public float pinsdelay;
    public float curhealth = 600;
    int koeff;
    public SpriteRenderer pin1;
    public SpriteRenderer pin2;
    public SpriteRenderer pin3;
    public Sprite pinsShort;
    public Sprite pinsLong;
    public Sprite pinsCircular;
    public XML xml;

    void OnEnable()
    {
        switch (pinsType)
        {
            case PinsType.Short:
                {
                    koeff = 1;
                    pin1.sprite = pinsShort;
                    pin2.sprite = pinsShort;
                    pin3.sprite = pinsShort;
                    break;
                }

            case PinsType.Long:
                {
                    koeff = 2;
                    pin1.sprite = pinsLong;
                    pin2.sprite = pinsLong;
                    pin3.sprite = pinsLong;
                    break;
                }

            case PinsType.Circular:
                {
                    koeff = 3;
                    pin1.sprite = pinsCircular;
                    pin2.sprite = pinsCircular;
                    pin3.sprite = pinsCircular;
                    break;
                }
        }
        

        // Short, Long and Circular deal 20, 40 and 60.
        pinsdamage = 20 * koeff;
        // Integer division: koeff 1, 2 and 3 give 5, 2 and 1, so Long gets 2 rather than 2.5.
        pinsdelay = 5 / koeff;
        // Update's spin accumulates on these transforms, so the rotation is cleared here before a
        // non-circular type shows.
        pin1.transform.localRotation = Quaternion.identity;
        pin2.transform.localRotation = Quaternion.identity;
        pin3.transform.localRotation = Quaternion.identity;
    }


    void Update()
    {
        if (curhealth <= 0)
        {
            xml.zfhdxml.pinsHealth = 0;            
            StartCoroutine(Disabler());
        }
        if (pinsType == PinsType.Circular)
        {
            // A fixed 15 degrees clockwise per frame, so the spin speed follows the frame rate.
            pin1.transform.Rotate(new Vector3(0, 0, -15));
            pin2.transform.Rotate(new Vector3(0, 0, -15));
            pin3.transform.Rotate(new Vector3(0, 0, -15));
        }
    }
    IEnumerator Disabler()
    {        
        // Shifting the collider ten units down moves it off its contacts at once, while
        // deactivation waits for six end-of-frame yields.
        GetComponent<BoxCollider2D>().offset = new Vector2(0, -10);
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();        
        gameObject.SetActive(false);
    }
}
