using UnityEngine;

/// <summary>
/// The head icons of the character grid by screen index (the CharacterInfoHead/CharacterHeadIcons
/// prefab): the character's own icon, or its hidden silhouette while the character is unknown.
/// </summary>
public class CharacterHeadIconCollection : MonoBehaviour
{
    public Sprite[] headIcons;
    public Sprite[] hiddenHeadIcons;

    /// <summary>
    /// Null when the index has no icon, so the caller shows the unknown head.
    /// </summary>
    public Sprite GetHeadIcon(int screenIndex, bool hide)
    {
        Sprite[] icons = hide ? hiddenHeadIcons : headIcons;
        if (icons == null || screenIndex < 0 || screenIndex >= icons.Length)
        {
            return null;
        }
        return icons[screenIndex];
    }
}
