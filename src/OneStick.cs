/*
 * Forwards pointer down, up and drag events on this UI element to the assigned Joystick, which
 * must be set before events arrive.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityStandardAssets.CrossPlatformInput;

public class OneStick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    public Joystick joy;

    public void OnPointerDown(PointerEventData data)
    {
        joy.DownFix(data);
    }

    public void OnPointerUp(PointerEventData data)
    {
        joy.UpFix(data);
    }

    public void OnDrag(PointerEventData data)
    {
        joy.DragFix(data);
    }
}
