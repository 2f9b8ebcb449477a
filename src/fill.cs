/*
 * Places a pooled translucent fill sprite on a grid cell. On activation it registers itself in
 * fillPrefab.instans.Dfill under the hex RGB of its color, so fills are grouped by color.
 */
using System.Collections.Generic;
using UnityEngine;

public class fill : MonoBehaviour
{


    public bool active;

    public bool square4;




    Vector2 vectorTmp = Vector2.zero;
    public Vector2 gridpos;

    public void setActive(bool acti, Color color, float scale, Vector2 pos, Transform mParent, Vector2 gridPos)
    {
        this.active = acti;
        gameObject.SetActive(acti);
        if (acti)
        {
            // The key ignores alpha, and colors differing only in alpha share one list.
            if (!fillPrefab.instans.Dfill.ContainsKey(ExtensionMethods.ToHexStringRGB(color)))
            {
                fillPrefab.instans.Dfill.Add(ExtensionMethods.ToHexStringRGB(color), new List<fill>());
            }
            fillPrefab.instans.Dfill[ExtensionMethods.ToHexStringRGB(color)].Add(this);
            
            transform.parent = mParent;
            color.a = Const.ALPHA_OF_LINE_FILL;
            GetComponent<SpriteRenderer>().color = color;
            vectorTmp.x = scale;
            vectorTmp.y = scale;
            transform.localScale = vectorTmp;
            transform.localPosition = pos;
            gridpos = gridPos;
        }
    }

    /// <summary>
    /// Deactivating reparents the fill to the pool object before hiding it. Passing true only sets
    /// the active flag.
    /// </summary>
    public void setActive(bool acti)
    {
        this.active = acti;
            if (!acti)
            {
                square4 = false;
                transform.parent = fillPrefab.instans.transform;
                gameObject.SetActive(acti);
            }
    }
}
