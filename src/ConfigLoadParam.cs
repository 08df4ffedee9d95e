/// <summary>
/// A C# config (load type 13), already parsed.
/// </summary>
public class ConfigLoadParam : LoadParam
{
    public IConfigDataBase config;

    public ConfigLoadParam(IConfigDataBase config)
    {
        this.config = config;
    }
}
