/// <summary>Player state bits (PlayerStateVo) and the kongju state value.</summary>
public class PlayerState
{
    public const int STATE_FIGHTING = 1;
    public const int CAN_USE = 1;
}
