using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A thing's action states. Each state says which actions 1..7 it allows (1 move, 2 attack, 5 run/stand
/// animation, 6 joystick input, 7 joystick moves rather than only turns) and may end after a time (s).
/// </summary>
public class ActionControl
{
    private Dictionary<int, bool[]> states = new Dictionary<int, bool[]>();
    private Dictionary<int, float> endTimes = new Dictionary<int, float>();

    public void setActionState(int s, bool c1, bool c2, bool c3 = true, bool c4 = true, bool c5 = true, bool c6 = true, bool c7 = true, float time = -1)
    {
        states[s] = new bool[] { c1, c2, c3, c4, c5, c6, c7 };
        endTimes[s] = time < 0 ? float.MaxValue : Time.realtimeSinceStartup + time;
    }

    // True if every active state allows action a.
    public bool getCanDoAction(int a)
    {
        foreach (int s in new List<int>(states.Keys))
        {
            if (isDoingAction(s) && !states[s][a - 1]) return false;
        }
        return true;
    }

    public bool isDoingAction(int s)
    {
        if (states.ContainsKey(s) && Time.realtimeSinceStartup >= endTimes[s]) disableActionState(s);
        return states.ContainsKey(s);
    }

    public void disableActionState(int s)
    {
        states.Remove(s);
        endTimes.Remove(s);
    }
}
