/*
 * Loads configuration in two phases. loadFirstFileList fetches the "first" descriptor, which names
 * a first set of files, loaded at once, and a second set. The first set's progress is shown on the
 * loading screen; when it finishes, that screen closes, login music plays and StartWindow opens.
 * loadOtherConfig later loads the second set and raises "CONFIG_LOADED". Each file goes through
 * loadConfig, which routes it by type either to a C# config stored in configs or to a Lua pack
 * handed to LuaManager. The per-file callbacks shrink loadList, which tracks what is still
 * pending.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ConfigManager
{
    private static ConfigManager _instance;
    public static ConfigManager getInstance()
    {
        if (_instance == null)
        {
            _instance = new ConfigManager();
        }
        return _instance;
    }

    /// <summary>
    /// Keyed by file name. It holds the "first" descriptor and the type 1 configs; Lua packs are
    /// passed to LuaManager instead of being stored here.
    /// </summary>
    private Dictionary<string, IConfigDataBase> configs = new Dictionary<string, IConfigDataBase>();

    public static int FIRSTCSHARP_CONFIG_TYPE = 1;
    public static int OTHERLUA_CONFIG_TYPE = 2;

    /// <summary>
    /// Shared by both phases. Progress is computed as fileNum minus the pending count, so 5 files
    /// with 3 pending shows 2.
    /// </summary>
    private List<string> loadList = new List<string>();
    private List<FirstConfigStruct> firstListStructs;
    private List<FirstConfigStruct> sencondListStructs;
    private int fileNum = 0;
    public bool hasLoaded = false;

    public void loadFirstFileList()
    {
        LoadManager.getInstance().Load(LoadManager.TYPE_CONFIG, UrlManager.GetConfigPath("first"), onFirstFileLoaded, "first");
    }

    public IConfigDataBase getConfig(string str)
    {
        if (configs.ContainsKey(str))
        {
            return configs[str];
        }
        return null;
    }

    private void onFirstFileLoaded(LoadRequest lr, System.Object obj)
    {
        ConfigLoadParam clp = LoadManager.getInstance().getResource(lr, "config") as ConfigLoadParam;
        FirstConfigData fcd = clp.config as FirstConfigData;
        // Add throws if "first" is already present, so this load must run only once.
        configs.Add((string)obj, fcd);
        LoadManager.getInstance().returnResource(clp, "config");
        firstListStructs = fcd.getFirstFileList();
        sencondListStructs = fcd.getSecondFileList();

        for (int i = 0; i < firstListStructs.Count; i++)
        {
            loadList.Add(firstListStructs[i].fileName);
            loadConfig(firstListStructs[i], onFirstLoadedCallBack);
        }

        // fileNum is taken after every request has been issued, and it sizes the loading-screen
        // progress.
        fileNum = loadList.Count;
        MsgUtil.callFunc("WIN_SHOW_HIDE", WinParam.getWinParam("LoadingScreenWindow", WinParam.ACTION_OPEN, LoadingScreenData.getData(fileNum, 0, LanUtil.getValue(105030), LoadingScreenData.CLOSE_TIME_3)));
    }


    private void onFirstLoadedCallBack(string fileName)
    {
        loadList.Remove(fileName);
        MsgUtil.callFunc("WIN_SHOW_HIDE", WinParam.getWinParam("LoadingScreenWindow", WinParam.ACTION_OPEN, LoadingScreenData.getData(fileNum, fileNum - loadList.Count, LanUtil.getValue(105030), LoadingScreenData.CLOSE_TIME_3)));
        if (loadList.Count == 0)
        {
            MsgUtil.callFunc("WIN_SHOW_HIDE", WinParam.getWinParam("LoadingScreenWindow", WinParam.ACTION_CLOSE));
            AudioManager.play("denglubgm");
            MsgUtil.callFunc("WIN_SHOW_HIDE", WinParam.getWinParam("StartWindow", WinParam.ACTION_OPEN));
            
        }
    }

    public void loadConfig(FirstConfigStruct fcs, ConfigLoadedCallBack callBack)
    {
        ConfigCallBackStruct ccbs = new ConfigCallBackStruct();
        ccbs.fileName = fcs.fileName;
        ccbs.callBack = callBack;
        // Any type other than 1 goes down the Lua path, loaded with LoadManager type 4.
        if (fcs.type == FIRSTCSHARP_CONFIG_TYPE)
        {
            LoadManager.getInstance().Load(LoadManager.TYPE_CONFIG, UrlManager.GetConfigPath(fcs.fileName), onConfigLoaded, ccbs);
        }
        else
        {
            LoadManager.getInstance().Load(4, UrlManager.GetConfigPath(fcs.fileName), onLuaConfigLoaded, ccbs);
        }
    }

    private void onConfigLoaded(LoadRequest lr, System.Object obj)
    {
        ConfigCallBackStruct ccbs = (ConfigCallBackStruct)obj;
        ConfigLoadParam clp = LoadManager.getInstance().getResource(lr, "config") as ConfigLoadParam;
        // The first config loaded under a name is kept. A later one with that name is discarded,
        // but its resource is still returned.
        if (!configs.ContainsKey(ccbs.fileName))
        {
            configs.Add(ccbs.fileName, clp.config);
        }
        LoadManager.getInstance().returnResource(clp, "config");
        if (ccbs.callBack != null)
        {
            ccbs.callBack(ccbs.fileName);
        }
    }

    private void onLuaConfigLoaded(LoadRequest lr, System.Object obj)
    {
        ConfigCallBackStruct ccbs = (ConfigCallBackStruct)obj;
        LuaPackLoadParam lplp = LoadManager.getInstance().getResource(lr, "config") as LuaPackLoadParam; 
        // A pack carries either raw bytes for one file, or an asset bundle whose TextAssets are
        // each passed on under their asset name.
        if (lplp.bytes != null)
        {
            LuaManager.getInstance().onDecompress(lplp.fileName, lplp.bytes);
        }
        else
        {
            UnityEngine.Object[] objs = lplp.abr.allAssets;
            for (int i = 0; i < objs.Length; i++)
            {
                TextAsset ta = objs[i] as TextAsset;
                LuaManager.getInstance().onDecompress(ta.name, ta.bytes);
            }
        }
        LoadManager.getInstance().returnResource(lplp, "config");
        if (ccbs.callBack != null)
        {
            ccbs.callBack(ccbs.fileName);
        }
    }

    public void loadOtherConfig()
    {
        // Requires the first phase to have set sencondListStructs. After one full run sets
        // hasLoaded, or when the list is empty, a call only raises "CONFIG_LOADED".
        if (sencondListStructs.Count > 0 && !hasLoaded)
        {
            fileNum = sencondListStructs.Count;
            MsgUtil.callFunc("WIN_SHOW_HIDE", WinParam.getWinParam("LoadingScreenWindow", WinParam.ACTION_OPEN, LoadingScreenData.getData(fileNum, 0, LanUtil.getValue(105030), LoadingScreenData.CLOSE_TIME_3)));
            for (int i = 0; i < sencondListStructs.Count; i++)
            {
                loadList.Add(sencondListStructs[i].fileName);
                loadConfig(sencondListStructs[i], onSencondLoadedCallBack);
            }

        }
        else
        {
            MsgUtil.callFunc("CONFIG_LOADED");
        }
    }

    private void onSencondLoadedCallBack(string fileName)
    {
        loadList.Remove(fileName);
        MsgUtil.callFunc("WIN_SHOW_HIDE", WinParam.getWinParam("LoadingScreenWindow", WinParam.ACTION_OPEN, LoadingScreenData.getData(fileNum, fileNum - loadList.Count, LanUtil.getValue(105030), LoadingScreenData.CLOSE_TIME_3)));
        if (loadList.Count == 0)
        {
            // Set before notifying, so a later loadOtherConfig call skips reloading.
            hasLoaded = true;
            MsgUtil.callFunc("CONFIG_LOADED");
        }
    }

}
