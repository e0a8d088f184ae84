using UnityEngine;

/// <summary>
/// Plays the tutorial named by this object ("Tutorials/&lt;name&gt;") when its trigger event
/// arrives, unless the user has completed that tutorial's id.
/// </summary>
public class TutorialTrigger : MonoBehaviour
{
    public TutorialManagerEventInfo triggerEventInfo = new TutorialManagerEventInfo();

    /// <summary>
    /// True when the tutorial was started.
    /// </summary>
    public bool TryTrigger()
    {
        if (GameManager.Instance.User.IsCompletedTutorialId(Tutorial.ExtractId(gameObject.name)))
        {
            return false;
        }
        return TutorialManager.Current.Play(gameObject.name) != null;
    }
}
