/// <summary>Action state ids (ac.setActionState); 1..7 are also the action indices of getCanDoAction.</summary>
public class ActionState
{
    public const int ST1 = 1;          // jumping
    public const int ATTACK = 2;
    public const int SKILL = 2;
    public const int SKILLED = 3;
    public const int ST5 = 5;          // collecting
    public const int SETACT = 6;
    public const int ST8 = 8;          // kongju (fear)
    public const int MAKEUPTOACT9 = 9; // bianxing (transform)
    public const int BOATACK = 10;     // rushing
    public const int JUMPATTACK = 11;
}
