// Stand-in for Unity's Camera, CameraClearFlags and AudioListener (engine not available here).
namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public float depth;
        public float fieldOfView = 60;
        public float farClipPlane = 1000;
        public int cullingMask = -1;
        public RenderTexture targetTexture;

        // The first enabled, active camera tagged "MainCamera" or named "Main Camera".
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.all)
                {
                    if (!go.activeInHierarchy || (go.tag != "MainCamera" && go.name != "Main Camera")) continue;
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }
    }

    public class AudioListener : Behaviour { }
}
