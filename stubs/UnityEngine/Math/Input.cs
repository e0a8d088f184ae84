// Stand-in for Unity's Input: reports the touches, mouse position and keys that the host (the Player, a test) sets, each for the frames Unity reports it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly List<Touch> _touches = new List<Touch>();
        private static readonly List<int> _fingers = new List<int>();
        private static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _keysUp = new HashSet<KeyCode>();

        public static int touchCount { get { return _touches.Count; } }

        // As on a phone, the first finger also moves the mouse.
        public static Vector3 mousePosition { get; private set; }

        public static bool GetKeyDown(KeyCode key) { return _keysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return _keysUp.Contains(key); }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= _touches.Count)
                throw new ArgumentException("Index out of bounds.");
            return _touches[index];
        }

        // The host's side: a finger lands, moves, lifts, and a key is pressed and released; the next frame reports it.
        public static void BeginTouch(int finger, Vector2 position)
        {
            _fingers.Add(finger);
            _touches.Add(new Touch { position = position, phase = TouchPhase.Began });
            Changed(_touches.Count - 1);
        }

        public static void MoveTouch(int finger, Vector2 position)
        {
            int index = _fingers.IndexOf(finger);
            Touch touch = _touches[index];
            touch.deltaPosition = position - touch.position;
            touch.deltaTime = Time.unscaledDeltaTime;
            touch.position = position;
            touch.phase = TouchPhase.Moved;
            _touches[index] = touch;
            Changed(index);
        }

        public static void EndTouch(int finger)
        {
            int index = _fingers.IndexOf(finger);
            Touch touch = _touches[index];
            touch.phase = TouchPhase.Ended;
            _touches[index] = touch;
        }

        public static void PressKey(KeyCode key)
        {
            _keysDown.Add(key);
        }

        public static void ReleaseKey(KeyCode key)
        {
            _keysUp.Add(key);
        }

        private static void Changed(int index)
        {
            if (index == 0)
                mousePosition = _touches[0].position;
        }

        // After a frame: an ended finger is gone, the others stand still until moved, and key changes are reported once.
        internal static void FrameEnded()
        {
            for (int i = _touches.Count - 1; i >= 0; i--)
            {
                Touch touch = _touches[i];
                if (touch.phase == TouchPhase.Ended)
                {
                    _touches.RemoveAt(i);
                    _fingers.RemoveAt(i);
                    continue;
                }
                touch.phase = TouchPhase.Stationary;
                touch.deltaPosition = Vector2.zero;
                _touches[i] = touch;
            }
            _keysDown.Clear();
            _keysUp.Clear();
        }
    }
}
