/*
 * Declares two data holders: PreLoadData, with a type code plus resource and window names, and
 * WinParam, a window request made of a type string, an action code (auto, open or close) and
 * optional data, built directly or through getWinParam.
 */
using System;
using UnityEngine;

public class PreLoadData
{
	public int type;
	public string resName;
	public string winName;
}

public class WinParam : System.Object
{
	public const int ACTION_AUTO = 0;
	public const int ACTION_OPEN = 1;
	public const int ACTION_CLOSE = 2;

	public string type;
	public int action;
	public object data;

	public WinParam (string type, int action = ACTION_AUTO, object data = null)
	{
		this.type = type;
		this.action = action;
		this.data = data;
	}

	public static WinParam getWinParam(string type){
		return getWinParam(type,ACTION_AUTO,null);
	}
	public static WinParam getWinParam(string type,int action = ACTION_AUTO){
		return getWinParam(type,action,null);
	}

	public static WinParam getWinParam (string type, int action = ACTION_AUTO, object data = null)
	{
		// The constructor gets ACTION_AUTO, and the object initializer then sets the requested
		// action and data.
		return new WinParam (type, ACTION_AUTO) {
			type = type,
			action = action,
			data = data
		};
	}
}
