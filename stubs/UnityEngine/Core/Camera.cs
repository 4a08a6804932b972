// Stand-in for Unity's Camera and Screen: portrait 768x1136, orthographic size 5.68, so 100 pixels per world unit.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width
        {
            get { return 768; }
        }

        public static int height
        {
            get { return 1136; }
        }
    }

    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// Unity's default orthographic size is 5; this stub starts at 5.68 so that the fixed
        /// 1136-pixel screen height gives 1136 / (2 × 5.68) = 100 pixels per unit.
        /// </summary>
        public float orthographicSize = 5.68f;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;

        // The active, enabled camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (GameObject go in EngineHost.Live)
                {
                    if (go.tag == "MainCamera" && go.activeInHierarchy)
                    {
                        Camera cam = go.GetComponent<Camera>();
                        if (cam != null && cam.enabled)
                        {
                            return cam;
                        }
                    }
                }
                return null;
            }
        }

        float PixelsPerUnit
        {
            get { return Screen.height / (2f * orthographicSize); }
        }

        /// <summary>
        /// Both conversions here use only the camera's position and orthographic size, ignoring its
        /// rotation and any perspective setting, whereas Unity maps through the camera's full
        /// transform and projection.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            float k = PixelsPerUnit;
            return new Vector3((position.x - cam.x) * k + Screen.width / 2f, (position.y - cam.y) * k + Screen.height / 2f, position.z - cam.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            float k = PixelsPerUnit;
            return new Vector3((position.x - Screen.width / 2f) / k + cam.x, (position.y - Screen.height / 2f) / k + cam.y, position.z + cam.z);
        }
    }
}
