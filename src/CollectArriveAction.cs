/// <summary>On arrival starts collecting the target.</summary>
public class CollectArriveAction : ArriveActionVo
{
	private long _targetId;

	public CollectArriveAction(long targetId)
	{
		_targetId = targetId;
	}

	public override void exce(RolePlayer p)
	{
		p.startCollect(_targetId);
	}
}
