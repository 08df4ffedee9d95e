/*
 * Creates the scene's fixed containers, each registered by name in ContainerUtil, then initializes
 * the window manager.
 */
using UnityEngine;

/// <summary>
/// Builds the scene's containers at start.
/// </summary>
public class BuildSceneUtil
{
    public static void buildScene()
    {
        GameObject uiRoot = ContainerUtil.addContainer("UI Root", null);
        ContainerUtil.addContainer("uiContainer", uiRoot);
        ContainerUtil.addContainer("Thing", null);
        // camRoot2 is nested under camRoot, the object CamFollowBackManager moves.
        GameObject camRoot = ContainerUtil.addContainer("camRoot2", ContainerUtil.addContainer("camRoot", null));
        GameObject cam = ContainerUtil.addContainer("Main Camera", camRoot);
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        com.game.manager.WindowManager.getInstance().init();
    }
}
