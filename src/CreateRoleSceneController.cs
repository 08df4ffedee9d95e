/*
 * Loads a backdrop in three parts: a scene bundle whose scene is then loaded additively, an effect
 * bundle, and an optional shuidi effect bundle. LoadScene starts the chain behind a loading
 * screen. Each completion handler sets its own flag and calls checkLoadComplete, which plays the
 * background music and fires the stored callback once every required part is in. setVisible and
 * setPosAndRotation act on the loaded objects and the scene's root objects; dispose cancels loads,
 * returns resources, destroys objects and unloads the scene.
 */
using UnityEngine;
using com.game.manager;
using System;

public class CreateRoleSceneController
{
    private CallBack _callBack = null;
    public CreateRoleSceneController() { }
    private static CreateRoleSceneController instance = null;
    public static CreateRoleSceneController getInstance()
    {
        if (instance == null)
        {
            instance = new CreateRoleSceneController();
        }
        return instance;
    }

    private bool isLoadComplete = false;
    private float starLoadTime = 0;
    string urlScene;
    string urlEffect;
    string shuidiEffect;

    GameObject avatar;
    GameObject shuidiAvater;
    private bool isVisable = true;
    LoadParam curParamScene;
    U3dLoadParam curParamEff;
    U3dLoadParam curShuidiEff;
    /// <summary>
    /// Handle for the additive scene load, polled by OnLoadCreateRoleSceneFrame.
    /// </summary>
    AsyncOperation async = null;

    public delegate void CallBack();

    /// <summary>
    /// Both the Unity scene name and the owner key passed to getResource and returnResource;
    /// CreateRoleModel uses it as its owner key too.
    /// </summary>
    public static string createRoleSceneName = "chuangjue";

    /// <summary>
    /// The callback and the shuidi flag are replaced on every call, so the latest call decides
    /// whether the shuidi effect is required.
    /// </summary>
    public void LoadScene(CreateRoleSceneController.CallBack callBack = null,bool needShuidiEff = false)
    {
        _callBack = callBack;
        _needShuidiEff = needShuidiEff;
        if (isLoadComplete)
        {
            // Already loaded: a hidden backdrop is reshown through setVisible, which also starts
            // the shuidi load when it is required and missing.
            if (!isVisable)
            {
                setVisible(true);
            }
            else
            {
                if (shuidiAvater != null)
                {
                    shuidiAvater.gameObject.SetActive(_needShuidiEff);
                }
                else if (_needShuidiEff)
                {
                    // A visible backdrop that now needs the shuidi effect marks itself incomplete
                    // and returns; loadShuidiEffectComplete then finishes through
                    // checkLoadComplete, which runs the callback.
                    isLoadComplete = false;
                    loadShuidiEff();
                    return;
                }
            }
            // Passes false so the callback runs again without restarting the background music.
            checkLoadComplete(false);
        }
        else
        {
            // First load: clears the scene and effect flags and records the start time from which
            // OnLoadCreateRoleSceneFrame measures its minimum wait.
            isInitScene = false;
            isLoadEff = false;
            starLoadTime = Time.realtimeSinceStartup;
            urlScene = UrlManager.fixFileSuffix("/images/loading/res/" + createRoleSceneName);
            MsgUtil.callFunc("WIN_SHOW_HIDE", WinParam.getWinParam("LoadingScreenWindow", WinParam.ACTION_OPEN, LoadingScreenData.getData(200, 200, LanUtil.getValue(105032), LoadingScreenData.CLOSE_TIME_3)));
            LoadManager.getInstance().LoadSceneUnity3d(urlScene, OnLoadCreateRoleSceneComplete, null, OnLoadCreateRoleSceneError, OnProcessLoad);
        }
    }
    private void OnProcessLoad(float processValue)
    {
        // Maps progress 0 to 1 onto 5 + (int)(43 * value); 0.25 gives 15.
        MsgUtil.callFunc("WIN_SHOW_HIDE", WinParam.getWinParam("LoadingScreenWindow", WinParam.ACTION_OPEN, LoadingScreenData.getData(100, 5 + (int)(43f * processValue), LanUtil.getValue(105032), LoadingScreenData.CLOSE_TIME_3)));  
    }
    private void OnLoadCreateRoleSceneError(LoadRequest request)
    {
        string allError = "OnLoadCreateRoleSceneError error ";

        if (request != null && null != request.wwwObj)
        {
            if (request.isTimeOut)
            {
                allError += ", is time out ,";
            }
            allError += request.wwwObj.error;
        }

        Debug.LogError(allError);
        // The loading screen closes; a later LoadScene tries again.
        MsgUtil.callFunc("WIN_SHOW_HIDE", WinParam.getWinParam("LoadingScreenWindow", WinParam.ACTION_CLOSE));
    }
    private void OnLoadCreateRoleSceneComplete(LoadRequest lr, System.Object paramObj)
    {
        curParamScene = LoadManager.getInstance().getResource(lr, "Scene");
        // With the bundle loaded, LoadSceneAsync adds the scene by name alongside the open ones;
        // the timer polls it while the effect bundle loads in parallel.
        async = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(createRoleSceneName, UnityEngine.SceneManagement.LoadSceneMode.Additive);
        FrameTimerManager.getInstance().add("CreateRoleSceneLoad", 0.01f, OnLoadCreateRoleSceneFrame);
        urlEffect = UrlManager.fixFileSuffix("/images/loading/res/cj_scene_efx_all");
        LoadManager.getInstance().LoadSceneUnity3d(urlEffect, loadEffectComplete, null, OnLoadCreateRoleEffError, OnProcessLoad);
        MsgUtil.callFunc("WIN_SHOW_HIDE", WinParam.getWinParam("LoadingScreenWindow", WinParam.ACTION_OPEN, LoadingScreenData.getData(200, 200, LanUtil.getValue(105032), LoadingScreenData.CLOSE_TIME_3)));
    }

    private void OnLoadCreateRoleSceneFrame(float deltaTime = 0)
    {
        if (async != null)
        {
           
            if (async.isDone)
            {
                // Finishes only once the scene is loaded and at least 2 s have passed since
                // LoadScene; a scene ready after 1.2 s waits until 2.0 s. It then becomes the
                // active scene and the poll removes itself.
                float elapsed = Time.realtimeSinceStartup - starLoadTime;
                if (elapsed >= 2)
                {
                    UnityEngine.SceneManagement.Scene scene = UnityEngine.SceneManagement.SceneManager.GetSceneByName(createRoleSceneName);
                    UnityEngine.SceneManagement.SceneManager.SetActiveScene(scene);
                    isInitScene = true;
                    checkLoadComplete();
                    FrameTimerManager.getInstance().removeCallback(OnLoadCreateRoleSceneFrame);
                }
            }
        }
    }

    private void OnLoadCreateRoleEffError(LoadRequest request)
    {
        string allError = "OnLoadCreateRoleEffError error ";

        if (request != null && null != request.wwwObj)
        {
            if (request.isTimeOut)
            {
                allError += ", is time out ,";
            }
            allError += request.wwwObj.error;
        }

        Debug.LogError(allError);
        // The loading screen closes.
        MsgUtil.callFunc("WIN_SHOW_HIDE", WinParam.getWinParam("LoadingScreenWindow", WinParam.ACTION_CLOSE));
    }

    private void loadEffectComplete(LoadRequest lr, System.Object paramObj)
    {
        // Instantiates cj_scene_efx_all; on a first load the shuidi effect starts only after this
        // point.
        curParamEff = LoadManager.getInstance().getResource(lr, createRoleSceneName) as U3dLoadParam;
        avatar = curParamEff.getGameObject("cj_scene_efx_all", -1);
        avatar.transform.localScale = Vector3.one;
        avatar.transform.Rotate(new Vector3(0f, 0f, 0f));
        avatar.transform.localPosition = new Vector3(0f, 0f, 0f);

        avatar.transform.localPosition = new Vector3(0f, 0f, 0f);
        isLoadEff = true;

        loadShuidiEff();
        checkLoadComplete();
    }

    private void loadShuidiEff()
    {
        // Does nothing unless the last LoadScene required the shuidi effect.
        if (!_needShuidiEff)
            return;
        shuidiEffect = UrlManager.fixFileSuffix("/images/loading/res/xj_lianyi");
        LoadManager.getInstance().LoadSceneUnity3d(shuidiEffect, loadShuidiEffectComplete, null, OnLoadShuidieEffError, OnProcessLoad);
        MsgUtil.callFunc("WIN_SHOW_HIDE", WinParam.getWinParam("LoadingScreenWindow", WinParam.ACTION_OPEN, LoadingScreenData.getData(200, 200, LanUtil.getValue(105032), LoadingScreenData.CLOSE_TIME_3)));
    }
    private void OnLoadShuidieEffError(LoadRequest request)
    {
        string allError = "OnLoadShuidieEffError error ";

        if (request != null && null != request.wwwObj)
        {
            if (request.isTimeOut)
            {
                allError += ", is time out ,";
            }
            allError += request.wwwObj.error;
        }

        Debug.LogError(allError);
        // The loading screen closes.
        MsgUtil.callFunc("WIN_SHOW_HIDE", WinParam.getWinParam("LoadingScreenWindow", WinParam.ACTION_CLOSE));
    }
    private void loadShuidiEffectComplete(LoadRequest lr, System.Object paramObj)
    {
        // Kept under the same owner key; its flag lets checkLoadComplete pass when the shuidi
        // effect is required.
        curShuidiEff = LoadManager.getInstance().getResource(lr, createRoleSceneName) as U3dLoadParam;
        shuidiAvater = curShuidiEff.getGameObject("xj_lianyi", -1);
        shuidiAvater.transform.localScale = Vector3.one;
        shuidiAvater.transform.Rotate(new Vector3(0f, 0f, 0f));
        shuidiAvater.transform.localPosition = new Vector3(0f, 0f, 0f);

        shuidiAvater.transform.localPosition = new Vector3(0f, 0f, 0f);
        isLoadShuidiEff = true;
        checkLoadComplete();
    }

    private void checkLoadComplete(bool bResetMuise = true)
    {
        // Whichever of the scene poll, the effect load and the shuidi load finishes last gets past
        // these checks; earlier calls return without effect.
        if (isInitScene == true && isLoadEff == true)
        {
            if (_needShuidiEff && !isLoadShuidiEff)
            {
                return;
            }
            if (bResetMuise)
            {
                AudioManager.play("chuangjuebgm");
            }

            isLoadComplete = true;
            // The callback runs once and is then cleared, so later checks do not repeat it.
            if (_callBack != null)
            {
                _callBack();
                _callBack = null;
            }
        }
    }

    /// <summary>
    /// Progress flags read by checkLoadComplete; LoadScene clears only the first two, so
    /// isLoadShuidiEff stays set once the shuidi effect has loaded.
    /// </summary>
    private bool isInitScene = false;
    private bool isLoadEff = false;
    private bool isLoadShuidiEff = false;
    private Vector3 localPos = new Vector3(0, 0, 0);
    private Vector3 localRot = new Vector3(0, 0, 0);
    private bool _needShuidiEff = false;
    public void setPosAndRotation(Vector3 pos, Vector3 rot)
    {
        localPos = pos;
        localRot = rot;
        // Applied only after loading; every root object of the scene gets the same local position
        // and angles.
        if (isLoadComplete == true)
        {
            UnityEngine.SceneManagement.Scene scene = UnityEngine.SceneManagement.SceneManager.GetSceneByName(createRoleSceneName);
            GameObject[] rootObjs = scene.GetRootGameObjects();
            if (rootObjs != null)
            {
                for (int i = 0, lenth = rootObjs.Length; i < lenth; i++)
                {
                    rootObjs[i].transform.localPosition = pos;
                    rootObjs[i].transform.localEulerAngles = rot;
                }
            }
        }
    }

    public void setVisible(bool b)
    {
        isVisable = b;      
        if (avatar != null)
        {
            avatar.gameObject.SetActive(b);
        }
        // Hiding always hides the shuidi effect; showing activates it only when the last LoadScene
        // required it.
        if (shuidiAvater != null)
        {
            if (_needShuidiEff)
            {
                shuidiAvater.gameObject.SetActive(b);  
            }
            else
            {
                shuidiAvater.gameObject.SetActive(false);
            }     
        }
        else
        {
            // Showing with the shuidi effect required but not yet loaded marks the backdrop
            // incomplete and loads it; the music then starts from checkLoadComplete, not below.
            if (b && _needShuidiEff)
            {
                isLoadComplete = false;
                loadShuidiEff();
            }
        }

        // Root objects are toggled only after the poll has made the scene active; null entries are
        // skipped.
        if (isInitScene)
        {
            UnityEngine.SceneManagement.Scene scene = UnityEngine.SceneManagement.SceneManager.GetSceneByName(createRoleSceneName);
            GameObject[] rootObjs =  scene.GetRootGameObjects();
            if (rootObjs != null)
            {
                for (int i = 0; i < rootObjs.Length; i ++)
                {
                    if (rootObjs[i] == null)
                        continue;
                    rootObjs[i].SetActive(b);
                }
            }
        }  
        // Music follows visibility only once loading is done.
        if (isLoadComplete)
        {
            if (b)
            {
                AudioManager.play("chuangjuebgm");
            }
            else
            {
                AudioManager.stopLogin("chuangjuebgm");
            }
        }
    }
    public void dispose()
    {
        // Pending completion handlers are cancelled before their resources are returned, so none
        // recreates objects after teardown.
        if (urlEffect != null)
        {
            LoadManager.getInstance().removeLoad(urlEffect, loadEffectComplete);
            urlEffect = null;
        }
        if (curParamEff != null)
        {
            LoadManager.getInstance().returnResource(curParamEff, createRoleSceneName);
            curParamEff = null;
        }

        if (null != avatar)
        {
            avatar.transform.parent = null;
            EffectUitl.disposeMaterial(avatar.transform);
            UnityEngine.Object.Destroy(avatar);
            avatar = null;
        }

        if (shuidiEffect != null)
        {
            LoadManager.getInstance().removeLoad(shuidiEffect, loadShuidiEffectComplete);
            shuidiEffect = null;
        }
        if (curShuidiEff != null)
        {
            LoadManager.getInstance().returnResource(curShuidiEff, createRoleSceneName);
            curShuidiEff = null;
        }

        if (null != shuidiAvater)
        {
            shuidiAvater.transform.parent = null;
            EffectUitl.disposeMaterial(shuidiAvater.transform);
            UnityEngine.Object.Destroy(shuidiAvater);
            shuidiAvater = null;
        }

        // Any exception from UnloadSceneAsync is swallowed so the remaining cleanup still runs.
        try
        {
            UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(createRoleSceneName);
        }
        catch { }
        if (urlScene != null)
        {
            LoadManager.getInstance().removeLoad(urlScene, OnLoadCreateRoleSceneComplete);
            urlScene = null;
        }
        if (curParamScene != null)
        {
            LoadManager.getInstance().returnResource(curParamScene, "Scene");
            curParamScene = null;
        }

        // Stops the scene poll and the music; DestoryCreateRoleScene also drops the singleton, so
        // the next getInstance starts with every flag cleared.
        async = null;
        curParamScene = null;
        FrameTimerManager.getInstance().removeCallback(OnLoadCreateRoleSceneFrame);
        AudioManager.stopLogin("chuangjuebgm");
    }

    public static void DestoryCreateRoleScene()
    {
        if (instance != null)
        {
            instance.dispose();
            instance = null;
        }
    }

}
