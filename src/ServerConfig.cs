using System.IO;
using UnityEngine;

/// <summary>
/// Server addresses and the channel; initLocalTest reads them from serverConfig.txt in StreamingAssets.
/// </summary>
public class ServerConfig
{
    public static string channel;
    public static int market;
    public static string center_server;
    public static string res_server;
    public static string game_server;
    public static string sign;

    public static void initLocalTest()
    {
        string[] lines = File.ReadAllLines(Application.streamingAssetsPath + "/serverConfig.txt");
        for (int i = 0; i < lines.Length; i++)
        {
            // A line without '=' is skipped; only the first '=' splits, so a value may itself
            // contain '='.
            int index = lines[i].IndexOf('=');
            if (index < 0)
            {
                continue;
            }
            string value = lines[i].Substring(index + 1).Trim();
            // Unknown keys are ignored, and a repeated key keeps its last value; channel and
            // market are never set here.
            switch (lines[i].Substring(0, index).Trim())
            {
                case "center_server": center_server = value; break;
                case "res_server": res_server = value; break;
                case "game_server": game_server = value; break;
                case "sign": sign = value; break;
            }
        }
    }
}
