using UnityEngine;

/// <summary>
/// A skill the local player can use: its config row, combo step and cooldown.
/// </summary>
public class SkillListVO
{
	public int skillID;
	public SkillConfig data;
	public int attack_step { get; set; }
	private float _useTime = -1;

	public SkillListVO(int id)
	{
		skillID = id;
		data = new SkillConfig(id);
		attack_step = 1;
	}

	/// <summary>False while the cooldown (data.cd ms) since the last use runs.</summary>
	public bool canUse
	{
		get { return _useTime == -1 || Time.realtimeSinceStartup - _useTime >= data.cd / 1000f; }
	}

	public void updateUseTime(float realtime)
	{
		_useTime = realtime;
	}
}
