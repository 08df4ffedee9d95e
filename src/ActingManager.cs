/*
 * Plays a scripted sequence read from a Lua config table. startAct resets the per-act lists, and
 * decodeData fills them with the act's end position, its preload entries and its timeline.
 * doProload then requests the type 1 resources through LoadManager. Once every type 1 name is in
 * loadedDic, or there are none, doStart registers onDoingAct on the frame timer. Each tick,
 * onDoingAct fires the front timeline entry when elapsed real time reaches its startTime, and
 * doAct routes it to a handler that acts on scene things. endAct and dispose both return the
 * loaded resources, unregister the tick and clear GlobalVar.isActing; only endAct also messages
 * the server and raises "FINISH_ACT".
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ActingManager {

    static private ActingManager _instance;
    /// <summary>
    /// Lazily creates the single shared instance. All act state lives on this one object, so
    /// starting a new act replaces the lists of any act still in progress.
    /// </summary>
    static public ActingManager getInstance()
    {
        if (_instance == null)
        {
            _instance = new ActingManager();
        }
        return _instance;
    }

    /// <summary>
    /// Id of the running act, with 0 meaning none. endAct skips the server message when it is 0,
    /// and both endAct and dispose reset it to 0.
    /// </summary>
    private int _curAct = 0;
    /// <summary>
    /// Real time captured in doStart; every timeline startTime is measured from this moment.
    /// </summary>
    private float startTime = 0f;

    /// <summary>
    /// Kept in config order and consumed from the front only, so the config must list entries by
    /// ascending startTime. For example, an entry at 3 s placed before one at 1 s holds the second
    /// back until 3 s.
    /// </summary>
    private List<TimeLineData> timeLineList;
    private List<PreLoadData> preLoadList ;
    /// <summary>
    /// Keyed by request url. It holds resources taken under the "acting" tag, which endAct or
    /// dispose hand back with the same tag.
    /// </summary>
    private Dictionary<string, LoadParam> loadedDic;

    /// <summary>
    /// The "endPos" config array is laid out as {scene, x, y, z}, read at Lua indices 1 to 4.
    /// </summary>
    private int endScene = 0;
    private Vector3 endPos;

    /// <summary>
    /// 开始播放动画
    /// </summary>
    /// <param name="actId"></param>
    public void startAct(int actId)
    {
        _curAct = actId;
        GlobalVar.isActing = true;
        // The lists are recreated before decoding so nothing from a previous act survives.
        // isActing is set first, so onDownloaded accepts results for this act.
        timeLineList = new List<TimeLineData>();
        preLoadList = new List<PreLoadData>();
        loadedDic = new Dictionary<string, LoadParam>();

        this.decodeData();
        this.doProload();
    }

    private void decodeData()
    {
        // The table name is "act_" plus the id, so act 12 reads "act_12". Config arrays are
        // 1-based, which is why the loops below run from 1 to the length inclusive.
        string actName = "act_" + _curAct;
        endScene = LuaConfigUtil.getConfigInt(actName, "endPos", 1);
        endPos = new Vector3();
        endPos.x = LuaConfigUtil.getConfigInt(actName, "endPos", 2);
        endPos.y = LuaConfigUtil.getConfigInt(actName, "endPos", 3);
        endPos.z = LuaConfigUtil.getConfigInt(actName, "endPos", 4);

        int preLoadNum = LuaConfigUtil.getConfigLen(actName, "preLoad");
        for (int i = 1; i <= preLoadNum; i++)
        {
            PreLoadData preData = new PreLoadData();
            preData.type = LuaConfigUtil.getConfigInt(actName, "preLoad", i, "type");
            // Only type 1 names pass through UrlManager.fixFileSuffix. Other types keep their raw
            // name, and doProload never loads them.
            if (preData.type == 1)
            {
                preData.resName = UrlManager.fixFileSuffix(LuaConfigUtil.getConfigString(actName, "preLoad", i, "resName"));
            }
            else
            {
                preData.resName = LuaConfigUtil.getConfigString(actName, "preLoad", i, "resName");
            }
            preLoadList.Add(preData);
        }

        int len = LuaConfigUtil.getConfigLen(actName, "timeList");
        for (int i = 1; i <= len; i++)
        {
            TimeLineData data = new TimeLineData();
            data.targetId = LuaConfigUtil.getConfigInt(actName, "timeList", i, "targetId");
            // The config holds milliseconds. The float cast before dividing keeps the fraction, so
            // 2500 becomes 2.5 seconds rather than 2.
            data.startTime = (float)LuaConfigUtil.getConfigInt(actName, "timeList", i, "startTime")/1000;
            data.actType = LuaConfigUtil.getConfigInt(actName, "timeList", i, "actType");
            // Each actType reads only the fields its handler uses; the rest keep their defaults.
            // END and DISPOSE_OBJ entries carry just targetId and startTime.
            if (data.actType == TimeLineData.CREATE_OBJ)
            {
                data.pos = new Vector3();
                data.pos.x = LuaConfigUtil.getConfigInt(actName, "timeList", i, "pos", 1);
                data.pos.y = LuaConfigUtil.getConfigInt(actName, "timeList", i, "pos", 2);
                data.pos.z = LuaConfigUtil.getConfigInt(actName, "timeList", i, "pos", 3);
                data.objId = LuaConfigUtil.getConfigInt(actName, "timeList", i, "objId");
                data.dir = LuaConfigUtil.getConfigInt(actName, "timeList", i, "dir");
            }
            else if (data.actType == TimeLineData.MOVE_TO)
            {
                data.pos = new Vector3();
                data.pos.x = LuaConfigUtil.getConfigInt(actName, "timeList", i, "pos", 1);
                data.pos.y = LuaConfigUtil.getConfigInt(actName, "timeList", i, "pos", 2);
                data.pos.z = LuaConfigUtil.getConfigInt(actName, "timeList", i, "pos", 3);
                data.speed = LuaConfigUtil.getConfigInt(actName, "timeList", i, "speed");
            }
            else if (data.actType == TimeLineData.JUMP_TO_TF)
            {
                data.tobjId = LuaConfigUtil.getConfigInt(actName, "timeList", i, "tobjId");
                data.endAct = LuaConfigUtil.getConfigInt(actName, "timeList", i, "endAct");
                data.bone = LuaConfigUtil.getConfigString(actName, "timeList", i, "bone");
                data.dir = LuaConfigUtil.getConfigInt(actName, "timeList", i, "dir");
                data.offsetY = LuaConfigUtil.getConfigInt(actName, "timeList", i, "offsetY");
                data.speed = LuaConfigUtil.getConfigInt(actName, "timeList", i, "speed");

                data.pos = new Vector3();
                data.pos.x = LuaConfigUtil.getConfigInt(actName, "timeList", i, "pos", 1);
                data.pos.y = LuaConfigUtil.getConfigInt(actName, "timeList", i, "pos", 2);
                data.pos.z = LuaConfigUtil.getConfigInt(actName, "timeList", i, "pos", 3);
                data.rot = new Vector3();
                data.rot.x = LuaConfigUtil.getConfigInt(actName, "timeList", i, "rot", 1);
                data.rot.y = LuaConfigUtil.getConfigInt(actName, "timeList", i, "rot", 2);
                data.rot.z = LuaConfigUtil.getConfigInt(actName, "timeList", i, "rot", 3);
            }
            else if (data.actType == TimeLineData.JUMP_TO_POINT)
            {
                data.pos = new Vector3();
                data.pos.x = LuaConfigUtil.getConfigInt(actName, "timeList", i, "pos", 1);
                data.pos.y = LuaConfigUtil.getConfigInt(actName, "timeList", i, "pos", 2);
                data.pos.z = LuaConfigUtil.getConfigInt(actName, "timeList", i, "pos", 3);
            }
            else if (data.actType == TimeLineData.SET_ACT)
            {
                data.action = LuaConfigUtil.getConfigInt(actName, "timeList", i, "action");
                data.actTime = LuaConfigUtil.getConfigInt(actName, "timeList", i, "actTime");
                data.actionName = LuaConfigUtil.getConfigString(actName, "timeList", i, "actionName");
                data.endAct = LuaConfigUtil.getConfigInt(actName, "timeList", i, "endAct");
                data.endActionName = LuaConfigUtil.getConfigString(actName, "timeList", i, "endActionName");
            }
            else if (data.actType == TimeLineData.LUA_EVENT)
            {
                data.eventName = LuaConfigUtil.getConfigString(actName, "timeList", i, "eventName");
            }
            else if (data.actType == TimeLineData.OPEN_WIN)
            {
                // OPEN_WIN keeps the window name in eventName, and doAct passes it to WinParam as
                // the window to show or hide.
                data.eventName = LuaConfigUtil.getConfigString(actName, "timeList", i, "winName");
                data.action = LuaConfigUtil.getConfigInt(actName, "timeList", i, "action");
                data.tobjId = LuaConfigUtil.getConfigInt(actName, "timeList", i, "tobjId");
            }

            timeLineList.Add(data);
        }
    }

    private void doProload()
    {
        if (preLoadList.Count == 0)
        {
            // With no preload entries, the timeline starts at once.
            doStart();
        }
        else
        {
            // Only type 1 entries are requested here, and only they are waited on.
            for (int i = 0; i < preLoadList.Count; i++)
            {
                if (preLoadList[i].type == 1)
                {
                    LoadManager.getInstance().Load(LoadManager.TYPE_U3D, preLoadList[i].resName, onDownloaded, null, 50);
                }
            }

            // Needed when no entry has type 1, because then no onDownloaded call will ever start
            // the act. A repeated start is harmless because doStart checks the timer first.
            checkAllLoadedStart();

        }
    }

    private void doStart()
    {
        // This guard stops a second registration, and stops startTime being reset, when
        // checkAllLoadedStart runs after each download.
        if (FrameTimerManager.getInstance().hasFunction(new TimeFrameItem.OnTick0(onDoingAct)) == -1)
        {
            startTime = Time.realtimeSinceStartup;
            FrameTimerManager.getInstance().add("act", 0.001f, new TimeFrameItem.OnTick0(onDoingAct), -1, null);
        }
    }

    private void checkAllLoadedStart()
    {
        bool isAllLoaded = true;
        for (int i = 0; i < preLoadList.Count; i++)
        {
            // Only type 1 entries are waited on. Their suffix-fixed resName must equal the url
            // that onDownloaded uses as the key.
            if (preLoadList[i].type == 1 && !loadedDic.ContainsKey(preLoadList[i].resName))
            {
                isAllLoaded = false;
                break;
            }
        }
        if (isAllLoaded)
        {
            doStart();
        }
    }   

    private void onDownloaded(LoadRequest param, System.Object paramObj)
    {
        // Results that arrive after endAct or dispose cleared isActing are ignored, so a finished
        // act is not started again.
        if (!GlobalVar.isActing)
        {
            return;
        }
        LoadParam lp = LoadManager.getInstance().getResource(param, "acting");
        // Assigning through the indexer rather than Add means a second completion for the same url
        // overwrites the entry instead of throwing.
        loadedDic[param.url] = lp;
        checkAllLoadedStart();
    }

    /// <summary>
    /// Fires at most one entry per tick, so entries sharing a startTime run on consecutive ticks.
    /// When the list is empty, the callback stays registered and does nothing until endAct or
    /// dispose removes it.
    /// </summary>
    private void onDoingAct(float dt)
    {
        if (timeLineList.Count > 0)
        {
            TimeLineData tld = null;
            tld = timeLineList[0];
            float now = Time.realtimeSinceStartup - startTime;
            if (now >= tld.startTime)
            {
                doAct(tld);
                timeLineList.RemoveAt(0);
            }
        }
    }

    private void doAct(TimeLineData tld)
    {
        // Types without a case, such as DO_ACTION, fall to default and are consumed without any
        // effect.
        switch (tld.actType)
        {
            case TimeLineData.JUMP_TO_POINT:
                jumpToPoint(tld);
                break;
            case TimeLineData.JUMP_TO_TF:
                jumpToTf(tld);
                break;
            case TimeLineData.END:
                endAct();
                break;
            case TimeLineData.CREATE_OBJ:
                createObj(tld);
                break;
            case TimeLineData.MOVE_TO:
                moveToPoint(tld);
                break;
            case TimeLineData.DISPOSE_OBJ:
                disposeObject(tld);
                break;
            case TimeLineData.SET_ACT:
                setObjectAction(tld);
                break;
            case TimeLineData.LUA_EVENT:
                // The Lua event is called by name with no argument.
                MsgUtil.callFunc(tld.eventName);
                break;
            case TimeLineData.OPEN_WIN:
                MsgUtil.callFunc("WIN_SHOW_HIDE", WinParam.getWinParam(tld.eventName, tld.action, tld.tobjId));
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Reports the configured end scene and the truncated end coordinates to the server over
    /// connection 1, with client_type 0.
    /// </summary>
    private void doLastAction()
    {
        Proto.Proto10400111 proto = new Proto.Proto10400111();
        proto.scene_id = endScene;
        proto.pixel_x = (int)endPos.x;
        proto.pixel_y = (int)endPos.y;
        proto.pixel_z = (int)endPos.z;
        proto.client_type = 0;
        Connection c = ConnectionManager.getInstace().getConnection(1);
        c.sendMsg(proto);
    }

    /// <summary>
    /// The null check lets dispose run before any act has started. Unlike endAct, it sends no
    /// server message and raises no "FINISH_ACT".
    /// </summary>
    public void dispose()
    {
        if (loadedDic != null)
        {
            foreach (KeyValuePair<string, LoadParam> pair in loadedDic)
            {
                LoadManager.getInstance().returnResource(pair.Value, "acting");
            }
            loadedDic.Clear();
        }
        FrameTimerManager.getInstance().removeCallback(new TimeFrameItem.OnTick0(onDoingAct));
        GlobalVar.isActing = false;
        _curAct = 0;
    }

    public void endAct()
    {
        if (_curAct != 0)
        {
            doLastAction();
        }
        foreach (KeyValuePair<string, LoadParam> pair in loadedDic)
        {
            LoadManager.getInstance().returnResource(pair.Value, "acting");
        }
        loadedDic.Clear();
        FrameTimerManager.getInstance().removeCallback(new TimeFrameItem.OnTick0(onDoingAct));
        GlobalVar.isActing = false;
        // This fires before _curAct is cleared, so listeners receive the id of the act that just
        // finished.
        MsgUtil.callFunc("FINISH_ACT", _curAct);
        _curAct = 0;
    }

    /// <summary>
    /// A targetId of -1 stands for the local player's role. The result is null when the thing is
    /// missing or is not an AnimalPlayer, and each caller returns early in that case.
    /// </summary>
    private AnimalPlayer getAnimalPlayer(long rid)
    {
        if (rid == -1)
        {
            rid = PlayerData.getInstance().data.roleId;
        }
        return ThingUtil.instance.getThingById(rid) as AnimalPlayer;
    }

    private void jumpToPoint(TimeLineData tld)
    {
        AnimalPlayer tp = getAnimalPlayer(tld.targetId);
        if (tp == null)
            return;
        // A player still in action state 13 is first moved back under the "Thing" container. Its
        // local position is multiplied by 100 for setPosPoint, so 1.5 becomes 150, and its
        // rotation is reset before the jump.
        if (tp.ac.isDoingAction(13))
        {
            tp.ac.disableActionState(13);
            tp.root.transform.parent = ContainerUtil.getConainer("Thing").transform;
            Vector3 lp = tp.root.transform.localPosition;
            tp.setPosPoint(lp.x*100, lp.y*100, lp.z*100, false);
            tp.root.transform.localRotation = Direction2D.ZERO;
        }
        tp.jumpTo(tld.pos, CommonConfig.getMapJumpSpeed(), CommonConfig.getMapJumpAcc());
    }

    private void jumpToTf(TimeLineData tld)
    {
        AnimalPlayer tp = getAnimalPlayer(tld.targetId);
        if (tp == null)
            return;
        ThingPlayer tt = ThingUtil.instance.getThingById(tld.tobjId);
        // "root" targets the target thing's root transform; any other name is looked up as a bone
        // beneath that root.
        if (tld.bone == "root")
        {
            tp.setJumpOffset(tld.dir, tld.pos, Quaternion.Euler(tld.rot));
            tp.jumpTo(tt.root.transform, tld.offsetY, tld.speed, CommonConfig.getMapJumpAcc(), -1, true, false, false, tld.endAct);
        }
        else
        {
            Transform trans = ContainerUtil.findBoneTransform(tt.root.transform, tld.bone);
            tp.setJumpOffset(tld.dir, tld.pos, Quaternion.Euler(tld.rot));
            tp.jumpTo(trans, tld.offsetY, tld.speed, CommonConfig.getMapJumpAcc(), -1, true, false, false, tld.endAct);
        }
    }

    private void moveToPoint(TimeLineData tld)
    {
        AnimalPlayer tp = getAnimalPlayer(tld.targetId);
        if (tp == null) return;
        List<Vector3> vl = Scene3DControl.getInstance().findPath(tp.currentPoint, tld.pos);
        // Only non-player things take the configured speed; players keep their own.
        if (tp.data.kind != AnKind.PLAYER)
        {
            tp.data.spd = tld.speed;
        }
        tp.walking(vl);
    }

    private void disposeObject(TimeLineData tld)
    {
        ThingUtil.instance.removeThing(tld.targetId);
    }

    private void setObjectAction(TimeLineData tld)
    {
        AnimalPlayer tp = getAnimalPlayer(tld.targetId);
        if (tp == null) return;
        tp.setAction(tld.action, tld.actionName, tld.actTime, tld.endAct, tld.endActionName);
    }

    private void createObj(TimeLineData tld)
    {
        // Spawned as an NPC with hp and maxHp of 1 and mustShow set, built from the entry's
        // targetId and objId at its configured position and direction.
        MonsterData md = new MonsterData(tld.targetId, tld.objId);
        md.kind = AnKind.NPC;
        md.hp = md.maxHp = 1;
        md.px = tld.pos.x;
        md.py = tld.pos.y;
        md.pz = tld.pos.z;
        md.dir = tld.dir;
        md.mustShow = true;
        ThingUtil.instance.addNpc(md);
    }
}

/// <summary>
/// Data for one timeline entry. actType holds one of the constants below, and decodeData fills only
/// the fields that type uses.
/// </summary>
public class TimeLineData
{
    public const int JUMP_TO_TF = 1;
    public const int JUMP_TO_POINT = 2;
    public const int CREATE_OBJ = 3;
    public const int DO_ACTION = 4;
    public const int MOVE_TO = 5;
    public const int END = 6;
    public const int DISPOSE_OBJ = 7;
    public const int SET_ACT = 8;
    public const int LUA_EVENT = 9;
    public const int OPEN_WIN = 10;

    /// <summary>
    /// Seconds after doStart at which the entry fires.
    /// </summary>
    public float startTime;
    public float lastTime;


    public int actType;

    public long targetId;
    public Vector3 pos;
    public Vector3 rot;
    public int objId;
    public int action;
    public string actionName;
    public int actTime;
    public int endAct;
    public string endActionName;
    public string eventName;

    public long tobjId;
    public string bone;
    public int speed;
    public int dir;
    public int offsetY;
}
