using System.Reflection;

/// <summary>
/// The code assemblies loaded at start.
/// </summary>
public class SceneData
{
    public static Assembly protoBuff1;
    public static Assembly protoBuff2;
    public static Assembly protoBuff3;
    public static Assembly assembly;
}
