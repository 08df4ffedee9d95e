using UnityEngine;

/// <summary>
/// Stand-in for the platform SDK's native side (not available here): Init answers with the channel from
/// sdkConfig.txt ("channel=..", "channelId=.."), as the native side does: a message "ReceiveChannelID" to "Main".
/// </summary>
public class SDKPlatform
{
    public static string ChannelID;

    public static void Init()
    {
        string channel = "", id = "";
        string[] lines = (SDKInterface.SdkConfig ?? "").Split('\n');
        for (int i = 0; i < lines.Length; i++)
        {
            string[] s = lines[i].Trim().Split('=');
            if (s[0] == "channel") channel = s[1];
            if (s[0] == "channelId") id = s[1];
        }
        GameObject main = GameObject.Find("Main");
        if (main != null && id != "")
        {
            main.SendMessage("ReceiveChannelID", channel + " " + id);
        }
    }
}
