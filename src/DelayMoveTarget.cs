using UnityEngine;

/// <summary>A move put off while moving was not allowed.</summary>
public class DelayMoveTarget
{
    public Vector3 targetPos;
    public ArriveActionVo aav;
}
