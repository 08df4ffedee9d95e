/*
 * Fetches URLs through WWW, merges callers asking for the same URL into one LoadRequest, and
 * caches each successful result by URL. A frame timer registered in the constructor drives
 * onFrame, which delivers cached hits queued in finished and polls in-flight requests. Each
 * request ends in success, error or timeout. Consumers take a counted reference with getResource
 * and hand it back with returnResource. A result leaves the cache and is disposed only when its
 * last owner returns it.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Loads urls through WWW and hands the results out with a reference count per owner key.
/// Load types: 2 asset bundle, 4 Lua pack, 13 C# config; JSON through LoadJson. Callbacks run on a later frame.
/// </summary>
public class LoadManager
{
    public const int TYPE_U3D = 2;
    public const int TYPE_JSON = 5;
    public const int TYPE_SHADER = 6;
    public const int TYPE_CONFIG = 13;
    /// <summary>
    /// The default timeout in seconds, used when a caller passes 0 or less.
    /// </summary>
    public const float TIME_OUT = 30f;

    private static LoadManager _instance;
    public static LoadManager getInstance()
    {
        if (_instance == null)
        {
            _instance = new LoadManager();
        }
        return _instance;
    }

    private Dictionary<string, LoadRequest> loading = new Dictionary<string, LoadRequest>();
    private Dictionary<string, LoadParam> loaded = new Dictionary<string, LoadParam>();
    private List<LoadRequest> finished = new List<LoadRequest>();

    public LoadManager()
    {
        // An interval of 0 makes onFrame run on every tick of the frame timer.
        FrameTimerManager.getInstance().add("LoadManager", 0, onFrame);
    }

    public void Load(int loadType, string url, DownCompleteDelegate complete, object param, int priority = 0)
    {
        // The priority argument is not passed on, and every load from here uses the default
        // timeout.
        load(loadType, url, complete, param, null, null, 0);
    }

    public void LoadJson(string url, DownCompleteDelegate complete, object param = null, LoadErrorDelegate error = null, LoadProgressDelegate progress = null, int priority = 0)
    {
        load(TYPE_JSON, url, complete, param, error, progress, 0);
    }

    public void LoadShader(string url, DownCompleteDelegate complete)
    {
        load(TYPE_SHADER, url, complete, null, null, null, 0);
    }

    public void LoadSceneUnity3d(string url, DownCompleteDelegate complete, object param = null, LoadErrorDelegate error = null, LoadProgressDelegate progress = null, int priority = 0, float timeOut = 0, bool isSync = false)
    {
        load(TYPE_U3D, url, complete, param, error, progress, timeOut);
    }

    /// <summary>
    /// Each call adds one Caller, so two callers for the same URL each get their own callback with
    /// their own param.
    /// </summary>
    private void load(int loadType, string url, DownCompleteDelegate complete, object param, LoadErrorDelegate error, LoadProgressDelegate progress, float timeOut)
    {
        LoadRequest.Caller caller = new LoadRequest.Caller();
        caller.complete = complete;
        caller.param = param;
        caller.error = error;
        caller.progress = progress;
        LoadRequest lr;
        // A cached URL does not call back at once: a fresh request holding the cached result is
        // queued and delivered on the next onFrame.
        if (loaded.ContainsKey(url))
        {
            lr = new LoadRequest(loadType, url, 0);
            lr.result = loaded[url];
            finished.Add(lr);
        }
        else if (!loading.TryGetValue(url, out lr))
        {
            lr = new LoadRequest(loadType, url, timeOut > 0 ? timeOut : TIME_OUT);
            // A URL starting with "/" is read from streaming assets as a file URL; any other URL
            // is used as is.
            lr.wwwObj = new WWW(url.StartsWith("/") ? "file://" + Application.streamingAssetsPath + url : url);
            loading[url] = lr;
        }
        lr.callers.Add(caller);
    }

    private void onFrame(float dt)
    {
        // Copies and clears the queue first, so a callback that loads a cached URL queues it for
        // the next frame rather than this loop.
        LoadRequest[] done = finished.ToArray();
        finished.Clear();
        for (int i = 0; i < done.Length; i++)
        {
            complete(done[i]);
        }
        // Copies the values because entries are removed from loading during the loop, and removing
        // them while enumerating the dictionary would throw.
        LoadRequest[] arr = new List<LoadRequest>(loading.Values).ToArray();
        for (int i = 0; i < arr.Length; i++)
        {
            LoadRequest lr = arr[i];
            if (lr.wwwObj.isDone)
            {
                loading.Remove(lr.url);
                if (lr.wwwObj.error == null)
                {
                    lr.result = createParam(lr);
                    lr.result.url = lr.url;
                    // The result is cached before callbacks run, so a callback that loads the same
                    // URL again hits the cache.
                    loaded[lr.url] = lr.result;
                    complete(lr);
                }
                else
                {
                    Debug.LogError("load error " + lr.url + " " + lr.wwwObj.error);
                    fail(lr);
                }
            }
            else if (Time.realtimeSinceStartup - lr.startTime > lr.timeOut)
            {
                loading.Remove(lr.url);
                lr.isTimeOut = true;
                fail(lr);
            }
            else
            {
                for (int j = 0; j < lr.callers.Count; j++)
                {
                    if (lr.callers[j].progress != null)
                    {
                        lr.callers[j].progress(lr.wwwObj.progress);
                    }
                }
            }
        }
    }

    private LoadParam createParam(LoadRequest lr)
    {
        WWW www = lr.wwwObj;
        if (lr.loadType == TYPE_U3D)
        {
            return new U3dLoadParam(www.assetBundle);
        }
        if (lr.loadType == TYPE_SHADER)
        {
            return new ShaderLoadParam(www.assetBundle);
        }
        if (lr.loadType == TYPE_CONFIG)
        {
            return new ConfigLoadParam(new FirstConfigData(www.text));
        }
        if (lr.loadType == TYPE_JSON)
        {
            return new JsonLoadParam(www.text);
        }
        // Any type other than 2, 5, 6 and 13 becomes a LuaPackLoadParam. A ".unity3d" URL starts
        // an async load of all its assets, and any other URL keeps the raw bytes.
        LuaPackLoadParam lp = new LuaPackLoadParam();
        lp.fileName = Path.GetFileName(lr.url);
        if (lr.url.EndsWith(".unity3d"))
        {
            lp.abr = www.assetBundle.LoadAllAssetsAsync();
        }
        else
        {
            lp.bytes = www.bytes;
        }
        return lp;
    }

    private void complete(LoadRequest lr)
    {
        for (int i = 0; i < lr.callers.Count; i++)
        {
            if (lr.callers[i].complete != null)
            {
                lr.callers[i].complete(lr, lr.callers[i].param);
            }
        }
    }

    /// <summary>
    /// A caller without an error callback gets its complete callback with no result.
    /// </summary>
    private void fail(LoadRequest lr)
    {
        for (int i = 0; i < lr.callers.Count; i++)
        {
            if (lr.callers[i].error != null)
            {
                lr.callers[i].error(lr);
            }
            else if (lr.callers[i].complete != null)
            {
                // In this case result is left null, so the callback can tell a failure by a null
                // result or by isTimeOut.
                lr.callers[i].complete(lr, lr.callers[i].param);
            }
        }
    }

    /// <summary>
    /// Cancels the callback of a load not yet delivered.
    /// </summary>
    public void removeLoad(string url, DownCompleteDelegate complete)
    {
        // Looks at both the queued cached deliveries and the in-flight request for the URL.
        List<LoadRequest> list = new List<LoadRequest>(finished);
        LoadRequest lr;
        if (loading.TryGetValue(url, out lr))
        {
            list.Add(lr);
        }
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].url == url)
            {
                list[i].callers.RemoveAll(c => c.complete == complete);
            }
        }
        // Only an in-flight request left with no callers is dropped and its download disposed;
        // queued cached requests stay queued, possibly empty.
        if (lr != null && lr.callers.Count == 0)
        {
            loading.Remove(url);
            lr.wwwObj.Dispose();
        }
    }

    public LoadParam getResource(LoadRequest lr, string ownerKey)
    {
        LoadParam lp = lr.result;
        if (lp != null)
        {
            // Counts per owner key, so one owner taking the same resource twice must return it
            // twice.
            lp.owners[ownerKey] = (lp.owners.ContainsKey(ownerKey) ? lp.owners[ownerKey] : 0) + 1;
        }
        return lp;
    }

    /// <summary>
    /// Gives back the owner's reference; with dispose, a resource nobody holds any more is freed.
    /// </summary>
    public void returnResource(LoadParam lp, string ownerKey, bool dispose = true)
    {
        // An owner that never called getResource is ignored, so a cached result nobody took stays
        // cached.
        if (lp == null || !lp.owners.ContainsKey(ownerKey))
        {
            return;
        }
        if (--lp.owners[ownerKey] <= 0)
        {
            lp.owners.Remove(ownerKey);
        }
        // The identity check makes sure an older result for the URL, replaced in the cache by a
        // reload, never disposes the current entry.
        if (dispose && lp.owners.Count == 0 && loaded.ContainsKey(lp.url) && loaded[lp.url] == lp)
        {
            loaded.Remove(lp.url);
            lp.dispose();
        }
    }

    public void returnResource(LoadParam lp, string ownerKey, string modelName, GameObject obj, bool dispose = true)
    {
        U3dLoadParam ulp = lp as U3dLoadParam;
        if (ulp != null && obj != null)
        {
            // Gives the instantiated object back to the bundle before releasing the owner's
            // reference.
            ulp.returnGameObject(modelName, obj);
        }
        returnResource(lp, ownerKey, dispose);
    }
}
