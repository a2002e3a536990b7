/*
 * Makes a background zombie idle for a random 6.51 to 31.51 seconds, then walk at 0.4 units per
 * second to a random x between leftBound and rightBound, stop, and repeat. Each new destination
 * flips the x scale so the zombie faces it: negative faces right and positive faces left.
 */
using UnityEngine;

public class ZagonZombie : MonoBehaviour
{
    private void Start()
    {
        timetomove = Time.time + Random.Range(6.51f, 31.51f);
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
        if (Time.time < timetomove)
        {
            return;
        }
        if (!moving)
        {
            moving = true;
            anim.SetTrigger("Walk");
        }
        // MoveTowards lands exactly on destinationX, so the exact comparison ends the walk.
        if (myTransform.position.x != destinationX)
        {
            myTransform.position = Vector3.MoveTowards(myTransform.position,
                new Vector3(destinationX, myTransform.position.y,
                    myTransform.position.z), 0.4f * Time.deltaTime);
            return;
        }

        // On arrival, the zombie stops and schedules the next wait and destination.
        moving = false;
        anim.SetTrigger("Stop");
        timetomove = Time.time + Random.Range(6.51f, 31.51f);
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

    public Animator anim;

    public SpriteRenderer head;

    public SpriteRenderer body;

    public SpriteRenderer arm1;

    public SpriteRenderer arm2;

    public SpriteRenderer leg1;

    public SpriteRenderer leg2;

    public float leftBound;

    public float rightBound;

    private Transform myTransform;

    private float timetomove;

    private float destinationX;

    private bool moving;
}
