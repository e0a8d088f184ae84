/*
 * Plays short squash-and-stretch tweens named shake or change, starting from the local position
 * and scale captured in Awake. PlayAnim calls Recover first, which stops the running action and
 * snaps the transform back, so a new animation never builds on the distortion left by an
 * interrupted one.
 */
using UnityEngine;
using QuabeRex.Actions;

public class MapSkinAnim : MonoBehaviour
{
	private Vector3 _pos;
	private Vector3 _scale;

	private MTActionState _animActionState;
	private string _animName;

	public string CurrAnimName
	{
		get
		{
			return _animName;
		}
	}

	public void PlayAnim(string animName)
	{
		Recover();

		_animName = animName;

		// An unknown name leaves the object recovered, with CurrAnimName set to that name but no
		// action running.
		if ("shake" == _animName)
		{
			// Squashes to 104.1% width and 93.5% height over about 0.133 s, then returns over
			// about 0.183 s; z is left unchanged.
			MTScaleTo scaleOne = new MTScaleTo(0.13333334f, _scale.x * 1.041f, _scale.y * 0.935f, _scale.z);
			MTScaleTo scaleTwo = new MTScaleTo(0.18333334f, _scale.x, _scale.y, _scale.z);
			_animActionState = gameObject.RunAction(new MTSequence(scaleOne, scaleTwo));
			return;
		}

		if ("change" == _animName)
		{
			// Each step moves and scales together, with offsets added to the captured position,
			// and ends back at the rest pose.
			MTSpawn scaleOne = new MTSpawn(new MTMoveTo(0.13333334f, _pos + new Vector3(0.021f, 0.219f, 0), false), new MTScaleTo(0.13333334f, _scale.x * 0.983f, _scale.y * 0.972f, _scale.z));
			MTSpawn moveOne = new MTSpawn(new MTMoveTo(0.05f, _pos + new Vector3(0.0065f, 0.219f, 0), false), new MTScaleTo(0.05f, _scale.x * 0.995f, _scale.y * 0.955f, _scale.z)); ;
			MTSpawn moveTwo = new MTSpawn(new MTMoveTo(0.033333335f, _pos + new Vector3(0.005f, 0.0365f, 0), false), new MTScaleTo(0.033333335f, _scale.x * 0.996f, _scale.y * 0.929f, _scale.z));
			MTSpawn moveThree = new MTSpawn(new MTMoveTo(0.05f, _pos, false), new MTScaleTo(0.05f, _scale.x, _scale.y, _scale.z));
			MTSpawn scaleTwo = new MTSpawn(new MTMoveTo(0.1f, _pos + new Vector3(-0.0045f, -0.158f, 0), false), new MTScaleTo(0.1f, _scale.x * 1.037f, _scale.y * 0.923f, _scale.z));
			MTSpawn scaleThree = new MTSpawn(new MTMoveTo(0.1f, _pos, false), new MTScaleTo(0.1f, _scale.x, _scale.y, _scale.z));

			_animActionState = gameObject.RunAction(new MTSequence(scaleOne, moveOne, moveTwo, moveThree, scaleTwo, scaleThree));
			return;
		}
	}

	public void Recover()
	{
		MTActionManager.StopAction(_animActionState);
		_animActionState = null;
		_animName = string.Empty;
		transform.localPosition = _pos;
		transform.localScale = _scale;
	}

	void Awake()
	{
		_pos = transform.localPosition;
		_scale = transform.localScale;
	}
}
