using UnityEngine;

/// <summary>Auto-battle control: manual input pauses it for a while.</summary>
public class HookControl
{
	private static HookControl _instance;
	public static HookControl getInstance()
	{
		if (_instance == null) _instance = new HookControl();
		return _instance;
	}

	/// <summary>Realtime until which auto-battle pauses.</summary>
	public float pauseUntil;

	public void resetControlTime(int seconds)
	{
		pauseUntil = Time.realtimeSinceStartup + seconds;
	}
}
