/*
 * Asks the center server for a role's creation time as JSON; on success the value is stored on
 * SDKInterface and player info is pushed to the SDK, while a failed request does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoleUtil {

    /// <summary>
    /// 获取ctime
    /// </summary>
    /// <param name="roleId"></param>
    public static void GetRoleCTime(long roleId) {
        string url = "http://" + ServerConfig.center_server  + "/hhsy/center/api.php?r=rolecreatetime&server=" + ServerConfig.sign + "&role_id=" + roleId;
        LoadManager.getInstance().LoadJson(url, GetTimeComplete, roleId, GetTimeError);
    }

    private static void GetTimeComplete(LoadRequest lr, object paramObj)
    {
        // The resource is fetched and handed back under the same GetCTime key; a null result skips
        // everything, including the SDK update.
        JsonLoadParam lp = LoadManager.getInstance().getResource(lr, "GetCTime") as JsonLoadParam;
        if (lp != null)
        {
            var dic = MiniJSON.Json.Deserialize(lp.text) as Dictionary<string, object>;
            SDKInterface.CreateRoleTime = JsonUtil.getInt64(dic, "create_time").ToString();
            //这里回调坐SDK更新角色信息
            SDKInterface.UpdatePlayerInfo();
            LoadManager.getInstance().returnResource(lp, "GetCTime", false);
        }
    }
    private static void GetTimeError(LoadRequest request)
    {
    }
}
