/*
 * Opens and closes a door animation according to how many "Player"-tagged colliders are inside its
 * trigger. The trigger callbacks add and remove colliders in _charactors. FixedUpdate drops
 * destroyed or inactive entries, counts the rest and acts only when the count changes: zero closes
 * the door and any other count opens it. Each move first checks the animator state so a door
 * already heading that way isn't restarted.
 */
using UnityEngine;

public class MapAutoDoor : MonoBehaviour
{
	public Animator Animator { get; private set; }

	public bool IsAnims (params string[] animNames)
	{
		AnimatorStateInfo info = Animator.GetCurrentAnimatorStateInfo (0);
		for (int i = 0; i < animNames.Length; i++) {
			if (info.IsName (animNames [i])) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Count from the previous FixedUpdate; OnDisable sets it to -1, so the next active step always
	/// makes an open or close decision.
	/// </summary>
	private int _lastCharactorsCount;
	private System.Collections.Generic.HashSet<Collider> _charactors = new System.Collections.Generic.HashSet<Collider> ();
	/// <summary>
	/// Scratch set for removals, because _charactors can't be modified while it is being
	/// enumerated.
	/// </summary>
	private System.Collections.Generic.HashSet<Collider> _temp =  new System.Collections.Generic.HashSet<Collider> ();
	
	private void Awake ()
	{
		Animator = gameObject.GetComponent<Animator> ();
	}

	private void FixedUpdate ()
	{
		// Nothing is counted while the map scene is inactive, so the door holds its state.
		if (!QuabeRex.Singleton<GameManager>.Instance.IsActiveMapScene ()) {
			return;
		}
		int count = 0;
		_temp.Clear ();
		foreach (Collider c in _charactors) {
			if (c != null && c.gameObject != null && c.gameObject.activeSelf) {
				++ count;
			} else {
				_temp.Add (c);
			}
		}
		foreach (Collider c in _temp) {
			_charactors.Remove (c);
		}
		if (_lastCharactorsCount != count) {
			_lastCharactorsCount = count;
			if (count == 0) {
				CloseDoor ();
			} else {
				OpenDoor ();
			}
		}
	}

	private void OnDisable ()
	{
		_lastCharactorsCount = -1;
	}

	private void OpenDoor ()
	{
		// Opening starts only from the closed or closing states; a door already opening keeps its
		// progress.
		if (IsAnims ("Door_Close", "Door_Closeing")) {
			Animator.Play ("Door_Opening");
		}
	}

	private void CloseDoor ()
	{
		if (IsAnims ("Door_Open", "Door_Opening")) {
			Animator.Play ("Door_Closeing");
		}
	}

	private void OnTriggerEnter (Collider other)
	{
		// Only Player-tagged colliders are tracked, and each one once.
		if (other.tag.CompareTo ("Player") == 0 && !_charactors.Contains (other)) {
			_charactors.Add (other);
		}
	}
	
	private void OnTriggerExit (Collider other)
	{
		_charactors.Remove (other);
	}

}
