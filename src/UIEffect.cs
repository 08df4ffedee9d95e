/*
 * Shows a loaded effect prefab inside a UI component: it loads the prefab by URL and reparents the
 * instance under mainContent. onEffectLoaded replays the settings made before the load finished
 * (action, loop, gray, rotation area) from stored fields, and callBack runs last. ResetQueue runs
 * once at once and then from a repeating frame timer; it keeps the effect's material render queues
 * just above a tracked widget's draw call and disposes the effect once its optional lifetime has
 * passed. Graying swaps shaders taken from a separately loaded shader bundle, and an optional
 * almost invisible sprite lets the user drag horizontally to spin the model. clearRes releases the
 * instance, the pending loads and the shaders, and doWhenReturnPool resets state for reuse from
 * the pool.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LuaInterface;

public class UIEffect:UIComponent
{
    
    public const int JustOne = 1;
    public const int NormalSort = 2;
    
    private U3dLoadParam res;
    private string _url;
    private string _modelName;
    private GameObject effectObj;
    private UIWidget widget;
    private int offset;
    private int sortType;
    private int renderQueue;
    /// <summary>
    /// Time.realtimeSinceStartup at the moment the current model finished loading, or -1 while no
    /// model is loaded; the lifetime check measures from it.
    /// </summary>
    private float startTime = -1;
    /// <summary>
    /// Lifetime in seconds set by setAutoDisposeTime; -1 means the effect is never disposed
    /// automatically.
    /// </summary>
    private float _leftTime = -1;
    /// <summary>
    /// Set only by SetRenderQueue; until then ResetQueue checks only the lifetime.
    /// </summary>
    private bool isResetQueue = false;
    /// <summary>
    /// Time of the last queue pass, used to limit timer-driven passes to one every 0.5 s; setting
    /// it to -1 lets the next timer pass through.
    /// </summary>
    private float lastSetTime = 0;
    /// <summary>
    /// When true, each queue pass also calls EffectUitl.setParticleScaleMode.
    /// </summary>
    private bool resizePariticl = true;
    /// <summary>
    /// Applied only after setGray has set hasSetGray, so the default of true has no effect by
    /// itself.
    /// </summary>
    private bool _gray = true;
    private bool _particalGray = false;
    private bool _hasSetGray = false;
    /// <summary>
    /// Animator "action" value to replay on load; -1 means none has been set.
    /// </summary>
    private int _act = -1;
    private bool _loop = false;
    /// <summary>
    /// Name looked up in the shader bundle when graying; doWhenReturnPool restores this default.
    /// </summary>
    private string _grayShader = "Transparent_Gray";
    /// <summary>
    /// Layer passed to EffectUitl.transLayer; 5 matches the 1 &lt;&lt; 5 culling mask of the camera
    /// in UIModelTexture.
    /// </summary>
    private int _showLayer = 5;
    private bool _hasSetRot = false;
    
    public bool circulate = false;
    
    private bool _rotEnable = false;
    private float _rotPx = 0;
    private float _rotPy = 0;
    private int _rotWidth = 400;
    private int _rotHeight = 400;
    private int _rotDepth = 10;
    
    private bool isRotStart = false;
    private float startRot = 0f;
    private float startPos = 0f;
    private bool isSetAngle = false;
    /// <summary>
    /// Passed to every EffectUitl.setShader call, so it persists across gray changes on this
    /// instance.
    /// </summary>
    private Dictionary<int,Shader> shaderDic = new Dictionary<int,Shader>();
    [NoToLua]
    public UIEffectCallback callBack;
    /// <summary>
    /// Shader bundle; it stays null until onShaderLoaded runs, and its being null decides whether
    /// setGray loads the bundle or applies at once.
    /// </summary>
    private ShaderLoadParam slp;
    private string _shaderUrl;
    private AtlasImage rotBg;
    public bool hasSetRot{
        get{return _hasSetRot;}
        set{_hasSetRot = value;}
    }

    public int showLayer{
        get{return _showLayer;}
        // Applies at once if a model is loaded; otherwise onEffectLoaded applies the stored value.
        set{_showLayer = value;if(effectObj != null){EffectUitl.transLayer(effectObj,_showLayer);}}
    }
    /// <summary>
    /// Stores every argument and sets hasSetRot before any early return, so onEffectLoaded can
    /// replay the call; the drag area is built only once mainContent has a parent.
    /// </summary>
    public void setRotEnable(bool val,float px,float py,int width,int height,int depth){
        _rotEnable = val;
        _rotPx = px;
        _rotPy = py;
        _rotWidth = width;
        _rotHeight = height;
        _rotPx = px;
        _rotDepth = depth;
        hasSetRot = true ;
        if(mainContent == null || mainContent.transform.parent == null) return ;
        if(_rotEnable){
            if(rotBg == null){
                // The drag area is created as a sibling of mainContent, at 400x400 first and then
                // resized.
                rotBg = UICreate.createUIAtlasImage(mainContent.transform.parent.gameObject,"iconantlas1","xxpzdi",0,0,400,400);
                rotBg.clearListener();
                rotBg.mainContent.name = "rotBg";
            }
            rotBg.SetDimensions(width,height) ;
            rotBg.setDepth(depth);
            // Placed at mainContent's world x and y plus the px, py offset.
            rotBg.setLocation(mainContent.transform.position.x + px,mainContent.transform.position.y + py) ;

            rotBg.mainContent.transform.localScale = Vector3.one ;
            // An alpha of 0.01 keeps the drag area almost invisible.
            rotBg.alpha = 0.01f;
            rotBg.addClickFuntion(onMouseDown);
            rotBg.addMouseUpFuntion(onMouseUp);
        }else{
            // Disabling detaches the handlers but keeps rotBg; clearRes is what disposes it.
            if(rotBg != null){
                rotBg.removeClickFuntion(onMouseDown);
                rotBg.removeMouseUpFuntion(onMouseUp);
                rotBg.clearListener();
            }
        }
    }
    
    
    /// <summary>
    /// Records the pointer x and the model's yaw at the press, then starts a repeating frame timer
    /// that turns the model while the button is held; isRotStart stops a second press from adding
    /// another timer.
    /// </summary>
    private void onMouseDown(GameObject go){
        if(effectObj == null){
            return ;
        }
        if(!isRotStart){
            isRotStart = true ;
            startPos = Input.mousePosition.x ;
            startRot = effectObj.transform.localEulerAngles.y ;
            FrameTimerManager.getInstance().add("modelRot",0.001f,onModelRoting,-1,null,10) ;
        }
    }
    private void onMouseUp(GameObject go){
        
        if(isRotStart){
            isRotStart = false ;
            FrameTimerManager.getInstance().removeCallback(onModelRoting) ;
        }
    }
    /// <summary>
    /// The yaw moves one degree per pixel, opposite to the pointer: a press at x=100 with yaw 30,
    /// dragged to x=160, gives 30 - 60 = -30. The X and Z rotations are set to 0.
    /// </summary>
    private void onModelRoting(float val){
        float offx = Input.mousePosition.x - startPos ;
        float angle = startRot - offx ;
        isSetAngle = true ;
        effectObj.transform.localEulerAngles = new Vector3(0,angle,0) ;
    }

    public UIEffect(GameObject go):base(go){
        buildShowItem();
    }
    
    /// <summary>
    /// Marks gray as requested so that a later model load replays it. The first call starts loading
    /// the shader bundle and applies the state when it arrives; calls made after the bundle is
    /// present apply at once.
    /// </summary>
    public override void setGray(bool val)
    {
        hasSetGray = true ;
        _gray = val;
        if(slp == null)
        {
            _shaderUrl = UrlManager.fixFileSuffix("/shader/shader");
            LoadManager.getInstance().LoadShader(_shaderUrl, onShaderLoaded);
        }else{
            resetGrayState();
        }
    }

    private bool hasSetGray{
        get{return _hasSetGray;}
        set{_hasSetGray = value;}
    }
    private void  onShaderLoaded(LoadRequest param, object paramObj)
    {
        // The bundle is taken under the "UIEffect" owner and handed back in clearRes.
        slp = LoadManager.getInstance().getResource(param,"UIEffect")as ShaderLoadParam;
        resetGrayState();
    }
    
    private void resetGrayState(){
        // Does nothing until both the model and the shader bundle are present; whichever of the
        // two arrives second applies the state.
        if(effectObj == null || slp == null) return ;
        if(_gray)
        {
            Shader grayShader = slp.getShader(_grayShader);
            // If the bundle has no shader by the gray name, a gray request changes nothing.
            if(null != grayShader)
            {
                if(_particalGray){
                    // With particle gray on, the bundle's "Particle_Gray" shader is passed as an
                    // extra argument.
                    EffectUitl.setShader(effectObj.transform,shaderDic, grayShader,0, null,false,slp.getShader("Particle_Gray"));
                }else{
                    EffectUitl.setShader(effectObj.transform,shaderDic, grayShader,0, null,false);
                }
            }
        }
        else
        {
            EffectUitl.setShader(effectObj.transform,shaderDic, null,0, null,true);
        }
        // Clearing lastSetTime and calling ResetQueue puts render queues back on the materials
        // right after the shader swap, without waiting for the timer.
        lastSetTime = -1 ;
        ResetQueue() ;
        
    }
    
    /// <summary>
    /// Only stores the name, which takes effect at the next setGray or model load; this form also
    /// turns particle gray off.
    /// </summary>
    public void setGrayShader(string str){
        _grayShader = str ;
        _particalGray = false ;
    }
    
    public void setGrayShader(string str ,bool particalGray){
        _grayShader = str ;
        _particalGray = particalGray ;
    }
    
    protected override void buildShowItem()
    {
        base.buildShowItem();
        mainContent.name = "UIEffect";
    }

    [NoToLua]
    public override Type getPoolType()
    {
        return typeof(UIEffect);
    }
    
    public void setParticleState(bool val){
        EffectUitl.setParticleState(effectObj,val);
    }
    
    /// <summary>
    /// The lifetime counts from when the load completes, not from this call; registering ResetQueue
    /// on the timer makes the check run even when SetRenderQueue was never called.
    /// </summary>
    public void setAutoDisposeTime(float lifeTime){
        _leftTime = lifeTime ;
        FrameTimerManager.getInstance().add("UIEffect_SetRenderQueue",0.05f,ResetQueue,-1,null,10);
    }
    
    /// <summary>
    /// Releases the current model and any pending loads before starting the new load; a null url or
    /// modelName leaves the effect empty.
    /// </summary>
    public void setUrl(string url,string modelName){
        clearRes();
        _url = UrlManager.fixFileSuffix(url);
        _modelName = modelName;
        if (_url != null && _modelName != null)
        {
            LoadManager.getInstance().LoadSceneUnity3d(_url, onEffectLoaded);
        }
    }
    
    /// <summary>
    /// Same as setUrl, but the URL is used as given, without UrlManager.fixFileSuffix.
    /// </summary>
    public void setFullUrl(string url,string modelName){
        clearRes();
        _url = url;
        _modelName = modelName;
        if (_url != null && _modelName != null)
        {
            LoadManager.getInstance().LoadSceneUnity3d(_url, onEffectLoaded);
        }
    }
    
    /// <summary>
    /// Stored first so that a later load replays it; on a loaded model it turns off root motion and
    /// sets the integer "action" on every Animator underneath.
    /// </summary>
    public void setAction(int val){
        _act = val ;
        if(effectObj != null){
            Animator[] ams = effectObj.GetComponentsInChildren<Animator>();
            if(ams != null){
                for(int i = 0;i < ams.Length ;i++){
                    ams[i].applyRootMotion = false ;
                    ams[i].SetInteger("action",val);
                }
            }
            
        }
    }
    
    public void setLoop(bool val){
        _loop = val;
        if(effectObj != null){
            ParticleSystem[] psArr = effectObj.GetComponentsInChildren<ParticleSystem>();
            if(psArr != null){
                for(int i = 0;i < psArr.Length;i++){
                    // ParticleSystem.main returns a struct, but setting its properties writes
                    // through to the system, so the copy need not be assigned back.
                    var lm = psArr[i].main;
                    lm.loop = val;
                }
            }
        }
    }
    
    /// <summary>
    /// Equals the widget draw call's final queue plus offset (for example 3000 + 1 = 3001); while
    /// there is no widget or draw call it returns the last value computed, which is 0 before the
    /// first.
    /// </summary>
    int FinalRenderQueue{
        get{
            if(widget != null && widget.drawCall != null){
                renderQueue = widget.drawCall.finalRenderQueue + offset;
            }
            return renderQueue ;
        }
    }

    /// <summary>
    /// Stores the particle-scale flag, then forwards to the three-argument overload.
    /// </summary>
    public void SetRenderQueue(SimpleComponent sc,int offset = 1,int sortType = NormalSort,bool resizePariticl = true){
        this.resizePariticl = resizePariticl;
        SetRenderQueue(sc,offset,sortType);
    }
    
    public void SetRenderQueue(SimpleComponent sc,int offset = 1,int sortType = NormalSort){
        // A null component or widget leaves all state unchanged.
        if(sc == null || sc.widget == null) return ;
        widget = sc.widget;
        this.offset = offset;
        this.sortType = sortType;
        isResetQueue = true ;
        // A deltaTime of 0 skips the 0.5 s limit, so the queues are set at once, before the
        // repeating timer takes over.
        ResetQueue(0);
        FrameTimerManager.getInstance().add("UIEffect_SetRenderQueue",0.05f,ResetQueue,-1,null,10);
    }

    /// <summary>
    /// Resets state for reuse from the pool: clearRes has already disposed rotBg, so
    /// setRotEnable(false) only stores zeroed values. _hasSetRot is cleared after that call because
    /// setRotEnable sets it to true.
    /// </summary>
    [NoToLua]
    public override void doWhenReturnPool()
    {
        base.doWhenReturnPool();
        clearRes();
        setRotEnable(false,0,0,0,0,0);
        _hasSetGray = false;
        _hasSetRot = false;
        _grayShader = "Transparent_Gray";

        resizePariticl = true;
        circulate = false ;
        FrameTimerManager.getInstance().removeCallback(onModelRoting) ;
        _leftTime = -1 ;
        _act = -1 ;
        _loop = false ;
        FrameTimerManager.getInstance().removeCallback(ResetQueue);
    }
    
    
    private void clearRes()
    {
        // A drag in progress ends with the model it turns, and the next model's lifetime starts
        // when it loads.
        onMouseUp(null);
        startTime = -1;
        if (res != null)
        {
            
            // A circulating effect is moved to layer 1 and handed back to the loader along with
            // its instance; otherwise the instance is destroyed and only the resource is returned.
            if(circulate && effectObj != null){
                EffectUitl.transLayer(effectObj,1);
                LoadManager.getInstance().returnResource(res, "UIEffect",_modelName,effectObj);
            }else{
                GameObject.Destroy(effectObj);    
                LoadManager.getInstance().returnResource(res, "UIEffect");
            }

            effectObj = null;
            res = null;
        }
        if (_url != null)
        {
            // Removes onEffectLoaded from the pending load of this URL.
            LoadManager.getInstance().removeLoad(_url, onEffectLoaded);
            _url = null;
        }
        
        // The shader bundle is handed back too, so graying a later model loads it again through
        // setGray.
        if(slp != null){
            LoadManager.getInstance().returnResource(slp,"UIEffect");
            slp = null;
        }
        if(_shaderUrl != null){
            LoadManager.getInstance().removeLoad(_shaderUrl, onShaderLoaded);
            _shaderUrl = null ;
        }
        if(rotBg != null){
            // Alpha goes back to 1 before rotBg is disposed.
            rotBg.alpha = 1;
            rotBg.clearListener();
            rotBg.dispose();
            rotBg = null ;
        }
    }
    
    /// <summary>
    /// Resets the instance's local transform under mainContent, then replays the stored settings in
    /// a fixed order: layer, action, loop, queues, gray, rotation area. startTime is set only after
    /// that, so the lifetime starts once setup is done, and callBack runs last with everything
    /// applied.
    /// </summary>
    private void onEffectLoaded(LoadRequest lr, object obj)
    {
        res = LoadManager.getInstance().getResource(lr,"UIEffect") as U3dLoadParam;
        effectObj = res.getGameObject(_modelName);
        effectObj.transform.parent = mainContent.transform;
        effectObj.transform.localRotation = Quaternion.identity;
        effectObj.transform.localScale = Vector3.one;
        effectObj.transform.localPosition = Vector3.zero;
        EffectUitl.transLayer(effectObj,showLayer);
        EffectUitl.resetShader(content.transform);
        if(_act != -1){
            setAction(_act);
        }
        if(_loop){
            setLoop(_loop);
        }
        ResetQueue() ;
        if(hasSetGray){
            setGray(_gray);
        }
        if(hasSetRot){
            setRotEnable(_rotEnable,_rotPx,_rotPy,_rotWidth,_rotHeight,_rotDepth);
        }
        startTime = Time.realtimeSinceStartup ;
        if(callBack != null) callBack(this);
    }
    
    
    
    private void ResetQueue(float deltaTime = 0){
        if(effectObj == null) return ;
        // The lifetime is measured from when the load finished, and checked on each call before
        // the queue work, which may have no widget or draw call to follow.
        if((_leftTime != -1 && startTime != -1)){
            if(Time.realtimeSinceStartup - startTime > _leftTime){
                dispose();
                return ;
            }
        }
        // Timer calls (deltaTime > 0) run at most once every 0.5 s; direct calls with 0 always
        // run.
        if(!isResetQueue) return ;
        if(deltaTime > 0 && Time.realtimeSinceStartup - lastSetTime < 0.5f){
            return ;
        }
        int rq = FinalRenderQueue ;
        // A computed queue of 0, as before any draw call is known, leaves the materials unchanged.
        if(rq == 0){
            return ;
        }
        lastSetTime = Time.realtimeSinceStartup ;
        List<int> rqList = new List<int>();
        List<Material> mList = new List<Material>();
        Renderer[] rs = effectObj.GetComponentsInChildren<Renderer>() ;
        for(int i=0;i < rs.Length;i++){
            // Renderer.materials gives this renderer's own material instances, so changing their
            // queues does not touch shared materials.
            Material[] ri =rs[i].materials ;
            for(int j = 0;j < ri.Length ;j ++){
                mList.Add(ri[j]);
                int rqq = ri[j].renderQueue ;
                if(!rqList.Contains(rqq)){
                    rqList.Add(rqq);
                }
            }
        }

        // JustOne puts every material on the same queue.
        if(sortType == JustOne){
            for(int i = 0;i < mList.Count;i++){
                mList[i].renderQueue = rq;
            }
        }else{
            // Otherwise the distinct queues are ranked and each material gets rq plus its rank,
            // which keeps their order: queues 3000, 3100 and 3000 with rq 3001 become 3001, 3002
            // and 3001. Later passes rank the values already set, so the order holds.
            rqList.Sort() ;
            Dictionary<int,int> rqf = new Dictionary<int, int>();
            for(int i = 0 ;i < rqList.Count;i++){
                rqf.Add(rqList[i],i);
            }
            for(int i = 0;i < mList.Count;i++){
                int offset = rqf[mList[i].renderQueue];
                mList[i].renderQueue = rq + offset;
            }
        }
        if(resizePariticl)
            EffectUitl.setParticleScaleMode(effectObj,true);
    }
    
    
    
    
    
}
