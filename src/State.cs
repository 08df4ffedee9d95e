/// <summary>Player state bits: BOJI forces the moving state off.</summary>
public class State
{
    public const int BOJI = 2;
}
