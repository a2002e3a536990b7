using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Pans the camera sideways by a swipe over the scene, within minX..maxX. Turned off (enabled =
/// false) while a survivor or fence is dragged, so the drag does not move the view.
/// </summary>
public class OnlineSwipe : MonoBehaviour, IDragHandler
{
    public Transform cam;
    public float minX, maxX;
    public float speed = 0.02f;

    public void OnDrag(PointerEventData eventData)
    {
        cam.position = new Vector3(Mathf.Clamp(cam.position.x - eventData.delta.x * speed, minX, maxX), cam.position.y, cam.position.z);
    }
}
