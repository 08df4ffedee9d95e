public class AutoUpdateDefine
{
    /// <summary>
    /// The server's version file; its third line is "dll=version".
    /// </summary>
    public static string serverVersionFile
    {
        get { return UrlManager.GetServerFilePath("/version.txt"); }
    }
}
