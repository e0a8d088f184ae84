using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Offers the back key to the open UI: the active objects tagged "IEscape" are asked from the one
/// drawn on top downwards, and the first whose IEscape takes the key ends the walk.
/// </summary>
public static class EscapeTraverse
{
    public const string EscapeTag = "IEscape";

    /// <summary>
    /// True when some UI took the key.
    /// </summary>
    public static bool CanEscape()
    {
        List<GameObject> objects = new List<GameObject>(GameObject.FindGameObjectsWithTag(EscapeTag));
        List<Transform> roots = new List<Transform>();
        foreach (GameObject obj in objects)
        {
            if (!roots.Contains(obj.transform.root))
            {
                roots.Add(obj.transform.root);
            }
        }
        objects.Sort((a, b) => CompareDrawOrder(b.transform, a.transform, roots));
        foreach (GameObject obj in objects)
        {
            foreach (IEscape escape in obj.GetComponents<IEscape>())
            {
                if (escape.CanEscape())
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Negative when a is drawn before (under) b: roots in the order given, then sibling order,
    /// a parent before its children.
    /// </summary>
    private static int CompareDrawOrder(Transform a, Transform b, List<Transform> roots)
    {
        List<int> pathA = SiblingPath(a, roots);
        List<int> pathB = SiblingPath(b, roots);
        for (int i = 0; i < pathA.Count && i < pathB.Count; i++)
        {
            if (pathA[i] != pathB[i])
            {
                return pathA[i].CompareTo(pathB[i]);
            }
        }
        return pathA.Count.CompareTo(pathB.Count);
    }

    private static List<int> SiblingPath(Transform transform, List<Transform> roots)
    {
        List<int> path = new List<int>();
        for (Transform t = transform; t.parent != null; t = t.parent)
        {
            path.Insert(0, t.GetSiblingIndex());
        }
        path.Insert(0, roots.IndexOf(transform.root));
        return path;
    }
}
