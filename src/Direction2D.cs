/*
 * Holds fixed rotations; ZERO is the identity, meaning no turn.
 */
using UnityEngine;

/// <summary>Fixed rotations.</summary>
public class Direction2D
{
	public static Quaternion ZERO { get { return Quaternion.identity; } }
}
