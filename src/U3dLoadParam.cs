/*
 * Wraps a loaded AssetBundle and recycles prefab instances by asset name. getGameObject reuses a
 * pooled instance or instantiates the prefab, and returnGameObject deactivates an instance and
 * pools it. dispose destroys the pooled instances and unloads the bundle. liveCount only counts
 * creations and never drops when an instance is returned, so limitNum caps creations, not
 * instances in use.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A loaded asset bundle; instances of its prefabs are pooled by name.
/// </summary>
public class U3dLoadParam : LoadParam
{
    public AssetBundle bundle;
    private Dictionary<string, List<GameObject>> pool = new Dictionary<string, List<GameObject>>();
    private Dictionary<string, int> liveCount = new Dictionary<string, int>();

    public U3dLoadParam(AssetBundle bundle)
    {
        this.bundle = bundle;
    }

    /// <summary>
    /// A new or pooled instance of the prefab; null when limitNum instances are already out.
    /// </summary>
    public GameObject getGameObject(string assetName, int limitNum = -1)
    {
        GameObject go;
        if (pool.ContainsKey(assetName) && pool[assetName].Count > 0)
        {
            // Takes the oldest pooled instance first; a reused instance does not count against
            // limitNum.
            go = pool[assetName][0];
            pool[assetName].RemoveAt(0);
        }
        else
        {
            int count = liveCount.ContainsKey(assetName) ? liveCount[assetName] : 0;
            GameObject template = bundle.LoadAsset(assetName, typeof(GameObject)) as GameObject;
            // For example, limitNum 2 after two creations gives null; a limitNum of -1 or 0 means
            // no cap.
            if (template == null || (limitNum > 0 && count >= limitNum))
            {
                return null;
            }
            go = Object.Instantiate(template) as GameObject;
            liveCount[assetName] = count + 1;
        }
        go.SetActive(true);
        return go;
    }

    public void returnGameObject(string assetName, GameObject go)
    {
        if (!pool.ContainsKey(assetName))
        {
            pool[assetName] = new List<GameObject>();
        }
        go.SetActive(false);
        go.transform.parent = null;
        pool[assetName].Add(go);
    }

    public override void dispose()
    {
        foreach (List<GameObject> list in pool.Values)
        {
            for (int i = 0; i < list.Count; i++)
            {
                Object.Destroy(list[i]);
            }
        }
        pool.Clear();
        // Unload(false) keeps the assets already loaded from the bundle, so instances still handed
        // out survive.
        bundle.Unload(false);
    }
}
