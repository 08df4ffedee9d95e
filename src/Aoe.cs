/// <summary>Skill area kinds (SkillConfig.aoeType); 1 = single target, 15 = along the facing.</summary>
public class Aoe
{
	public const int SELF = 2;
	public const int TARGET = 3;
	public const int COVERD = 4;
	public const int FAN = 5;
	public const int LINEATTACK = 6;
}
