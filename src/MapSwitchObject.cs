/*
 * Drives an on/off switch skin through four Spine animations: off still, off-to-on, on still and
 * on-to-off. A click starts a transition, the completion callback settles it into the matching
 * still pose, and entering the on pose can arm a countdown that Step uses to switch back off.
 * Skeleton components are cached per skin index, so the completion handler is attached once per
 * skin.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;
using Spine;

public class MapSwitchObject : MapEnviromentObject
{
    public float autoOffTimeLength = -1f;
    public string offAnimName = "OffStill";
    public string onAnimName = "OnStill";
    public string offToOnAnimName = "OffToOn";
    public string onToOffAnimName = "OnToOff";

    public bool isDefaultOff = true;

    private float _autoOffTimeLeft;
   
    private SkeletonAnimation _currSkeletonAnimation;
    private Dictionary<int, SkeletonAnimation> _skeletonAnimations = new Dictionary<int, SkeletonAnimation>();

    public override void SetSkin(int index)
    {
        GameObject prev = _currSkin;
        base.SetSkin(index);
        // Reapplying the same skin object returns early and keeps the current switch state.
        if (prev == _currSkin)
        {
            return;
        }

        // A negative index or a missing skin clears the animation reference, which turns later
        // animation calls into no-ops.
        if (_currSkin != null && index >= 0)
        {
            // A skin without a SkeletonAnimation is cached as null, so it is not searched again.
            if (!_skeletonAnimations.ContainsKey(index))
            {
                _currSkeletonAnimation = _currSkin.GetComponentInChildren<SkeletonAnimation>();
                _skeletonAnimations.Add(index, _currSkeletonAnimation);

                if (_currSkeletonAnimation != null)
                {
                    _currSkeletonAnimation.AnimationState.Complete += OnAnimComplete;
                }
            }
            else
            {
                _currSkeletonAnimation = _skeletonAnimations[index];
            }
            // A newly applied skin starts in the configured default still pose.
            if (isDefaultOff)
            {
                PlaySwitchAnim(offAnimName);
            }
            else
            {
                PlaySwitchAnim(onAnimName);
            }
        }
        else
        {
            _currSkeletonAnimation = null;
        }
    }

    public override void Step ()
    {
        base.Step ();

        // With the default autoOffTimeLength of -1 the countdown never arms; with 3, on-to-off
        // starts about 3 seconds after the on pose begins.
        if (_autoOffTimeLeft > 0f)
        {
            _autoOffTimeLeft -= Time.deltaTime;
            if (_autoOffTimeLeft <= 0f)
            {
                PlaySwitchAnim(onToOffAnimName);
            }
        }
    }

    public override void OnClick()
    {
        if (_currSkeletonAnimation != null)
        {
            // strike is treated like the off pose; clicks during a transition change nothing.
            if (_currSkeletonAnimation.AnimationName == offAnimName || _currSkeletonAnimation.AnimationName == "strike")
            {
                PlaySwitchAnim(offToOnAnimName);
            }
            else if (_currSkeletonAnimation.AnimationName == onAnimName)
            {
                PlaySwitchAnim(onToOffAnimName);
            }
        }
        base.OnClick();
    }

    public void OnAnimComplete(TrackEntry trackEntry)
    {
        if (trackEntry.animation.Name == offToOnAnimName)
        {
            PlaySwitchAnim(onAnimName);
        }
        else if (trackEntry.animation.Name == onToOffAnimName)
        {
            PlaySwitchAnim(offAnimName);
        }
    }

    private void PlaySwitchAnim(string name)
    {
        if (_currSkeletonAnimation != null)
        {
            // Clearing the name first means setting the same name again still counts as a change.
            _currSkeletonAnimation.AnimationName = string.Empty;
            if (name == onAnimName)
            {
                // Only the on pose loops, and entering it restarts the auto-off countdown.
                _autoOffTimeLeft = autoOffTimeLength;
                _currSkeletonAnimation.loop = true;
            }
            else
            {
                _currSkeletonAnimation.loop = false;
            }
            _currSkeletonAnimation.AnimationName = name;
            // Applies the new animation's first frame now instead of on the next frame.
            _currSkeletonAnimation.Update(0f);
            _currSkeletonAnimation.LateUpdate();
        }
    }
}
