using UnityEngine;

/// <summary>
/// Records a tutorial as completed for the user when its complete event arrives. The id is read
/// from the object name as Tutorial.ExtractId reads it ("12.intro" gives 12).
/// </summary>
public class TutorialId : MonoBehaviour
{
    public TutorialManagerEventInfo completeEventInfo = new TutorialManagerEventInfo();

    public void TryComplete()
    {
        GameManager.Instance.User.AddCompletedTutorialId(Tutorial.ExtractId(gameObject.name));
    }
}
