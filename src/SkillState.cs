/// <summary>Skill kinds (SkillConfig.skill_type).</summary>
public class SkillState
{
	/// <summary>
	/// These numbers are compared against config values, so they must not change.
	/// </summary>
	public const int SKILLSTATE_NORMAL = 1;
	public const int SKILLSTATE_ANGRY = 2;
	public const int SKILLSTATE_JUMP = 3;
}
