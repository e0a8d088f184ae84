/*
 * Serializable pairing of a name with its locked and unlocked view objects.
 */
using System;
using UnityEngine;

[Serializable]
public class NameItem
{
    public string name;
    public GameObject lockView;
    public GameObject unlockView;
}
