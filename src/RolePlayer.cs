/*
 * Moves and animates the locally controlled player over a mesh of triangular cells and tells the
 * server where it is going by raising "PLAYER_MOVE". Click targets go through moveTo, which may
 * build a chain of jump and move actions from MapDivider links, then doMove, which finds a path
 * and hands it to walking; animalMove then sends a predicted stretch of that path at fixed
 * intervals and records it in _lastSendPoints. Joystick events skip path-finding: onJoyMove steps
 * the position directly, sliding along cell edges and map walls. _actionVo holds the action chain
 * that arriveTarget runs when a walk, rush or jump ends. The listeners added in the constructor
 * are removed in dispose.
 */
using System;
using UnityEngine;
using dalvanex.geom;
using Assets.scripts.dalvanex;
using LuaInterface;
using Proto;
using System.Collections.Generic;
using MathUtil = dalvanex.util.MathUtil;

public class RolePlayer : UserPlayer {
    /// <summary>
    /// Used both as the minimum gap between "PLAYER_CHANGE_ROT" broadcasts and as the simulated
    /// step time in getJoyPath, which also hard-codes the same 0.05 for its step length.
    /// </summary>
    private const float SEND_PATH_JOY_INTERVAL = 0.05f; //遥感移动生成路径发送时间间隔

    /// <summary>
    /// Holds seconds, not metres: every constructor overwrites it with CommonConfig.getMoveTime() /
    /// 1000, so a value of 150 gives 0.15. Being static, it holds the value set by the most
    /// recently built instance.
    /// </summary>
    public static float SEND_PATH_LEN = 0.15f; //0.1表示方向变化了移动x(anData.actSpeed*0.1)米后发送路径给服务器

    /// <summary>
    /// Head of the chain of arrival actions run by arriveTarget; set by doMove, rushTo and
    /// roleJumpTo, and cleared by arriveTarget and clearAction.
    /// </summary>
    private ArriveActionVo _actionVo;
    //技能控制脚本
    public FightControl fightControl;
    /// <summary>
    /// Minimum seconds between the periodic path sends in animalMove; the constructor sets it equal
    /// to SEND_PATH_LEN.
    /// </summary>
    public float SEND_PATH_INTERVAL = 0.15f; //发送路径
    /// <summary>
    /// Half of SEND_PATH_LEN (0.075 s when SEND_PATH_LEN is 0.15). It is both the throttle for
    /// joystick sends and the total time getJoyPath simulates ahead.
    /// </summary>
    public float JOY_SEND_PATH_LEN = 0.15f;
    //记录发给服务器的路线
    private List<Vector3> _lastSendPoints = new List<Vector3>();
    private string lastMoveSoundStr = null;

    /// <summary>
    /// Shared by the joystick sends, the walking sends and sendCurPointToServer, so a send on any
    /// of these paths delays the next send on the others.
    /// </summary>
    private float _lastSendPathTime = 0;
    /// <summary>
    /// Set by stopMove(true) when resetStopTime is true; onJoyMove ignores the joystick for one
    /// second after that moment. The initial -1 never blocks anything.
    /// </summary>
    private float _lastStopTime = -1;
    /// <summary>
    /// Zero means no limit. Any other value is a timestamp, and isMoveLimit blocks joystick steps
    /// for two seconds after it.
    /// </summary>
    public float stopMoveTime = 0;

    /// <summary>
    /// Non-zero only after onJoyMove has really moved the role; onJoyStopMove reads it to decide
    /// whether a final stop point must be sent.
    /// </summary>
    private float last_touchKey_x = 0; //遥感移动
    private float last_touchKey_y = 0; //遥感移动

    /// <summary>
    /// Time of the last "PLAYER_CHANGE_ROT" broadcast, which limits rotation updates to one per
    /// SEND_PATH_JOY_INTERVAL.
    /// </summary>
    private float lastJoyRotTime = 0; //遥感转向更新时间

    //控制空居瞬移的起始战斗位置
    private Vector3 kongJuStartPos = new Vector3(-1, -1, -1);
    //存储临近的目标点
    private Vector3 temp = new Vector3(); //temp1
    /// <summary>
    /// Scratch vector for the offset of the joystick target from a blocking edge in onJoyMove.
    /// </summary>
    private Vector3 temp2 = new Vector3(); //temp2

    /// <summary>
    /// Time of the last Lua setMyPos call, which limits that call to once per half second.
    /// </summary>
    private float setPosTime = 0;

    //延迟目标点对象-act8期间如果控制摇杆，需要在act8终止时才移动
    private DelayMoveTarget delayMoveTarget;

    private Vector3 tempMoveTargetPos;

    private ArriveActionVo tempArriveActionVo;

    /// <summary>
    /// The timing fields are derived first, then FightControl is created, then eight message
    /// handlers are registered; dispose removes exactly these handlers.
    /// </summary>
    public RolePlayer(GameObject p = null) : base(p)
    {
        SEND_PATH_LEN = CommonConfig.getMoveTime() * 0.001f;
        SEND_PATH_INTERVAL = SEND_PATH_LEN;
        JOY_SEND_PATH_LEN = SEND_PATH_LEN / 2;
        fightControl = new FightControl(this);
        MsgUtil.addEventListener("JOYSTICK_MOVE", onJoyMove);
        MsgUtil.addEventListener("JOYSTICK_STOP_MOVE", onJoyStopMove);
        MsgUtil.addEventListener("SHADOW_STATE_CHANGE", onShadowChange);
        MsgUtil.addEventListener("PLAYER_STOP_WALK", onPlayerStopWalk);
        MsgUtil.addEventListener("PLAYER_LEVEL_UP", onPlayLevelUpEffect);
        MsgUtil.addEventListener("END_COLLECT", onEndCollect);
        MsgUtil.addEventListener("CANCEL_COLLECT", onCancelCollect);
        MsgUtil.addEventListener("ENTER_OR_EXIT_MIRROR_MAP", onPlayMirrorMapEffect); 
    }

    /// <summary>
    /// Once the base class has built the model, it applies the role shader and syncs shadow
    /// visibility with the current shadow state by calling the handler directly with a null
    /// argument.
    /// </summary>
    public override void loadBodyComplete(LoadRequest lr, System.Object obj)
    {
        base.loadBodyComplete(lr, obj);
        resetRoleShader();
        onShadowChange(null);
    }

    /** 析构 */
    public override void dispose()
    {
        // Clearing delayMoveTarget stops frameScript from replaying a stored target, and removing
        // the same eight handlers stops this object from receiving events after disposal.
        base.dispose();
        delayMoveTarget = null;
        MsgUtil.removeEventListener("JOYSTICK_MOVE", onJoyMove);
        MsgUtil.removeEventListener("JOYSTICK_STOP_MOVE", onJoyStopMove);
        MsgUtil.removeEventListener("SHADOW_STATE_CHANGE", onShadowChange);
        MsgUtil.removeEventListener("PLAYER_STOP_WALK", onPlayerStopWalk);
        MsgUtil.removeEventListener("PLAYER_LEVEL_UP", onPlayLevelUpEffect);
        MsgUtil.removeEventListener("END_COLLECT", onEndCollect);
        MsgUtil.removeEventListener("CANCEL_COLLECT", onCancelCollect);
        MsgUtil.removeEventListener("ENTER_OR_EXIT_MIRROR_MAP", onPlayMirrorMapEffect); 
    }


    /// <summary>
    /// Runs once per frame. A target stored by moveTo while movement was blocked is replayed with
    /// its arrival action as soon as ac allows MOVE again. It is then cleared, so it is replayed
    /// only once.
    /// </summary>
    public override void frameScript(float deltaTime = 0)
    {
        //act8释放完成之后，如果存在延迟触发的移动目标，接着处理
        if (delayMoveTarget != null)
        {
            if (ac.getCanDoAction(MoveAction.MOVE))
            {
                moveTo(delayMoveTarget.targetPos, delayMoveTarget.aav);
                delayMoveTarget = null;
            }
        }
        base.frameScript(deltaTime);
    }

    public override void cancelJumpAndRushActions()
    {
        // Resetting FightControl's jump count after the base cancel lets jump counting start again
        // from zero.
        base.cancelJumpAndRushActions();
        fightControl.clearJumpCount();
    }

    private void onPlayLevelUpEffect(object o)
    {
        // The Lua function is fetched by name on each level-up and disposed after the call; if it
        // is missing the effect is skipped, but the SDK level update still runs.
        LuaFunction f = LuaManager.getInstance().getFuntion("c_showLevelUpEffect");
        if (f != null)
        {
            f.Call();
            f.Dispose();
        }
        SDKInterface.UpdateLevel(PlayerData.getInstance().data.lvl);
    }

    private void onPlayMirrorMapEffect(object o)
    {
        EffectManager.getInstance().playActionEffect(this, "jingxiang", 0, -1, 0, this);
    }

    public void onPlayThunderStrikeEffect()
    {
        EffectManager.getInstance().playActionEffect(this, "thunder", 0, 0, 0, this);
    }

    private void onShadowChange(object o)
    {
        if (shadowSp != null)
        {
            // The shadow sprite is shown when ShadowMananger's shadowState is false and hidden
            // when it is true; when no shadow sprite exists, nothing happens.
            shadowSp.setEnable(!ShadowMananger.instance.shadowState);
        }
    }

    private void onPlayerStopWalk(object o)
    {
        // Passing false keeps _lastSendPoints, so the role may keep walking to the last point
        // already sent (see stopMove).
        stopMove(false);
    }
    
    //复活
    public override void revive()
    {
        //清除原来的model
        clearRes();
        // The model is loaded again after clearRes, so loadBodyComplete runs again and reapplies
        // the shader and shadow state.
        loadBody();
        LuaFunction f = LuaManager.getInstance().getFuntion("c_hideReviveWindow");
        if (f != null)
        {
            f.Call();
            f.Dispose();
        }
    }

    private void onJoyStopMove(object o)
    {
        // JOYMOVE is cleared on every stop event. When action 6 is not allowed, nothing else
        // happens and the stored stick values are kept.
        ac.disableActionState(MoveAction.JOYMOVE);
        if (!ac.getCanDoAction(6))
        {
        }
        else
        {
            // Only a stop that follows an applied joystick step sends the current point. isEnd is
            // true, so sendCurPointToServer skips its throttle. The stick values are then zeroed,
            // so a repeated stop event sends nothing.
            if (last_touchKey_x != 0 || last_touchKey_y != 0)
            {
                if (ac.getCanDoAction(5))
                {
                    forceUpdate(Model_actName.STAND, false);
                }
                sendCurPointToServer(currentPoint, true);
                stopMoveSound();
                clearCurTaskIdRecord();
            }
            last_touchKey_x = 0;
            last_touchKey_y = 0;
        }
    }

    //遥感
    private void onJoyMove(object o)
    {
        // Guards run in this order: acting, the one-second lock after an immediate stop, and the
        // move buff. All of them come before the hook timer reset.
        if (GlobalVar.isActing)
        {
            return;
        }
        if (Time.realtimeSinceStartup - _lastStopTime < 1)
        {
            // JOYMOVE is cleared here as well, so an input rejected by the stop lock does not
            // leave the role flagged as joystick-moving.
            ac.disableActionState(MoveAction.JOYMOVE);
            return;
        }
        if (!anData.getBuffCanDo(BuffManager.BUFF_MOVE))
        {
            return;
        }
        if (GlobalVar.hooking)
        {
            // While hooking, each accepted joystick event restarts HookControl's control time with
            // CommonConfig.getTempHookTime().
            HookControl.getInstance().resetControlTime(CommonConfig.getTempHookTime());
        }
        Vector3 vector = Vector3.zero;
        float deltaTime = 0;
        // The payload comes either from Lua, as a table with "pos" and "deltaTime", or from C# as
        // JoystickData.
        if (o is LuaTable)
        {
            vector = (Vector3)((LuaTable)o)["pos"];
            deltaTime = float.Parse(((LuaTable)o)["deltaTime"].ToString());
        }
        else
        {
            vector = ((JoystickData)o).pos;
            deltaTime = ((JoystickData)o).deltaTime;
        }
        
        float deltaX = vector.x;
        // The stick's 2D y axis drives world z.
        float deltaZ = vector.y;

        // Input is dropped for one second after a scene change and during the isMoveLimit window.
        if (Time.realtimeSinceStartup - PlayerData.getInstance().changeSceneTime < 1 || isMoveLimit())
        {
            return;
        }
        //正在加载另一场景，不做任何操作
        if (GlobalVar.isMapLoading)
        {
            return;
        }
        //从坐标偏移了10米以上就强制停止 
        if (_lastSendPoints.Count > 0 &&
            Vector3.Distance(currentPoint, _lastSendPoints[_lastSendPoints.Count - 1]) > 10)
        {
            // The action chain is dropped and the role stops at once, but _lastStopTime is not
            // stamped, so the joystick is not locked for the next second.
            clearAction(false);
            stopMove(true, false);
        }
        else
        {
            // "PLAYER_JOY_RUN" is raised before the action 6 check, so it fires even when the step
            // is then refused.
            MsgUtil.callFunc("PLAYER_JOY_RUN");
            if (!ac.getCanDoAction(6))
            {
                return;
            }
            //摇杆动作时强行转向
            if (!ac.getCanDoAction(7))
            {
                // When action 7 is not allowed, the stick only turns the role, by at most
                // getSkillTurnSpeed degrees per event. For example, with dir1 90, dir2 120 and a
                // turn speed of 10, newDir is 30 and direction becomes 100. With dir1 350 and dir2
                // 10, newDir is -340; it falls in the first branch, so the role turns the short
                // way to 350 + 10. When newDir is 0, neither branch runs.
                temp.Set(currentPoint.x + 20 * deltaX, 0, currentPoint.z + 20 * deltaZ);
                float dir1 = _currDir;
                float dir2 = MathUtil.getDirectionByPoint(currentPoint, temp);
                float newDir = dir2 - dir1;
                float rotateTime = CommonConfig.getSkillTurnSpeed();
                if ((newDir > 0 && newDir < 180) || newDir < -180)
                {
                    if (Math.Abs(newDir) < rotateTime)
                    {
                        direction = dir2;
                    }
                    else
                    {
                        direction = dir1 + rotateTime;
                    }
                }
                if ((newDir < 0 && newDir >=-180) || newDir >=180)
                {
                    if (Math.Abs(newDir) < rotateTime)
                    {
                        direction = dir2;
                    }
                    else
                    {
                        direction = dir1 - rotateTime;
                    }
                }
                // The new rotation is set on every event, but it is broadcast at most once every
                // 0.05 s.
                if (Time.realtimeSinceStartup - lastJoyRotTime > SEND_PATH_JOY_INTERVAL)
                {
                    lastJoyRotTime = Time.realtimeSinceStartup;
                    MsgUtil.callFunc("PLAYER_CHANGE_ROT",direction);
                }
                return;
            }
            //这里是一个 感觉移动的touch
            last_touchKey_x = deltaX;
            last_touchKey_y = deltaZ;

            //如果角色正在移动中，就终止本次移动，要通知服务器
            ac.disableActionState(0);
            // Any click path in progress is abandoned. Joystick sends do not refill
            // _lastSendPoints, so the ten-metre check and stopMove see no sent points until a walk
            // sends again.
            walkingPath.Clear();
            _lastSendPoints.Clear();
            // k scales the stick vector to this event's travel length, whatever the stick's
            // magnitude. For example, actSpeed 600 and deltaTime 0.02 give len 12; a stick of
            // (0.6, 0.8) gives k = 12 and an offset of (7.2, 9.6).
            float len = anData.actSpeed * deltaTime;
            float k = len / Mathf.Sqrt(deltaX * deltaX + deltaZ * deltaZ);
            temp.Set(currentPoint.x + k * deltaX, 0, currentPoint.z + k * deltaZ);
            faceTarget(temp, false);
            //将该点投射到地图上
            CrossPlaneData rCell = Scene3DControl.getInstance().getCellByPos(temp);
            // The step lands off the mesh, so the code tries to slide along the blocking edge
            // instead of stopping dead.
            if (rCell == null)
            {
                //将变换移动的方向沿现在速度方向左右旋转45度
                double angle = Math.PI/4.0;
                // The stick vector is rotated by +45° and -45° in the x-z plane, giving two extra
                // ray directions.
                Vector3 tempVec3 = new Vector3(deltaX, 0, deltaZ);
                Vector3 rotateLeftV = new Vector3((float) Math.Cos(angle)*tempVec3.x -
                                                  (float) Math.Sin(angle)*tempVec3.z, 0,
                    (float) Math.Sin(angle)*tempVec3.x + (float) Math.Cos(angle)*tempVec3.z);
                Vector3 rotateRightV = new Vector3(
                    (float) Math.Cos(-angle)*tempVec3.x - (float) Math.Sin(-angle)*tempVec3.z, 0,
                    (float) Math.Sin(-angle)*tempVec3.x + (float) Math.Cos(-angle)*tempVec3.z);

                CrossPlaneData oCell = null;
                // An origin cell for the rays is searched for in this order: two stick lengths
                // behind the role, then four diagonal offsets about 3 units away (2.12 on each
                // axis), and finally the current point.
                Vector3 cp = new Vector3(currentPoint.x - 2*tempVec3.x, currentPoint.y, currentPoint.z - 2*tempVec3.z);
                oCell = Scene3DControl.getInstance().getCellByPos(cp);
                if (oCell == null)
                {
                    float[] xArr = new float[] {2.12f, 2.12f, -2.12f, -2.12f};
                    float[] zArr = new float[] {2.12f, -2.12f, 2.12f, -2.12f};
                    for (int i = 0; i < 4; i++)
                    {
                        cp.Set(currentPoint.x + xArr[i], currentPoint.y, currentPoint.z + zArr[i]);
                        oCell = Scene3DControl.getInstance().getCellByPos(cp);
                        if (oCell != null)
                        {
                            break;
                        }
                    }
                }
                if (oCell == null)
                {
                    cp = currentPoint;
                    oCell = Scene3DControl.getInstance().getCellByPos(cp);
                }

                if (oCell != null)
                {
                    //计算与射线方向相交三角形碰撞墙的位置
                    Line2D line1 = Scene3DControl.getInstance().rayCrossLastLine(cp, oCell.cell, tempVec3, len);
                    Line2D line2 = Scene3DControl.getInstance().rayCrossLastLine(cp, oCell.cell, rotateLeftV, len);
                    Line2D line3 = Scene3DControl.getInstance().rayCrossLastLine(cp, oCell.cell, rotateRightV, len);
                    List<Line2D> lineList = new List<Line2D>();
                    addToLineList(lineList,line1);
                    addToLineList(lineList, line2);
                    addToLineList(lineList, line3);
                    for (int i = 0; i < lineList.Count; i++)
                    {
                        // The first edge whose normal has a positive dot product with temp's
                        // offset from the edge's first point decides the slide: temp is pulled
                        // back along that normal by that dot product. Later edges are ignored.
                        Vector3 cutDir2 = MathUtil.getLineNormal(lineList[i].pointA, lineList[i].pointB);
                        temp2.Set(temp.x - lineList[i].pointA.x, 0, temp.z - lineList[i].pointA.z);
                        float tempDot = cutDir2.x*temp2.x + cutDir2.z*temp2.z;
                        if (tempDot > 0)
                        {
                            temp.x = temp.x - cutDir2.x*tempDot;
                            temp.z = temp.z - cutDir2.z*tempDot;
                            cutDir2 = cutDir2.normalized;
                            break;
                        }
                    }
                    // temp.y is reset to the role's height before the cell lookup, because the
                    // step point was built with y 0.
                    temp.y = currentPoint.y;
                    rCell = Scene3DControl.getInstance().getCellByPos(temp);
                }
            }
            // The run animation is forced only when action 5 is allowed.
            if (ac.getCanDoAction(5))
            {
                forceUpdate(Model_actName.RUN, false);
            }
            if (rCell != null)
            {
                // The role moves to the snapped cell position, not the raw step point. If the move
                // crosses an uncleared map wall, the target becomes the cell at the crossing
                // point, or the current point when no cell is found there.
                Vector3 p = rCell.pos;
                WallCrossPoint wp = checkCrossWall(currentPoint, p);
                if(wp.cWall)
                {
                    rCell = Scene3DControl.getInstance().getCellByPos(wp.wallPoint);
                    if(rCell == null)
                        p.Set(currentPoint.x, currentPoint.y, currentPoint.z);
                    else
                        p.Set(rCell.pos.x, rCell.pos.y, rCell.pos.z);
                }
                // The position is applied before the second action 6 check, so a refused state
                // change still leaves the role moved.
                setPosPoint(p.x, p.y, p.z, true);
                if (!ac.getCanDoAction(6))
                {
                    return;
                }
                ac.setActionState(MoveAction.JOYMOVE, false, true, true, true, true, true, true);
                //设置路线路径信息
                float nowTime = Time.realtimeSinceStartup;
                // Joystick sends are throttled by JOY_SEND_PATH_LEN. When getJoyPath returns no
                // point because a simulated step went off the mesh, the snapped position just
                // applied is sent instead.
                if (nowTime - _lastSendPathTime >= JOY_SEND_PATH_LEN)
                {
                    _lastSendPathTime = nowTime;
                    BlockPlayerMove bm = getJoyPath(deltaX, deltaZ);
                    if (bm.pointArr.Count == 0)
                    {
                        bm.pointArr.Add(new Vector3(p.x, p.y, p.z));
                    }
                    MsgUtil.callFunc("PLAYER_MOVE", bm);
                }
            }
        }
    }

    /// <summary>
    /// A null line is ignored. A line that isSameLine matches to one already in the list is
    /// skipped, so an edge hit by several rays is tried only once.
    /// </summary>
    private void addToLineList(List<Line2D> list, Line2D line)
    {
        if(line != null)
        {
            for(int i =0; i<list.Count; i++)
            {
                if (list[i].isSameLine(line))
                {
                    return;
                }
            }
            list.Add(line);
        }
    }

    //绕圆点上某一点旋转
    public void rotateAroundOrigin(float angle, ref Vector3 p)
    {
        // Rotates p in the x-z plane by angle radians, leaving y unchanged. For example, an angle
        // of π/2 turns (1, 0, 0) into (0, 0, 1).
        float x1 = (float)Math.Cos(angle) * p.x - (float)Math.Sin(angle) * p.z;
        float z1 = (float)Math.Sin(angle) * p.x + (float)Math.Cos(angle) * p.z;
        p.x = x1;
        p.z = z1;
    }

    //根据windows下遥感实际路径信息，将路径取出份数据发给服务器
    private BlockPlayerMove getJoyPath(float tx, float tz)
    {
        // Simulates JOY_SEND_PATH_LEN seconds in 0.05 s steps but returns only the final point.
        // With 0.075 the loop runs twice (time 0.05, then 0.1). A step whose first probe is off
        // the mesh returns an empty list.
        BlockPlayerMove result = new BlockPlayerMove();
        result.isEnd = false;
        List<Vector3> list = result.pointArr = new List<Vector3>();
        float time = 0;
        Vector3 cur = new Vector3(currentPoint.x, currentPoint.y, currentPoint.z);
        while (time < JOY_SEND_PATH_LEN)
        {
            time += SEND_PATH_JOY_INTERVAL;
            float len = anData.actSpeed * 0.05f;
            float k = len / Mathf.Sqrt(tx * tx + tz * tz);
            Vector3 next = new Vector3(cur.x + k * tx, cur.y, cur.z + k * tz);
            CrossPlaneData cellNext = Scene3DControl.getInstance().getCellByPos(next);
            if (cellNext == null || cellNext.cell == null)
            {
                return result;
            }
            Cell targetCell = cellNext.cell;
            Vector2[] _points = new Vector2[] {targetCell.pointA, targetCell.pointB, targetCell.pointC};
            Vector2 vDir = new Vector2();
            for (int i = 0; i < 3; i++)
            {
                // Only edges whose links entry is -1 are tested. A cell's 2D y is compared with
                // world z. A negative dot product means next lies beyond that edge, and
                // subtracting the normal times the dot product moves it back. Only the first such
                // edge is corrected.
                if (targetCell.links[i] == -1)
                {
                    Vector2 cutDir = MathUtil.getLineNormal(_points[i], _points[(i + 1)%3]);
                    vDir.Set(next.x - _points[i].x, next.z - _points[i].y);
                    float tempDot = MathUtil.dotVector2(cutDir, vDir);
                    if (tempDot < 0)
                    {
                        next.x = next.x - cutDir.x * tempDot;
                        next.z = next.z - cutDir.y * tempDot;
                        break;
                    }
                }
            }
            // If the corrected point is still off the mesh, the loop stops and the last good cur
            // is returned. Otherwise cur is snapped to the cell's position for the next step.
            CrossPlaneData _cellNext = Scene3DControl.getInstance().getCellByPos(next);
            if (_cellNext == null)
            {
                break;
            }
            cur = _cellNext.pos;
        }

        list.Add(cur);

        return result;
    }

    /** 设置坐标 */
    public override void setPosPoint(float px, float py, float pz, bool toLand = true)
    {
        // The base position is set on every call. Lua setMyPos runs at most once every 0.5 s,
        // while "CheckEixt" and "CheckJump" are raised on every call.
        base.setPosPoint(px, py, pz,toLand);
        LuaFunction f = LuaManager.getInstance().getFuntion("setMyPos");
        if (Time.realtimeSinceStartup - setPosTime > 0.5f && f != null)
        {
            setPosTime = Time.realtimeSinceStartup;
            //单位为米
            f.Call(px, py, pz, data.dir);
            f.Dispose();
        }
        MsgUtil.callFunc("CheckEixt");
        MsgUtil.callFunc("CheckJump");
    }

    //移动到某个对象身边
    public Vector3 moveTo(ThingPlayer obj, ArriveActionVo actionVo = null)
    {
        // Uses the object's position at the time of the call; the object is not followed if it
        // moves later.
        return moveTo(obj.currentPoint, actionVo);
    }

    //移动到某一点，target为投射到平面上的点[cm,[x,z]]
    public Vector3 moveTo(Vector3 target, ArriveActionVo actionVo = null)
    {
        // A jump in progress refuses new targets outright, while a merely blocked move stores the
        // target in delayMoveTarget, which frameScript replays once moving is allowed again.
        if (ac.isDoingAction(ActionState.JUMP))
        {
            return Vector3.zero;
        }

        if (!anData.getBuffCanDo(BuffManager.BUFF_MOVE))
        {
            return Vector3.zero;
        }
        // Only one delayed target is kept, so a later blocked call replaces an earlier one. The
        // target is returned as if it had been accepted.
        if (!ac.getCanDoAction(MoveAction.MOVE))
        {
            delayMoveTarget = new DelayMoveTarget();
            delayMoveTarget.targetPos = target;
            delayMoveTarget.aav = actionVo;
            return target;
        }
        //对寻路系统做一个查看测试
        LuaTable table = LuaManager.getInstance().getTable("DataCenter");
        bool test = (table["moveTest"] != null && (bool)table["moveTest"]);
        table.Dispose();
        if (test)
        {
            BlockPlayerMove bp = new BlockPlayerMove();
            bp.pointArr = new List<Vector3>();
            bp.pointArr.Add(target);
            //发送测试路径
            MsgUtil.callFunc("PLAYER_TEST_MOVE", bp);
            return target;
        }
        else
        {
            //如果目标点存在多边形上，则直接移动
            CrossPlaneData tData = Scene3DControl.getInstance().getRoundCellByPos(target);
            Cell tCell = null;
            //判断目标点是否落在可移动的三角面上,没落下去的，射线方式查找最后达到的三角形
            if (tData == null)
            {
                Vector3 v = target - currentPoint;
                v.Normalize();
                List<CrossLinePoint> pointList = Scene3DControl.getInstance().getRayPointList(currentPoint, v);
                if (pointList == null || pointList.Count <= 1)
                {
                    return Vector3.zero;
                }
                CrossPlaneData endCPData = Scene3DControl.getInstance().getRoundCellByPos(pointList[pointList.Count - 1].p);
                if (endCPData == null)
                {
                    return Vector3.zero;
                }
                target = endCPData.foundPos;
                tCell = endCPData.cell;
            }
            else
            {
                tCell = tData.cell;
            }
            if (tCell == null)
            {
                return Vector3.zero;
            }
            //获取主角现有的坐标对应的三角形
            Vector3 curPos = currentPoint;
            CrossPlaneData data = Scene3DControl.getInstance().getRoundCellByPos(curPos);
            if (data == null)
            {
                return Vector3.zero;
            }
            //获取MapDivider是否分割成功，不要用在寻路上的判断，不应该写如此繁重的逻辑
            //start
            List<LinkStruct> list = MapDivider.instance.findPath(data.cell.areaId, tCell.areaId);
            if (list == null || list.Count == 0)
            {
                return doMove(target, actionVo);
            }
            ArriveActionVo lastAct = null;
            float returnX = 0;
            float returnY = 0;
            float returnZ = 0;
            //根据数据创建动作对象
            MoveArriveAction ma = null;
            // The chain is built backwards. With links L0 and L1, i = 1 gives Jump1 → Move(target)
            // → actionVo, and i = 0 gives Jump0 → Move(L1's start) → Jump1. The method then walks
            // to L0's start with Jump0 as the action, so the role walks, jumps, walks, jumps,
            // walks and runs actionVo.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                LinkStruct ls = list[i];
                JumpPoint jp = MapDivider.instance.getJumpPointData(ls.jumpPointKey);
                JumpArriveAction aa = null;
                aa = new JumpArriveAction(new Vector3(jp.targetX, jp.targetY, jp.targetZ), jp.id);
                aa.range = jp.r;
                if (i == list.Count - 1)
                {
                    ma = new MoveArriveAction(target.x, target.y, target.z);
                    ma.next = actionVo;
                }
                else if(lastAct!=null)
                {
                    LinkStruct nextLs = list[i + 1];
                    JumpPoint nextJp = MapDivider.instance.getJumpPointData(nextLs.jumpPointKey);
                    ma = new MoveArriveAction(nextJp.posX,nextJp.posY,nextJp.posZ);
                    ma.next = lastAct;
                    lastAct = null;
                }

                aa.next = ma;
                //有分点
                if(jp.midPoints!=null&&jp.midPoints.Count>0)
                {
                    // Mid points are wrapped backwards in front of the jump, so they run in list
                    // order before the jump's own target.
                    JumpArriveAction nextAction = aa;
                    for (int j = jp.midPoints.Count - 1; j >= 0; j--)
                    {
                        nextAction = new JumpArriveAction(jp.midPoints[j], 0, nextAction, false, true);
                    }
                    if(nextAction != null) aa = nextAction;
                }
                //最后一个点
                if (i == 0)
                {
                    returnX = jp.posX;
                    returnY = jp.posY;
                    returnZ = jp.posZ;
                }
                lastAct = aa;
            }
            return doMove(new Vector3(returnX, returnY, returnZ), lastAct);
            //end
        }
    }

    //根据地图分割数据进行寻路
    //ve3:三角面的坐标[cm,[x,y,z]]
    private Vector3 doMove(Vector3 t, ArriveActionVo actionVo = null)
    {
        // A target closer than 12 units is treated as already reached: the action is run at once
        // and no path is built.
        if (Vector3.Distance(currentPoint, t) < 12)
        {
            _actionVo = actionVo;
            arriveTarget();
            return t;
        }
        List<Vector3> list = null;

        //如果角色正在移动中;
        if (_lastSendPoints.Count > 0)
        {
            Vector3 dir1 = t - currentPoint;
            dir1.y = 0;
            dir1.Normalize();
            Vector3 dir2 = _lastSendPoints[_lastSendPoints.Count - 1] - currentPoint;
            dir2.y = 0;
            dir2.Normalize();
            float dot1 = Vector3.Dot(dir1, dir2);
            //如果方向跟之前差别较大，则从已发送路径的终点继续寻路，鼠标左键连点用
            if (dot1 < 0.5f)
            {
                List<Vector3> listdata2 = Scene3DControl.getInstance().findPath(_lastSendPoints[_lastSendPoints.Count - 1],t);
                int i = 0;
                list = new List<Vector3>();
                for (i = 0; i < _lastSendPoints.Count;i++ )
                {
                    list.Add(_lastSendPoints[i]);
                }
                if (listdata2 != null)
                {
                    for(i=0; i<listdata2.Count; i++)
                    {
                        list.Add(listdata2[i]);
                    }
                }
                else
                {
                    return Vector3.zero;
                }
            }
        }
        if (list == null)
        {
            list = Scene3DControl.getInstance().findPath(currentPoint, t);
        }

        if (list != null && list.Count > 1)
        {
            _actionVo = actionVo;
            // The first path point is dropped, as it is the start of the search, and walking gets
            // the rest. A path of fewer than two points fails.
            list.RemoveAt(0);
            walking(list);
            return t;
        }
        return Vector3.zero;
    }

    protected override void PlayDeadEffect(bool showRelive = true)
    {
        base.PlayDeadEffect(showRelive);
        // The revive window opens only when the map's noRelive is not 1 and showRelive is true.
        // Stopping with the stop time stamped then locks the joystick for one second.
        ac.disableActionState(ActionState.SETACT);

        MapConfigData mapData = MapConfigData.getConfigData(PlayerData.getInstance().data.scene_id);
        if (!(mapData.noRelive == 1 || (!showRelive)))
        {
            LuaFunction f = LuaManager.getInstance().getFuntion("c_showReviveWindow");
            if (f != null)
            {
                f.Call();
                f.Dispose();
            }
        }

        //清除路径
        stopMove(true, true);
        clearAction(false);
    }


    protected override void animalMove(float deltaTime = 0)
    {
        base.animalMove(deltaTime);
        //看一下是否是makeUpToAct8中断状态
        if (curAction == Model_actName.STAND && ac.isDoingAction(ActionState.KONGJU))
        {
            ac.disableActionState(ActionState.KONGJU);
            //取得当前角色的地图格子
            CrossPlaneData curCpd = Scene3DControl.getInstance().getCellByPos(currentPoint);
            CrossPlaneData randCpd = null;
            int count = 0;
            while(true)
            {
                Vector3 tempPos = new Vector3(kongJuStartPos.x + UnityEngine.Random.Range(-200, 200), kongJuStartPos.y, kongJuStartPos.z + UnityEngine.Random.Range(-200, 200));
                // In the role's own area; in any area (-1) while the role stands on no cell.
                randCpd = Scene3DControl.getInstance().getCellByPos(tempPos, 100, curCpd != null ? curCpd.cell.areaId : -1);
                count++;
                if (randCpd != null || count > 100)
                {
                    break;
                }
            }
            if (randCpd != null)
            {
                moveTo(randCpd.pos);
            }
            ac.setActionState(ActionState.KONGJU, false, false, false, false, true, false, true, -1f);
        }
        //移动中按时间间隔发送路径
        if (ac.isDoingAction(0))
        {
            //计算路线信息
            float nowTime = Time.realtimeSinceStartup;
            if (nowTime - _lastSendPathTime >= SEND_PATH_INTERVAL)
            {
                _lastSendPathTime = nowTime;

                float moveLen = anData.actSpeed * SEND_PATH_LEN;

                //设置路线路径信息
                BlockPlayerMove bm = getPathByLen(moveLen);

                //将真正发送给服务器的路径点保留
                _lastSendPoints.Clear();
                for (int i = 0; i < bm.pointArr.Count; i++)
                {
                    _lastSendPoints.Add(bm.pointArr[i]);
                }

                MsgUtil.callFunc("PLAYER_MOVE", bm);
            }
            //这里判断当前是否需要开启摄像机跟随
            CamFollowBackManager.getInstance().onCheckStartCamMove();
        }
    }

    protected override void animalMoveToPoint(Vector3 t)
    {
        // Each walking step is checked against map walls. A crossing snaps the role to the
        // crossing cell, or keeps it in place, and then stops it at once. Without a crossing, only
        // the height is taken from the ground cell.
        WallCrossPoint wp = checkCrossWall(currentPoint, t);
        bool cWall = false;
        if (wp.cWall)
        {
            CrossPlaneData rp = Scene3DControl.getInstance().getCellByPos(wp.wallPoint);
            if (rp == null)
                t.Set(currentPoint.x, currentPoint.y, currentPoint.z);
            else
                t.Set(rp.pos.x, rp.pos.y, rp.pos.z);
            cWall = true;
        }
        else
        {
            CrossPlaneData rp = Scene3DControl.getInstance().getRoundCellByPos(t);
            if (rp != null)
                t.y = rp.foundPos.y;
        }
        setPosPoint(t.x, t.y, t.z);
        if (cWall)
        {
            stopMove(true, true);
        }
    }

    //客户端sendPathLen秒移动距离,预测的数据值
    protected BlockPlayerMove getPathByLen(float moveLen)
    {
        // Consumes moveLen along walkingPath from index 0. For example, starting at (0,0) with
        // path points (30,40) and (30,100) and moveLen 90: the first segment of 50 adds (30,40)
        // and leaves 40, and the next segment of 60 adds the point 40 along it, (30,80). isEnd is
        // set when arrival range is met or the path runs out.
        BlockPlayerMove result = new BlockPlayerMove();
        result.isEnd = false;
        List<Vector3> list = result.pointArr = new List<Vector3>();
        Vector3 cur = new Vector3(_currentPoint.x, _currentPoint.y, _currentPoint.z);
        int index = 0;
        while (moveLen>0)
        {
            Vector3 targetP = walkingPath[index];
            Vector3 dir2 = targetP - cur;
            dir2.y = 0;
            float len2 = (float)Math.Sqrt(dir2.x * dir2.x + dir2.z * dir2.z);
            if (checkArriveTarget(walkingPath, cur, index))
            {
                result.isEnd = true;
                break;
            }
            if (len2 >= moveLen)
            {
                // dir2.y was zeroed, so the interpolated point keeps the height of cur.
                dir2 *= moveLen / len2;
                Vector3 m = new Vector3(cur.x + dir2.x, cur.y + dir2.y, cur.z + dir2.z);
                list.Add(m);
                result.lsatX = m.x;
                result.lsatY = m.y;
                result.lsatZ = m.z;
                break;
            }
            else
            {
                moveLen -= len2;
                list.Add(targetP);
                cur.Set(targetP.x, targetP.y, targetP.z);
                result.lsatX = targetP.x;
                result.lsatY = targetP.y;
                result.lsatZ = targetP.z;
                index++;
                if (walkingPath.Count == index)
                {
                    result.isEnd = true;
                    break;
                }
            }
        }
        return result;
    }

    protected override void arriveTarget()
    {
        // _actionVo is detached before exce, so an action that sets up a new move keeps its new
        // chain instead of having it wiped here. With no action, "MOVE_END" is raised.
        _lastSendPoints.Clear();
        ArriveActionVo _ac = _actionVo;
        _actionVo = null;
        if (_ac != null)
        {
            _ac.exce(this);
        }
        else
        {
            MsgUtil.callFunc("MOVE_END");
        }
    }

    //清除寻路动作
    public void clearAction(bool notJump = false)
    {
        // false drops the whole chain. true keeps a leading run of jump actions and cuts the chain
        // at the first non-jump link, so Jump→Jump→Move→Jump becomes Jump→Jump. A chain that does
        // not start with a jump is dropped.
        fightControl.forceClearNextSkill();
        if (!notJump)
        {
            _actionVo = null;
        }
        else
        {
            if (_actionVo != null)
            {
                if (_actionVo is JumpArriveAction)
                {
                    ArriveActionVo _next = _actionVo;
                    while (_next.next != null)
                    {
                        if (_next.next is JumpArriveAction)
                        {
                            _next = _next.next;
                        }
                        else
                        {
                            _next.next = null;
                            break;
                        }
                    }
                }
                else
                {
                    _actionVo = null;
                }
            }
        }
    }

    /** 检查是否到达目标 */
    protected override bool checkArriveTarget(List<Vector3> arr, Vector3 checkPoint, int index)
    {
        // With no pending action the walk never ends early. Otherwise the role has arrived when it
        // is within the action's range of the final point on x-z and the straight line from there
        // to the role is walkable.
        if (_actionVo == null)
        {
            return false;
        }
        float range = _actionVo.range;
        float dis = UnityEngine.Vector2.Distance
            (new Vector2(checkPoint.x, checkPoint.z),
                new Vector2(arr[arr.Count-1].x, arr[arr.Count-1].z));
        if (dis > range)
        {
            return false;
        }
        //当寻路路线上有跳跃并且当前点与最后点有障碍，则最后一个路径范围以内的点也不算到达路径中。
        //减少比较运算
        if(Scene3DControl.getInstance().CanWalkThePath(arr[arr.Count-1],_currentPoint)== false)
        {
            return false;
        }
        return true;
    }

    private bool isMoveLimit()
    {
        // A zero stopMoveTime disables the limit; any other value blocks movement for 2 s after
        // it.
        if (stopMoveTime == 0)
            return false;
        return (Time.realtimeSinceStartup - stopMoveTime) < 2f;
    }

    public void rushTo(Vector3 target, int cellIndex, ArriveActionVo actionVo = null, bool showEffect = false)
    {
        //强制取消移动状态
        usData.curState.setState(State.BOJI);
        setState(usData.curState, false);
        _actionVo = actionVo;
        Proto10400117 pm = new Proto10400117();
        pm.target_id = _data.roleId;
        pm.pixel_x = (int)target.x;
        pm.pixel_y = (int)target.y;
        pm.pixel_z = (int)target.z;
        pm.attack_id = PlayerData.getInstance().data.roleId;
        pm.skill_id = fightControl.curSkill;
        pm.dart_type = 1;
        pm.index = cellIndex;
        Connection c = ConnectionManager.getInstace().getConnection(1);
        c.sendMsg<Proto10400117>(pm);
        Rush(target, Model_actName.ROLLATK2, true, showEffect);
        stopMoveSound();
    }

    /// <summary>
    /// 角色跳跃函数
    /// </summary>
    /// <param name="jumpPoint"> 跳跃目标点，去掉Y </param>
    /// <param name="index"> 跳跃目标点格子索引 </param>
    /// <param name="action"> 跳跃点上执行的动作 </param>
    /// <param name="actionVo"> 跳跃点之后执行的动作队列 </param>
    /// <param name="sendServer"> 是否向服务器发送跳跃请求 </param>
    /// <param name="jumpSpeed"> 跳跃速度 </param>
    /// <param name="jumpAcc"> 跳跃加速度 </param>
    /// <param name="fromJumpPoint"> 是否是跳点执行的玩家跳跃 </param>
    public void roleJumpTo(Vector3 jumpPoint, int index, int action = -1, ArriveActionVo actionVo = null, bool sendServer = true, int jumpSpeed = 400, int jumpAcc = 1100, bool fromJumpPoint = false)
    {
        // The chain is stored before the jump so that OnCompleteJumping can run it. The cell index
        // is filled only when the truncated point lies on a cell; otherwise the field keeps its
        // default.
        _actionVo = actionVo;
        if (sendServer)
        {
            Proto10400113 p = new Proto10400113();
            p.action_type = 1;
            p.pixel_x = (int) jumpPoint.x;
            p.pixel_y = (int) jumpPoint.y;
            p.pixel_z = (int) jumpPoint.z;
            CrossPlaneData cell = Scene3DControl.getInstance().getRoundCellByPos(p.pixel_x, p.pixel_y, p.pixel_z);
            if (cell != null)
            {
                p.cell_index = cell.cell.index;
            }
            MsgUtil.callFunc("PLAYER_MAP_JUMP", p);
        }
        jumpTo(jumpPoint, jumpSpeed, jumpAcc, action, false, fromJumpPoint);
    }

    public override void jumpTo(Vector3 jumpPoint, float jumpSpeed = 600, float jumpAcc = 700,int action = -1, bool stillJump = false, bool fromJumpPoint = false, bool toLand = true, int jumpEndAct = 0)
    {
        base.jumpTo(jumpPoint, jumpSpeed, jumpAcc, action,stillJump,fromJumpPoint, toLand, jumpEndAct);
        AudioManager.play("yidong_2");
        stopMoveSound();
    }

    public Vector3 getJumpTargetPoint(float rang = 8)
    {
        // Probes straight ahead from rang down in 0.5 steps while the distance is above 0.5; with
        // 8 that is 8, 7.5, … 1.0, fifteen probes. The first on-mesh probe wins. If it is in
        // another area, the point at 70% of that distance is used instead when it is in the role's
        // own area.
        double rotate1 = direction * Math.PI / 180;
        float cosValue = (float)Math.Cos(rotate1);
        float sindValue = (float)Math.Sin(rotate1);
        Vector3 v = new Vector3();
        float MIN_DIST = 0.5f;
        float dis = rang;
        CrossPlaneData _cell = Scene3DControl.getInstance().getRoundCellByPos(currentPoint);
        int _areaId = -1;
        if(_cell!=null)
            _areaId = _cell.cell.areaId;
        while (dis > MIN_DIST)
        {
            float moveX = dis * cosValue;
            float moveZ = dis * sindValue;
            v.Set(currentPoint.x + moveX,currentPoint.y, currentPoint.z + moveZ);
            CrossPlaneData cell = Scene3DControl.getInstance().getRoundCellByPos(v);
            if (cell != null)
            {
                if (cell.cell.areaId != _areaId && _areaId != -1)
                {
                    Vector3 _mid = new Vector3(currentPoint.x + dis * 0.7f * cosValue, currentPoint.y, currentPoint.z + dis * 0.7f * sindValue);
                    CrossPlaneData _midcell = Scene3DControl.getInstance().getRoundCellByPos(_mid);
                    if (_midcell != null && _midcell.cell.areaId == _areaId)
                    {
                        Vector3 _track = checkJumpPoint(_midcell.pos);
                        // The point is scaled by 0.01 for MapUtil.GetGroundY, and the returned
                        // height is scaled back by 100.
                        _track.y = MapUtil.GetGroundY(_track * 0.01f, 0, 10000, 5) * 100;
                        return _track;
                    }
                }
                Vector3 tObj = checkJumpPoint(cell.pos);
                tObj.y = MapUtil.GetGroundY(tObj * 0.01f, 0, 10000, 5) * 100;
                return tObj;
            }
            dis -= MIN_DIST;
        }
        // When no probe hits the mesh, the role's own cell position, wall-checked but with no
        // ground lookup, is used; with no cell, the current point is used.
        if (_cell != null)
        {
            Vector3 tObj2 = _cell.pos;
            return checkJumpPoint(tObj2);
        }
        return currentPoint;

    }

    private Vector3 checkJumpPoint(Vector3 v)
    {
        // A crossed wall replaces v with the cell at the crossing point, or with the current point
        // when that lookup fails.
        WallCrossPoint wp = checkCrossWall(currentPoint, v);
        if (wp.cWall)
        {
            CrossPlaneData rp = Scene3DControl.getInstance().getRoundCellByPos(wp.wallPoint);
            if (rp == null)
                v.Set(currentPoint.x, currentPoint.y, currentPoint.z);
            else
                v.Set(rp.pos.x, rp.pos.y, rp.pos.z);
        }
        return v;
    }

    //发送路径上面的当前点
    public void sendCurPointToServer(Vector3 p, bool isEnd)
    {
        float nowTime = Time.realtimeSinceStartup;
        // Sends a single point, throttled by SEND_PATH_LEN unless isEnd is true, in which case it
        // is always sent.
        if (nowTime - _lastSendPathTime >= SEND_PATH_LEN || isEnd)
        {
            _lastSendPathTime = nowTime;
            BlockPlayerMove bm = new BlockPlayerMove();
            bm.isEnd = isEnd;
            bm.pointArr = new List<Vector3>();
            bm.pointArr.Add(p);
            MsgUtil.callFunc("PLAYER_MOVE", bm);
        }
    }

    private void stopMoveSound()
    {
        // Stops each movement sound the role plays; lastMoveSoundStr is then reset.
        AudioManager.stop(3, "yidong_1", false);
        AudioManager.stop(3, "yidong_4", false);
        AudioManager.stop(3, "yidong_3", false);
        AudioManager.stop(3, "dongzuo_youyong", false);
        lastMoveSoundStr = null;
    }

    public override void walking(List<Vector3> paths)
    {
        // Starts the camera follow check after the base walk begins.
        base.walking(paths);
        CamFollowBackManager.getInstance().checkStartMove(true);
    }

    public override void stopMove(bool isNow, bool resetStopTime = true)
    {
        // An immediate stop stamps the stop time (unless told not to) and forgets the sent points,
        // so the role stops here.
        if (isNow)
        {
            if (resetStopTime)
            {
                _lastStopTime = Time.realtimeSinceStartup;
            }
            _lastSendPoints.Clear();
        }

        if (_lastSendPoints.Count == 0)
        {
            base.stopMove(isNow, true);
        }
        else
        {
            Vector3 lastP = _lastSendPoints[_lastSendPoints.Count-1];
            float distLast = UnityEngine.Vector2.Distance(new Vector2(lastP.x, lastP.z), new Vector2(currentPoint.x, currentPoint.z));
            // Without an immediate stop, the role stops only if it is within 5 units of the last
            // sent point; otherwise walkingPath is replaced by the sent points, so it walks on to
            // where the server was told it would be.
            if (distLast < 5)
            {
                base.stopMove(isNow, true);
            }
            else
            {
                walkingPath.Clear();
                for (int i = 0; i < _lastSendPoints.Count; i++)
                {
                    walkingPath.Add(_lastSendPoints[i]);
                }
            }
        }
        //移动完成后移除任务追踪寻路状态标志
        clearCurTaskIdRecord();
        //停止移动时，如果还在开启摄像机跟随，则关闭摄像机跟随
        CamFollowBackManager.getInstance().checkStartMove(false);

        stopMoveSound();
    }

    private void clearCurTaskIdRecord()
    {
        // The Lua function is fetched by name on each call and disposed after use; when it is
        // missing, nothing happens.
        LuaFunction f = LuaManager.getInstance().getFuntion("c_clearExcutingTaskId");
        if (f != null)
        {
            f.Call();
            f.Dispose();
        }
    }

    public void startCollect(long targetId)
    {
        // A repeated request for the target already stored in collectId is ignored. Ids that do
        // not resolve to an AnimalPlayer do nothing.
        if(targetId.Equals(PlayerData.getInstance().collectId))
            return;
        AnimalPlayer a = ThingUtil.instance.getThingById(targetId) as AnimalPlayer;
        if (a != null)
        {
            MonsterData mdata = a.data as MonsterData;
            if (mdata.canNotBeCollected)
            {
                return;
            }
            //对战斗中做判断

            LuaFunction lc = LuaManager.getInstance().getFuntion("c_checkCanCollectTarget");
            if (lc != null)
            {
                string ret = lc.Invoke<string, string,string>(targetId.ToString(), mdata.objId.ToString());
                // A non-empty string from Lua is a reason to refuse, shown to the player.
                if (ret != null && ret.Length > 0)
                {
                    OperateAlert.show(ret);
                    lc.Dispose();
                    return;
                }
                lc.Dispose();
            }

            // collectId is set before the server replies, which blocks a second request for the
            // same target until cancelCollect resets it to 0.
            PlayerData.getInstance().collectId = targetId;
            Proto10400010 pm = new Proto10400010();
            pm.id = targetId;
            Connection c = ConnectionManager.getInstace().getConnection(1);
            c.sendMsg<Proto10400010>(pm);
        }
    }

    public void serverStartCollect(long targetId)
    {

        // Sets the collect state, forces the collect animation and opens the Lua collect window
        // for the target.
        ac.setActionState(ActionState.COLLECT, true, true);
        forceUpdate(Model_actName.COLLECT, false);
        MsgUtil.callFunc("WIN_SHOW_HIDE", WinParam.getWinParam("Lua_CollectWindow", BaseWinShowVo.SHOW, targetId));
    }

    public void onCancelCollect(object o)
    {
        //发送取消
        Connection c = ConnectionManager.getInstace().getConnection(1);
        // Only tells the server; the local state is reset separately by cancelCollect.
        BaseCmd pm = new BaseCmd(10400011);
        c.sendMsg<BaseCmd>(pm);
    }

    public void cancelCollect()
    {
        // Resetting collectId to 0 lets startCollect accept the same target again.
        PlayerData.getInstance().collectId = 0;
        cancelCollectState();
        MsgUtil.callFunc("WIN_SHOW_HIDE", WinParam.getWinParam("Lua_CollectWindow", BaseWinShowVo.HIDE));
    }

    public void onEndCollect(object o)
    {
        // The payload's string form must be a valid long, or long.Parse throws.
        long id = long.Parse(o.ToString());
        Proto10400003 pm = new Proto10400003();
        pm.goods_id = id;
        Connection c = ConnectionManager.getInstace().getConnection(1);
        c.sendMsg<Proto10400003>(pm);
    }

    /** 触地完成 */
    protected override void OnCompleteRushing()
    {
        // The rush flags are cleared before arriveTarget, so the next chained action starts from a
        // clean state.
        base.OnCompleteRushing();
        ac.disableActionState(ActionState.RUSH);
        ac.disableActionState(ActionState.JUMPATTACK);
        arriveTarget();
    }

    /** 触地完成 */
    public override void OnCompleteJumping()
    {
        // moveTo refuses new targets while JUMP is active, so the flag is cleared before
        // arriveTarget runs any chained action that goes through moveTo.
        base.OnCompleteJumping();
        ac.disableActionState(ActionState.JUMP);
        ac.disableActionState(ActionState.JUMPATTACK);
        fightControl.clearJumpCount();
        arriveTarget();
    }

    public bool roleCanMove()
    {
        return ac.getCanDoAction(MoveAction.MOVE);
    }

    private void resetRoleShader()
    {
        onShaderLoaded();
    }

    private void onShaderLoaded()
    {
        int i;
        // Only direct children of the avatar are changed. Unity's renderer.material gives each
        // renderer its own material instance, which gets the shader and a white colour.
        int len = _avatar.transform.childCount;
        for (i = 0; i < len; i++)
        {
            Transform tran = _avatar.transform.GetChild(i);
            SkinnedMeshRenderer mr = tran.GetComponent<SkinnedMeshRenderer>();
            if (mr != null)
            {
                mr.material.shader = ShaderMananger.getInstance().getShader("RoleShader_Hide");
                mr.material.color = UnityEngine.Color.white;
            }
        }
    }

    public override void startKongju(BuffVo buffVo)
    {
        // The role stops without dropping its sent path, and its current point is recorded as the
        // start around which animalMove later picks random points.
        base.startKongju(buffVo);
        //移动暂停
        stopMove(false);
        //act8起始位置
        Vector3 ct = currentPoint;
        kongJuStartPos.Set(ct.x, ct.y, ct.z);
        ac.setActionState(ActionState.KONGJU, false, false, false, false, true, false, true, -1f);
    }

    public override void stopKongju()
    {
        // The start position goes back to (-1, -1, -1), the value it had at construction.
        base.stopKongju();
        ac.disableActionState(ActionState.KONGJU);
        stopMove(false);
        kongJuStartPos.Set(-1, -1, -1);
    }

    public override void startBianXing(BuffVo buffVo)
    {
        base.startBianXing(buffVo);
        // Sets the MAKEUPTOACT9 state; stopBianXing clears it.
        ac.setActionState(ActionState.MAKEUPTOACT9, true, false, false, false, true, true, true);
    }

    public override void stopBianXing()
    {
        base.stopBianXing();
        ac.disableActionState(ActionState.MAKEUPTOACT9);
    }
    
    public ArriveActionVo actionVo
    {
        get { return _actionVo; }
    }

    /// <summary>
    /// Result of checkCrossWall. cWall stays false and wallPoint stays zero when no wall is crossed
    /// or the map has no walls.
    /// </summary>
    public struct WallCrossPoint
    {
        public bool cWall;
        public Vector3 wallPoint;
    }

    public WallCrossPoint checkCrossWall(Vector3 sp, Vector3 ep)
    {
        // Tests the segment from sp to ep against every wall that the role's data does not mark as
        // cleared, and keeps the crossing nearest to sp; for example, crossings at distances 30
        // and 12 give the one at 12. A missing map config returns no crossing.
        MapConfigData mapConfig = MapConfigData.getConfigData(PlayerData.getInstance().data.scene_id);
        WallCrossPoint point = new WallCrossPoint();
        RoleData mRole = PlayerData.getInstance().data;
        //是否有地图墙
        if (mapConfig != null && mapConfig.wallList.Count > 0)
        {
            float pdis = float.MaxValue;
            bool pc = false;
            Vector3 pp = new Vector3();
            for (int i = 0; i < mapConfig.wallList.Count; i++)
            {
                //记录墙是否已经被清除
                if (mRole.isWallClear(mapConfig.wallList[i].roleId))
                {
                    continue;
                }
                Vector3 v = new Vector3();
                bool c = mapConfig.wallList[i].lineCrossWall(sp, ep, ref v);
                if (c)
                {
                    float dis = Vector3.Distance(sp, v);
                    if (dis < pdis)
                    {
                        pc = true;
                        pdis = dis;
                        pp = v;
                    }
                }
            }
            point.cWall = pc;
            point.wallPoint = pp;
        }
        return point;
    }
}
