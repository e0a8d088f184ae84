/*
 * Turns a serialized array of sprites into a lookup by sprite name when the asset is enabled.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// a list of sprites
/// </summary>
[CreateAssetMenu]
public class SpriteCollection : ScriptableObject
{
    public Dictionary<string, Sprite> Sprites
    {
        get; private set;
    }

    [SerializeField]
    private Sprite[] _sprites;

    void OnEnable()
    {
        if (Sprites == null)
        {
            // Built only once, while Sprites is still null. A later sprite with the same name
            // replaces an earlier one in the map.
            Sprites = new Dictionary<string, Sprite>(_sprites.Length);
            foreach (Sprite s in _sprites)
            {
                Sprites[s.name] = s;
            }
        }
    }
}
