/*
 * Reads a dictionary value as a long; a missing key throws.
 */
using System;
using System.Collections.Generic;

public class JsonUtil
{
    public static long getInt64(Dictionary<string, object> dic, string key)
    {
        return Convert.ToInt64(dic[key]);
    }
}
