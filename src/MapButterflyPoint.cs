using UnityEngine;

/// <summary>
/// A place under an animal area's butterflies holder that butterflies fly to.
/// </summary>
public class MapButterflyPoint : MonoBehaviour
{
}
