/*
 * Scrolls the object left from its start at scrollSpeed per second, snapping back to the start
 * after every tileSizeZ units.
 */
using UnityEngine;

public class Parallax : MonoBehaviour {

    public float scrollSpeed;
    public float tileSizeZ;
    Vector3 startPosition;

    void Start()
    {
        startPosition = transform.position;
    }

    void Update()
    {
        float newPosition = Mathf.Repeat(Time.time * scrollSpeed, tileSizeZ);
        transform.position = startPosition + Vector3.left * newPosition;
        
    }
}
