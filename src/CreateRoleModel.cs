/*
 * Loads one bundle holding three model groups, found as ZS, FS and QS children, and shows one
 * group at a time. loadModel starts a single load behind a loading screen, or, once loaded, runs
 * its callback and selects the type at once. loadBodyComplete collects each group's action,
 * camera-action and effect objects into parallel lists in that order, so types 1 to 3 index them
 * as type - 1. setModel and setVisible then toggle those lists, a per-type sound and a timer that
 * reapplies the render queue, and dispose tears everything down.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using com.game.module.Avatar;

public class CreateRoleModel
{
	/// <summary>
	/// Parallel lists filled by loadBodyComplete with one entry per group in ZS, FS, QS order;
	/// index type - 1 picks the same group in each.
	/// </summary>
	List<GameObject> actionList = new List<GameObject>();
	List<GameObject> showList = new List<GameObject>();
	List<GameObject> effectList = new List<GameObject>();
    List<Animator> roleAnimatorList = new List<Animator>();
	List<AnimationListener> listenerList = new List<AnimationListener>();
    List<string> soundList = new List<string>();

    private Dictionary<string, Animator[]> careerAnimatorDic = new Dictionary<string, Animator[]>();
    private Dictionary<string, ParticleSystem[]> careerParticleDic = new Dictionary<string, ParticleSystem[]>();

    /// <summary>
    /// Set by setModel and cleared by any group's animation-exit callback; while set, rotationModel
    /// ignores input.
    /// </summary>
    private bool bShowAction = false;
	private bool isLoadComplete = false;
    private bool isLoadingModel = false;
    /// <summary>
    /// Requested visibility; it can be set before loading ends and is then applied by
    /// loadBodyComplete.
    /// </summary>
    private bool isVisable = true;
    private float lastSetTime = 0;

	private CreateRoleModel.CallBack _callBack;

    public delegate void CallBack();
	
	GameObject avatar;
	Transform currentAction;
	
	List<Camera> cameraList;
	
	int curType;

    private static CreateRoleModel _instance;
    public static CreateRoleModel getInstance()
    {
        if (_instance == null)
        {
            _instance = new CreateRoleModel();
        }
        return _instance;
    }

    public void loadModel(int type, CreateRoleModel.CallBack callBack = null)
    {
        // The callback is stored before the state checks, so a second call made while loading
        // replaces the first callback instead of queueing it; only the latest one runs.
        _callBack = callBack;
        if (isLoadComplete)
        {
            if (!isVisable)
            {
                setVisible(true);
            }
            if (_callBack != null)
            {
                _callBack();
                _callBack = null;
            }
            setModel(type);
        }
        else
        {
            // While loading, only the wanted type is recorded for loadBodyComplete to select; the
            // isLoadingModel guard stops repeated calls from starting the load twice.
            curType = type;
            if (isLoadingModel)
            {
                return;
            }
            isLoadingModel = true;
           
            url = UrlManager.fixFileSuffix("/images/loading/res/cj_all");

            MsgUtil.callFunc("WIN_SHOW_HIDE", WinParam.getWinParam("LoadingScreenWindow", WinParam.ACTION_OPEN, LoadingScreenData.getData(200, 200, LanUtil.getValue(105032), LoadingScreenData.CLOSE_TIME_3)));
            LoadManager.getInstance().LoadSceneUnity3d(url, loadBodyComplete, null, OnLoadCreateRoleError, OnProcessLoad);
        }
    }

    private void OnProcessLoad(float processValue)
    {
        // Progress 0 to 1 maps to 5 + (int)(43 * value): 0.5 gives 26, 1 gives 48.
        MsgUtil.callFunc("WIN_SHOW_HIDE", WinParam.getWinParam("LoadingScreenWindow", WinParam.ACTION_OPEN, LoadingScreenData.getData(100, 5 + (int)(43f * processValue), LanUtil.getValue(105032), LoadingScreenData.CLOSE_TIME_3)));
    }
    string url;
    private void OnLoadCreateRoleError(LoadRequest request)
    {
        // Clears the flag and closes the loading screen so a later loadModel call can try again.
        // The callback is kept and does not run.
        isLoadingModel = false;
        string allError = "OnLoadCreateRoleError error ";

        if (request != null && null != request.wwwObj)
        {
            if (request.isTimeOut)
            {
                allError += ", is time out ,";
            }
            allError += request.wwwObj.error;
        }

        Debug.LogError(allError);
        MsgUtil.callFunc("WIN_SHOW_HIDE", WinParam.getWinParam("LoadingScreenWindow", WinParam.ACTION_CLOSE));
    }
    U3dLoadParam curParam;
    private void createRoleResetQueue(float deltaTime = 0)
    {
        if (avatar == null) 
        {
            return;
        }
        // However often the timer calls this, the work runs at most once per 0.5 s of real time.
        if (Time.realtimeSinceStartup - lastSetTime < 0.5) return;
        lastSetTime = Time.realtimeSinceStartup;
        int typeCount = actionList.Count;
        // Only the selected group is touched; a curType of 0 or above the group count changes
        // nothing. Reading Renderer.material gives each renderer its own material instance, which
        // gets queue 3000, Unity's Transparent queue.
        if (curType > 0 && curType <= typeCount)
        {
            Renderer[] renders = actionList[curType - 1].GetComponentsInChildren<Renderer>();
            if (renders != null)
            {
                for (int i = 0; i < renders.Length; i++)
                {
                    renders[i].material.renderQueue = 3000;
                }
            }
        }
    }

    private void onExitAnimation()
    {
        bShowAction = false;
    }

    private void loadBodyComplete(LoadRequest lr, System.Object paramObj)
    {
        isLoadingModel = false;
        curParam = LoadManager.getInstance().getResource(lr, CreateRoleSceneController.createRoleSceneName) as U3dLoadParam;
        avatar = curParam.getGameObject("cj_all", -1);

        avatar.transform.localScale = Vector3.one;
        avatar.transform.Rotate(new Vector3(0f, 0f, 0f));
        avatar.transform.localPosition = new Vector3(0f, 0f, 0f);
        
        avatar.transform.localPosition = new Vector3(0f, 0f, 0f);

        // The bundle root needs ZS, FS and QS children holding the camera, action and effect paths
        // used below.
        Transform zs = avatar.transform.Find("ZS");
        Transform fs = avatar.transform.Find("FS");
        Transform qs = avatar.transform.Find("QS");

        // Applies the render queue once now, then registers the repeating timer under a fixed
        // name; setVisible and dispose remove it by callback.
        createRoleResetQueue();
        FrameTimerManager.getInstance().add("createRole_SetRenderQueue", 0.01f, createRoleResetQueue, -1, null, 10);

        cameraList = new List<Camera>();
        cameraList.Add(zs.Find("zs_camAction/Camera001/Camera (2)").gameObject.GetComponent<Camera>());
        cameraList.Add(fs.Find("fs_camAction/Camera001/Camera (1)").gameObject.GetComponent<Camera>());
        cameraList.Add(qs.Find("qs_camAction/Camera001/Camera (3)").gameObject.GetComponent<Camera>());

        // Removes any AudioListener on the three cameras, since Unity expects a single active
        // listener in a scene.
        for (int i = 0; i < cameraList.Count; i++)
        {
            AudioListener audio = cameraList[i].GetComponent<AudioListener>();
            if (audio != null)
            {
                UnityEngine.Object.Destroy(audio);
            }
        }

        AnimationListener listener = null;
        GameObject actionObj = null;
        GameObject camActionObj = null;
        GameObject effectObj = null;
        Animator animator = null;
        // i runs 1 to 3, one group per pass, appending to every parallel list in the same order.
        for (int i = 1; i < 4; i++)
        {
            switch (i)
            {
                case 1:
                    actionObj = zs.Find("zs_Action").gameObject;
                    camActionObj = zs.Find("zs_camAction").gameObject;
                    effectObj = zs.Find("effect").gameObject;
                    break;
                case 2:
                    actionObj = fs.Find("fs_Action").gameObject;
                    camActionObj = fs.Find("fs_camAction").gameObject;
                    effectObj = fs.Find("effect").gameObject;
                    break;
                case 3:
                    actionObj = qs.Find("qs_Action").gameObject;
                    camActionObj = qs.Find("qs_camAction").gameObject;
                    effectObj = qs.Find("effect").gameObject;
                    break;
            }
            showList.Add(camActionObj);
            effectList.Add(effectObj);
            actionList.Add(actionObj); 
            // Adds an AnimationListener when the action object has none; its exit callback clears
            // bShowAction so rotation is allowed again.
            listener = actionObj.GetComponent<AnimationListener>();
            if (listener == null)
            {
                listener = actionObj.AddComponent<AnimationListener>();
            }
            listener.onExitAnimation = onExitAnimation;
            listenerList.Add(listener);

            animator = actionObj.GetComponent<Animator>();
            // AlwaysAnimate keeps the animator running even while its renderers are not visible.
            animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
            roleAnimatorList.Add(animator);
        }
        MsgUtil.callFunc("WIN_SHOW_HIDE", WinParam.getWinParam("LoadingScreenWindow", WinParam.ACTION_CLOSE));
        isLoadComplete = true;

        // The callback runs after isLoadComplete is set, so code it runs sees the model as loaded.
        if (_callBack != null)
        {
            _callBack();
            _callBack = null;
        }

        // A setVisible(false) made during loading only recorded the flag; it is applied here
        // instead of selecting a type.
        if (!isVisable)
        {
            setVisible(isVisable);
        }
        else
        {
            setModel(curType, true);
        }
    }
	
	public void setModel(int type ,bool isFirst = false)
    {
        // Stops the previous type's sound first: switching from type 1 to 2 stops chuangjue1, then
        // plays chuangjue2 below.
        if (curType > 0)
        {
            StopAudio(curType);
        }
        curType = type;
        // Without a loaded avatar only curType is kept, so loadBodyComplete can select it later.
        if (avatar == null) 
        {
            return;
        }
        bShowAction = true;

        for (int i = 0; i < actionList.Count; i++)
        {
            if (i == curType - 1)
            {
                effectList[i].SetActive(true);
                actionList[i].SetActive(true);//显示action  
                showList[i].SetActive(true);//显示camAction  

                // The Animator integer parameter action is set to 1 for the chosen group and to 0
                // for the others.
                roleAnimatorList[i].SetInteger("action", 1);//播放动作

            }
            else
            {
                effectList[i].SetActive(false);
                actionList[i].SetActive(false);
                // Switched off and on so the action object ends active while its camera action and
                // effect stay hidden.
                actionList[i].SetActive(true);
                showList[i].SetActive(false);
                roleAnimatorList[i].SetInteger("action", 0);
            }
            // Every group's rotation returns to zero on each switch, undoing rotationModel.
            actionList[i].transform.localEulerAngles = Vector3.zero;
        }

        if (curType > 0)
        {
            AudioManager.play("chuangjue" + curType);
        }

    }

    public void setVisible(bool b)
    {
        isVisable = b;
        if (!isLoadComplete)
        {
            return;
        }
        if (avatar != null)
        {
            avatar.gameObject.SetActive(b);

            // Hiding stops the render-queue timer; showing runs one pass now and registers the
            // timer again.
            if (!b)
            {
              
                FrameTimerManager.getInstance().removeCallback(createRoleResetQueue);
            }
            else
            {
                createRoleResetQueue();
                FrameTimerManager.getInstance().add("createRole_SetRenderQueue", 0.01f, createRoleResetQueue, -1, null, 10);
            }
        }
        if (!b)
        {
            StopAudio(curType);
            GameObject ui = ContainerUtil.getConainer("UI Root");
            if (ui != null)
            {
                // Hiding puts UI Root back at x 0; showing, below, shifts it to x 10.
                ui.gameObject.transform.localPosition = new Vector3(0, 0, 0);
            }
            // Hiding deactivates every group; showing does not reactivate them, so a type must be
            // selected with setModel afterwards, as loadModel does.
            for (int i = 0; i < actionList.Count; i++)
            {
                actionList[i].SetActive(false);
                showList[i].SetActive(false);
                effectList[i].SetActive(false);
                roleAnimatorList[i].SetInteger("action", 0);
            }
        }
        else
        {
            GameObject ui = ContainerUtil.getConainer("UI Root");
            if (ui != null)
            {
                ui.gameObject.transform.localPosition = new Vector3(10, 0, 0);
            }
        }
    }

    public float modellocalEulerAngles
    {
        get
        {
            // Returns 0 before loading; afterwards the y angle of the current group, which needs
            // curType from 1 to 3.
            if (!isLoadComplete)
            {
                return 0;
            }
            return actionList[curType - 1].transform.localEulerAngles.y; 
        }
    }

    public void rotationModel(float rotNum)
    {
        // Ignored before loading and while the show animation runs; only the y angle changes, x
        // and z are kept.
        if (!isLoadComplete || bShowAction)
        {
            return;
        }
        Vector3 v = actionList[curType - 1].transform.localEulerAngles;
        actionList[curType - 1].transform.localEulerAngles = new Vector3(v.x, rotNum, v.z);
    }
    private void StopAudio(int type)
    {
        AudioManager.stopLogin("chuangjue" + type);
    }

    public void dispose()
    {
        // Teardown order: stop the timer, restore UI Root, detach animation callbacks, stop sound,
        // cancel a pending load, return the bundle, destroy the avatar, then clear the lists.
        FrameTimerManager.getInstance().removeCallback(createRoleResetQueue);

        GameObject ui = ContainerUtil.getConainer("UI Root");
        if (ui != null)
        {
            ui.gameObject.transform.localPosition = new Vector3(0, 0, 0);
        }

        if (listenerList != null)
        {
            for (int i = 0; i < listenerList.Count; i++)
            {
                listenerList[i].onExitAnimation = null;
            }
            listenerList.Clear();
            listenerList = null;
        }

        StopAudio(curType);
   
        _callBack = null;

        if (url != null)
        {
            // Cancels the loadBodyComplete callback in case the bundle is still loading.
            LoadManager.getInstance().removeLoad(url, loadBodyComplete);
            url = null;
        }
        if (curParam != null)
        {
            LoadManager.getInstance().returnResource(curParam, CreateRoleSceneController.createRoleSceneName);
            curParam = null;
        }

        if (null != avatar)
        {
            avatar.transform.parent = null;
            EffectUitl.disposeMaterial(avatar.transform);
            UnityEngine.Object.Destroy(avatar);
            avatar = null;
        }


        // The lists are set to null, so a disposed instance cannot be used again;
        // DestoryCreateRoleModel also drops the singleton so getInstance builds a new one.
        if (actionList != null)
        {
            actionList.Clear();
            actionList = null;
        }
        if (showList != null)
        {
            showList.Clear();
            showList = null;
        }
        if (effectList != null)
        {
            effectList.Clear();
            effectList = null;
        }
        if (roleAnimatorList != null)
        {
            roleAnimatorList.Clear();
            roleAnimatorList = null;
        }

        if (cameraList != null)
        {
            cameraList.Clear();
            cameraList = null;
        }


        AudioManager.removeAllSound(true);
    }

    public static void DestoryCreateRoleModel()
    {
        if (_instance != null)
        {
            _instance.dispose();
            _instance = null;
        }
    }
}
