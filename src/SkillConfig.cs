using UnityEngine;

/// <summary>
/// One row of the Lua `skill` table (res/config/skill.lua), keyed by skill id.
/// </summary>
public class SkillConfig
{
	public int aoeType, noObjectLimit, noTarget, max_step, attackDis, skill_type, radius, object_num,
		object_from_server, can_move, joyRot, time_stop, cd;
	public bool isBaseSkill;
	public float minRushRange, maxRushRange;
	private string _id;

	public SkillConfig(int id)
	{
		_id = id.ToString();
		aoeType = get("aoeType");
		noObjectLimit = get("noObjectLimit");
		noTarget = get("noTarget");
		isBaseSkill = get("isBaseSkill") == 1;
		max_step = get("max_step");
		attackDis = get("attackDis");
		minRushRange = get("minRushRange");
		maxRushRange = get("maxRushRange");
		skill_type = get("skill_type");
		radius = get("radius");
		object_num = get("object_num");
		object_from_server = get("object_from_server");
		can_move = get("can_move");
		joyRot = get("joyRot");
		time_stop = get("time_stop");
		cd = get("cd");
	}

	private int get(string field)
	{
		return LuaConfigUtil.getConfigInt("skill", _id, field);
	}

	/// <summary>Action time in seconds of combo step `step` (act_time is in ms, one entry a step).</summary>
	public float getActionTime(int step)
	{
		return LuaConfigUtil.getConfigInt("skill", _id, "act_time", step) / 1000f;
	}
}
