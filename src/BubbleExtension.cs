/*
 * Keeps a shared static pool of UI bubbles of different component types and gives each target
 * GameObject one bubble per type. A prefab path is registered per type with
 * RegisterBubbleResoucePath. SetBubbleParent must run first, because Bubble<T> returns null while
 * no parent is set. Bubble<T> returns the bubble already bound to the target if there is one, else
 * a free bubble whose target is null, else a new instance of the registered prefab placed under
 * the parent and added to the pool.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class BubbleExtension
{
    static List<object> _bubbles = new List<object>();
    static Dictionary<Type, string> _bubbleResoucePathes = new Dictionary<Type, string>();
    public static Transform bubbleParent = null;
    public static RectTransform canvasRectTransform = null;
    public static RectOffset padding = new RectOffset(280, 280, 150, 100);

    /// <summary>
    /// A second registration for the same type overwrites the earlier path instead of adding
    /// another.
    /// </summary>
    public static void RegisterBubbleResoucePath<T>(string resoucePath) where T : Bubble<T>
    {
        Type type = typeof(T);
        if (_bubbleResoucePathes.ContainsKey(type))
        {
            _bubbleResoucePathes[type] = resoucePath;
        }
        else
        {
            _bubbleResoucePathes.Add(typeof(T), resoucePath);
        }
    }

    public static string GetBubbleResoucePath<T>() where T : Bubble<T>
    {
        string resouce = string.Empty;
        Type type = typeof(T);
        // An unregistered type yields null, because TryGetValue sets the out value to its default
        // on a miss.
        _bubbleResoucePathes.TryGetValue(type, out resouce);

        return resouce;
    }

    public static void SetBubbleParent(this Transform parent, Canvas canvas)
    {
        bubbleParent = parent;
        if (canvas == null)
        {
            canvasRectTransform = null;
        }
        else
        {
            canvasRectTransform = (RectTransform)canvas.transform;
        }

    }

    public static T Bubble<T>(this GameObject target) where T : Bubble<T>
    {
        if (bubbleParent == null)
        {
            return null;
        }
        T bubble = null;
        for (int i = 0; i < _bubbles.Count; i++)
        {
            // Null entries are removed in place, and i is stepped back so the entry that shifts
            // into slot i is still checked.
            if (_bubbles[i] == null)
            {
                _bubbles.RemoveAt(i);
                i--;
                continue;
            }
            // Entries of other bubble types fail the as-cast and are skipped, so each type is
            // pooled separately within the one list.
            T temp = (_bubbles[i] as T);
            if (temp != null)
            {
                if (temp.target == target)
                {
                    return temp;
                }
                else if (bubble == null && temp.target == null)
                {
                    bubble = temp;
                    break;
                }
            }
        }


        if (bubble == null)
        {
            string resoucePath = GetBubbleResoucePath<T>();
            if (!string.IsNullOrEmpty(resoucePath))
            {
                GameObject bubbleGameObject = UnityEngine.Resources.Load<GameObject>(resoucePath);
                if (bubbleGameObject != null)
                {
                    GameObject bubbleNode = UnityEngine.Object.Instantiate(bubbleGameObject);
                    if (bubbleNode != null)
                    {
                        // Passing false for worldPositionStays keeps the prefab's local layout
                        // relative to the bubble parent.
                        bubbleNode.transform.SetParent(bubbleParent, false);
                        bubble = bubbleNode.GetComponent<T>();
                        _bubbles.Add(bubble);
                    }
                }
            }

        }

        if (bubble != null)
        {

            // Setting the target marks the bubble as taken, so later calls for other targets no
            // longer see it as free.
            bubble.target = target;
        }
        return bubble;
    }

}
