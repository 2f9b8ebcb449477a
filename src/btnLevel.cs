/*
 * Makes a sprite act as a level button: pressing dims it to half alpha, and releasing on it raises
 * onClick. Leaving the collider, or a touch that drags more than 20 world units horizontally,
 * restores the colour and cancels the click. Nothing happens while interactable is false.
 */
using UnityEngine;

public class btnLevel : MonoBehaviour
{
    public bool interactable;

    private Color color = Color.white;

    private bool touchdown;

    private Vector3 touchDownPoint;

    /// <summary>
    /// Setting this also repaints the SpriteRenderer; press and release only change its alpha.
    /// </summary>
    public Color normalColor
    {
        get
        {
            return color;
        }
        set
        {
            color = value;
            GetComponent<SpriteRenderer>().color = value;
        }
    }

    void OnMouseDown()
    {
        if (!interactable)
            return;
        color.a = 0.5f;
        GetComponent<SpriteRenderer>().color = color;
        touchdown = true;
        // The touch start point is recorded only for touch input, so mouse clicks skip the drag
        // check.
        if (Input.touchCount > 0)
        {
            Camera cam = Camera.main;
            touchDownPoint = cam.ScreenToWorldPoint(Input.GetTouch(0).position);
        }
    }

    void OnMouseExit()
    {
        touchdown = false;
        color.a = 1;
        GetComponent<SpriteRenderer>().color = color;
    }

    void OnMouseUp()
    {
        // touchdown is set only by OnMouseDown and cleared by OnMouseExit, so a release after
        // leaving the button does nothing.
        if (!interactable || !touchdown)
            return;
        if (Input.touchCount > 0)
        {
            var drag = touchDownPoint - Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
            // The horizontal distance is in world units because both points go through
            // ScreenToWorldPoint.
            if (Mathf.Abs(drag.x) > 20)
            {
                OnMouseExit();
                return;
            }
        }

        touchdown = false;
        color.a = 1;
        GetComponent<SpriteRenderer>().color = color;
        onClick(this);
    }

    public delegate void OnClick(btnLevel btn);

    public event OnClick onClick;
}
