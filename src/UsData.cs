/// <summary>The data of a player.</summary>
public class UsData : AnimalData
{
    public int lvl;
    public PlayerStateVo curState = new PlayerStateVo();
}
