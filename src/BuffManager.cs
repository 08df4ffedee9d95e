/// <summary>Buff limits by the name RolePlayer uses (same values as BuffDoType).</summary>
public class BuffManager
{
    public const int BUFF_MOVE = BuffDoType.MOVE;
}
