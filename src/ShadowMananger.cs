/// <summary>Real-time shadow switch; while on, the blob shadows are hidden.</summary>
public class ShadowMananger
{
	public static ShadowMananger instance = new ShadowMananger();
	public bool shadowState;
}
