/// <summary>Animation ids stored in curAction.</summary>
public class Model_actName
{
    public const int STAND = 0;
    public const int RUN = 1;
    public const int DEAD = 4;
    public const int COLLECT = 7;
    public const int ROLLATK2 = 12; // rush
}
