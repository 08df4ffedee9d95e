using System.Collections.Generic;
using UnityEngine;

/// <summary>One cast: payload of PLAYER_ATTACK and the argument of UserPlayer.attack.</summary>
public class AttackVO
{
	public long attacker;
	public long target;
	public List<long> targets;
	public SkillListVO skillData;
	/// <summary>Facing in radians.</summary>
	public float angle;
	/// <summary>Target point in pixel units (cm).</summary>
	public Vector3 targetPoint;
}
