using UnityEngine;

/// <summary>Floating tip; keeps the last shown text.</summary>
public class OperateAlert
{
	public static string lastText;

	public static void show(string text)
	{
		lastText = text;
		Debug.Log("OperateAlert: " + text);
	}
}
