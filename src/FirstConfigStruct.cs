/// <summary>
/// One parsed line of the first config file, filled by FirstConfigData.
/// </summary>
public class FirstConfigStruct
{
    public string fileName;
    public int type;
    public int stage;
}
