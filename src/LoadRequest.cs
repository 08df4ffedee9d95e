/*
 * Defines the load callbacks and the request object that the loader shares among every caller of
 * one URL. The loader sets wwwObj, result and isTimeOut while the request is in flight.
 */
using System.Collections.Generic;
using UnityEngine;

public delegate void DownCompleteDelegate(LoadRequest lr, object param);
public delegate void LoadErrorDelegate(LoadRequest lr);
public delegate void LoadProgressDelegate(float progress);

/// <summary>
/// One load of a url; the callers that asked for it wait on the same request.
/// </summary>
public class LoadRequest
{
    /// <summary>
    /// Holds one caller's callbacks and the param passed back to its complete callback.
    /// </summary>
    public class Caller
    {
        public DownCompleteDelegate complete;
        public object param;
        public LoadErrorDelegate error;
        public LoadProgressDelegate progress;
    }

    public string url;
    public int loadType;
    public WWW wwwObj;
    public bool isTimeOut;
    /// <summary>
    /// Set at construction; the loader compares it with timeOut to expire the request.
    /// </summary>
    public float startTime;
    public float timeOut;
    /// <summary>
    /// Stays null until a load succeeds or a cached result is attached.
    /// </summary>
    public LoadParam result;
    public List<Caller> callers = new List<Caller>();

    public LoadRequest(int loadType, string url, float timeOut)
    {
        this.loadType = loadType;
        this.url = url;
        this.timeOut = timeOut;
        startTime = Time.realtimeSinceStartup;
    }
}
