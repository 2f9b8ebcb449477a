/*
 * Draws one pooled line segment between grid cells, tinted and rotated to follow the direction of
 * travel. setActive(false) puts the segment back into the default layout that setPosition builds
 * on. setPosition offsets the segment half a cell against its move direction, turns it to face
 * that direction, and bends child 0 into a corner when the previous step ran at right angles.
 * setGrid and setScale only store the grid cell and set a uniform scale. The shared vectorTmp
 * field is scratch space for the position and scale writes.
 */
using UnityEngine;

public class Circle_line : MonoBehaviour
{


    public Color color;
    public int IndexTexture;
    public Vector2 Delta;
    public Vector2 LastDelta;
    public Vector2 position;
    public Vector2 grid;

    public bool Vertical;

    public bool active;

    /// <summary>
    /// Scratch vector shared by SetVectorTmp and setScale. Vector2 is a struct, so each value
    /// handed out is a copy, and later writes to this field do not change it.
    /// </summary>
    Vector2 vectorTmp = Vector2.zero;

    public bool isSquareAngle;

    public void setColor(Color color)
    {
        this.color = color;
        GetComponent<SpriteRenderer>().color = color;
        color.a = 0;
    }

    /// <summary>
    /// Deactivating restores what setPosition expects to find: identity rotation (the rightward
    /// branch sets none), child 0 at its straight offset, children 1 to 3 hidden, default sort
    /// orders, a black color and both flags cleared.
    /// </summary>
    public void setActive(bool active)
    {
        this.active = active;
        gameObject.SetActive(active);
        if (!active)
        {
            Delta = Vector2.zero;
            LastDelta = Vector2.zero;
            position = Vector2.zero;
            grid = Vector2.zero;

            transform.GetChild(0).transform.localRotation = Quaternion.Euler(0, 0, 0);
            transform.GetChild(0).transform.localPosition = SetVectorTmp(-103, 0);
            transform.GetChild(1).GetComponent<SpriteRenderer>().enabled = false;
            transform.GetChild(2).GetComponent<SpriteRenderer>().enabled = false;
            transform.GetChild(3).GetComponent<SpriteRenderer>().enabled = false;
            GetComponent<SpriteRenderer>().sortingOrder = 2;
            transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = 2;
            transform.GetChild(1).GetComponent<SpriteRenderer>().sortingOrder = 5;
            transform.GetChild(2).GetComponent<SpriteRenderer>().sortingOrder = 5;
            transform.GetChild(3).GetComponent<SpriteRenderer>().sortingOrder = 2;
            transform.rotation = Quaternion.identity;
            color = Color.black;
            Vertical = false;
            isSquareAngle = false;
        }
    }

    /// <summary>
    /// Children 0 and 3 take the stored color field, so call setColor before this. Only unit axis
    /// deltas move the transform. Any other delta just stores Delta, LastDelta and position.
    /// </summary>
    public void setPosition(Vector2 vec, Vector2 delta, float wO, Vector2 lastCircle_line_delta)
    {
        this.position = vec;
        transform.GetChild(0).GetComponent<SpriteRenderer>().color = color;
        transform.GetChild(3).GetComponent<SpriteRenderer>().color = color;
        Delta = delta;
        LastDelta = lastCircle_line_delta;

        // Example for moving right: delta (1,0), wO 100 and vec (300,200) place the segment at
        // (250,200), half a cell back toward the cell it came from.
        if (delta.x == -1 && delta.y == 0)
        {
            vec.x += wO / 2f;
            transform.localPosition = vec;
            transform.rotation = Quaternion.Euler(0, 180, 0);
            // A perpendicular previous step moves child 0 to a corner offset and turns it 90
            // degrees. The sign of that step picks the upper or lower offset. A parallel previous
            // step leaves child 0 at its reset offset.
            if (lastCircle_line_delta.y == -1)
            {
                transform.GetChild(0).transform.localPosition = SetVectorTmp(-142.5f, -39.5f);
                transform.GetChild(0).transform.rotation = Quaternion.Euler(0, 0, 90);
                
            }
            else if (lastCircle_line_delta.y == 1)
            {
                transform.GetChild(0).transform.localPosition = SetVectorTmp(-142.5f, 39.5f);
                transform.GetChild(0).transform.rotation = Quaternion.Euler(0, 0, 90);
               
            }
        }
        else if (delta.x == 1 && delta.y == 0)
        {
            vec.x -= wO / 2f;
            transform.localPosition = vec;
            if (lastCircle_line_delta.y == -1)
            {
                transform.GetChild(0).transform.localPosition = SetVectorTmp(-142.5f, -39.5f);
                transform.GetChild(0).transform.rotation = Quaternion.Euler(0, 0, 90);
            }
            else if (lastCircle_line_delta.y == 1)
            {
                transform.GetChild(0).transform.localPosition = SetVectorTmp(-142.5f, 39.5f);
                transform.GetChild(0).transform.rotation = Quaternion.Euler(0, 0, 90);
            }
        }
        else if (delta.x == 0 && delta.y == 1)
        {
            // Vertical is never cleared here, only by setActive(false).
            Vertical = true;
            vec.y -= wO / 2f;
            transform.localPosition = vec;
            // Upward segments turn +90 degrees and downward ones -90 degrees. For these the corner
            // child uses localRotation, while the horizontal branches set its world rotation.
            transform.rotation = Quaternion.Euler(0, 0, 90);
            if (lastCircle_line_delta.x == 1)
            {
                transform.GetChild(0).transform.localPosition = SetVectorTmp(-142.5f, -39.5f);
                transform.GetChild(0).transform.localRotation = Quaternion.Euler(0, 0, 90);
            }
            else if (lastCircle_line_delta.x == -1)
            {
                transform.GetChild(0).transform.localPosition = SetVectorTmp(-142.5f, 39.5f);
                transform.GetChild(0).transform.localRotation = Quaternion.Euler(0, 0, 90);
            }
        }
        else if (delta.x == 0 && delta.y == -1)
        {
            Vertical = true;
            vec.y += wO / 2f;
            transform.localPosition = vec;
            transform.rotation = Quaternion.Euler(0, 0, -90);
            if (lastCircle_line_delta.x == -1)
            {
                transform.GetChild(0).transform.localPosition = SetVectorTmp(-142.5f, -39.5f);
                transform.GetChild(0).transform.localRotation = Quaternion.Euler(0, 0, 90);
            }
            else if (lastCircle_line_delta.x == 1)
            {
                transform.GetChild(0).transform.localPosition = SetVectorTmp(-142.5f, 39.5f);
                transform.GetChild(0).transform.localRotation = Quaternion.Euler(0, 0, 90);
            }
        }
    }

    Vector2 SetVectorTmp(float x, float y)
    {
        vectorTmp.x = x;
        vectorTmp.y = y;
        return vectorTmp;
    }

    public void setGrid(int x, int y)
    {
        grid.x = x;
        grid.y = y;
    }

    public void setScale(float scl)
    {
        vectorTmp.x = scl;
        vectorTmp.y = scl;
        this.transform.localScale = vectorTmp;
    }
}
