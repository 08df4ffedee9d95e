/*
 * Keeps a list of timed callbacks and fires each whose interval has passed, measured in real time
 * since startup. Every item starts its clock when it is added, so its first call comes one
 * interval later. The elapsed time since its last call is passed as dt.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Calls registered callbacks every interval (count -1 repeats until removed). Ticked each frame by GameEnter.
/// </summary>
public class FrameTimerManager
{
    private static FrameTimerManager _instance;
    public static FrameTimerManager getInstance()
    {
        if (_instance == null)
        {
            _instance = new FrameTimerManager();
        }
        return _instance;
    }

    private List<TimeFrameItem> items = new List<TimeFrameItem>();

    /// <summary>
    /// The name and priority are not stored; items fire in the order they were added.
    /// </summary>
    public void add(string name, float interval, TimeFrameItem.OnTick0 callBack, int count = -1, object param = null, int priority = 0)
    {
        items.Add(new TimeFrameItem(name, interval, callBack, count, param, Time.realtimeSinceStartup));
    }

    /// <summary>
    /// Returns the index of the first item with this delegate, or -1 if there is none.
    /// </summary>
    public int hasFunction(TimeFrameItem.OnTick0 callBack)
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].callBack == callBack)
            {
                return i;
            }
        }
        return -1;
    }

    public void removeCallback(TimeFrameItem.OnTick0 callBack)
    {
        // Removes every item registered with an equal delegate, not just the first.
        items.RemoveAll(item => item.callBack == callBack);
    }

    public void onEnterFrame()
    {
        float now = Time.realtimeSinceStartup;
        // Iterates a snapshot, so callbacks may add or remove timers during the loop; items added
        // now first run next frame.
        TimeFrameItem[] arr = items.ToArray();
        for (int i = 0; i < arr.Length; i++)
        {
            TimeFrameItem item = arr[i];
            // Skips items removed earlier in this same loop by another callback.
            if (!items.Contains(item) || now - item.lastTime < item.interval)
            {
                continue;
            }
            // dt is the real gap, which can exceed the interval. For example, a 0.5s timer checked
            // 0.7s after its last call gets 0.7.
            float dt = now - item.lastTime;
            item.lastTime = now;
            // Only a positive count counts down; -1 or 0 repeats forever. With count 1 the item is
            // removed before its single call runs.
            if (item.count > 0 && --item.count == 0)
            {
                items.Remove(item);
            }
            item.callBack(dt);
        }
    }
}
