/*
 * Marks a place in the scene with an associated character and the cutscenes that can play there.
 */
using System.Collections.Generic;
using CinemaDirector;
using UnityEngine;

public class CutscenePoint : MonoBehaviour
{
    public GameObject Character;
    public List<Cutscene> Cutscenes;
}
