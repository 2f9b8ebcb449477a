/*
 * Pools the scene objects for grids, circles, line textures, shadows, items and empties, reached
 * through the static instance. Each kind has an active list and a storehouse list: a get method
 * reuses a stored object of that kind or instantiates one, records it as active and switches it
 * on. The matching remove method moves every active object to the storehouse position under this
 * manager, deactivates it and files it for reuse. Circles are the exception and are destroyed, and
 * removeLineTexture also returns all shadows, items and empties.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it is null until this component has awoken, and a later ObjectManager
    /// would overwrite it.
    /// </summary>
    public static ObjectManager instance = null;

    /// <summary>
    /// Supplies the grid prefab and the per-species Circle_Icon and Line_Icon prefab arrays.
    /// </summary>
    public GeneralObject GenObj;

    public GameObject shadow;
    public GameObject itemTmp;

    /// <summary>
    /// Each kind keeps a pair of lists: objects handed out since the last remove call, and
    /// deactivated objects waiting in the storehouse.
    /// </summary>
    private List<GameObject> LGrid = new List<GameObject>();
    private List<GameObject> LGridStoreHome = new List<GameObject>();

    /// <summary>
    /// Local position given to objects as they are stored, set just before they are parented to
    /// this manager.
    /// </summary>
    private Vector2 storeHouse = new Vector2(0, 2000);

    private List<GameObject> LCircle = new List<GameObject>();
    private List<GameObject> LCircleStoreHome = new List<GameObject>();

    private List<GameObject> LLineTexture = new List<GameObject>();
    private List<GameObject> LLineTextureStoreHome = new List<GameObject>();

    private List<GameObject> LShadow = new List<GameObject>();
    private List<GameObject> LShadowStoreHome = new List<GameObject>();

    
    void Awake() 
    {
        instance = this;
    }

    void Update()
    {
    }

    

    //-------------------------------Grid-----------------------------------------    
    public GameObject getGrid(bool H)
    {
        GameObject obj;
        // An empty storehouse means a new instance is made; otherwise the oldest stored grid is
        // reused.
        if (LGridStoreHome.Count == 0)
        {
            obj = Instantiate(GenObj.Gid_horizontal);
            LGrid.Add(obj);
        }
        else
        {
            obj = LGridStoreHome[0];
            LGrid.Add(obj);
            LGridStoreHome.RemoveAt(0);
        }
        obj.SetActive(true);
        // One prefab serves both orientations: H true turns it 90 degrees about z, false sets 0,
        // overwriting any rotation left from earlier use.
        obj.transform.rotation = Quaternion.Euler(0, 0, H ? 90 : 0);

        return obj;
    }
    public void removeGrid()
    {
        //put grid into the storehouse
        for (int i = 0; i < LGrid.Count; i++)
        {
            // An entry destroyed elsewhere compares equal to null in Unity and is dropped instead
            // of being stored.
            if (LGrid[i] != null)
            {
                LGrid[i].transform.localPosition = storeHouse;
                LGrid[i].transform.SetParent(transform);
                LGrid[i].SetActive(false);
                LGridStoreHome.Add(LGrid[i]);
            }
        }
        // The active list is emptied only after the loop, so the loop indexes stay valid.
        LGrid.Clear();
    }

    //-------------------------------Circle-----------------------------------------    
    public GameObject getCircle(int species)
    {
        //check if any circle in storehouse
        GameObject obj = null;//default return value
        // Only a stored circle whose species matches can be reused; the break stops the loop right
        // after RemoveAt, before the shifted indexes matter.
        for (int i = 0; i < LCircleStoreHome.Count; i++)
        {
            if (LCircleStoreHome[i].GetComponent<Circle>().species == species)
            {
                obj = LCircleStoreHome[i];
                LCircle.Add(obj);
                LCircleStoreHome.RemoveAt(i);
                obj.SetActive(true);
                break;
            }
        }
        //if there is no available circle then create a new one
        if (obj == null)
        {
            // species indexes Circle_Icon directly, so a value outside the array throws; the
            // species is then written onto the new circle so it can be matched later.
            obj = Instantiate(GenObj.Circle_Icon[species]);
            obj.GetComponent<Circle>().species = species;
            LCircle.Add(obj);
        }
        return obj;
    }
    /// <summary>
    /// Unlike the other kinds, circles are destroyed rather than stored.
    /// </summary>
    public void removeCircle()
    {
        //remove all background circle
        for (int i = 0; i < LCircle.Count; i++)
        {
            if (LCircle[i] != null)
            {
                Destroy(LCircle[i]);
            }
        }
        LCircle.Clear();
    }

    //-------------------------------Line-----------------------------------------    
    public GameObject getLineTexture(int species)
    {
        //check if any line in storehouse
        GameObject obj = null;//default return value
        for (int i = 0; i < LLineTextureStoreHome.Count; i++)
        {
            // Same species-matched reuse as getCircle, here keyed on the Line_texture component.
            if (LLineTextureStoreHome[i].GetComponent<Line_texture>().species == species)
            {
                obj = LLineTextureStoreHome[i];
                LLineTexture.Add(obj);
                LLineTextureStoreHome.RemoveAt(i);
                obj.SetActive(true);
                break;
            }
        }
        //if there is no available line then create a new one
        if (obj == null)
        {
            obj = Instantiate(GenObj.Line_Icon[species]);
            obj.GetComponent<Line_texture>().species = species;
            LLineTexture.Add(obj);
        }
        return obj;
    }
    public void removeLineTexture()
    {
        //add line into storehouse
        for (int i = 0; i < LLineTexture.Count; i++)
        {
            if (LLineTexture[i] != null)
            {
                LLineTexture[i].transform.localPosition = storeHouse;
                LLineTexture[i].transform.SetParent(transform);
                // Deactivation goes through the component's own setActive method rather than
                // GameObject.SetActive.
                LLineTexture[i].GetComponent<Line_texture>().setActive(false);
                LLineTextureStoreHome.Add(LLineTexture[i]);
            }
        }
        LLineTexture.Clear();//clear list
        // Clearing lines also returns every shadow, item and empty, so those must be requested
        // again after this call.
        removeShadow();
        removeItem();
        removeEmpty();
    }


    //-------------------------------Shadow-----------------------------------------    
    public GameObject getShadow()
    {
        GameObject obj;
        if (LShadowStoreHome.Count == 0)
        {
            obj = Instantiate(shadow);
            LShadow.Add(obj);
        }
        else
        {
            obj = LShadowStoreHome[0];
            LShadow.Add(obj);
            LShadowStoreHome.RemoveAt(0);
        }
        obj.SetActive(true);

        return obj;
    }
    public void removeShadow()
    {
        for (int i = 0; i < LShadow.Count; i++)
        {
            if (LShadow[i] != null)
            {
                // Same parking steps as removeGrid: move, reparent, deactivate, store.
                LShadow[i].transform.localPosition = storeHouse;
                LShadow[i].transform.SetParent(transform);
                LShadow[i].SetActive(false);
                LShadowStoreHome.Add(LShadow[i]);
            }
        }
        LShadow.Clear();
    }


    //-------------------------------Item-----------------------------------------    
    private List<GameObject> LItem = new List<GameObject>();
    private List<GameObject> LItemStoreHome = new List<GameObject>();
    /// <summary>
    /// Scale given to items as they are stored (x 1, y 0); getItem does not reset it, so the caller
    /// must set the scale of a reused item.
    /// </summary>
    private Vector2 vecScaleItem = new Vector2(1,0);
    public GameObject getItem()
    {
        GameObject obj;
        if (LItemStoreHome.Count == 0)
        {
            obj = Instantiate(itemTmp);
            LItem.Add(obj);
        }
        else
        {
            obj = LItemStoreHome[0];
            LItem.Add(obj);
            LItemStoreHome.RemoveAt(0);
        }
        obj.SetActive(true);

        return obj;
    }
    public void removeItem()
    {
        //add item into storehouse
        for (int i = 0; i < LItem.Count; i++)
        {
            if (LItem[i] != null)
            {
                LItem[i].transform.localPosition = storeHouse;
                // The scale is set while the item is still under its current parent, so it is the
                // local scale relative to that parent.
                LItem[i].transform.localScale = vecScaleItem;
                LItem[i].transform.SetParent(transform);
                LItem[i].SetActive(false);
                LItemStoreHome.Add(LItem[i]);
            }
        }
        LItem.Clear();
    }

    //-------------------------------Empty-----------------------------------------    
    private List<GameObject> LEmpty = new List<GameObject>();
    private List<GameObject> LEmptyStoreHome = new List<GameObject>();
    public GameObject getEmpty()
    {
        GameObject obj;
        if (LEmptyStoreHome.Count == 0)
        {
            // Empties are built from the same itemTmp prefab but kept in separate lists, so
            // removeItem and removeEmpty never return each other's objects.
            obj = Instantiate(itemTmp);
            LEmpty.Add(obj);
        }
        else
        {
            obj = LEmptyStoreHome[0];
            LEmpty.Add(obj);
            LEmptyStoreHome.RemoveAt(0);
        }
        obj.SetActive(true);

        return obj;
    }
    public void removeEmpty()
    {
        //add empty into storehouse
        for (int i = 0; i < LEmpty.Count; i++)
        {
            if (LEmpty[i] != null)
            {
                LEmpty[i].transform.localPosition = storeHouse;
                LEmpty[i].transform.SetParent(transform);
                LEmpty[i].SetActive(false);
                LEmptyStoreHome.Add(LEmpty[i]);
            }
        }
        LEmpty.Clear();
    }

    /// <summary>
    /// Moves the active grids, circles and line textures under this manager without deactivating,
    /// moving or storing them; they stay in their active lists, and shadows, items and empties are
    /// left where they are.
    /// </summary>
    public void reParentAllForMulti()
    {
        for (int i = 0; i < LGrid.Count; i++)
        {
            if (LGrid[i] != null)
            {
                LGrid[i].transform.SetParent(transform);
            }
        }
        for (int i = 0; i < LCircle.Count; i++)
        {
            if (LCircle[i] != null)
            {
                LCircle[i].transform.SetParent(transform);
            }
        }
        for (int i = 0; i < LLineTexture.Count; i++)
        {
            if (LLineTexture[i] != null)
            {
                LLineTexture[i].transform.SetParent(transform);
            }
        }
    }
}
