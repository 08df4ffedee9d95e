/// <summary>
/// Two static version strings, both "1.0.0".
/// </summary>
public class Version
{
    public static string SHOW_VERSION = "1.0.0";
    public static string PROGRAM_VERSION = "1.0.0";
}
