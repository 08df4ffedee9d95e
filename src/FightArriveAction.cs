/// <summary>On arrival casts the skill on the target.</summary>
public class FightArriveAction : ArriveActionVo
{
	public SkillListVO skill;
	private long _targetId;

	public FightArriveAction(long targetId)
	{
		_targetId = targetId;
	}

	public override void exce(RolePlayer p)
	{
		p.fightControl.useSkill(skill.skillID, _targetId, false);
	}
}
