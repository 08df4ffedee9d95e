/*
摄像机震动效果控制类
*/

using LuaInterface;
using UnityEngine;

public class ShakeUtil  {

    /// <summary>
    /// Cached across shakes, so the container lookup only runs while it is still null.
    /// </summary>
    private static GameObject camera;
    private static Vector3 camPos = Vector3.zero;
    private static float gap = 5.0f;
    private static float shakeTime = 2.0f;
    private static float shakeStartTime = 2.0f;
    private static bool shakeSwitch = false;

    public static void beginShake(float time = 0.4f, float gapPos = 0.2f, float delay = 0.01f)
    {
        
        // A setting value of 1 turns the effect off, so the call returns before touching the
        // camera.
        if (PlayerData.getInstance().getSettingValue("IS_SHOCK") == 1)
            return;

        //找到摄像机
        if (camera == null)
        {
            camera = ContainerUtil.getConainer("camRoot2");
            if (camera == null)
            {
                camera = (Camera.main.gameObject);
            }
        }
        // Calling again mid-shake restarts the clock with the new amplitude and duration but,
        // because shakeSwitch is already set, registers no second timer.
        gap = gapPos;
        shakeTime = time;
        shakeStartTime = Time.realtimeSinceStartup;

        if (!shakeSwitch)
        {
            shakeSwitch = true;
            FrameTimerManager.getInstance().add("shake", 0.01f, onFrame,-1);
            onFrame(0);
        }
    }

    private static void onFrame(float f)
    {

        // Each tick picks x and z independently between -gap and gap and keeps y at 0; with gap
        // 0.2 the camera strays up to 0.2 units per axis from its local origin.
        float x = Random.Range(-gap, gap);
        float z = Random.Range(-gap, gap);
        camera.transform.localPosition = new Vector3(x, 0, z);
        if ((Time.realtimeSinceStartup - shakeStartTime) >= shakeTime)
        {
            endShake();
        }
    }

    public static void stopShake()
    {
        // endShake dereferences camera, so it is only reached once a camera has been found.
        if (camera != null)
        {
            endShake();
        }
    }

    public static void endShake()
    {
        if (shakeSwitch)
        {
            shakeSwitch = false;
            camera.transform.localPosition = Vector3.zero;
            FrameTimerManager.getInstance().removeCallback(onFrame);
        }
    }
}
