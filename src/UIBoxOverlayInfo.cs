/*
 * Holds per-box overlay settings: an alpha, 100/255 by default, and a click callback. Enabling or
 * disabling the component refreshes the shared overlay view so it follows which boxes are active.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using QuabeRex;

public class UIBoxOverlayInfo : UnityEngine.MonoBehaviour {
	private Action _boxOverlayClick;
	public float alphaValue = 100f / 255;

	public Action BoxOverlayClick
	{
		set { _boxOverlayClick = value; }
	}

	public void ActiveBoxOverlayClick()
	{
		// Does nothing when no handler has been assigned.
		if(_boxOverlayClick != null)
		{
			_boxOverlayClick();
		}
	}

	void OnEnable()
	{
		UIBoxOverlay.StaticUpdateView();
	}

	void OnDisable()
	{
		UIBoxOverlay.StaticUpdateView();
	}

}
