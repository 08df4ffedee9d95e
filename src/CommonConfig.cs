/// <summary>Common game values from the Lua `common` table (res/config/common.lua).</summary>
public class CommonConfig
{
	private static int get(string key)
	{
		return LuaConfigUtil.getConfigInt("common", key);
	}

	/// <summary>Interval of sending the walking path, in ms.</summary>
	public static int getMoveTime() { return get("move_time"); }
	/// <summary>Degrees turned a joystick event while a skill only lets the player turn.</summary>
	public static int getSkillTurnSpeed() { return get("skill_turn_speed"); }
	/// <summary>Seconds auto-battle pauses after manual input.</summary>
	public static int getTempHookTime() { return get("temp_hook_time"); }
	/// <summary>Players below this level may not be attacked.</summary>
	public static int getProtectedLevel() { return get("protected_level"); }
	/// <summary>Seconds within which base attacks go on to the next combo step.</summary>
	public static float getBaseAttackInterval() { return get("base_attack_interval") / 1000f; }
	public static int getMaxJumpTime() { return get("max_jump_time"); }
	public static int getMapJumpSpeed() { return get("map_jump_speed"); }
	public static int getMapJumpAcc() { return get("map_jump_acc"); }
}
