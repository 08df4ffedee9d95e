using UnityEngine;

/// <summary>Hands out shaders by name.</summary>
public class ShaderMananger
{
	private static ShaderMananger _instance;
	public static ShaderMananger getInstance()
	{
		if (_instance == null) _instance = new ShaderMananger();
		return _instance;
	}

	public Shader getShader(string name)
	{
		// Uses only Shader.Find, never a loaded bundle; null if not found.
		return Shader.Find(name);
	}
}
