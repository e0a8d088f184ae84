/*
 * Leaves a footprint copy wherever a foot lifts off the ground and destroys each copy once it is
 * older than footPrintStandTimeLength. Awake records each foot's height above the reference
 * transform as that foot's grounded baseline. Each Step first removes expired prints and then
 * checks every left and right foot against its baseline. Printing is switched on or off per skin
 * through the actives table.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapFootPrint : MapObject 
{
	public Transform footReference;
	public Transform[] lFoots;
	public Transform[] rFoots;

	public GameObject lFootPrint;
	public bool[] actives;
	public float footPrintStandTimeLength;
	public int minActiveIndex = -1;

	private Dictionary<Transform, float> _footHDistances = new Dictionary<Transform, float>();
	private Dictionary<Transform, bool> _lastFootAtGround = new Dictionary<Transform, bool>();

	private bool _active;

	private Dictionary<GameObject, float> _footPrints = new Dictionary<GameObject, float>();
	private HashSet<GameObject> _temp = new HashSet<GameObject>();

	public override void SetSkin (int index)
	{
		// actives is offset by minActiveIndex, so with the default of -1, skin index -1 reads
		// actives[0] and skin 0 reads actives[1].
		_active = actives[index - minActiveIndex];
		base.SetSkin (index);
	}

	public override void Step ()
	{
		float currentTime = Time.unscaledTime;

		// Expired prints are gathered in a separate set before removal, because removing entries
		// from the dictionary while enumerating it would throw.
		_temp.Clear();
		foreach(var key in _footPrints)
		{
			if ((currentTime - key.Value) >= footPrintStandTimeLength)
			{
				_temp.Add(key.Key);
			}
		}
		foreach( var key in _temp)
		{
			_footPrints.Remove(key);
			Destroy(key);
		}

		float referenceY = footReference.position.y;
		foreach( var foot in lFoots)
		{
			CheckGenerateFootPrint(foot, true, referenceY);
		}
		foreach( var foot in rFoots)
		{
			CheckGenerateFootPrint(foot, false, referenceY);
		}
	}

	private void CheckGenerateFootPrint(Transform foot, bool isLeft, float referenceY)
	{
		if (!_active)
		{
			return;
		}

		Vector3 pos = foot.position;
		float offset = pos.y - referenceY;
		// A foot counts as grounded while it is less than 0.0005 higher, relative to the
		// reference, than it was in Awake.
		bool atGround = (offset - _footHDistances[foot]) < 0.0005f;
		// Only the change from grounded to lifted spawns a print, so a foot that stays in the air
		// spawns no further prints.
		if (atGround != _lastFootAtGround[foot] && !atGround)
		{
			GameObject obj = GameObject.Instantiate(lFootPrint);
			// The print is first parented to the foot to take the template's local pose, then
			// moved under this object with its world position kept, so it stays where the foot
			// lifted.
			obj.transform.SetParent(foot, true);
			obj.transform.localPosition = lFootPrint.transform.localPosition;
			obj.transform.localRotation = lFootPrint.transform.localRotation;
			Vector3 scale = lFootPrint.transform.localScale;
			if (!isLeft)
			{
				// Right feet mirror the left-foot template by negating its x scale.
				scale.x = scale.x * -1f;
			}
			obj.transform.localScale = scale;
			obj.transform.SetParent(transform, true);

			_footPrints.Add(obj, Time.unscaledTime);
		}

		_lastFootAtGround[foot] = atGround;
	}
	
	protected override void Awake ()
	{
		float principalHeight = footReference.position.y;

		foreach( var foot in lFoots)
		{
			// Feet must be resting on the ground when Awake runs, since these heights become the
			// grounded baseline; a transform listed twice makes Add throw.
			_footHDistances.Add(foot,  foot.position.y - principalHeight);
			_lastFootAtGround.Add(foot, true);
		}
		foreach( var foot in rFoots)
		{
			_footHDistances.Add(foot,  foot.position.y - principalHeight);
			_lastFootAtGround.Add(foot, true);
		}

		base.Awake ();
	}
}
