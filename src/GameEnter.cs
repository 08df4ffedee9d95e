using UnityEngine;

/// <summary>
/// Enters the game: starts the first config stage and ticks the frame timer every frame.
/// </summary>
public class GameEnter : MonoBehaviour
{
    void Start()
    {
        ThingUtil.instance.init();
        ConfigManager.getInstance().loadFirstFileList();
    }

    void Update()
    {
        FrameTimerManager.getInstance().onEnterFrame();
        ThingUtil.instance.frameScript(Time.deltaTime);
        EffectManager.getInstance().onEnterFrame();
    }
}
