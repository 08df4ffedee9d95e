/*
 * Runs a pooled effect through a bound Lua table. setLuaTable must be called before the effect is
 * placed or ticked, because initEffectPos and onEnterFrame call the table's functions.
 * disposeObject releases the cached frame function and the table.
 */
using UnityEngine;
using LuaInterface;

public class LuaEffect : BaseEffect {
	private LuaTable luaTable;
	private LuaFunction enterFun;
	
	public LuaEffect (string eId) : base(eId) {
		
	}

	public void setLuaTable(LuaTable lt){
		luaTable = lt;

		LuaFunction f = luaTable.GetLuaFunction("setEid");
		f.Call (luaTable, eId);
		f.Dispose ();
	}
	
	protected override void initEffectPos (ThingPlayer self, ThingPlayer targetPlayer, VecData pos, VecData rot = null, VecData scale = null) {
		base.initEffectPos (self, targetPlayer, pos, rot, scale);
		
		LuaFunction f = luaTable.GetLuaFunction ("setAvatar");
		f.Call (luaTable, avatar);
		f.Dispose ();
		f = luaTable.GetLuaFunction ("initEffectPos");
		f.Call (luaTable, self, targetPlayer, pos, rot, scale);
		f.Dispose ();
	}
	
	public override void onEnterFrame() {
		base.onEnterFrame ();
		
		// The frame function is looked up once and cached until disposeObject.
		if (enterFun == null) {
			enterFun = luaTable.GetLuaFunction ("onEnterFrame");
		}
		enterFun.Call (luaTable);
		
	}
	
	public override void disposeObject () {
		base.disposeObject ();
		if (enterFun != null) {
			enterFun.Dispose ();
			enterFun = null;
		}
		if (luaTable != null) {
			luaTable.Dispose ();
			luaTable = null;
		}
	}
	
}
