/*
 * Exercises the create-role scene controller and model singletons in the test host. It covers
 * loading the chuangjue scene with its effects and music, and with xj_lianyi when the shuidi flag
 * is set. It also covers per-class model loading, rotation locked during the intro, visibility and
 * teardown. The constructor boots the host and destroys both singletons, so each test starts with
 * no scene and no model. Load errors come from pointing streamingAssetsPath at an empty or partial
 * temporary folder, which is restored before the asserts.
 */
using System.IO;
using com.game.module.Avatar;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[Collection("engine")]
public class CreateRoleTests
{
    static CreateRoleSceneController Scene => CreateRoleSceneController.getInstance();
    static CreateRoleModel Model => CreateRoleModel.getInstance();
    static bool Playing(string s) => AudioManager.playing.Contains(s);
    static bool Shown(string name) => GameObject.Find(name) != null;
    static void Wait(float s) => TestHost.Run(() => false, s);
    /// <summary>
    /// Asks for a 20 degree turn on every tick for up to 5 s; it becomes true once a turn is
    /// accepted, meaning the intro lock is gone.
    /// </summary>
    static bool Unlocks() => TestHost.Run(() => { Model.rotationModel(20); return Model.modellocalEulerAngles > 1; }, 5);
    static GameObject[] Roots => SceneManager.GetSceneByName("chuangjue").GetRootGameObjects();
    /// <summary>
    /// Action 2 on the last loading-screen window means it was closed.
    /// </summary>
    static bool LoadingClosed() => TestHost.Run(() => TestHost.wins.FindLast(w => w.type == "LoadingScreenWindow").action == 2);

    /// <summary>
    /// Asserts that the callback came within 10 s and returns the count, which callers expect to be
    /// 1.
    /// </summary>
    static int LoadScene(bool shuidi = false)
    {
        int calls = 0;
        Scene.LoadScene(() => calls++, shuidi);
        Assert.True(TestHost.Run(() => calls > 0, 10));
        return calls;
    }

    static void LoadModel(int type)
    {
        bool done = false;
        Model.loadModel(type, () => done = true);
        Assert.True(TestHost.Run(() => done, 5));
    }

    /// <summary>
    /// xUnit builds a new instance for each test, so this reset runs before every test.
    /// </summary>
    public CreateRoleTests()
    {
        TestHost.Boot();
        CreateRoleSceneController.DestoryCreateRoleScene();
        CreateRoleModel.DestoryCreateRoleModel();
    }

    [Fact]
    public void LoadScene_ActivatesSceneAfter2s_InstantiatesEffects_PlaysMusic_CallsBackOnce()
    {
        TestHost.wins.Clear();
        float start = Time.realtimeSinceStartup;
        int calls = 0;
        Scene.LoadScene(() => calls++);
        Assert.True(TestHost.Run(() => calls > 0, 10));
        // The scene becomes active only after at least 2 s of real time.
        Assert.True(Time.realtimeSinceStartup - start >= 2);
        Assert.Equal("chuangjue", SceneManager.GetActiveScene().name);
        Assert.True(Shown("cj_scene_efx_all"));
        Assert.False(Shown("xj_lianyi"));
        Assert.True(Playing("chuangjuebgm"));
        Assert.Contains(TestHost.wins, w => w.type == "LoadingScreenWindow" && w.data is LoadingScreenData);
        // The extra 0.2 s confirms that the callback does not fire a second time.
        Wait(0.2f);
        Assert.Equal(1, calls);
    }

    [Fact]
    public void LoadScene_WithShuidi_WaitsForIt()
    {
        bool had = false;
        Scene.LoadScene(() => had = Shown("xj_lianyi"), true);
        Assert.True(TestHost.Run(() => had, 10));
    }

    [Fact]
    public void LoadScene_ShuidiLoadError_HoldsTheCallback()
    {
        // The temp folder holds only chuangjue and cj_scene_efx_all, so the shuidi bundle
        // xj_lianyi fails to load.
        string res = Application.streamingAssetsPath, dir = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(dir + "/images/loading/res");
        foreach (string f in new[] { "chuangjue", "cj_scene_efx_all" })
            File.Copy(res + "/images/loading/res/" + f + ".unity3d", dir + "/images/loading/res/" + f + ".unity3d");
        Application.streamingAssetsPath = dir;
        bool called = false;
        Scene.LoadScene(() => called = true, true);
        // 2.5 s is past the 2 s activation: the scene still activates, but the callback is held
        // because shuidi failed.
        Wait(2.5f);
        Application.streamingAssetsPath = res;
        Assert.Equal("chuangjue", SceneManager.GetActiveScene().name);
        Assert.False(called);
    }

    [Fact]
    public void LoadScene_SceneLoadError_ClosesTheLoadingScreen_ThenTriesAgain()
    {
        string res = Application.streamingAssetsPath;
        // An empty temp folder makes every bundle fail to load.
        Application.streamingAssetsPath = Directory.CreateTempSubdirectory().FullName;
        TestHost.wins.Clear();
        Scene.LoadScene();
        bool closed = LoadingClosed();
        Application.streamingAssetsPath = res;
        Assert.True(closed);
        // Once the path is restored, a new load succeeds and calls back once.
        Assert.Equal(1, LoadScene());
    }

    [Fact]
    public void LoadScene_Repeat_LoadsShuidiWhenFirstAsked_ThenOnlyToggles()
    {
        LoadScene();
        bool done = false;
        // On a scene that is already loaded, asking with shuidi loads xj_lianyi first, so done is
        // still false right after the call.
        Scene.LoadScene(() => done = true, true);
        Assert.False(done);
        Assert.True(TestHost.Run(() => done && Shown("xj_lianyi"), 5));
        // Asking again without shuidi calls back once and hides xj_lianyi.
        Assert.Equal(1, LoadScene());
        Assert.False(Shown("xj_lianyi"));
    }

    [Fact]
    public void SceneSetVisible_TogglesRootsEffectsAndMusic_SetPosAndRotation_MovesRoots()
    {
        // A placement set before loading is not applied, since the roots are at zero after the
        // load; once the scene is loaded, the same call moves and turns the roots.
        Scene.setPosAndRotation(new Vector3(1, 2, 3), Vector3.zero);
        LoadScene();
        Assert.Equal(Vector3.zero, Roots[0].transform.localPosition);
        Scene.setPosAndRotation(new Vector3(1, 2, 3), new Vector3(0, 90, 0));
        Assert.Equal(new Vector3(1, 2, 3), Roots[0].transform.localPosition);
        Assert.Equal(90, Roots[0].transform.localEulerAngles.y, 3);
        // Hiding turns off the roots, the effects and the music together, and showing turns them
        // all back on.
        Scene.setVisible(false);
        Assert.False(Roots[0].activeSelf || Shown("cj_scene_efx_all") || Playing("chuangjuebgm"));
        Scene.setVisible(true);
        Assert.True(Roots[0].activeSelf && Shown("cj_scene_efx_all") && Playing("chuangjuebgm"));
    }

    [Fact]
    public void DestoryCreateRoleScene_UnloadsAndReturnsAll_AndCancelsAPendingLoad()
    {
        LoadScene(true);
        CreateRoleSceneController.DestoryCreateRoleScene();
        // Destroying unloads the scene and takes away the effects, xj_lianyi and the music.
        Assert.False(SceneManager.GetSceneByName("chuangjue").isLoaded);
        Assert.False(Shown("cj_scene_efx_all") || Shown("xj_lianyi") || Playing("chuangjuebgm"));
        bool called = false;
        Scene.LoadScene(() => called = true);
        // Destroying during a load cancels it: 2.5 s later, past the 2 s activation, there is no
        // callback and no effects.
        CreateRoleSceneController.DestoryCreateRoleScene();
        Wait(2.5f);
        Assert.False(called || Shown("cj_scene_efx_all"));
        // A fresh load still works after a cancelled one.
        Assert.Equal(1, LoadScene());
    }

    [Fact]
    public void LoadModel_ShowsTheLastAskedClass_OthersHiddenAndReset()
    {
        TestHost.wins.Clear();
        int calls = 0;
        Model.loadModel(2, () => calls++);
        // Two requests in a row share one counter, and only one callback fires; the loading screen
        // ends closed with action 2.
        Model.loadModel(3, () => calls++);
        Assert.True(TestHost.Run(() => calls > 0, 5));
        Wait(0.1f);
        Assert.Equal(1, calls);
        Assert.Equal(2, TestHost.wins.FindLast(w => w.type == "LoadingScreenWindow").action);
        // Class 3 shows Camera (3) and the qs and zs models but neither of the other cameras, and
        // only QS's effect is on.
        Assert.True(Shown("Camera (3)") && Shown("qs_Action") && Shown("zs_Action"));
        Assert.False(Shown("Camera (1)") || Shown("Camera (2)"));
        Assert.True(GameObject.Find("QS").transform.Find("effect").gameObject.activeSelf);
        Assert.False(GameObject.Find("FS").transform.Find("effect").gameObject.activeSelf);
        Assert.Null(GameObject.Find("Camera (3)").GetComponent<AudioListener>());
        // qs_Action's animator action is 1, while fs_Action's is reset to 0.
        Assert.Equal(1, GameObject.Find("qs_Action").GetComponent<Animator>().GetInteger("action"));
        Assert.Equal(0, GameObject.Find("fs_Action").GetComponent<Animator>().GetInteger("action"));
        Assert.True(Playing("chuangjue3"));
        LoadModel(1);
        // The music follows the class: chuangjue3 first, then chuangjue1 after loading class 1,
        // which shows Camera (2).
        Assert.True(Playing("chuangjue1") && !Playing("chuangjue3") && Shown("Camera (2)"));
    }

    [Fact]
    public void LoadModel_AfterALoadError_TriesAgain()
    {
        string res = Application.streamingAssetsPath;
        // An empty temp folder makes the model bundle fail to load.
        Application.streamingAssetsPath = Directory.CreateTempSubdirectory().FullName;
        bool called = false;
        TestHost.wins.Clear();
        Model.loadModel(1, () => called = true);
        bool closed = LoadingClosed(); // the error closes the loading screen
        Application.streamingAssetsPath = res;
        Assert.True(closed);
        Assert.False(called);
        LoadModel(1);
        Assert.True(Shown("zs_Action"));
    }

    [Fact]
    public void RotationModel_RefusedDuringIntro_TurnsAfterExitAnimation()
    {
        LoadModel(1);
        Model.rotationModel(45);
        // During the intro a turn is refused, so the angle stays 0.
        Assert.Equal(0, Model.modellocalEulerAngles, 3);
        float start = Time.realtimeSinceStartup;
        Assert.True(Unlocks());
        // The lock lifts only after the exit animation, at least 1.5 s in, and the accepted turn
        // gives exactly 20.
        Assert.Equal(20, Model.modellocalEulerAngles, 3);
        Assert.True(Time.realtimeSinceStartup - start >= 1.5f);
        // Loading another class restarts the intro and locks turning again.
        Model.loadModel(2);
        Model.rotationModel(30);
        Assert.Equal(0, Model.modellocalEulerAngles, 3);
    }

    [Fact]
    public void ModelSetVisible_HidesAllAndResetsUiRoot_ShowingShiftsIt()
    {
        LoadModel(2);
        Transform ui = ContainerUtil.getConainer("UI Root").transform;
        Model.setVisible(false);
        // Hiding moves UI Root back to zero, then hides the model and stops its music.
        Assert.Equal(Vector3.zero, ui.localPosition);
        Assert.False(Shown("ZS") || Playing("chuangjue2"));
        Wait(2.2f);
        LoadModel(2);
        // Showing class 2 again shifts UI Root to x = 10 and brings back Camera (1) and the
        // chuangjue2 music.
        Assert.Equal(10, ui.localPosition.x);
        Assert.True(Shown("Camera (1)") && Playing("chuangjue2"));
        Wait(0.1f);
        Model.rotationModel(20);
        Assert.Equal(0, Model.modellocalEulerAngles, 3); // the intro starts again on showing
        Assert.True(Unlocks());
    }

    [Fact]
    public void DestoryCreateRoleModel_ReturnsAndDestroys_ClearsEveryListener_CancelsAPendingLoad()
    {
        LoadModel(1);
        AnimationListener first = GameObject.Find("zs_Action").GetComponent<AnimationListener>();
        CreateRoleModel.DestoryCreateRoleModel();
        // Destroying clears onExitAnimation on the first model's listener, hides ZS and stops all
        // music.
        Assert.Null(first.onExitAnimation);
        Assert.False(Shown("ZS"));
        Assert.Empty(AudioManager.playing);
        bool called = false;
        Model.loadModel(1, () => called = true);
        // Destroying while a load is pending cancels its callback, and nothing is shown 0.5 s
        // later.
        CreateRoleModel.DestoryCreateRoleModel();
        Wait(0.5f);
        Assert.False(called || Shown("ZS"));
    }
}
