// An effect's row of the Lua table effect (res/config/effect.lua).
public class EffectConfigData
{
	public string path; // the prefab and its bundle's name
	public int limit_num; // most instances at once (0: no limit)
	public int time; // lifetime in frames at 30 fps
	public string floder; // the bundle's folder under model/
	public int direction; // hang 0: 0 none, 1 the owner's direction, else rot as a quaternion
	public int hang; // 0 under Thing, 1 under the owner's root, 2 under the owner's avatar
	public string hangPath;
	public string lua; // for a Lua effect, the name of its global Lua table

	public static EffectConfigData getEffectConfig(string eId)
	{
		EffectConfigData d = new EffectConfigData();
		d.path = LuaConfigUtil.getConfigString("effect", eId, "path");
		d.limit_num = LuaConfigUtil.getConfigInt("effect", eId, "limit_num");
		d.time = LuaConfigUtil.getConfigInt("effect", eId, "time");
		d.floder = LuaConfigUtil.getConfigString("effect", eId, "floder");
		d.direction = LuaConfigUtil.getConfigInt("effect", eId, "direction");
		d.hang = LuaConfigUtil.getConfigInt("effect", eId, "hang");
		d.hangPath = LuaConfigUtil.getConfigString("effect", eId, "hangPath");
		d.lua = LuaConfigUtil.getConfigString("effect", eId, "lua");
		return d;
	}
}
