/*
 * Moves a thing each frame. After the base step, a timed action from setAction falls back to its
 * end action, then either a flight toward a point (jump or rush) or a walk along walkingPath
 * advances, never both in one frame. Walks, jumps and rushes each keep an ActionControl state: 0
 * while walking, JUMP or RUSH in the air, and 13 after landing on a target. Jumps and rushes end
 * any walk first. Subclasses hook in through checkArriveTarget, arriveTarget, animalMoveToPoint
 * and the completion callbacks.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A moving thing: action states, walking along a path each frame at actSpeed, jumps (vertical speed and
/// gravity in pixel units; in the air 2 * speed / gravity seconds), rush, the current action, buffs, death.
/// </summary>
public class AnimalPlayer : ThingPlayer
{
    private const float RUSH_SPEED = 2000; // pixel units a second

    public ActionControl ac = new ActionControl();
    public int curAction;
    public string curActionName;
    /// <summary>
    /// Points still to reach, nearest first; animalMove drops each one as it is reached.
    /// </summary>
    protected List<Vector3> walkingPath = new List<Vector3>();

    /// <summary>
    /// 0 when no timed action is pending, else the realtime second at which frameScript swaps in
    /// endAct.
    /// </summary>
    private float actEndTime;
    private int endAct;
    private string endActionName;

    // a jump or rush in the air: 0 none, 1 jump, 2 rush
    private int flying;
    private Vector3 flyFrom, flyTo;
    /// <summary>
    /// Seconds elapsed and in total, then the start vertical speed and gravity of the arc.
    /// </summary>
    private float flyT, flyTime, flySpeed, flyAcc;
    private bool flyLand;
    private int flyEndAct;
    /// <summary>
    /// Set only by the Transform overload of jumpTo; on landing the thing is parented to it.
    /// </summary>
    private Transform jumpTarget;
    private int jumpDir;
    private Vector3 jumpPos;
    private Quaternion jumpRot;

    public AnimalPlayer(GameObject p = null) : base(p)
    {
    }

    public AnimalData anData
    {
        get { return _data as AnimalData; }
    }

    public override void frameScript(float deltaTime = 0)
    {
        base.frameScript(deltaTime);
        if (actEndTime > 0 && Time.realtimeSinceStartup >= actEndTime)
        {
            actEndTime = 0;
            curAction = endAct;
            curActionName = endActionName;
        }
        // A flight takes the frame instead of walking, so a path given during a flight is kept
        // until landing.
        if (flying != 0) fly(deltaTime);
        else animalMove(deltaTime);
    }

    public override void loadBodyComplete(LoadRequest lr, object obj)
    {
        base.loadBodyComplete(lr, obj);
        // a new model of a dead thing stands
        if (curAction == Model_actName.DEAD) forceUpdate(Model_actName.STAND, false);
    }

    public void forceUpdate(int act, bool b, int c = -1)
    {
        curAction = act;
    }

    // Plays action for actTime ms, then endAct.
    public void setAction(int action, string actionName, int actTime, int endAct, string endActionName)
    {
        curAction = action;
        curActionName = actionName;
        // Example: actTime 500 ends 0.5 s from now; a later setAction replaces the pending end.
        actEndTime = Time.realtimeSinceStartup + actTime * 0.001f;
        this.endAct = endAct;
        this.endActionName = endActionName;
    }

    public void faceTarget(Vector3 p, bool b)
    {
        direction = dalvanex.util.MathUtil.getDirectionByPoint(_currentPoint, p);
    }

    // Walks along paths (without the start point); action state 0 while walking.
    public virtual void walking(List<Vector3> paths)
    {
        walkingPath.Clear();
        walkingPath.AddRange(paths);
        // State 0 forbids nothing and has no end time, so only endWalk ends the walk.
        ac.setActionState(0, true, true, true, true, true, true, true);
        // The run animation starts only if no active state forbids action 5.
        if (ac.getCanDoAction(5)) forceUpdate(Model_actName.RUN, false);
    }

    protected virtual void animalMove(float deltaTime = 0)
    {
        // One frame's distance, spent over as many points as it reaches: speed 300 and 0.1 s give
        // 30, so a point 20 away is reached and the other 10 go toward the next.
        float step = anData.actSpeed * deltaTime;
        while (ac.isDoingAction(0))
        {
            // Lets a subclass end the walk early; here it is always false.
            if (checkArriveTarget(walkingPath, _currentPoint, 0))
            {
                endWalk();
                arriveTarget();
                return;
            }
            Vector3 t = walkingPath[0];
            float dx = t.x - _currentPoint.x, dz = t.z - _currentPoint.z;
            // Distance over x/z only; y changes in proportion along the move.
            float len = Mathf.Sqrt(dx * dx + dz * dz);
            // Skipped when already on the point, where no direction can be taken.
            if (len > 0) faceTarget(t, false);
            if (len > step)
            {
                animalMoveToPoint(_currentPoint + (t - _currentPoint) * (step / len));
                return;
            }
            animalMoveToPoint(t);
            // An override of animalMoveToPoint may end the walk and empty the path, leaving no
            // point to remove.
            if (!ac.isDoingAction(0)) return;
            step -= len;
            walkingPath.RemoveAt(0);
            // The loop then stops, since endWalk disabled state 0.
            if (walkingPath.Count == 0)
            {
                endWalk();
                arriveTarget();
            }
        }
    }

    protected virtual void animalMoveToPoint(Vector3 t)
    {
        setPosPoint(t.x, t.y, t.z);
    }

    protected virtual bool checkArriveTarget(List<Vector3> arr, Vector3 checkPoint, int index)
    {
        return false;
    }

    protected virtual void arriveTarget()
    {
    }

    private void endWalk()
    {
        walkingPath.Clear();
        ac.disableActionState(0);
        // Only a running animation goes back to STAND; any other action is left alone.
        if (curAction == Model_actName.RUN) forceUpdate(Model_actName.STAND, false);
    }

    public virtual void stopMove(bool isNow, bool resetStopTime = true)
    {
        endWalk();
    }

    public virtual void jumpTo(Vector3 jumpPoint, float jumpSpeed = 600, float jumpAcc = 700, int action = -1, bool stillJump = false, bool fromJumpPoint = false, bool toLand = true, int jumpEndAct = 0)
    {
        endWalk();
        // Forbids every action with no end time; OnCompleteJumping or cancelJumpAndRushActions
        // clears it.
        ac.setActionState(ActionState.JUMP, false, false, false, false, false, false, false);
        if (action >= 0) forceUpdate(action, false);
        // Air time is the time the arc takes to return to its start height: with 600 and 700 it is
        // 2 * 600 / 700 ≈ 1.71 s, peaking ≈ 257 units up after ≈ 0.86 s.
        startFly(1, jumpPoint, 2 * jumpSpeed / jumpAcc, jumpSpeed, jumpAcc, toLand, jumpEndAct);
    }

    // Jumps onto target (offsetY above it) and stays there at the offset of setJumpOffset (action state 13).
    public void jumpTo(Transform target, float offsetY, float jumpSpeed, float jumpAcc, int action, bool stillJump, bool fromJumpPoint, bool toLand, int jumpEndAct)
    {
        // World position times 100 gives pixel units; toLand is false because the thing stays on
        // the target.
        jumpTo(target.position * 100 + new Vector3(0, offsetY, 0), jumpSpeed, jumpAcc, action, stillJump, fromJumpPoint, false, jumpEndAct);
        // Set after the call because startFly clears jumpTarget.
        jumpTarget = target;
    }

    /// <summary>
    /// The landing reads these values, so this must come before it.
    /// </summary>
    public void setJumpOffset(int dir, Vector3 pos, Quaternion rot)
    {
        jumpDir = dir;
        jumpPos = pos;
        jumpRot = rot;
    }

    public void Rush(Vector3 target, int act, bool b, bool showEffect)
    {
        endWalk();
        ac.setActionState(ActionState.RUSH, false, false, false, false, false, false, false);
        faceTarget(target, false);
        forceUpdate(act, false);
        Vector3 d = target - _currentPoint;
        // With no vertical speed or gravity the path is straight; 500 units of horizontal distance
        // take 0.25 s.
        startFly(2, target, Mathf.Sqrt(d.x * d.x + d.z * d.z) / RUSH_SPEED, 0, 0, true, Model_actName.STAND);
    }

    private void startFly(int kind, Vector3 to, float time, float speed, float acc, bool toLand, int endAct)
    {
        flying = kind;
        flyFrom = _currentPoint;
        flyTo = to;
        flyT = 0;
        flyTime = time;
        flySpeed = speed;
        flyAcc = acc;
        flyLand = toLand;
        flyEndAct = endAct;
        jumpTarget = null;
    }

    private void fly(float deltaTime)
    {
        flyT += deltaTime;
        if (flyT < flyTime)
        {
            // Only reached while flyT < flyTime, so a zero flyTime never divides and ends the
            // flight on its first frame.
            Vector3 p = flyFrom + (flyTo - flyFrom) * (flyT / flyTime);
            p.y += flySpeed * flyT - flyAcc * flyT * flyT / 2;
            placeAt(p);
            return;
        }
        // Kept before flying is cleared, to choose the callback below.
        int kind = flying;
        flying = 0;
        forceUpdate(flyEndAct, false);
        if (jumpTarget != null)
        {
            root.transform.parent = jumpTarget;
            root.transform.localPosition = jumpPos * 0.01f;
            root.transform.localRotation = jumpRot;
            _currDir = jumpDir;
            jumpTarget = null;
            // Keeps every action forbidden, with no end time, while the thing rides the target.
            ac.setActionState(13, false, false, false, false, false, false, false);
        }
        else
        {
            setPosPoint(flyTo.x, flyTo.y, flyTo.z, flyLand);
        }
        if (kind == 2) OnCompleteRushing();
        else OnCompleteJumping();
    }

    public virtual void cancelJumpAndRushActions()
    {
        // Stops at the last placed point; no landing step or completion callback runs.
        flying = 0;
        jumpTarget = null;
        ac.disableActionState(ActionState.JUMP);
        ac.disableActionState(ActionState.RUSH);
    }

    protected virtual void OnCompleteRushing()
    {
        ac.disableActionState(ActionState.RUSH);
    }

    public virtual void OnCompleteJumping()
    {
        ac.disableActionState(ActionState.JUMP);
    }

    protected virtual void PlayDeadEffect(bool showRelive = true)
    {
        forceUpdate(Model_actName.DEAD, false);
    }

    // Dies (the server's word in the game).
    public void die(bool showRelive = true)
    {
        PlayDeadEffect(showRelive);
    }

    public virtual void revive()
    {
        // loadBodyComplete then turns the DEAD action into STAND for the new model.
        clearRes();
        loadBody();
    }

    public virtual void startKongju(BuffVo buffVo)
    {
        anData.kongjuState = PlayerState.CAN_USE;
    }

    public virtual void stopKongju()
    {
        anData.kongjuState = 0;
    }

    public virtual void startBianXing(BuffVo buffVo)
    {
    }

    public virtual void stopBianXing()
    {
    }
}
