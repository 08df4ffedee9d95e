using System.Collections.Generic;
using UnityEngine;

/// <summary>A PLAYER_MOVE payload: path points (pixel units) and whether the walk ends there.</summary>
public class BlockPlayerMove
{
    public bool isEnd;
    public List<Vector3> pointArr { get; set; }
    public float lsatX, lsatY, lsatZ;
}
