/// <summary>On arrival walks on to a point, then runs next there.</summary>
public class MoveArriveAction : ArriveActionVo
{
    private float x, y, z;

    public MoveArriveAction(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public override void exce(RolePlayer p)
    {
        p.moveTo(new UnityEngine.Vector3(x, y, z), next);
    }
}
