/// <summary>A buff on a thing (passed through to the buff handlers).</summary>
public class BuffVo
{
}
