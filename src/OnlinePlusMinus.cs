/*
 * Repeats plus or minus steps on an OnlineTradeItem while a button is held down. The GameObject's
 * name picks the action, PlusButton or MinusButton, and any other name does nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class OnlinePlusMinus : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public OnlineTradeItem item;
    private bool status;
    private float oneclick, tenclick;

    private string buttonName;

    void Start()
    {
        buttonName = gameObject.name;
    }

    void Update()
    {
        if(status)
        {
            // After 3 s held, steps of ten run every frame; between 0.5 s and 3 s, single steps
            // run every frame, so the rate follows the frame rate.
            if(Time.time > tenclick)
            {
                switch (buttonName)
                {
                    case "PlusButton":
                        item.Plus10();
                        break;
                    case "MinusButton":
                        item.Minus10();
                        break;
                }
            }
            else if (Time.time > oneclick)
            {
                switch (buttonName)
                {
                    case "PlusButton":
                        item.Plus();
                        break;
                    case "MinusButton":
                        item.Minus();
                        break;
                }
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Timers start only on the first press; a second pointer going down while held adds one
        // step without restarting them, and any pointer up stops the repeat.
        if(!status)
        {
            oneclick = Time.time + 0.5f;
            tenclick = Time.time + 3f;
            status = true;
        }
        // first click
        switch (buttonName)
        {
            case "PlusButton":
                item.Plus();
                break;
            case "MinusButton":
                item.Minus();
                break;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        status = false;
    }
}
