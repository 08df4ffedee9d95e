/// <summary>Action state ids (ac.setActionState); 1..7 are also the action indices of getCanDoAction.</summary>
public class ActionState
{
    public const int JUMP = 1;
    public const int ATTACK = 2;
    public const int SKILL = 2;
    public const int SKILLED = 3;
    public const int COLLECT = 5;
    public const int SETACT = 6;
    public const int KONGJU = 8;       // fear
    public const int MAKEUPTOACT9 = 9; // bianxing (transform)
    public const int RUSH = 10;
    public const int JUMPATTACK = 11;
}
