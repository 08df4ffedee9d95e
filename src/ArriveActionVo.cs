/// <summary>What the local player does on arriving within range of its walk's end; next follows it.</summary>
public class ArriveActionVo
{
    public ArriveActionVo next { get; set; }
    public float range { get; set; }

    public virtual void exce(RolePlayer p)
    {
    }
}
