using UnityEngine;

namespace QuabeRex
{
    /// <summary>
    /// Fits the orthographic camera it sits on to the design resolution by width: the design
    /// width always fills the screen and the height shown follows the screen's aspect, so the
    /// camera shows more or less height than the design (designHeight - cameraSize.height *
    /// pixelsPerUnit is the difference in design pixels).
    /// </summary>
    public class CameraAdapter : MonoBehaviour
    {
        public float designWidth = 720f;
        public float designHeight = 1280f;
        public float pixelsPerUnit = 100f;

        private Camera _camera;

        /// <summary>
        /// The orthographic size that shows exactly the design height.
        /// </summary>
        public float designCameraSize
        {
            get { return designHeight / pixelsPerUnit * 0.5f; }
        }

        /// <summary>
        /// The world width and height the camera shows.
        /// </summary>
        public Rect cameraSize
        {
            get
            {
                float height = _camera.orthographicSize * 2f;
                return new Rect(0f, 0f, height * _camera.aspect, height);
            }
        }

        private void Awake()
        {
            _camera = GetComponent<Camera>();
            _camera.orthographicSize = designWidth / pixelsPerUnit * 0.5f / _camera.aspect;
        }
    }
}
