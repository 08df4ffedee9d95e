using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stand-in for the platform SDK's native side (not available here): it records what it is told.
/// </summary>
public class SDKInterface
{
    public static string SdkConfig;
    public static string CreateRoleTime;
    public static List<string> told = new List<string>();

    public static void Print(string str)
    {
        Debug.Log(str);
    }

    public static void UpdateLevel(int lvl)
    {
        tell("UpdateLevel " + lvl);
    }

    public static void UpdatePlayerInfo()
    {
        tell("UpdatePlayerInfo " + CreateRoleTime);
    }

    private static void tell(string str)
    {
        told.Add(str);
        Debug.Log("SDK " + str);
    }
}
