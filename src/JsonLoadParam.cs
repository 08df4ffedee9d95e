using System.Collections.Generic;

/// <summary>
/// A JSON reply: its text and the parsed object.
/// </summary>
public class JsonLoadParam : LoadParam
{
    public string text;
    public Dictionary<string, object> jsonObj;

    public JsonLoadParam(string text)
    {
        this.text = text;
        jsonObj = MiniJSON.Json.Deserialize(text) as Dictionary<string, object>;
    }
}
