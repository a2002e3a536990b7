using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The aim of the zombie hunt: while enabled, a tap moves it to the point and catches the first
/// zombie within radius there.
/// </summary>
public class Scope : MonoBehaviour, IPointerDownHandler
{
    public float radius = 0.5f;
    public AudioSource sound;
    public AudioClip shotClip;

    public void OnPointerDown(PointerEventData eventData)
    {
        Vector3 point = Camera.main.ScreenToWorldPoint(eventData.position);
        transform.position = new Vector3(point.x, point.y, transform.position.z);
        sound.PlayOneShot(shotClip);
        Collider2D[] hits = Physics2D.OverlapCircleAll(point, radius);
        for (int i = 0; i < hits.Length; i++)
        {
            ZombieCatch zombie = hits[i].GetComponent<ZombieCatch>();
            if (zombie != null)
            {
                zombie.TakeDamage();
                break;
            }
        }
    }
}
