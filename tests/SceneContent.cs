using System;
using System.Reflection;
using UnityEngine;

// Builds the scene content a test's job needs, as a scene or prefab file would hold it.
public static class SceneContent {
    public static GameObject Child(GameObject parent, string name, params Type[] components) {
        GameObject go = new GameObject(name, components);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    // Sets a serialized field, public or private.
    public static void SetField(object target, string name, object value) {
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }
}
