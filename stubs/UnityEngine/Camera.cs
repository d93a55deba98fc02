// Stand-in for UnityEngine (engine): Camera, with real projection maths (perspective and orthographic) from its
// transform's position and rotation; Render() draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public class Camera : Behaviour
    {
        private float m_aspect = -1f;

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        /// <summary>Vertical field of view in degrees.</summary>
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        /// <summary>Normalized viewport rectangle on the screen (or target texture).</summary>
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }
        public Color backgroundColor { get; set; } = new Color(0.192156866f, 0.3019608f, 0.4745098f, 0.0196078438f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;

        /// <summary>The first enabled camera on an active GameObject tagged "MainCamera" (lowest depth first).</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in allCameras)
                {
                    if (camera.gameObject.tag == "MainCamera") return camera;
                }
                return null;
            }
        }

        /// <summary>The enabled cameras on active GameObjects, by depth.</summary>
        public static Camera[] allCameras
        {
            get
            {
                List<Camera> cameras = new List<Camera>();
                foreach (Object o in FindObjectsOfType(typeof(Camera)))
                {
                    Camera camera = (Camera)o;
                    if (camera.enabled && camera.gameObject != null && camera.gameObject.activeInHierarchy) cameras.Add(camera);
                }
                // stable sort by depth
                List<Camera> sorted = new List<Camera>();
                foreach (Camera camera in cameras)
                {
                    int i = sorted.Count;
                    while (i > 0 && sorted[i - 1].depth > camera.depth) i--;
                    sorted.Insert(i, camera);
                }
                return sorted.ToArray();
            }
        }

        public static int allCamerasCount
        {
            get { return allCameras.Length; }
        }

        /// <summary>The camera's rectangle in pixels of the screen (or of the target texture).</summary>
        public Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width;
                float h = targetTexture != null ? targetTexture.height : Screen.height;
                Rect r = rect;
                return new Rect(r.x * w, r.y * h, r.width * w, r.height * h);
            }
        }

        public int pixelWidth
        {
            get { return (int)pixelRect.width; }
        }

        public int pixelHeight
        {
            get { return (int)pixelRect.height; }
        }

        /// <summary>Width over height: pixelWidth / pixelHeight unless set.</summary>
        public float aspect
        {
            get
            {
                if (m_aspect > 0f) return m_aspect;
                Rect r = pixelRect;
                return r.height > 0f ? r.width / r.height : 1f;
            }
            set { m_aspect = value; }
        }

        public void ResetAspect()
        {
            m_aspect = -1f;
        }

        /// <summary>Nothing is drawn.</summary>
        public void Render()
        {
        }

        // ---- projections ----
        // Camera space: x right, y up, z forward (along transform.forward), position and rotation only (scale ignored).

        private Vector3 WorldToCamera(Vector3 position)
        {
            Transform t = transform;
            return Quaternion.Inverse(t.rotation) * (position - t.position);
        }

        private Vector3 CameraToWorld(Vector3 local)
        {
            Transform t = transform;
            return t.position + t.rotation * local;
        }

        /// <summary>Half the view's height and width at camera-space depth z.</summary>
        private Vector2 HalfExtentsAt(float z)
        {
            float halfHeight = orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(halfHeight * aspect, halfHeight);
        }

        /// <summary>Viewport (0..1 across the camera's rect, z = depth in world units in front of the camera).</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = WorldToCamera(position);
            // Behind the camera the perspective divide flips, as it does in Unity.
            Vector2 half = HalfExtentsAt(p.z);
            float vx = half.x != 0f ? p.x / half.x * 0.5f + 0.5f : 0.5f;
            float vy = half.y != 0f ? p.y / half.y * 0.5f + 0.5f : 0.5f;
            return new Vector3(vx, vy, p.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfExtentsAt(position.z);
            Vector3 local = new Vector3((position.x * 2f - 1f) * half.x, (position.y * 2f - 1f) * half.y, position.z);
            return CameraToWorld(local);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            float vx = r.width != 0f ? (position.x - r.x) / r.width : 0f;
            float vy = r.height != 0f ? (position.y - r.y) / r.height : 0f;
            return new Vector3(vx, vy, position.z);
        }

        /// <summary>Screen pixels (origin bottom left), z = depth in world units in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        /// <summary>A ray from the near plane through the viewport point.</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            if (orthographic) return new Ray(near, transform.forward);
            Vector3 far = ViewportToWorldPoint(new Vector3(position.x, position.y, farClipPlane));
            return new Ray(near, far - near);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(ScreenToViewportPoint(position));
        }
    }
}
