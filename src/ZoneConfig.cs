/*
 * Describes a zone by id and name and the range of levels it covers, from start to end.
 */
using System.Collections.Generic;
using UnityEngine;
using QuabeRex.Utils;

public class ZoneConfig
{
    public int id;
    public string name;
    public int startLevel;
    public int endLevel;

    public ZoneConfig()
    {

    }

    /// <summary>
    /// The keys "id", "name", "start" and "end" are all required; a missing one makes the indexer
    /// throw.
    /// </summary>
    public ZoneConfig(Dictionary<string, MTJSONObject> jo)
    {

        id = jo["id"].i;
        name = jo["name"].s;
        startLevel = jo["start"].i;
        endLevel = jo["end"].i;


    }





}
