/*
 * A serializable data record for a map point: its id, type and order, the task lists that activate
 * or deactivate it, the points it excludes, a cutscene id and two pools of action names. A helper
 * picks a random action.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex.Utils;

[System.Serializable]
public class MapPointItem
{
	public string id;
	public int type;
	public int order;
	public List<string> activeTasks = new List<string> ();
	public List<string> unactiveTasks = new List<string> ();
	public List<string> mutexPoints = new List<string> ();
	public string cutsceneId;
	public List<string> sActions = new List<string> ();
	public List<string> mActions = new List<string>();
	public int mMaxCount;

	public MapPointItem (string id_)
	{
		this.id = id_;
	}

	public string GetRandomAction (List<string> actions)
	{
		// A null or empty pool gives an empty string.
		if (actions == null || actions.Count == 0) {
			return string.Empty;
		}
		// The chosen action is the first element of the passed list after RandomShuffle has run on
		// it.
		actions.RandomShuffle<string> ();
		return actions [0];
	}
	
	public override string ToString ()
	{
		// The value labelled moveId is the count of mutexPoints, and the task lists print as List
		// type names, not their contents.
		return string.Format ("[MapPointItem] ToString id = {0}, moveId = {1}, cutsceneId = {2}, order = {3}, mMaxCount = {4}, activeTasks = {5}, unactiveTasks = {6}", id, mutexPoints.Count, cutsceneId, order, mMaxCount, activeTasks, unactiveTasks);
	}
}
