/*
 * Lays out one pooled tile of a drawn line, with its own shadow, and animates it into view.
 * setScale stores the target scale and collapses the tile to zero size. setPosition then fetches a
 * hidden shadow from ObjectManager and copies colors from the icon in
 * GeneralObject.instance.Line_Icon at indexarr. It also raises the tile by a per-icon offset and
 * rotates it toward delta. When the turn is perpendicular, it changes the previous tile GojLast
 * into a corner piece. LoadAnimation grows the tile to its stored scale, and its completion
 * handler reveals the shadow.
 */
using UnityEngine;

public class Line_texture : MonoBehaviour
{

    public int species;
    public Color shadowColor;
    public Sprite textureTmp;
    /// <summary>
    /// Shadow height in unscaled units. setPosition multiplies it by scale.
    /// </summary>
    float shadowHeight = 60f;

    public float scale;

    public Vector2 delta_Tx;
    public bool isSquareAngle;
    public bool isFirst;
    public Vector2 gridpos;

    public float offsetY;
    GameObject Shadow;

    /// <summary>
    /// Only deactivation happens here; passing true changes nothing. The straight look returns:
    /// corner child 0 hidden and unrotated, child 1 shown, and flags cleared so the tile can be
    /// reused.
    /// </summary>
    public void setActive(bool active)
    {
        if (!active)
        {
            if (transform.childCount >= 2)
            {
                transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
                transform.GetChild(1).GetComponent<SpriteRenderer>().enabled = true;
                transform.GetChild(0).localRotation = Quaternion.identity;
            }
            // Tiles named "Bridge" get back the sprite kept in textureTmp.
            if (name == "Bridge")
            {
                GetComponent<SpriteRenderer>().sprite = textureTmp;
            }
            transform.localRotation = Quaternion.identity;
            isSquareAngle = false;
            isFirst = false;
            Vertical = false;
            square4 = false;
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Call setScale first, since both the shadow and the height offset use scale. GojLast must
    /// carry a Line_texture whenever a perpendicular turn is reported. A null GojLast skips all
    /// corner work.
    /// </summary>
    public void setPosition(Vector2 vec, Vector2 delta, Vector2 lastCircle_line_delta, int indexarr, float Wo, GameObject GojLast)
    {
           
            delta_Tx = delta;
            // Example: scale 0.5 gives subY 30. With Wo 100 the shadow sits at vec.y - (50 - 15) =
            // vec.y - 35. It is placed before the height offset below is added to vec.
            float subY = shadowHeight * scale;
            Vector2 newShadowVec = new Vector2(vec.x, vec.y - (Wo / 2f - subY / 2f));
            // A new shadow is fetched on every call and stored in Shadow, which finishAnimation
            // later shows. It shares this tile's parent, so both use the same local coordinates.
            Shadow = ObjectManager.instance.getShadow();
            Shadow.transform.parent = transform.parent;
            Shadow.transform.localPosition = newShadowVec;
            Shadow.transform.localScale = new Vector2(scale, scale); 
            Shadow.GetComponent<SpriteRenderer>().enabled = false;
            Shadow.GetComponent<SpriteRenderer>().color = GeneralObject.instance.Line_Icon[indexarr].GetComponent<Line_texture>().shadowColor;
            GetComponent<SpriteRenderer>().color = GeneralObject.instance.Line_Icon[indexarr].GetComponent<SpriteRenderer>().color;
            // Raises the tile above its shadow by an amount per icon index. Example: index 2 at
            // scale 0.5 lifts it 22.5. Indexes without a case, such as 3, get no lift and leave
            // offsetY unchanged.
            switch (indexarr)
            {
                case 6:
                case 8:
                    vec.y += 15f * scale;
                    offsetY = 15f * scale;
                    break;
                case 2:
                    vec.y += 45f * scale;
                    offsetY = 45f * scale;
                    break;
                case 0: case 1: case 5: case 7: case 9:
                    vec.y += 30f * scale;
                    offsetY = 30f * scale;
                    break;
                case 4:
                    vec.y += 60f * scale;
                    offsetY = 60f * scale;
                    break;
            }
            // Each direction rotates this tile. A perpendicular previous step then rotates GojLast
            // the same way, shows its corner child 0, hides its straight child 1 and marks it as a
            // square angle.
            if (delta.x == -1 && delta.y == 0)
            {
                transform.localPosition = vec;
                transform.localRotation = Quaternion.Euler(0, 180, 0);
                if (lastCircle_line_delta.y == 1 && GojLast != null)
                {
                    GojLast.transform.localRotation = Quaternion.Euler(0, 180, 0);
                    if (GojLast.transform.childCount >= 2)
                    {
                        GojLast.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = true;
                        GojLast.transform.GetChild(1).GetComponent<SpriteRenderer>().enabled = false;
                    }
                    GojLast.GetComponent<Line_texture>().isSquareAngle = true;
                }
                else if (lastCircle_line_delta.y == -1 && GojLast != null)
                {
                    GojLast.transform.localRotation = Quaternion.Euler(0, 180, 0);

                    if (GojLast.transform.childCount >= 2)
                    {
                        GojLast.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = true;
                        // For this turn sense the corner sprite is mirrored vertically by a 180
                        // degree turn about x. The other turn sense uses it unflipped.
                        GojLast.transform.GetChild(0).transform.localRotation = Quaternion.Euler(180, 0, 0);
                        GojLast.transform.GetChild(1).GetComponent<SpriteRenderer>().enabled = false;
                    }
                    GojLast.GetComponent<Line_texture>().isSquareAngle = true;
                }
            }
            else if (delta.x == 1 && delta.y == 0)
            {
                transform.localPosition =  vec;
                if (lastCircle_line_delta.y == 1 && GojLast != null)
                {
                    GojLast.transform.localRotation = Quaternion.Euler(0, 0, 0);
                    if (GojLast.transform.childCount >= 2)
                    {
                        GojLast.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = true;
                        GojLast.transform.GetChild(1).GetComponent<SpriteRenderer>().enabled = false;
                    }
                    GojLast.GetComponent<Line_texture>().isSquareAngle = true;
                }
                else if (lastCircle_line_delta.y == -1 && GojLast != null)
                {
                    GojLast.transform.localRotation = Quaternion.Euler(0, 0, 0);

                    if (GojLast.transform.childCount >= 2)
                    {
                        GojLast.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = true;
                        GojLast.transform.GetChild(0).transform.localRotation = Quaternion.Euler(180, 0, 0);
                        GojLast.transform.GetChild(1).GetComponent<SpriteRenderer>().enabled = false;

                    }
                    GojLast.GetComponent<Line_texture>().isSquareAngle = true;
                }
            }
            else if (delta.x == 0 && delta.y == 1)
            {
                // Vertical stays set until setActive(false).
                Vertical = true;
                transform.localPosition =  vec;

                transform.localRotation = Quaternion.Euler(0, 0, 90);
                if (lastCircle_line_delta.x == 1 && GojLast != null)
                {
                    GojLast.transform.localRotation = Quaternion.Euler(0, 0, 90);
                    if (GojLast.transform.childCount >= 2)
                    {
                        GojLast.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = true;
                        GojLast.transform.GetChild(0).transform.localRotation = Quaternion.Euler(180, 0, 0);
                        GojLast.transform.GetChild(1).GetComponent<SpriteRenderer>().enabled = false;
                    }
                    GojLast.GetComponent<Line_texture>().isSquareAngle = true;
                }
                else if (lastCircle_line_delta.x == -1 && GojLast != null)
                {
                    GojLast.transform.localRotation = Quaternion.Euler(0, 0, 90);
                    if (GojLast.transform.childCount >= 2)
                    {
                        GojLast.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = true;
                        GojLast.transform.GetChild(1).GetComponent<SpriteRenderer>().enabled = false;
                    }
                    GojLast.GetComponent<Line_texture>().isSquareAngle = true;
                }
            }
            else if (delta.x == 0 && delta.y == -1)
            {
                Vertical = true;
                transform.localPosition = vec;
                transform.localRotation = Quaternion.Euler(0, 0, -90);
                if (lastCircle_line_delta.x == 1 && GojLast != null)
                {
                    GojLast.transform.localRotation = Quaternion.Euler(0, 0, -90);
                    if (GojLast.transform.childCount >= 2)
                    {
                        GojLast.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = true;
                        GojLast.transform.GetChild(1).GetComponent<SpriteRenderer>().enabled = false;
                    }
                    GojLast.GetComponent<Line_texture>().isSquareAngle = true;
                }
                else if (lastCircle_line_delta.x == -1 && GojLast != null)
                {
                    GojLast.transform.localRotation = Quaternion.Euler(0, 0, -90);
                    if (GojLast.transform.childCount >= 2)
                    {
                        GojLast.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = true;
                        GojLast.transform.GetChild(0).transform.localRotation = Quaternion.Euler(180, 0, 0);
                        GojLast.transform.GetChild(1).GetComponent<SpriteRenderer>().enabled = false;
                    }
                    GojLast.GetComponent<Line_texture>().isSquareAngle = true;
                }
            }
            
    }

    /// <summary>
    /// Tweens local scale from the zero set by setScale to the absolute value scale over timeDL
    /// seconds, starting after delay seconds. The shadow then appears through finishAnimation.
    /// </summary>
    public void LoadAnimation(float delay,float timeDL)
    {
        Go.to(transform, timeDL, new GoTweenConfig().scale(scale, false).setDelay(delay)).setOnCompleteHandler((c) => { finishAnimation(); });
    }
    /// <summary>
    /// Relies on setPosition having assigned Shadow.
    /// </summary>
    public void finishAnimation()
    {
        Shadow.GetComponent<SpriteRenderer>().enabled = true;
    }

    /// <summary>
    /// Stores the target size and hides the tile at zero scale until LoadAnimation grows it.
    /// </summary>
    public void setScale(float scl)
    {
        scale = scl;
        transform.localScale = new Vector2(0, 0);
    }
    public bool Vertical;

    public bool square4;

    public void Setpos(Vector2 vec)
    {
        gridpos = vec;
    }

    /// <summary>
    /// Every child must have a SpriteRenderer, or this loop fails partway.
    /// </summary>
    public void setColor(Color cl)
    {
        GetComponent<SpriteRenderer>().color = cl;
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).GetComponent<SpriteRenderer>().color = cl;
        }
    }
}
