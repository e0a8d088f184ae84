// Stand-in for Unity's Transform: a real parent/child hierarchy with local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> _children = new List<Transform>();
        private Transform _parent;
        private Vector3 _localPosition;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;

        internal Transform()
        {
        }

        internal List<Transform> Children
        {
            get { return _children; }
        }

        private List<Transform> Siblings
        {
            get { return _parent != null ? _parent._children : gameObject.Scene.Roots; }
        }

        internal virtual Vector3 LocalPositionValue
        {
            get { return _localPosition; }
            set { _localPosition = value; }
        }

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t._parent != null)
                    t = t._parent;
                return t;
            }
        }

        public int childCount
        {
            get { return _children.Count; }
        }

        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, while Unity
        /// throws a UnityException saying the child is out of bounds.
        /// </summary>
        public Transform GetChild(int index)
        {
            return _children[index];
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0)
                    continue;
                Transform next = null;
                foreach (Transform child in t._children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                    return null;
                t = next;
            }
            return t;
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < _children.Count; i++)
                yield return _children[i];
        }

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t != null; t = t._parent)
            {
                if (ReferenceEquals(t, parent))
                    return true;
            }
            return false;
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, _parent))
                return;
            if (parent != null && parent.IsChildOf(this))
            {
                Debug.LogError("Cannot make '" + name + "' a child of itself or of its own child.");
                return;
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            Siblings.Remove(this);
            _parent = parent;
            if (parent != null)
            {
                parent._children.Add(this);
                SetScene(parent.gameObject.Scene);
            }
            else
            {
                gameObject.Scene.Roots.Add(this);
            }
            if (worldPositionStays)
            {
                rotation = worldRotation;
                position = worldPosition;
                _localScale = parent == null ? worldScale : Divide(worldScale, parent.lossyScale);
            }
            if (wasActive != gameObject.activeInHierarchy)
                EngineLoop.ActiveChanged(gameObject, !wasActive);
            EngineLoop.SendToTree(this, "OnTransformParentChanged");
        }

        internal void SetScene(SceneData scene)
        {
            gameObject.Scene = scene;
            foreach (Transform child in _children)
                child.SetScene(scene);
        }

        internal void Detach()
        {
            Siblings.Remove(this);
            _parent = null;
        }

        internal void TakeOver(Transform old)
        {
            _parent = old._parent;
            List<Transform> siblings = old.Siblings;
            siblings[siblings.IndexOf(old)] = this;
            foreach (Transform child in old._children)
                child._parent = this;
            _children.AddRange(old._children);
            old._children.Clear();
            _localRotation = old._localRotation;
            _localScale = old._localScale;
            LocalPositionValue = old.LocalPositionValue;
        }

        internal virtual void CopyLocal(Transform from)
        {
            _localPosition = from._localPosition;
            _localRotation = from._localRotation;
            _localScale = from._localScale;
        }

        public int GetSiblingIndex()
        {
            return Siblings.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            List<Transform> siblings = Siblings;
            siblings.Remove(this);
            siblings.Insert(index < 0 ? 0 : index > siblings.Count ? siblings.Count : index, this);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        public Vector3 localPosition
        {
            get { return LocalPositionValue; }
            set { LocalPositionValue = value; }
        }

        public Quaternion localRotation
        {
            get { return _localRotation; }
            set { _localRotation = value; }
        }

        public Vector3 localScale
        {
            get { return _localScale; }
            set { _localScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return _localRotation.eulerAngles; }
            set { _localRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return _parent == null ? LocalPositionValue : _parent.TransformPoint(LocalPositionValue); }
            set { LocalPositionValue = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
            set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        /// <summary>
        /// Multiplies the local scales axis by axis up the chain and ignores each level's rotation.
        /// Unity reads lossyScale from the world matrix, so the two differ under a rotated parent
        /// with non-uniform scale.
        /// </summary>
        public Vector3 lossyScale
        {
            get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 p = _localRotation * Vector3.Scale(_localScale, position) + LocalPositionValue;
            return _parent == null ? p : _parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 p = _parent == null ? position : _parent.InverseTransformPoint(position);
            return Divide(Quaternion.Inverse(_localRotation) * (p - LocalPositionValue), _localScale);
        }

        public void Rotate(Vector3 eulers)
        {
            _localRotation = _localRotation * Quaternion.Euler(eulers);
        }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 direction = worldPosition - position;
            if (direction != Vector3.zero)
                rotation = Quaternion.LookRotation(direction);
        }

        private static Vector3 Divide(Vector3 v, Vector3 by)
        {
            return new Vector3(by.x == 0f ? 0f : v.x / by.x, by.y == 0f ? 0f : v.y / by.y, by.z == 0f ? 0f : v.z / by.z);
        }
    }
}
