/*
 * Keeps a jump target, cell index and flags from construction and hands them to the role's
 * roleJumpTo when the arrive action runs.
 */
using UnityEngine;

/// <summary>On arrival jumps to target (cell index id), then runs next on landing.</summary>
public class JumpArriveAction : ArriveActionVo
{
    private Vector3 target;
    private int id;
    private bool sendServer;
    private bool fromJumpPoint;

    public JumpArriveAction(Vector3 target, int id, ArriveActionVo next = null, bool sendServer = true, bool fromJumpPoint = true)
    {
        this.target = target;
        this.id = id;
        this.next = next;
        this.sendServer = sendServer;
        this.fromJumpPoint = fromJumpPoint;
    }

    public override void exce(RolePlayer p)
    {
        // Speed and acceleration come from the shared map jump settings in CommonConfig, so every
        // jump of this kind moves alike.
        p.roleJumpTo(target, id, -1, next, sendServer, CommonConfig.getMapJumpSpeed(), CommonConfig.getMapJumpAcc(), fromJumpPoint);
    }
}
