/// <summary>What a buff may forbid (AnimalData.getBuffCanDo).</summary>
public class BuffDoType
{
    public const int MOVE = 1;
    public const int SKILL = 2;
}
