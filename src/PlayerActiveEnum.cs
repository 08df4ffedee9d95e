/// <summary>Activity ids stored in curAction (the same numbers as Model_actName).</summary>
public class PlayerActiveEnum
{
    public const int ACTIVE_STAND = 0;
    public const int ACTIVE_ATTACK = 2;
    public const int ACTIVE_SKILL = 3;
    public const int ACTIVE_GATHER = 7;
}
