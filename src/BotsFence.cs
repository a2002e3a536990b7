/*
 * A fence that the pointer can slide sideways while move mode is on. EnableMove and DisableMove
 * switch the mode, a press on the fence starts a drag, and during a drag each frame moves it along
 * x only.
 */
using UnityEngine;

/// <summary>
/// A bot's fence in the bots generator, dragged along the ground in move mode.
/// </summary>
public class BotsFence : MonoBehaviour
{
    public OnlineJSON.FenceType fenceType;
    public BotsGenerator botsgen;

    [HideInInspector]
    public float health, damage;

    private bool isMoveMode, dragging;
    private float dragDistance;

    void Update()
    {
        if (dragging)
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            // x comes from the point on the pointer's ray at the distance taken at the press; y
            // and z are kept, so the fence stays on its line.
            transform.position = new Vector3(ray.GetPoint(dragDistance).x, transform.position.y, transform.position.z);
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
