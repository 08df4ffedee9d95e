/*
 * Builds a role message with fixed sample values, loads it into the shared player role data
 * through readFromServer, then calls the userInfoComplete handler.
 */
using Proto;

public class NoServerUtil {
    public static bool noServer = false;

	public static void init() {
	
	}

    public static void enterGame() {
        Proto80400101 d = new Proto80400101();
        d.role_id = 12345;
        d.name = "玩家";
        d.level = 1;
        d.sex = 1;
        d.scene_id = 10102;
        d.blood = 100;
        d.max_blood = 100;
        d.speed = 500;
        RoleData rd = PlayerData.getInstance().data;
        rd.readFromServer(d);
        MsgUtil.callFunc("userInfoComplete",null);
    }
}
