/// <summary>Plays effects on things; for now it only records the last call.</summary>
public class EffectManager
{
	private static EffectManager _instance;
	public static EffectManager getInstance()
	{
		if (_instance == null) _instance = new EffectManager();
		return _instance;
	}

	public string lastEffect;

	public void playActionEffect(ThingPlayer self, string name, int a, int b, int c, ThingPlayer target)
	{
		lastEffect = name;
	}
}
