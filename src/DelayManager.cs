using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Spreads queued callbacks over time. The object list runs at most one call per INTERVAL and the
/// effect list one per EFFECT_INTERVAL, so a burst of work is spread across frames.
/// </summary>
public class DelayManager
{
    /// <summary>
    /// With 0.08 seconds, ten queued calls take about 0.8 seconds.
    /// </summary>
    private const float INTERVAL = 0.08f;
    private const float EFFECT_INTERVAL = 0.02f;

    static private DelayManager _instance;

    static public DelayManager getInstance()
    {
        if (_instance == null)
        {
            _instance = new DelayManager();
        }
        return _instance;
    }

    private float lastTime = 0f;
    private float lastEffectTime = 0f;
    private bool isRunning = false;
    private List<VoidCallback> objList = new List<VoidCallback>();
    private List<VoidCallback> effectList = new List<VoidCallback>();
    
    public void dispose()
    {
        objList.Clear();
        effectList.Clear();
        if (isRunning)
        {
            isRunning = false;
            FrameTimerManager.getInstance().removeCallback(onFrame);
        }
    }
        
    public void start()
    {
        if (!isRunning)
        {
            isRunning = true;
            FrameTimerManager.getInstance().add("DelayManager", 0.01f, onFrame, -1, null);
        }
    }

    private void onFrame(float dt)
    {
        VoidCallback vc;
        if (Time.realtimeSinceStartup - lastTime > INTERVAL && objList.Count > 0)
        {
            lastTime = Time.realtimeSinceStartup;
            vc = objList[0];
            // Removed before the call, so a callback that throws or changes the queue cannot
            // make it run again or drop another entry.
            objList.RemoveAt(0);
            vc();
        }

        if (Time.realtimeSinceStartup - lastEffectTime > EFFECT_INTERVAL && effectList.Count > 0)
        {
            lastEffectTime = Time.realtimeSinceStartup;
            vc = effectList[0];
            effectList.RemoveAt(0);
            vc();
        }
        
    }


    public void addDelayCall(int type, VoidCallback vc)
    {
        List<VoidCallback> callList = getCallList(type);
        // Adding the same delegate twice queues it only once.
        if (hasDelayCall(type, vc) == -1)
        {
            callList.Add(vc);
        }
        start();
    }

    public void removeDelayCall(int type, VoidCallback vc)
    {
        int pos = hasDelayCall(type, vc);
        List<VoidCallback> callList = getCallList(type);
        if (pos != -1)
        {
            callList.RemoveAt(pos);
        }
    }

    public int hasDelayCall(int type, VoidCallback vc)
    {
        List<VoidCallback> callList = getCallList(type);
        return callList.IndexOf(vc);
    }

    private List<VoidCallback> getCallList(int type)
    {
        // Type 1 selects the object queue; any other value selects the effect queue.
        if (type == 1)
        {
            return objList;
        }
        else
        {
            return effectList;
        }
    
    }

}
