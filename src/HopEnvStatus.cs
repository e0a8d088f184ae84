/*
 * Serializable status values from None 0 through Social 7.
 */
using System;

[Serializable]
public enum HopEnvStatus
{
    None,
    Normal,
    Task,
    Editer,
    Cutscene,
    Visit,
    CharacterInfo,
    Social
}
