// Stand-in for Unity's Canvas, RenderMode, CanvasGroup and RectTransformUtility (UnityEngine), written for PeakSuite's callers.
using System;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    /// <summary>
    /// A root canvas in ScreenSpaceOverlay mode fits its RectTransform to the screen as Unity does:
    /// pivot at its centre, placed at (width/2, height/2), size = screen / scaleFactor, scale =
    /// scaleFactor. So its world space is screen pixels, (0,0) at the bottom-left. The fit is made
    /// when the Canvas is added and when renderMode or scaleFactor is set.
    /// </summary>
    public class Canvas : Behaviour
    {
        private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        private float m_ScaleFactor = 1f;

        public RenderMode renderMode
        {
            get => m_RenderMode;
            set { m_RenderMode = value; FitToScreen(); }
        }

        public Camera worldCamera { get; set; }

        public int sortingOrder { get; set; }

        public float scaleFactor
        {
            get => m_ScaleFactor;
            set { m_ScaleFactor = value; FitToScreen(); }
        }

        private bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>(true) == null;

        internal override void OnAttached() => FitToScreen();

        private void FitToScreen()
        {
            if (m_RenderMode != RenderMode.ScreenSpaceOverlay || !isRootCanvas || !(transform is RectTransform rect)) return;
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.zero;
            rect.pivot = new Vector2(0.5f, 0.5f);
            rect.sizeDelta = new Vector2(Screen.width / m_ScaleFactor, Screen.height / m_ScaleFactor);
            rect.localScale = new Vector3(m_ScaleFactor, m_ScaleFactor, m_ScaleFactor);
            rect.rotation = Quaternion.identity;
            rect.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    /// <summary>
    /// Screen/rect conversions. With a null camera (overlay canvases) world space is screen pixels
    /// (see Canvas), so a screen point is a world point on the rect's plane.
    /// </summary>
    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
            => cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);

        /// <summary>Where the screen point's ray meets the rect's plane, in the rect's local space; false if it misses.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 origin, direction;
            if (cam == null)
            {
                origin = new Vector3(screenPoint.x, screenPoint.y, -100000f);
                direction = Vector3.forward;
            }
            else
            {
                cam.ScreenRay(screenPoint, out origin, out direction);
            }
            Vector3 normal = rect.rotation * Vector3.back;
            float facing = Vector3.Dot(direction, normal);
            if (Math.Abs(facing) < 1E-06f) return false;
            float t = Vector3.Dot(rect.position - origin, normal) / facing;
            if (t < 0f) return false;
            Vector3 local = rect.InverseTransformPoint(origin + direction * t);
            localPoint = new Vector2(local.x, local.y);
            return true;
        }

        /// <summary>The bounds of child's and its active descendants' rect corners, in root's local space.</summary>
        public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child)
        {
            RectTransform[] rects = child.GetComponentsInChildren<RectTransform>(false);
            if (rects.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
            var corners = new Vector3[4];
            bool first = true;
            var bounds = new Bounds();
            foreach (RectTransform r in rects)
            {
                r.GetWorldCorners(corners);
                foreach (Vector3 corner in corners)
                {
                    Vector3 p = root.InverseTransformPoint(corner);
                    if (first) { bounds = new Bounds(p, Vector3.zero); first = false; }
                    else bounds.Encapsulate(p);
                }
            }
            return bounds;
        }
    }
}
