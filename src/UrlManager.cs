using System;
using UnityEngine;

/// <summary>
/// Where files are: inside the package (StreamingAssets), on the resource server, and on local storage.
/// </summary>
public class UrlManager
{
    public static string serverRootPath = "";
    public static bool serverRes = false;

    public static string GetInlayFilePath(string path)
    {
        return "file://" + Application.streamingAssetsPath + "/" + path;
    }

    public static string GetServerFilePath(string path)
    {
        return ServerConfig.res_server + serverRootPath + path;
    }

    public static string ResourcesRootPath()
    {
        return Application.persistentDataPath + "/hmlResources";
    }

    public static string getNewTime()
    {
        // Makes each request URL differ, since the tick count changes every 100 ns.
        return "?t=" + DateTime.Now.Ticks;
    }

    public static string GetConfigPath(string name)
    {
        return GetInlayFilePath("config/" + name);
    }

    public static string fixFileSuffix(string path)
    {
        return path + ".unity3d";
    }

    public static string ModelPath(string name, string folder)
    {
        // For example, name "hero" with folder "/role" gives "/model/role/hero.unity3d", so folder
        // needs its leading slash.
        return fixFileSuffix("/model" + folder + "/" + name);
    }

    public static string GetAudioPath(string name)
    {
        return fixFileSuffix("/audio/" + name);
    }

    public static string GetImagesPath(string name)
    {
        return "/images/" + name;
    }
}
