using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A place under an animal area's birds holder where birds of the listed types perch.
/// </summary>
public class MapBirdPoint : MonoBehaviour
{
    public List<BirdType> targetBirdTypes = new List<BirdType>();
}
