// Stands in for NGUI's UIPanel: stores its depth.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    public int depth;
}
