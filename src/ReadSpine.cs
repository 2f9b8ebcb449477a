/*
 * Builds Spine SkeletonData from the atlas assets and the skeleton TextAsset, and caches it in
 * skeletonData. GetSkeletonData first checks every input; any missing or unresolved atlas, or a
 * missing skeleton file, clears the cache and returns null. Only after those checks does it return
 * the cached data or parse it fresh, as binary when the asset name contains ".skel" and as JSON
 * otherwise. Start loads quietly and gathers the distinct names of every MyItem in the data's
 * ReadSpine entries.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Spine;

public class ReadSpine : MonoBehaviour {

    public  AtlasAsset[] atlasAssets;
    public TextAsset skeletonJSON;

    SkeletonData skeletonData ;
    /// <summary>
    /// Passed to the binary or JSON reader as its Scale; 1 keeps the skeleton's own units.
    /// </summary>
    private float scale = 1;
    
    void Start()
    {

        SkeletonData temSkeData = this.GetSkeletonData(true);
        if (temSkeData == null)
            return;
        List<string> listName = new List<string>();
        // Contains makes this de-duplication linear per item; the first occurrence of each name
        // keeps its place in the list.
        foreach(SpineInfo info in temSkeData.ReadSpine)
        {
            foreach(SpineInfo.MyItem m in info.myItem)
            {
                if (!listName.Contains(m.name))
                {
                    listName.Add(m.name);
                }

            }
        }
    }
    
    /// <summary>
    /// Clearing the cache forces the next GetSkeletonData call to parse again.
    /// </summary>
    public void Reset()
    {
        skeletonData  = null;
    }

    public SkeletonData GetSkeletonData(bool quiet)
    {
        if (atlasAssets == null)
        {
            // The null array is replaced with an empty one. Later calls therefore reach the Length
            // == 0 branch, which returns null without logging even when quiet is false.
            this.atlasAssets = new AtlasAsset[0];
            if (!quiet)
            {
                Debug.LogError("Atlas not set for SkeletonData asset: " + name, this);
            }
            
            Reset();
            return null;
        }
        if (skeletonJSON == null)
        {
            if (!quiet)
            {
                Debug.LogError("Skeleton JSON file not set for SkeletonData asset: " + name, this);
            }
            
            Reset();
            return null;
        }
        if (atlasAssets.Length == 0)
        {
            Reset();
            return null;
        }
        
        // Atlases are resolved before the cache check, so a broken atlas returns null and drops an
        // earlier cached result.
        Atlas[] atlasArray = new Atlas[this.atlasAssets.Length];
        
        for (int i = 0; i < this.atlasAssets.Length; ++i)
        {
            if (this.atlasAssets[i] == null)
            {
                Reset();
                return null;
            }
            
            atlasArray[i] = this.atlasAssets[i].GetAtlas();
            if (atlasArray[i] == null)
            {
                Reset();
                return null;
            }
        }
        
        if (skeletonData != null)
        {
            return skeletonData;
        }
        
        AttachmentLoader attachmentLoader = new AtlasAttachmentLoader(atlasArray);
        try
        {
            
            // The check ignores case. Unity drops the last extension from a TextAsset name, so a
            // file "x.skel.bytes" has the name "x.skel" and is read as binary.
            if (skeletonJSON.name.ToLower().Contains(".skel"))
            {
                MemoryStream input = new MemoryStream(skeletonJSON.bytes);
                SkeletonBinary binary = new SkeletonBinary(attachmentLoader);
                binary.Scale = scale;
                
                
                skeletonData = binary.ReadSkeletonData(input);
            }
            else
            {
                StringReader input = new StringReader(skeletonJSON.text);
                SkeletonJson json = new SkeletonJson(attachmentLoader);
                json.Scale = scale;
                
                skeletonData = json.ReadSkeletonData(input);
            }
        }
        catch (System.Exception ex)
        {
            // A parse failure returns null without calling Reset; skeletonData stays null because
            // it was null when parsing began.
            if (!quiet)
            {
                Debug.LogError("Error reading skeleton JSON file for SkeletonData asset: " + name + "\n" + ex.Message + "\n" + ex.StackTrace, this);
            }
            return null;
        }
        
        return skeletonData;
    }
}
