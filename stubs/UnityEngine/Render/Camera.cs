// Stand-in for Unity's Camera: keeps its projection settings and maps between world, viewport and screen points (orthographic, or a pinhole perspective); renders nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private static readonly List<Camera> s_cameras = new List<Camera>();

        public Camera()
        {
            s_cameras.Add(this);
        }

        public static Camera main
        {
            get
            {
                s_cameras.RemoveAll(c => c == null);
                foreach (Camera camera in s_cameras)
                {
                    if (camera.isActiveAndEnabled && camera.gameObject.CompareTag("MainCamera"))
                        return camera;
                }
                return null;
            }
        }

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public RenderTexture targetTexture { get; set; }

        /// <summary>
        /// Always derived from the pixel size here, with no setter; in Unity a script can also set
        /// aspect.
        /// </summary>
        public float aspect { get { return pixelWidth / (float)pixelHeight; } }

        public Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width;
                float h = targetTexture != null ? targetTexture.height : Screen.height;
                return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
            }
        }

        public int pixelWidth { get { return Mathf.Max(1, (int)pixelRect.width); } }
        public int pixelHeight { get { return Mathf.Max(1, (int)pixelRect.height); } }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfH = HalfHeightAt(local.z);
            return new Vector3(local.x / (2f * halfH * aspect) + 0.5f, local.y / (2f * halfH) + 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfH = HalfHeightAt(position.z);
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfH * aspect, (position.y - 0.5f) * 2f * halfH, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3((position.x - r.x) / pixelWidth, (position.y - r.y) / pixelHeight, position.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 viewport = ScreenToViewportPoint(position);
            viewport.z = nearClipPlane;
            Vector3 origin = ViewportToWorldPoint(viewport);
            Vector3 direction = orthographic ? transform.rotation * Vector3.forward : (origin - transform.position).normalized;
            return new Ray(origin, direction);
        }

        private float HalfHeightAt(float distance)
        {
            return orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        }
    }
}
