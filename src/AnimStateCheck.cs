/*
 * Plays one sound effect each time an animator state is entered. OnStateEnter resets the timer and
 * the played flag, and OnStateUpdate adds frame time until it passes sfxTime, then asks
 * SoundManager for sfxName once.
 */
using UnityEngine;

public class AnimStateCheck : StateMachineBehaviour
{
    public float sfxTime;
    public string sfxName;

    private float _time;
    private bool _sfxPlayed;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        _time = 0.0f;
        _sfxPlayed = false;
    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        _time += Time.deltaTime;

        // The test is strictly greater. With sfxTime 0, the sound fires on the first update that
        // has a nonzero deltaTime.
        if (!_sfxPlayed && _time > sfxTime)
        {
            _sfxPlayed = true;

            SoundManager.Instance.PlayAnimStateSoundEffect(sfxName);
        }
    }
}
