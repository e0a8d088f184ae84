using UnityEngine;

/// <summary>
/// A UI object that UIManager caches by type and parents under the holder of its layer. A global
/// one survives scene changes; the others are dropped with the scene.
/// </summary>
public interface UICacheInfo
{
    UIHolderType HolderType();

    bool GlobalCache();

    GameObject CacheGameObject();
}
