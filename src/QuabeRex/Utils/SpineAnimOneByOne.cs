using System;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace QuabeRex.Utils
{
    /// <summary>
    /// Plays the animations asked of the skeleton on this object one by one: an animation asked
    /// for while another is playing waits until that one completes (for a looping one, until its
    /// current loop ends). Each one's callback runs when it completes for the first time.
    /// </summary>
    public class SpineAnimOneByOne : MonoBehaviour
    {
        private class Request
        {
            public string animName;
            public bool loop;
            public Action onComplete;
        }

        private readonly Queue<Request> _waiting = new Queue<Request>();
        private Request _playing;
        private SkeletonAnimation _skeleton;

        public void PlayAnim(string animName, bool loop, Action onComplete)
        {
            Request request = new Request();
            request.animName = animName;
            request.loop = loop;
            request.onComplete = onComplete;
            if (_playing == null)
            {
                Play(request);
            }
            else
            {
                _waiting.Enqueue(request);
            }
        }

        private void Play(Request request)
        {
            if (_skeleton == null)
            {
                _skeleton = GetComponent<SkeletonAnimation>();
                if (_skeleton == null)
                {
                    MTDebug.LogError("SpineAnimOneByOne: no SkeletonAnimation on " + name);
                    return;
                }
                _skeleton.AnimationState.Complete += OnComplete;
            }
            _playing = request;
            _skeleton.AnimationState.SetAnimation(0, request.animName, request.loop);
        }

        private void OnComplete(TrackEntry entry)
        {
            Request finished = _playing;
            if (finished == null || entry.TrackIndex != 0)
            {
                return;
            }
            Action onComplete = finished.onComplete;
            finished.onComplete = null;
            if (_waiting.Count > 0)
            {
                Play(_waiting.Dequeue());
            }
            else if (!finished.loop)
            {
                _playing = null;
            }
            if (onComplete != null)
            {
                onComplete();
            }
        }

        private void OnDestroy()
        {
            if (_skeleton != null)
            {
                _skeleton.AnimationState.Complete -= OnComplete;
            }
        }
    }
}
