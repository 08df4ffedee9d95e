using System.Collections.Generic;

/// <summary>
/// A loaded resource, reference counted per owner key.
/// </summary>
public class LoadParam
{
    public string url;
    public Dictionary<string, int> owners = new Dictionary<string, int>();

    public virtual void dispose()
    {
    }
}
