/*
 * A press-and-hold button that adjusts bullets or meds through ui, with the action chosen by the
 * GameObject's name. A press calls the single-step method once. After half a second of holding,
 * Update calls the tens variant every frame until release.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PlusMinus : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public UI ui;
    bool status;
    float oneclick;
    string buttonName;

    // Use this for initialization
    void Start()
    {
        // Any name other than the four handled ones makes the button do nothing.
        buttonName = gameObject.name;        
    }

    // Update is called once per frame
    void Update()
    {
        if (status)
        {                                    
            if (Time.time > oneclick)
            {
                switch (buttonName)
                {
                    case "BulletsPlus": ui.BulletsPlus10(); break;
                    case "BulletsMinus": ui.BulletsMinus10(); break;
                    case "MedsPlus": ui.MedsPlus10(); break;
                    case "MedsMinus": ui.MedsMinus10(); break;
                }
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Only a fresh press sets the hold deadline, so repeated down events do not push it back.
        if (!status)
        {
            oneclick = Time.time + 0.5f;
        }        
        status = true;
        switch (buttonName)
        {
            case "BulletsPlus": ui.BulletsPlus(); break;
            case "BulletsMinus": ui.BulletsMinus(); break;
            case "MedsPlus": ui.MedsPlus(); break;
            case "MedsMinus": ui.MedsMinus(); break;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        status = false;
    }
}
