using UnityEngine;

/// <summary>A JOYSTICK_MOVE payload: stick x and forward (pos.x, pos.y = world x, z) and the frame time.</summary>
public class JoystickData
{
    public Vector3 pos;
    public float deltaTime;
}
