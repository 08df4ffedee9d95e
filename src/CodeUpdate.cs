/*
 * Decides at startup whether to hand off to GameEnter right away or first check code versions, and
 * then loads four asset bundles that each hold an assembly into SceneData. Start reads an SDK
 * config and a server table of per-channel resource directories, then Next picks the path; on
 * Android and in the Windows editor without server resources it compares inlay, local and server
 * version numbers, may download the four bundles into the resources root, and then loads them in
 * fixed order. Steps are coroutines that start the next step on success and retry themselves on
 * failure with a per-step counter, moving on to a later step once the counter runs out. Update
 * polls the shared start time loadFileTime against per-step timeouts, restarts whichever request's
 * WWW field is still non-null, and finishes a download once all four files are in.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using System.Reflection;

public class CodeUpdate : MonoBehaviour
{
    /// <summary>
    /// Timeouts in seconds, measured by Update as Time.realtimeSinceStartup minus loadFileTime;
    /// each one pairs with one WWW field below, and DLL_TIMEOUT applies to each server download in
    /// turn.
    /// </summary>
    public const float INLAY_VERSION_TIMEOUT = 6;
    public const float SERVER_VERSION_TIMEOUT = 6;
    public const float LOCAL_VERSION_TIMEOUT = 6;
    public const float DLL_TIMEOUT = 60;
    public const float LOCAL_DLL_TIMEOUT = 5;

    /// <summary>
    /// Server file whose lines GetResPath reads as "channelId,dir" or "channelId,dir,version".
    /// </summary>
    const string RES_PATH = "/res_path.txt";

    /// <summary>
    /// The four bundles in load and download order; each holds a TextAsset named after the file
    /// without ".unity3d", whose bytes are loaded as an assembly.
    /// </summary>
    const string PROTOBUF_NET = "protobuf-net.unity3d";
    const string PROTOBUF_SERIA = "ProtobufSerializer.unity3d";
    const string MESSAGE_PROTOBUF = "message_protobuf.unity3d";
    const string WORK = "work.unity3d";

    /// <summary>
    /// Stays null until the server res_path request succeeds; ReceiveChannelID checks for null to
    /// tell whether Start already has the table.
    /// </summary>
    private string resPathData;


    string dll_local_url = "";
    string localVersionFile = "";
    string packageUrl = "";
    string serverVersionPath = "";

    /// <summary>
    /// dllServerVersion stays 0 unless the third line of the server version file parses;
    /// saveVersion writes this value to codeVersion.txt.
    /// </summary>
    long dllServerVersion = 0;
    /// <summary>
    /// Read back from codeVersion.txt by loadDllScript; loadLocalDll uses downloaded bundles only
    /// when it is greater than dllLocalInlayVersion.
    /// </summary>
    long dllLocalVersion = 0;
    long dllLocalInlayVersion = 0;

    /// <summary>
    /// Retry budgets; reStart sets every one back to these starting values.
    /// </summary>
    int loadInlayVersionMaxCount = 10;
    /// <summary>
    /// Shared start time of whichever request is running; each step resets it when it starts so
    /// Update's timeouts count from there.
    /// </summary>
    float loadFileTime = 0f;
    int loadLocalDllMaxcount = 5;
    int loadServerVersionMaxCount = 10;
    int loadLacalMaxCount = 5;
    int loadDllMaxCount = 5;
    /// <summary>
    /// Number of server files written so far, 0 to 4; Update turns it into the progress value and
    /// treats 4 as a finished download.
    /// </summary>
    int loadServerFileIndex = 0;

    /// <summary>
    /// File the current local load or download is on, so a timeout in Update can restart that same
    /// file.
    /// </summary>
    string currentFileName = "";
    /// <summary>
    /// Set when a download chain starts; while true, Update shows download progress and watches
    /// DLL_TIMEOUT.
    /// </summary>
    bool loadDllBegin = false;

    int currentValue = 0;

    WWW loadInlayVersionWww;
    WWW localDllWww;
    WWW loadServerVersionWww;
    WWW dllLocalVersionWww;
    WWW dllwww;

    /// <summary>
    /// Loads sdkConfig.txt from the inlay path (a failed read leaves SdkConfig as it was), then the
    /// server res_path table. The table is applied here only if the channel ID has already arrived;
    /// otherwise ReceiveChannelID applies it. Next runs whether or not the table loaded.
    /// </summary>
    IEnumerator Start()
    {
        BuildSceneUtil.buildScene();
        string configPath = UrlManager.GetInlayFilePath("sdkConfig.txt");
        WWW www = new WWW(configPath);
        yield return www;
        if(www.isDone && www.error == null)
        {
            SDKInterface.SdkConfig = www.text;
        }
        ServerConfig.initLocalTest();
        SDKPlatform.Init();
        string serverResUrl = UrlManager.GetServerFilePath(RES_PATH);
        www = new WWW(serverResUrl);
        yield return www;
        if(www.isDone && www.error == null)
        {
            resPathData = www.text;
            if(SDKPlatform.ChannelID != null)
                GetResPath();
        }

        Next();
    }


    void Awake()
    {
        
    }

    /// <summary>
    /// Expects "channel marketId" separated by a space, e.g. "abc 1001" sets channel "abc",
    /// ChannelID "1001" and market 1001. Fewer than two parts or a non-numeric second part makes
    /// the indexing or int.Parse throw.
    /// </summary>
    public void ReceiveChannelID(string channelInfo)
    {
        string[] infoArray = channelInfo.Split(' ');
        SDKPlatform.ChannelID = infoArray[1];
        ServerConfig.channel = infoArray[0];
        ServerConfig.market = int.Parse(SDKPlatform.ChannelID);

        SDKInterface.Print("channelInfo: " + ServerConfig.channel + "," + ServerConfig.market);

        // If the table is already in, the root path and Next are done here because Start passed
        // them by.
        if (resPathData != null)
        {
            GetResPath();
            Next();
        }
    }

    /// <summary>
    /// Scans every table line for one whose first field equals ChannelID. A two-field line applies
    /// only while serverRootPath is empty, so the first such match sticks; a three-field line
    /// applies when its third field equals Version.SHOW_VERSION, so it can replace an earlier root.
    /// Example: "1001,cdn2" with an empty root and ChannelID "1001" sets the root to "/cdn2".
    /// </summary>
    private void GetResPath()
    {
        string[] resLines = resPathData.Split('\n');
        for (int i = 0; i < resLines.Length; i++)
        {
            if (resLines[i] != null)
            {
                string[] s = resLines[i].Split(',');
                switch (s.Length)
                {
                    case 2:
                    case 3:
                        //两表达包的情况下是需要判断默认资源目录是否为空
                        if (SDKPlatform.ChannelID == s[0] && (s.Length == 2 ? string.IsNullOrEmpty(UrlManager.serverRootPath) : s[2] == Version.SHOW_VERSION))
                        {
                            // A directory of "0" leaves the current root in place.
                            if (s[1] != "0")
                            {
                                UrlManager.serverRootPath = "/" + s[1];
                            }
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Server resources, or any platform other than Android and the Windows editor, go straight to
    /// GameEnter. Otherwise the version paths are set, the loading screen opens, and the check
    /// starts after a one-second delay.
    /// </summary>
    private void Next()
    {
        //读取服务器资源
        if (UrlManager.serverRes)
        {
            gotoAutoUpdate();
        }
        else
        {
            //根据平台判断 是否进行自动更新
            if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.WindowsEditor)
            {
                gotoAutoUpdate();
            }
            else
            {
                dll_local_url = UrlManager.ResourcesRootPath() + "/";
                localVersionFile = UrlManager.ResourcesRootPath() + "/codeVersion.txt";
                packageUrl = UrlManager.GetInlayFilePath("unPackageVersion.txt");
                MsgUtil.callFunc("WIN_SHOW_HIDE", WinParam.getWinParam("LoadingScreenWindow", WinParam.ACTION_OPEN, LoadingScreenData.getData(200, 200, LanUtil.getValue(105012), LoadingScreenData.CLOSE_TIME_3)));
                // The resources root must exist before saveVersion or a download writes into it.
                if (!Directory.Exists(UrlManager.ResourcesRootPath())) 
				{
					Directory.CreateDirectory(UrlManager.ResourcesRootPath());
				}
                
                Invoke("delayLoad", 1);
            }
        }
    }

    void delayLoad()
    {

        StartCoroutine(loadInlayVersion());
    
    }

    private void loadServerVersion()
    {
        serverVersionPath = AutoUpdateDefine.serverVersionFile;
        StartCoroutine(loadServerVersionScript());
    }

    /// <summary>
    /// Reads unPackageVersion.txt from the inlay path; its second line is "key=number", parsed
    /// after the first '=', e.g. "codeVersion=12" gives 12, and then the server version is fetched.
    /// A file with fewer than two lines skips the version check and loads the bundles. Failures
    /// retry until loadInlayVersionMaxCount reaches 0.
    /// </summary>
    IEnumerator loadInlayVersion()
    {
        loadFileTime = Time.realtimeSinceStartup;
        loadInlayVersionWww = new WWW(packageUrl);
        yield return loadInlayVersionWww;
        if (loadInlayVersionWww.isDone && loadInlayVersionWww.error == null)
        {
            string[] versionLines = loadInlayVersionWww.text.Split('\n');
            // Clearing the field tells Update this request is done, so its timeout no longer
            // fires.
            loadInlayVersionWww = null;
            string version = "";
            if (versionLines.Length>1)
            {
                version = versionLines[1];
                int index = version.IndexOf("=");
                if (index >= 0)
                {
                    dllLocalInlayVersion = long.Parse(version.Substring(index + 1));
                    loadServerVersion();
                }
            }
            else
            {
                gotoNextScene();
            }
            
        }
        else
        {
            
            loadInlayVersionWww = null;
            loadInlayVersionMaxCount--;
            if (loadInlayVersionMaxCount <= 0)
            {
                gotoNextScene();
            }
            else
            {
                StartCoroutine(loadInlayVersion());
            }
        }

    }

    /// <summary>
    /// Closes the loading screen and adds GameEnter, which carries on from here.
    /// </summary>
    void gotoAutoUpdate() 
    {
        MsgUtil.callFunc("WIN_SHOW_HIDE", WinParam.getWinParam("LoadingScreenWindow", WinParam.ACTION_CLOSE));
        gameObject.AddComponent<GameEnter>();
    }

    void gotoNextScene()
    {
        StartCoroutine(loadLocalDll(PROTOBUF_NET));
    }

    IEnumerator loadLocalDll(string fileName)
    {
        if (dllLocalVersion > dllLocalInlayVersion)
        {
            dll_local_url = UrlManager.ResourcesRootPath() + "/";
            if (File.Exists(dll_local_url + PROTOBUF_NET)
                && File.Exists(dll_local_url + PROTOBUF_SERIA)
                && File.Exists(dll_local_url + MESSAGE_PROTOBUF)
                && File.Exists(dll_local_url + WORK))
            {
                dll_local_url = "file://" + UrlManager.ResourcesRootPath() + "/";
            }
            else
            {
                dll_local_url = UrlManager.GetInlayFilePath("hmlResources/");
            }
        }
        else
        {
            dll_local_url = UrlManager.GetInlayFilePath("hmlResources/");
        }

        loadFileTime = Time.realtimeSinceStartup;
        currentFileName = fileName;

        localDllWww = new WWW(dll_local_url + fileName);
        yield return localDllWww;

        if (localDllWww.isDone && localDllWww.error == null)
        {
            // Asset name is the file name minus ".unity3d", e.g. "work.unity3d" gives "work".
            TextAsset dllByte = localDllWww.assetBundle.LoadAsset(fileName.Replace(".unity3d", ""), typeof(TextAsset)) as TextAsset;
            // Each success stores its assembly in its SceneData slot, resets the retry budget,
            // unloads the bundle with false so the loaded TextAsset stays usable, starts the next
            // file and reports progress of 25, 50, 75 and then 100.
            if (fileName == PROTOBUF_NET)
            {
                SceneData.protoBuff1 = System.Reflection.Assembly.Load(dllByte.bytes);
                loadLocalDllMaxcount = 5;
                StopCoroutine("loadLocalDll");
                loadFileTime = Time.realtimeSinceStartup;
                localDllWww.assetBundle.Unload(false);
                localDllWww.Dispose();
                localDllWww = null;
                StartCoroutine(loadLocalDll(PROTOBUF_SERIA));
                MsgUtil.callFunc("WIN_SHOW_HIDE", WinParam.getWinParam("LoadingScreenWindow", WinParam.ACTION_CLOSE, LoadingScreenData.getData(100, 25, LanUtil.getValue(105013), LoadingScreenData.CLOSE_TIME_3)));
            }
            else if (fileName == PROTOBUF_SERIA)
            {
                SceneData.protoBuff2 = System.Reflection.Assembly.Load(dllByte.bytes);
                loadLocalDllMaxcount = 5;
                StopCoroutine("loadLocalDll");
                loadFileTime = Time.realtimeSinceStartup;
                localDllWww.assetBundle.Unload(false);
                localDllWww.Dispose();
                localDllWww = null;
                StartCoroutine(loadLocalDll(MESSAGE_PROTOBUF));
                MsgUtil.callFunc("WIN_SHOW_HIDE", WinParam.getWinParam("LoadingScreenWindow", WinParam.ACTION_CLOSE, LoadingScreenData.getData(100, 50, LanUtil.getValue(105013), LoadingScreenData.CLOSE_TIME_3)));
            }
            else if (fileName == MESSAGE_PROTOBUF)
            {
                SceneData.protoBuff3 = System.Reflection.Assembly.Load(dllByte.bytes);
                loadLocalDllMaxcount = 5;
                StopCoroutine("loadLocalDll");
                loadFileTime = Time.realtimeSinceStartup;
                localDllWww.assetBundle.Unload(false);
                localDllWww.Dispose();
                localDllWww = null;
                StartCoroutine(loadLocalDll(WORK));
                MsgUtil.callFunc("WIN_SHOW_HIDE", WinParam.getWinParam("LoadingScreenWindow", WinParam.ACTION_CLOSE, LoadingScreenData.getData(100, 75, LanUtil.getValue(105013), LoadingScreenData.CLOSE_TIME_3)));
            }
            else if (fileName == WORK)
            {
                SceneData.assembly = System.Reflection.Assembly.Load(dllByte.bytes);
                localDllWww.assetBundle.Unload(false);
                localDllWww.Dispose();
                localDllWww = null;
                MsgUtil.callFunc("WIN_SHOW_HIDE", WinParam.getWinParam("LoadingScreenWindow", WinParam.ACTION_CLOSE, LoadingScreenData.getData(100, 100, LanUtil.getValue(105013), LoadingScreenData.CLOSE_TIME_3)));
                // After the last assembly, GameEnter is added half a second later.
                Invoke("gotoAutoUpdate", 0.5f);
            }
        }
        else
        {
            // One failure budget covers the current file and is refilled after each success; when
            // it runs out, reStart reruns the whole check from the inlay version.
            localDllWww = null;
            loadLocalDllMaxcount--;
            if (loadLocalDllMaxcount <= 0)
            {
                reStart();

            }
            else
            {
                StopCoroutine("loadLocalDll");
                StartCoroutine(loadLocalDll(fileName));
            }
        }


    }

    /// <summary>
    /// Restores every retry budget and reruns the sequence from delayLoad after one second.
    /// </summary>
    void reStart() {
        dll_local_url = UrlManager.ResourcesRootPath() + "/";
        loadLocalDllMaxcount = 5;
        loadInlayVersionMaxCount = 10;
        loadServerVersionMaxCount = 10;
        loadDllMaxCount = 5;
        loadLacalMaxCount = 5;
        Invoke("delayLoad", 1);
    }

    /// <summary>
    /// Reads the server version file; its third line is "key=value" and the part after the first
    /// '=' becomes dllServerVersion. Every outcome, including running out of retries, moves on to
    /// loadLocalDllVersion, keeping the old dllServerVersion when nothing parsed.
    /// </summary>
    IEnumerator loadServerVersionScript()
    {
        loadFileTime = Time.realtimeSinceStartup;
        loadServerVersionWww = new WWW(serverVersionPath + UrlManager.getNewTime());
        yield return loadServerVersionWww;
        if (loadServerVersionWww.isDone && loadServerVersionWww.error == null)
        {
            string[] versionLines = loadServerVersionWww.text.Split('\n');
            loadServerVersionWww = null;
            if (versionLines.Length > 2)
            {
                string dllVersion = versionLines[2];
                versionLines = dllVersion.Split('=');
                if (versionLines.Length >= 2)
                {
                    dllServerVersion = long.Parse(versionLines[1]);
                    loadLocalDllVersion();
                }
                else {
                    loadLocalDllVersion();
                }
            }
            else {
                loadLocalDllVersion();
            }
        }
        else
        {
            loadServerVersionWww = null;
            loadServerVersionMaxCount--;
            if (loadServerVersionMaxCount <= 0)
            {
                loadLocalDllVersion();
            }
            else
            {
                StopCoroutine("loadServerVersionScript");
                StartCoroutine(loadServerVersionScript());
            }
        }
    }

    /// <summary>
    /// Without codeVersion.txt the inlay version stands in for the local one: a higher server
    /// version starts the download chain, otherwise the version file is written and the bundles
    /// load. With the file present, its number is read first.
    /// </summary>
    void loadLocalDllVersion()
    {
        if (!File.Exists(localVersionFile))
        {
            if (dllLocalInlayVersion < dllServerVersion)
            {
                loadDllBegin = true;
                StartCoroutine(loadServerDllToLocalScript(PROTOBUF_NET));
            }
            else
            {
                saveVersion();
                gotoNextScene();
            }
        }
        else
        {
           StartCoroutine(loadDllScript()); 
        }
    }

    /// <summary>
    /// FileMode.Create creates or truncates, so both branches leave the file holding just
    /// dllServerVersion as decimal text, which loadDllScript reads back with long.Parse.
    /// </summary>
    void saveVersion()
    {
        FileStream myFs;
        if (!File.Exists(localVersionFile))
        {
            myFs = new FileStream(localVersionFile, FileMode.Create);

        }
        else
        {
            myFs = new FileStream(localVersionFile, FileMode.Create, FileAccess.Write);
        }

        StreamWriter sw = new StreamWriter(myFs);
        sw.Write(dllServerVersion);
        sw.Close();
        myFs.Close();
    }

    IEnumerator loadDllScript()
    {
        loadFileTime = Time.realtimeSinceStartup;
        dllLocalVersionWww = new WWW("file://" + localVersionFile);
        yield return dllLocalVersionWww;
        if (dllLocalVersionWww.isDone && dllLocalVersionWww.error == null)
        {
            dllLocalVersion = long.Parse(dllLocalVersionWww.text);
            dllLocalVersionWww = null;
            checkVersion();
        }
        else
        {
            dllLocalVersionWww = null;
            loadLacalMaxCount--;
            if (loadLacalMaxCount <= 0)
            {
                gotoNextScene();
            }
            else 
            {
                StopCoroutine("loadDllScript");
                StartCoroutine(loadDllScript());
            }
        }

    }

    /// <summary>
    /// Example: local 12 and server 13 start the download; local 13 and server 13 write the version
    /// file and load the bundles.
    /// </summary>
    void checkVersion()
    {
        if (dllLocalVersion < dllServerVersion)
        {
            loadDllBegin = true;
            StartCoroutine(loadServerDllToLocalScript(PROTOBUF_NET));
        }
        else 
        {
            saveVersion();
            gotoNextScene();
        }
    }

    /// <summary>
    /// Downloads one bundle into the resources root, counting a request as successful only when it
    /// has a non-empty body. Each success sets loadServerFileIndex to 1, 2, 3 and 4 and starts the
    /// next file; after the last one Update sees 4 and finishes. When retries run out, the bundles
    /// load from whatever is available.
    /// </summary>
    IEnumerator loadServerDllToLocalScript(string fileName)
    {
        loadFileTime = Time.realtimeSinceStartup;
        currentFileName = fileName;
        dllwww = new WWW(UrlManager.GetServerFilePath("/" + fileName) + UrlManager.getNewTime());
        yield return dllwww;
        if (dllwww.isDone && dllwww.error == null && dllwww.bytes.Length > 0)
        {
            dll_local_url = UrlManager.ResourcesRootPath() + "/";
            if (File.Exists(dll_local_url + fileName))
            {
                File.Delete(dll_local_url + fileName);
            }
            dll_local_url = dll_local_url.Replace("file://", "");

			File.WriteAllBytes(dll_local_url + fileName, dllwww.bytes);
            dllwww.Dispose();
            dllwww = null;
            if (fileName == PROTOBUF_NET)
            {
                loadDllMaxCount = 5;
                StopCoroutine("loadServerDllToLocalScript");
                loadFileTime = Time.realtimeSinceStartup;
                loadServerFileIndex = 1;
                StartCoroutine(loadServerDllToLocalScript(PROTOBUF_SERIA));
            }
            else if (fileName == PROTOBUF_SERIA)
            {
                loadDllMaxCount = 5;
                StopCoroutine("loadServerDllToLocalScript");
                loadFileTime = Time.realtimeSinceStartup;
                loadServerFileIndex = 2;
                StartCoroutine(loadServerDllToLocalScript(MESSAGE_PROTOBUF));
            }
            else if (fileName == MESSAGE_PROTOBUF)
            {
                loadDllMaxCount = 5;
                StopCoroutine("loadServerDllToLocalScript");
                loadFileTime = Time.realtimeSinceStartup;
                loadServerFileIndex = 3;
                StartCoroutine(loadServerDllToLocalScript(WORK));
            }
            else if (fileName == WORK)
            { 
                loadServerFileIndex = 4;
            }
        }
        else
        {
            loadDllMaxCount--;
            if (loadDllMaxCount <= 0)
            {
                gotoNextScene();
            }
            else 
            {
                StopCoroutine("loadServerDllToLocalScript");
                StartCoroutine(loadServerDllToLocalScript(fileName));
            }
        }
    }

    /// <summary>
    /// Runs every frame: reports download progress, completes a finished download, and applies the
    /// timeout for each request whose WWW field is still set.
    /// </summary>
    void Update()
    {
        if (loadDllBegin)
        {
            // Example: two of four files written gives (2 / 4.0) * 100 = 50.
            currentValue = (int)((loadServerFileIndex / 4.0f) * 100);
            if (currentValue >= 100)
                currentValue = 100;
            MsgUtil.callFunc("WIN_SHOW_HIDE", WinParam.getWinParam("LoadingScreenWindow", WinParam.ACTION_CLOSE, LoadingScreenData.getData(100, currentValue, LanUtil.getValue(105014), LoadingScreenData.CLOSE_TIME_3)));
            // Completion happens here rather than in the download coroutine, which stops after
            // writing the last file.
            if (loadServerFileIndex >= 4)
            {
                loadDllBegin = false;
                saveVersion();
                gotoNextScene();
                return;
            }
            // loadFileTime is reset as each file starts, so the 60 seconds count per file.
            if (Time.realtimeSinceStartup - loadFileTime > DLL_TIMEOUT)
            {
                if (loadServerFileIndex < 4)
                {
                    loadDllMaxCount--;
                    if (loadDllMaxCount <= 0)
                    {
                        gotoNextScene();
                    }
                    else
                    {
                        dllwww.Dispose();
                        dllwww = null;
                        StopCoroutine("loadServerDllToLocalScript");
                        StartCoroutine(loadServerDllToLocalScript(currentFileName));
                    }
                }
            }
        }

        // An inlay version read running over 6 seconds is disposed and restarted, or hands over to
        // bundle loading once its budget runs out.
        if (loadInlayVersionWww != null)
        {
            if (Time.realtimeSinceStartup - loadFileTime > INLAY_VERSION_TIMEOUT)
            {
                loadInlayVersionMaxCount--;
                if (loadInlayVersionMaxCount <= 0)
                {
                    gotoNextScene();
                }
                else
                {
                    loadInlayVersionWww.Dispose();
                    loadInlayVersionWww = null;
                    StopCoroutine("loadInlayVersion");
                    StartCoroutine(loadInlayVersion());
                }
            }
        }
        // On timeout with no retries left, the check moves on to loadLocalDllVersion, just like a
        // failed request.
        if (loadServerVersionWww != null)
        {
            if (Time.realtimeSinceStartup - loadFileTime > SERVER_VERSION_TIMEOUT)
            {
                loadServerVersionMaxCount--;
                if (loadServerVersionMaxCount <= 0)
                {
                    loadLocalDllVersion();
                }
                else
                {
                    loadServerVersionWww.Dispose();
                    loadServerVersionWww = null;
                    StopCoroutine("loadServerVersionScript");
                    StartCoroutine(loadServerVersionScript());
                }
            }
        }

        // A local version read running over 6 seconds is restarted, or the bundles load directly
        // once its budget runs out.
        if (dllLocalVersionWww != null)
        {
            if (Time.realtimeSinceStartup - loadFileTime > LOCAL_VERSION_TIMEOUT)
            {
                loadLacalMaxCount--;
                if (loadLacalMaxCount <= 0)
                {
                    gotoNextScene();
                }
                else
                {
                    dllLocalVersionWww.Dispose();
                    dllLocalVersionWww = null;
                    StopCoroutine("loadDllScript");
                    StartCoroutine(loadDllScript());
                }
            }
        }
        // A local bundle load running over 5 seconds is disposed and the same file retried; when
        // the budget runs out, reStart reruns the whole check.
        if (localDllWww != null) 
        {
            if (Time.realtimeSinceStartup - loadFileTime > LOCAL_DLL_TIMEOUT) 
            {
                loadLocalDllMaxcount--;
                localDllWww.Dispose();
                localDllWww = null;
                if (loadLocalDllMaxcount <= 0)
                {
                    reStart();
                }
                else
                {
                    StopCoroutine("loadLocalDll");
                    StartCoroutine(loadLocalDll(currentFileName));
                }
            }
        }
    }
}
