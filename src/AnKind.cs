/// <summary>Kinds of things: the local player, other players, monsters, NPCs.</summary>
public class AnKind
{
    public const int PLAYER = 1;
    public const int USER = 2;
    public const int MONSTER = 3;
    public const int NPC = 4;
}
