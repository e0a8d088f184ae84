// Stand-in for iTween's EventParamMappings: the parameters (and their types) that each iTweenEvent tween type reads from its Values.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class EventParamMappings
{
    public static Dictionary<iTweenEvent.TweenType, Dictionary<string, Type>> mappings = new Dictionary<iTweenEvent.TweenType, Dictionary<string, Type>>
    {
        {
            iTweenEvent.TweenType.MoveTo, new Dictionary<string, Type>
            {
                { "position", typeof(Vector3) },
                { "path", typeof(string) },
                { "time", typeof(float) },
                { "islocal", typeof(bool) }
            }
        }
    };
}
