// Stand-in for Unity's Application, RuntimePlatform and Input (engine not available here).
namespace UnityEngine
{
    public enum RuntimePlatform { WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    // Set by the host (or a test).
    public static class Application
    {
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static string streamingAssetsPath { get; set; }
        public static string persistentDataPath { get; set; }
    }

    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
    }
}
