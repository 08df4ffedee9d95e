using System.Collections.Generic;
using LuaInterface;

/// <summary>
/// Event bus between C# and Lua: C# listeners first, then the global Lua function of the same name.
/// </summary>
public class MsgUtil
{
    public delegate void MsgCallBack(object param);

    private static Dictionary<string, List<MsgCallBack>> listeners = new Dictionary<string, List<MsgCallBack>>();

    public static void addEventListener(string type, MsgCallBack callBack)
    {
        if (!listeners.ContainsKey(type))
        {
            listeners[type] = new List<MsgCallBack>();
        }
        // A callback already added for this type is not added twice.
        if (!listeners[type].Contains(callBack))
        {
            listeners[type].Add(callBack);
        }
    }

    public static void removeEventListener(string type, MsgCallBack callBack)
    {
        if (listeners.ContainsKey(type))
        {
            listeners[type].Remove(callBack);
        }
    }

    public static void callFunc(string type, object param = null)
    {
        if (listeners.ContainsKey(type))
        {
            // Runs over a copy, so listeners may add or remove during dispatch.
            MsgCallBack[] arr = listeners[type].ToArray();
            for (int i = 0; i < arr.Length; i++)
            {
                arr[i](param);
            }
        }
        // The Lua function is looked up on every call, even with no C# listeners, and disposed
        // after each call.
        LuaFunction func = LuaManager.getInstance().getFuntion(type);
        if (func != null)
        {
            func.Call(param);
            func.Dispose();
        }
    }
}
