/*
 * Drags a one-unit square object with the left mouse button and snaps it to whole-number world
 * coordinates when the button is released.
 */
using UnityEngine;
using UnityEngine.UI;

public class DragNDrop : MonoBehaviour
{
    private bool following = false;

    /// <summary>
    /// Converts the cursor from screen to world space, so it must be assigned before the first
    /// click.
    /// </summary>
    public Camera cam;
    
    // Update is called once per frame
    void Update()
    {
        if(Input.GetMouseButtonDown(0))
        {
            Vector2 MousePos = cam.ScreenToWorldPoint(Input.mousePosition);
            Vector2 ShapePos = transform.position;
            Vector2 MaxPos = new Vector2(transform.position.x + 1, transform.position.y + 1);
            // The hit test treats the transform position as the lower-left corner of a 1x1 square.
            // For example, with the object at (2, 3), a click at (2.4, 3.7) starts the drag.
            if (MousePos.x < MaxPos.x && MousePos.x > ShapePos.x && MousePos.y < MaxPos.y && MousePos.y > ShapePos.y)
            {
                following = true;
            }
        }
        if (Input.GetMouseButtonUp(0))
        {
            following = false;
            // This runs on every release, dragged or not. For example, (2.6, 3.4) snaps to (3, 3).
            Vector2 nearestSquare = new Vector2(Mathf.RoundToInt(transform.position.x), Mathf.RoundToInt(transform.position.y));
            transform.position = nearestSquare;
        }
        if (following == true)
        {
            Vector2 MousePos = cam.ScreenToWorldPoint(Input.mousePosition);
            // Shifting by half a unit keeps the cursor at the centre of the square rather than at
            // its corner.
            Vector2 adjustment = new Vector2(-0.5f, -0.5f);
            transform.position = adjustment + MousePos;
        }
    }
}
