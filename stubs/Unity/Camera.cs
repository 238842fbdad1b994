// Stand-in for Unity's Camera and Screen (UnityEngine), written for PeakSuite's callers.
namespace UnityEngine
{
    /// <summary>The screen size in pixels (1920x1080 until the host calls SetResolution).</summary>
    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    /// <summary>A pinhole camera at its transform, looking along its forward, fieldOfView vertical.</summary>
    public class Camera : Behaviour
    {
        private static Camera s_Main;

        public float fieldOfView { get; set; } = 60f;

        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;

        /// <summary>The camera the host set, else the first enabled camera tagged MainCamera on an active object.</summary>
        public static Camera main
        {
            get
            {
                if (s_Main != null) return s_Main;
                foreach (Camera c in FindObjectsByType<Camera>(FindObjectsSortMode.None))
                {
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                }
                return null;
            }
            set => s_Main = value;
        }

        private float FocalPixels => pixelHeight * 0.5f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        /// <summary>Pixels from the bottom-left; z is the distance along the camera's forward (&gt; 0 in front).</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float f = FocalPixels;
            return new Vector3(
                pixelWidth * 0.5f + local.x / local.z * f,
                pixelHeight * 0.5f + local.y / local.z * f,
                local.z);
        }

        /// <summary>The world ray through a screen point: from the camera's position outward.</summary>
        internal void ScreenRay(Vector2 screenPoint, out Vector3 origin, out Vector3 direction)
        {
            float f = FocalPixels;
            var local = new Vector3(screenPoint.x - pixelWidth * 0.5f, screenPoint.y - pixelHeight * 0.5f, f);
            origin = transform.position;
            direction = (transform.rotation * local).normalized;
        }
    }
}
