// Stands in for NGUI's UIFont (a type only).
using UnityEngine;

public class UIFont : MonoBehaviour { }
