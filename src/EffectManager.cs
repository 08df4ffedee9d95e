using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays effects by config id, ticks the playing ones each frame and puts those that are done back
/// into a pool per id.
/// </summary>
public class EffectManager
{
	private static EffectManager _instance;
	public static EffectManager getInstance()
	{
		if (_instance == null) _instance = new EffectManager();
		return _instance;
	}

	private List<BaseEffect> effects = new List<BaseEffect>();
	private Dictionary<string, List<BaseEffect>> pool = new Dictionary<string, List<BaseEffect>>();

	// Plays eId at the owner's position offset by (x, y, z) pixel units.
	public void playActionEffect(ThingPlayer self, string eId, int x, int y, int z, ThingPlayer target)
	{
		Vector3 p = self.currentPoint;
		playEffect(eId, self, target, new VecData(p.x + x, p.y + y, p.z + z));
	}

	public BaseEffect playEffect(string eId, ThingPlayer self, ThingPlayer target, VecData pos, VecData rot = null, VecData scale = null)
	{
		List<BaseEffect> list;
		BaseEffect e;
		if (pool.TryGetValue(eId, out list) && list.Count > 0)
		{
			e = list[list.Count - 1];
			list.RemoveAt(list.Count - 1);
		}
		else
		{
			e = EffectConfigData.getEffectConfig(eId).lua == null ? new SkillEffect(eId) : new LuaEffect(eId);
		}
		// A Lua effect gives its table back on dispose, so it gets it again on each play.
		if (e is LuaEffect)
		{
			((LuaEffect)e).setLuaTable(LuaManager.getInstance().getTable(EffectConfigData.getEffectConfig(eId).lua));
		}
		effects.Add(e);
		e.play(self, target, pos, rot, scale);
		return e;
	}

	public void onEnterFrame()
	{
		for (int i = effects.Count - 1; i >= 0; i--)
		{
			if (effects[i].canDispose())
			{
				disposeAt(i);
			}
			else
			{
				effects[i].onEnterFrame();
			}
		}
	}

	// Disposes the effects tied to s, which goes away.
	public void checkDisposeEffect(ThingPlayer s)
	{
		for (int i = effects.Count - 1; i >= 0; i--)
		{
			if (effects[i].checkDisposeEffect(s))
			{
				disposeAt(i);
			}
		}
	}

	private void disposeAt(int i)
	{
		BaseEffect e = effects[i];
		effects.RemoveAt(i);
		e.disposeObject();
		if (!pool.ContainsKey(e.eId))
		{
			pool[e.eId] = new List<BaseEffect>();
		}
		pool[e.eId].Add(e);
	}
}
