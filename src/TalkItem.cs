/*
 * A serializable data record for one talk entry: its id, the sets of action and point names it
 * applies to, an image name, a delay and an object id; ToString reports the set sizes, not their
 * contents.
 */
using UnityEngine;

[System.Serializable]
public class TalkItem
{
	public string id;
	public System.Collections.Generic.HashSet<string> actions = new System.Collections.Generic.HashSet<string> ();
	public System.Collections.Generic.HashSet<string> points = new System.Collections.Generic.HashSet<string> ();
	public string image;
	public float delay;
	public string objectId;

	public TalkItem (string id_)
	{
		this.id = id_;
	}
	
	public override string ToString ()
	{
		return string.Format ("[TalkItem] ToString id = {0}, objectId = {1}, actions = {2}, points = {3}, image = {4}, delay = {5}", id, objectId, actions.Count, points.Count, image, delay);
	}
}
