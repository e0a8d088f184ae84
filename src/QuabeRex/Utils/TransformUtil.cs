using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuabeRex.Utils
{
    /// <summary>
    /// Transform helpers. The position setters change the world position unless local is set.
    /// </summary>
    public static class TransformUtil
    {
        /// <summary>
        /// Parents child under parent (a null parent moves it to the scene root). By default the
        /// child keeps its local position, rotation and scale; worldPositionStays keeps its world
        /// placement instead.
        /// </summary>
        public static void AddChild(this Transform parent, Transform child, bool worldPositionStays = false)
        {
            child.SetParent(parent, worldPositionStays);
        }

        /// <summary>
        /// Destroys every child except the ones listed.
        /// </summary>
        public static void RemovePartChildren(this Transform parent, params Transform[] keep)
        {
            List<GameObject> removed = new List<GameObject>();
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                if (Array.IndexOf(keep, child) < 0)
                {
                    removed.Add(child.gameObject);
                }
            }
            for (int i = 0; i < removed.Count; i++)
            {
                removed[i].transform.SetParent(null);
                UnityEngine.Object.Destroy(removed[i]);
            }
        }

        public static void SetPositionX(this Transform transform, float x, bool local = false)
        {
            Vector3 pos = local ? transform.localPosition : transform.position;
            pos.x = x;
            SetPosition(transform, pos, local);
        }

        public static void SetPositionY(this Transform transform, float y, bool local = false)
        {
            Vector3 pos = local ? transform.localPosition : transform.position;
            pos.y = y;
            SetPosition(transform, pos, local);
        }

        public static void SetPositionZ(this Transform transform, float z, bool local = false)
        {
            Vector3 pos = local ? transform.localPosition : transform.position;
            pos.z = z;
            SetPosition(transform, pos, local);
        }

        public static void SetPositionXY(this Transform transform, float x, float y, bool local = false)
        {
            Vector3 pos = local ? transform.localPosition : transform.position;
            pos.x = x;
            pos.y = y;
            SetPosition(transform, pos, local);
        }

        /// <summary>
        /// Exchanges the world x and y of the two transforms; each keeps its own z.
        /// </summary>
        public static void SwapPositionXY(this Transform transform, Transform other)
        {
            Vector3 a = transform.position;
            Vector3 b = other.position;
            transform.position = new Vector3(b.x, b.y, a.z);
            other.position = new Vector3(a.x, a.y, b.z);
        }

        private static void SetPosition(Transform transform, Vector3 pos, bool local)
        {
            if (local)
            {
                transform.localPosition = pos;
            }
            else
            {
                transform.position = pos;
            }
        }
    }
}
