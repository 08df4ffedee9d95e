/// <summary>
/// Pairs a config file name with a callback taking a file name.
/// </summary>
public delegate void ConfigLoadedCallBack(string fileName);

public struct ConfigCallBackStruct
{
    public string fileName;
    public ConfigLoadedCallBack callBack;
}
