/*
 * Dresses a survivor from the generator's data: body sprites chosen by skin, and the gun sprite of
 * its gun type. It stacks its body parts in a sorting band of its own. While move mode is on, the
 * pointer can drag it, and it is kept inside the generator's room collider.
 */
using UnityEngine;

/// <summary>
/// A bot's survivor in the bots generator: drawn as the base draws its people, and dragged within
/// the rooms in move mode.
/// </summary>
public class BotsSurv : MonoBehaviour
{
    public SpriteRenderer head, body, arm1, arm2, leg1, leg2, gun;
    public BotsGenerator botsgen;
    public int skin;
    public string peopleID;
    public GunsData.GunType guntype;
    public int ST, HP, LV;
    public int sortingID;
    private bool isMoveMode, dragging;
    private float dragDistance;

    void Start()
    {
        head.sprite = botsgen.peopleData.head[skin];
        body.sprite = botsgen.peopleData.body[skin];
        arm1.sprite = botsgen.peopleData.arm1[skin];
        arm2.sprite = botsgen.peopleData.arm2[skin];
        leg1.sprite = botsgen.peopleData.leg1[skin];
        leg2.sprite = botsgen.peopleData.leg2[skin];
        // The gun sprite is taken from the first gunspecs entry whose type matches guntype.
        gun.sprite = botsgen.gunsData.gunspecs[botsgen.gunsData.gunspecs.FindIndex(x => x.type == guntype)].gunsprite;
        // Each survivor gets its own band of ten orders. With sortingID 2, arm2 is 40, leg2 41,
        // leg1 42, body 43, gun 44, arm1 46 and head 47, so the parts of two survivors never
        // interleave.
        arm2.sortingOrder = 20 + sortingID * 10;
        leg2.sortingOrder = arm2.sortingOrder + 1;
        leg1.sortingOrder = arm2.sortingOrder + 2;
        body.sortingOrder = arm2.sortingOrder + 3;
        gun.sortingOrder = body.sortingOrder + 1;
        arm1.sortingOrder = body.sortingOrder + 3;
        head.sortingOrder = body.sortingOrder + 4;
    }

    void Update()
    {
        if (dragging)
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            Vector3 rayPoint = ray.GetPoint(dragDistance);
            Bounds room = botsgen.roomCollider.bounds;
            // x and y are clamped into the room's bounds and z is kept. The ray point lies at the
            // camera distance taken at the press.
            transform.position = new Vector3(Mathf.Clamp(rayPoint.x, room.min.x, room.max.x), Mathf.Clamp(rayPoint.y, room.min.y, room.max.y), transform.position.z);
        }
    }

    void OnMouseDown()
    {
        if (isMoveMode)
        {
            dragDistance = Vector3.Distance(transform.position, Camera.main.transform.position);
            dragging = true;
        }
    }

    void OnMouseUp()
    {
        dragging = false;
    }

    public void EnableMove()
    {
        isMoveMode = true;
    }

    public void DisableMove()
    {
        isMoveMode = false;
        dragging = false;
    }
}
