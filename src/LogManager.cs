/*
 * Keeps one lazily created shared buffer of debug messages, each stamped with real seconds since
 * startup and capped at the 100 most recent.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// <ZH> 调试日志
/// 
/// 调用： LogManager.getInstance().showLog(msg);
/// </summary>
public class LogManager{
	private static LogManager _instance;
	
	public static LogManager getInstance()
	{
		if(_instance == null) _instance = new LogManager();
		return _instance;
	}

    [LuaInterface.NoToLua]
    public List<String> list=new List<string>();

    /// <summary>
    /// 显示调试日志
    /// </summary>
    /// <param name="str"></param>
	public void showLog(string str)
    {
        list.Add(str + " Time: " + UnityEngine.Time.realtimeSinceStartup);
        //此处限制最多存储100条log数据
        while (list.Count > 100) {
            // Drops the oldest entry first, so the 101st message evicts the first one logged.
            list.RemoveAt(0);
        }
    }
}
