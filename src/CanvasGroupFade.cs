/*
 * Fades a CanvasGroup's alpha linearly toward a target, stepping it each frame in Update over
 * fadeInTime or fadeOutTime. Awake captures the starting alpha, which every fade-in returns to
 * after jumping to 0. Each new fade first ends the running one and fires its callback. The sign of
 * the speed marks the direction, so a fade-in cuts off a running fade-out and vice versa, while a
 * request in the direction already running is ignored.
 */
using System;
using UnityEngine;

public class CanvasGroupFade : MonoBehaviour
{
	public CanvasGroup canvasGroup;
	public float fadeInTime = 0.3f;
	public float fadeOutTime = 0.1f;
	/// <summary>
	/// Alpha captured in Awake; fade-ins and ResetAlpha return to it.
	/// </summary>
	private float _alpValue;
	private bool _action;

	//动画
	private float _targetAlpValue;

	private float _changeAplSpeed;
	private float _endTime;
	private Action _actionCallBack;

	private void Awake()
	{
		if (canvasGroup == null)
		{
			canvasGroup = GetComponent<CanvasGroup>();
		}

		if (canvasGroup == null)
		{
			canvasGroup = gameObject.AddComponent<CanvasGroup>();
		}

		if (canvasGroup != null)
		{
			_alpValue = canvasGroup.alpha;
		}
	}

	public void FadeInAnim(Action actionCallBack = null)
	{
		if (canvasGroup != null)
		{
			// If the captured alpha is 0, the fade-in ends at once and its callback runs
			// immediately.
			if (!_action||_changeAplSpeed<0)//如果是渐隐状态也要打断
			{
				canvasGroup.alpha = 0;
				ActionAnim(_alpValue, actionCallBack);
			}
		}
	}

	public void FadeOutAnim(Action actionCallBack = null)
	{
		if (canvasGroup != null)
		{
			if (!_action||_changeAplSpeed>0)//如果是渐显状态也要打断
			{
				ActionAnim(0f, actionCallBack);
			}
		}
	}

	public void StopActionAnim()
	{
		_action = false;
		// The field is cleared before invoking, so a callback that starts a new fade keeps that
		// fade's callback.
		Action callBack = _actionCallBack;
		_actionCallBack = null;
		if (callBack != null)
		{
			callBack();
		}
	}

	public void ResetAlpha()
	{
		canvasGroup.alpha = _alpValue;
	}

	/// <summary>
	/// Example: from alpha 1 to 0 with fadeOutTime 0.1, the difference is -1 and the speed is -10
	/// per second, ending 0.1 s later.
	/// </summary>
	private void ActionAnim(float targetAlpValue, Action actionCallBack)
	{
		StopActionAnim();
		_actionCallBack = actionCallBack;
		float differenceValue = targetAlpValue - canvasGroup.alpha;
		if (differenceValue == 0)
		{
			StopActionAnim();
			return;
		}

		_action = true;
		_targetAlpValue = targetAlpValue;
		float totalTime = differenceValue > 0 ? fadeInTime : fadeOutTime;
		_changeAplSpeed = differenceValue / totalTime;
		_endTime = Time.time + totalTime;
	}

	private void Update()
	{
		if (_action)
		{
			if (Time.time < _endTime)
			{
				canvasGroup.alpha += _changeAplSpeed * Time.deltaTime;
			}
			else
			{
				// Per-frame steps can overshoot or fall short, so the last frame snaps to the
				// exact target before the callback fires.
				canvasGroup.alpha = _targetAlpValue;
				StopActionAnim();
			}
		}
	}
}
